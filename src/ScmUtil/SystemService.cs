using System;
using System.ServiceProcess;

namespace Com.ScmUtil
{
    /// <summary>
    /// Wrappers over ServiceController and Scm that act on a service by its name.
    /// </summary>
    public static class SystemService
    {
        /// <summary>
        /// 判定指定的系统服务是否可以启动
        /// </summary>
        /// <param name="serviceName">服务名</param>
        /// <returns>true：可以启动；false：不可以启动</returns>
        public static bool CanStart(string serviceName)
        {
            // An unknown name or missing access throws when Status is read, and that is reported
            // as false.
            try
            {
                using (var controller = new ServiceController(serviceName))
                {
                    return controller.Status == ServiceControllerStatus.Stopped ? true : false;
                }
            }
            catch (Exception)
            {
// ignored
            }
            return false;
        }

        /// <summary>
        /// 判断服务是否已经存在
        /// </summary>
        /// <param name="serviceName">服务名</param>
        /// <returns>true:已经存在;false:不存在</returns>
        public static bool ServiceIsExisted(string serviceName)
        {
            // Names are compared exactly and case-sensitively against ServiceName. Display names
            // are not checked.
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController s in services)
            {
                if (s.ServiceName == serviceName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断指定服务是否可以以自动类型启动（包括延迟启动，不包括禁止启动）
        /// </summary>
        /// <param name="serviceName">服务名</param>
        /// <returns>状态（true：可以启动；false：不可以启动或没有权限查询）</returns>
        public static bool CanAutomatic(string serviceName)
        {
            // Any start type except Disabled counts, so Manual also returns true.
            return Scm.QueryServiceStartType(serviceName) != ServiceStartMode.Disabled;
        }

        /// <summary>
        /// 判定指定的系统服务是否可以停止
        /// </summary>
        /// <param name="serviceName">服务名</param>
        /// <returns>true：可以停止；false：不可以停止</returns>
        public static bool CanStop(string serviceName)
        {
            try
            {
                // Pending states such as StopPending also return false.
                using (var controller = new ServiceController(serviceName))
                {
                    return controller.Status == ServiceControllerStatus.Running ? true : false;
                }
            }
            catch (Exception)
            {
// ignored
            }
            return false;
        }

        /// <summary>
        /// 是否为自动启动
        /// </summary>
        /// <param name="serviceName">服务名</param>
        /// <returns>true：是；false：不是</returns>
        public static bool IsAutomatic(string serviceName)
        {
            return Scm.QueryServiceStartType(serviceName) == ServiceStartMode.Automatic;
        }

        /// <summary>
        /// 启动Windows系统服务
        /// </summary>
        /// <param name="serviceName">服务名</param>
        public static void StartService(string serviceName)
        {
            try
            {
                using (var controller = new System.ServiceProcess.ServiceController(serviceName))
                {
                    // Start is only requested from Stopped, and the call returns without waiting
                    // for Running. A service in any other state is left as it is.
                    if (controller.Status == ServiceControllerStatus.Stopped)
                    {
                        controller.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 停止Windows系统服务
        /// </summary>
        /// <param name="serviceName">服务名</param>
        public static void StopService(string serviceName)
        {
            // Failures are thrown on to the caller, as in StartService.
            try
            {
                using (var controller = new System.ServiceProcess.ServiceController(serviceName))
                {
                    if (controller.Status == ServiceControllerStatus.Running)
                    {
                        controller.Stop();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 改变指定的服务启动类型:自动<->手动
        /// </summary>
        /// <param name="serviceName">服务名</param>
        /// <returns>true:自动;false:手动</returns>
        public static bool ChangeStartType(string serviceName)
        {
            var serviceStartMode = Scm.QueryServiceStartType(serviceName);
            // Only Manual and Automatic are swapped, and the result is true only when the mode is
            // Automatic afterwards, so a failed change reports the mode that stays. Disabled and
            // any other mode are left unchanged and return false.
            switch (serviceStartMode)
            {
                case ServiceStartMode.Manual:
                {
                    if (!Scm.ChangeServiceStartType(serviceName, ServiceStartMode.Automatic)) return false;
                }
                    return true;
                case ServiceStartMode.Automatic:
                {
                    if (!Scm.ChangeServiceStartType(serviceName, ServiceStartMode.Manual)) return true;

                }
                    break;
                default:
                    break;
            }
            return false;
        }

        public static bool InstallService(string serviceName, string displayName, string pathName)
        {
            // The service is created as a shared-process service with Manual start. Its one
            // dependency is passed as a '\0'-terminated string. False when it is not created.
            return Scm.CreateService(serviceName, displayName, pathName, ServiceType.Win32ShareProcess,
                              ServiceStartMode.Manual,
                              "MSSQLSERVER" + '\0');
        }

        public static bool UninstallService(string serviceName)
        {
            return Scm.DeleteService(serviceName);
        }
    }
}
