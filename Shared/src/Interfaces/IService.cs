/*
 * Contracts for controlling the background service (start, stop, save, status) and for refreshing
 * an agent's status.
 */
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces
{
    public interface IService
    {
        Task Start(bool force);
        Task Stop();
        void Save(Settings settings);
        Tuple<bool, string> GetStatus();
    }

    public interface IAgent
    {
        void UpdateStatus();
    }
}
