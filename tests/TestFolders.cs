using System;
using System.Collections.Generic;
using System.IO;

namespace Calnelio.PictureScanner.Tests
{
    /// <summary>
    /// Fixture paths and target folders of a test class, each its own so that classes running at once don't
    /// clash; the folders go with the class.
    /// </summary>
    public abstract class TestFolders : IDisposable
    {
        private readonly List<string> _folders = new List<string>();

        protected static string Fixture(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fixtures", name);

        protected string NewFolder()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scanner-test-" + Guid.NewGuid().ToString("N"))).FullName;
            _folders.Add(folder);
            return folder;
        }

        public void Dispose()
        {
            _folders.ForEach(folder => Directory.Delete(folder, true));
        }
    }
}
