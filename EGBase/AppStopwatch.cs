/*
 * Times one named operation and appends start, step and end records to a log file, each prefixed
 * with the local time in brackets. The constructor logs the start and starts the clock, LogStep
 * records the elapsed time while it runs, and Stop or Dispose (as at the end of a using block)
 * logs the end once.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace EGBase
{
    public class AppStopwatch : IDisposable
    {
        private readonly string _methodName;
        private readonly Stopwatch _stopwatch;
        private readonly string _logFile;
        public AppStopwatch(string methodName, string logFile)
        {
            _methodName = methodName;
            _logFile = logFile;
            _stopwatch = new Stopwatch();
            // The clock has not started yet, so the start record always reports 0 ms.
            string logRecord = "{0}: start: elapsed: {1} ms";
            Log(string.Format(logRecord, _methodName, _stopwatch.Elapsed.TotalMilliseconds));
            _stopwatch.Start();
        }

        public void Stop()
        {
            // Guarding on IsRunning makes a second Stop, or Dispose after Stop, write nothing.
            if (_stopwatch.IsRunning)
            {
                _stopwatch.Stop();
                string logRecord = "{0}: end: elapsed: {1} ms";
                Log(string.Format(logRecord, _methodName, _stopwatch.Elapsed.TotalMilliseconds));
            }
        }

        public void LogStep(string msg)
        {
            if (_stopwatch.IsRunning)
            {
                string logRecord = "{0}: {1} elapsed: {2} ms";
                Log(string.Format(logRecord, _methodName, msg, _stopwatch.Elapsed.TotalMilliseconds));
            }
        }
        private void Log(string message)
        {
            File.AppendAllText(_logFile, string.Format("[{0}] {1}{2}",
                DateTime.Now,
                message,
                Environment.NewLine));
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
