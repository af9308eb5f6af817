using System;
using System.IO;
using Evritra.VantageService.Utilities.Contract;
using ThinkAPSAddin.Entry;
using Xunit;

// The add-in looks for its driver in the current directory, which is process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThinkAPSAddin.Tests
{
    /// <summary>Runs each test with a new empty folder as the current directory.</summary>
    public abstract class InFolder : IDisposable
    {
        protected const string Contract = "SystemManagement.APS";

        private readonly string previous = Directory.GetCurrentDirectory();
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "aps-test-" + Guid.NewGuid().ToString("N"));

        protected InFolder()
        {
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
        }

        /// <summary>Sends one request to the add-in as its host does.</summary>
        protected static Response Send(string command, string payload = null)
        {
            return RequestDispatcher.HandleRequest(new Request { Contract = Contract, Command = command, Payload = payload });
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(Folder, true);
        }
    }
}
