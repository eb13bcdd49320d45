// Stand-in for the maker's station-communication library (SupportTool), which cannot be had here.
// Only the members the program calls, written from its callers: a real log file, and station
// commands sent over TCP through NetworkCommon. It simulates no station.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using SupportTool.ConfigFiles.MainDataList;
using SupportTool.Transmissions;

namespace SupportTool.Commons
{
    public static class SSCommon
    {
        private static readonly object logLock = new object();

        public static string g_ProgramDataPath;

        public static string g_ApplicationPath;

        public static bool IsProcessCancel;

        public static int TerminalCount;

        // Appends a time-stamped line to the day's file in the Log folder; [DEBUG] and [INFO]
        // lines are written only when their own switch is on as well.
        public static void WriteLog(string message)
        {
            if (!SupportData.bWriteLog
                || (message.StartsWith("[DEBUG]") && !SupportData.bDebugWriteLog)
                || (message.StartsWith("[INFO]") && !SupportData.bInfoWriteLog))
            {
                return;
            }

            string folder = Path.Combine(g_ProgramDataPath, "Log");
            lock (logLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " " + message + Environment.NewLine, Encoding.UTF8);
            }
        }

        public static string Base64Decode(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }

    // Each command goes to the station over TCP and is accepted when the station answers OK.
    public static class MethodCommon
    {
        public static bool FirmwareUnzip(string typeKey, string fileName, string command, string ip, string user, string password, string transMode)
        {
            return Send(ip, "FIRMWARE_UNZIP", typeKey, fileName, command, user, password);
        }

        public static bool FirmwareUnzipConfirm(string typeKey, string ip, string user, string password, string transMode)
        {
            return Send(ip, "FIRMWARE_UNZIP_CONFIRM", typeKey, user, password);
        }

        public static bool FirmwareUnzipConfirmCancel(string typeKey, string ip, string user, string password, string transMode)
        {
            return Send(ip, "FIRMWARE_UNZIP_CONFIRM_CANCEL", typeKey, user, password);
        }

        public static bool FirmwareUpdate(string typeKey, string ip, string user, string password, string transMode)
        {
            return Send(ip, "FIRMWARE_UPDATE", typeKey, user, password);
        }

        public static bool FirmwareUpdateConfirm(string typeKey, string ip, string user, string password, string transMode)
        {
            return Send(ip, "FIRMWARE_UPDATE_CONFIRM", typeKey, user, password);
        }

        public static bool FirmwareUpdateConfirmCancel(string typeKey, string ip, string user, string password, string transMode)
        {
            return Send(ip, "FIRMWARE_UPDATE_CONFIRM_CANCEL", typeKey, user, password);
        }

        private static bool Send(string ip, params string[] fields)
        {
            string[] reply = NetworkCommon.Exchange(ip, NetworkCommon.CreateMsg(fields), SupportData.iGetWaitTcpTransmissionTime);
            return reply != null && reply.Length > 1 && NetworkCommon.ACCEPTED.Equals(reply[1]);
        }
    }

    // Replies to the station search, keyed by the order they arrived in.
    public static class MainDataList
    {
        public static readonly ConcurrentDictionary<int, string> TerminalSearchRecieve = new ConcurrentDictionary<int, string>();
    }
}
