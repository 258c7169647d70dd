using System;
using System.IO;
using Xunit;

namespace Tests.A
{
    /// <summary>
    /// Program A runs from src/bin/Debug (its paths ../../Reports, ../../TestSets, ../../trees land in
    /// src/). Tests that run its jobs join this collection: it makes that folder the current one, and
    /// the collection keeps them from running side by side.
    /// </summary>
    [CollectionDefinition(Name)]
    public class RunFolder : ICollectionFixture<RunFolder>
    {
        public const string Name = "GCS.exe run folder";

        public static readonly string Path = System.IO.Path.GetFullPath(System.IO.Path.Combine(
            System.IO.Path.GetDirectoryName(new Uri(typeof(RunFolder).Assembly.CodeBase).LocalPath), "../../../../src/bin/Debug"));

        public RunFolder()
        {
            Environment.CurrentDirectory = Path;
        }

        /// <summary>
        /// A new empty folder under the system's temporary folder.
        /// </summary>
        public static string NewTempFolder()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gcs-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
