using System;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Text;

namespace TelneLor.Server.LDAP
{
    /// <summary>
    /// Generic object factory that can make an LDAPObject. It uses
    /// the PropertyBindable class to map properties from the search
    /// result to the object
    /// </summary>
    public static class LDAPObjectFactory
    {
        /// <summary>
        /// Create a new LDAPObject with all the properties mapped from source
        /// to the new object. Note that if the new object does not have a matching
        /// PropertyBindable.SourceProperty then it's ignored. 
        /// </summary>
        /// <typeparam name="T">Type of LDAPObject</typeparam>
        /// <param name="properties">Properties collection from a SearchResult</param>
        /// <returns>The fully populated object.</returns>
        public static T Create<T>(SearchResultAttributeCollection properties)
            where T : LDAPObject<T>, new()
        {
            var obj = new T();

            // 1. get all the list of properties that are bindable         
            foreach(var binding in PropertyBindable<T>.GetMapping())
            {
                // check if the sourceProperty is in the properties collection
                DirectoryAttribute attr = properties[binding.SourceProperty];
                
                // An empty or missing attribute is skipped and the property keeps its default.
                if(attr != null && attr.Count > 0)
                {
                    // set the object's property            
                    var value = (byte[])attr.GetValues(typeof(byte[]))[0];
                    binding.SetTarget(obj, value);
                }                   
            }

            return obj;
        }



        /// <summary>
        /// Same mapping as above, but for System.DirectoryServices results, whose values arrive as
        /// typed objects rather than raw bytes.
        /// </summary>
        public static T Create<T>(ResultPropertyCollection properties)
            where T : LDAPObject<T>, new()
        {
            var obj = new T();
            
            // 1. get all the list of properties that are bindable         
            foreach (var binding in PropertyBindable<T>.GetMapping())
            {
                // check if the sourceProperty is in the properties collection
                ResultPropertyValueCollection attr = properties[binding.SourceProperty];

                // Only the first value of a multi-valued attribute is used. A missing or empty
                // attribute leaves the property at its default, so callers cannot tell "absent"
                // from "empty".
                if (attr != null && attr.Count > 0)
                {
                    // set the object's property            
                    var value = attr[0];
                    Byte[] data = null;

                    // the underlying type decides how the value
                    // is turned into a byte[]
                    if (value is byte[])
                    {
                        data = (byte[])value;
                    }
                    // A value cannot be both byte[] and String, so this check never overwrites
                    // data set above.
                    if(value is String)
                    {
                        // Text is turned into UTF-8 bytes so that SetTarget always receives
                        // byte[], whichever overload is used.
                        data = Encoding.UTF8.GetBytes((string)value);
                    }

                    // any other type is not supported
                    if(data == null)
                    {
                        // Any type other than byte[] or String, such as a number or date, stops
                        // the whole object build rather than skipping one property.
                        throw new Exception(String.Format("value has unexpected return type of: {0}", value.GetType().Name));
                    }

                    binding.SetTarget(obj, data);
                }
            }

            return obj;
        }
    }
}
