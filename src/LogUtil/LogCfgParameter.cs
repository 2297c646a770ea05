/*
 * Holds logging settings and derives file paths from them when they are read. LogFile falls back
 * to the config file name with a log extension, makes a relative result absolute under the base
 * directory, creates its folder and stores the resolved path. ErrFile and PdbFile are derived from
 * LogFile unless PdbFile was set, so reading them also creates that folder.
 */
using System;
using System.IO;

namespace Com.LogUtil
{
    public class LogCfgParameter
    {
        string configFile = "";
        string logFile = "", errFile = "", pdbFile = "";
        int maxLogSize;
        bool isWrite = true;
        public LogCfgParameter(string _configFile, string _logFile, int _maxLogSize)
        {
            _LogCfgParameter(_configFile, _logFile, _maxLogSize, true);
        }
        public LogCfgParameter(string _configFile, string _logFile, int _maxLogSize, bool _isWirte)
        {
            _LogCfgParameter(_configFile, _logFile, _maxLogSize, _isWirte);
        }
        /// <summary>
        /// Both constructors call this, and the three-argument one passes true for isWrite. Because
        /// it is public, it can also replace all four values later.
        /// </summary>
        public void _LogCfgParameter(string _configFile, string _logFile, int _maxLogSize, bool _isWirte)
        {
            configFile = _configFile;
            logFile = _logFile;
            maxLogSize = _maxLogSize;
            isWrite = _isWirte;
        }
        public string LogFile
        {
            get
            {
                if (String.IsNullOrEmpty(logFile))
                {
                    logFile = Path.ChangeExtension(configFile, "log");
                }
                // A relative path, given or derived from a relative config file, resolves against
                // the base directory.
                if (!Path.IsPathRooted(logFile))
                {
                    // A relative value with no file name part, such as logs\, gets the config
                    // file's name with a .log extension appended, giving logs\app.log for app.cfg.
                    if (String.IsNullOrEmpty(Path.GetFileName(logFile))) 
                    {
                        logFile +=  Path.ChangeExtension(Path.GetFileName(configFile),".log"); 
                    }
                    if (!Path.IsPathRooted(logFile))
                    {
                        logFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, logFile);
                    }
                }
                // Every read creates the folder of the resolved path if it is absent; the resolved
                // path is kept in logFile for later reads.
                if (!Directory.Exists(Path.GetDirectoryName(logFile)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logFile));
                }
                return logFile;
            }
            set
            {
                logFile = value;
            }
        }
        public string ErrFile
        {
            get 
            {
                // Always recomputed from LogFile with an .err extension. The field only holds the
                // last result, and there is no setter.
                errFile = Path.ChangeExtension(LogFile, ".err");
                return errFile; 
            }        }
        public string PdbFile
        {
            get
            {
                // A value that was set is kept; otherwise it is derived from LogFile on each read.
                if (String.IsNullOrEmpty(pdbFile))
                {
                    return Path.ChangeExtension(LogFile, "pdb");
                }
                return pdbFile;
            }
            set
            {
                pdbFile = value;
            }
        }
        public int MaxLogSize
        {
            get
            {
                return maxLogSize;
            }
        }
        public bool IsWrite
        {
            get
            {
                return isWrite;
            }
        }
    }
}
