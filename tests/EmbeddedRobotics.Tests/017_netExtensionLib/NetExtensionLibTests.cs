using System;
using System.IO;
using System.Linq;
using netExtensionLib.Auth;
using netExtensionLib.Dataset;
using netExtensionLib.Plugin;
using netExtensionLib.QDB;
using Xunit;

namespace EmbeddedRobotics.Tests.NetExtensionLib
{
    public interface ITestPlugin { }
    public class TestPlugin : ITestPlugin { }

    public class NetExtensionLibTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("nel").FullName;
        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void MultipurposeDataset_ParsesWhatItSaved_AndInfoNamesItsParameters()
        {
            var ds = new MultipurposeDataset();
            ds.GetOrCreate(1).AddShort("temp", -12);
            ds.GetOrCreate(1).AddFloatArray("wave", new[] { 1f, 2f, 3f });
            ds.UpdateDouble(2, "temp", 0.5);

            var parsed = MultipurposeDataset.Parse(ds.ToByteArray());
            Assert.Equal(-12, parsed.GetLong(1, "temp"));
            Assert.Equal(0.5, parsed.GetDouble(2, "temp"));
            Assert.Equal(12, parsed.GetParameter(1, "wave").Data.Length);

            var path = Path.Combine(_dir, MultipurposeDatasetInfo.NAME);
            File.WriteAllText(path, "<MultipurposeDatasetInfo><Cultures><MultipurposeDatasetCultire culture=\"en\"><Parameters>" +
                "<MultipurposeDatasetParameterInfo name=\"temp\" title=\"Temperature\" type=\"3\" /></Parameters></MultipurposeDatasetCultire></Cultures></MultipurposeDatasetInfo>");
            var info = MultipurposeDatasetInfo.FromFileOrDefaultAndIndex(path).GetInfo("en", "en-GB", "temp");
            Assert.Equal("Temperature", info.Title);
            Assert.Equal(parsed.GetParameter(1, "temp").Type, info.ActualType);
        }

        [Fact]
        public void Thresholds_KeepTheirFlagsThroughWriteAndRead()
        {
            var c = new MultipurposeDatasetThreholdCollection();
            c.Thresholds.Add(new MultipurposeDatasetThrehold { Address = 7, Reference = 52, A = 0.5f, B = 2, IsSigned = true, Less = true, More = false });
            c.Thresholds.Add(new MultipurposeDatasetThrehold { IsEnabled = false });

            var read = MultipurposeDatasetThreholdCollection.Read(c.ToByteArray()).Thresholds;
            var t = Assert.Single(read);
            Assert.True(t.IsSigned && t.Less && !t.More && t.Alarm && t.IsEnabled);
            Assert.Equal(7, t.Address);
            Assert.Equal(-8.0, t.ConvertValue(new[] { unchecked((ushort)-20) }));
        }

        [Fact]
        public void QDBCore_WritesRecordsAndFooter_AndReadsThemBack()
        {
            var path = Path.Combine(_dir, "a.qdb");
            using (var db = new QDBCore(path, false))
            {
                for (long k = 10; k < 15; k++) db.Append(k, new[] { (byte)k, (byte)(k * 2) });
                db.FinalizeFile(new byte[] { 9, 9 });
            }
            using (var db = new QDBCore(path, true))
            {
                Assert.Equal(new byte[] { 12, 24 }, db.Read(12));
                Assert.Equal(new long[] { 11, 12, 13 }, db.Poll(11, 14).Select(p => p.Key));
                Assert.Equal(new byte[] { 9, 9 }, db.ReadFooter());
                Assert.True(db.GetMinIndexKey(out var min) && min == 10);
            }
            // A file closed with no records reopens with an empty index.
            var empty = Path.Combine(_dir, "e.qdb");
            using (new QDBCore(empty, false)) { }
            using (var db = new QDBCore(empty, true))
                Assert.False(db.GetMinIndexKey(out _));
        }

        [Fact]
        public void PluginLoader_LoadTypes_FindsImplementationsInLoadedAssemblies()
        {
            var types = new PluginLoader().LoadTypes(typeof(ITestPlugin));
            Assert.Equal(typeof(TestPlugin), Assert.Single(types));
        }

        [Fact]
        public void SecureConnectionInfoList_OpensOnlyWithItsUserAndPassword()
        {
            var path = Path.Combine(_dir, "c.ecs");
            var list = new SecureConnectionInfoList();
            list.Append(new SecureConnectionInfo { UserId = "anna", Password = "p1", ConnectionString = "server=127.0.0.1;database=a" });
            list.Save(path);

            Assert.Equal("server=127.0.0.1;database=a", SecureConnectionInfoList.Check(path, "anna", "p1").ConnectionString);
            Assert.Null(SecureConnectionInfoList.Check(path, "anna", "p2").ConnectionString);
            Assert.Null(SecureConnectionInfoList.GetConnection(path, "anna/p1", ""));
        }

        [Fact]
        public void TextDb_AppendsPollsAndRebuilds()
        {
            var path = Path.Combine(_dir, "t.db");
            using (var db = new TextDb(path))
            {
                for (long k = 5; k < 9; k++) db.Append(k, new[] { (byte)k });
                Assert.Equal(new long[] { 6, 7 }, db.Poll(6, 8).Select(p => p.Key));
                Assert.True(db.GetMinIndexKey(out var min) && min == 5);
                Assert.True(db.Rebuild(path + ".tmp", 7, 100));
            }
            using (var copy = new TextDb(path + ".tmp"))
                Assert.Equal(new byte[] { 8 }, copy.Poll(0, 100).Last().Value);
        }
    }
}
