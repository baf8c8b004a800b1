using System;
using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.BusinessObjects
{
    /// <summary>
    /// Command is responsible for updating Setting on the remote OTI Proxy Server
    /// </summary>
    [Serializable]
    [CslaOtiObject]
    class UpdateOtiSettingCommand : SecuredCommandBase<UpdateOtiSettingCommand>
    {
        private static readonly ISWLogger _log = new SWLogger();
        private Setting _settingToUpdate;
        private Setting _updatedSetting;

        private UpdateOtiSettingCommand(Setting settingToUpdate)
        {
            if (settingToUpdate == null)
            {
                // Checked here so a null fails before any data portal call is made.
                throw new ArgumentNullException("settingToUpdate", "UpdateOtiSettingCommand requires valid setting to execute update for");                
            }
            _settingToUpdate = settingToUpdate;
        }

        public static Setting UpdateOtiSetting(Setting settingToUpdate)
        {
            // The command is sent through the data portal, and its CslaOtiObject attribute makes
            // the proxy factory pick the OTI channel when a proxy is configured.
            var command = Csla.DataPortal.Execute<UpdateOtiSettingCommand>(new UpdateOtiSettingCommand(settingToUpdate));
            return command.UpdatedSetting;
        }

        private Setting UpdatedSetting
        {
            get { return _updatedSetting; }
        }

        /// <summary>
        /// Will forward the update request to the OTI proxy
        /// </summary>
        protected override void DataPortal_Execute()
        {
            // Forwarding on means the setting lives on the remote proxy server, so nothing is
            // saved locally.
            if (Setting.ForwardOtiSettings)
            {
                // If OTI server forwarding, forward this data portal call to remote OTI server
                _log.Info("Forwarding DataPortal operation for OTI Setting object to remote OTI Server");
                _updatedSetting = UpdateOtiSetting(_settingToUpdate);
            }
            else
            {
                // Without forwarding the setting is saved locally and the saved copy is returned,
                // not the one passed in.
                _updatedSetting = _settingToUpdate.Save();
            }
        }
    }
}
