/*
 * Thin wrappers that forward calls to the service over a named-pipe IPC client. Each public method
 * builds a fresh client from the factory registered on the App, awaits one IService operation, and
 * swallows any exception. Callers get no error signal, except that GetStatus returns null.
 */
using JKang.IpcServiceFramework.Client;
using Shared;
using Shared.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace AstroFarm.IPC
{
    public class Pipe
    {
        public static async Task Start(bool force)
        {
            var client = GetService();
            try
            {
                // force is passed through unchanged to the service's Start operation.
                await client.InvokeAsync(x => x.Start(force));
            }
            catch (Exception)
            {
            }
        }

        public static async Task Stop()
        {
            var client = GetService();
            try
            {
                await client.InvokeAsync(x => x.Stop());
            }
            catch (Exception)
            {
            }
        }

        public static async Task Save(Settings settings)
        {
            var client = GetService();
            try
            {
                await client.InvokeAsync(x => x.Save(settings));
            }
            catch (Exception)
            {
            }
        }

        public static async Task<Tuple<bool, string>> GetStatus()
        {
            var client = GetService();
            Tuple<bool, string> status = null;
            try
            {
                // status stays null if the call throws or no client was created, so callers must
                // handle a null tuple.
                status = await client.InvokeAsync(x => x.GetStatus());
            }
            catch (Exception)
            {
            }
            return status;
        }

        private static IIpcClient<IService> GetService()
        {
            IIpcClient<IService> client = null;
            // The factory comes from the App's service container, so this needs the running
            // application to be this project's App.
            var factory = (Application.Current as App).GetService<IIpcClientFactory<IService>>();
            try
            {
                // A failure to create the client leaves it null. The caller's InvokeAsync then
                // throws inside its own try and is ignored.
                client = factory.CreateClient(AppConstants.Pipe_Name);
            }
            catch (Exception)
            {
            }
            return client;
        }
    }
}
