/*
 * Builds the ResourceManager for this assembly's strings on first use and caches it.
 */
namespace ValteMex.Orion.Core.Strings {
    /// <summary>
    ///   The resource manager half of the strongly-typed resource class.
    /// </summary>
    internal partial class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created on the first read and reused after that. The base name
                // must match the embedded resource's name, or string lookups fail at run time.
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ValteMex.Orion.Core.Strings.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
