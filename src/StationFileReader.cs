/*
 * Loads the device list from a CSV file into StationViewModel objects. ReadStationFile checks the
 * file as a whole, splits each row, builds a station with GetStationModel and skips rows whose
 * type is not configured. It then runs CheckAndKeepStationListInfo, which together with
 * CheckIpVersionAndAddress rejects missing values and duplicate numbers or addresses through three
 * sets shared across the file. Any rejected row makes the whole read return false, and exceptions
 * become ConfigException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using FirmwareUpgradeTool.Model;
using SupportTool.Commons;
using Converters;

// 機器一覧情報ファイル読込みクラス
public sealed class StationFileReader
{

    // 機器一覧情報ファイルのデータから、 機器一覧情報をロードする
    public static bool ReadStationFile(string stationFilePath, out ObservableCollection<StationViewModel> stationList)
    {
        // 読込み行Index
        int index;
        // 読み込んだカンマ区切り行
        string[] fields;
        // 読み込んだ機器一覧情報
        StationRecord stationListInfo;

        // 機器一覧情報リスト設定
        stationList = new ObservableCollection<StationViewModel>();
        // The out list is created before any check, so a false result still hands back an empty or
        // partly filled list holding the rows accepted before the failure.
        try
        {
            // 情報ファイルがない場合
            if (!File.Exists(stationFilePath))
            {
                Logger.LogWarning("機器一覧情報ファイルがありません。ファイルパス=" + stationFilePath);
                return false;
            }

            // ファイルから、情報を構造体と機器一覧情報へ格納する
            string[] allLines = File.ReadAllLines(stationFilePath, new UTF8Encoding(true));

            // ファイルが空です。
            if (allLines == null || allLines.Length == 0)
            {
                Logger.LogWarning("機器一覧情報ファイル入力エラーです。ファイルは空です。 ファイルパス = " + stationFilePath);
                return false;
            }

            // 1行目がヘッダーではない
            if (StringDecoder.GetString(1701359302).Equals(allLines[0]) == false)
            {
                // Reached when the first line differs in any way from the string that
                // StringDecoder returns. A leading byte order mark is stripped by ReadAllLines, so
                // it causes no mismatch.
                Logger.LogWarning("機器一覧情報ファイル入力エラーです。ファイルの最初の行が許容しない。 ファイルパス = " + stationFilePath);
                return false;
            }

            // 必要な行以上ある場合には、ファイルの機器数が多い
            if (allLines.Length > NetworkAdapterContext.GetConfig().ListMaxDisplayRow + 1)
            {
                // The limit counts the header plus ListMaxDisplayRow rows: with a limit of 100, a
                // 101-line file passes and a 102-line file fails, counting rows that would later
                // be skipped.
                Logger.LogWarning("機器一覧情報ファイル入力エラーです。ファイルの行数が多い。 ファイルパス = " + stationFilePath + "  登録可能機器数=" + NetworkAdapterContext.GetConfig().ListMaxDisplayRow);
                return false;
            }

            // These sets live for one file and catch repeated station numbers and IPv4 or IPv6
            // addresses among checked rows; rows skipped for an unknown type never reach them.
            HashSet<string> numberSet = new HashSet<string>();
            HashSet<string> ipAddressV4Set = new HashSet<string>();
            HashSet<string> ipAddressV6Set = new HashSet<string>();

            // 先頭行を読み込み済み、2行目からを読み込む
            index = 1;
            for (int i = 1; i < allLines.Length; i++)
            {
                stationListInfo = new StationRecord();
                index++;

                // csv の　","で区切って読み込む
                fields = allLines[i].Split(new string[] { "," }, StringSplitOptions.None);

                // 必要パラメータ数なし場合
                if (9 > fields.Length)
                {
                    // StringSplitOptions.None keeps empty fields, so column positions stay fixed.
                    // A blank line gives one field, and any row with fewer than nine fields
                    // rejects the whole file.
                    Logger.LogWarning("機器一覧情報ファイルにSSCommon.STATION_LIST_FILE_HEADER_COMMA_COUNTが区切りの項目数を満たしていません filePath=" + stationFilePath + " index= " + index);
                    return false;
                }

                stationListInfo.StationData = GetStationModel(fields);

                // The file's type value is compared case-sensitively with each configured
                // ValueInFile, and a row with no match is skipped without failing the read.
                if (NetworkAdapterContext.GetConfig().StationTypes.FirstOrDefault(type => string.Compare(type.ValueInFile, stationListInfo.StationData.StationTypeValueInFile) == 0) == null)
                {
                    Logger.LogInfo("未知のステーションタイプである機器が登録されていました。 : " + stationListInfo.StationData.StationTypeValueInFile + " --> ファイル行=" + index);
                    continue;
                }

                if (!CheckAndKeepStationListInfo(stationListInfo.StationData, stationFilePath, index, ref numberSet, ref ipAddressV4Set, ref ipAddressV6Set))
                {
                    Logger.LogInfo("機器一覧情報ファイル入力エラーです。ファイルの情報エラーがあります。 : " + stationListInfo.StationData.StationTypeValueInFile + " --> ファイル行=" + index);
                    return false;
                }

                stationList.Add(stationListInfo.StationData);
            }

        }
        catch (Exception ex)
        {
            throw new ConfigException("機器一覧情報のロードに失敗しました。ファイルパス=" + stationFilePath, ex);
        }
        return true;
    }

    // 初めの必要パラメータ情報から、機器一覧情報の値設定処理
    private static StationViewModel GetStationModel(string[] fields)
    {
        // The columns map in order: number, name, location, type, IP version, IPv4, IPv6, user ID
        // and password.
        StationViewModel stationListData = new StationViewModel()
        {
            RowMode = StationViewModel.RowEditState.Normal,
            Number = fields[0],
            Name = fields[1],
            Location = fields[2],
            StationTypeValueInFile = fields[3],
            IpVersion = fields[4],
            IpAddressV4 = fields[5],
            IpAddressV6 = fields[6],
            UserId = fields[7],
            Password = fields[8],
        };

        // 10項目目があれば、ステーションタイプとして設定する
        if (9 < fields.Length)
        {
            // A tenth column replaces the type taken from the fourth, so with ten or more fields
            // fields[9] decides the type and any later fields are ignored.
            stationListData.StationTypeValueInFile = fields[9];
        }

        return stationListData;
    }
    // 機器一覧情報を作業用データからデータテーブルのページに設定する必要の値チェック処理
    private static bool CheckAndKeepStationListInfo(StationViewModel stationListData, string stationFilePath, int stationLine, ref HashSet<string> numberSet, ref HashSet<string> ipAddressV4Set, ref HashSet<string> ipAddressV6Set)
    {
        // 機器番号なし状態
        if (string.IsNullOrEmpty(stationListData.Number))
        {
            Logger.LogWarning("機器ファイルにおいて機器番号が未入力です。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
            return false;
        }

        // 機器番号が重複
        if (numberSet.Contains(stationListData.Number))
        {
            Logger.LogWarning("機器ファイルにおいて機器番号が重複しています。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
            return false;
        }
        // The number is recorded before the remaining checks; since any later failure ends the
        // whole read, this cannot wrongly block a later row.
        numberSet.Add(stationListData.Number);

        // 必要事項チェック
        if (!CheckIpVersionAndAddress(stationListData, stationFilePath, stationLine, ref ipAddressV4Set, ref ipAddressV6Set))
        {
            Logger.LogWarning("機器ファイルにおいてIPアドレス情報不正です。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
            return false;
        }

        // ユーザーIDなし
        if (string.IsNullOrEmpty(stationListData.UserId))
        {
            Logger.LogWarning("機器ファイルにおいて自機IDが未入力です。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
            return false;
        }

        // パスワードなし
        if (string.IsNullOrEmpty(stationListData.Password))
        {
            Logger.LogWarning("機器ファイルおいてパスワードが未入力です。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
            return false;
        }

        return true;
    }

    // IPバージョンとアドレスのチェック処理
    private static bool CheckIpVersionAndAddress(StationViewModel stationListData, string stationFilePath, int stationLine, ref HashSet<string> ipAddressV4Set, ref HashSet<string> ipAddressV6Set)
    {
        Logger.LogDebug("開始");
        // IPv4とIPv6のアドレスのどちらも入力されていない
        if (string.IsNullOrEmpty(stationListData.IpAddressV4) && string.IsNullOrEmpty(stationListData.IpAddressV6))
        {
            Logger.LogWarning("機器ファイルにおいてIPアドレスが未入力です。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
            return false;
        }

        // ipバージョンが異常?
        if (!stationListData.IpVersion.Equals("1") && !stationListData.IpVersion.Equals("2"))
        {
            // Reached when IpVersion is anything but exactly "1" or "2". The version is not
            // matched against which addresses are filled in, so either value passes with only one
            // address present.
            Logger.LogWarning("機器ファイルにおいてIPバージョン入力が不正です。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
            return false;
        }

        // ipv4の入力あり
        if (!string.IsNullOrEmpty(stationListData.IpAddressV4))
        {
            // ipv4 IPアドレス形式のチェック
            if (!NetworkValidator.IsSupportedIpAddress(stationListData.IpAddressV4))
            {
                Logger.LogWarning("機器ファイルにおいてIPアドレスが不正です。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
                return false;
            }

            // IPアドレスが重複
            if (ipAddressV4Set.Contains(stationListData.IpAddressV4))
            {
                Logger.LogWarning("機器ファイルにおいてIPv4アドレスが重複しています。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
                return false;
            }
            // Addresses are compared as written, and each is added only after its format and
            // duplicate checks pass.
            ipAddressV4Set.Add(stationListData.IpAddressV4);
        }

        // IPアドレスv6
        if (!string.IsNullOrEmpty(stationListData.IpAddressV6))
        {
            // IPv6 形式のチェック
            if (!NetworkValidator.IsSupportedIpAddress(stationListData.IpAddressV6))
            {
                Logger.LogWarning("機器ファイルにおいてIPアドレスが不正です。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
                return false;
            }

            // IPアドレスが重複
            if (ipAddressV6Set.Contains(stationListData.IpAddressV6))
            {
                Logger.LogWarning("機器ファイルにおいてIPv6アドレスが重複しています。 filePath=" + stationFilePath + " 入力された行=" + stationLine);
                return false;
            }
            ipAddressV6Set.Add(stationListData.IpAddressV6);
        }

        Logger.LogDebug("終了");

        return true;
    }

    // ファイルから読み込み用情報
    private sealed class StationRecord
    {
        // 機器一覧情報
        public StationViewModel StationData;
    }
}
