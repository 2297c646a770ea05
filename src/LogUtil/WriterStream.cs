/*
 * Each method opens the file at path, writes the text, with WriteLine adding a line break, and
 * closes it again. append false replaces the contents, true adds to the end, and a missing file is
 * created.
 */
using System.IO;

namespace Com.LogUtil {
    public class WriterStream {
        public static void Write(char[] buffer, string path, bool append) {
            using (StreamWriter stream = new StreamWriter(path, append)) {
                stream.Write(buffer);
            }
        }

        public static void WriteLine(char[] buffer, string path, bool append) {
            using (StreamWriter stream = new StreamWriter(path, append)) {
                stream.WriteLine(buffer);
            }
        }

        public static void WriteLine(string buffer, string path, bool append) {
            using (StreamWriter stream = new StreamWriter(path, append)) {
                stream.WriteLine(buffer);
            }
        }
    }
}
