/*
 * Records the size of every log4net file appender's file when constructed, then ReadNewLines reads
 * each file from that recorded offset to its end, so callers see only lines written in between.
 * Log.Configure must run before the appenders are listed, because the file list comes from
 * whatever repositories exist at that moment; with no file appender the constructor throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using log4net;
using log4net.Appender;

namespace ValteMex.TelneLor.Licensor.Tests
{
    /// <summary>
    /// Reads what the licensor writes to its log file(s) from the moment this is made: logging is
    /// set up as the licensor's Main sets it up, and the files are the file appenders it got.
    /// </summary>
    internal sealed class LogTail
    {
        /// <summary>
        /// Keyed by appender file path; the value is the byte offset where new content begins.
        /// </summary>
        private readonly Dictionary<string, long> _startLengths = new Dictionary<string, long>();

        public LogTail()
        {
            ValteMex.Logging.Log.Configure();
            foreach (string file in LogFiles())
            {
                // A file not yet created counts as length 0, so everything later written to it is
                // new.
                _startLengths[file] = File.Exists(file) ? new FileInfo(file).Length : 0;
            }
            if (_startLengths.Count == 0)
            {
                throw new InvalidOperationException("Logging writes to no file.");
            }
        }

        private static IEnumerable<string> LogFiles()
        {
            // Distinct makes two appenders sharing one file read once, not twice.
            return LogManager.GetAllRepositories()
                .SelectMany(repository => repository.GetAppenders())
                .OfType<FileAppender>()
                .Select(appender => appender.File)
                .Distinct();
        }

        public string[] ReadNewLines()
        {
            var lines = new List<string>();
            // Lines come back grouped file by file, not interleaved by the time they were written.
            foreach (KeyValuePair<string, long> start in _startLengths)
            {
                if (!File.Exists(start.Key))
                {
                    continue;
                }
                // ReadWrite and Delete sharing let the file open while log4net still holds it for
                // writing.
                using (var stream = new FileStream(start.Key, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    // If the file shrank below its recorded length, reading starts at its current
                    // end: recorded 500, now 200, seek to 200, nothing read.
                    stream.Seek(Math.Min(start.Value, stream.Length), SeekOrigin.Begin);
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            lines.Add(line);
                        }
                    }
                }
            }
            return lines.ToArray();
        }
    }
}
