using System;
using System.Diagnostics;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    /// <summary>
    /// Times the block it is used in and writes the time it took to the debug output when disposed.
    /// </summary>
    public class PerfTimer : IDisposable
    {
        private readonly string _name;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public PerfTimer(string name)
        {
            _name = name;
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            Debug.WriteLine(string.Format("{0}: {1} ms", _name, _stopwatch.ElapsedMilliseconds));
        }
    }
}
