/*
 * Lets the other end of the IPC connection ask the UI to refresh its status.
 */
using Shared.Interfaces;
using System.Windows;
using AstroFarm.View;
using System.Windows.Threading;

namespace AstroFarm.IPC
{
    public class AgentCallback : IAgent
    {
        public void UpdateStatus()
        {
            // The work is marshalled onto the WPF dispatcher thread. It only reaches the settings
            // view when the main window is a MainWindow.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow is MainWindow window)
                {
                    window.SettingsView.GetStatus();
                }
            });
        }
    }
}
