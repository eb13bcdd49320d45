/*
 * Tests the start-up configuration: the shipped settings and each language's display and message
 * files. It also checks the saving and re-reading of the chosen adapter and language, a missing
 * settings file, and copying config without overwriting. The last tests check settings handed to
 * SupportData and the logger's gating on bWriteLog. Several tests change static state, such as the
 * config in NetworkAdapterContext, SupportData switches and SSCommon.g_ProgramDataPath, so some of
 * them reset bWriteLog afterwards.
 */
using System.IO;
using System.Linq;
using FirmwareUpgradeTool.Model;
using SupportTool.Commons;
using SupportTool.ConfigFiles.MainDataList;
using Xunit;

public class StartTests
{
    [Fact]
    public void ShippedSettingsAndEveryLanguageFileRead()
    {
        var config = TestData.LoadConfig();

        // Exactly one language must be marked as the display language.
        Assert.Single(config.SupportLanguages, x => x.IsDisplayLanguage);
        Assert.Contains(config.StationTypes, x => x.TypeKey == StationType.STATION_TYPE_IXW_MA);
        Assert.True(config.ListMaxDisplayRow > 0 && config.UdpPortNumber > 0 && config.TcpPortNumber > 0);
        foreach (var language in config.SupportLanguages)
        {
            // File names come from the culture name; for example, en-US gives
            // DisplayMember_en-US.xml and Message_en-US.xml.
            var display = XmlFileSerializer.ReadXml<ResourceDocument>(TestData.ConfigFile(string.Format("DisplayMember_{0}.xml", language.CultureName)));
            var messages = XmlFileSerializer.ReadXml<ResourceDocument>(TestData.ConfigFile(string.Format("Message_{0}.xml", language.CultureName)));
            Assert.Contains(display.Items, x => x.Key == "upgradeButton" && x.Value.Length > 0);
            Assert.Contains(messages.Items, x => x.Key == "UdpBroadCastCloseInformation");
        }
    }

    [Fact]
    public void ChosenAdapterAndLanguageSurviveSaving()
    {
        var config = TestData.LoadConfig();
        var path = Path.Combine(TestData.NewFolder(), "AppSetting.xml");

        config.SetTargetNetworkAdapter(new NetworkAdapter { Name = "eth1" });
        // The language is passed as EN-us but reads back as en-US, so the test expects a
        // case-insensitive lookup that keeps the spelling from the list.
        config.SetDisplayLanguage("EN-us");
        XmlFileSerializer.WriteXml(path, config);
        var read = XmlFileSerializer.ReadXml<AppSettings>(path);

        Assert.Equal("eth1", read.TargetNetworkAdapter);
        Assert.Equal("en-US", read.SupportLanguages.Single(x => x.IsDisplayLanguage).CultureName);
        Assert.Equal(config.StationTypes.Count, read.StationTypes.Count);
    }

    [Fact]
    public void ReadingAMissingSettingsFileIsAConfigError()
    {
        // The path points into a new, empty folder, so no file exists there.
        Assert.Throws<ConfigException>(() => XmlFileSerializer.ReadXml<AppSettings>(Path.Combine(TestData.NewFolder(), "AppSetting.xml")));
    }

    [Fact]
    public void CopyingConfigAddsNewFilesAndKeepsExistingOnes()
    {
        var source = TestData.NewFolder();
        var destination = Path.Combine(TestData.NewFolder(), "Config");
        File.WriteAllText(Path.Combine(source, "a.xml"), "shipped");
        File.WriteAllText(Path.Combine(source, "b.xml"), "new");
        Directory.CreateDirectory(destination);
        File.WriteAllText(Path.Combine(destination, "a.xml"), "edited");

        // With these flags, the copy must keep the edited a.xml and add the new b.xml.
        PathProvider.CopyDirectoryContents(source, destination, true, false);

        Assert.Equal("edited", File.ReadAllText(Path.Combine(destination, "a.xml")));
        Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "b.xml")));
    }

    [Fact]
    public void SettingsAreHandedToTheLibrary()
    {
        var config = TestData.LoadConfig();
        // These values are changed after loading, so the test checks that SaveSettings reads the
        // config object that LoadConfig returned.
        config.IpV6MulticastAddress = "ff02::2";
        config.WriteDebugLog = true;

        SettingsSaver.SaveSettings();

        Assert.Equal(config.UdpPortNumber, SupportData.iUDPPortNumber);
        Assert.Equal(config.TcpPortNumber, SupportData.iTCPPortNumber);
        Assert.Equal("ff02::2", SupportData.IPv6MulticastAddress);
        Assert.Equal(config.SocketKeepAliveTimeout, SupportData.iSocketKeepAliveTime);
        Assert.Equal(config.TcpTransmissionTimeout, SupportData.iGetWaitTcpTransmissionTime);
        Assert.Equal(config.FtpConnectionTimeout, SupportData.iGetWaitFtpConnectionTime);
        Assert.Equal(config.WarningConfirmTimeout, SupportData.iGetWaitWarningConfirmTime);
        Assert.Equal(config.FtpKeepAliveInterval, SupportData.dSftpKeepAliveInterval);
        Assert.True(SupportData.bDebugWriteLog);
        Assert.Equal(config.WriteLog, SupportData.bWriteLog);
        // SupportData is static, so logging is switched off again to keep it from staying on for
        // other tests.
        SupportData.bWriteLog = false;
    }

    [Fact]
    public void SettingsMissingAtHandOverAreAConfigError()
    {
        // A null config must make SaveSettings throw ConfigException. This also leaves the shared
        // context without any config.
        NetworkAdapterContext.SetConfig(null);

        Assert.Throws<ConfigException>(() => SettingsSaver.SaveSettings());
    }

    [Fact]
    public void LoggerWritesLevelClassAndMethodOnlyWhenLoggingIsOn()
    {
        // A new folder means the Log subfolder exists only if something was written.
        SSCommon.g_ProgramDataPath = TestData.NewFolder();
        var logFolder = Path.Combine(SSCommon.g_ProgramDataPath, "Log");

        SupportData.bWriteLog = false;
        Logger.LogWarning("not written");
        // With bWriteLog off, nothing is written and the Log folder is not even created.
        Assert.False(Directory.Exists(logFolder));

        SupportData.bWriteLog = true;
        Logger.LogWarning("written");
        SupportData.bWriteLog = false;

        // WriteLog names the file after the current day, so this single write yields exactly one
        // file.
        var text = File.ReadAllText(Directory.GetFiles(logFolder).Single());
        // Expected layout: the level tag, then the calling class and method, each followed by " :
        // ".
        Assert.Contains("[WARN] StartTests : LoggerWritesLevelClassAndMethodOnlyWhenLoggingIsOn : ", text);
        Assert.Contains("written", text);
        Assert.DoesNotContain("not written", text);
    }
}
