/*
 * Wraps the Windows service control manager through P/Invoke into Advapi32, to create and delete
 * services and to read or change a service's start type. Each public method opens the local
 * manager, opens or creates the service, makes one call, then closes the service handle and the
 * manager handle. Failure is reported as false, or as Disabled for the query, not as an exception.
 * The simpler CreateService overloads fill in defaults and call the full one.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace Com.ScmUtil
{
    public class Scm
    {
        /// <summary>
        /// Handles are kept as UIntPtr, and zero means the call failed, which every public method
        /// checks before going on.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern UIntPtr OpenSCManager(string machineName, string databaseName, SCManagerPermissionFlags desiredAccess);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern Boolean CloseServiceHandle(UIntPtr serviceHandle);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern UIntPtr CreateService(UIntPtr scmHandle,
            string serviceName,
            string displayName,
            ServicePermissionFlags desiredAccess,
            ServiceType serviceType,
            ServiceStartMode startType,
            ServiceErrorControlType errorControl,
            string binaryPathName,
            string loadOrderGroup,
            UIntPtr tagId,
            string dependencies,
            string serviceStartName,
            string password);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern UIntPtr OpenService(UIntPtr scmHandle, string serviceName, ServicePermissionFlags desiredAccess);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern Boolean DeleteService(UIntPtr serviceHandle);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern Boolean QueryServiceConfig(
            UIntPtr serviceHandle,
            IntPtr serviceConfig,
            uint bufSize,
            out uint bytesNeeded);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern Boolean ChangeServiceConfig(UIntPtr serviceHandle,
            uint serviceType,
            uint startType,
            uint errorControl,
            string binaryPathName,
            string loadOrderGroup,
            UIntPtr tagId,
            string dependencies,
            string serviceStartName,
            string password,
            string displayName);

        public static bool CreateService(string serviceName, string displayName, ServicePermissionFlags desiredAccess, ServiceType serviceType, ServiceStartMode startType, ServiceErrorControlType errorControl, string binaryPathName, string loadOrderGroup, UIntPtr tagId, string dependencies, string serviceStartName, string password)
        {
            bool success = false;

            // Null machine and database names mean the local machine and its active services
            // database. The manager handle asks only for the create-service right.
            UIntPtr scmHandle = OpenSCManager(null, null, SCManagerPermissionFlags.CreateService);
            if (scmHandle != UIntPtr.Zero)
            {
                UIntPtr serviceHandle = CreateService(
                    scmHandle,
                    serviceName,
                    displayName,
                    desiredAccess,
                    serviceType,
                    startType,
                    errorControl,
                    binaryPathName,
                    loadOrderGroup,
                    tagId,
                    dependencies,
                    serviceStartName,
                    password);

                // A non-zero handle means the service was registered, and it is closed at once.
                // Any failure, such as a name already in use or missing rights, returns false with
                // no further detail.
                if (serviceHandle != UIntPtr.Zero)
                {
                    success = true;

                    CloseServiceHandle(serviceHandle);
                }

                CloseServiceHandle(scmHandle);
            }

            return success;
        }
        public static bool CreateService(string serviceName, string displayName, string binaryPathName, ServiceType serviceType, ServiceStartMode startType, string dependencies)
        {
            // Fills in full access, normal error control, and no load order group, tag or
            // password. The null account means a Win32 service runs as LocalSystem.
            return CreateService(serviceName,
            displayName,
            ServicePermissionFlags.AllAccess,
            serviceType,
            startType,
            ServiceErrorControlType.Normal,
            binaryPathName,
            null,
            UIntPtr.Zero,
            dependencies,
            null,
            null);
        }
        public static bool CreateService(string serviceName, string displayName, string binaryPathName, ServiceType serviceType, ServiceStartMode startType)
        {
            return CreateService(serviceName, displayName, ServicePermissionFlags.AllAccess, serviceType, startType, ServiceErrorControlType.Normal, binaryPathName, null, UIntPtr.Zero, null, null, null);
        }
        public static bool CreateService(string serviceName, string displayName, string binaryPathName)
        {
            // Defaults to a shared-process service that is started manually.
            return CreateService(serviceName, displayName, ServicePermissionFlags.AllAccess, ServiceType.Win32ShareProcess, ServiceStartMode.Manual, ServiceErrorControlType.Normal, binaryPathName, null, UIntPtr.Zero, null, null, null);
        }

        public static bool DeleteService(string serviceName)
        {
            bool success = false;

            // Zero access on the manager is enough for OpenService; the delete right is requested
            // on the service handle itself.
            UIntPtr scmHandle = OpenSCManager(null, null, (SCManagerPermissionFlags)0);
            if (scmHandle != UIntPtr.Zero)
            {
                UIntPtr serviceHandle = OpenService(scmHandle, serviceName, ServicePermissionFlags.Delete);
                if (serviceHandle != UIntPtr.Zero)
                {
                    // DeleteService only marks the service for removal, and the manager removes it
                    // once all handles to it, including the one closed below, are gone.
                    success = DeleteService(serviceHandle);

                    CloseServiceHandle(serviceHandle);
                }

                CloseServiceHandle(scmHandle);
            }

            return success;
        }

        public static ServiceStartMode QueryServiceStartType(string serviceName)
        {
            // Disabled also comes back when the manager or service cannot be opened or the query
            // fails, so a failure looks the same as a service that really is disabled.
            ServiceStartMode startType = ServiceStartMode.Disabled;

            UIntPtr scmHandle = OpenSCManager(null, null, (SCManagerPermissionFlags)0);
            if (scmHandle != UIntPtr.Zero)
            {
                UIntPtr serviceHandle = OpenService(scmHandle, serviceName, ServicePermissionFlags.QueryConfig);
                if (serviceHandle != UIntPtr.Zero)
                {
                    IntPtr buffer = Marshal.AllocHGlobal(8192);
                    uint bytesUsed;

                    // The call writes the struct and then its strings into an 8192-byte buffer of
                    // our own, from which the struct is read; the call fails and the result
                    // defaults to Disabled if the real data does not fit.
                    if (QueryServiceConfig(serviceHandle, buffer, 8192u, out bytesUsed))
                    {
                        // Only startType is taken from the struct. The buffer is freed whether or
                        // not the query succeeded.
                        Query_Service_Config config = (Query_Service_Config)Marshal.PtrToStructure(buffer, typeof(Query_Service_Config));
                        startType = config.startType;
                    }
                    Marshal.FreeHGlobal(buffer);

                    CloseServiceHandle(serviceHandle);
                }

                CloseServiceHandle(scmHandle);
            }

            return startType;
        }

        public static bool ChangeServiceStartType(string serviceName, ServiceStartMode startType)
        {
            bool success = false;

            UIntPtr scmHandle = OpenSCManager(null, null, (SCManagerPermissionFlags)0);
            if (scmHandle != UIntPtr.Zero)
            {
                UIntPtr serviceHandle = OpenService(scmHandle, serviceName, ServicePermissionFlags.ChangeConfig);
                if (serviceHandle != UIntPtr.Zero)
                {
                    success = ChangeServiceConfig(
                        serviceHandle,
                        uint.MaxValue,
                        unchecked((uint)startType),
                        uint.MaxValue,
                        null,
                        null,
                        UIntPtr.Zero,
                        null,
                        null,
                        null,
                        null);

                    CloseServiceHandle(serviceHandle);
                }

                CloseServiceHandle(scmHandle);
            }

            return success;
        }
    }
}
