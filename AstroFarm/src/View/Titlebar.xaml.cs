using System.ComponentModel;
using System.Windows;

namespace AstroFarm.View
{
    /// <summary>
    /// Title bar layout
    /// </summary>
    public partial class Titlebar : UserControlBase
    {
        /// <summary>
        /// Close page notification event
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// Default constructor to bound in XAML
        /// </summary>
        public Titlebar()
        {
            InitializeComponent();
        }

        #region Properties
        private bool _connected;
        public bool Connected
        {
            get { return _connected; }
            set
            {
                _connected = value;
                OnPropertyChanged(nameof(Connected));
            }
        }

        private string _contributorName;
        public string ContributorName
        {
            get { return _contributorName; }
            set
            {
                _contributorName = value;
                OnPropertyChanged(nameof(ContributorName));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Handler to change the status
        /// </summary>
        /// <param name="connected"></param>
        /// <param name="contributorName"></param>
        public void UpdateStatus(bool connected, string contributorName = null)
        {
            // The name is shown even when not connected.
            ContributorName = contributorName;
            // Shows connected only when there is also a non-blank contributor name.
            Connected = connected && !string.IsNullOrWhiteSpace(contributorName);
        }
        #endregion

        #region Handlers

        /// <summary>
        /// Exit page handler to notify parent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButtonHandler(object sender, RoutedEventArgs e)
        {
            // Passes null instead of CancelEventArgs, so handlers cannot cancel and must not read
            // the argument.
            Closing?.Invoke(this, null);
        }
        #endregion
    }
}
