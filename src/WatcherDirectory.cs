/*
 * Connects a DirectoryWatcher to a DelayQueue for one folder. CreateWatcher makes sure the folder
 * exists, watches it, sends created and renamed files to a per-folder delay queue and enables
 * watching. When that queue raises ReWatcherDirectory, the folder is rescanned. Expired files are
 * deleted or queued, depending on ExpireFileProcMode, and then every file not in use is queued.
 * Uninitialize releases the watcher, the queue and the writer.
 */
using System;
using System.IO;
using Com.IOUtil.Direc;
using Com.LogUtil;

public class WatcherDirectory
{
    private Com.IOUtil.DelayQueue delayQueue;

    private Com.LogUtil.ILogWriter logWriter;

    private DirectoryWatcher directoryWatcher;

    private object rwdObj = new object();

    private DirectoryWatcherParameter directoryParameter;

    public WatcherDirectory(Com.LogUtil.ILogWriter _logWriter, Com.IOUtil.DelayQueue _delayQueue)
    {
        logWriter = _logWriter;

        delayQueue = _delayQueue;
    }

    public DirectoryWatcher CreateWatcher(DirectoryWatcherParameter _directoryParameter)
    {
        // CreateDirectory also makes missing parent folders, and the FileSystemWatcher constructor
        // rejects a path that does not exist.
        if (!Directory.Exists(_directoryParameter.Path))
        {
            Directory.CreateDirectory(_directoryParameter.Path);
        }

        // This constructor keeps the TTL, so GetOldFiles can find expired files. It forwards only
        // Created and Renamed.
        directoryWatcher = new DirectoryWatcher(_directoryParameter.Path, _directoryParameter.Filter, _directoryParameter.TTL);

        directoryWatcher.Created += new FileSystemEventHandler(directoryWatcher_Created);

        // Renamed goes to the same handler, which tells the two apart by ChangeType.
        directoryWatcher.Renamed += new FileSystemEventHandler(directoryWatcher_Created);

        directoryParameter = _directoryParameter;

        // The given queue may serve several folders, so this folder's files wait its own
        // DelayTime in a queue of their own, which then hands them to the given queue.
        delayQueue = new Com.IOUtil.DelayQueue(delayQueue.ProcessFile, _directoryParameter.DelayTime);

        // From here on the field holds the per-folder queue. The queue given to the constructor is
        // reached only through the ProcessFile delegate, and it is the per-folder queue that
        // Uninitialize disposes.
        delayQueue.ReWatcherDirectory += new Com.IOUtil.DelayQueue.ReWatcherDirectoryHandler(delayQueue_ReWatcherDirectory);

        // Enabled last, so no file event arrives before the queue and its handler exist.
        directoryWatcher.Enabled = true;
        return directoryWatcher;
    }
    private void delayQueue_ReWatcherDirectory()
    {
        try
        {
            // Keeps two rescans from running at once. Watcher events do not take this lock.
            lock (rwdObj)
            {
                //主动查找项目--监控
                string[] oldFiles = directoryWatcher.GetOldFiles() ?? new string[0];

                // -1 deletes expired files and 1 queues those not in use; any other value leaves
                // them. In mode 1 such a file is passed to Enqueue here and again by the full scan
                // below.
                if (directoryParameter.ExpireFileProcMode == -1)
                {
                    foreach (string s in oldFiles)
                    {
                        // A file that cannot be deleted is logged, and the rescan goes on.
                        try
                        {
                            File.Delete(s);

                            logWriter.WriteLine(s + "被删除");
                        }
                        catch (Exception ex)
                        {
                            logWriter.WriteLine(s + "\t" + ex.ToString());
                        }
                    }
                }
                else if (directoryParameter.ExpireFileProcMode == 1)
                {
                    foreach (string s in oldFiles)
                    {
                        if (!Com.IOUtil.IO.IsFileInUse(s))
                        {
                            delayQueue.Enqueue(s);
                        }
                    }
                }
                // Listed oldest creation time first, so files are queued in that order. Files
                // deleted above are no longer listed.
                string[] files = directoryWatcher.GetFiles();

                foreach (string s in files)
                {
                    if (!Com.IOUtil.IO.IsFileInUse(s))
                    {
                        delayQueue.Enqueue(s);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any other failure, such as a missing folder, ends the rescan and is written only to
            // Trace.
            System.Diagnostics.Trace.WriteLine(ex.ToString());
        }
    }

    private void directoryWatcher_Created(object sender, FileSystemEventArgs e)
    {
        // A new file waits the folder's DelayTime. A renamed file is handed to ProcessFile at
        // once, on the watcher's event thread.
        if (e.ChangeType == WatcherChangeTypes.Created)
        {
            delayQueue.Enqueue(e.FullPath);
        }
        else
        {
            delayQueue.ProcessFile(e.FullPath);
        }
    }

    /// <summary>
    /// This also disposes the watcher's own queue and the writer passed to the constructor.
    /// Because each field is nulled, a second call does nothing.
    /// </summary>
    public void Uninitialize()
    {
        if (directoryWatcher != null)
        {
            directoryWatcher.Dispose();
            directoryWatcher = null;
        }

        if (delayQueue != null)
        {
            delayQueue.Dispose();
            delayQueue = null;
        }

        if (logWriter != null)
        {
            logWriter.Dispose();
            logWriter = null;
        }
    }
}
