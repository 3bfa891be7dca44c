/*
 * Carries the contributor allocation the server returns, wrapped in DFMResponseModel under its
 * allocation property.
 */
namespace Shared.Model
{
    public class DFMAllocationModel
    {
        public string name { get; set; }
        public string user { get; set; }
        public string public_key { get; set; }
        public string description { get; set; }
        public string status_display_label { get; set; }
        public int default_adb_port { get; set; }
        public int allocation_id { get; set; }
        public int allocated_adb_port { get; set; }
        public int status { get; set; }
        /// <summary>
        /// Starts at 4242 and keeps that value unless something assigns it, for example a reply
        /// that omits the field.
        /// </summary>
        public int ssh_port { get; set; } = 4242;
        public bool adb_restart { get; set; }
        public bool isConnected { get; set; }
        public bool isLicenseExpired { get; set; }
    }
    public class DFMResponseModel
    {
        public DFMAllocationModel allocation { get; set; }
    }
}
