/*
 * Holds the farm settings form: the server path, access token and ADB path are loaded from the
 * JSON settings file, edited through bindings, and pushed to the Windows service over the IPC
 * pipe. On load it checks whether the service is installed, queries its status, reads the settings
 * and then raises Ready. Apply validates the token against the server over HTTP and then restarts
 * or stops the service. Status drives the button text, and the Running and Installed setters both
 * rewrite Status. Each status check also refreshes the main window's title bar.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.ServiceProcess;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Net.Http;
using AstroFarm.Common;
using Shared;
using AstroFarm.Enums;

namespace AstroFarm.View
{
    /// <summary>
    /// Configure the farm
    /// </summary>
    public partial class Settings : UserControlBase
    {
        /// <summary>
        /// Service instance
        /// </summary>
        private ServiceController AstroFarmService { get; set; }
        /// <summary>
        /// Settings instance
        /// </summary>
        private Shared.Settings AppSettings = new Shared.Settings();

        /// <summary>
        /// Single status is used to decide visibility
        /// </summary>
        private ServiceStatus _status;
        /// <summary>
        /// Setting Status also raises a change for ApplyText, because the button text is computed
        /// from Status and has no setter of its own.
        /// </summary>
        public ServiceStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(ApplyText));
            }
        }
        /// <summary>
        /// Inform about application closing
        /// </summary>
        public event System.ComponentModel.CancelEventHandler Closing;
        /// <summary>
        /// User control is fully loaded and ready
        /// </summary>
        public event EventHandler Ready;
        /// <summary>
        /// Default constructor
        /// </summary>
        public Settings()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Dynamic button text 
        /// </summary>
        public string ApplyText
        {
            get
            {
                // Only Stopped yields the start text; every other state, including NotInstalled,
                // Configuring and Invalid, shows the restart text.
                return Status == ServiceStatus.Stopped ? AppConstants.ApplyStart : AppConstants.ApplyRestart;
            }
        }

        private string _serverPath;
        public string ServerPath
        {
            get { return _serverPath; }
            set
            {
                _serverPath = value;
                OnPropertyChanged(nameof(ServerPath));
            }
        }

        private string _accessToken;
        public string AccessToken
        {
            get { return _accessToken; }
            set
            {
                _accessToken = value;
                OnPropertyChanged(nameof(AccessToken));
            }
        }

        private string _adbPath;
        public string ADBPath
        {
            get { return _adbPath; }
            set
            {
                _adbPath = value;
                OnPropertyChanged(nameof(ADBPath));
            }
        }

        /// <summary>
        /// The inputs are editable only while the service is not running; the Running setter raises
        /// the change notification for this property.
        /// </summary>
        public bool Enabled
        {
            get { return !Running; }
        }

        private bool _running;
        public bool Running
        {
            get { return _running; }
            set
            {
                // Status is set before _running, so the Status and ApplyText notifications fire
                // first; true maps to Running and false to Stopped, overwriting any Configuring or
                // Invalid state.
                Status = value ? ServiceStatus.Running : ServiceStatus.Stopped;
                _running = value;
                OnPropertyChanged(nameof(Running));
                OnPropertyChanged(nameof(Enabled));
            }
        }

        private bool _installed;
        public bool Installed
        {
            get { return _installed; }
            set
            {
                // Only false changes Status; true leaves it as it was, so a later Running
                // assignment decides it.
                if (!value)
                    Status = ServiceStatus.NotInstalled;
                _installed = value;
                OnPropertyChanged(nameof(Installed));
            }
        }
        #endregion

        #region Handlers
        private void CloseButtonHandler(object sender, RoutedEventArgs e)
        {
            Closing?.Invoke(this, null);
        }

        private async void SettingsLoaded(object sender, RoutedEventArgs e)
        {
            // Service state is read before the stored settings are loaded, and Ready is raised
            // only after both have finished.
            await GetServiceDetails().ConfigureAwait(false);
            GetSettings();
            Ready?.Invoke(this, null);
        }

        /// <summary>
        /// Start service to run the scout
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ApplyHandler(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the service is installed and all three fields are non-blank;
            // Status shows Configuring while the server is contacted.
            if (Installed && MandatoryFields())
            {
                Status = ServiceStatus.Configuring;
                //validate license and get unique token
                ValidateResult result = await ValidateDetails();
                //continue if license is valid
                switch (result)
                {
                    case ValidateResult.Success:
                        await RestartService();
                        break;
                    case ValidateResult.InUse:
                        // When the token is already in use the user is asked: Yes restarts with
                        // force set, which is passed on to the pipe's Start, and No stops the
                        // service.
                        if (System.Windows.MessageBox.Show(AppConstants.TokenUsedMessage, AppConstants.TokenUsedCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            await RestartService(true);
                        else
                            await StopService();
                        break;
                    default:
                        // Fail and Expired both land here and set Status to Invalid; only Expired
                        // shows a message, so a failed check is reported by the status alone.
                        Status = ServiceStatus.Invalid;
                        if (result == ValidateResult.Expired)
                            System.Windows.MessageBox.Show(AppConstants.LicenseExpiredMessage, AppConstants.LicenseExpiredCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                }
            }
        }

        private async void StopServiceHandler(object sender, RoutedEventArgs e)
        {
            await StopService();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Helper method to fetch all required service details
        /// </summary>
        /// <returns></returns>
        private async Task GetServiceDetails()
        {
            GetServiceInstalled();
            await GetStatus().ConfigureAwait(false);
        }

        /// <summary>
        /// Access service API and get status and contributor info
        /// </summary>
        /// <returns></returns>
        internal async Task GetStatus()
        {
            // Stays null when the service is not installed, so the title bar then receives no
            // contributor name.
            Tuple<bool, string> result = null;
            if (Installed)
            {
                // Running needs both the Windows service in the Running state and the pipe
                // reporting true; a failed pipe call (null) counts as not running. The pipe is
                // queried even when the first check fails. Each assignment re-sets Status, so it
                // can briefly read Running before Stopped.
                Running = AstroFarmService != null && AstroFarmService.Status == ServiceControllerStatus.Running;
                result = await IPC.Pipe.GetStatus();
                Running &= result?.Item1 == true;
            }
            // The title bar is updated only when the application's main window is a MainWindow; if
            // the service is not installed, Running is not assigned above and is passed with its
            // previous value.
            if (Application.Current.MainWindow is MainWindow window)
                window.Titlebar.UpdateStatus(Running, result?.Item2);
        }

        /// <summary>
        /// Get service instance 
        /// </summary> 
        private void GetServiceInstalled()
        {
            AstroFarmService = Common.Utility.GetAstroFarmService();
            // Installed follows whether the utility found the service, and a false value sets
            // Status to NotInstalled.
            Installed = AstroFarmService != null;
        }

        /// <summary>
        /// Initial settings fetch
        /// </summary>
        private void GetSettings()
        {
            try
            {
                string path = Shared.Utility.GetSettingsPath();
                // A blank path or a missing file leaves the fields and AppSettings at their
                // current values.
                if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    JsonElement json = JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(path));
                    // Only the object under the AppConstants.Settings key is used; its raw JSON
                    // text is deserialized a second time into Shared.Settings. A missing key
                    // throws and ends up in the message box below.
                    string settings = json.GetProperty(AppConstants.Settings).ToString();
                    AppSettings = JsonSerializer.Deserialize<Shared.Settings>(settings);
                    ServerPath = AppSettings.Server;
                    AccessToken = AppSettings.AccessToken;
                    // The PATH lookup runs before ADBPath is copied, so an adb.exe found there
                    // fills the field when the file had no path.
                    TryGetADBPath();
                    ADBPath = AppSettings.ADBPath;
                }
            }
            catch (Exception ex)
            {
                // Any read or parse failure is shown to the user, and loading stops at that step
                // with only the fields set so far.
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Helper method to find ADB path
        /// </summary>
        private void TryGetADBPath()
        {
            // A stored path is kept; PATH is searched only when it is blank.
            if (string.IsNullOrWhiteSpace(AppSettings.ADBPath))
            {
                string env = Environment.GetEnvironmentVariable("PATH");
                if (!string.IsNullOrWhiteSpace(env))
                {
                    foreach (string path in env.Split(';'))
                    {
                        // PATH entries are tried in order and the first existing adb.exe is used;
                        // for entries C:\tools\ and D:\sdk, C:\tools\adb.exe is checked first,
                        // because the trailing backslash is removed so that it is not doubled.
                        var path_to_adb = path.TrimEnd('\\') + "\\adb.exe";
                        if (File.Exists(path_to_adb))
                        {
                            AppSettings.ADBPath = path_to_adb;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validate whether we are fine to start the service
        /// </summary>
        /// <returns></returns>
        private async Task<ValidateResult> ValidateDetails()
        {
            // Fail is returned unless the server answers OK or MethodNotAllowed; blank fields, an
            // ADB path that is not an existing file, another status code or any exception all
            // return Fail.
            ValidateResult result = ValidateResult.Fail;
            //validate the token by contacting the server
            if (!string.IsNullOrWhiteSpace(ServerPath) && !string.IsNullOrWhiteSpace(AccessToken) && File.Exists(ADBPath))
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    try
                    {
                        string device_id = Shared.Utility.GetDeviceId();
                        // The URL joins the server path without its trailing '/', the
                        // ServerDetails path and the token, then adds the device id as the
                        // UniqueParam query value.
                        var response = await httpClient.GetAsync($"{ServerPath.TrimEnd('/')}{AppConstants.ServerDetails}{AccessToken}?{AppConstants.UniqueParam}={device_id}");
                        switch (response.StatusCode)
                        {
                            case System.Net.HttpStatusCode.OK:
                                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Shared.Model.DFMResponseModel>(await response.Content.ReadAsStringAsync());
                                // A 200 response is read as a DFMResponseModel, and its
                                // allocation's isLicenseExpired flag picks Expired or Success.
                                result = data.allocation.isLicenseExpired ? ValidateResult.Expired : ValidateResult.Success;
                                break;
                            case System.Net.HttpStatusCode.MethodNotAllowed:
                                // A 405 response is mapped to InUse, which ApplyHandler answers
                                // with the token-in-use prompt.
                                result = ValidateResult.InUse;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Check all details are not null or empty
        /// </summary>
        /// <returns></returns>
        private bool MandatoryFields()
        {
            // Checks only that the fields are non-blank; whether ADBPath exists is checked later
            // in ValidateDetails.
            return !string.IsNullOrWhiteSpace(ServerPath) && !string.IsNullOrWhiteSpace(AccessToken) && !string.IsNullOrWhiteSpace(ADBPath);
        }

        /// <summary>
        /// Re-configure + start service
        /// Applicable only for already installed user control
        /// </summary>
        /// <returns></returns>
        private async Task RestartService(bool force = false)
        {
            // The on-screen values are copied into AppSettings with Enable set to true. The
            // service is then stopped, the settings are saved and the service is started in that
            // order, so Start runs only after the new settings are saved.
            AppSettings.AccessToken = AccessToken;
            AppSettings.Server = ServerPath;
            AppSettings.ADBPath = ADBPath;
            AppSettings.Enable = true;
            await IPC.Pipe.Stop();
            await IPC.Pipe.Save(AppSettings);
            await IPC.Pipe.Start(force);
            // Re-reads the installation and status, so Running, Status and the title bar reflect
            // the restart.
            await GetServiceDetails();
        }

        /// <summary>
        /// Stop the service and retrieve current status
        /// </summary>
        /// <returns></returns>
        private async Task StopService()
        {
            // The stop and the saved Enable=false happen only if the service was running; the
            // status is refreshed in every case.
            if (Running)
            {
                await IPC.Pipe.Stop();
                AppSettings.Enable = false;
                await IPC.Pipe.Save(AppSettings);
            }
            await GetStatus();
        }

        #endregion
    }
}
