/*
 * Settings kept under the Settings section of appsettings.json. Utility.Save leaves JsonIgnore
 * properties out when it writes the file.
 */
using System.Text.Json.Serialization;

namespace Shared
{
    public class Settings
    {
        public bool Enable { get; set; }
        public string Server { get; set; }
        public string AccessToken { get; set; }
        public string ADBPath { get; set; }
        public string User { get; set; }
        [JsonIgnore]
        public int Port { get; set; }
        [JsonIgnore]
        public string ContributorName { get; set; }
        public string PublicKey { get; set; }
        /// <summary>
        /// Utility.Save serializes with IgnoreNullValues, so any of these nullable ids left null is
        /// dropped from the file.
        /// </summary>
        public int? AllocationId { get; set; }
        public int? DefaultAdb { get; set; }
        public int? AllocatedAdb { get; set; }
    }
}
