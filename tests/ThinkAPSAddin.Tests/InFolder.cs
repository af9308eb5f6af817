using System;
using System.IO;
using Xunit;

// The add-in looks for its driver in the current directory, which is process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThinkAPSAddin.Tests
{
    /// <summary>Runs each test with a new empty folder as the current directory.</summary>
    public abstract class InFolder : IDisposable
    {
        private readonly string previous = Directory.GetCurrentDirectory();
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "aps-test-" + Guid.NewGuid().ToString("N"));

        protected InFolder()
        {
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(Folder, true);
        }
    }
}
