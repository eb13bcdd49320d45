/*
 * Handles one station type's firmware file. LoadFirmware reads the bytes and takes the version
 * from the file name, and every other method relies on the data and image it sets, so it must
 * succeed first. VerifySignature looks for the type's KeyInFile either in the text or as a zip
 * entry name. MatchStation copies the version onto selected stations of that type. BuildPackage
 * wraps the raw bytes in a zip with one entry. FirmwareImage keeps the version and the unzip flag.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Converters;
using FirmwareUpgradeTool.Model;

/// <summary>
/// 局種ごとのファームウェアファイルの読込み、検証、対象機器への反映を行うクラス
/// </summary>
public sealed class FirmwareLoader
{
    #region Field

    // 対象の局種
    private readonly StationType stationType;
    // 読み込んだファームウェアのデータ
    private byte[] data;
    // 読み込んだファームウェア
    private FirmwareImage image;

    #endregion

    #region Construct

    public FirmwareLoader(StationType stationType)
    {
        this.stationType = stationType;
    }

    #endregion

    #region Public method

    /// <summary>
    /// 局種のファームウェアファイルを読み込む。バージョンはファイル名の最後の「_」から拡張子までの文字列
    /// </summary>
    public bool LoadFirmware(out string message)
    {
        Logger.LogDebug("開始");

        var fileName = stationType.FirmwareFileName;
        // An empty name is rejected before File.Exists is called. Both failures set the message
        // and leave data and image as they were.
        if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
        {
            message = "ファームウェアファイルがありません。 : " + fileName;
            Logger.LogWarning(message);
            return false;
        }

        data = File.ReadAllBytes(fileName);
        // At this point data already holds the empty array, but no image is created.
        if (data.Length == 0)
        {
            message = "ファームウェアファイルが空です。 : " + fileName;
            Logger.LogWarning(message);
            return false;
        }

        var name = Path.GetFileNameWithoutExtension(fileName);
        // For example, "fw_STATION_9.20.bin" gives the name "fw_STATION_9.20", and the text after
        // the last '_' is "9.20". With no '_', LastIndexOf gives -1, the start becomes 0, and the
        // whole name is the version.
        image = new FirmwareImage(name.Substring(name.LastIndexOf('_') + 1), stationType.IsNeedUnzip);
        message = string.Empty;

        Logger.LogDebug("終了");
        return true;
    }

    /// <summary>
    /// ファームウェアが局種のファイル内キーを持つか（解凍が必要な局種は zip の項目名、それ以外はファイル内の文字列）
    /// </summary>
    public bool VerifySignature()
    {
        Logger.LogDebug("開始");

        if (!stationType.IsNeedUnzip)
        {
            // Decodes the whole file as UTF-8 and runs an ordinal, case-sensitive substring
            // search.
            return Encoding.UTF8.GetString(data).Contains(stationType.KeyInFile);
        }

        try
        {
            using (var archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            {
                // Entry Name is the part after any folder. It must match exactly, so an archive
                // that lacks the entry gives false.
                return archive.Entries.Any(entry => entry.Name == stationType.KeyInFile);
            }
        }
        catch (InvalidDataException ex)
        {
            Logger.LogWarning("ファームウェアファイルが zip ではありません。 : " + ex.Message);
            return false;
        }
        finally
        {
            Logger.LogDebug("終了");
        }
    }

    /// <summary>
    /// この局種の選択中の機器に新しいファームウェアバージョンを設定する
    /// </summary>
    public void MatchStation(StationListViewModel model)
    {
        Logger.LogDebug("開始");

        // TypeName must equal StationTypeName ordinally. Unselected stations and other types keep
        // any earlier NewFirmwareVersion.
        foreach (var station in model.Stations.Where(x => x.IsSelected && stationType.TypeName.Equals(x.StationTypeName)))
        {
            station.NewFirmwareVersion = image.FirmwareVersion;
        }

        Logger.LogDebug("終了");
    }

    public FirmwareImage GetImage()
    {
        return image;
    }

    /// <summary>
    /// ファームウェアをファイル名の項目ひとつの zip にまとめる
    /// </summary>
    public byte[] BuildPackage()
    {
        Logger.LogDebug("開始");

        using (var stream = new MemoryStream())
        {
            // The entry stream is disposed first, then the archive, which finishes the zip in the
            // stream. Only after that does ToArray return a complete file. The entry is named with
            // only the file name part of FirmwareFileName.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            using (var entry = archive.CreateEntry(Path.GetFileName(stationType.FirmwareFileName)).Open())
            {
                entry.Write(data, 0, data.Length);
            }

            Logger.LogDebug("終了");
            return stream.ToArray();
        }
    }

    #endregion
}

/// <summary>
/// 読み込んだファームウェア
/// </summary>
public sealed class FirmwareImage
{
    // 解凍が必要な形式か
    private readonly bool isPackaged;

    /// <summary>
    /// LoadFirmware passes the station type's IsNeedUnzip flag here as isPackaged.
    /// </summary>
    public FirmwareImage(string firmwareVersion, bool isPackaged)
    {
        FirmwareVersion = firmwareVersion;
        this.isPackaged = isPackaged;
    }

    /// <summary>
    /// ファームウェアバージョン
    /// </summary>
    public string FirmwareVersion { get; }

    public bool IsPackaged()
    {
        return isPackaged;
    }
}
