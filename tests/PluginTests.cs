extern alias plugin;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AxCompareDWGXLib;
using Xunit;
using BIMHelper = plugin::SYNEVAN.FenraDex.BIMHelper;
using FrmDwgCompare = plugin::SYNEVAN.FenraDex.Forms.FrmDwgCompare;

namespace FenraDex.Tests
{
    /// <summary>
    /// The plug-in's own jobs, run through its code in the CAD host stand-in.
    /// </summary>
    [Collection("host")]
    public class PluginTests
    {
        private readonly HostFixture host;

        public PluginTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void CompareOpensTheCompareWindowWithBothVersionsInTheControl()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string baseFile = Path.Combine(dir, "A-101 v1.dwg"), compareFile = Path.Combine(dir, "A-101 v2.dwg");
            File.WriteAllText(baseFile, "v1");
            File.WriteAllText(compareFile, "v2");

            host.OnUi(() => { BIMHelper.CompareCadFile(baseFile, compareFile, false, true); return 0; });
            var frm = (FrmDwgCompare)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmDwgCompare), "the compare window");
            var control = (AxCompareDWGX)typeof(FrmDwgCompare).GetField("axCompareDWGX", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
            HostFixture.WaitFor(() => host.OnUi(() => control.FirstDWGFile) != "", "the files in the control");

            Assert.Equal(compareFile, host.OnUi(() => control.FirstDWGFile));
            Assert.Equal(baseFile, host.OnUi(() => control.SecondDWGFile));
            host.OnUi(() => { frm.Close(); return 0; });
            Assert.False(File.Exists(baseFile) || File.Exists(compareFile));
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
