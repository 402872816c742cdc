/*
 * Checks that one PBBackgroundWorker, with a completion callback registered once, can be started
 * twice and reports each run on its own.
 */
using System;
using System.Threading;
using Xunit;

namespace NorvoRa.Tests
{
    public class PBBackgroundWorkerTests
    {
        [Fact]
        public void ASecondRun_RunsOnlyItsOwnFunction_AndCompletionCarriesItsException()
        {
            PBBackgroundWorker worker = new PBBackgroundWorker();
            AutoResetEvent completed = new AutoResetEvent(false);
            Exception error = null;
            int firstRuns = 0;
            // AutoResetEvent resets itself after each WaitOne, so the second wait needs a second
            // completion.
            worker.completeProcess(e => { error = e; completed.Set(); });

            worker.startProcess(() => firstRuns++);
            Assert.True(completed.WaitOne(10000));
            Assert.Null(error);
            worker.startProcess(() => { throw new InvalidOperationException("device lost"); });
            Assert.True(completed.WaitOne(10000));

            // firstRuns staying at 1 shows that the second start did not run the first function
            // again.
            Assert.Equal(1, firstRuns);
            Assert.Equal("device lost", error.Message);
        }
    }
}
