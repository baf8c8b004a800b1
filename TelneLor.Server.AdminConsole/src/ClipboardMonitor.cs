using System;
using System.Linq;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Raises ClipboardChanged when the formats on the clipboard change. The form adds it to its
    /// controls; it looks at the clipboard on its own thread once per interval.
    /// </summary>
    public class ClipboardMonitor : Control
    {
        /// <summary>
        /// Carries what the clipboard holds after the change.
        /// </summary>
        public class ClipboardChangedEventArgs : EventArgs
        {
            public ClipboardChangedEventArgs(IDataObject dataObject)
            {
                DataObject = dataObject;
            }

            public IDataObject DataObject { get; private set; }
        }

        private const int CheckInterval = 500;

        private readonly Timer timer;
        private string lastFormats = string.Empty;

        public event EventHandler<ClipboardChangedEventArgs> ClipboardChanged;

        public ClipboardMonitor()
        {
            Visible = false;
            timer = new Timer { Interval = CheckInterval };
            timer.Tick += timer_Tick;
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            IDataObject dataObject;
            try
            {
                dataObject = Clipboard.GetDataObject();
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                // The clipboard is held by another program; the next tick looks again.
                return;
            }

            var formats = dataObject == null ? string.Empty : string.Join("|", dataObject.GetFormats().OrderBy(format => format));
            if (formats == lastFormats)
            {
                return;
            }

            lastFormats = formats;
            var handler = ClipboardChanged;
            if (handler != null)
            {
                handler(this, new ClipboardChangedEventArgs(dataObject));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
