using System;
using System.IO;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// A file of the program's shared settings folder that a test starts without: one there before
    /// the test is put back after it.
    /// </summary>
    public sealed class SharedFolderFile : IDisposable
    {
        private readonly byte[] previous;

        public SharedFolderFile(string name)
        {
            Directory.CreateDirectory(Configuration.StorageDirectory());
            Path = System.IO.Path.Combine(Configuration.StorageDirectory(), name);
            previous = File.Exists(Path) ? File.ReadAllBytes(Path) : null;
            File.Delete(Path);
        }

        public string Path { get; }

        public void Dispose()
        {
            File.Delete(Path);
            if (previous != null)
            {
                File.WriteAllBytes(Path, previous);
            }
        }
    }
}
