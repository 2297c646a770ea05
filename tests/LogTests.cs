/*
 * Checks the logging classes that write through Trace or to files: Debugger, the static Logger and
 * Logger3, and LogWriter with LogCfgParameter and WriterStream. Trace tests attach a StringWriter
 * listener, and file tests read back what was written under TestDir folders. Logger3 also runs
 * inside a separate AppDomain so that it reads a config written by RunLogger3. Writers are closed
 * or uninitialised before their files are read.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Com.IOUtil;
using Com.LogUtil;
using Xunit;

namespace Com.Util.Tests
{
    /// <summary>
    /// Debugger, Logger and Logger3 share the process-wide Trace listeners, so their tests run
    /// one after another in this class.
    /// </summary>
    public class TraceTests
    {
        [Fact]
        public void DebuggerKeepsLatestLineUntilDiagnosticsEventSendsLinesToTrace()
        {
            StringWriter traced = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(traced);
            Trace.Listeners.Add(listener);
            // Uses the full name because System.Diagnostics.Debugger is also in scope.
            Com.IOUtil.Debugger debugger = new Com.IOUtil.Debugger();
            debugger.Initialize();
            try
            {
                debugger.WriteLine("debug-first");
                debugger.WriteLine("debug-second");
                // Only the latest line is kept, and nothing reaches Trace until the named event is
                // set.
                Assert.DoesNotContain("debug-first", debugger.ToString());
                Assert.Contains("debug-second", debugger.ToString());
                Assert.DoesNotContain("debug-second", traced.ToString());

                // The named event must exist by now; OpenExisting throws if it does not.
                using (EventWaitHandle diagnostics = EventWaitHandle.OpenExisting("Diagnostics_Event"))
                {
                    diagnostics.Set();
                    // Setting the event flushes the kept line to Trace on another thread, hence
                    // the polling. Afterwards new lines go straight to Trace with the "]\t" stamp
                    // prefix.
                    Assert.True(TestDir.WaitFor(() => traced.ToString().Contains("debug-second")));
                    debugger.WriteLine("debug-third");
                    Assert.Contains("]\tdebug-third", traced.ToString());
                }
            }
            finally
            {
                // Runs even on failure, because the listener collection is shared by the whole
                // process.
                debugger.Uninitialize();
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void LoggerWritesLinesAndChangeSwitchesFile()
        {
            string dir = TestDir.New("logger");
            string a = Path.Combine(dir, "a.log"), b = Path.Combine(dir, "b.log"), c = Path.Combine(dir, "c.log");
            try
            {
                Logger.Initial(a);
                Logger.WriteLine("logger-one");
                Logger.WriteLineIf(false, "logger-hidden");
                Logger.WriteLineIf(true, "logger-shown");
                // Change sends later lines to b.log. The later UnInitial and Initial(c) then start
                // c.log afresh.
                Logger.Change(b);
                Logger.WriteLine("logger-two");
                Logger.UnInitial();
                Logger.Initial(c);
                Logger.WriteLine("logger-three");
            }
            finally
            {
                // Closes c.log on the normal path, or whichever file is open if an earlier step
                // threw.
                Logger.UnInitial();
            }
            string first = TestDir.Read(a), second = TestDir.Read(b), third = TestDir.Read(c);
            // Each line is a bracketed "yyyy-MM-dd HH:mm:ss" stamp, a tab, then the text.
            Assert.Matches(@"(?m)^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\]\tlogger-one\r?$", first);
            Assert.Contains("]\tlogger-shown", first);
            Assert.DoesNotContain("logger-hidden", first);
            Assert.DoesNotContain("logger-two", first);
            Assert.Contains("]\tlogger-two", second);
            Assert.DoesNotContain("logger-one", second);
            Assert.Contains("]\tlogger-three", third);
            Assert.DoesNotContain("logger-two", third);
        }

        [Fact]
        public void Logger3WritesEntriesToDailyFileAndStartsNextPastMaxSize()
        {
            // Path.GetFullPath rejects an empty string, so this process's configuration must
            // supply Log_PathDir.
            string dir = Path.GetFullPath(XmlUtil.ConfigurationSettings.AppSettings("Log_PathDir", ""));
            Directory.CreateDirectory(dir);
            // Removes old files so that the day's file numbering starts at _0.
            foreach (string old in Directory.GetFiles(dir)) File.Delete(old);
            string day = DateTime.Now.ToString("yyyyMMdd");
            string hour = DateTime.Now.ToString("yyyy/MM/dd HH");

            Logger3.Trace("hello", "M1");
            Logger3.Trace(new InvalidOperationException("outer", new ArgumentException("inner")), "E1");
            // SQL entries print "SQL:" and the statement indented by one space, then "Parameter:"
            // and one " name = value" line per parameter. The SqlCommand overload takes these from
            // its Parameters.
            Logger3.Trace("select * from t where id = @id", new DbParameter[] { new SqlParameter("@id", 7) }, "S1");
            SqlCommand command = new SqlCommand("update t set a = @a");
            command.Parameters.AddWithValue("@a", "x");
            Logger3.Trace(command, "C1");

            string text = TestDir.Read(Path.Combine(dir, day + "_0.log"));
            Assert.Contains("Trace_MSG Date[" + hour, text);
            Assert.Contains("] CodeID[M1]***", text);
            Assert.Contains("hello", text);
            Assert.Contains("Trace_Exception Date[" + hour, text);
            // The exception entry gives the inner exception's type and message after the outer
            // one's.
            Assert.Matches(@"InvalidOperationException outer[\s\S]*ArgumentException inner", text);
            Assert.Contains("Trace_SQL Date[" + hour, text);
            Assert.Matches(@"CodeID\[S1\][^\n]*\r?\nSQL:\r?\n select \* from t where id = @id\r?\nParameter:\r?\n @id = 7", text);
            Assert.Matches(@"CodeID\[C1\][^\n]*\r?\nSQL:\r?\n update t set a = @a\r?\nParameter:\r?\n @a = x", text);

            string next = Path.Combine(dir, day + "_1.log");
            // Writes 200-character entries until the next numbered file appears, at most 40 times.
            // Rollover comes only once _0 holds at least 2000 bytes, and a later entry lands in
            // _1.
            for (int i = 0; i < 40 && !File.Exists(next); i++)
            {
                Logger3.Trace(new string('x', 200));
            }
            Assert.True(new FileInfo(Path.Combine(dir, day + "_0.log")).Length >= 2000);
            Assert.Contains(new string('x', 200), TestDir.Read(next));
        }

        /// <summary>Runs a callback in a domain of its own, where Logger3 reads these settings.</summary>
        static void RunLogger3(string dir, string settings, CrossAppDomainDelegate callback)
        {
            // Fixes Log_PathDir to dir and turns off asynchronous writing, so entries are on disk
            // when the callback returns. The caller's settings are added inside appSettings.
            string config = Path.Combine(dir, "logger3.config");
            File.WriteAllText(config, "<configuration><appSettings>"
                + "<add key='Log_PathDir' value='" + dir + "'/><add key='Log_IsAsync' value='false'/>" + settings + "</appSettings></configuration>");
            // A fresh domain gives Logger3 static state read from this config, and unloading it in
            // finally discards that state.
            AppDomain domain = AppDomain.CreateDomain("Logger3", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(callback);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void Logger3WritesNoSwitchedOffKind()
        {
            string dir = TestDir.New("logger3off");
            // With Log_Type 2 and messages and SQL switched off, only the exception entry tagged
            // "on" is written.
            RunLogger3(dir, "<add key='Log_Type' value='2'/><add key='Log_OpenMsg' value='false'/><add key='Log_OpenSql' value='false'/>", TraceEveryKind);
            string text = TestDir.Read(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + "_0.log"));
            Assert.Contains("CodeID[on]", text);
            // "off" is the code ID of the three other entries, so its absence shows that all of
            // them were skipped.
            Assert.DoesNotContain("off", text);
        }

        [Fact]
        public void Logger3ConsoleOnlyWritesNoFilePastMaxSize()
        {
            string dir = TestDir.New("logger3console");
            string day = Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd"));
            File.WriteAllText(day + "_0.log", new string('x', 2000));
            // With Log_Type 3 and Log_MaxSize 0, tracing beside a 2000-byte _0 file creates no _1
            // file.
            RunLogger3(dir, "<add key='Log_Type' value='3'/><add key='Log_MaxSize' value='0'/>", () => Logger3.Trace("console only"));
            Assert.False(File.Exists(day + "_1.log"));
        }

        static void TraceEveryKind()
        {
            Logger3.Trace("msg", "off");
            Logger3.Trace("select 1", (DbParameter[])null, "off");
            Logger3.Trace(new SqlCommand("select 2"), "off");
            Logger3.Trace(new Exception("exception"), "on");
        }
    }

    public class LogWriterTests
    {
        [Fact]
        public void LogWriterAppendsStampedLinesAndRollsOverPastSize()
        {
            string dir = TestDir.New("logwriter");
            string log = Path.Combine(dir, "app.log");
            // The limit is 30 bytes and each stamped line here is 26 or 27. After "one" the file
            // is below 30, so "two" is still written. Before "three" the file holds over 50 bytes,
            // so it is renamed to a stamped "_app.log.bak" and a new app.log receives "three".
            using (ILogWriter writer = LogWriterFactory.Create(log, 30))
            {
                writer.WriteLine("one");
                writer.WriteLine("two");
                writer.WriteLine("three");
            }
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\]\tthree\r?\n$", TestDir.Read(log));
            string backup = Assert.Single(Directory.GetFiles(dir, "*_app.log.bak"));
            Assert.Matches(@"^\[.{19}\]\tone\r?\n\[.{19}\]\ttwo\r?\n$", TestDir.Read(backup));
            // An empty path yields a TraceWriter instead of a file writer.
            Assert.IsType<TraceWriter>(LogWriterFactory.Create("", 30));
        }

        [Fact]
        public void LogWriterRollsOverWhileThreadsWrite()
        {
            string dir = TestDir.New("logwriter_threads");
            using (LogWriter writer = new LogWriter(Path.Combine(dir, "app.log"), 100))
            {
                // 2000 concurrent writes against a 100-byte limit force many rollovers while other
                // threads are writing. The test expects no exception and a current file that still
                // holds lines.
                Parallel.For(0, 2000, i => writer.WriteLine("line" + i));
            }
            Assert.Contains("\tline", TestDir.Read(Path.Combine(dir, "app.log")));
        }

        [Fact]
        public void LogWriterWithoutSizeKeepsEveryLine()
        {
            string dir = TestDir.New("logwriter_nosize");
            string log = Path.Combine(dir, "app.log");
            using (LogWriter writer = new LogWriter(log))
            {
                writer.WriteLine("L1");
                writer.WriteLine("L2");
                writer.WriteLine("L3");
            }
            Assert.Matches(@"^\[.{19}\]\tL1\r?\n\[.{19}\]\tL2\r?\n\[.{19}\]\tL3\r?\n$", TestDir.Read(log));
            // Without a size the file never rolls over, so no backup appears.
            Assert.Equal(new[] { log }, Directory.GetFiles(dir));
        }

        [Fact]
        public void LogCfgParameterDerivesLogErrAndPdbPaths()
        {
            string dir = TestDir.New("logcfg");
            string config = Path.Combine(dir, "app.cfg");
            // An empty folder puts .log, .err and .pdb beside the config file, sharing its base
            // name.
            LogCfgParameter beside = new LogCfgParameter(config, "", 100);
            Assert.Equal(Path.Combine(dir, "app.log"), beside.LogFile);
            Assert.Equal(Path.Combine(dir, "app.err"), beside.ErrFile);
            Assert.Equal(Path.Combine(dir, "app.pdb"), beside.PdbFile);

            string folder = "tmp/" + Path.GetFileName(dir) + "_rel/";
            // A relative folder is resolved against the application base directory and created.
            LogCfgParameter relative = new LogCfgParameter(config, folder, 100, false);
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder + "app.log"), relative.LogFile);
            Assert.True(Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder)));

            // A bare config name with no directory also resolves to the base directory.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bare.log"), new LogCfgParameter("bare.cfg", "", 100).LogFile);

            string rooted = Path.Combine(dir, "sub", "named.log");
            // A full log path keeps its folder, which gets created, and the .err name only swaps
            // the extension.
            Assert.Equal(Path.Combine(dir, "sub", "named.err"), new LogCfgParameter(config, rooted, 100).ErrFile);
            Assert.True(Directory.Exists(Path.Combine(dir, "sub")));
        }

        [Fact]
        public void WriterStreamWritesAppendsAndOverwrites()
        {
            string file = Path.Combine(TestDir.New("writer"), "out.txt");
            WriterStream.Write("ab".ToCharArray(), file, false);
            // A true last argument appends. WriteLine adds Environment.NewLine; Write does not.
            WriterStream.WriteLine("cd".ToCharArray(), file, true);
            WriterStream.WriteLine("ef", file, true);
            Assert.Equal("abcd" + Environment.NewLine + "ef" + Environment.NewLine, File.ReadAllText(file));

            WriterStream.WriteLine("new", file, false);
            Assert.Equal("new" + Environment.NewLine, File.ReadAllText(file));
        }
    }
}
