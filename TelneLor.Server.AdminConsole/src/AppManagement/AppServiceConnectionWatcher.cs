/*
 * Holds one process-wide ManualResetEvent, reached through a singleton built by the static
 * constructor; it starts signaled.
 */
namespace TelneLor.Server.AdminConsole.AppManagement
{
    internal sealed class AppServiceConnectionWatcher
    {
        private static readonly AppServiceConnectionWatcher _instance;
        private readonly System.Threading.ManualResetEvent _connectionSignaler;

        public static AppServiceConnectionWatcher Instance
        {
            get { return _instance; }
        }

        static AppServiceConnectionWatcher()
        {
            _instance = new AppServiceConnectionWatcher();
        }

        private AppServiceConnectionWatcher()
        {
            // Created signaled, so any wait on it returns at once until some caller resets it.
            this._connectionSignaler = new System.Threading.ManualResetEvent(true);
        }

        public System.Threading.ManualResetEvent ConnectionSignaler
        {
            get { return _connectionSignaler; }
        }
    }
}
