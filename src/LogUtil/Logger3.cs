/*
 * Writes messages, exceptions and SQL with its parameters through System.Diagnostics.Trace into
 * daily log files named yyyyMMdd_N.log, read from app settings at type load. The public Trace
 * overloads check the switch for their kind, then run the matching private Begin method inline or
 * queue it on a pool thread. Each Begin method first calls LogStrategy, which may replace the file
 * listener on a new day or when the current file is too large, and then writes one block under a
 * header line. The date, the file count and the listener are static state shared by all callers.
 */
using System;
using System.Diagnostics;
using System.Data.Common;
using System.IO;
using System.Text;
using Com.XmlUtil;

namespace Com.LogUtil {
    public sealed class Logger3 {

        #region 现场文字 Trace.Writeline
        /// <summary>
        /// In each header, {0} is the code id and {1} is the call time, matching the argument order
        /// in the Begin methods.
        /// </summary>
        private const string _Trace_SQL = "*****************Trace_SQL Date[{1}] CodeID[{0}]***********************";
        private const string _Trace_Exception = "*****************Trace_Exception Date[{1}] CodeID[{0}]*****************";
        private const string _Trace_MSG = "*****************Trace_MSG Date[{1}] CodeID[{0}]***********************";
        #endregion

        #region 文件属性
        /// <summary>
        /// 记录当天的日期，判断跨天操作
        /// </summary>
        private static DateTime _Log_CurrentDate = DateTime.Now;
        /// <summary>
        /// 跨天初始化，同样在同一天的情况不需要初始化
        /// </summary>
        private static TextWriterTraceListener _Log_TWTL = null;
        /// <summary>
        /// 当天文件个数
        /// </summary>
        private static int _Log_Count = 0;
        #endregion
        #region 静态属性 配置服务器参数


        /// <summary>
        /// GetLogPath adds a backslash and the file name after this value.
        /// </summary>
        private readonly static string _Log_PathDir = XmlUtil.ConfigurationSettings.AppSettings("Log_PathDir", "C:\\");

        /// <summary>
        /// 1 logs to the console and a file, 2 to a file only, 3 to the console only, and any other
        /// value adds no listener. Text that is not a number makes int.Parse throw, so the type
        /// cannot be initialized.
        /// </summary>
        private readonly static int _Log_Type = int.Parse(XmlUtil.ConfigurationSettings.AppSettings("Log_Type", "1"));

        /// <summary>
        /// Counted in units of 1000 bytes, because LogStrategy divides the file length by 1000
        /// before comparing.
        /// </summary>
        private readonly static long _Log_MaxSize = long.Parse(XmlUtil.ConfigurationSettings.AppSettings("Log_MaxSize", "1000"));

        /// <summary>
        /// bool.Parse accepts only "true" or "false", in any case. Any other setting text throws
        /// during type initialization, as for Log_Type.
        /// </summary>
        private readonly static bool _Log_OpenMsg = bool.Parse(XmlUtil.ConfigurationSettings.AppSettings("Log_OpenMsg", "true"));

        private readonly static bool _Log_OpenSql = bool.Parse(XmlUtil.ConfigurationSettings.AppSettings("Log_OpenSql", "true"));

        private readonly static bool _Log_OpenException = bool.Parse(XmlUtil.ConfigurationSettings.AppSettings("Log_OpenException", "true"));

        /// <summary>
        /// When true, each Trace call returns before its block is written. Blocks from calls close
        /// together may then reach the file out of call order, though each header still shows the
        /// call time.
        /// </summary>
        private readonly static bool _Log_IsAsync = bool.Parse(XmlUtil.ConfigurationSettings.AppSettings("Log_IsAsync", "true"));
        #endregion
        #region 字段属性 配置跟踪文件

