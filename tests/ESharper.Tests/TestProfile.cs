using System;
using System.IO;
using Xunit;

// The tests share the stand-in Excel and the profile folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ESharper.Tests
{
    static class TestProfile
    {
        /// Points Mono's ApplicationData, where Storage keeps its files, at a new empty folder.
        public static string Fresh()
        {
            string folder = Path.Combine(Path.GetTempPath(), "esharper-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            return folder;
        }
    }
}
