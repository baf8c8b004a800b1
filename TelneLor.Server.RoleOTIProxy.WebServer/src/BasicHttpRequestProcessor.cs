/*
 * Handles one HTTP request taken from an HttpListener context. It turns away methods other than
 * GET, HEAD and POST. It maps the URL path to a file under ProcessorRootDir and picks a content
 * generator by testing the file extension against a static pattern map. It then writes the
 * generated bytes with a content type from ContentTypeMapper. The pattern map and its compiled
 * regex cache are built once and shared by every instance, and ProcessorRootDir and
 * DefaultPageFile must be set before ProcessRequest runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using TelneLor.Server.Interfaces;
using System;
using TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server
{
    public class BasicHttpRequestProcessor : IRequestProcessor
    {
        private readonly HttpListenerContext _context;
        private readonly ISWLogger _log;
        private readonly Regex _virtualDirRegEx;

        /// <summary>
        /// Keys are regex patterns tested against the file extension, dot included. "^\.htm?"
        /// matches, ignoring case, any extension beginning with .ht, so .htm and .html both
        /// qualify. The empty pattern matches every string, including the empty extension of a file
        /// with none, so it acts as a catch-all. Each strategy instance is shared by all requests
        /// running at the same time.
        /// </summary>
        private static readonly Dictionary<string, IContentGeneratorStrategy> TypePatternToGeneratorMap = new Dictionary<string, IContentGeneratorStrategy>
            {
                {@"^\.htm?", new HtmlTemplateGeneratorStrategy { HtmlTemplateRepository = new HtmlTemplateRepository() }},
                {string.Empty, new BinaryOutputGeneratorStrategy { BinaryFileRepository = new BinaryFileRepository() }},
            };

        /// <summary>
        /// The static constructor fills this with one compiled Regex per map key, and
        /// ProcessRequest looks it up by the same keys, so the two dictionaries must hold the same
        /// key set or the lookup throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, Regex> TypePatternRegExCache = new Dictionary<string, Regex>();

        public string ProcessorRootDir { get; set; }

        public string DefaultPageFile { get; set; }

        static BasicHttpRequestProcessor()
        {
            foreach (var typePattern in TypePatternToGeneratorMap)
            {
                TypePatternRegExCache.Add(typePattern.Key, new Regex(typePattern.Key, RegexOptions.IgnoreCase));
            }
        }

        /// <summary>
        /// Compared ignoring case, so "get" passes; any other method, such as PUT or DELETE, gets
        /// 405 and an empty body.
        /// </summary>
        private readonly HashSet<string> allowedHttpMethods = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GET",
            "HEAD",
            "POST", // HTTP POST is widely used by requests in OBVITO WAP pages.
        };

        public BasicHttpRequestProcessor(HttpListenerContext context, Regex virtualDirRegEx, ISWLogger log)
        {
            _virtualDirRegEx = virtualDirRegEx;
            _log = log;
            _context = context;
        }

        public void ProcessRequest()
        {
            try
            {
                _log.InfoFormat("HttpServer - {0} {1}", _context.Request.HttpMethod, _context.Request.Url);

                if (allowedHttpMethods.Contains(_context.Request.HttpMethod) == false)
                {
                    _context.Response.StatusCode = (int) HttpStatusCode.MethodNotAllowed;
                    _context.Response.OutputStream.Close();
                    return;
                }

                // The extension of the resolved file both selects the strategy and, later, sets
                // the response content type.
                var resource = GetRequestedResourceInfo();
                var content = new byte[0];
                var gotMatch = false;
                // Stops at the first pattern, in the map's enumeration order, whose regex matches
                // the extension; a file with no extension can match only the empty pattern.
                foreach (var typePattern in TypePatternToGeneratorMap)
                {
                    var strategyCheck = TypePatternRegExCache[typePattern.Key];
                    if (strategyCheck.IsMatch(resource.ResourceType))
                    {
                        gotMatch = true;
                        _log.DebugFormat("HttpServer - {0} strategy has been selected for processing request.", typePattern.Value.GetType().FullName);
                        content = typePattern.Value.Generate(_context, resource.GlobalResourceName, _log);
                        break;
                    }
                }

                // With no match, content stays the empty array, so a 400 goes out with a
                // zero-length body while the remaining steps still run.
                if (!gotMatch)
                {
                    _log.ErrorFormat("HttpServer - no strategy has been found for processing URL: {0}", _context.Request.Url);
                    _context.Response.StatusCode = (int) HttpStatusCode.BadRequest;
                }

                var contentMapper = new ContentTypeMapper();

                // Overwrites any ContentType the strategy set. The mapper turns ".css" into
                // text/css and ".html" into text/html, while ".htm", an upper-case ".HTML", an
                // empty extension or any name outside its enum gives application/octet-stream.
                _context.Response.ContentType = contentMapper.GetContentType(resource.ResourceType);
                // Set before the first Write, because the headers go out with it and the length
                // cannot change after that.
                _context.Response.ContentLength64 = content.Length;
                _context.Response.OutputStream.Write(content, 0, content.Length);
                _context.Response.OutputStream.Close();
            }
            catch(UnauthorizedAccessException e)
            {
                // Raised by the binary strategy when the file lies outside the allowed
                // directories, or by the file system, and answered with 403.
                _log.ErrorFormat("HttpServer - Error occurred during request processing - {0}, stack trace - {1}", e.Message, e.StackTrace);
                _context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                // Flush, close the stream if it can still be written, then close the response so
                // the client gets the status; if any of that throws, the stream is disposed
                // instead.
                try
                {
                    _context.Response.OutputStream.Flush();
                    if (_context.Response.OutputStream.CanWrite)
                    {
                        _context.Response.OutputStream.Close();
                    }
                    _context.Response.Close();
                }
                catch(Exception ex)
                {
                    _log.ErrorFormat("HttpServer - Error occurred during request processing - {0}, stack trace - {1}", ex.Message, ex.StackTrace);
                    _context.Response.OutputStream.Dispose();
                }

            }
            catch (Exception e)
            {
                // Any other failure, such as FileInfo.Length throwing FileNotFoundException for a
                // missing file, becomes 400 and is closed the same way.
                _log.ErrorFormat("HttpServer - Error occurred during request processing - {0}, stack trace - {1}", e.Message, e.StackTrace);
                _context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                try
                {
                    _context.Response.OutputStream.Flush();
                    if (_context.Response.OutputStream.CanWrite)
                    {
                        _context.Response.OutputStream.Close();
                    }
                    _context.Response.Close();
                }
                catch(Exception ex)
                {
                    _log.ErrorFormat("HttpServer - Error occurred during request processing - {0}, stack trace - {1}", ex.Message, ex.StackTrace);
                    _context.Response.OutputStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Replaces the virtual-directory prefix of the URL path with "/", maps a bare "/" to
        /// DefaultPageFile and drops the leading slash. With VirtualDir "/proxy/",
        /// "/proxy/css/a.css" becomes "css/a.css", and "/proxy/" becomes "/" and then
        /// DefaultPageFile.
        /// </summary>
        private ResourceInfo GetRequestedResourceInfo()
        {
            var localResourceName = _context.Request.Url.AbsolutePath;
            localResourceName = _virtualDirRegEx.Replace(localResourceName, "/");

            localResourceName = string.Compare(localResourceName, @"/", StringComparison.InvariantCultureIgnoreCase) == 0
                                    ? localResourceName + DefaultPageFile
                                    : localResourceName;

            // The string is never empty here: AbsolutePath starts with "/" and the replacement
            // puts one back, so one character is always there to remove.
            localResourceName = localResourceName.Remove(0, 1);

            return new ResourceInfo
                       {
                           ResourceRootPath = ProcessorRootDir,
                           LocalResourceName = localResourceName,
                       };
        }

        /// <summary>
        /// Pairs the root folder with the request-relative name and derives the file path and
        /// extension on every read.
        /// </summary>
        public class ResourceInfo
        {
            public string ResourceRootPath { get; set; }

            public string LocalResourceName { get; set; }

            public string GlobalResourceName
            {
                get
                {
                    // Turns URL slashes into Windows separators before combining, so root C:\site
                    // and "css/a.css" give C:\site\css\a.css; a null root makes Path.Combine
                    // throw.
                    return Path.Combine(ResourceRootPath, LocalResourceName.Replace('/', '\\'));
                }
            }

            public string ResourceType
            {
                get
                {
                    // The extension with its dot, such as ".css", or empty when the name has none.
                    return Path.GetExtension(GlobalResourceName);
                }
            }
        }
    }
}
