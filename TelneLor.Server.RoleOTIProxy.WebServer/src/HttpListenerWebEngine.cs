/*
 * Hosts an HttpListener on one prefix built from Protocol, Port and VirtualDir, and passes each
 * accepted context to RequestProcessorExecutor. Start registers the prefix and launches a
 * long-running task. That task starts the listener and loops on BeginGetContext, waiting for a
 * request, the stop event or cancellation, while ContextReady handles each request on the async
 * callback. Stop sets the event, waits briefly for the task and stops the listener, and Dispose
 * releases it. VirtualDir must be assigned, directly or through the settings constructor, for the
 * prefix regex handed to processors to exist.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.WebServer.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server
{
    public class HttpListenerWebEngine : IWebEngine, IDisposable
    {
        /// <summary>
        /// Milliseconds Stop waits for the listening task before it stops the listener anyway.
        /// </summary>
        private const int ReceiverTaskWaitTimeout = 300;
        private const string DefaultProtocol = @"http";
        private const int DefaultPort = 8080;
        private const string DefaultVirtualDir = "/";

        private readonly ISWLogger _log;
        /// <summary>
        /// Signals the receive loop and callbacks to finish; Start resets it.
        /// </summary>
        private readonly ManualResetEventSlim _stop;
        private HttpListener _listener;        
        private string _protocol;
        private int _port;
        private string _virtualDir;
        /// <summary>
        /// Anchored, case-insensitive match of VirtualDir, given to every processor to strip that
        /// prefix from URL paths.
        /// </summary>
        private Regex _virtualDirRegEx;

        private CancellationToken _cancellationToken;
        private Task _mainAsyncListeningTask;

        /// <summary>
        /// An unset or whitespace value reads as "http".
        /// </summary>
        public string Protocol
        {
            get
            {
                if(string.IsNullOrWhiteSpace(_protocol))
                {
                    return DefaultProtocol;
                }
                return _protocol;
            }
            set
            {
                _protocol = value;
            }
        }

        /// <summary>
        /// Zero means unset and reads as 8080.
        /// </summary>
        public int Port
        {
            get
            {
                if(_port == 0)
                {
                    return DefaultPort;
                }
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        public string VirtualDir
        {
            get
            {
                if(string.IsNullOrWhiteSpace(_virtualDir))
                {
                    return DefaultVirtualDir;
                }
                return _virtualDir;
            }
            set
            {
                // The value goes into the pattern after "^" without escaping, so "/proxy/" gives
                // ^/proxy/ and any regex metacharacters in it keep their regex meaning.
                _virtualDirRegEx = new Regex(string.Format("^{0}", value), RegexOptions.IgnoreCase);
                _virtualDir = value;
            }
        }

        public IWebServerConfigurationSettingsProvider SettingsProvider { get; set; }

        /// <summary>
        /// Must be assigned before requests arrive, since ContextReady calls it for each one; a
        /// null here ends as a 400 from the catch block.
        /// </summary>
        public IRequestProcessorExecutor RequestProcessorExecutor { get; set; }
        
        /// <summary>
        /// Creates the listener and an unset stop event, but adds no prefix; Start does that.
        /// </summary>
        public HttpListenerWebEngine(CancellationToken cancellationToken, ISWLogger log)
        {
            _listener = new HttpListener();
            _stop = new ManualResetEventSlim(false);
            _log = log;
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Copies the settings through the property setters, so assigning VirtualDir also builds
        /// the prefix regex.
        /// </summary>
        public HttpListenerWebEngine(CancellationToken cancellationToken, ISWLogger log, IWebServerConfigurationSettingsProvider settingsProvider)
            : this(cancellationToken, log)
        {
            Protocol = settingsProvider.Protocol;
            Port = settingsProvider.Port;
            VirtualDir = settingsProvider.VirtualDir;
            SettingsProvider = settingsProvider;
        }
            
        public void Start()
        {
            _listener.Prefixes.Add(String.Format("{0}://*:{1}{2}", Protocol, Port, VirtualDir));

            _stop.Reset();
            // LongRunning gives the blocking loop its own thread; if the token is already
            // cancelled, the task is cancelled before it runs.
            _mainAsyncListeningTask = Task.Factory.StartNew(AsyncStart, _cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Current);
        }

        /// <summary>
        /// Listener start-up and the receive loop sit in separate try blocks so the logs tell a
        /// start failure from a receive failure; both rethrow, faulting or cancelling the task that
        /// Stop waits on.
        /// </summary>
        private void AsyncStart()
        {
            try
            {
                _cancellationToken.ThrowIfCancellationRequested();
                _log.Info(String.Format(@"HttpServer - Starting http server on proxy role."));
                _listener.Start();
                _log.Info(String.Format(@"HttpServer - Http server on proxy role has been started. Listening for incoming requests..."));
            }
            catch(OperationCanceledException)
            {
                _log.Warn(@"HttpServer - Server start has been cancelled when it hadn't been started yet.");
                throw;
            }
            catch(Exception e)
            {
                _log.Error(String.Format("HttpServer - Exception happened during http server on proxy role startup. Exception message: {0}, stack trace: {1}", e.Message, e.StackTrace));
                throw;
            }

            try
            {
                _cancellationToken.ThrowIfCancellationRequested();
                int index;
                do
                {
                    // Each pass posts one asynchronous accept; ContextReady handles it on a
                    // callback thread while this loop posts the next.
                    var result = _listener.BeginGetContext(ContextReady, null);

                    // Index 0 means a request arrived, 1 that Stop set the event, and 2 that the
                    // token was cancelled; the loop continues only on 0 while the listener still
                    // listens, so stop and cancel end it without an exception.
                    index = WaitHandle.WaitAny(new[] {result.AsyncWaitHandle, _stop.WaitHandle,  _cancellationToken.WaitHandle});
                }
                while(index == 0 && _listener.IsListening);
            }
            catch(OperationCanceledException)
            {
                _log.Warn(@"HttpServer - Server start has been cancelled when it hadn't been entered into requests processing loop.");
                throw;
            }
            catch (Exception e)
            {
                _log.Error(String.Format("HttpServer - Error occurred during waiting for incoming request - {0}, stack trace - {1}.", e.Message, e.StackTrace));
                throw;
            }
        }

        /// <summary>
        /// Once the stop event is set, returns before EndGetContext, so a request accepted during
        /// shutdown gets no answer from here.
        /// </summary>
        private void ContextReady(IAsyncResult ar)
        {
            HttpListenerContext context = null;
            try
            {
                if (_stop == null || _stop.IsSet)
                    return;

                context = _listener.EndGetContext(ar);

                // With MultiRequestProcessorExecutor this returns at once because processing runs
                // on a new thread.
                RequestProcessorExecutor.Execute(context, _virtualDirRegEx, _log);
            }
            catch (Exception e)
            {
                _log.Error(String.Format("HttpServer - Error occurred during receiving incoming request and start request processing - {0}, stack trace - {1}.", e.Message, e.StackTrace));
                // Null when EndGetContext itself failed, leaving no response to write to.
                if (context != null)
                {
                    context.Response.StatusCode = (int) HttpStatusCode.BadRequest;
                    // Same close sequence as the request processor: flush, close a writable
                    // stream, close the response, and dispose the stream if any of that throws.
                    try
                    {
                        context.Response.OutputStream.Flush();
                        if (context.Response.OutputStream.CanWrite)
                        {
                            context.Response.OutputStream.Close();
                        }
                        context.Response.Close();
                    }
                    catch(Exception ex)
                    {
                        _log.ErrorFormat("HttpServer - Error occurred during receiving incoming request and start request processing - {0}, stack trace - {1}.", ex.Message, ex.StackTrace);
                        context.Response.OutputStream.Dispose();
                    }
                }
            }
        }

        public void Stop()
        {
            // Setting the event first ends the wait in the loop and makes later callbacks return
            // early.
            _stop.Set();
            _log.Info(String.Format("HttpServer - Stopping http server on proxy role."));
            
            try
            {
                // An exception from the task, such as a failed listener start, comes back here as
                // AggregateException and is logged in the catch below.
                bool success = _mainAsyncListeningTask.Wait(ReceiverTaskWaitTimeout);
                
                if(!success)
                {
                    _log.Warn(string.Format(@"HttpServer - request receiver task was unable to stop within {0} miliseconds timeout.", ReceiverTaskWaitTimeout));
                }

                // Null after Dispose, which clears the field.
                if (_listener != null)
                {
                    _listener.Stop();
                }

                _log.Info(String.Format("HttpServer - Http server on proxy role has been stopped succesfully."));
            }
            catch(Exception e)
            {
                _log.Error(String.Format("HttpServer - Exception caught during http server on proxy role shutdown. Exception message: {0}, stack trace: {1}.", e.Message, e.StackTrace));
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The flag is not read; the listener is disposed and the field cleared, so a second call
        /// does nothing.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if(_listener != null)
            {
                ((IDisposable)_listener).Dispose();
                _listener = null;
            }
        }
    }
}
