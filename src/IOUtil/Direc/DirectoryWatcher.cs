/*
 * Wraps a FileSystemWatcher, forwards its file events to this class's own events, and can send
 * Created and Renamed paths to a Debugger. It also lists the watched files, oldest creation time
 * first, and can pick out files older than a time-to-live. The two Debugger constructors subscribe
 * only Created and Renamed and keep a time-to-live. The parameter constructor subscribes whichever
 * events its flags select and keeps no debugger and no time-to-live. Nothing is raised until
 * Enabled is set to true. Dispose also stops the Debugger it was given.
 */
using System;
using System.IO;
namespace Com.IOUtil.Direc
{
	/// <summary>
	/// A wrapper class for the System.IO.FileSystemWatcher; that
	/// coordinates the sending of a debugging message to the Debugger
	/// class.
	/// </summary>
	public class DirectoryWatcher : IDisposable
	{
		/// <summary>
		/// Use debugger to send debugging messages if debugger is not null.
		/// </summary>
		private Debugger debugger;
		/// <summary>
		/// The system file watcher.
		/// </summary>
		private System.IO.FileSystemWatcher fileSystemWatcher;
        /// <summary>
        /// Age limit in milliseconds used by IsOldFile; 0 makes GetOldFiles return null.
        /// </summary>
        private int fileTTL;

        
        /// <summary>
        /// Raised when the underlying FileSystemWatcher reports a created file.
        /// </summary>
		public event FileSystemEventHandler Created;
        /// <summary>
        /// Each event fires only if its underlying handler was subscribed, so Changed and Deleted
        /// stay silent for watchers built by the Debugger constructors.
        /// </summary>
        public event FileSystemEventHandler Changed;
        public event FileSystemEventHandler Deleted;
        public event FileSystemEventHandler Renamed;


		/// <summary>
		/// Constructore
		/// </summary>
        public DirectoryWatcher(string directory, string filter, int fileTTL)
        {
            _DirectoryWatcher(null, directory, filter, fileTTL);
        }

		/// <summary>
		/// Constructore
		/// </summary>
        public DirectoryWatcher(Debugger debugger, string directory, string filter, int fileTTL)
		{
            _DirectoryWatcher(debugger, directory, filter, fileTTL);
		}

        /// <summary>
        /// Shared body of the two Debugger constructors; it leaves watching disabled.
        /// </summary>
        private void _DirectoryWatcher(Debugger debugger, string directory, string filter, int fileTTL)
        {
            this.debugger = debugger;

            // A null or empty filter becomes "*", which matches every file name.
            if (filter == null || filter.Length == 0)
            {
                filter = "*";
            }

            fileSystemWatcher = new FileSystemWatcher(directory, filter);

            fileSystemWatcher.Created += new FileSystemEventHandler(fileSystemWatcher_Created);

            fileSystemWatcher.Renamed += new RenamedEventHandler(fileSystemWatcher_Renamed);

            this.fileTTL = fileTTL;
        }

		/// <summary>
		/// Constructor
		/// </summary>
		public DirectoryWatcher(DirectoryWatcherParameter directoryWatcherParameter)
		{
			// The default filter is written back into the caller's parameter object. fileTTL stays
			// 0 here, so GetOldFiles returns null for watchers built this way.
			if (directoryWatcherParameter.Filter == null || directoryWatcherParameter.Filter.Length == 0)
			{
				directoryWatcherParameter.Filter = "*";
			}

			fileSystemWatcher = new System.IO.FileSystemWatcher(directoryWatcherParameter.Path,directoryWatcherParameter.Filter);

			if (directoryWatcherParameter.FileChangedEvent)
			{				
				fileSystemWatcher.Changed += new FileSystemEventHandler(fileSystemWatcher_Changed);
			}
			if (directoryWatcherParameter.FileCreatedEvent)
			{				
				fileSystemWatcher.Created += new FileSystemEventHandler(fileSystemWatcher_Created);
			}
			if (directoryWatcherParameter.FileDeletedEvent)
			{
				fileSystemWatcher.Deleted += new FileSystemEventHandler(fileSystemWatcher_Deleted);
			}
			if (directoryWatcherParameter.FileRenamedEvent)
			{
				fileSystemWatcher.Renamed += new RenamedEventHandler(fileSystemWatcher_Renamed);
			}
		}

		/// <summary>
		/// Gets or sets whether watching of the directory is on or off.
		/// </summary>
		public bool Enabled
		{
			get
			{
                return fileSystemWatcher.EnableRaisingEvents;
			}
			set
			{
                fileSystemWatcher.EnableRaisingEvents = value;
			}
		}

		public string Filter
		{
			get
			{
                return fileSystemWatcher.Filter;
			}
			set
			{
                fileSystemWatcher.Filter = value;
			}
		}

		public bool IncludeSubdirectories
		{
			get
			{
                return fileSystemWatcher.IncludeSubdirectories;
			}
			set
			{
                fileSystemWatcher.IncludeSubdirectories = value;
			}
		}

		public string[] GetFiles()
		{
            // Reads the watcher's current path, filter and subdirectory setting, so changes made
            // through Filter or IncludeSubdirectories apply to the next listing.
            string[] files = Directory.GetFiles(fileSystemWatcher.Path, fileSystemWatcher.Filter, fileSystemWatcher.IncludeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            Array.Sort(files, IO.CompareByFileTime);
            return files;
		}
        public string[] GetOldFiles()
        {
            // Returns null, not an empty array, when no time-to-live was set, so callers must
            // check for null.
            if (fileTTL == 0)
                return null;
            
            string[] files = GetFiles();
            return Array.FindAll(files, IsOldFile);
        }
		void fileSystemWatcher_Created(object sender, FileSystemEventArgs e)
		{
            // The debugger is null for the first and the parameter constructors, so those paths
            // log nothing.
            if (debugger != null)
            {
                debugger.WriteLine("Created:" + e.FullPath);
            }

            if(Created!=null)
            {
                //回调
                Created(sender, e);
            }
		}
        void fileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (debugger != null)
            {
                debugger.WriteLine("Renamed:" + e.FullPath);
            }
            // RenamedEventArgs derives from FileSystemEventArgs, so a rename is passed through the
            // plain FileSystemEventHandler event, with the new path in FullPath.
            if(Renamed!=null)
            {
                //回调
                Renamed(sender, e);
            }
        }
        void fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (Changed != null)
            {
                Changed(sender, e);
            }
        }
        void fileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            if (Deleted != null)
            {
                Deleted(sender, e);
            }
        }

        bool IsOldFile(string fileName)
        {
            // Cutoff is now minus fileTTL; with fileTTL 60000 at 12:00:00 the cutoff is 11:59:00,
            // so a file created at 11:58:30 counts as old.
            DateTime now = DateTime.Now.AddMilliseconds(-fileTTL);
            return File.GetCreationTime(fileName) < now;
        }

        /// <summary>
        /// Negative when x was created before y, so sorting with it puts the oldest file first.
        /// </summary>
        static int CompareByFileTime(string x, string y) 
        {
            return DateTime.Compare(File.GetCreationTime(x), File.GetCreationTime(y));
        }
        /// <summary>
        /// The Debugger passed in is stopped here, so it belongs to this watcher. Clearing the
        /// field keeps a second call from stopping it again.
        /// </summary>
        public void Dispose()
        {
            if (fileSystemWatcher != null)
            {
                fileSystemWatcher.Dispose();
            }
            if (debugger != null)
            {
                debugger.Uninitialize();
                debugger = null;
            }       
        }
	}
}
