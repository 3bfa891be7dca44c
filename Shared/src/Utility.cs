/*
 * Helpers for finding and rewriting the settings file on Windows. GetSettingsPath asks WMI for the
 * installed service's executable path and puts appsettings.json beside it. Save takes such a path,
 * replaces only the Settings section, and keeps the file's other top-level sections. GetDeviceId
 * reads the machine's GUID from the registry. Both lookups fail quietly and return null, so
 * callers must handle a null path or id.
 */
using Shared.Model;
using System;
using System.Linq;
using System.Management;
using System.Text.Json;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Shared
{
    public class Utility
    {
        

        public static string GetSettingsPath()
        {
            // Stays null on platforms other than Windows, when no service matches, or on any WMI
            // error, because the catch swallows exceptions.
            string result = null;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                try
                {
                    string path = null;

                    using var objMOS = new ManagementObjectSearcher(AppConstants.ServiceQuery);
                    using var services = objMOS.Get();
                    // Only the first row returned is read.
                    foreach (var obj in services)
                    {
                        path = obj["PathName"] as string;
                        break;
                    }
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        // PathName is quoted when the folder holds spaces, so the quotes are trimmed
                        // before GetDirectoryName reads it.
                        result = Path.GetDirectoryName(path.Trim('"')) + "\\" + AppConstants.SettingsFile;
                    }
                }
                catch (Exception)
                { }
            }

            return result;
        }

        /// <summary>
        /// The machine's id from the registry; returns null on platforms other than Windows, or when
        /// the value cannot be read.
        /// </summary>
        public static string GetDeviceId()
        {
            string result = null;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                try
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                    {
                        result = key?.GetValue("MachineGuid") as string;
                    }
                }
                catch (Exception)
                { }
            }

            return result;
        }

        public static void Save(Settings settingsObj, string settingsPath)
        {
            // With a blank path or a missing file nothing happens, and no file is created.
            if (!string.IsNullOrWhiteSpace(settingsPath) && File.Exists(settingsPath))
            {
                // Throws if the file is not valid JSON; EnumerateObject below also needs an object
                // at the root.
                var json = JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(settingsPath));
                // Each remaining JsonProperty's text holds its quoted name and raw value, which is
                // what the Join below stitches back together.
                var output = json.EnumerateObject().Where(x => !x.Name.Equals(AppConstants.Settings));
                var newSettings = JsonSerializer.Serialize(settingsObj,
                       new JsonSerializerOptions
                       {
                           WriteIndented = true,
                           IgnoreNullValues = true
                       });
                // Example: a file {"Settings":{..},"Logging":{..}} leaves only "Logging":{..}
                // here, so the text becomes {"Settings":{new},"Logging":{..}}.
                var remainingJson = String.Join(',', output);
                // If Settings was the only section, remainingJson is empty and no comma is added,
                // because a trailing comma would make the parse below fail.
                var separator = string.IsNullOrEmpty(remainingJson) ? "" : ",";
                // Parsing the assembled text checks that it is valid JSON before the indented copy
                // overwrites the file.
                var settingObj = JsonSerializer.Deserialize<JsonElement>("{\"Settings\":"+newSettings + separator + remainingJson+"}");
                var jsonOutput = JsonSerializer.Serialize(settingObj, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(settingsPath, jsonOutput);
            }
        }
    }
}
