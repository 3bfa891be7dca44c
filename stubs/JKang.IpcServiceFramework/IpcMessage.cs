// Stand-in for the JKang.IpcServiceFramework package, which the package registry here does not
// serve: the messages that its clients and endpoints exchange over a named pipe.
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace JKang.IpcServiceFramework
{
    /// <summary>
    /// A call: the name of the contract's method and its arguments.
    /// </summary>
    internal class IpcRequest
    {
        public string Method { get; set; }
        public JsonElement[] Arguments { get; set; }
    }

    /// <summary>
    /// The outcome of a call: the returned value, or the failure's message.
    /// </summary>
    internal class IpcResponse
    {
        public bool Succeeded { get; set; }
        public JsonElement? Data { get; set; }
        public string Failure { get; set; }
    }

    /// <summary>
    /// Each connection carries one request and one response, each a line of JSON.
    /// </summary>
    internal static class IpcMessage
    {
        /// <summary>
        /// Addresses such as "net.pipe://localhost/selriren/astrofarm" are no valid socket names on
        /// Linux, so both ends map them to the same plain name.
        /// </summary>
        public static string MapPipeName(string pipeName)
        {
            return Regex.Replace(pipeName, "[^A-Za-z0-9]", "_");
        }

        public static async Task WriteAsync<TMessage>(Stream pipe, TMessage message)
        {
            using (var writer = new StreamWriter(pipe, leaveOpen: true))
            {
                await writer.WriteLineAsync(JsonSerializer.Serialize(message));
            }
        }

        public static async Task<TMessage> ReadAsync<TMessage>(Stream pipe)
        {
            using (var reader = new StreamReader(pipe, leaveOpen: true))
            {
                string line = await reader.ReadLineAsync() ?? throw new IOException("The pipe closed before a message came.");
                return JsonSerializer.Deserialize<TMessage>(line);
            }
        }
    }
}
