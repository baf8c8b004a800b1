/*
 * A named setting whose value is kept as a string; it is loaded either from the local settings
 * store or from a CSLA Setting object, and written back only to the local store.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement
{
    using System;
    using System.Data;

    using TelneLor.Server.BusinessObjects;
    using TelneLor.Server.Configuration.Tools.Configuration;
    using TelneLor.Server.Interfaces;

    public class LocalSetting : ISetting
    {
        private string _name;
        private string _value;

        public LocalSetting(string name, string value)
        {
            this._name = name;
            this._value = value;
        }

        /// <summary>
        /// With loadLocally, the typed default is passed to Settings.GetValue and the result is
        /// converted to text; otherwise the named Setting is fetched and its value copied. Either
        /// way the returned object holds only the copied text, so edits stay in memory until they
        /// are saved.
        /// </summary>
        public static LocalSetting Load<T>(string name, T defaultValue, bool loadLocally, IDbConnection connection, IDbTransaction transaction = null)
        {
            string value;
            if (loadLocally)
            {
                value = Settings.GetValue(connection, name, defaultValue, transaction).ToString();
            }
            else
            {
                Setting setting = Setting.GetSetting(name);
                value = setting.Value;
            }

            return new LocalSetting(name, value);
        }

        #region ISetting members.

        public string Name
        {
            get
            {
                return this._name;
            }
        }

        public string Value
        {
            get
            {
                return this._value;
            }

            set
            {
                this._value = value;
            }
        }

        /// <summary>
        /// Parses the text as an integer: '8080' gives 8080, while empty or non-numeric text throws
        /// ArgumentException with no message.
        /// </summary>
        public int GetInt32Value()
        {
            int result = int.MaxValue;
            if (int.TryParse(this.Value, out result))
            {
                return result;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Copies the name and value into a new instance, so edits to the clone leave this one
        /// unchanged.
        /// </summary>
        public ISetting Clone()
        {
            return new LocalSetting(this._name, this._value);
        }

        public void Save()
        {
            // Not inplemented because not used
            throw new NotImplementedException();
        }

        public void SaveLocally(IDbConnection connection, IDbTransaction transaction = null)
        {
            Settings.SetValue(connection, this._name, this._value, transaction);
        }

        #endregion
    }
}
