// Stand-in for the maker's station-communication library (SupportTool): the settings the program
// hands to it at start.
namespace SupportTool.ConfigFiles.MainDataList
{
    public static class SupportData
    {
        public static int iUDPPortNumber;
        public static int iTCPPortNumber;
        public static string IPv6MulticastAddress;
        public static int iSocketKeepAliveTime;
        public static int iSocketKeepAliveInterval;
        public static int iGetWaitTcpTransmissionTime;
        public static int iGetWaitFtpConnectionTime;
        public static int iGetWaitWarningConfirmTime;
        public static double dSftpKeepAliveInterval;
        public static bool bWriteLog;
        public static bool bInfoWriteLog;
        public static bool bDebugWriteLog;
        public static bool bCommunicationWriteLog;
        public static bool bResponseWriteLog;
    }
}

namespace SupportTool.Properties
{
    // The library's own messages.
    public static class Resources
    {
        public static string ConfigMGLoadErrorInformation => "The settings could not be handed to the communication library.";

        public static string NotSupportModelInformation => "A station of an unsupported model answered the search.";
    }
}
