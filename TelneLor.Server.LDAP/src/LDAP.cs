/*
 * Holds the registry that maps LDAP attributes to properties, and the generic base for directory
 * objects. PropertyBindable<T> keeps, for each closed type T, a list of setters keyed by attribute
 * name, which subclasses fill from their static constructors. LDAPObject<T> adds a category name
 * and class name for each type, plus the distinguished name. DirectoryComputer registers six
 * mappings this way, and calling its Initialize ensures they exist before GetMapping is read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.DirectoryServices.Protocols;
using System.Security.Principal;

namespace TelneLor.Server.LDAP
{
	[Serializable]
	public class PropertyBindable<T>
	{
		/// <summary>
		/// Static fields of a generic class exist once per closed type, so each
		/// PropertyBindable&lt;T&gt; has its own dictionary, holding at most the single key
		/// typeof(T).
		/// </summary>
		[NonSerialized]
		static IDictionary<Type, ICollection<PropertyBind<T>>> dict = new Dictionary<Type, ICollection<PropertyBind<T>>>();

		/// <summary>
		/// LDAP Property ‚<=> ObjectContext Property Bind Registrar
		/// </summary>
		/// <param name="sourceProperty">From Property (LDAP Property)</param>
		/// <param name="targetSetter">To Property (ObjectContext Property)</param>
		public static void RegisterMapping(string sourceProperty, Action<T, object> targetSetter)
		{
			if (!dict.ContainsKey(typeof(T)))
				dict.Add(typeof(T), new List<PropertyBind<T>>());

			// Entries are appended, never replaced: registering one attribute twice yields two
			// binds, and GetMapping returns both in registration order.
			dict[typeof(T)].Add(new PropertyBind<T>(sourceProperty, targetSetter));
		}
		/// <summary>
		/// LDAP Property Mapping Provider
		/// </summary>
		/// <returns>One of List of FromProperty=><==ToProperty Pair</returns>
		public static IEnumerable<PropertyBind<T>> GetMapping()
		{
			if (dict.ContainsKey(typeof(T)))
				return dict[typeof(T)];
			else
				return Enumerable.Empty<PropertyBind<T>>();
		}
		public static IEnumerable<string> GetSourceProperties()
		{
			if (dict.ContainsKey(typeof(T)))
				return dict[typeof(T)].Select(x => x.SourceProperty);
			else
				return Enumerable.Empty<string>();
		}
	}

	[Serializable]
	public abstract class LDAPObject<T> : PropertyBindable<T>
		
	{
		/// <summary>
		/// Static per closed type: DirectoryComputer and DirectoryGroup each keep their own values,
		/// set by their Initialize.
		/// </summary>
		public static string ObjectCategoryName { get; set; }
		public static string ObjectClassName { get; set; }

		public string DistinguishedName { get; set; }
	}

	public class DirectoryComputer : LDAPObject<DirectoryComputer>, IDirectoryComputer
	{
		public string CanonicalName { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string SID { get; set; }
		public string GUID { get; set; }

		static DirectoryComputer()
		{
			RegisterMapping("distinguishedName", (me, value) => me.DistinguishedName = Encoding.UTF8.GetString((byte[])value));
			RegisterMapping("canonicalName", (me, value) => me.CanonicalName = Encoding.UTF8.GetString((byte[])value));
			// Name comes from sAMAccountName here, whereas DirectoryGroup takes it from name.
			RegisterMapping("sAMAccountName", (me, value) => me.Name = Encoding.UTF8.GetString((byte[])value));
			RegisterMapping("description", (me, value) => me.Description = Encoding.UTF8.GetString((byte[])value));
			RegisterMapping("objectSid", (me, value) => me.SID = FormatHelper.SIDBinaryToString((byte[])value));
			RegisterMapping("objectGuid", (me, value) => me.GUID = FormatHelper.GUIDBinaryToString((byte[])value));
		}

		/// <summary>
		/// Calling this runs the static constructor first if it has not run yet, which registers
		/// the mappings. A call to the inherited GetMapping alone does not run it, because that
		/// member belongs to PropertyBindable&lt;DirectoryComputer&gt;.
		/// </summary>
		public static void Initialize()
		{
			ObjectCategoryName = "Computer";
			ObjectClassName = null;
		}

	}
}
