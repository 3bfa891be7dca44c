/*
 * Entry point that either runs the WPF application or, when the upgrade argument is present,
 * migrates settings and exits without showing any UI. The migration reads the current and
 * reference settings files from the folder passed as the second argument. It carries four user
 * values into the reference settings, saves them, and copies that file over the current one.
 * Finally it starts the service if the preserved settings are complete. Every failure on the
 * upgrade path is swallowed.
 */
using Shared;
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text.Json;

namespace AstroFarm
{
    class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // The check comes before App is created, so an upgrade run never opens a window.
            if (args.Contains(AppConstants.UpgradeArgs))
            {
                UpgradeApp(args);
                return;
            }

            var app = new App();
            app.InitializeComponent();
            app.Run();
        }

        private static void UpgradeApp(string[] args)
        {
            try
            {
                // Only args[1] is used, as the folder holding both files. For example, args of
                // flag and C:\X give C:\X\ followed by each file name.
                if (args.Length >= 2)
                {
                    var path = args[1];
                    var currentFile = $"{path}\\{AppConstants.SettingsFile}";
                    var newFile = $"{path}\\{AppConstants.SettingsRefFile}";
                    if (File.Exists(currentFile) && File.Exists(newFile))
                    {
                        var json = File.ReadAllText(currentFile);
                        var currentConfig = JsonSerializer.Deserialize<JsonElement>(json);
                        // Only the object under the Settings property is deserialized. GetProperty
                        // throws if that property is missing, and the outer catch absorbs it.
                        currentConfig = currentConfig.GetProperty(AppConstants.Settings);
                        var currentSettings = JsonSerializer.Deserialize<Settings>(currentConfig.ToString());

                        json = File.ReadAllText(newFile);
                        var newConfig = JsonSerializer.Deserialize<JsonElement>(json);
                        newConfig = newConfig.GetProperty(AppConstants.Settings);
                        var newSettings = JsonSerializer.Deserialize<Settings>(newConfig.ToString());

                        // The merged settings are saved to the reference path first. That file
                        // then overwrites the current one, so the current file takes the reference
                        // layout plus the preserved values.
                        CopyValues(currentSettings, newSettings);
                        Utility.Save(newSettings, newFile);
                        File.Copy(newFile, currentFile, true);

                        CheckService(currentSettings);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies only Server, AccessToken, ADBPath and Enable, so any other setting keeps the
        /// reference value. It does nothing if either object is null.
        /// </summary>
        private static void CopyValues(Settings source, Settings destination)
        {
            if (source != null && destination != null)
            {
                destination.Server = source.Server;
                destination.AccessToken = source.AccessToken;
                destination.ADBPath = source.ADBPath;
                destination.Enable = source.Enable;
            }
        }
        private static void CheckService(Settings appSettings)
        {
            try
            {
                // The service is started only when server, token and ADB path are all non-blank.
                // Enable is not consulted here.
                if (appSettings != null && !string.IsNullOrWhiteSpace(appSettings.Server) && !string.IsNullOrWhiteSpace(appSettings.AccessToken) && !string.IsNullOrWhiteSpace(appSettings.ADBPath))
                {
                    using (var sc = new ServiceController(AppConstants.ServiceName))
                    {
                        // Start throws if the service cannot be started, and the catch below
                        // ignores that.
                        sc.Start();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
