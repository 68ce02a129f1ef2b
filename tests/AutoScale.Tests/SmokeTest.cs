using System.Threading;
using Xunit;

// Tests open loopback peers, pseudo-terminals and files beside the test assembly: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoScale.Tests
{
    internal static class TestHost
    {
        /// <summary>The drivers and peers answer on pool threads, and the stations leave timers running:
        /// a pool that starts larger keeps a peer's answer from waiting behind them.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void WidenThreadPool() { ThreadPool.SetMinThreads(64, 64); }

        /// <summary>The test host's BaseDirectory lacks the trailing separator that the program's paths
        /// (BaseDirectory + "Resources/db/WordBank.xml") take for granted: they are pointed at the shipped word bank here.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void FindTheShippedWordBank()
        {
            string wordBank = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Resources", "db", "WordBank.xml");
            MultiLanguage.Common.Mtd.filePathWordBank = wordBank;
            global::Common.Mtd.filePathWordBank = wordBank;
        }
    }
}
