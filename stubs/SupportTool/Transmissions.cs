// Stand-in for the maker's station-communication library (SupportTool), which cannot be had here.
// Messages are plain UTF-8 text, comma-separated fields with the command name first; a reply is
// one such line. UDP broadcast search, TCP request and reply, and SFTP upload (SSH.NET) are real;
// when nothing answers, the calls report failure.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Renci.SshNet;
using SupportTool.Commons;
using SupportTool.ConfigFiles.MainDataList;

namespace SupportTool.Transmissions
{
    public static class TransConst
    {
        public enum MessageType
        {
            FTP_GET_CMD,
            STATION_WARNING_CMD
        }
    }

    public class NetworkCommon
    {
        // The reply field a station sends when it accepts a command.
        internal const string ACCEPTED = "OK";

        private const int RETRY_COUNT = 3;

        public static UdpClient m_UDPClient;

        public static volatile bool TimeOut;

        public static string IpVersion;

        internal static byte[] CreateMsg(params string[] fields)
        {
            return Encoding.UTF8.GetBytes(string.Join(",", fields) + "\n");
        }

        public byte[] CreateTermSearchMsg()
        {
            return CreateMsg("TERM_SEARCH");
        }

        public byte[] CreateFtpGetMsg(string number, string user, string password)
        {
            return CreateMsg("FTP_GET", number, user, password);
        }

        public byte[] CreateWarningConfirmMsg(string number, string user, string password)
        {
            return CreateMsg("STATION_WARNING", number, user, password);
        }

        // Sends from the adapter's IPv4 address to the broadcast address or, when the adapter has
        // no IPv4 address, from its IPv6 address to the configured multicast group.
        public static void SendUdpBroadcast(byte[] msg, string ipv4, string ipv6, int port, int waitMs, string mac)
        {
            IPEndPoint target;
            if (!string.IsNullOrEmpty(ipv4))
            {
                m_UDPClient = new UdpClient(new IPEndPoint(IPAddress.Parse(ipv4), 0)) { EnableBroadcast = true };
                target = new IPEndPoint(IPAddress.Broadcast, port);
            }
            else
            {
                IPAddress local = IPAddress.Parse(ipv6);
                IPAddress group = IPAddress.Parse(SupportData.IPv6MulticastAddress);
                group.ScopeId = local.ScopeId;
                m_UDPClient = new UdpClient(new IPEndPoint(local, 0));
                target = new IPEndPoint(group, port);
            }

            if (SupportData.bCommunicationWriteLog)
            {
                SSCommon.WriteLog("[SEND] " + Encoding.UTF8.GetString(msg).Trim() + " -> " + target);
            }
            m_UDPClient.Send(msg, msg.Length, target);
        }

        // Returns at once; a background thread stores each reply under the next index until
        // waitMs has passed or the search is closed, then sets TimeOut.
        public void ReceiveUDPBroadcastSearch(int port, int waitMs)
        {
            UdpClient client = m_UDPClient;
            DateTime end = DateTime.Now.AddMilliseconds(waitMs);
            new Thread(() =>
            {
                try
                {
                    while (DateTime.Now < end)
                    {
                        client.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                        IPEndPoint from = null;
                        string reply = Encoding.UTF8.GetString(client.Receive(ref from)).Trim();
                        if (SupportData.bResponseWriteLog)
                        {
                            SSCommon.WriteLog("[RECV] " + reply + " <- " + from);
                        }
                        MainDataList.TerminalSearchRecieve[SSCommon.TerminalCount] = reply;
                        SSCommon.TerminalCount++;
                    }
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    // The wait ran out or the search was closed.
                }
                finally
                {
                    TimeOut = true;
                }
            })
            { IsBackground = true }.Start();
        }

        public void CloseUDPBroadcastSearch()
        {
            m_UDPClient?.Close();
        }

        public bool IsSendRecieveTcpMsg(string ip, byte[] msg, TransConst.MessageType type, ref string[] reply, string transMode, int retry)
        {
            int timeout = type == TransConst.MessageType.STATION_WARNING_CMD ? SupportData.iGetWaitWarningConfirmTime : SupportData.iGetWaitTcpTransmissionTime;
            for (int i = 0; i < Math.Max(1, retry) && !SSCommon.IsProcessCancel; i++)
            {
                string[] fields = Exchange(ip, msg, timeout);
                if (fields != null)
                {
                    reply = fields;
                    return true;
                }
            }
            return false;
        }

        public bool IsSendRecieveTcpMsgRetry(string ip, byte[] msg, TransConst.MessageType type, string text, ref string[] reply, string transMode)
        {
            SSCommon.WriteLog("[INFO] " + text + " " + type + " -> " + ip);
            return IsSendRecieveTcpMsg(ip, msg, type, ref reply, transMode, RETRY_COUNT);
        }

        // Sends one message to the station's TCP port and reads its one-line reply; null when the
        // station cannot be reached or does not answer in time.
        internal static string[] Exchange(string ip, byte[] msg, int timeout)
        {
            try
            {
                IPAddress address = IPAddress.Parse(ip);
                using (var client = new TcpClient(address.AddressFamily) { SendTimeout = timeout, ReceiveTimeout = timeout })
                {
                    if (!client.ConnectAsync(address, SupportData.iTCPPortNumber).Wait(timeout))
                    {
                        SSCommon.WriteLog("[WARN] no connection to " + ip);
                        return null;
                    }

                    NetworkStream stream = client.GetStream();
                    if (SupportData.bCommunicationWriteLog)
                    {
                        SSCommon.WriteLog("[SEND] " + Encoding.UTF8.GetString(msg).Split(',')[0].Trim() + " -> " + ip);
                    }
                    stream.Write(msg, 0, msg.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                    string line = new StreamReader(stream, Encoding.UTF8).ReadLine();
                    if (SupportData.bResponseWriteLog)
                    {
                        SSCommon.WriteLog("[RECV] " + (line ?? "(none)").Split(',')[0] + " <- " + ip);
                    }
                    return line?.Split(',');
                }
            }
            catch (Exception ex)
            {
                SSCommon.WriteLog("[WARN] exchange with " + ip + " failed: " + ex.Message);
                return null;
            }
        }
    }

    public class FTPCommon
    {
        private SftpClient client;

        public bool SFTPUploadFile(byte[] data, string fileName, string remoteDir, string user, string password, string ip, string typeKey, byte[] encryptMsg, string transMode)
        {
            try
            {
                var connection = new ConnectionInfo(ip, user, new PasswordAuthenticationMethod(user, password));
                if (SupportData.iGetWaitFtpConnectionTime > 0)
                {
                    connection.Timeout = TimeSpan.FromMilliseconds(SupportData.iGetWaitFtpConnectionTime);
                }
                client = new SftpClient(connection);
                if (SupportData.dSftpKeepAliveInterval > 0)
                {
                    client.KeepAliveInterval = TimeSpan.FromMilliseconds(SupportData.dSftpKeepAliveInterval);
                }
                client.Connect();
                using (var stream = new MemoryStream(data))
                {
                    client.UploadFile(stream, remoteDir.TrimEnd('/') + "/" + fileName);
                }
                return true;
            }
            catch (Exception ex)
            {
                SSCommon.WriteLog("[WARN] SFTP upload of " + fileName + " (" + typeKey + ") to " + ip + " failed: " + ex.Message);
                return false;
            }
        }

        public void Close()
        {
            client?.Dispose();
            client = null;
        }
    }
}
