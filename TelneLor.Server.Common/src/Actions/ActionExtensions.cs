/*
 * Runs a delegate on a Task with WOW64 file-system redirection switched off, so a 32-bit process
 * on 64-bit Windows reaches the real system directories. Prepare64BitTask builds an unstarted task
 * and wraps the action in a disable/revert pair only for a 32-bit process. The async method starts
 * that task and returns it. The sync method waits on it and rethrows any failure as a flattened
 * AggregateException.
 */
using System;
using System.Threading.Tasks;

namespace TelneLor.Server.Common.Actions
{
    public static class ActionExtensions
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr oldValue);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);

        public static void RunWithDisabledWow64FsRedirection(this Action action)
        {
            try
            {
                Task task = action.RunAsyncWithDisabledWow64FsRedirection();
                if (task != null)
                {
                    task.Wait();
                }
            }
            catch (AggregateException ex)
            {
                // Flatten merges nested AggregateExceptions, so callers see one level of inner
                // exceptions.
                throw ex.Flatten();
            }
        }

        public static System.Threading.Tasks.Task RunAsyncWithDisabledWow64FsRedirection(this Action action)
        {
            System.Threading.Tasks.Task task = Prepare64BitTask(action);
            if (task != null)
            {
                task.Start();
            }
            return task;
        }

        private static System.Threading.Tasks.Task Prepare64BitTask(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // On a 32-bit OS no task is created, so neither public method runs the action and the
            // async one returns null.
            if (Environment.Is64BitOperatingSystem == false)
            {
                return null;
            }
            Action action2 = action;
            // A 64-bit process is not redirected, so its action runs unwrapped.
            if (Environment.Is64BitProcess == false)
            {
                action2 =
                    (delegate
                         {
                             bool isRedirectionDisabled = false;
                             IntPtr oldValue = new IntPtr();
                             try
                             {
                                 // Redirection is switched per thread, so the disable call and the
                                 // action must run in the same task body.
                                 isRedirectionDisabled = Wow64DisableWow64FsRedirection(ref oldValue);
                                 action();
                             }
                             finally
                             {
                                 // Revert only if disabling succeeded, since oldValue holds
                                 // nothing usable otherwise.
                                 if (isRedirectionDisabled)
                                 {
                                     Wow64RevertWow64FsRedirection(oldValue);
                                 }
                             }

                         }
                        );
            }

            return new System.Threading.Tasks.Task(action2);
        }
    }
}
