/*
 * Starts socat to link two pseudo-terminals under a temporary directory unique to this instance.
 * It hands one end to StandInChiller and exposes the other as DevicePort. Dispose undoes this in
 * reverse order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ChillerStandIn;

namespace AuroraChiller.Tests
{
    /// <summary>
    /// A pty pair made by socat, with the stand-in chiller on one end; the driver opens DevicePort.
    /// One per test class.
    /// </summary>
    public sealed class StandInLine : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps fixtures that run at the same time from sharing link
        /// paths.
        /// </summary>
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "chiller-" + Guid.NewGuid().ToString("N"));
        private readonly Process _Socat;

        public string DevicePort => Path.Combine(_Dir, "device");
        public StandInChiller Chiller { get; }

        public StandInLine()
        {
            Directory.CreateDirectory(_Dir);
            string standInPort = Path.Combine(_Dir, "standin");
            _Socat = Process.Start("socat", $"pty,raw,echo=0,link={standInPort} pty,raw,echo=0,link={DevicePort}");
            // This waits up to 100 × 50 ms = 5 s for socat to create both links. After that it
            // continues regardless, so a link that never appeared only fails when StandInChiller
            // or the driver opens it.
            for (int i = 0; i < 100 && !(File.Exists(standInPort) && File.Exists(DevicePort)); i++)
            {
                Thread.Sleep(50);
            }
            Chiller = new StandInChiller(standInPort);
        }

        public void Dispose()
        {
            // The chiller closes its end before socat is killed. The recursive delete then removes
            // the directory and anything left inside it.
            Chiller.Dispose();
            _Socat.Kill();
            _Socat.WaitForExit();
            Directory.Delete(_Dir, true);
        }
    }
}
