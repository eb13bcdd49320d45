using System;
using System.IO;
using SupportTool.Commons;
using Xunit;

// The program keeps its settings and the library's switches in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestData
{
    // The Config folder shipped beside the program.
    internal static string ConfigFile(string name)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", name);
    }

    // Reads the shipped settings and makes them the program's settings, as the start does.
    internal static AppSettings LoadConfig()
    {
        SSCommon.g_ProgramDataPath = NewFolder();
        var config = XmlFileSerializer.ReadXml<AppSettings>(ConfigFile("AppSetting.xml"));
        NetworkAdapterContext.SetConfig(config);
        return config;
    }

    internal static string NewFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "FirmwareUpgradeTool.Tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
