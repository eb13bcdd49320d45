/*
 * Copies the port, timeout and logging settings from NetworkAdapterContext's configuration into
 * the static MainDataList.SupportData fields one value at a time. Code using that support data
 * then sees the same values, with GetConfig() called afresh for each one.
 */
using System;
using System.Xml.Serialization;
using SupportTool.Commons;

// ファームウェアツールの設定をサポートツールへ反映するクラス
public sealed class SettingsSaver
{
    // 設定情報を反映する
    public static void SaveSettings()
    {
        // The names differ between the two sides: for example, FtpKeepAliveInterval feeds
        // dSftpKeepAliveInterval and SocketKeepAliveTimeout feeds iSocketKeepAliveTime. If one
        // assignment throws, the values already copied stay and the rest keep their old values.
        try
        {
            // UDPポート番号
            SupportTool.ConfigFiles.MainDataList.SupportData.iUDPPortNumber = NetworkAdapterContext.GetConfig().UdpPortNumber;
            // TCPポート番号
            SupportTool.ConfigFiles.MainDataList.SupportData.iTCPPortNumber = NetworkAdapterContext.GetConfig().TcpPortNumber;
            // マルチキャスト設定のIPアドレスv6
            SupportTool.ConfigFiles.MainDataList.SupportData.IPv6MulticastAddress = NetworkAdapterContext.GetConfig().IpV6MulticastAddress;
            // ソケットキープアライブ延長時間
            SupportTool.ConfigFiles.MainDataList.SupportData.iSocketKeepAliveTime = NetworkAdapterContext.GetConfig().SocketKeepAliveTimeout;
            // ソケットキープアライブ通信間隔
            SupportTool.ConfigFiles.MainDataList.SupportData.iSocketKeepAliveInterval = NetworkAdapterContext.GetConfig().SocketKeepAliveInterval;
            // TCP電送待機時間
            SupportTool.ConfigFiles.MainDataList.SupportData.iGetWaitTcpTransmissionTime = NetworkAdapterContext.GetConfig().TcpTransmissionTimeout;
            // FTP接続待機時間
            SupportTool.ConfigFiles.MainDataList.SupportData.iGetWaitFtpConnectionTime = NetworkAdapterContext.GetConfig().FtpConnectionTimeout;
            // 警告の確認の待機時間
            SupportTool.ConfigFiles.MainDataList.SupportData.iGetWaitWarningConfirmTime = NetworkAdapterContext.GetConfig().WarningConfirmTimeout;
            // Sftpデータ保持間隔
            SupportTool.ConfigFiles.MainDataList.SupportData.dSftpKeepAliveInterval = NetworkAdapterContext.GetConfig().FtpKeepAliveInterval;
            // サポートツールログ出力設定
            SupportTool.ConfigFiles.MainDataList.SupportData.bWriteLog = NetworkAdapterContext.GetConfig().WriteLog;
            // サポートツールログ出力設定(Info)
            SupportTool.ConfigFiles.MainDataList.SupportData.bInfoWriteLog = NetworkAdapterContext.GetConfig().WriteInfoLog;
            // サポートツールログ出力設定(Debug)
            SupportTool.ConfigFiles.MainDataList.SupportData.bDebugWriteLog = NetworkAdapterContext.GetConfig().WriteDebugLog;
            // サポートツールログ出力設定(通信-送信)
            SupportTool.ConfigFiles.MainDataList.SupportData.bCommunicationWriteLog = NetworkAdapterContext.GetConfig().WriteCommunicationLog;
            // サポートツールログ出力設定(通信-受信)
            SupportTool.ConfigFiles.MainDataList.SupportData.bResponseWriteLog = NetworkAdapterContext.GetConfig().WriteResponseLog;
        }
        catch (Exception ex)
        {
            // Any failure, including one from GetConfig itself, is rethrown as a ConfigException
            // with the resource message and the original exception as inner exception.
            throw new ConfigException(SupportTool.Properties.Resources.ConfigMGLoadErrorInformation, ex);
        }
    }
}
