/*
 * Builds a per-call identity for a WCF request from a session ticket by loading the licensed
 * session and its user, copying the user's admin flag, password change time, login name and id,
 * and marking access granted with this host's name and assembly version. It then wraps itself in a
 * ServerIdentity stored in the CSLA local context under "CslaIdentity". Disposing removes that
 * entry, so it stays in place until Dispose is called.
 */
using System;
using System.Collections.Generic;
using Csla.Serialization;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using Csla.Security;
using System.Reflection;
using DWSRes = TelneLor.Server.Strings.Resources;


namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
	[Serializable()]
	[AuthenticationSecurity()]
	internal class WcfIdentity : IdentityBase, IDisposable
	{
		private static readonly ISWLogger log = new SWLogger();
		/// <summary>
		/// Static, so every instance shares this one lock around writes to and removals of the
		/// "CslaIdentity" entry.
		/// </summary>
		private static object syncLock = new object();
		private bool disposed;

		public WcfIdentity(Guid ticketId)
		{
            LicensedSession licsession;
            LicensedUser licUser;

            try
            {
                licsession = LicensedSession.GetLicensedSession(ticketId);
                licUser = LicensedUser.GetLicensedUser(licsession.UserId, string.Empty);
                this.IsAdministrator = licUser.Admin;
                this.LastPasswordChange = licUser.PasswordLastModifiedUtc;
                this.LoginName = licUser.LoginName;
                this.UserId = licUser.UserId;
                this.LoadProperty<AuthenticationResultCode>(ResultCodeProp, AuthenticationResultCode.AccessGranted);
                this.LoadProperty<string>(IdentityBase.HostNameProp, Environment.MachineName);
                this.LoadProperty<Version>(IdentityBase.HostVersionProp, Assembly.GetExecutingAssembly().GetName().Version);
            }
            catch (Exception ex)
            {
                log.Error("Exception occured during creating WcfIdentity for WCF call.", ex);
                throw new HandledException(DWSRes.DWLIBCODE_LK0_17);
            }
            
			lock (syncLock)
            {
                ServerIdentity cslaidentity = new ServerIdentity(this);
                Csla.ApplicationContext.LocalContext["CslaIdentity"] = cslaidentity;
            }
		}

        protected override void DataPortal_Fetch(UsernameCriteria criteria)
        {
        }

        #region Destructor

        ~WcfIdentity()
        {
            // Passes false so that finalization never touches the shared local context.
            this.Dispose(false);
        }

        #endregion

        #region Disposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first.
            if (!this.disposed)
            {
                if (disposing)
                {
                    lock (syncLock)
                    {
                        Csla.ApplicationContext.LocalContext.Remove("CslaIdentity");
                    }
                }
                this.disposed = true;
            }

        }

        #endregion
    }
}
