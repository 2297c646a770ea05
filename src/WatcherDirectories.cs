using Com.IOUtil.Direc;
using Com.LogUtil;

using System.Collections.Generic;


/// <summary>
///<c>WatcherDirectories</c> のサマリの説明です。
/// </summary>
public class WatcherDirectories
{
    # region メンバー変数
    /// <summary>
    /// logger.
    /// </summary>
    private ILogWriter logWriter;

    /// <summary>
    /// Delay 処理 
    /// </summary>
    private Com.IOUtil.DelayQueue delayQueue;

    /// <summary>
    /// WatcherDirectory
    /// </summary>
    private WatcherDirectory watcherDirectory;

    /// <summary>
    /// WatcherDirectory格納用
    /// </summary>
    private Dictionary<int, WatcherDirectory> dicWatcherDirectory = new Dictionary<int, WatcherDirectory>();

    #endregion

    #region 生成/破棄

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="_logWriter">logger.</param>
    /// <param name="_delayQueue">delayQueue.</param>
    public WatcherDirectories(ILogWriter _logWriter, Com.IOUtil.DelayQueue _delayQueue)
    {
        // logger.
        logWriter = _logWriter;

        // delayQueue.
        delayQueue = _delayQueue;

    }

    #endregion

    #region 初期化/破棄

    /// <summary>
    /// 初期化処理 
    /// </summary>
    public void Initialize(DirectoryWatcherParameter[] _directoryParameters)
    {
        // Keys are assigned densely from zero in insertion order, so Uninitialize can walk them
        // with an index loop.
        int cnt = 0;
        foreach (DirectoryWatcherParameter param in _directoryParameters)
        {
            // Entries with a null or empty Path are skipped and get no key, so the keys stay
            // contiguous.
            if (!System.String.IsNullOrEmpty(param.Path))
            {

                // WatcherDirectory.
                watcherDirectory = new WatcherDirectory(logWriter, delayQueue);
                watcherDirectory.CreateWatcher(param);

                // WatcherDirectory格納.
                dicWatcherDirectory.Add(cnt, watcherDirectory);
                ++cnt;
            }
        }
    }

    /// <summary>
    /// 後始末処理 
    /// </summary>
    public void Uninitialize()
    {
        if (dicWatcherDirectory.Count > 0)
        {
            for (int i = 0; i < dicWatcherDirectory.Count; ++i)
            {
                // The shared watcherDirectory field is reused as the out target, so after this
                // loop it no longer refers to the last watcher created.
                dicWatcherDirectory.TryGetValue(i, out watcherDirectory);

                // Dispose.
                if (watcherDirectory != null)
                {
                    watcherDirectory.Uninitialize();
                    watcherDirectory = null;
                }
            }
            // The dictionary is set to null rather than cleared, so calling Initialize again
            // afterwards throws on Add.
            dicWatcherDirectory = null;
        }

        #region LogWriter
        // The logger and queue passed into the constructor are disposed here as well, so callers
        // must not keep using them afterwards.
        if (this.logWriter != null)
            this.logWriter.Dispose();
        if (this.delayQueue != null)
            this.delayQueue.Dispose();
        #endregion

    }

    #endregion

}
