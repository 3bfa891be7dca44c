/*
 * The states a service can be reported in, from not installed to running.
 */
namespace AstroFarm.Enums
{
    public enum ServiceStatus
    {
        NotInstalled,
        Stopped,
        Configuring,
        Invalid,
        Running
    }
}
