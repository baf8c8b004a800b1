/*
 * Sums the process-wide "_Total" byte counts for both directions into one figure. The property
 * returns 0 until UpdateBytesSentReceived runs, and the sum is 0 whenever no totals set exists.
 */
namespace TelneLor.Server.RoleMobileGateway.Common
{
  public class SummaryInfo
  {
    private long _totalBytesSentReceived = 0;


    public long TotalBytesSentReceived
    {
      get 
      {
        return _totalBytesSentReceived;
      }
    }

    public void UpdateBytesSentReceived()
    {
      long sentToClient = GatewayPerfMonInstance.GetTotalsValue(GatewayPerfMonInstance.CounterNames.BytesToClient);
      long sentToAgent = GatewayPerfMonInstance.GetTotalsValue(GatewayPerfMonInstance.CounterNames.BytesToAgent);
      _totalBytesSentReceived = sentToClient + sentToAgent;
    }

  }
}
