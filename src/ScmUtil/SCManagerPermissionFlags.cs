/*
 * Bit flags for access rights requested from the Windows service control manager.
 */
using System;
using System.ServiceProcess;
using System.Security.Permissions;

namespace Com.ScmUtil
{
    [Flags(), Serializable()]
    public enum SCManagerPermissionFlags
    {
        Connect = 0x01,
        CreateService = 0x02,
        EnumerateService = 0x04,
        Lock = 0x08,
        QueryLockStatus = 0x10,
        ModifyBootConfig = 0x20,
        Delete = 0x00010000,
        ReadControl = 0x00020000,
        WriteDac = 0x00040000,
        WriteOwner = 0x00080000,
        /// <summary>
        /// Combines to 0xF0000.
        /// </summary>
        StandardRightRequired = Delete | ReadControl | WriteDac | WriteOwner,
        /// <summary>
        /// 0x3F from the manager-specific bits plus 0xF0000 from the standard rights gives 0xF003F.
        /// </summary>
        AllAccess = Connect | CreateService | EnumerateService | Lock | QueryLockStatus | ModifyBootConfig | StandardRightRequired
    }
}
