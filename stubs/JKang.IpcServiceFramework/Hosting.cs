// Stand-in for the JKang.IpcServiceFramework package, which the package registry here does not
// serve: the endpoint that serves a contract's calls over a named pipe while the host runs.
using System;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace JKang.IpcServiceFramework.Hosting
{
    public static class HostBuilderExtensions
    {
        public static IHostBuilder ConfigureIpcHost(this IHostBuilder hostBuilder, Action<IpcHostBuilder> configure)
        {
            return hostBuilder.ConfigureServices((context, services) => configure(new IpcHostBuilder(services)));
        }
    }

    public class IpcHostBuilder
    {
        private readonly IServiceCollection _services;

        internal IpcHostBuilder(IServiceCollection services)
        {
            _services = services;
        }

        /// <summary>
        /// Serves the contract on the pipe, resolving it from a scope of the host's services for
        /// each call.
        /// </summary>
        public IpcHostBuilder AddNamedPipeEndpoint<TContract>(string pipeName) where TContract : class
        {
            _services.AddSingleton<IHostedService>(provider => new NamedPipeEndpoint<TContract>(pipeName, provider.GetRequiredService<IServiceScopeFactory>()));
            return this;
        }
    }

    internal class NamedPipeEndpoint<TContract> : BackgroundService where TContract : class
    {
        private readonly string _pipeName;
        private readonly IServiceScopeFactory _scopeFactory;

        public NamedPipeEndpoint(string pipeName, IServiceScopeFactory scopeFactory)
        {
            _pipeName = pipeName;
            _scopeFactory = scopeFactory;
        }

        /// <summary>
        /// Each connection is served on its own, so a call may come in while another is under way.
        /// The loop never resumes on the caller's thread, which may be a window's UI thread that
        /// waits for the host to stop.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (true)
            {
                var pipe = new NamedPipeServerStream(IpcMessage.MapPipeName(_pipeName), PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await pipe.WaitForConnectionAsync(stoppingToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    pipe.Dispose();
                    return;
                }
                _ = Task.Run(() => ServeAsync(pipe));
            }
        }

        private async Task ServeAsync(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                var request = await IpcMessage.ReadAsync<IpcRequest>(pipe);
                var response = new IpcResponse();
                try
                {
                    using (var scope = _scopeFactory.CreateScope())
                    {
                        var method = typeof(TContract).GetMethods().First(m => m.Name == request.Method && m.GetParameters().Length == request.Arguments.Length);
                        var parameters = method.GetParameters();
                        var arguments = request.Arguments.Select((argument, i) => argument.Deserialize(parameters[i].ParameterType)).ToArray();
                        object result = method.Invoke(scope.ServiceProvider.GetRequiredService<TContract>(), arguments);
                        Type resultType = method.ReturnType;
                        if (result is Task task)
                        {
                            await task;
                            resultType = resultType.IsGenericType ? resultType.GetGenericArguments()[0] : typeof(void);
                            result = resultType == typeof(void) ? null : task.GetType().GetProperty("Result").GetValue(task);
                        }
                        response.Data = resultType == typeof(void) ? null : JsonSerializer.SerializeToElement(result, resultType);
                        response.Succeeded = true;
                    }
                }
                catch (Exception ex)
                {
                    response.Failure = (ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message;
                }
                await IpcMessage.WriteAsync(pipe, response);
            }
        }
    }
}
