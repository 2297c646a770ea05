using System.ServiceProcess;
using System.Runtime.InteropServices;

namespace Com.ScmUtil
{
    /// <summary>
    /// The fixed Size of 8192 is that of the buffer Scm passes, because the native call writes
    /// its strings after the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8192, CharSet = CharSet.Auto)]
    public struct Query_Service_Config
    {
        /// <summary>
        /// The three enum fields are marshaled as 32-bit values in native order, so the field order
        /// must not change.
        /// </summary>
        public ServiceType serviceType;

        public ServiceStartMode startType;

        public ServiceErrorControlType errorControl;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string binaryPathName;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string loadOrderGroup;

        public uint tagId;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string dependencies;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string serviceStartName;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string displayName;
    }
}
