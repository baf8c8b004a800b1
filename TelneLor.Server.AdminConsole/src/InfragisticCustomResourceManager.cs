using System;
using System.Globalization;
using System.Resources;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using Infragistics.Shared;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Helper class for applying Infragistic Custom Resources
    /// </summary>
    internal class InfragisticCustomResourceManager
    {
        // Logging
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Apply custom resources for support dialogs
        /// Note: this should only be called once on dialog startup to avoid multiple ResourceCustomizer exceptions.
        /// </summary>
        public static void ApplySupportDialogsCustomResources()
        {
            // Parent cultures are tried, but only the first set found is returned; keys missing
            // from it are not merged in from its parents.
            ResourceSet resourceSet = InfragisticSupportToolsCustomResources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);

            ApplyCustomResources(resourceSet, Infragistics.Win.SupportDialogs.Resources.Customizer);
        }

        /// <summary>
        /// Apply custom resources for grid dialogs
        /// Note: this should only be called once on dialog startup to avoid multiple ResourceCustomizer exceptions.
        /// </summary>
        public static void ApplyGridCustomResources()
        {
            ResourceSet resourceSet = InfragisticGridCustomResources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);

            ApplyCustomResources(resourceSet, Infragistics.Win.UltraWinGrid.Resources.Customizer);
        }

        /// <summary>
        /// Parse and apply resource values into the resource customizer
        /// </summary>
        private static void ApplyCustomResources(ResourceSet resourceSet, ResourceCustomizer resourceCustomizer)
        {
            foreach (var item in resourceSet)
            {
                // The non-generic enumerator yields boxed DictionaryEntry items, hence the cast.
                var resource = (System.Collections.DictionaryEntry)item;
                var text = resource.Value as String;

                // Non-string resources such as images are skipped; the customizer takes only text.
                if (text != null)
                {
                    _log.DebugFormat("Applying resource [{0}] - [{1}]", resource.Key, text);
                    // Keys are passed through unchanged, so resx names must equal the control's
                    // own string identifiers.
                    resourceCustomizer.SetCustomizedString(resource.Key.ToString(), text);
                }
            }
        }
    }
}
