/*
 * These xUnit tests check the XmlUtil configuration and attribute helpers and the IO helpers. The
 * IO helpers read agent settings, name the first command in an XML file, resolve and open schema
 * files, load schemas into data sets and tables, fetch XML over HTTP, and write or gzip data into
 * a folder. Each file-based test gets its own folder from TestDir.New. The schema and export tests
 * share the Schema constant.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Com.IOUtil;
using Com.XmlUtil;
using Xunit;

namespace Com.Util.Tests
{
    public class XmlTests
    {
        /// <summary>
        /// Inline XSD for a data set named Set whose main table Item has an int id and a string
        /// name, so loaded columns get typed values.
        /// </summary>
        const string Schema = "<xs:schema id='Set' xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:msdata='urn:schemas-microsoft-com:xml-msdata'>"
            + "<xs:element name='Set' msdata:IsDataSet='true' msdata:MainDataTable='Item'><xs:complexType><xs:choice maxOccurs='unbounded'>"
            + "<xs:element name='Item'><xs:complexType><xs:sequence><xs:element name='id' type='xs:int'/><xs:element name='name' type='xs:string'/>"
            + "</xs:sequence></xs:complexType></xs:element></xs:choice></xs:complexType></xs:element></xs:schema>";

        [Fact]
        public void AppSettingsGivesTrimmedValueOrDefault()
        {
            // "Padded" must come back trimmed as "value". An empty or absent key must fall back to
            // the supplied default.
            Assert.Equal("value", XmlUtil.ConfigurationSettings.AppSettings("Padded", "default"));
            Assert.Equal("default", XmlUtil.ConfigurationSettings.AppSettings("Empty", "default"));
            Assert.Equal("default", XmlUtil.ConfigurationSettings.AppSettings("Missing", "default"));
        }

        [Fact]
        public void XmlNodeAttributeReadsValuesAndDefaults()
        {
            XmlDocument doc = new XmlDocument();
            // The boolean attributes cover several spellings, to show which text counts as true.
            doc.LoadXml("<r n='42' s='text' upper='TRUE' title='True' no='False' one='1'/>");
            XmlElement element = doc.DocumentElement;
            Assert.Equal(42, XmlNodeAttribute.GetInt32Attribute(element, "n", 5));
            Assert.Equal(5, XmlNodeAttribute.GetInt32Attribute(element, "missing", 5));
            Assert.Equal("text", XmlNodeAttribute.GetStringAttribute(element, "s"));
            // A missing string attribute yields an empty string, not null.
            Assert.Equal("", XmlNodeAttribute.GetStringAttribute(element, "missing"));
            Assert.True(XmlNodeAttribute.GetBooleanAttribute(element, "upper"));
            Assert.True(XmlNodeAttribute.GetBooleanAttribute(element, "title"));
            Assert.False(XmlNodeAttribute.GetBooleanAttribute(element, "no"));
            // "1" reads as false, so only text equal to true, ignoring case, is accepted.
            Assert.False(XmlNodeAttribute.GetBooleanAttribute(element, "one"));
            Assert.False(XmlNodeAttribute.GetBooleanAttribute(element, "missing"));
        }

        [Fact]
        public void AgentSettingsComeFromShippedAppAgentCfg()
        {
            // The service name and installer path are expected from the agent configuration the
            // app is deployed with.
            Assert.Equal("AppAgent", IO.ServiceName());
            Assert.EndsWith("InstallUtil.exe", IO.InstallUtil());
        }

        [Fact]
        public void GetCommandNameGivesFirstChildOrNullForBrokenFile()
        {
            string dir = TestDir.New("command");
            string good = Path.Combine(dir, "good.xml"), broken = Path.Combine(dir, "broken.xml");
            // The declaration and the whitespace before Import must be skipped, so the result is
            // the root's first child element.
            File.WriteAllText(good, "<?xml version='1.0'?>\n<root>\n  <Import a='1'/>\n</root>");
            File.WriteAllText(broken, "<root><");
            Assert.Equal("Import", IO.GetCommandName(good));
            // Unparseable XML gives null instead of an exception.
            Assert.Null(IO.GetCommandName(broken));
        }

        [Fact]
        public void SchemasOpenFromRelativePathsAndLoadIntoTablesAndSets()
        {
            string dir = TestDir.New("schema");
            File.WriteAllText(Path.Combine(dir, "set.xsd"), Schema);
            // This relative form only reaches the file if TestDir.New places folders under "tmp"
            // in the application base directory.
            string relative = "tmp/" + Path.GetFileName(dir) + "/set.xsd";
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative), IO.CombinePath(relative));
            // Rooted paths pass through unchanged, and an empty path stays empty.
            Assert.Equal("/rooted.xsd", IO.CombinePath("/rooted.xsd"));
            Assert.Equal("", IO.CombinePath(""));
            // Both streams are open at once, so opening the file must not lock out a second
            // reader.
            using (Stream stream = IO.OpenSchemaStream(relative))
            using (Stream other = IO.OpenSchemaStream(relative))
            {
                Assert.Equal(Schema, new StreamReader(stream).ReadToEnd());
                Assert.Equal(Schema, new StreamReader(other).ReadToEnd());
            }
            // A missing file and an empty path both give null rather than throwing.
            Assert.Null(IO.OpenSchemaStream("tmp/none.xsd"));
            Assert.Null(IO.OpenSchemaStream(""));
            Assert.Equal(Schema, IO.OpenSchema(relative));
            Assert.Null(IO.OpenSchema("tmp/none.xsd"));

            DataSet set = new DataSet();
            // The third argument renames the loaded data set, and xs:int becomes an int column.
            IO.ReadXmlSchema(set, Schema, "Renamed");
            Assert.Equal("Renamed", set.DataSetName);
            Assert.Equal(typeof(int), set.Tables["Item"].Columns["id"].DataType);
            DataTable table = new DataTable();
            // Loaded into a table, the schema's main table supplies the columns (id and name, so
            // 2), and the table takes the given name.
            IO.ReadXmlSchema(table, Schema, "Rows");
            Assert.Equal("Rows", table.TableName);
            Assert.Equal(2, table.Columns.Count);
        }

        [Fact]
        public async Task GetXmlDocumentLoadsFromUrlOnThisMachine()
        {
            // Binding to port 0 lets the system choose a free loopback port, which is released for
            // HttpListener to claim.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/doc/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // Serving one request on another thread is needed because GetXmlDocument blocks
                // until a response arrives.
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("<root><Item id='1'/></root>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                XmlDocument doc = IO.GetXmlDocument(url);
                // Awaiting the server task surfaces any exception thrown while it answered.
                await serve;
                Assert.Equal("1", ((XmlElement)doc.DocumentElement.FirstChild).GetAttribute("id"));
            }
        }

        [Fact]
        public void DataSetsAndTablesAreWrittenAndCompressedIntoFolder()
        {
            string dir = TestDir.New("export");
            string unique = Path.GetFileName(dir);
            DataSet set = new DataSet();
            IO.ReadXmlSchema(set, Schema, "Set");
            set.Tables["Item"].Rows.Add(7, "seven");
            // A same-named file at the drive root must stay "kept", proving WriteTo writes inside
            // dir and not at the root.
            string atRoot = Path.Combine(Path.GetPathRoot(dir), unique + "_set.xml");
            File.WriteAllText(atRoot, "kept");

            DataSet plain = new DataSet();
            // WriteTo returns the path it wrote, and the written XML, schema included, reads back
            // into a plain DataSet.
            plain.ReadXml(IO.WriteTo(set, dir, unique + "_set.xml", XmlWriteMode.WriteSchema));
            Assert.Equal("seven", plain.Tables["Item"].Rows[0]["name"]);
            Assert.Equal("kept", File.ReadAllText(atRoot));
            File.Delete(atRoot);

            DataTable table = new DataTable();
            table.ReadXml(IO.WriteTo(set.Tables["Item"], dir, unique + "_table.xml", XmlWriteMode.WriteSchema));
            Assert.Equal(7, table.Rows[0]["id"]);

            DataSet unzipped = new DataSet();
            // CompressTo returns the path of a gzip file that decompresses to the same XML.
            using (GZipStream gzip = new GZipStream(File.OpenRead(IO.CompressTo(set, dir, unique + "_set.gz", XmlWriteMode.WriteSchema)), CompressionMode.Decompress))
            {
                unzipped.ReadXml(gzip);
            }
            Assert.Equal("seven", unzipped.Tables["Item"].Rows[0]["name"]);

            DataTable unzippedTable = new DataTable();
            using (GZipStream gzip = new GZipStream(File.OpenRead(IO.CompressTo(set.Tables["Item"], dir, unique + "_table.gz", XmlWriteMode.WriteSchema)), CompressionMode.Decompress))
            {
                unzippedTable.ReadXml(gzip);
            }
            Assert.Equal(7, unzippedTable.Rows[0]["id"]);
            // Two XML files and two gzip files mean no extra files were left in the folder.
            Assert.Equal(4, Directory.GetFiles(dir).Length);
        }
    }
}
