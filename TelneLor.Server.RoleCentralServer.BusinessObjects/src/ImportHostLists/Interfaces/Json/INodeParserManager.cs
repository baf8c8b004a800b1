/*
 * Declares a disposable parser that tries to turn a stream, read with a guessed encoding, into a
 * host list DTO.
 */
using System;
using System.IO;
using System.Text;
using TelneLor.Server.Common.HostListDto;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Interfaces.Json
{
    internal interface INodeParserManager : IDisposable
    {
        /// <summary>
        /// Returns false instead of throwing when the stream cannot be parsed, and leaves the
        /// result in the out parameter.
        /// </summary>
        bool TryParse(Stream stream, Encoding guesedEncoding, out HostListDto result);
    }
}
