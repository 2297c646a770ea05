/*
 * Drives the static helpers in IO and TxtFileEncoding against real files in fresh folders from
 * TestDir.New. Each test builds files with Write, calls one group of helpers and checks the files
 * or values that result. The groups are moving and copying, folder queries, encoding detection,
 * string and date formatting, shell commands and thread-pool counts.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Com.IOUtil;
using Xunit;

namespace Com.Util.Tests
{
    public class IOTests
    {
        /// <summary>
        /// Matches the underscore and fourteen digits that the move and copy helpers insert before
        /// the extension when the target name is already taken.
        /// </summary>
        const string Stamped = @"_\d{14}";

        static string Write(string dir, string name, string text)
        {
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void MoveFileSuffixesTakenNameOverwritesOrDeletesWithoutDestination()
        {
            string from = TestDir.New("move_from"), to = TestDir.New("move_to");
            Write(to, "a.xml", "old");
            // a.xml already exists in the target, so without overwrite the file lands as a stamped
            // a_ name and the old a.xml stays.
            IO.MoveFile(Write(from, "a.xml", "suffixed"), to);
            string moved = Assert.Single(Directory.GetFiles(to, "a_*.xml"));
            Assert.Matches("a" + Stamped + @"\.xml$", moved);
            Assert.Equal("suffixed", File.ReadAllText(moved));

            IO.MoveFile(Write(from, "a.xml", "overwritten"), to, true);
            Assert.Equal("overwritten", File.ReadAllText(Path.Combine(to, "a.xml")));

            string discarded = Write(from, "b.xml", "b");
            // An empty destination deletes the source instead of moving it. The empty from folder
            // then confirms that all three sources left it.
            IO.MoveFile(discarded, "");
            Assert.False(File.Exists(discarded));
            Assert.Empty(Directory.GetFiles(from));
        }

        [Fact]
        public void MoveFile2BacksUpOrReplacesTakenName()
        {
            string from = TestDir.New("move2_from"), to = TestDir.New("move2_to");
            Write(to, "a.xml", "old");
            // With false, the existing a.xml is renamed to a stamped .bak copy and the new file
            // takes the plain name.
            IO.MoveFile2(Write(from, "a.xml", "new"), to, false);
            Assert.Equal("new", File.ReadAllText(Path.Combine(to, "a.xml")));
            Assert.Equal("old", File.ReadAllText(Assert.Single(Directory.GetFiles(to, "a_*.xml.bak"))));

            IO.MoveFile2(Write(from, "a.xml", "newer"), to, true);
            Assert.Equal("newer", File.ReadAllText(Path.Combine(to, "a.xml")));
            // With true, a.xml is replaced without another backup, so only a.xml and the first
            // .bak remain.
            Assert.Equal(2, Directory.GetFiles(to).Length);
        }

        [Fact]
        public void MoveOrDelFileMovesIntoExistingFolderElseDeletes()
        {
            string from = TestDir.New("movedel_from"), to = TestDir.New("movedel_to");
            Write(to, "a.xml", "old");
            IO.MoveOrDelFile(Write(from, "a.xml", "new"), to);
            Assert.Equal("new", File.ReadAllText(Path.Combine(to, "a.xml")));

            // The target folder does not exist, so the file is deleted rather than moved and no
            // folder is created; to still holds only a.xml.
            IO.MoveOrDelFile(Write(from, "b.xml", "b"), Path.Combine(to, "missing"));
            Assert.Empty(Directory.GetFiles(from));
            Assert.Single(Directory.GetFiles(to));
        }

        [Fact]
        public void CopyFileAndCopyDirectoryCopyIntoFolder()
        {
            string from = TestDir.New("copy_from"), to = TestDir.New("copy_to");
            string file = Write(from, "a.txt", "a");
            IO.CopyFile(file, to, false);
            // The first copy takes a.txt. The second finds that name taken and gets the stamped
            // name, hence exactly one a_ match.
            IO.CopyFile(file, to, false);
            Assert.Matches("a" + Stamped + @"\.txt$", Assert.Single(Directory.GetFiles(to, "a_*.txt")));
            File.WriteAllText(file, "changed");
            IO.CopyFile(file, to, true);
            Assert.Equal("changed", File.ReadAllText(Path.Combine(to, "a.txt")));

            string tree = Path.Combine(from, "tree");
            Directory.CreateDirectory(Path.Combine(tree, "sub", "deeper"));
            Write(tree, "top.txt", "top");
            Write(Path.Combine(tree, "sub", "deeper"), "leaf.txt", "leaf");
            // Copies the folder itself, with its subfolders, under the target as "tree", and
            // leaves the source in place.
            IO.CopyDirectory(tree, to);
            Assert.Equal("top", File.ReadAllText(Path.Combine(to, "tree", "top.txt")));
            Assert.Equal("leaf", File.ReadAllText(Path.Combine(to, "tree", "sub", "deeper", "leaf.txt")));
            Assert.True(File.Exists(Path.Combine(tree, "top.txt")));
        }

        [Fact]
        public void FileAndFolderQueries()
        {
            string dir = TestDir.New("query");
            // TestDir.Old returns the path of an .xml file whose file time sorts before newer's,
            // which the comparisons below rely on.
            string older = TestDir.Old(Path.Combine(dir, "older.xml"), 5);
            string newer = Write(dir, "newer.txt", "12345");
            Assert.True(IO.IsDirectory(dir));
            Assert.False(IO.IsDirectory(newer));
            // A null pattern returns every file, while "*.xml" narrows the result to older alone.
            Assert.Equal(2, IO.GetFiles(dir, null).Length);
            Assert.Equal(new[] { older }, IO.GetFiles(dir, "*.xml"));
            Assert.Equal(5, IO.GetFileSize(newer));
            Assert.True(IO.CompareByFileTime(older, newer) < 0);
            Assert.True(IO.CompareByFileTime(newer, older) > 0);
            Assert.False(IO.IsFileInUse(newer));
            // IsFileInUse reports true only while the read handle is open.
            using (File.OpenRead(newer))
            {
                Assert.True(IO.IsFileInUse(newer));
            }

            string relative = "tmp/" + Path.GetFileName(dir) + "_created";
            // A relative path is created under the application base directory, and the full path
            // is returned.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative), IO.CreateDirectory(relative));
            Assert.True(Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative)));
            string web = Path.Combine(dir, "web");
            Assert.Equal(web, IO.CreateWebDirectory(web));
            Assert.True(Directory.Exists(web));
        }

        [Fact]
        public void EncodingIsFoundByByteOrderMarkOrUtf16Pattern()
        {
            string dir = TestDir.New("encoding");
            Func<string, byte[], string> bytes = (name, data) => { string f = Path.Combine(dir, name); File.WriteAllBytes(f, data); return f; };
            Assert.Equal(Encoding.UTF8, TxtFileEncoding.GetEncoding(bytes("utf8", new byte[] { 0xEF, 0xBB, 0xBF, 0x61 })));
            Assert.Equal(Encoding.Unicode, TxtFileEncoding.GetEncoding(bytes("le", new byte[] { 0xFF, 0xFE, 0x61, 0x00 })));
            Assert.Equal(Encoding.BigEndianUnicode, TxtFileEncoding.GetEncoding(bytes("be", new byte[] { 0xFE, 0xFF, 0x00, 0x61 })));
            // With no byte-order mark, zero bytes in every second position are read as
            // little-endian UTF-16.
            Assert.Equal(Encoding.Unicode, TxtFileEncoding.GetEncoding(bytes("nomark", new byte[] { 0x61, 0x00, 0x62, 0x00 })));
            string plain = bytes("plain", new byte[] { 0x61, 0x62, 0x63 });
            // Plain single-byte text yields Encoding.Default unless a fallback is given. A missing
            // file also yields the fallback.
            Assert.Equal(Encoding.Default, TxtFileEncoding.GetEncoding(plain));
            Assert.Equal(Encoding.ASCII, TxtFileEncoding.GetEncoding(plain, Encoding.ASCII));
            Assert.Equal(Encoding.ASCII, TxtFileEncoding.GetEncoding(Path.Combine(dir, "missing"), Encoding.ASCII));
            using (FileStream stream = new FileStream(bytes("le2", new byte[] { 0xFF, 0xFE, 0x61, 0x00 }), FileMode.Open))
            {
                // The stream overload leaves the stream at the position it had on entry, here 1.
                stream.Seek(1, SeekOrigin.Begin);
                Assert.Equal(Encoding.Unicode, TxtFileEncoding.GetEncoding(stream));
                Assert.Equal(1, stream.Position);
            }
            using (FileStream stream = new FileStream(plain, FileMode.Open))
            {
                Assert.Equal(Encoding.ASCII, TxtFileEncoding.GetEncoding(stream, Encoding.ASCII));
            }

            // The StreamWriter keeps the file open for appending, so GetEncoding by path must open
            // it with sharing that allows a writer.
            using (StreamWriter log = new StreamWriter(bytes("held", new byte[] { 0xFE, 0xFF, 0x00, 0x61 }), true))
            {
                Assert.Equal(Encoding.BigEndianUnicode, TxtFileEncoding.GetEncoding(Path.Combine(dir, "held")));
            }

            string text = Path.Combine(dir, "text.txt");
            File.WriteAllText(text, "héllo", Encoding.BigEndianUnicode);
            Assert.Equal("héllo", IO.ReadAllText(text));
        }

        [Fact]
        public void StringAndNumberHelpers()
        {
            Assert.Equal("ef", IO.StrRight("abcdef", 2));
            Assert.Equal("ab", IO.StrLeft("abcdef", 2));
            // LeftStr cuts at the first of any listed delimiter: in "a;b,c" the ';' comes first,
            // giving "a". With no delimiter present it gives an empty string.
            Assert.Equal("a", IO.LeftStr("a;b,c", ",;"));
            Assert.Equal("", IO.LeftStr("abc", ","));
            // RightStr gives "b", the text between the first and second comma, and the whole
            // string when no delimiter occurs.
            Assert.Equal("b", IO.RightStr("a,b,c", ","));
            Assert.Equal("abc", IO.RightStr("abc", ","));
            // StrInt pads the number to nine digits.
            Assert.Equal("000000042", IO.StrInt(42));
            Assert.True(IO.IsNumeric("0123"));
            Assert.False(IO.IsNumeric("12a"));
            Assert.False(IO.IsNumeric(""));
            Assert.False(IO.IsNumeric(null));
        }

        [Fact]
        public void DateDiffGivesSpanInEitherOrder()
        {
            DateTime start = new DateTime(2024, 1, 1, 10, 0, 0);
            // The span is 1 day 2 h 3 min 4.5 s. The text form drops the half second and does not
            // depend on argument order.
            DateTime end = start.AddDays(1).AddHours(2).AddMinutes(3).AddSeconds(4).AddMilliseconds(500);
            Assert.Equal("1天2小时3分钟4秒", IO.DateDiff(start, end));
            Assert.Equal("1天2小时3分钟4秒", IO.DateDiff(end, start));
            Assert.Equal(1, IO.DateDiff(end, start, "天"));
            // The unit overloads return whole totals: 26 hours; 26 × 60 + 3 = 1563 minutes; 1563 ×
            // 60 + 4 = 93784 seconds. An empty unit gives milliseconds, 93784500. Both Chinese and
            // English unit names are accepted.
            Assert.Equal(26, IO.DateDiff(start, end, "hour"));
            Assert.Equal(1563, IO.DateDiff(start, end, "分"));
            Assert.Equal(93784, IO.DateDiff(start, end, "second"));
            Assert.Equal(93784500, IO.DateDiff(start, end, ""));
            // The one-date overloads measure against the current time. The extra second keeps the
            // whole-minute count at 5 despite the time that passes before the call.
            Assert.Equal("1天0小时0分钟0秒", IO.DateDiff(DateTime.Now.AddDays(-1)));
            Assert.Equal(5, IO.DateDiff(DateTime.Now.AddMinutes(5).AddSeconds(1), "minute"));
        }

        [Fact]
        public async Task RunDosCommandReturnsItsOutput()
        {
            // The command runs in a POSIX shell, and the result is its standard output, trailing
            // newline included.
            Assert.Equal("42\n", IO.RunDosCommand("echo $((6 * 7))"));
            // Writes 200000 bytes to standard error. The call must still finish within ten
            // seconds, and that output must not appear in the result.
            Task<string> noisy = Task.Run(() => IO.RunDosCommand("head -c 200000 /dev/zero >&2; echo done"));
            Assert.Same(noisy, await Task.WhenAny(noisy, Task.Delay(10000)));
            Assert.Equal("done\n", await noisy);
        }

        [Fact]
        public void ActiveThreadCountRisesWhilePoolWorkIsBlocked()
        {
            int started = 0;
            ManualResetEvent gate = new ManualResetEvent(false);
            for (int i = 0; i < 4; i++)
            {
                ThreadPool.QueueUserWorkItem(_ => { Interlocked.Increment(ref started); gate.WaitOne(); });
            }
            // Waits until all four items are running and blocked on the gate, so at least four
            // pool threads are busy when the count is read.
            Assert.True(TestDir.WaitFor(() => Volatile.Read(ref started) == 4));
            Assert.True(IO.ActiveThreadCount >= 4);
            // Releases the blocked items so they stop holding pool threads.
            gate.Set();
        }
    }
}
