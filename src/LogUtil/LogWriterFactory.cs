/*
 * Picks a log writer: a file writer when a non-empty path is given, otherwise a writer that only
 * sends lines to Trace and whose Dispose does nothing.
 */
using System;

namespace Com.LogUtil
{
    public static class LogWriterFactory
    {
        public static ILogWriter Create(string logFile, int maxSize)
        {
            // Null and empty paths both select TraceWriter, and maxSize is then ignored.
            if (logFile != null && logFile.Length > 0)
            {
                return new LogWriter(logFile, maxSize);
            }
            else
            {
                return new TraceWriter();
            }
        }
    }
    /// <summary>
    /// 仅仅负责VS调试显示
    /// </summary>
    public class TraceWriter : ILogWriter, IDisposable
    {
        public void WriteLine(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }
        #region IDisposable 成员

        public void Dispose()
        {
        }

        #endregion
    }

}
