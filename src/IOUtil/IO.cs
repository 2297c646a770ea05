/*
 * Static helpers for file and DataSet XML I/O, paths relative to the application base directory,
 * settings in AppAgent.cfg, date gaps and small string tasks. The write helpers get a temporary
 * name from TempFileAtRoot and move the finished file into place. Relative paths resolve against
 * AppDomain.CurrentDomain.BaseDirectory through CombinePath or CreateDirectory. MoveOrDelFile and
 * CopyDirectory build on MoveFile, CreateDirectory and CopyFile, and the delay queue uses
 * IsFileInUse as its lock probe. GetCommandName, MoveFile, IsFileInUse and both DateDiff forms
 * catch errors, MoveOrDelFile catches only FileNotFoundException, and the other helpers let
 * exceptions propagate.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Web;
using System.Text;
using System.Net;
using System.Diagnostics;

using System.Threading;

using Com.LogUtil;
namespace Com.IOUtil
{
    public static class IO
    {
        /// <summary>
        /// Save xml data to file 
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="directory">absolute path</param>
        /// <param name="fileName">file name</param>
        /// <param name="mode">指定写入的样式 
        /// Indicates that Xml data should be written exactly as instructed 
        /// Indicates that the ADO.NET DataSet structure should be written using an inline schema
        /// Indicates that the ADO.NET DataSet structure should be written using external XSD schemas.
        /// Indicates that only DiffGram structures should be written for each table.
        /// Indicates that Xml data and the inline schema should be written using a DiffGram</param>
        /// <returns></returns>
        public static string WriteTo(DataSet dataSet, string directory, string fileName, XmlWriteMode mode)
        {
            // The XML is first written to a file of a new unique name at the root of the
            // directory's drive, then moved into place, so a watcher on the target directory only
            // ever sees the finished file. Same drive keeps the move a rename; if a file of that
            // name already exists in the target, the move throws.
            string file = Path.Combine(directory, fileName);
            string tempFile = TempFileAtRoot(directory, fileName);
            dataSet.WriteXml(tempFile, mode);
            File.Move(tempFile, file);
            return file;
        }
        public static string WriteTo(DataTable dataTable, string directory, string fileName, XmlWriteMode mode)
        {
            // Uses the same write-then-move steps as the DataSet overload, for a single table.
            string file = Path.Combine(directory, fileName);
            string tempFile = TempFileAtRoot(directory, fileName);
            dataTable.WriteXml(tempFile, mode);
            File.Move(tempFile, file);
            return file;
        }
        public static string CompressTo(DataSet dataSet, string directory, string fileName, XmlWriteMode mode)
        {
            string file = Path.Combine(directory, fileName);
            string tempFile = TempFileAtRoot(directory, fileName);
            // The GZip stream is disposed inside the file stream. That flushes the compressed tail
            // and closes both streams before File.Move, which needs the temporary file closed.
            using (FileStream fs = new FileStream(tempFile, FileMode.Create))
            {
                using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Compress))
                {
                    dataSet.WriteXml(gzip, mode);
                }
            }
            File.Move(tempFile, file);
            return file;
        }
        public static string CompressTo(DataTable dataTable, string directory, string fileName, XmlWriteMode mode)
        {
            // Table counterpart of the DataSet CompressTo: gzip-compressed XML written under a
            // temporary name, then moved.
            string file = Path.Combine(directory, fileName);
            string tempFile = TempFileAtRoot(directory, fileName);
            using (FileStream fs = new FileStream(tempFile, FileMode.Create))
            {
                using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Compress))
                {
                    dataTable.WriteXml(gzip, mode);
                }
            }
            File.Move(tempFile, file);
            return file;
        }
        /// <summary>
        /// A new unique name at the root of the directory's drive, for WriteTo and CompressTo.
        /// </summary>
        private static string TempFileAtRoot(string directory, string fileName)
        {
            // GetPathRoot of a relative directory is empty, so the temporary file then lands in
            // the process's current directory and the later move may cross drives. The N format
            // gives 32 hex digits without dashes.
            return Path.Combine(Path.GetPathRoot(directory), Guid.NewGuid().ToString("N") + "_" + fileName);
        }
        /// <summary>
        /// 从xml文件中读取命令名(根节点下第一个子节点的名称)
        /// </summary>
        /// <param name="fileName">xml文件名</param>
        /// <returns></returns>
        public static string GetCommandName(string fileName)
        {
            try
            {
                using (XmlReader xReader = XmlReader.Create(fileName))
                {
                    // The first MoveToContent skips the declaration, comments and whitespace and
                    // stops on the root element, where the second one does nothing. Read steps to
                    // the next node, and the last MoveToContent skips whitespace or comments, so
                    // Name is the first child element's name. If the root begins with text, the
                    // reader stops on that text and Name is empty.
                    xReader.MoveToContent();
                    xReader.MoveToContent();
                    xReader.Read();
                    xReader.MoveToContent();
                    return xReader.Name;
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing file or malformed XML, is logged with the file
                // name and returns null, so callers must check for null.
                LogUtil.Logger.WriteLine("File: " + fileName + "\t" + e.ToString());
                return null;
            }
        }
        /// <summary>
        /// Open xsd schema 
        /// </summary>
        /// <param name="schema">xsd file name. absolute or relative path</param>
        /// <returns></returns>
        public static Stream OpenSchemaStream(string schema)
        {
            string schameFile = "";
            // A null or empty name, or a resolved file that does not exist, returns null rather
            // than throwing. The caller owns the returned stream and must dispose it.
            if (schema != null && schema.Length > 0)
            {
                if (Path.IsPathRooted(schema))  //绝对路径
                {
                    schameFile = schema;
                }
                else  //相对路径
                {
                    schameFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, schema);    //转换成绝对路径
                }
                if (File.Exists(schameFile))
                {
                    return new FileStream(schameFile, FileMode.Open, FileAccess.Read);
                }
            }
            return null;
        }
        /// <summary>
        /// Read text from xsd file 
        /// </summary>
        /// <param name="xsdFile">Xsd File Name. absolute or relative path</param>
        /// <returns></returns>
        public static string OpenSchema(string xsdFile)
        {
            // A null name throws inside CombinePath. An empty name stays empty, File.Exists
            // reports false for it, and the result is null.
            xsdFile = CombinePath(xsdFile);

            if (File.Exists(xsdFile))
            {
                return File.ReadAllText(xsdFile);
            }

            return null;
        }
        /// <summary>
        /// If file is relative path, Combine BaseDirectory with file as full path!
        /// Else return file !
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string CombinePath(string file)
        {
            // Requires a non-null file. An empty string stays empty, a rooted path comes back
            // unchanged, and schema.xsd becomes the base directory joined with schema.xsd.
            if (file.Length > 0)
            {
                if (!Path.IsPathRooted(file))  //相对路径
                {
                    file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);    //转换成绝对路径
                }
                return file;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Read Xml Schema from string. Xsd schema contents format as <xs:schema xmlns:xs="http://www.w3.org/2001/XMLSchema"> ... </xs:schema>
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="xmlSchema"></param>
        /// <param name="tableName"></param>
        public static void ReadXmlSchema(DataTable dataTable, string xmlSchema, string tableName)
        {
            // The schema text is written into memory and the stream is rewound, because
            // ReadXmlSchema reads from the current position. The table name is assigned
            // afterwards, replacing the name the schema gave the table.
            using (Stream stream = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(stream)) //注意不是通过文件流来构造文件操作对象 
                {
                    sw.Write(xmlSchema);
                    sw.Flush();                         //更新流，  
                    stream.Position = 0;                //重定位流的position  
                    dataTable.ReadXmlSchema(stream);
                    dataTable.TableName = tableName;
                }
            }
        }
        public static void ReadXmlSchema(DataSet dataSet, string xmlSchema, string dataSetName)
        {
            using (Stream stream = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(stream)) //注意不是通过文件流来构造文件操作对象 
                {
                    sw.Write(xmlSchema);
                    sw.Flush();                         //更新流，  
                    stream.Position = 0;                //重定位流的position  
                    dataSet.ReadXmlSchema(stream);
                    // Set after reading, so this name replaces any DataSet name taken from the
                    // schema.
                    dataSet.DataSetName = dataSetName;
                }
            }
        }
        /// <summary>
        /// 获取文件x创建时间和y创建时间的DateTime比较结果
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int CompareByFileTime(string x, string y)
        {
            // Negative when x was created before y, zero when the times are equal, positive
            // otherwise. It fits Comparison<string>, so List.Sort can use it to order files oldest
            // first.
            return DateTime.Compare(File.GetCreationTime(x), File.GetCreationTime(y));
        }
        #region MoveFile
        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="fileName">文件全名</param>
        /// <param name="destinationDirectory">目标目录</param>
        /// <param name="overwrite">是否覆盖已有的目标文件</param>
        public static void MoveFile(string fileName, string destinationDirectory)
        {
            // The two-argument form never overwrites: an existing target gets a timestamped name
            // instead.
            MoveFile(fileName, destinationDirectory, false);
        }
        public static void MoveFile(string fileName, string destinationDirectory, bool overwrite)
        {
            try
            {
                // A null or empty destination means the source is deleted instead of moved.
                if (String.IsNullOrEmpty(destinationDirectory))
                {
                    File.Delete(fileName);
                    return;
                }
                string destFile = Path.Combine(destinationDirectory, Path.GetFileName(fileName));
                if (File.Exists(destFile))
                {
                    // Remove existing file
                    if (overwrite == false)
                    {
                        // With overwrite off, a clash gets the current local time to the second,
                        // so report.xml becomes report_yyyyMMddHHmmss.xml. If that name also
                        // exists, the move or copy below throws and the error is logged.
                        destFile = Path.Combine(destinationDirectory, Path.GetFileNameWithoutExtension(fileName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(fileName));
                    }
                    else
                    {
                        Trace.WriteLine("File: " + destFile + "\tdeleted!");
                        File.Delete(destFile);
                    }
                }
                // Paths with the same root, compared ignoring case, use File.Move. Different roots
                // copy and then delete, so the source is removed only after the copy succeeds.
                if (String.Compare(Path.GetPathRoot(fileName), Path.GetPathRoot(destFile), true) == 0)
                {
                    File.Move(fileName, destFile);
                }
                else
                {
                    File.Copy(fileName, destFile, overwrite);
                    File.Delete(fileName);
                }
            }
            catch (FileNotFoundException) { } //文件不存在，忽略处理  
            catch (Exception Ex)
            {
                // Other errors are logged with the file name and not rethrown, so the method
                // returns normally either way.
                Logger.WriteLine(fileName + "\r\n" + Ex.ToString());
            }
        }
        /// <summary>
        /// 移动文件2
        /// 
        /// </summary>
        /// <param name="file">文件全名</param>
        /// <param name="destinationDirectory">目标目录</param>
        /// <param name="overwrite">是否覆盖已有的目标文件</param>
        public static void MoveFile2(String file, string destinationDirectory, bool overwrite)
        {
            // Catches nothing and always ends with File.Move. With overwrite off, an existing
            // target is first renamed aside to name_yyyyMMddHHmmss.ext.bak, so the new file takes
            // the plain name; with it on, the old target is deleted.
            string fileName = Path.GetFileName(file);
            string destFile = Path.Combine(destinationDirectory, fileName);
            if (File.Exists(destFile))
            {
                // Remove existing file
                if (overwrite == false)
                {
                    string mfn = Path.Combine(destinationDirectory, Path.GetFileNameWithoutExtension(destFile) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(destFile) + ".bak");
                    File.Move(destFile, mfn);
                }
                else
                {
                    File.Delete(destFile);
                }
            }
            File.Move(file, destFile);
        }
        public static void MoveOrDelFile(string file, string directory)
        {
            try
            {
                // If the directory exists, the file is moved with overwrite on, replacing any file
                // of the same name; otherwise the file is deleted.
                if (Directory.Exists(directory))
                {
                    //移动文件
                    MoveFile(file, directory, true);
                }
                else
                {
                    //删除文件
                    File.Delete(file);
                }
            }
            catch (FileNotFoundException) { } //文件不存在，忽略处理  
        }
        public static void CopyFile(string file, string directory, bool overwrite)
        {
            string destFile = Path.Combine(directory, Path.GetFileName(file));
            // With overwrite, an existing target is replaced. Without it, a clash gets a
            // timestamped name as in MoveFile, and File.Copy throws if that name exists too.
            if (overwrite)
            {
                File.Copy(file, destFile, true);
            }
            else
            {
                if (File.Exists(destFile))
                {
                    destFile = Path.Combine(directory, Path.GetFileNameWithoutExtension(file) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(file));
                }
                File.Copy(file, destFile);
            }
        }
        public static void CopyDirectory(string file, string directory)
        {
            // Recreates the source folder by name inside directory, so copying C:\a\logs into D:\b
            // yields D:\b\logs. It then copies files with overwrite and recurses into each
            // subfolder; a relative target resolves against the base directory through
            // CreateDirectory.
            string destDirectory = CreateDirectory(Path.Combine(directory, Path.GetFileName(file)));
            foreach (string f in Directory.GetFiles(file))
            {
                CopyFile(f, destDirectory, true);
            }
            foreach (string d in Directory.GetDirectories(file))
            {
                CopyDirectory(d, destDirectory);
            }
        }
        /// <summary>
        /// 判断指定路径是否为目录
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool IsDirectory(string file)
        {
            // FileInfo.Attributes also reports directories; for a path that does not exist the
            // attributes are -1, which is not a directory.
            FileInfo fileInfo = new FileInfo(file);
            if ((int)fileInfo.Attributes != -1 && (fileInfo.Attributes & FileAttributes.Directory) != 0)
            {
                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Tries to open the file for reading with no sharing, and success means no other handle
        /// holds it. A missing file counts as not in use; any other failure to open, including
        /// access denied, counts as in use.
        /// </summary>
        public static bool IsFileInUse(string fileName)
        {
            try
            {
                using (FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    return false;
                }
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
            catch (Exception Ex)
            {
                Trace.WriteLine(Ex.Message);
                return true;
            }
        }
        public static string[] GetFiles(string directory, string filter)
        {
            if (String.IsNullOrEmpty(filter))
            {
                // An empty filter becomes *, so every file in the top directory is returned;
                // subdirectories are not searched.
                filter = "*";
            }
            return Directory.GetFiles(directory, filter);
        }
        public static string StrRight(string str, int n)
        {
            // Returns the last n characters. An n larger than the length, or a negative n, throws
            // ArgumentOutOfRangeException.
            return str.Substring(str.Length - n);
        }
        public static string StrLeft(string str, int n)
        {
            // Returns the first n characters, with the same range rules as StrRight.
            return str.Substring(0, n);
        }
        /// <summary>
        /// 以split字符为单位 返回前边内容
        /// </summary>
        /// <param name="str"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        public static string LeftStr(string str, string split)
        {
            // Each character of split is a separator on its own, so ";," splits on either one.
            // LeftStr("a=b", "=") is a, and with no separator present, as in LeftStr("ab", "="),
            // it returns empty.
            string[] s = str.Split(split.ToCharArray());
            if (s.Length == 1) { return ""; }
            return s[0];
        }
        /// <summary>
        /// 以split字符为单位 返回后边内容
        /// </summary>
        /// <param name="str"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        public static string RightStr(string str, string split)
        {
            string[] s = str.Split(split.ToCharArray());
            // Returns only the second piece, so RightStr("a=b=c", "=") is b, not b=c. With no
            // separator the whole string comes back.
            if (s.Length == 1) { return s[0]; }
            return s[1];
        }
        public static string CreateWebDirectory(string directory)
        {
            if (!Path.IsPathRooted(directory))
            {
                // MapPath goes through the current HTTP context, so relative paths resolve only
                // while a request is being handled. The mapped or rooted path is then created.
                directory = HttpContext.Current.Server.MapPath(directory);
            }
            return CreateDirectory(directory);
        }
        public static string CreateDirectory(string directory)
        {
            if (!Path.IsPathRooted(directory))
            {
                directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, directory);
            }
            // Returns the absolute path whether or not it had to be created.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return directory;
        }
        public static string ReadAllText(string file)
        {
            file = CombinePath(file);
            // The path is made absolute first, then TxtFileEncoding.GetEncoding chooses the
            // encoding used to read the text.
            Encoding encoding = TxtFileEncoding.GetEncoding(file);
            return File.ReadAllText(file, encoding);
        }
        public static long GetFileSize(string file)
        {
            FileInfo fileInfo = new FileInfo(file);
            // Length needs an existing file, so an absent file throws FileNotFoundException.
            return fileInfo.Length;
        }
        //执行Windows命令
        public static string RunDosCommand(string command)
        {
            // Runs command through cmd.exe with no window. It returns everything cmd wrote to
            // standard output, which includes cmd's own banner and prompts as well as the
            // command's output.
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;    //是否使用操作系统shell启动
            p.StartInfo.RedirectStandardInput = true;//接受来自调用程序的输入信息
            p.StartInfo.RedirectStandardOutput = true;//由调用程序获取输出信息
            p.StartInfo.RedirectStandardError = true;//重定向标准错误输出
            p.StartInfo.CreateNoWindow = true;//不显示程序窗口
            p.Start();//启动程序
            // stderr is read and dropped in the background, so a command that writes much to it
            // cannot block on a full pipe.
            p.BeginErrorReadLine();

            // The command is typed into cmd's input, followed by exit so that ReadToEnd returns
            // when the shell closes.
            p.StandardInput.WriteLine(command);
            p.StandardInput.WriteLine("exit");

            string output = p.StandardOutput.ReadToEnd();
            // Waiting after ReadToEnd ensures the process has exited before Close frees its
            // resources.
            p.WaitForExit();
            p.Close();
            return output;
        }
        //转换为9位补0字符串
        public static string StrInt(int i)
        {
            // Prefixes nine zeros and keeps the last nine characters, so 42 becomes 000000042.
            // Numbers with more than nine digits lose their leading digits, and a minus sign stays
            // in place: -5 gives 0000000-5.
            string str = "000000000" + i.ToString();
            return StrRight(str, 9);
        }
        public static int ActiveThreadCount
        {
            get
            {
                int maxThreads, maxPortThreads;
                ThreadPool.GetMaxThreads(out maxThreads, out maxPortThreads);

                int availaThreads;
                int availaPortThreads;
                availaThreads = availaPortThreads = 0;
                ThreadPool.GetAvailableThreads(out availaThreads, out availaPortThreads);

                // Counts worker threads in use as the pool maximum minus those still available:
                // 1023 max with 1020 available gives 3. Completion-port threads are not counted.
                return maxThreads - availaThreads;
            }
        }

        /// <summary>
        /// 从一个url中下载XML文件
        /// </summary>
        /// <param name="url">XML的url</param>
        /// <returns>返回xml数据</returns>
        public static XmlDocument GetXmlDocument(string url)
        {
            Uri uri = new Uri(url);
            // The whole response is downloaded into memory, then parsed with resolvers turned off
            // on both the reader and the document, so DTDs and external entities are not fetched.
            WebClient myClient = new WebClient();
            myClient.Proxy.Credentials = CredentialCache.DefaultCredentials;
            MemoryStream stream = new MemoryStream(myClient.DownloadData(uri));
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(reader);
            reader.Close();
            myClient.Dispose();
            return xDoc;
        }
        public static bool IsNumeric(string str)
        {
            // Null or empty is not numeric. Otherwise every byte must be an ASCII digit, 48 to 57
            // ('0' to '9'). Non-ASCII characters encode as '?' and fail, and so do signs, spaces
            // and decimal points.
            if (str == null || str.Length == 0) return false;
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] bytestr = ascii.GetBytes(str);
            foreach (byte c in bytestr)
            {
                if (c < 48 || c > 57)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary> 
        /// 计算两日期之间的差距 
        /// </summary> 
        /// <param name="DateTime1"></param> 
        /// <param name="DateTime2"></param> 
        /// <returns></returns> 
        public static string DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            string dateDiff = null;
            try
            {
                // Duration gives the absolute gap, so argument order does not matter. The text
                // joins days, hours, minutes and seconds with unit words, and milliseconds are
                // dropped; any exception leaves the result null.
                TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
                TimeSpan ts3;
                TimeSpan ts = ts1.Subtract(ts2);
                ts3 = ts.Duration();
                dateDiff = ts3.Days.ToString() + "天" + ts3.Hours.ToString() + "小时" + ts3.Minutes.ToString() + "分钟" + ts3.Seconds.ToString() + "秒";
            }
            catch
            {

            }
            return dateDiff;
        }
        /// <summary> 
        /// 计算两日期之间的差距 
        /// </summary> 
        /// <param name="DateTime1"></param> 
        /// <param name="DateTime2"></param> 
        /// <param name="vart">天，时，分，秒</param> 
        /// <returns></returns> 
        public static int DateDiff(DateTime DateTime1, DateTime DateTime2, string vart)
        {
            double dateDiff = 0;
            try
            {
                TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
                TimeSpan ts3;
                TimeSpan ts = ts1.Subtract(ts2);
                ts3 = ts.Duration();
                // vart picks the unit by its Chinese or English word, and anything else, including
                // empty, gives milliseconds. The int cast truncates toward zero, so 90 minutes
                // asked in hours is 1.5 and returns 1.
                switch (vart)
                {
                    case "天":
                    case "day":
                        dateDiff = ts3.TotalDays;
                        break;
                    case "时":
                    case "hour":
                        dateDiff = ts3.TotalHours;
                        break;
                    case "分":
                    case "minute":
                        dateDiff = ts3.TotalMinutes;
                        break;
                    case "秒":
                    case "second":
                        dateDiff = ts3.TotalSeconds;
                        break;
                    case "毫秒":
                    case "millisecond":
                    case "":
                    default:
                        dateDiff = ts3.TotalMilliseconds;
                        break;
                }
            }
            catch
            {
            }
            return (int)dateDiff;
        }
        /// <summary> 
        /// 计算日期和当前时间的差距 
        /// </summary> 
        /// <param name="DateTime1"></param> 
        /// <returns></returns> 
        public static string DateDiff(DateTime DateTime1)
        {
            // Measures against local DateTime.Now; because the gap is absolute, past and future
            // dates are treated alike.
            return DateDiff(DateTime1, DateTime.Now);
        }
        /// <summary> 
        /// 计算日期和当前时间的差距
        /// </summary> 
        /// <param name="DateTime1"></param> 
        /// <param name="vart">天，时，分，秒</param> 
        /// <returns></returns> 
        public static int DateDiff(DateTime DateTime1, string vart)
        {
            return DateDiff(DateTime1, DateTime.Now, vart);
        }
        /// <summary>
        /// 读取AppAgent.cfg配置中的节点的Name
        /// </summary>
        /// <returns></returns>
        public static string ServiceName()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // Loads AppAgent.cfg from the base directory on every call and returns the root
            // element's Name attribute, or empty if it is absent. A missing or malformed file
            // throws.
            doc.Load(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AppAgent.cfg"));
            XmlElement root = doc.DocumentElement;
            return root.GetAttribute("Name");
        }


        /// <summary>
        /// 读取AppAgent.cfg配置中的节点的InstallUtil
        /// </summary>
        /// <returns></returns>
        public static string InstallUtil()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // Loads the same file as ServiceName and returns the root's InstallUtil attribute.
            doc.Load(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AppAgent.cfg"));
            XmlElement root = doc.DocumentElement;
            return root.GetAttribute("InstallUtil");
        }


    }
}
