// Stand-in for the AstroFarm Windows service, a separate program that drives the devices: it keeps
// a running flag in place of the devices, and the settings file that the window reads.
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using JKang.IpcServiceFramework.Client;
using Shared;
using Shared.Interfaces;

namespace AstroFarmService
{
    public class FarmService : IService
    {
        /// <summary>
        /// The settings file beside the executable, where the window finds it through WMI.
        /// </summary>
        private static readonly string SettingsPath = Path.Combine(AppContext.BaseDirectory, AppConstants.SettingsFile);
        private readonly IIpcClient<IAgent> _agent;
        private bool _running;

        public FarmService(IIpcClientFactory<IAgent> agentFactory)
        {
            _agent = agentFactory.CreateClient(AppConstants.AgentPipe_Name);
        }

        public Task Start(bool force)
        {
            _running = true;
            UpdateAgent();
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            _running = false;
            UpdateAgent();
            return Task.CompletedTask;
        }

        public void Save(Settings settings)
        {
            Utility.Save(settings, SettingsPath);
        }

        /// <summary>
        /// The running flag, and the User of the settings file as the contributor name.
        /// </summary>
        public Tuple<bool, string> GetStatus()
        {
            var json = JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(SettingsPath));
            var settings = json.GetProperty(AppConstants.Settings).Deserialize<Settings>();
            return Tuple.Create(_running, settings.User);
        }

        /// <summary>
        /// Tells the window without waiting; the window may be closed, so a failure is ignored.
        /// </summary>
        private async void UpdateAgent()
        {
            try
            {
                await _agent.InvokeAsync(x => x.UpdateStatus());
            }
            catch (Exception)
            {
            }
        }
    }
}
