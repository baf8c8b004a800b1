/*
 * Lets one caller wait on a string key while another caller later supplies the value, through one
 * process-wide table guarded by a single static lock. Registering creates a TaskCompletionSource,
 * shared by all keys of a group, and hands back a typed task. SetResultForToken completes that
 * task, and RemoveWaitToken drops the key together with every key sharing its source. Keys remain
 * in the table after completion until they are removed, so a key cannot be registered again before
 * removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;

namespace TelneLor.Server.RoleOTIProxy.Common
{
    public class OtiUSynchronizer
    {
        private static OtiUSynchronizer instance = new OtiUSynchronizer();

        public static OtiUSynchronizer Instance
        {
            get
            {
                return instance;
            }
        }

        private ISWLogger log = new SWLogger();
        private static object locker = new object();
        /// <summary>
        /// Maps each key to its completion source; keys registered together point at one shared
        /// source object.
        /// </summary>
        private Dictionary<string, TaskCompletionSource<object>> data = new Dictionary<string, TaskCompletionSource<object>>();

        private OtiUSynchronizer() { }


        public bool RegisterWaitToken<T>(string key, out Task<T> token)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");

            token = null;
            lock (locker)
            {
                if (data.ContainsKey(key))
                {
                    log.DebugFormat("Key {0} has existing wait token.", key);
                    return false;
                }

                log.DebugFormat("Creating new wait token for key {0}.", key);
                data[key] = new TaskCompletionSource<object>();
                // The cast runs only when the source completes, so a value of the wrong type
                // faults the returned task with InvalidCastException instead of failing in the
                // setter.
                token = data[key].Task.ContinueWith((t) => (T)t.Result);
                return true;
            }
        }

        public bool RegisterWaitToken<T>(string[] keys, out Task<T> token)
        {
            if (keys == null)
                throw new ArgumentNullException("keys");

            if (keys.Length == 0 || keys.Any(string.IsNullOrWhiteSpace))
                throw new ArgumentException("Keys must contain at least 1 key and other keys must not be empty.", "keys");

            token = null;
            lock (locker)
            {
                // Every key is checked before any is written, so a single clash returns false and
                // leaves the table unchanged.
                foreach (string key in keys)
                {
                    if (data.ContainsKey(key))
                    {
                        log.DebugFormat("Key {0} has existing wait token.", key);
                        return false;
                    }
                }

                TaskCompletionSource<object> source = new TaskCompletionSource<object>();
                foreach (string key in keys)
                {
                    data[key] = source;
                    log.DebugFormat("Creating new wait token for key {0}.", key);
                }
                // Completing any key of the group finishes this one task; e.g. after registering
                // keys a and b, SetResultForToken("b", 5) resolves the wait with 5.
                token = source.Task.ContinueWith((t) => (T)t.Result);
                return true;
            }
        }

        public bool SetResultForToken<T>(string key, T result)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");

            lock (locker)
            {
                if (data.ContainsKey(key))
                {
                    log.DebugFormat("Setting result {0} for key {1}.", result, key);
                    // The source stays in the table, so a second result for this key, or for
                    // another key of its group, throws InvalidOperationException from SetResult.
                    data[key].SetResult(result);
                    return true;
                }
                else
                {
                    log.DebugFormat("Token with key {0} doesn't exist", key);
                    return false;
                }
            }
        }


        public void RemoveWaitToken(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");

            lock (locker)
            {
                TaskCompletionSource<object> token;
                // Removing a key does not complete its task, so a caller still awaiting it is not
                // released.
                if (data.TryGetValue(key, out token))
                {
                    // Copied to a list first because removing entries while enumerating the
                    // dictionary would throw; matching by source removes the whole group.
                    List<KeyValuePair<string, TaskCompletionSource<object>>> keys = data.Where((o) => o.Value == token).ToList();
                    foreach (KeyValuePair<string, TaskCompletionSource<object>> pair in keys)
                    {
                        log.DebugFormat("Removing key {0}.", pair);
                        data.Remove(pair.Key);
                    }
                }
            }
        }
    }
}
