/*
 * Runs one background thread that waits on two events: a machine-wide named manual-reset event and
 * a private join event. It writes the latest Message to Trace once, but only if the named event
 * fires first. Start creates both events and the thread, and Stop signals the join event, waits
 * for the thread and closes both handles. Calling Start twice, or Stop without Start, does
 * nothing.
 */
using System.Diagnostics;
using System.Security.AccessControl;
using System.Threading;

namespace Com.IOUtil
{
    internal sealed class DebuggerThread
    {
        public void Start()
        {
            if (thread != null)
            {
                return;
            }

            // The named event is created with full control for SYSTEM and the Administrators
            // group. createdNew is not consulted, so if an event of that name already exists it is
            // simply opened.
            EventWaitHandleSecurity security = new EventWaitHandleSecurity();
            security.AddAccessRule(new EventWaitHandleAccessRule(@"NT AUTHORITY\SYSTEM", EventWaitHandleRights.FullControl, AccessControlType.Allow));
            security.AddAccessRule(new EventWaitHandleAccessRule(@"BUILTIN\Administrators", EventWaitHandleRights.FullControl, AccessControlType.Allow));

            bool createdNew = false;
            debugEventHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Diagnostics_Event", out createdNew, security);

            joinEventHandle = new AutoResetEvent(false);
            message = "";

            thread = new Thread(new ThreadStart(ThreadProc));
            thread.Start();
        }

        public void Stop()
        {
            if (thread != null)
            {
                joinEventHandle.Set();
                thread.Join();

                joinEventHandle.Close();
                debugEventHandle.Close();

                thread = null;
            }
        }

        public bool Debugging
        {
            get
            {
                if (thread == null)
                {
                    return false;
                }
                else
                {
                    // A zero timeout tests the event without blocking. Because it is manual-reset,
                    // it stays signalled until reset, so once set this returns true on every read.
                    return debugEventHandle.WaitOne(0, false);
                }
            }
        }

        public object Message
        {
            set
            {
                lock (this)
                {
                    message = value;
                }
            }
        }

        private void ThreadProc()
        {
            WaitHandle[] waitHandles = { joinEventHandle, debugEventHandle };

            // WaitAny returns the lowest index among the signalled handles. If both are set, the
            // join event wins and nothing is written; either way the thread then exits.
            if (WaitHandle.WaitAny(waitHandles) != 0)
            {
                object formatted = null;
                lock (this)
                {
                    formatted = message;
                }

                Trace.WriteLine(formatted);
            }
        }

        private Thread thread = null;
        private EventWaitHandle joinEventHandle = null;
        private EventWaitHandle debugEventHandle = null;
        private object message = null;
    }
}
