// Part of the stand-in for ASP.NET SignalR 2's server: written from this product's callers; not the
// library's code. The IRequest and IResponse of a request served through HttpListener.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hosting;

namespace Microsoft.AspNet.SignalR.Transports
{
    internal sealed class ServerRequest : IRequest
    {
        private readonly HttpListenerContext _context;
        private byte[] _body;

        public ServerRequest(HttpListenerContext context, IDictionary<string, object> environment)
        {
            _context = context;
            Environment = environment;
            Url = context.Request.Url;
            // Parsed here so the values stay readable after the answer has been sent.
            QueryString = new NameValueCollection(context.Request.QueryString);
        }

        public Uri Url { get; private set; }

        public NameValueCollection QueryString { get; private set; }

        public IDictionary<string, object> Environment { get; private set; }

        public string HttpMethod
        {
            get { return _context.Request.HttpMethod; }
        }

        public string ContentType
        {
            get { return _context.Request.ContentType ?? string.Empty; }
        }

        /// <summary>
        /// The request body, read once.
        /// </summary>
        public byte[] ReadBody()
        {
            if (_body == null)
            {
                using (var buffer = new MemoryStream())
                {
                    if (_context.Request.HasEntityBody)
                    {
                        _context.Request.InputStream.CopyTo(buffer);
                    }
                    _body = buffer.ToArray();
                }
            }
            return _body;
        }

        /// <summary>
        /// The body read as an application/x-www-form-urlencoded form.
        /// </summary>
        public NameValueCollection ReadForm()
        {
            // SignalR 2's IRequest.ReadForm is asynchronous and returns an INameValueCollection;
            // this stub reads the whole body synchronously and returns a NameValueCollection.
            var form = new NameValueCollection();
            string text = Encoding.UTF8.GetString(ReadBody());
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                form.Add(WebUtility.UrlDecode(key), WebUtility.UrlDecode(value));
            }
            return form;
        }
    }

    internal sealed class ServerResponse : IResponse
    {
        private readonly HttpListenerResponse _response;
        private readonly MemoryStream _buffer = new MemoryStream();
        private readonly object _sync = new object();
        private bool _streaming;
        private bool _closed;

        public ServerResponse(HttpListenerResponse response, IDictionary<string, object> environment)
        {
            _response = response;
            object token;
            CancellationToken = environment.TryGetValue("owin.CallCancelled", out token) && token is CancellationToken
                ? (CancellationToken)token
                : CancellationToken.None;
        }

        public CancellationToken CancellationToken { get; private set; }

        public int StatusCode
        {
            get { return _response.StatusCode; }
            set { _response.StatusCode = value; }
        }

        public string ContentType
        {
            get { return _response.ContentType; }
            set { _response.ContentType = value; }
        }

        public void Write(ArraySegment<byte> data)
        {
            lock (_sync)
            {
                if (_closed)
                {
                    throw new ObjectDisposedException("response");
                }
                _buffer.Write(data.Array, data.Offset, data.Count);
            }
        }

        /// <summary>
        /// Sends what has been written so far; from then on the answer is sent in chunks.
        /// </summary>
        public Task Flush()
        {
            lock (_sync)
            {
                if (_closed)
                {
                    throw new ObjectDisposedException("response");
                }

                if (!_streaming)
                {
                    _response.SendChunked = true;
                    _streaming = true;
                }

                if (_buffer.Length > 0)
                {
                    _response.OutputStream.Write(_buffer.GetBuffer(), 0, (int)_buffer.Length);
                    _buffer.SetLength(0);
                }
                _response.OutputStream.Flush();
            }
            return Task.FromResult(0);
        }

        public void Close()
        {
            lock (_sync)
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;

                try
                {
                    if (!_streaming)
                    {
                        _response.ContentLength64 = _buffer.Length;
                    }
                    if (_buffer.Length > 0)
                    {
                        _response.OutputStream.Write(_buffer.GetBuffer(), 0, (int)_buffer.Length);
                    }
                    _response.Close();
                }
                catch (Exception)
                {
                    // The client has gone away.
                    Abort();
                }
            }
        }

        public void Fail()
        {
            lock (_sync)
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;

                try
                {
                    if (!_streaming)
                    {
                        _response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    }
                    _response.Close();
                }
                catch (Exception)
                {
                    Abort();
                }
            }
        }

        private void Abort()
        {
            try
            {
                _response.Abort();
            }
            catch (Exception)
            {
            }
        }
    }
}
