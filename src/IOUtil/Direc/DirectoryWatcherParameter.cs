namespace Com.IOUtil.Direc
{

    /// <summary> 
    /// <para>
    /// 監視フォルダ設定ｸﾗｽ
    /// </para>
    /// </summary>
    public class DirectoryWatcherParameter
    {

        #region メンバー変数

        /// <summary>監視ディレクトリ.</summary>
        private string path;

        /// <summary>監視対象ファイルのフィルタ パターンを指定します.</summary>
        private string filter;

        /// <summary>処理対象外の判別基準となる存続時間.</summary>
        private int ttl;

        /// <summary>遅延実行待ち時間.</summary>
        private int delayTime;

        /// <summary>時間切れファイル取り扱い</summary>
        private int expireFileProcMode;

        /// <summary>ファイル変更イベント監視有無</summary>
        private bool fileChangedEvent;

        /// <summary>ファイル作成イベント監視有無</summary>
        private bool fileCreatedEvent;

        /// <summary>ファイル削除イベント監視有無</summary>
        private bool fileDeletedEvent;

        /// <summary>ファイルリネームイベント監視有無</summary>
        private bool fileRenamedEvent;
        #endregion

        #region プロパティ

        /// <summary>
        /// <para>
        /// 監視ディレクトリ
        /// </para>
        /// </summary>
        public string Path
        {
            // Initialize treats a null or empty Path as "do not watch" and creates no watcher for
            // it.
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// <para>
        /// 監視対象ファイルのフィルタ パターン
        /// </para>
        /// </summary>
        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        /// <summary>
        /// <para>
        /// 処理対象外の判別基準となる存続時間
        /// </para>
        /// </summary>
        public int TTL
        {
            // Only stored here; how this lifetime is measured and compared is decided by the code
            // that reads it.
            get { return ttl; }
            set { ttl = value; }
        }

        /// <summary>
        /// <para>
        /// 遅延実行待ち時間
        /// </para>
        /// </summary>
        public int DelayTime
        {
            // Plain pass-through value; its unit is fixed by whatever consumes it.
            get { return delayTime; }
            set { delayTime = value; }
        }

        /// <summary>
        /// <para>
        /// 時間切れファイル取り扱い
        /// </para>
        /// </summary>
        public int ExpireFileProcMode
        {
            // An int code with no range check; the meaning of each value is set by its consumer.
            get { return expireFileProcMode; }
            set { expireFileProcMode = value; }
        }
        /// <summary>
        /// <para>
        /// ファイル変更イベント監視有無
        /// </para>
        /// </summary>
        public bool FileChangedEvent
        {
            // Each of these four flags selects one file-system event type to watch, and they are
            // independent of one another.
            get { return fileChangedEvent; }
            set { fileChangedEvent = value; }
        }

        /// <summary>
        /// <para>
        /// ファイル作成イベント監視有無
        /// </para>
        /// </summary>
        public bool FileCreatedEvent
        {
            get { return fileCreatedEvent; }
            set { fileCreatedEvent = value; }
        }

        /// <summary>
        /// <para>ファイル削除イベント監視有無
        /// </para>
        /// </summary>
        public bool FileDeletedEvent
        {
            get { return fileDeletedEvent; }
            set { fileDeletedEvent = value; }
        }

        /// <summary>
        /// <para>
        /// ファイルリネームイベント監視有無
        /// </para>
        /// </summary>
        public bool FileRenamedEvent
        {
            get { return fileRenamedEvent; }
            set { fileRenamedEvent = value; }
        }

        #endregion

    }


}
