/*
 * Pairs a ManualResetEvent, which starts unsignaled, with an OnSet event that passes the stored
 * context. Nothing resets the event, so after Set every WaitOne call returns true at once.
 */
using System.Threading;

namespace TelneLor.Server.RoleMobileGateway.Common.Util
{
	public class EventWrapper<TContext>
	{
		public delegate void OnSetHandler(TContext conext);
		public event OnSetHandler OnSet;
		private readonly ManualResetEvent _internalEvent;
		private readonly TContext _context;
	    

		public EventWrapper(TContext context)
		{
            _internalEvent = new ManualResetEvent(false);
		    _context = context;
		}

		public void Set()
		{
		    if(null !=OnSet)
		    {
                // Subscribers run on the caller's thread before waiters are released.
                OnSet(_context);    
		    }
			_internalEvent.Set();
		}

		public bool WaitOne(int millisecondsTimeout)
		{
			return _internalEvent.WaitOne(millisecondsTimeout);
		}
	}
}
