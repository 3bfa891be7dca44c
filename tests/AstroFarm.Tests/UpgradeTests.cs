/*
 * Runs the upgrade step on a settings file and its reference copy, then checks what each file
 * holds afterwards. UpgradeApp is a private static method in the AstroFarm assembly, so the test
 * finds it by name and invokes it with the arguments the command line would pass. A failure inside
 * it reaches the test wrapped in a TargetInvocationException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Xunit;

namespace AstroFarm.Tests
{
    /// <summary>
    /// `AstroFarm upgrade <install folder>` through Program.UpgradeApp, reached by reflection so
    /// that the WPF App is never touched.
    /// </summary>
    public class UpgradeTests : IDisposable
    {
        /// <summary>
        /// The folder itself is never created; only the two files named after it are written.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        /// <summary>
        /// UpgradeApp joins with a backslash, as on Windows; here that names one file beside the folder.
        /// </summary>
        private string CurrentFile => _folder + "\\appsettings.json";
        private string ReferenceFile => _folder + "\\appsettings_ref.json";

        public void Dispose()
        {
            File.Delete(CurrentFile);
            File.Delete(ReferenceFile);
        }

        private void Upgrade()
        {
            var program = Assembly.Load("AstroFarm").GetType("AstroFarm.Program");
            var upgradeApp = program.GetMethod("UpgradeApp", BindingFlags.NonPublic | BindingFlags.Static);
            // The outer array holds the single args parameter; the inner array is that argument
            // list itself.
            upgradeApp.Invoke(null, new object[] { new[] { "upgrade", _folder } });
        }

        [Fact]
        public void UpgradeKeepsTheUsersFieldsAndTakesTheRestFromTheReferenceFile()
        {
            // Worked case: Enable is true here and false in the reference, and the upgrade must
            // keep true. User goes from old to new, and AllocationId, which is absent here, comes
            // in as 7 from the reference.
            File.WriteAllText(CurrentFile, "{\"Settings\":{\"Enable\":true,\"Server\":\"http://farm\",\"AccessToken\":\"token\",\"ADBPath\":\"/adb\",\"User\":\"old\",\"PublicKey\":\"old-key\"}}");
            File.WriteAllText(ReferenceFile, "{\"Settings\":{\"Enable\":false,\"Server\":\"\",\"AccessToken\":\"\",\"User\":\"new\",\"PublicKey\":\"new-key\",\"AllocationId\":7},\"Logging\":{\"Level\":\"Information\"}}");

            Upgrade();

            // The upgrade must leave both files with the same merged content, so each file is
            // checked the same way.
            foreach (var file in new[] { CurrentFile, ReferenceFile })
            {
                var json = JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(file));
                var settings = json.GetProperty("Settings").Deserialize<Shared.Settings>();
                Assert.True(settings.Enable);
                Assert.Equal("http://farm", settings.Server);
                Assert.Equal("token", settings.AccessToken);
                Assert.Equal("/adb", settings.ADBPath);
                Assert.Equal("new", settings.User);
                Assert.Equal("new-key", settings.PublicKey);
                Assert.Equal(7, settings.AllocationId);
                Assert.Equal("Information", json.GetProperty("Logging").GetProperty("Level").GetString());
            }
        }

        [Fact]
        public void UpgradeLeavesBothFilesWhenTheCurrentFileHasNoSettings()
        {
            // Comparing the exact text shows that neither file is rewritten, not even reformatted.
            const string current = "{\"Logging\":{}}";
            const string reference = "{\"Settings\":{\"User\":\"new\"}}";
            File.WriteAllText(CurrentFile, current);
            File.WriteAllText(ReferenceFile, reference);

            Upgrade();

            Assert.Equal(current, File.ReadAllText(CurrentFile));
            Assert.Equal(reference, File.ReadAllText(ReferenceFile));
        }
    }
}
