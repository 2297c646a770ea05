/*
 * Tests the watching and delayed-processing types. DirectoryWatcher, WatcherDirectory and
 * WatcherDirectories feed file paths into a DelayQueue, which hands each path to its FileProcess
 * handlers and constructor callback once a delay has passed. Results arrive from other threads, so
 * they are gathered through the locked Add and Copy helpers. Each test polls with TestDir.WaitFor
 * or sleeps before comparing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Com.IOUtil;
using Com.IOUtil.Direc;
using Com.LogUtil;
using Xunit;

namespace Com.Util.Tests
{
    public class WatcherTests
    {
        static void Add(List<string> list, string item)
        {
            // Locks the list itself, because callbacks may add items while the test thread copies
            // it.
            lock (list) list.Add(item);
        }

        static string[] Copy(List<string> list)
        {
            lock (list) return list.ToArray();
        }

        [Fact]
        public void WatchedFilesMatchingFilterReachHandlerOnceDelayHasPassed()
        {
            string dir = TestDir.New("watch"), slow = TestDir.New("watch_slow");
            List<string> handled = new List<string>();
            DelayQueue queue = new DelayQueue();
            queue.FileProcess += f => Add(handled, f);
            WatcherDirectories watchers = new WatcherDirectories(new TraceWriter(), queue);
            // The entry with an empty Path sits among real ones, and dir is still watched.
            watchers.Initialize(new[]
            {
                new DirectoryWatcherParameter { Path = "" },
                new DirectoryWatcherParameter { Path = dir, Filter = "*.xml", DelayTime = 1000 },
                new DirectoryWatcherParameter { Path = slow, Filter = "*.xml", DelayTime = 60000 }
            });
            Stopwatch watch = Stopwatch.StartNew();
            File.WriteAllText(Path.Combine(dir, "a.xml"), "<a/>");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "b");
            File.WriteAllText(Path.Combine(slow, "c.xml"), "<c/>");

            // Only a.xml qualifies: b.txt fails the filter, and c.xml waits 60 s, well past the
            // end of the test.
            Assert.True(TestDir.WaitFor(() => Copy(handled).Length > 0));
            // The first file is handled no sooner than the 1000 ms delay, allowing 100 ms
            // tolerance.
            Assert.True(watch.ElapsedMilliseconds >= 900);
            // Gives any duplicate or late handling time to show before the exact comparison.
            Thread.Sleep(1500);
            watchers.Uninitialize();
            Assert.Equal(new[] { Path.Combine(dir, "a.xml") }, Copy(handled));
        }

        [Fact]
        public void EmptyQueueRescansAfterAMinuteAndHandlesExpiredFilesByMode()
        {
            string deleting = TestDir.New("expire_delete"), queuing = TestDir.New("expire_queue");
            string log = Path.Combine(TestDir.New("expire_log"), "watch.log");
            // Files made with 120 count as expired under the TTL below; the one made with 0 does
            // not.
            string oldDeleted = TestDir.Old(Path.Combine(deleting, "old.xml"), 120);
            string fresh = TestDir.Old(Path.Combine(deleting, "fresh.xml"), 0);
            string oldQueued = TestDir.Old(Path.Combine(queuing, "old.xml"), 120);
            string undeletable = TestDir.Old(Path.Combine(deleting, "undeletable.xml"), 120);
            // chattr +i makes the file immutable, so deleting it fails. The finally block clears
            // the mark so the file can be removed afterwards.
            Process.Start("chattr", "+i " + undeletable).WaitForExit();
            List<string> handled = new List<string>();
            WatcherDirectory deleter = new WatcherDirectory(new LogWriter(log), new DelayQueue(f => Add(handled, f), 500));
            // Mode -1 deletes expired files and logs the path followed by "被删除". The queuer's mode
            // 1 sends them to the queue instead.
            deleter.CreateWatcher(new DirectoryWatcherParameter { Path = deleting, Filter = "*.xml", TTL = 3600000, DelayTime = 500, ExpireFileProcMode = -1 });
            WatcherDirectory queuer = new WatcherDirectory(new TraceWriter(), new DelayQueue(f => Add(handled, f), 500));
            queuer.CreateWatcher(new DirectoryWatcherParameter { Path = queuing, Filter = "*.xml", TTL = 3600000, DelayTime = 500, ExpireFileProcMode = 1 });

            try
            {
                // Nothing is handled in the first 50 s, because the existing files are found only
                // when an empty queue rescans after about a minute.
                Thread.Sleep(50000);
                Assert.Empty(Copy(handled));
                Assert.True(TestDir.WaitFor(() => Copy(handled).Length >= 3, 30000));
                Thread.Sleep(1000);
                deleter.Uninitialize();
                queuer.Uninitialize();
            }
            finally
            {
                Process.Start("chattr", "-i " + undeletable).WaitForExit();
            }

            // The fresh file, the expired queued file and the immutable file whose delete failed
            // all reach the handler; the deleted file does not.
            Assert.Equal(new[] { fresh, oldQueued, undeletable }.OrderBy(f => f), Copy(handled).OrderBy(f => f));
            Assert.False(File.Exists(oldDeleted));
            Assert.Contains(oldDeleted + "被删除", TestDir.Read(log));
            Assert.Contains(undeletable + "\t", TestDir.Read(log));
        }

        [Fact]
        public void DirectoryWatcherRaisesOnlyFlaggedEventsOnceEnabled()
        {
            string dir = TestDir.New("events");
            List<string> seen = new List<string>();
            // Only created and deleted events are flagged, so the append raises no Changed event.
            DirectoryWatcher watcher = new DirectoryWatcher(new DirectoryWatcherParameter { Path = dir, FileCreatedEvent = true, FileDeletedEvent = true });
            FileSystemEventHandler handler = (s, e) => Add(seen, e.ChangeType + ":" + e.Name);
            watcher.Created += handler;
            watcher.Changed += handler;
            watcher.Deleted += handler;
            watcher.Renamed += handler;
            // Written while the watcher is still disabled, so it produces no event.
            File.WriteAllText(Path.Combine(dir, "before.txt"), "x");
            Thread.Sleep(500);

            watcher.Enabled = true;
            string file = Path.Combine(dir, "a.txt");
            File.WriteAllText(file, "x");
            File.AppendAllText(file, "y");
            File.Delete(file);

            Assert.True(TestDir.WaitFor(() => Copy(seen).Contains("Deleted:a.txt")));
            Thread.Sleep(500);
            watcher.Dispose();
            // Sorted because the order of events across threads is not fixed.
            Assert.Equal(new[] { "Created:a.txt", "Deleted:a.txt" }, Copy(seen).OrderBy(e => e));
        }

        [Fact]
        public void DirectoryWatcherListsFilesOldestFirstAndOldFilesByTtl()
        {
            string dir = TestDir.New("files");
            string newer = TestDir.Old(Path.Combine(dir, "newer.xml"), 0.5);
            string oldest = TestDir.Old(Path.Combine(dir, "oldest.xml"), 10);
            string text = TestDir.Old(Path.Combine(dir, "other.txt"), 20);
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            string nested = TestDir.Old(Path.Combine(dir, "sub", "nested.xml"), 5);
            DirectoryWatcher watcher = new DirectoryWatcher(dir, "*.xml", 60000);

            // GetFiles lists matching files oldest first and skips subfolders unless
            // IncludeSubdirectories is set. GetOldFiles keeps only the files past the 60000 ms
            // TTL.
            Assert.Equal(new[] { oldest, newer }, watcher.GetFiles());
            Assert.Equal(new[] { oldest }, watcher.GetOldFiles());
            watcher.IncludeSubdirectories = true;
            Assert.Equal(new[] { oldest, nested, newer }, watcher.GetFiles());
            watcher.Filter = "*.txt";
            Assert.Equal(new[] { text }, watcher.GetFiles());
            // A TTL of 0 makes GetOldFiles return null.
            Assert.Null(new DirectoryWatcher(dir, "*.xml", 0).GetOldFiles());
        }

        [Fact]
        public void DelayQueueHandsFileToHandlerAndCallbackOnceDelayAfterCreation()
        {
            string file = TestDir.Old(Path.Combine(TestDir.New("delay"), "a.xml"), 0);
            Stopwatch watch = Stopwatch.StartNew();
            List<string> events = new List<string>();
            DelayQueue queue = new DelayQueue(f => Add(events, "callback:" + f), 1000);
            queue.FileProcess += f => Add(events, "process:" + f);
            queue.Enqueue(file);
            // The same path enqueued twice is handled once.
            queue.Enqueue(file);

            Assert.True(TestDir.WaitFor(() => Copy(events).Length >= 2));
            Assert.True(watch.ElapsedMilliseconds >= 900);
            Thread.Sleep(1500);
            queue.Dispose();
            // FileProcess handlers fire before the constructor callback.
            Assert.Equal(new[] { "process:" + file, "callback:" + file }, Copy(events));
        }

        [Fact]
        public void DelayQueueKeepsFileInUseAndDropsVanishedFile()
        {
            string dir = TestDir.New("inuse");
            string inUse = TestDir.Old(Path.Combine(dir, "inuse.xml"), 1);
            string later = TestDir.Old(Path.Combine(dir, "later.xml"), 1);
            List<string> handled = new List<string>();
            DelayQueue queue = new DelayQueue(null, 100);
            queue.FileProcess += f => Add(handled, f);
            // The handle opened with FileShare.Read keeps inuse.xml in use, so the queue holds it
            // back while later.xml is handled.
            using (new FileStream(inUse, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // A path that does not exist is dropped and never reaches the handler.
                queue.Enqueue(Path.Combine(dir, "vanished.xml"));
                queue.Enqueue(inUse);
                queue.Enqueue(later);
                Assert.True(TestDir.WaitFor(() => Copy(handled).Length > 0));
                Thread.Sleep(500);
                Assert.Equal(new[] { later }, Copy(handled));
            }
            // Once the handle is closed, the held file is handled on a later pass.
            Assert.True(TestDir.WaitFor(() => Copy(handled).Length > 1));
            queue.Dispose();
            Assert.Equal(new[] { later, inUse }, Copy(handled));
        }

        [Fact]
        public void DelayQueueWithoutPositiveDelayWaitsForChangeTime()
        {
            string file = TestDir.Old(Path.Combine(TestDir.New("nodelay"), "a.xml"), 1);
            List<string> handled = new List<string>();
            // A non-positive delay leaves queued files waiting. A positive value passed to
            // ChangeTime starts handling them.
            DelayQueue queue = new DelayQueue(f => Add(handled, f), -5);
            queue.ChangeTime(-5);
            queue.Enqueue(file);
            Thread.Sleep(500);
            Assert.Empty(Copy(handled));

            queue.ChangeTime(100);
            Assert.True(TestDir.WaitFor(() => Copy(handled).Length > 0));
            queue.Dispose();
            Assert.Equal(new[] { file }, Copy(handled));
        }
    }
}
