/*
 * Guesses a text file's encoding from its first two or three bytes. BOMs select big-endian UTF-16,
 * little-endian UTF-16 or UTF-8, and a zero second byte is taken as little-endian UTF-16; anything
 * else returns the caller's default, or Encoding.Default in the one-argument overloads. The
 * file-name overloads open the file for reading and pass the stream to the stream overloads, which
 * seek back to the position they found.
 */
using System;
using System.IO;
using System.Text;

namespace Com.IOUtil
{
    /// <summary>
    /// テキストファイルのエンコードを判定する機能を提供します。
    /// </summary>
    /// <remarks>
    /// 先頭のデータから、BOMバイナリを判定してテキストファイルのエンコードを判定します。
    /// </remarks>
    public class TxtFileEncoding
    {
        ///-----------------------------------------------------------------------
        /// <summary>
        /// ファイル情報から、ファイルがシフトJIS(Default)かUnicodeかを判定します。
        /// </summary>
        /// <param name="fileName">対象ファイル名称</param>
        /// <returns>ファイルのエンコード</returns>
        public static Encoding GetEncoding(string fileName)
        {
            return GetEncoding(fileName, Encoding.Default);
        }

        ///-----------------------------------------------------------------------
        /// <summary>
        /// FileStream情報から、ファイルがシフトJIS(Default)かUnicodeかを判定します。
        /// </summary>
        /// <param name="stream">対象ファイルのストリーム</param>
        /// <returns>ファイルのエンコード</returns>
        public static Encoding GetEncoding(FileStream stream)
        {
            return GetEncoding(stream, Encoding.Default);
        }

        ///-----------------------------------------------------------------------
        /// <summary>
        /// ファイル情報から、ファイルがシフトJISかUnicodeかを判定します。
        /// </summary>
        /// <param name="fileName">対象ファイル名称</param>
        /// <param name="defaultEncoding">既定のエンコード</param>
        /// <returns>ファイルのエンコード</returns>
        public static Encoding GetEncoding(
            string fileName,
            Encoding defaultEncoding)
        {
            // Stays null if the constructor throws, so the Close below only runs on a stream that
            // was opened.
            FileStream inFile = null;
            Encoding retVal = defaultEncoding;

            //ファイルストリームを開く。
            try
            {
                // Any open or read failure is swallowed and the default encoding is returned
                // instead.
                // Read access that shares writing, so a file held open by a writer is still read.
                inFile = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                retVal = GetEncoding(inFile, defaultEncoding);
            }
            catch
            {
                // 何もしない。
            }

            // Closing after the try block covers both a normal return and a swallowed exception.
            if (inFile != null)
            {
                inFile.Close();
            }

            return retVal;
        }

        ///-----------------------------------------------------------------------
        /// <summary>
        /// FileStream情報から、ファイルがシフトJISかUnicodeかを判定します。
        /// </summary>
        /// <param name="stream">対象テキストファイル</param>
        /// <param name="defaultEncoding">既定のエンコード</param> 
        /// <returns>ファイルのエンコード</returns>
        public static Encoding GetEncoding(FileStream stream, Encoding defaultEncoding)
        {
            // A null stream or one shorter than two bytes returns this default unchanged.
            Encoding retVal = defaultEncoding;

            //ファイルが存在し、2バイト以上ある場合は以下の判定を行う。
            if ((stream != null) && (2 <= stream.Length))
            {
                //判定用バッファ
                byte firstByte = 0;
                byte secondByte = 0;
                // Stays zero for a two-byte file, so FF FE alone still counts as little-endian
                // UTF-16, because the third-byte test sees 0, not 255.
                byte thirdByte = 0;

                //読み込み位置の保存。
                long fpos = stream.Seek(0, SeekOrigin.Current);

                //ファイルの先頭から最大３バイトを取得。
                stream.Seek(0, SeekOrigin.Begin);
                // The length test guarantees two bytes here, so ReadByte does not return its
                // end-of-stream -1, which Convert.ToByte would reject with an OverflowException.
                firstByte = Convert.ToByte(stream.ReadByte());
                secondByte = Convert.ToByte(stream.ReadByte());
                if (3 <= stream.Length)
                {
                    // The third byte only rules out FF FE FF as little-endian and confirms the
                    // UTF-8 sequence EF BB BF; FF FE FF falls through to the default, since its
                    // second byte is not zero.
                    thirdByte = Convert.ToByte(stream.ReadByte());
                }

                //BOMの判定
                if (firstByte == 254 && secondByte == 255)
                {
                    // bigendian
                    retVal = System.Text.Encoding.BigEndianUnicode;
                }
                else if (firstByte == 255 && secondByte == 254 && thirdByte != 255)
                {
                    // littleendian
                    retVal = System.Text.Encoding.Unicode;
                }
                else if (firstByte == 239 && secondByte == 187 && thirdByte == 191)
                {
                    // UTF8
                    retVal = System.Text.Encoding.UTF8;
                }
                else if (secondByte == 0x00)
                {
                    // アスキー文字を超えてUnicodeを使う場合、append時に必要。
                    retVal = System.Text.Encoding.Unicode;
                }

                //読み込み位置を元に戻す
                stream.Seek(fpos, SeekOrigin.Begin);
            }

            // Example: a file starting 41 00 has no BOM but a zero second byte, so it is reported
            // as little-endian UTF-16.
            return retVal;
        }
    }
}
