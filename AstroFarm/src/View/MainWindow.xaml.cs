/*
 * Code-behind for the main window. Loading and Settings are bindable flags raised through the base
 * class's change notification, starting as loading with settings off. SettingsReadyHandler
 * switches from the loading state to the settings state. A left-button press drags the window.
 */
using Shared.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace AstroFarm.View
{

    public partial class MainWindow : WindowBase
    {
        private bool _loading = true;
        public bool Loading
        {
            get { return _loading; }
            set { _loading = value; OnPropertyChanged(nameof(Loading)); }
        }

        private bool _settings = false;
        public bool Settings
        {
            get { return _settings; }
            set { _settings = value; OnPropertyChanged(nameof(Settings)); }
        }

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // WPF's DragMove throws unless the left button is down, hence the button check.
                DragMove();
            }
        }

        private void WindowCloseHandler(object sender, CancelEventArgs e)
        {
            Close();
        }

        private void SettingsReadyHandler(object sender, EventArgs e)
        {
            this.Loading = false;
            this.Settings = true;
        }
    }
}
