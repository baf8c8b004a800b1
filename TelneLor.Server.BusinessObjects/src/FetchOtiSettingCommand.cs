/*
 * Fetches one named Setting through the CSLA data portal as a secured command, so the caller is
 * checked when the command is constructed. FetchOtiSetting builds the command, the portal runs
 * DataPortal_Execute, and the caller reads Result.
 */
using System;
using Csla;
using TelneLor.Server.Common;

namespace TelneLor.Server.BusinessObjects
{
    [Serializable]
    [CslaOtiObject]
    internal class FetchOtiSettingCommand : SecuredCommandBase<FetchOtiSettingCommand>
    {
        private static readonly TelneLor.Server.Interfaces.ISWLogger _log = new TelneLor.Server.Common.SWLogger();

        #region Factory Methods

        private FetchOtiSettingCommand(string name)
        {
            _name = name;
        }

        public static Setting FetchOtiSetting(string name)
        {
            // Both null and empty names are rejected with ArgumentNullException before any portal
            // call.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "FetchOtiSetting requires valid setting name");
            }

            FetchOtiSettingCommand command = Csla.DataPortal.Execute<FetchOtiSettingCommand>(new FetchOtiSettingCommand(name));
            return command.Result;
        }

        #endregion

        #region Business Methods

        private Setting _result;
        private string _name;

        public Setting Result
        {
            get { return _result; }
        }

        #endregion

        #region Data Access Portal

        protected override void DataPortal_Execute()
        {
            // When forwarding is on, execution calls FetchOtiSetting again instead of reading the
            // setting here. That sends a fresh command through the data portal and copies its
            // Result.
            if (Setting.ForwardOtiSettings)
            {
                _log.Info("Forwarding DataPortal operation for OTI Setting object to remote OTI Server");

                _result = FetchOtiSetting(_name);
                return;
            }

            _result = Setting.GetSetting(_name);
        }
        #endregion
    }
}
