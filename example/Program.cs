using System;
using System.IO;
using Com.IOUtil;
using Com.IOUtil.Direc;
using Com.LogUtil;

namespace Example
{
    /// <summary>
    /// Watches INBOX for XML files; once each has settled, logs its command name to Example.log
    /// beside the program and moves it into DONE. Runs until Enter.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example.exe INBOX DONE");
                return;
            }
            string inbox = Path.GetFullPath(args[0]);
            string done = IO.CreateDirectory(Path.GetFullPath(args[1]));

            ILogWriter log = LogWriterFactory.Create("Example.log", 1024 * 1024);
            DelayQueue queue = new DelayQueue();
            queue.FileProcess += file =>
            {
                log.WriteLine(Path.GetFileName(file) + "\t" + IO.GetCommandName(file));
                IO.MoveFile(file, done);
            };

            WatcherDirectories watchers = new WatcherDirectories(log, queue);
            watchers.Initialize(new[] { new DirectoryWatcherParameter { Path = inbox, Filter = "*.xml", DelayTime = 1000 } });
            Console.WriteLine("Watching " + inbox + ", press Enter to stop.");
            Console.ReadLine();
            watchers.Uninitialize();
        }
    }
}
