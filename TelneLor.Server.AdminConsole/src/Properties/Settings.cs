/*
 * Typed per-user settings built on ApplicationSettingsBase. Each property reads and writes the
 * base indexer under a key equal to its own name, and its DefaultSettingValue attribute supplies
 * the value used when nothing has been stored yet. Callers share one instance through Default.
 */
using System.Configuration;
using System.Drawing;

namespace TelneLor.Server.AdminConsole.Properties
{
    /// <summary>
    /// The console's per-user settings: the main window's size and state and its splitter
    /// positions, kept from one run to the next.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a thread-safe wrapper, so one shared object can be used from more
        /// than one thread.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The default text "1024, 768" is converted to a Size of width 1024 and height 768.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1024, 768")]
        public Size MainFormWindowSize
        {
            // The key must match the property name exactly, or the indexer finds no setting for
            // it.
            get { return (Size)this["MainFormWindowSize"]; }
            set { this["MainFormWindowSize"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MainFormMaximized
        {
            get { return (bool)this["MainFormMaximized"]; }
            set { this["MainFormMaximized"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("220")]
        public int MainFormPanelSplitterDistance
        {
            get { return (int)this["MainFormPanelSplitterDistance"]; }
            set { this["MainFormPanelSplitterDistance"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("220")]
        public int GlobalHostListPanelSplitterDistance
        {
            get { return (int)this["GlobalHostListPanelSplitterDistance"]; }
            set { this["GlobalHostListPanelSplitterDistance"] = value; }
        }
    }
}
