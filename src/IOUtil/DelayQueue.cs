/*
 * Collects file paths and passes each one on once it is old enough and no longer locked by another
 * process. Enqueue adds a path unless it is already queued. A thread-pool timer fires every
 * delayTime milliseconds and, holding the same lock on the queue, walks the queue from the head.
 * Ready files go to ProcessFile, which raises FileProcess and then calls the constructor's
 * callback. When the queue is empty and the one-minute mark has passed, ReWatcherDirectory is
 * raised; errors in a tick are traced and swallowed, and Dispose stops the timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Com.IOUtil
{
    public class DelayQueue : IDisposable
    {
        public delegate void FileProcessHandler(string file);
        public event FileProcessHandler FileProcess;
        public delegate void ReWatcherDirectoryHandler();
        public event ReWatcherDirectoryHandler ReWatcherDirectory;
        DelayCallback callback;
        public int DelayTime 
        {
            get { return delayTime; }
            set { delayTime = value; }
        }
        /// <summary>
        /// -1 as due time and period leaves the timer stopped. The parameterless constructor keeps
        /// it stopped, so nothing is processed until ChangeTime supplies a positive value.
        /// </summary>
        int delayTime = -1;
        System.Threading.Timer timer;

        /// <summary>
        /// Starts one minute after construction, so the first ReWatcherDirectory cannot come sooner
        /// than that.
        /// </summary>
        DateTime lasttime = DateTime.Now.AddMinutes(1);
        int lastCount = 0;

        Queue<string> files = new Queue<string>();

        public DelayQueue(DelayCallback callback, int delayTime)
        {
            this.callback = callback; 
            this.delayTime = delayTime > 0 ? delayTime : -1;
            timer = new System.Threading.Timer(new TimerCallback(TTimerCallback), null, this.delayTime, this.delayTime);
            lastCount = 0;         
        }
        public DelayQueue()
        {
            delayTime = delayTime > 0 ? delayTime : -1;
            timer = new System.Threading.Timer(new TimerCallback(TTimerCallback), null, delayTime, delayTime);
            lastCount = 0;
        }
        public void Enqueue(string fileName)
        {
            lock (files)
            {
                // Contains is a linear scan, so dropping duplicate paths costs time in proportion
                // to the queue length.
                if (!files.Contains(fileName))
                {
                    files.Enqueue(fileName);
                }
            }
        }
        public void ChangeTime(int dueTime)
        {
            // Non-positive becomes -1, as in the constructor.
            delayTime = dueTime > 0 ? dueTime : -1;
            // Change restarts the timer with the new value as both the first delay and the period;
            // -1 stops it.
            timer.Change(delayTime, delayTime);
        }
        void TTimerCallback(object state)
        {
            try
            {
                lock (files)
                {
                    // Files created after this cutoff are too new. With delayTime 5000 and a tick
                    // at 12:00:10, a file created at 12:00:07 stops the walk and waits for a later
                    // tick.
                    DateTime now = DateTime.Now.AddMilliseconds(-1 * delayTime);
                    int pending = files.Count;
                    // pending limits the walk to the count taken on entry, so files put back at
                    // the tail are not visited again in the same tick.
                    while (files.Count > 0 && pending-- > 0)
                    {
                        string file = files.Peek();
                        if (File.GetCreationTime(file) > now) //获取文件的创建时间
                        {
                            // The walk stops at the first file that is too new, even if files
                            // behind it are older.
                            break;
                        }
                        file = files.Dequeue();
                        // A path that no longer exists is dequeued and dropped without any event.
                        if (File.Exists(file))
                        {
                            if (IO.IsFileInUse(file))
                            {
                                files.Enqueue(file); //累计到队尾
                            }
                            else
                            {
                                ProcessFile(file);  //开始处理
                            }
                        }
                    }
                    //重新刷新文件目录
                    if (files.Count == 0 && DateTime.Now > lasttime)
                    {
                        if (ReWatcherDirectory != null)
                        {
                            ReWatcherDirectory(); //重新赋值
                        }
                        lastCount++;
                        lasttime = DateTime.Now.AddMinutes(1);
                    }

                }
            }
            catch (Exception Ex)
            {
                Trace.WriteLine(Ex.ToString());
            }
        }
        public void ProcessFile(string file)
        {
            if (FileProcess != null)
            {
                FileProcess(file);
            }
            if (callback != null)
            {
                callback(file);
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }
    }
}
