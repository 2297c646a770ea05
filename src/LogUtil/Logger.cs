/*
 * Static logger that writes timestamped lines to one file through a TextWriterTraceListener
 * registered with System.Diagnostics.Trace. Initial must run first, because logFile starts empty
 * and the listener opens it on first access; if Initial throws, flag becomes 1 and every later
 * write goes straight to the file through File.AppendAllText. Change closes the current listener
 * and reinitializes on a new file, and UnInitial clears all Trace listeners and closes it.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Com.LogUtil
{
    public static class Logger
    {
        #region メンバ

        /// <summary>
        /// The listener is created on first use and cached until Change or UnInitial closes it.
        /// </summary>
        private static TextWriterTraceListener twtl = null;
        private static string logFile = "";
        /// <summary>
        /// 0 routes writes through Trace and 1 appends directly to logFile; once set to 1 it is
        /// never reset.
        /// </summary>
        private static int flag = 0;

        #endregion


        #region 初期化

        public static void UnInitial()
        {
            // Clears every Trace listener, not only the one Initial added.
            if (Trace.Listeners.Count > 0) Trace.Listeners.Clear();
            Trace.Close();
            CloseTWTL();
        }

        public static void Initial(string file)
        {
            try
            {
                logFile = file;
                // Reading TWTL opens the file, so a bad path throws here and lands in the catch.
                Trace.Listeners.Add(TWTL);
                Trace.AutoFlush = true;
            }
            catch (Exception ex)
            {
                flag = 1;
                // The failure itself becomes the first line of the direct-append log.
                AppendAllText(ex.ToString());
            }
        }

        private static TextWriterTraceListener TWTL
        {
            get
            {
                if (twtl == null)
                {
                    FileStream fs = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    twtl = new TextWriterTraceListener(fs);
                }
                return twtl;
            }
        }

        public static void Change(string file)
        {
            // Removing before closing keeps Trace from writing to a closed listener.
            if (Trace.Listeners.Contains(twtl))
            {
                Trace.Listeners.Remove(twtl);
            }
            CloseTWTL();
            Initial(file);
        }

        private static void CloseTWTL()
        {
            if (twtl != null)
            {
                twtl.Close();
                twtl = null;
            }
        }

        #endregion


        public static void WriteLine(string message)
        {
            if (flag == 0)
            {
                TraceMessage(message);
            }
            else if (flag == 1)
            {
                AppendAllText(message);
            }
        }

        // Trace.WriteLine(msg) だと1行に大量の出力があった際にメッセージが欠落する。（2011/5/18）
        public static void TraceMessage(string message)
        {
            Trace.WriteLine("[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]" + "\t" + message);
            // Flush after each line is kept because long single-line output was losing messages
            // without it. Trace.Refresh is not called: it drops the listener that Initial added.
            Trace.Flush();
        }

        public static void WriteLineIf(bool condition, string message)
        {
            if (flag == 0)
            {
                // Trace checks the condition, but the timestamped string is built even when it is
                // false.
                Trace.WriteLineIf(condition, "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]" + "\t" + message);
                Trace.Flush();
            }
            else if (flag == 1)
            {
                if (condition)
                {
                    AppendAllText(message);
                }
            }
        }

        private static void AppendAllText(string message)
        {
            File.AppendAllText(logFile, "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]" + "\t" + message + "\r\n");
        }
    }
}
