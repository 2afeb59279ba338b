using System.IO;
using NormeTec;
using SysaniaCommon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
}
