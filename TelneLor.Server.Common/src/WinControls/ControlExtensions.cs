using System;
using System.Windows.Forms;

namespace TelneLor.Server.Common.WinControls
{
    /// <summary>
    /// Runs an action on the thread that owns a control.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action at once when called on the control's own thread (or before its handle
        /// exists); otherwise marshals it there with Invoke and waits for it to finish.
        /// </summary>
        /// <param name="control">The control whose thread runs the action.</param>
        /// <param name="action">The action to run.</param>
        public static void InvokeControlAction(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
