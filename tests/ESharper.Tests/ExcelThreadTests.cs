/*
 * Checks both routes for running code on Excel's thread: a command action runs exactly once after
 * FenreRixESharperInvoke, and a queued function called from a worker thread returns its value.
 */
using System.Threading.Tasks;
using Xunit;

namespace ESharper.Tests
{
    public class ExcelThreadTests
    {
        [Fact]
        public void CommandInvokeRunsTheActionOnceThroughExcel()
        {
            int runs = 0;
            ExcelCommandInvoke.Invoke(() => runs++);
            ExcelCommandInvoke.FenreRixESharperInvoke();

            Assert.Equal(1, runs);
        }

        [Fact]
        public async Task QueueInvokeFromAWorkerThreadGivesBackTheValue()
        {
            ExcelQueueInvoke.Initialize();

            Assert.Equal(42, await Task.Run(() => ExcelQueueInvoke.Invoke(() => 42)));
        }
    }
}
