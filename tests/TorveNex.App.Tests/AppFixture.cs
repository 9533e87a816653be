using System;
using System.IO;
using System.Linq;
using Platform;
using TorveNex.App.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorveNex.App.Tests
{
    /// <summary>
    /// One phone and one Backend for every test: the platform stand-in on a fresh data folder,
    /// the Backend in-process on a free loopback port.
    /// </summary>
    public static class AppFixture
    {
        private static readonly object Gate = new object();
        private static bool started;

        public static void Start()
        {
            lock (Gate)
            {
                if (started) return;
                var dataDir = Path.Combine(Path.GetTempPath(), "torvenex-tests-" + Guid.NewGuid().ToString("N"));
                Phone.Init(dataDir);
                var backend = BackendServer.Start("http://127.0.0.1:0");
                AppConfig.ApiUrl = backend.Urls.First() + "/";
                started = true;
            }
        }
    }
}
