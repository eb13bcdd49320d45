/*
 * Tests for reading station list files, for the IP address check and for the station list view
 * model. Tests that need settings first call TestData.LoadConfig, which loads the shipped settings
 * into the program's static state. Each file test writes its text into a new temporary folder
 * through Write. It then passes the path to StationFileReader.ReadStationFile and checks the
 * returned bool and the out list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Converters;
using Xunit;

public class StationListTests
{
    // Fields: number, name, location, type in file, IP version, IPv4, IPv6, user ID, password.
    private const string Alpha = "1,Alpha,Hall,1,1,192.0.2.10,,admin,secret";
    /// <summary>
    /// Beta uses IP version 2, so its address is in the IPv6 column and the IPv4 column is empty.
    /// </summary>
    private const string Beta = "2,Beta,Gate,2,2,,2001:db8::2,user,pass";
    /// <summary>
    /// Type 9 is not a configured station type, so this row is expected to be skipped rather than
    /// refuse the whole file.
    /// </summary>
    private const string Unknown = "3,Gamma,Roof,9,1,192.0.2.12,,admin,secret";

    /// <summary>
    /// The header row comes from StringDecoder with a newline appended; the "wrong header" case
    /// uses a different first line instead.
    /// </summary>
    private static string Header => StringDecoder.GetString(1701359302) + "\n";

    private static string Write(string content)
    {
        // A new folder for each call keeps files written by different tests apart.
        var path = Path.Combine(TestData.NewFolder(), "stations.txt");
        File.WriteAllText(path, content);
        return path;
    }

    [Fact]
    public void GoodFileGivesItsKnownTypeRowsAndSkipsAnUnknownType()
    {
        TestData.LoadConfig();

        // The rows go in as Alpha, Unknown, Beta, and two stations come back, so Unknown is
        // dropped and Beta lands at index 1.
        Assert.True(StationFileReader.ReadStationFile(Write(Header + Alpha + "\n" + Unknown + "\n" + Beta), out var stations));

        Assert.Equal(2, stations.Count);
        // Type 1 maps to the name "IXW-MA" from the loaded settings, and IpAddress takes the IPv4
        // column.
        Assert.Equal(new[] { "1", "Alpha", "Hall", "IXW-MA", "192.0.2.10", "admin", "secret" },
            new[] { stations[0].Number, stations[0].Name, stations[0].Location, stations[0].StationTypeName, stations[0].IpAddress, stations[0].UserId, stations[0].Password });
        // Type 2 maps to "Station", and IpAddress takes the IPv6 column for this IP version 2 row.
        Assert.Equal(new[] { "2", "Station", "2001:db8::2" }, new[] { stations[1].Number, stations[1].StationTypeName, stations[1].IpAddress });
        Assert.True(stations[0].IsIpV4);
        Assert.False(stations[1].IsIpV4);
    }

    /// <summary>
    /// Each entry holds a reason, the file text and a row limit; null text means no file is
    /// written.
    /// </summary>
    public static IEnumerable<object[]> RefusedFiles => new[]
    {
        new object[] { "duplicate number", Header + Alpha + "\n" + "1,Beta,Gate,2,1,192.0.2.11,,user,pass", 1000 },
        new object[] { "bad address", Header + "1,Alpha,Hall,1,1,not-an-address,,admin,secret", 1000 },
        new object[] { "missing user ID", Header + "1,Alpha,Hall,1,1,192.0.2.10,,,secret", 1000 },
        new object[] { "too many rows", Header + Alpha + "\n" + Beta, 1 },
        new object[] { "wrong header", "No.,Name\n" + Alpha, 1000 },
        new object[] { "empty file", string.Empty, 1000 },
        new object[] { "missing file", null, 1000 },
    };

    [Theory]
    [MemberData(nameof(RefusedFiles))]
    public void BadFilesAreRefused(string reason, string content, int maxRows)
    {
        // A limit of 1 makes the two-row file too long, while 1000 keeps the other cases failing
        // only for their own fault.
        TestData.LoadConfig().ListMaxDisplayRow = maxRows;
        // For null content the path names a file that is never created.
        var path = content == null ? Path.Combine(TestData.NewFolder(), "none.txt") : Write(content);

        Assert.False(StationFileReader.ReadStationFile(path, out var _), reason);
    }

    [Fact]
    public void AddressesMustBeIpV4OrIpV6()
    {
        Assert.True(NetworkValidator.IsSupportedIpAddress("192.0.2.1"));
        Assert.True(NetworkValidator.IsSupportedIpAddress("2001:db8::1"));
        Assert.False(NetworkValidator.IsSupportedIpAddress("station-1"));
    }

    [Fact]
    public void SelectingTheManualRowMakesItEditableAndAddsTheNextRowOnce()
    {
        TestData.LoadConfig();
        var model = new StationListViewModel { Stations = new ObservableCollection<StationViewModel>() };

        // AddStation adds a row in Manual mode, and its address stays read-only until the row is
        // selected.
        model.AddStation();
        var row = model.Stations[0];
        Assert.Equal(StationViewModel.RowEditState.Manual, row.RowMode);
        Assert.False(row.IsIpAddressEditable);

        // Selecting the manual row opens all four fields for editing and appends one more row,
        // giving a count of 2.
        row.IsSelected = true;
        Assert.True(row.IsStationTypeEditable && row.IsIpAddressEditable && row.IsUserIdEditable && row.IsPasswordEditable);
        Assert.Equal(2, model.Stations.Count);

        row.IsSelected = false;
        // Selecting the same row again does not append another row.
        row.IsSelected = true;
        Assert.Equal(2, model.Stations.Count);
    }

    [Fact]
    public void StationTypesStartWithTheSelectedUnspecifiedEntryAndAreFoundByKeyOrName()
    {
        var config = TestData.LoadConfig();
        var model = new StationListViewModel();

        // One extra entry comes ahead of the configured types, and it starts out selected.
        Assert.Equal(config.StationTypes.Count + 1, model.StationTypes.Count);
        Assert.Same(model.StationTypes[0], model.SelectedStationType);
        Assert.True(model.StationTypes[0].IsSelected);
        // Lookup by "IXW-MA" or "Station" returns the same instance held in the settings, and an
        // unknown value returns null.
        Assert.Same(config.StationTypes[0], model.FindStationType("IXW-MA"));
        Assert.Same(config.StationTypes[1], model.FindStationType("Station"));
        Assert.Null(model.FindStationType("none"));
    }
}
