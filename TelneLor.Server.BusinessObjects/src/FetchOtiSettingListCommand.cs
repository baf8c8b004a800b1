/*
 * Fetches the settings flagged as OTI proxy settings through the CSLA data portal as a secured
 * command. The static factory executes the command and returns its Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.BusinessObjects
{
    [Serializable]
    [CslaOtiObject]
    class FetchOtiSettingListCommand : SecuredCommandBase<FetchOtiSettingListCommand>
    {
        private static readonly ISWLogger _log = new SWLogger();


        /// <summary>
        /// The list starts empty, so a run that filters out every setting yields an empty list, not
        /// null.
        /// </summary>
        List<Setting> _results = new List<Setting>();

        #region Interface

        public List<Setting> Results
        {
            get { return _results; }
        }

        #endregion

        #region Factory Methods

        private FetchOtiSettingListCommand()
        {
            /* Require factory methods*/
        }

        public static List<Setting> FetchOtiSettingList()
        {
            FetchOtiSettingListCommand command = Csla.DataPortal.Execute<FetchOtiSettingListCommand>(new FetchOtiSettingListCommand());
            return command.Results;
        }

        #endregion

        #region Data Access Portal

        protected override void DataPortal_Execute()
        {
            // Forwarding replaces the list with the one from a fresh command sent through the data
            // portal, rather than filtering locally.
            if (Setting.ForwardOtiSettings)
            {
                _log.Info("Forwarding DataPortal operation for OTI SettingList to remote OTI Server");

                _results = FetchOtiSettingList();
                return;
            }

            var sl = SettingList.GetSettingsList();

            // Only settings with IsOtiProxySetting true are appended; for example, five settings
            // with two flagged give two results.
            _results.AddRange(from item in sl where item.IsOtiProxySetting select item);
        }
        #endregion
    }
}
