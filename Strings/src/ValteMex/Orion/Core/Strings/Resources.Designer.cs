namespace ValteMex.Orion.Core.Strings {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {
        internal static string XMLDATA_VB1_2 {
            get {
                return ResourceManager.GetString("XMLDATA_VB1_2", resourceCulture);
            }
        }

        internal static string XMLDATA_YK0_1 {
            get {
                return ResourceManager.GetString("XMLDATA_YK0_1", resourceCulture);
            }
        }

        internal static string XMLDATA_YK0_2 {
            get {
                return ResourceManager.GetString("XMLDATA_YK0_2", resourceCulture);
            }
        }

        internal static string XMLDATA_YK0_3 {
            get {
                return ResourceManager.GetString("XMLDATA_YK0_3", resourceCulture);
            }
        }

        internal static string XMLDATA_YK0_4 {
            get {
                return ResourceManager.GetString("XMLDATA_YK0_4", resourceCulture);
            }
        }

        internal static string XMLDATA_YK0_5 {
            get {
                return ResourceManager.GetString("XMLDATA_YK0_5", resourceCulture);
            }
        }

        internal static string XMLDATA_YK0_6 {
            get {
                return ResourceManager.GetString("XMLDATA_YK0_6", resourceCulture);
            }
        }

        internal static string XMLResourceMetadata_Property_Type_Details {
            get {
                return ResourceManager.GetString("XMLResourceMetadata_Property_Type_Details", resourceCulture);
            }
        }

        internal static string XMLResourceMetadata_Property_Type_Help {
            get {
                return ResourceManager.GetString("XMLResourceMetadata_Property_Type_Help", resourceCulture);
            }
        }

        internal static string XMLResourceMetadata_Property_Type_PageFormatting {
            get {
                return ResourceManager.GetString("XMLResourceMetadata_Property_Type_PageFormatting", resourceCulture);
            }
        }
    }
}
