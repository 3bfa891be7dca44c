/*
 * Checks that Utility.Save rewrites only the Settings section of an existing JSON file and writes
 * nothing when the file is absent. Each test gets its own file under the temp folder, which
 * Dispose removes; File.Delete does not throw when a test never created the file.
 */
using System;
using System.IO;
using System.Text.Json;
using Shared;
using Xunit;

namespace AstroFarm.Tests
{
    /// <summary>
    /// Shared.Utility.Save, which writes the settings of Apply, Stop and the upgrade.
    /// </summary>
    public class SaveTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps tests from sharing a file.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");

        public void Dispose()
        {
            File.Delete(_path);
        }

        private JsonElement Read()
        {
            return JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(_path));
        }

        [Fact]
        public void SaveReplacesOnlySettingsAndLeavesOutNullsAndIgnoredMembers()
        {
            // User and AllocationId start in the file, but the saved object leaves them null, so
            // they must disappear rather than survive from the old section.
            File.WriteAllText(_path, "{\"Settings\":{\"User\":\"old\",\"AllocationId\":3},\"Logging\":{\"Level\":\"Warning\"}}");

            Utility.Save(new Settings { Server = "http://farm", Port = 5, ContributorName = "name" }, _path);

            var json = Read();
            var settings = json.GetProperty("Settings");
            Assert.Equal("http://farm", settings.GetProperty("Server").GetString());
            Assert.False(settings.TryGetProperty("User", out _));
            Assert.False(settings.TryGetProperty("AllocationId", out _));
            Assert.False(settings.TryGetProperty("Port", out _));
            Assert.False(settings.TryGetProperty("ContributorName", out _));
            Assert.Equal("Warning", json.GetProperty("Logging").GetProperty("Level").GetString());
        }

        [Fact]
        public void SaveWritesValidJsonWhenSettingsIsTheOnlySection()
        {
            // With Settings as the only section, Read fails to parse the file if the rewrite
            // leaves it invalid.
            File.WriteAllText(_path, "{\"Settings\":{}}");

            Utility.Save(new Settings { User = "user" }, _path);

            Assert.Equal("user", Read().GetProperty("Settings").GetProperty("User").GetString());
        }

        [Fact]
        public void SaveDoesNothingWhenTheFileIsMissing()
        {
            Utility.Save(new Settings(), _path);

            Assert.False(File.Exists(_path));
        }
    }
}
