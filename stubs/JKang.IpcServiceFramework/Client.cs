// Stand-in for the JKang.IpcServiceFramework package, which the package registry here does not
// serve: the client that calls a contract's methods on an endpoint over a named pipe.
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;

namespace JKang.IpcServiceFramework.Client
{
    public interface IIpcClientFactory<TContract> where TContract : class
    {
        IIpcClient<TContract> CreateClient(string name);
    }

    public interface IIpcClient<TContract> where TContract : class
    {
        Task InvokeAsync(Expression<Action<TContract>> expression);
        Task InvokeAsync(Expression<Func<TContract, Task>> expression);
        Task<TResult> InvokeAsync<TResult>(Expression<Func<TContract, TResult>> expression);
    }

    /// <summary>
    /// Hands out the clients registered by AddNamedPipeIpcClient, by name.
    /// </summary>
    internal class NamedPipeIpcClientFactory<TContract> : IIpcClientFactory<TContract> where TContract : class
    {
        private readonly IEnumerable<NamedPipeIpcClient<TContract>> _clients;

        public NamedPipeIpcClientFactory(IEnumerable<NamedPipeIpcClient<TContract>> clients)
        {
            _clients = clients;
        }

        public IIpcClient<TContract> CreateClient(string name)
        {
            return _clients.FirstOrDefault(c => c.Name == name) ?? throw new ArgumentException($"No IPC client is named {name}.");
        }
    }

    /// <summary>
    /// Sends the called method and its evaluated arguments, and returns the result or throws the
    /// failure that comes back.
    /// </summary>
    internal class NamedPipeIpcClient<TContract> : IIpcClient<TContract> where TContract : class
    {
        /// <summary>
        /// A pipe with no listener fails the call after this many milliseconds.
        /// </summary>
        private const int ConnectTimeout = 3000;
        private readonly string _pipeName;

        public string Name { get; }

        public NamedPipeIpcClient(string name, string pipeName)
        {
            Name = name;
            _pipeName = pipeName;
        }

        public Task InvokeAsync(Expression<Action<TContract>> expression)
        {
            return SendAsync(expression);
        }

        public Task InvokeAsync(Expression<Func<TContract, Task>> expression)
        {
            return SendAsync(expression);
        }

        public async Task<TResult> InvokeAsync<TResult>(Expression<Func<TContract, TResult>> expression)
        {
            JsonElement? data = await SendAsync(expression);
            return data.HasValue ? data.Value.Deserialize<TResult>() : default;
        }

        private async Task<JsonElement?> SendAsync(LambdaExpression expression)
        {
            var call = (MethodCallExpression)expression.Body;
            var parameters = call.Method.GetParameters();
            var request = new IpcRequest
            {
                Method = call.Method.Name,
                Arguments = call.Arguments.Select((argument, i) => JsonSerializer.SerializeToElement(
                    Expression.Lambda(argument).Compile().DynamicInvoke(), parameters[i].ParameterType)).ToArray()
            };
            using (var pipe = new NamedPipeClientStream(".", IpcMessage.MapPipeName(_pipeName), PipeDirection.InOut, PipeOptions.Asynchronous))
            {
                await pipe.ConnectAsync(ConnectTimeout);
                await IpcMessage.WriteAsync(pipe, request);
                var response = await IpcMessage.ReadAsync<IpcResponse>(pipe);
                if (!response.Succeeded)
                {
                    throw new InvalidOperationException(response.Failure);
                }
                return response.Data;
            }
        }
    }
}
