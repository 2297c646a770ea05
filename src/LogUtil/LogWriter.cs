using System;
using System.IO;

namespace Com.LogUtil
{
    /// <summary>
    /// LogWriter クラスの概要の説明です。
    /// </summary>
    public class LogWriter : Com.LogUtil.ILogWriter
    {
        private Stream stream;
        private StreamWriter writer;
        private int maxSize;
        private string logFile = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logFile">ログファイル名</param>
        public LogWriter(string logFile)
        {
            // Without a size there is no limit, so every line stays in the file.
            this.logFile = logFile;
            this.maxSize = int.MaxValue;
            _LogWriter(logFile, this.maxSize);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logFile">ログファイル名</param>
        /// <param name="maxSize">最大サイズ[byte]</param>
        public LogWriter(string logFile, int maxSize)
        {
            this.logFile = logFile;
            this.maxSize = maxSize;
            _LogWriter(logFile, maxSize);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logFile">ログファイル名</param>
        /// <param name="maxSize">最大サイズ[byte]</param>
        private void _LogWriter(string logFile, int maxSize)
        {
            // 相対パスであれば、カレントフォルダを基準に絶対パスを生成
            if (!System.IO.Path.IsPathRooted(logFile))
            {
                // Relative names resolve against the application base directory rather than the
                // working directory, which can differ for a service.
                logFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, logFile);
            }
            // 最大サイズを超えたログは、ファイル名を変更してバックアップ
            if (System.IO.File.Exists(logFile))
            {
                FileInfo fi = new FileInfo(logFile);
                // Example: with maxSize 1048576, a 1048577-byte file is renamed to a name like
                // 20240101120000_app.log.bak.
                if (fi.Length > maxSize)
                {
                    string backName = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + System.IO.Path.GetFileName(logFile) + ".bak";
                    string backPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(logFile), backName);
                    // Two rollovers within the same second produce the same backup name, so the
                    // older backup is deleted first to let Move succeed.
                    if (System.IO.File.Exists(backPath))
                    {
                        System.IO.File.Delete(backPath);
                    }
                    System.IO.File.Move(logFile, backPath);
                }
            }

            // Append plus FileShare.ReadWrite lets other processes read the log while it is held
            // open, and AutoFlush keeps it current.
            stream = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            writer = new StreamWriter(stream);
            writer.AutoFlush = true;
        }

        /// <summary>
        /// メッセージ書き込み
        /// </summary>
        /// <param name="message">メッセージ</param>
        public void WriteLine(string message)
        {
            try
            {
                // The roll-over runs under the same lock as the write, so no thread writes to a
                // stream that another is replacing.
                lock (this)
                {
                    // 最大サイズを超えたログは、ファイル名を変更してバックアップ
                    if (stream.Length > maxSize)
                    {
                        this.Dispose();
                        this._LogWriter(this.logFile, this.maxSize);
                    }
                    writer.WriteLine("[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]" + "\t" + message);
                }
            }
            catch (System.IO.IOException exc)
            {
                // This write can itself throw, and it is not caught here.
                writer.WriteLine("[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]" + "\t" + exc.ToString());
            }
        }

        /// <summary>
        /// 後処理
        /// </summary>
        public void Dispose()
        {
            // Dispose
            if (this.writer != null)
            {
                this.writer.Close();
            }
            if (this.stream != null)
            {
                this.stream.Close();
            }
        }
    }
}
