/*
 * Fetches the gateway's total bytes sent and received into a read-only CSLA business object.
 * GetSummary asks the data portal for a fetch, which runs DataPortal_Fetch; it queries an
 * ExecutiveClientProxy and loads the result into the one registered property. On failure the error
 * is logged twice and rethrown, wrapped.
 */
using System;
using System.Linq;
using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.Common;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
  [Serializable]
  [LicenseCheck("DMG")]
  public sealed class Summary : BusinessBase<Summary>
  {
    [NonSerialized]
    private static readonly ISWLogger _log = new SWLogger();

    /// <summary>
    /// Used only by ToString; the constructor sets a new Guid, so two fetches of identical data
    /// still give different strings.
    /// </summary>
    Guid _id = Guid.Empty;

    private Summary()
    {
      this._id = Guid.NewGuid();
    }

    public static Summary GetSummary()
    {
      return DataPortal.Fetch<Summary>();
    }

    #region Fetch methods

    private void DataPortal_Fetch()
    {
      _log.DebugFormat("Fetching sumary info from the Gateway.");
      try
      {
        var proxy = new ExecutiveClientProxy();

        var summary = proxy.GetSummaryInfo();

        // LoadProperty stores the value without running business rules or marking the object
        // dirty.
        LoadProperty(TotalBytesSentReceivedProp, summary.TotalBytesSentReceived);
      }
      catch (Exception ex)
      {
        string msg = "Error fetching sumary info from the Gateway. Exception: " + ex.Message;
        // Appending the inner exception uses its ToString, so its stack trace is included too.
        if (ex.InnerException != null)
          msg += " Inner Exception: " + ex.InnerException;

        _log.Error(msg);
        EventLogger.Instance.LogWarning(msg, EventLogger.EventId.FailedToRetrieveAppServersSummary);

        // The original exception is kept as the inner exception, so callers can still reach the
        // cause.
        throw new ApplicationException("Error fetching sumary info from the Gateway.", ex);
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// There is no setter, so this value is only set by the fetch.
    /// </summary>
    private static readonly PropertyInfo<long> TotalBytesSentReceivedProp = RegisterProperty<long>(c => c.TotalBytesSentReceived);
    public long TotalBytesSentReceived
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return GetProperty(TotalBytesSentReceivedProp); }
    }
    #endregion

    public override string ToString()
    {
      return this._id.ToString();
    }
  }
}
