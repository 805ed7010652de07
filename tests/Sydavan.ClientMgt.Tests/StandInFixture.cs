using System;
using System.Threading;
using Sydavan.ClientMgt;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sydavan.ClientMgt.Tests
{
    /// <summary>
    /// Base of the tests: the stand-in is one per process, so each test loads its store anew.
    /// </summary>
    public abstract class StandInTest
    {
        protected StandInTest()
        {
            CLIMGT_Interop.ReloadConf(null);
        }

        /// <summary>Waits until the condition holds, for a few seconds at most.</summary>
        protected static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(20);
            // Checked once more after the deadline, so a condition met during the last sleep still
            // counts.
            return condition();
        }
    }
}
