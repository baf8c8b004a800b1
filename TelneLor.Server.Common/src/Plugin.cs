/*
 * Finds types implementing interface T by loading every .dll in one folder, adding the assemblies
 * already in the current AppDomain, and scanning all their types. The folder defaults to the
 * directory of the assembly containing this class, or comes from a supplied delegate. A missing
 * folder only logs a warning; files that fail to load and assemblies whose types cannot be listed
 * are skipped silently.
 */
using TelneLor.Server.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TelneLor.Server.Common
{
    public class Plugin
    {
        private readonly ISWLogger log = new SWLogger();
        private Func<string> _getLocalFolder;

        public Plugin()
        {
            _getLocalFolder = () => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// The delegate is called on every GetClasses call.
        /// </summary>
        public Plugin(Func<string> getLocalFolder)
        {
            _getLocalFolder = getLocalFolder;
        }

        /// <summary>
        /// Matches only types listing T among their interfaces, so a class T yields nothing;
        /// interfaces extending T are included.
        /// </summary>
        public IEnumerable<Type> GetClasses<T>() where T : class
        {
            List<Type> classes = new List<Type>();
            log.InfoFormat("Get all classes of type: '{0}'", typeof(T).FullName);
            string[] files = new string[0];
            var localDir = _getLocalFolder();

            if (Directory.Exists(localDir))
            {
                files = Directory.GetFiles(localDir, "*.dll", SearchOption.TopDirectoryOnly);
            }
            else
            {
                log.WarnFormat("Plugin loading: folder '{0}' does not exist.", localDir);
            }
  
            var assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            foreach (string file in files)
            {
                try
                {
                    var assembly = Assembly.LoadFile(file);
                    log.DebugFormat("Inspecting assembly '{0}'", assembly.FullName);
                    assemblies.Add(assembly);
                }
                catch (Exception)
                {
                }
            }

            foreach (var assembly in assemblies)
            {
                try
                {
                    // If any type fails to load, GetTypes throws and the whole assembly is
                    // skipped.
                    classes.AddRange(assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(T))));
                }
                catch (Exception)
                {
                }
            }

            // Drops Type objects repeated across the combined assembly list.
            classes = classes.Distinct().ToList();

            foreach (var cl in classes)
            {
                log.InfoFormat("Found class: '{0}'", cl.FullName);
            }

            return classes;
        }
    }
}
