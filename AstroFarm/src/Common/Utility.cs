/*
 * Finds the installed Windows service whose name equals the shared service name constant. It
 * returns null when not running on Windows or when no installed service matches.
 */
using Shared;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace AstroFarm.Common
{
    public class Utility
    {
        public static ServiceController GetAstroFarmService()
        {
            ServiceController service = null;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == AppConstants.ServiceName);
            }
            return service;
        }
    }
}
