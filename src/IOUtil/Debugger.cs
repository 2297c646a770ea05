/*
 * Collects timestamped debug lines for a helper thread. When that thread reports Debugging, each
 * line goes straight to Trace. Otherwise it is stored for the calling thread, and ToString joins
 * the stored lines with CRLF. Initialize starts the thread and hands it this object, and
 * Uninitialize stops it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

namespace Com.IOUtil
{
    public class Debugger
    {
        private DebuggerThread thread = new DebuggerThread();
        Dictionary<int, string> messages = new Dictionary<int, string>();
        public void Initialize()
        {
            thread.Start();

            thread.Message = this;
        }
        public void Uninitialize()
        {
            thread.Stop();
        }
        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();

            lock (messages)
            {
                foreach (string message in messages.Values)
                {
                    buffer.Append(message + "\r\n");
                }
            }

            return buffer.ToString();
        }
        public void WriteLine(string message)
        {
            string msg = "[" + DateTime.Now.ToString("HH:mm:ss") + "]\t" + message;
            if (thread.Debugging)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else
            {
                lock (messages)
                {
                    // Keyed by managed thread id, so a thread's newer line replaces its older one
                    // and only the latest line per thread is kept.
                    messages[System.Threading.Thread.CurrentThread.ManagedThreadId] = msg;
                }
            }
        }
    }
}
