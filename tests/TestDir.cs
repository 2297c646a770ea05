using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Com.Util.Tests
{
    /// <summary>Temporary folders under the test's own tmp folder, waits and shared reads.</summary>
    static class TestDir
    {
        public static string New(string name)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tmp", name + "_" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes a file and makes it the given number of minutes old.</summary>
        public static string Old(string file, double minutes)
        {
            File.WriteAllText(file, "<a/>");
            File.SetLastWriteTime(file, DateTime.Now.AddMinutes(-minutes));
            return file;
        }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Reads a file that a logger may still hold open.</summary>
        public static string Read(string file)
        {
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
