/*
 * Holds six string settings and never reads, checks or combines them itself. Every field starts as
 * an empty string rather than null, and each property reads and writes its field directly.
 */
namespace Com.DllUtil
{
    public class DllParameter
    {
        /// <summary>
        /// A new instance returns "" from every property until that property is set.
        /// </summary>
        string file="";
        string cls="";
        string init="";
        string uninit="";
        string extension = "";
        string exec = "";

        public DllParameter()
        {
        }

        public string File
        {
            get { return file; }
            set { file = value; }
        }

        public string Cls
        {
            get { return cls; }
            set { cls = value; }
        }

        public string Init
        {
            get { return init; }
            set { init = value; }
        }

        public string Uninit
        {
            get { return uninit; }
            set { uninit = value; }
        }

        public string Extension
        {
            get { return extension; }
            set { extension = value; }
        }

        public string Exec
        {
            get { return exec; }
            set { exec = value; }
        }
    }
}
