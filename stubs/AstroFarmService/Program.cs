// Stand-in for the AstroFarm Windows service, a separate program that drives the devices: it only
// answers the window's IService calls and calls the window back through IAgent.
using AstroFarmService;
using JKang.IpcServiceFramework.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Shared;
using Shared.Interfaces;

Host.CreateDefaultBuilder(args)
    .UseWindowsService()
    .ConfigureServices(services =>
    {
        services.AddSingleton<IService, FarmService>();
        services.AddNamedPipeIpcClient<IAgent>(AppConstants.AgentPipe_Name, AppConstants.AgentPipe_Address);
    })
    .ConfigureIpcHost(builder => builder.AddNamedPipeEndpoint<IService>(AppConstants.Pipe_Address))
    .Build()
    .Run();
