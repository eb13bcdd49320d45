/*
 * Tests FirmwareLoader with real files, each written to a new folder from TestData. The tests
 * cover: the version taken from the file name; failures on missing, empty or unnamed files; both
 * signature checks; version matching on selected stations of one type; and the one-entry package
 * zip. Test station types use a single string as key, name and key-in-file, and test zips hold one
 * empty entry.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Converters;
using FirmwareUpgradeTool.Model;
using Xunit;

public class FirmwareLoaderTests
{
    private static StationType Type(string key, bool isNeedUnzip, string fileName)
    {
        // Because key, name and key-in-file are the same string, the string that names the type is
        // also the signature that is searched for.
        return new StationType { OnFirmwareFileNameChanged = () => { }, TypeKey = key, TypeName = key, KeyInFile = key, IsNeedUnzip = isNeedUnzip, FirmwareFileName = fileName };
    }

    private static string Write(string name, byte[] data)
    {
        var path = Path.Combine(TestData.NewFolder(), name);
        File.WriteAllBytes(path, data);
        return path;
    }

    private static byte[] Zip(string entryName)
    {
        using (var stream = new MemoryStream())
        {
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                // The entry stays empty, because VerifySignature reads only its name.
                archive.CreateEntry(entryName);
            }
            return stream.ToArray();
        }
    }

    [Fact]
    public void GoodFileLoadsWithTheVersionFromItsName()
    {
        // The version is the text after the last underscore, 9.20. The content contains STATION,
        // so the text signature passes.
        var loader = new FirmwareLoader(Type("STATION", false, Write("fw_STATION_9.20.bin", Encoding.UTF8.GetBytes("STATION image"))));

        Assert.True(loader.LoadFirmware(out var message));
        Assert.Equal("9.20", loader.GetImage().FirmwareVersion);
        Assert.False(loader.GetImage().IsPackaged());
        Assert.True(loader.VerifySignature());
    }

    [Fact]
    public void MissingOrEmptyFileFailsWithAMessage()
    {
        // Three cases: a path in a new, empty folder that does not exist, a zero-byte file, and an
        // empty name. Each must fail with a non-empty message.
        foreach (var fileName in new[] { Path.Combine(TestData.NewFolder(), "none_1.00.bin"), Write("empty_1.00.bin", new byte[0]), "" })
        {
            var loader = new FirmwareLoader(Type("STATION", false, fileName));

            Assert.False(loader.LoadFirmware(out var message));
            Assert.NotEmpty(message);
        }
    }

    [Fact]
    public void SignatureIsTheKeyInFileAsZipEntryOrAsText()
    {
        bool Verify(bool isNeedUnzip, byte[] data)
        {
            // Write uses a new folder each time, so reusing the name is harmless. Only the flag
            // and the bytes decide the result.
            var loader = new FirmwareLoader(Type("IXW-MA", isNeedUnzip, Write("fw_9.20.bin", data)));
            loader.LoadFirmware(out var _);
            return loader.VerifySignature();
        }

        Assert.True(Verify(true, Zip("IXW-MA")));
        Assert.False(Verify(true, Zip("OTHER")));
        // Text that contains the key but is not a zip fails when unzipping is required, because
        // that path never searches the text.
        Assert.False(Verify(true, Encoding.UTF8.GetBytes("IXW-MA but not a zip")));
        Assert.True(Verify(false, Encoding.UTF8.GetBytes("header IXW-MA body")));
        Assert.False(Verify(false, Encoding.UTF8.GetBytes("header body")));
    }

    [Fact]
    public void OnlySelectedStationsOfTheTypeGetTheNewVersion()
    {
        // Loads the shipped settings so that the configured IXW-MA type is used. The expected
        // result implies that value "1" maps to that type's name and "2" does not.
        TestData.LoadConfig();
        StationViewModel Station(string valueInFile, bool selected)
        {
            var station = new StationViewModel { StationTypeValueInFile = valueInFile, CanAddStation = false };
            station.IsSelected = selected;
            return station;
        }
        var model = new StationListViewModel { Stations = new ObservableCollection<StationViewModel> { Station("1", true), Station("1", false), Station("2", true) } };
        var type = NetworkAdapterContext.GetConfig().StationTypes.First(x => x.TypeKey == "IXW-MA");
        type.OnFirmwareFileNameChanged = () => { };
        // Changes the shared config type object. The zip in a new folder gives version 9.30.
        type.FirmwareFileName = Write("fw_IXW-MA_9.30.zip", Zip("IXW-MA"));
        var loader = new FirmwareLoader(type);
        loader.LoadFirmware(out var _);

        loader.MatchStation(model);

        // Only the first station, which is selected and of the type, gets 9.30. The unselected
        // station and the other type keep null.
        Assert.Equal(new[] { "9.30", null, null }, model.Stations.Select(x => x.NewFirmwareVersion));
    }

    [Fact]
    public void PackageIsAZipOfTheFileUnderItsName()
    {
        var data = Encoding.UTF8.GetBytes("STATION image");
        // IsNeedUnzip is true, but BuildPackage still zips the raw bytes under the bare file name.
        var loader = new FirmwareLoader(Type("STATION", true, Write("fw_STATION_1.10.bin", data)));
        loader.LoadFirmware(out var _);

        using (var archive = new ZipArchive(new MemoryStream(loader.BuildPackage())))
        using (var content = new MemoryStream())
        {
            var entry = archive.Entries.Single();
            entry.Open().CopyTo(content);
            Assert.Equal("fw_STATION_1.10.bin", entry.Name);
            Assert.Equal(data, content.ToArray());
        }
    }
}
