using System;

namespace Com.LogUtil
{
    /// <summary>
    /// ILogWriter の概要の説明です。
    /// </summary>
    public interface ILogWriter : IDisposable
    {
        /// <summary>
        /// Implementations are disposed by their owners, such as WatcherDirectories.Uninitialize.
        /// </summary>
        void WriteLine(string message);
    }
}
