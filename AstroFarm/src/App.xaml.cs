using JKang.IpcServiceFramework.Hosting;
using Microsoft.Extensions.Hosting;
using Shared;
using Shared.Interfaces;
using System.Windows;
using AstroFarm.IPC;
using AstroFarm.View;
using Microsoft.Extensions.DependencyInjection;

namespace AstroFarm
{
    /// <summary>
    /// Astrofarm WPF UI Host
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The host owns the service container, so MainWindow, registered as a singleton, resolves
        /// to the same instance each time.
        /// </summary>
        private readonly IHost _host;
        /// <summary>
        /// Bind services to WPF application
        /// </summary>
        public App()
        {
            // Two separate named pipes: the client pipe sends calls to the service, and the
            // endpoint pipe is where the service calls back into the UI through IAgent.
            _host = new HostBuilder().ConfigureServices((context, services) =>
            {
                //Windows to be added here
                services.AddSingleton<MainWindow>();
                //Service to be added here
                services.AddNamedPipeIpcClient<IService>(AppConstants.Pipe_Name, AppConstants.Pipe_Address);
                ///Add pipe to be used by service to communicate with UI
                services.AddScoped<IAgent, AgentCallback>();
            }).ConfigureIpcHost(builder =>
            {
                ///Service will connect to this pipe url to communicate with UI
                builder.AddNamedPipeEndpoint<IAgent>(AppConstants.AgentPipe_Address);
            }).Build();


        }

        /// <summary>
        /// The window is resolved from the container rather than created directly, so its
        /// constructor dependencies are injected.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The IAgent endpoint listens from here on, so the service can call back into the window.
            _host.Start();
            //create window from the service provider
            _host.Services.GetRequiredService<MainWindow>().Show();
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _host.StopAsync().GetAwaiter().GetResult();
            _host.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Get service from service provider
        /// Not in use
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetService<T>()
        {
            // Throws if T was never registered.
            return _host.Services.GetRequiredService<T>();
        }
    }
}