        /// <summary>
        /// Runs after all static field initializers, so the settings and the first date are already
        /// read when Log_TWTL builds the _0 path. The listeners go into the process-wide
        /// Trace.Listeners, so other Trace.WriteLine calls in the program also land in the console
        /// or log file once this type is initialized.
        /// </summary>
        static Logger3() {
            //立刻显示
            System.Diagnostics.Trace.AutoFlush = true;
            //选择记录类型
            switch (_Log_Type) {
                case 1:
                    System.Diagnostics.Trace.Listeners.Add(new ConsoleTraceListener());
                    // Reading Log_TWTL creates the listener for today's _0 file without checking
                    // its size; the first LogStrategy call moves on past it if it is already over
                    // the limit.
                    System.Diagnostics.Trace.Listeners.Add(Log_TWTL);
                    break;
                case 2:
                    System.Diagnostics.Trace.Listeners.Add(Log_TWTL);
                    break;
                case 3:
                    System.Diagnostics.Trace.Listeners.Add(new ConsoleTraceListener());
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 记录MSG
        /// <summary>
        /// 记录MSG
        /// </summary>
        /// <param name="msg"></param>
        public static void Trace(string msg) {
            // The empty code id makes the header read CodeID[].
            Trace(msg, "");
        }
        #endregion

        #region 记录异常
        /// <summary>
        /// 记录异常
        /// </summary>
        /// <param name="ex"></param>
        public static void Trace(Exception ex) {
            Trace(ex, "");
        }
        #endregion

        #region 记录可执行Sql
        /// <summary>
        /// 记录可执行Sql
        /// </summary>
        /// <param name="cmd"></param>
        public static void Trace(DbCommand cmd) {
            Trace(cmd, "");
        }
        #endregion

        #region 记录Sql和参数数组
        /// <summary>
        /// 记录Sql和参数数组
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameter"></param>
        public static void Trace(string sql, DbParameter[] parameter) {
            Trace(sql, parameter, "");
        }
        #endregion

        #region 记录MSG可编程id
        /// <summary>
        /// 记录MSG可编程id
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="codeID"></param>
        public static void Trace(string msg, string codeID) {
            // With the switch off, the call returns without formatting or touching the file.
            if (_Log_OpenMsg) {
                if (_Log_IsAsync) {
                    // No callback is given and EndInvoke is never called, so the caller does not
                    // wait and does not see any exception raised while writing.
                    new AsyncLogMSG(BeginTraceMSG).BeginInvoke(msg, DateTime.Now, codeID, null, null);
                } else {
                    // In synchronous mode the write runs on the caller's thread, and any exception
                    // reaches the caller.
                    BeginTraceMSG(msg, DateTime.Now, codeID);
                }
            }
        }
        #endregion

        #region 记录异常可编程id
        /// <summary>
        /// 记录异常可编程id
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="codeID"></param>
        public static void Trace(Exception ex, string codeID) {
            if (_Log_OpenException) {
                if (_Log_IsAsync) {
                    new AsyncLogException(BeginTraceException).BeginInvoke(ex, DateTime.Now, codeID, null, null);
                } else {
                    BeginTraceException(ex, DateTime.Now, codeID);
                }
            }
        }
        #endregion

        #region 记录可执行Sql可编程id
        /// <summary>
        /// 记录可执行Sql可编程id
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="codeID"></param>
        public static void Trace(DbCommand cmd, string codeID) {
            if (_Log_OpenSql) {
                if (_Log_IsAsync) {
                    // The command itself is queued, so its text and parameters are read only when
                    // the pool thread runs, and changes made by then show in the log.
                    new AsyncLogDbCommand(BeginTraceDbCommand).BeginInvoke(cmd, DateTime.Now, codeID, null, null);
                } else {
                    BeginTraceDbCommand(cmd, DateTime.Now, codeID);
                }
            }
        }
        #endregion

        #region 记录Sql和参数数组可编程id
        /// <summary>
        /// 记录Sql和参数数组可编程id
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameter"></param>
        /// <param name="codeID"></param>
        public static void Trace(string sql, DbParameter[] parameter, string codeID) {
            if (_Log_OpenSql) {
                if (_Log_IsAsync) {
                    new AsyncLogSQL(BeginTraceSQL).BeginInvoke(sql, parameter, DateTime.Now, codeID, null, null);
                } else {
                    BeginTraceSQL(sql,  parameter,  DateTime.Now,  codeID);
                }
            }
        }
        #endregion

        #region 委托异步开启
        /// <summary>
        /// 委托异步开启
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="dt"></param>
        /// <param name="codeID"></param>
        private delegate void AsyncLogMSG(string msg, DateTime dt, string codeID);
        /// <summary>
        /// 委托异步开启
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="dt"></param>
        /// <param name="codeID"></param>
        private delegate void AsyncLogException(Exception ex, DateTime dt, string codeID);
        /// <summary>
        /// 委托异步开启
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="dt"></param>
        /// <param name="codeID"></param>
        private delegate void AsyncLogDbCommand(DbCommand cmd, DateTime dt, string codeID);
        /// <summary>
        /// 委托异步开启
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameter"></param>
        /// <param name="dt"></param>
        /// <param name="codeID"></param>
        private delegate void AsyncLogSQL(string sql, DbParameter[] parameter, DateTime dt, string codeID);
        #endregion

        #region 记录MSG
        private static void BeginTraceMSG(string msg, DateTime dt, string codeID) {
            // A null message writes nothing and does not touch the file choice; an empty string
            // still writes a header and a blank line.
            if (msg != null) {
                // Runs before the block is built, so a day change or size switch takes effect for
                // this block.
                LogStrategy();
                StringBuilder sb = new StringBuilder();
                // In this custom format "/" is the culture's date separator, so some cultures show
                // a different character.
                sb.AppendLine(string.Format(_Trace_MSG, codeID, dt.ToString("yyyy/MM/dd HH:mm:ss")));
                sb.AppendLine(msg);
                System.Diagnostics.Trace.WriteLine(sb.ToString());
            }
        }
        #endregion
        #region 记录异常
        /// <summary>
        /// 跟踪异常
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="dt"></param>
        /// <param name="codeID"></param>
        private static void BeginTraceException(Exception ex, DateTime dt, string codeID) {
            if (ex != null) {
                LogStrategy();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format(_Trace_Exception, codeID, dt.ToString("yyyy/MM/dd HH:mm:ss")));
                // Walks the InnerException chain outermost first, one entry per exception; a
                // wrapper with one inner exception gives two entries, each with type name,
                // message, stack trace and source.
                while (ex != null) {
                    sb.AppendLine(string.Format("{0} {1}\r\n{2}\r\nSource:{3}", ex.GetType().Name, ex.Message, ex.StackTrace, ex.Source));
                    ex = ex.InnerException;
                }
                System.Diagnostics.Trace.WriteLine(sb.ToString());
            }
        }
        #endregion
        #region 记录执行SQL参数
        /// <summary>
        /// 跟踪可执行Sql
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="dt"></param>
        /// <param name="codeID"></param>
        private static void BeginTraceDbCommand(DbCommand cmd, DateTime dt, string codeID) {
            if (cmd != null) {
                // Copies the collection into an array so the command takes the same path as the
                // SQL-and-array overload; a command with no parameters gives an empty array and
                // just the "Parameter:" heading.
                DbParameter[] parameter = new DbParameter[cmd.Parameters.Count];
                cmd.Parameters.CopyTo(parameter, 0);
                BeginTraceSQL(cmd.CommandText, parameter, dt, codeID);
            }
        }
        /// <summary>
        /// 跟踪Sql和参数数组
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameter"></param>
        /// <param name="dt"></param>
        /// <param name="codeID"></param>
        private static void BeginTraceSQL(string sql, DbParameter[] parameter, DateTime dt, string codeID) {
            // A null or empty statement writes nothing, even if parameters were given.
            if (!string.IsNullOrEmpty(sql)) {
                LogStrategy();
                StringBuilder strMsg = new StringBuilder();
                strMsg.AppendLine(string.Format(_Trace_SQL, codeID, dt.ToString("yyyy/MM/dd HH:mm:ss")));
                strMsg.AppendLine("SQL:");
                // Only CRLF pairs become spaces, so "SELECT *\r\nFROM t" is logged as " SELECT *
                // FROM t", while a lone LF is kept.
                strMsg.AppendLine(" " + sql.Replace("\r\n", " "));
                strMsg.AppendLine("Parameter:");
                if (parameter != null) {
                    foreach (DbParameter para in parameter) {
                        // string.Format writes a null value as empty text.
                        strMsg.AppendLine(string.Format(" {0} = {1}", para.ParameterName, para.Value));
                    }
                }
                System.Diagnostics.Trace.WriteLine(strMsg.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Chooses the file before each write. On a new day the count resets to 0 and a listener
        /// for that day's _0 file replaces the old one. Otherwise the count moves past every
        /// existing file over the size limit. The outer loop runs once, since every branch returns
        /// or breaks. Synchronized, because in async mode pool threads call it at the same time.
        /// Only Log_Type 1 and 2 write to a file, so any other type changes nothing here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private static void LogStrategy() {
            if (_Log_Type != 1 && _Log_Type != 2) return;
            #region 文件遍历,0为首个文件,无限增大
            while (true) {
                // Compares dates only, so the time kept in the first value of _Log_CurrentDate
                // does not matter.
                if (DateTime.Compare(DateTime.Now.Date, _Log_CurrentDate.Date) != 0) {
                    _Log_Count = 0;
                    _Log_CurrentDate = DateTime.Now.Date;
                    // Flushing before the listener is removed sends buffered text to the old file.
                    System.Diagnostics.Trace.Flush();
                    if (_Log_TWTL != null) {
                        System.Diagnostics.Trace.Listeners.Remove(_Log_TWTL);
                        _Log_TWTL.Close();
                        _Log_TWTL = null;
                    }
                    // The getter builds a listener for the new day's _0 file, since the field was
                    // just cleared. Its size is checked on the next call, which takes the same-day
                    // branch.
                    System.Diagnostics.Trace.Listeners.Add(Log_TWTL);
                    return;
                } else {
                    bool flag = false;
                    while (true) {
                        // Starts from the current count. If _0 and _1 are both over the limit and
                        // _2 does not exist, the count ends at 2 and the listener is reopened on
                        // _2.
                        FileInfo fi = new FileInfo(GetLogPath);
                        // Integer division: with the default limit of 1000, a file moves on once
                        // it reaches 1,001,000 bytes, since 1,000,999 / 1000 is still 1000.
                        if (fi.Exists && (fi.Length / 1000) > _Log_MaxSize) {
                            _Log_Count++;
                            flag = true;
                        } else break;
                    }
                    if (flag) {
                        System.Diagnostics.Trace.Flush();
                        if (_Log_TWTL != null) {
                            System.Diagnostics.Trace.Listeners.Remove(_Log_TWTL);
                            _Log_TWTL.Close();
                            _Log_TWTL = null;
                        }
                        System.Diagnostics.Trace.Listeners.Add(Log_TWTL);
                        return;
                    }
                    // No file exceeded the limit, so the current listener stays.
                    break;
                }
            }
            #endregion
        }

        #region 文件属性
        /// <summary>
        /// 获取日志路径
        /// </summary>
        private static string GetLogPath {
            get {
                // Uses only the date part and the count, so on a given day with directory D:\logs
                // and count 3 the path is D:\logs\ followed by that day's yyyyMMdd and _3.log.
                return _Log_PathDir + "\\" + _Log_CurrentDate.ToString("yyyyMMdd_") + _Log_Count + ".log";
            }
        }
        /// <summary>
        /// 获取日志输出流
        /// </summary>
        private static TextWriterTraceListener Log_TWTL {
            get {
                // Reading this property after the field is cleared both builds and stores the
                // listener for the current path, which is why LogStrategy clears the field before
                // adding it again.
                if (_Log_TWTL == null) {
                    _Log_TWTL = new TextWriterTraceListener(GetLogPath);
                }
                return _Log_TWTL;
            }
        }
        #endregion
    }
}
