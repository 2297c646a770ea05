/*
 * Bit flags for access rights requested on a single Windows service.
 */
using System;
using System.ServiceProcess;
using System.Security.Permissions;

namespace Com.ScmUtil
{
    /// <summary>サービス取得権限</summary>
    [Flags(), Serializable()]
    public enum ServicePermissionFlags
    {
        QueryConfig = 0x1,
        ChangeConfig = 0x2,
        QueryStatus = 0x4,
        EnumerateDependents = 0x8,
        Start = 0x10,
        Stop = 0x20,
        PauseContinue = 0x40,
        Interrogate = 0x80,
        UserDefinedControl = 0x100,
        Delete = 0x00010000,
        ReadControl = 0x00020000,
        WriteDac = 0x00040000,
        WriteOwner = 0x00080000,
        /// <summary>
        /// The four standard rights combine to 0xF0000.
        /// </summary>
        StandardRightRequired = Delete | ReadControl | WriteDac | WriteOwner,
        /// <summary>
        /// The nine service-specific bits make 0x1FF, so AllAccess is 0xF01FF.
        /// </summary>
        AllAccess = QueryConfig | ChangeConfig | QueryStatus | EnumerateDependents | Start | Stop | PauseContinue | Interrogate | UserDefinedControl | StandardRightRequired
    }
}
