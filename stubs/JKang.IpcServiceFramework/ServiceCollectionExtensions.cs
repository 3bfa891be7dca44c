// Stand-in for the JKang.IpcServiceFramework package, which the package registry here does not
// serve: the registration of a named pipe client.
using JKang.IpcServiceFramework.Client;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers a client of the contract under a name, for IIpcClientFactory.CreateClient.
        /// </summary>
        public static IServiceCollection AddNamedPipeIpcClient<TContract>(this IServiceCollection services, string name, string pipeName) where TContract : class
        {
            services.AddSingleton(new NamedPipeIpcClient<TContract>(name, pipeName));
            services.TryAddSingleton<IIpcClientFactory<TContract>, NamedPipeIpcClientFactory<TContract>>();
            return services;
        }
    }
}
