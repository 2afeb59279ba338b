using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeTec;
using SysaniaCommon;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ZenteRia.Tests.DatabaseTestsFirst", "ZenteRia.Tests")]

namespace ZenteRia.Tests
{
    /// <summary>
    /// One database per test run, created from the scripts on an empty data folder the first
    /// time a test needs it, as the program's start does.
    /// </summary>
    public static class TestDatabase
    {
        private static bool ready;

        public static void Init()
        {
            if (ready)
                return;
            foreach (var file in Directory.GetFiles(ApplicationFilePath.DataPath, "sysaniaData.*"))
                File.Delete(file);
            foreach (var file in Directory.GetFiles(DbManagement.Instance.BackUpDir))
                File.Delete(file);
            DbManagement.Instance.mainversion = typeof(DbManagement).Assembly.GetName().Version.ToString();
            Assert.True(DbManagement.Instance.loadNormeTec());
            ready = true;
        }
    }

    /// <summary>
    /// The database tests (backup and restore among them) run first, the program's start last:
    /// a restore was seen to hang under Mono once the process also held the start's database,
    /// which takes the same shadow file in the machine's backup folder.
    /// </summary>
    public class DatabaseTestsFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName.EndsWith(".DatabaseTests") ? 0 : c.DisplayName.EndsWith(".StartTests") ? 2 : 1);
        }
    }
}
