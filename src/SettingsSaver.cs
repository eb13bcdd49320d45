using System;
using System.Xml.Serialization;
using SupportTool.Commons;

// ファームウェアツールの設定をサポートツールへ反映するクラス
public sealed class SettingsSaver
{
    // 設定情報を反映する
    public static void SaveSettings()
    {
        // Copies the current configuration into the support library's shared settings; every value
        // is overwritten on each call.
        try
        {
            // UDPポート番号
            SupportTool.ConfigFiles.MainDataList.SupportData.iUDPPortNumber = NetworkAdapterContext.GetConfig().UdpPortNumber;
            // TCPポート番号
            SupportTool.ConfigFiles.MainDataList.SupportData.iTCPPortNumber = NetworkAdapterContext.GetConfig().TcpPortNumber;
            // マルチキャスト設定のIPアドレスv6
            SupportTool.ConfigFiles.MainDataList.SupportData.IPv6MulticastAddress = NetworkAdapterContext.GetConfig().IPv6MulticastAddress;
            // ソケットキープアライブ延長時間
            SupportTool.ConfigFiles.MainDataList.SupportData.iSocketKeepAliveTime = NetworkAdapterContext.GetConfig().SocketKeepAliveTime;
            // ソケットキープアライブ通信間隔
            SupportTool.ConfigFiles.MainDataList.SupportData.iSocketKeepAliveInterval = NetworkAdapterContext.GetConfig().SocketKeepAliveInterval;
            // TCP電送待機時間
            SupportTool.ConfigFiles.MainDataList.SupportData.iGetWaitTcpTransmissionTime = NetworkAdapterContext.GetConfig().GetWaitTcpTransmissionTime;
            // FTP接続待機時間
            SupportTool.ConfigFiles.MainDataList.SupportData.iGetWaitFtpConnectionTime = NetworkAdapterContext.GetConfig().GetWaitFtpConnectionTime;
            // 警告の確認の待機時間
            SupportTool.ConfigFiles.MainDataList.SupportData.iGetWaitWarningConfirmTime = NetworkAdapterContext.GetConfig().GetWaitWarningConfirmTime;
            // Sftpデータ保持間隔
            SupportTool.ConfigFiles.MainDataList.SupportData.dSftpKeepAliveInterval = NetworkAdapterContext.GetConfig().SftpKeepAliveInterval;
            // サポートツールログ出力設定
            SupportTool.ConfigFiles.MainDataList.SupportData.bWriteLog = NetworkAdapterContext.GetConfig().EnableLogger;
            // サポートツールログ出力設定(Info)
            SupportTool.ConfigFiles.MainDataList.SupportData.bInfoWriteLog = NetworkAdapterContext.GetConfig().EnableInfoLogger;
            // サポートツールログ出力設定(Debug)
            SupportTool.ConfigFiles.MainDataList.SupportData.bDebugWriteLog = NetworkAdapterContext.GetConfig().EnableDebugLogger;
            // サポートツールログ出力設定(通信-送信)
            SupportTool.ConfigFiles.MainDataList.SupportData.bCommunicationWriteLog = NetworkAdapterContext.GetConfig().EnableCommunicationLogger;
            // サポートツールログ出力設定(通信-受信)
            SupportTool.ConfigFiles.MainDataList.SupportData.bResponseWriteLog = NetworkAdapterContext.GetConfig().EnableResponseLogger;
        }
        catch (Exception ex)
        {
            // Any failure, including a missing configuration, is reported as a configuration load
            // error.
            throw new ConfigException(SupportTool.Properties.Resources.ConfigMGLoadErrorInformation, ex);
        }
    }
}
