using System;
using System.Threading;
using TelneLor.Server.BusinessObjects.Observables;
using Xunit;

namespace TelneLor.Server.AdminConsole.Tests
{
    public class ObserverProgressFormTests
    {
        // Needs a display (.ci/test runs the tests under Xvfb): the dialog is really shown. The ticket
        // is observed without a login, so the observation is refused.
        [Fact]
        public void AFailingObservationClosesTheDialogAndReachesTheCaller()
        {
            var ticket = new ObservationTicket<int>();
            Exception caught = null;
            var thread = new Thread(() =>
            {
                try
                {
                    ObserverProgressForm.ObserveWithProgressBar(ticket, marqueeProgress: true);
                }
                catch (Exception ex)
                {
                    caught = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();

            Assert.True(thread.Join(TimeSpan.FromSeconds(30)), "the progress dialog never closed");
            Assert.IsType<UnauthorizedAccessException>(caught);
        }
    }
}
