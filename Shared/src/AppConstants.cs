/*
 * Shared constants used across the service and its UI: the service name and the WMI query that
 * finds it, the settings file names and the JSON section key, dialog captions and messages, server
 * endpoint paths, and the named-pipe names and addresses. Utility reads ServiceQuery, SettingsFile
 * and Settings to find and rewrite the settings file.
 */
namespace Shared
{
    public class AppConstants
    {
        public const string UpgradeArgs = "upgrade";
        public const string ServiceName = "AstroFarm";
        /// <summary>
        /// Utility.GetSettingsPath runs this query; the service name is written out in the WHERE
        /// clause, so it must match ServiceName for the lookup to find the service.
        /// </summary>
        public static string ServiceQuery = "SELECT PathName FROM Win32_Service WHERE Name='AstroFarm'";
        /// <summary>
        /// Utility.Save removes the top-level property with this name and writes a new one under
        /// the literal key "Settings", so the two must stay equal.
        /// </summary>
        public const string Settings = "Settings";
        /// <summary>
        /// GetSettingsPath joins this name onto the folder of the service's executable.
        /// </summary>
        public const string SettingsFile = "appsettings.json";
        public const string SettingsRefFile = "appsettings_ref.json";
        public const string TokenUsedCaption = "Token Already in Use";
        public const string TokenUsedMessage = "This token is already in use by another contributor.\n\nDo you want to start using here?\n\nNote: This will stop existing contributor from contributing any devices.";
        public const string LicenseExpiredCaption = "License Expired";
        public const string LicenseExpiredMessage = "Your license has expired. Please contact your AstroFarm administrator to renew your license.";
        public const int ADBRetryCount = 5;
        public const string Localhost = "127.0.0.1";
        public const string UniqueParam = "unique_id";
        public const string ForceParam = "force";
        public const string ServerDetails = "/api/v1/contributors/alocation/";
        public const string ContributorDetails = "/api/v1/contributors/details/";
        public const string ResetDetails = "/api/v1/contributors/adb/reset/";
        public const string VersionDetails = "/api/v1/contributors/version/";
        public const string RebexLicense = "YOUR_REBEX_LICENSE_KEY";
        public static string ApplyRestart = "Apply & Restart";
        public static string ApplyStart = "Apply & Start";
        public const string Pipe_Name = "AstroFarm";
        public const string AgentPipe_Name = "AstroFarmUI";
        public const string Pipe_Address = "net.pipe://localhost/selriren/astrofarm";
        public const string AgentPipe_Address = "net.pipe://localhost/selriren/astrofarmui";
    }
}
