/*
 * Finds test inputs by walking from the test run's base directory up through each parent folder
 * until the relative path names an existing file.
 */
using System;
using System.IO;

namespace TelneLor.Server.AdminConsole.Tests
{
    internal static class TestPaths
    {
        public static string BinFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// A file of the source tree, found from the test output folder upwards.
        /// </summary>
        public static string SourceFile(string relativePath)
        {
            // The match nearest the output folder wins; past the root Parent is null, and the
            // relative path goes into FileNotFoundException.
            for (var folder = new DirectoryInfo(BinFolder); folder != null; folder = folder.Parent)
            {
                var candidate = Path.Combine(folder.FullName, relativePath);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }

            throw new FileNotFoundException(relativePath);
        }
    }
}
