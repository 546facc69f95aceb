/*
 * Static helpers for the networking layer. They cover local, interface and external IP lookup,
 * multicast group addresses, free TCP port search, and stripping of packet delimiters. They also
 * code the encryption and compression pair as one byte, split a three-digit value into two bytes,
 * and read and write integers big-endian at a buffer offset. SplitValue/JoinValue and
 * GetTypeByte/ParseTypeByte are pairs whose encodings must stay in step. Shared state is kept in
 * static fields, including two scratch strings that SplitValue writes.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using EVLETIX.Net.Enum;
using System.Collections.Generic;
using System.Linq;

namespace EVLETIX.Net.Core
{
    internal static class NetHelper
    {
        internal static int ENCPRE_KEY_SIZE;
        internal static int m_nLastBindPort;
        internal static int ZU000000332;
        /// <summary>
        /// Returns the PONG_PACKET array itself, so a write through either name changes both.
        /// </summary>
        internal static byte[] PongMsg { get { return PONG_PACKET; } }
        /// <summary>
        /// Forwarding aliases: the three IP getters below all return GetLocalIP's result, and
        /// GetOptCodeEncryptionLevel is ParseTypeByte.
        /// </summary>
        internal static bool EscapeDelimiters(ref string data) { return ReplaceReserved(ref data); }
        internal static string GetLocalMachineIP(IPVersion ipv) { return GetLocalIP(ipv); }
        internal static string GetMachineIP(IPVersion ipv) { return GetLocalIP(ipv); }
        internal static string GetAnyIP(IPVersion ipv) { return GetLocalIP(ipv); }
        internal static void GetOptCodeEncryptionLevel(byte typeByte, out EncryptionType et, out CompressionType ct) { ParseTypeByte(typeByte, out et, out ct); }
        /// <summary>IPv4 address of the named network interface; the local IP when no interface of that name has one.</summary>
        internal static string GetInterfaceIP(string interfaceName)
        {
            // Returns the first IPv4 unicast address of a matching interface and passes over
            // interfaces that have only IPv6 addresses.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.Name != interfaceName) continue;
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                    if (ua.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) return ua.Address.ToString();
            }
            return GetLocalIP(IPVersion.IPv4);
        }
        /// <summary>
        /// Replaces every ':', '|', '[' and ']' with '?' and returns true if anything changed;
        /// "a|b" becomes "a?b" and true. Brackets and pipes are the framing characters seen in
        /// PING_PACKET. data must not be null.
        /// </summary>
        internal static bool ReplaceReserved(ref string data)
        {
            bool pass = false;
            if (data.Contains(":")) { data = data.Replace(":", "?"); pass = true; }
            if (data.Contains("|")) { data = data.Replace("|", "?"); pass = true; }
            if (data.Contains("[")) { data = data.Replace("[", "?"); pass = true; }
            if (data.Contains("]")) { data = data.Replace("]", "?"); pass = true; }
            return pass;
        }
        /// <summary>
        /// Maps each listed CasterGroup to its group address string; any other value gives an empty
        /// string.
        /// </summary>
        internal static string GetCasterGroupAddress(CasterGroup group)
        {
            if (group == CasterGroup.BROADCAST) return "255.255.255.255";
            else if (group == CasterGroup.IPv4_WORKGROUP) return "224.0.0.1";
            else if (group == CasterGroup.IPv4_ROUTER) return "224.0.0.2";
            else if (group == CasterGroup.IPv4_OSPF) return ("224.0.0.5");
            else if (group == CasterGroup.IPv4_OSPF_ROUTER) return ("224.0.0.6");
            else if (group == CasterGroup.IPv4_RIPV2) return ("224.0.0.9");
            else if (group == CasterGroup.IPv4_EIGRP) return ("224.0.0.10");
            else if (group == CasterGroup.IPv4_VRRP) return ("224.0.0.18");
            else if (group == CasterGroup.IPv4_IGMP) return ("224.0.0.22");
            else if (group == CasterGroup.IPv6_WORKGROUPSEGMENT) return ("ff02::1");
            else if (group == CasterGroup.IPv6_ROUTER) return ("ff02::2");
            else if (group == CasterGroup.IPv6_WORKGROUPSITE) return ("ff05::1");
            else if (group == CasterGroup.IPv6_NIS) return ("ff0x::108");
            else if (group == CasterGroup.IPv6_DHCP) return ("ff05::1:3");
            return "";
        }

        /// <summary>
        /// Returns the first port in [port, port + range) with no active TCP listener; port 5000
        /// with range 3 and 5000 in use gives 5001. If every port is taken or range is 0,
        /// FirstOrDefault yields 0, so 0 means none found. A negative range makes Enumerable.Range
        /// throw. UDP use is not checked.
        /// </summary>
        internal static int GetFreePort(int port, int range)
        {
            int startingPort = port;
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpListeners();
            List<int> portArray = tcpConnInfoArray.Select(p => p.Port).ToList<int>();
            int len = range;
            int port_available = Enumerable.Range(startingPort, len).Where(p2 => !portArray.Contains(p2)).FirstOrDefault();
            return port_available;
        }
        /// <summary>
        /// Builds a dotted string from the bytes of the first address the host name resolves to.
        /// Dots go after the first three bytes only, so a four-byte address gives a.b.c.d. Any
        /// other IPVersion gives an empty string.
        /// </summary>
        internal static string GetLocalIP(IPVersion ipv)
        {
            if (ipv == IPVersion.IPv4)
            {
                string IPv4 = "";
                string strHostName = Dns.GetHostName();
                IPHostEntry ipEntry = Dns.GetHostByName(strHostName);
                IPAddress[] addr = ipEntry.AddressList;
                byte[] addressBytes = addr[0].GetAddressBytes();
                for (int i = 0; i < addressBytes.Length; i++) { IPv4 += addressBytes[i].ToString(); if (i < 3) IPv4 += "."; }
                return IPv4;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Fetches the page at url and extracts an address from its body with parsing fixed for
        /// each recognised service. A failure to open, an unrecognised url or a parse that finds
        /// too little gives "Unknown".
        /// </summary>
        internal static string GetExternalIP(string url)
        {
            WebClient client = new WebClient();
            Stream stream = null;
            StreamReader reader = null;
            client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR1.0.3705;)");
            string externalIP = "Unknown";
            bool valid = false;
            try
            {
                stream = client.OpenRead(url);
                reader = new StreamReader(stream);
            }
            catch { valid = true; }

            // valid becomes true only when opening throws, so the body is parsed only while it
            // stays false.
            if (!valid)
            {
                externalIP = reader.ReadToEnd();
                if (url == "http://checkip.dyndns.org/")
                {
                    // First service: takes the 16 characters after the first colon, then cuts at
                    // the first '<' if it lies past position 1.
                    int index = externalIP.IndexOf(":");
                    if (!(index > 0)) { externalIP = "Unknown"; }
                    else
                    {
                        externalIP = externalIP.Substring(index + 1, 16);
                        index = externalIP.IndexOf("<");
                        if (index > 1) { externalIP = externalIP.Substring(0, index); }
                    }
                }
                else if (url == "http://www.canyouseeme.org/")
                {
                    // Second service: the address is the 24th '<'-separated piece minus its first
                    // two characters. Fewer than 24 pieces, or a failing Substring, gives
                    // "Unknown".
                    string[] all = externalIP.Split(new char[] { '<' });
                    if (all.Length < 24) { externalIP = "Unknown"; }
                    else
                    {
                        try { externalIP = all[23].Substring(2, all[23].Length - 2); }
                        catch { externalIP = "Unknown"; }
                    }
                    all = null;
                }
                else if (url == "http://whatsmyip.org/") { }
                else { externalIP = "Unknown"; }
            }
            else { externalIP = "Unknown"; }
            // Both stay null when opening failed, so each close is guarded.
            if (stream != null)
            {
                stream.Close();
                stream.Dispose();
                stream = null;
            }
            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
                reader = null;
            }
            return externalIP;
        }
        /// <summary>
        /// Same steps as GetLocalIP.
        /// </summary>
        internal static string GetHostIP(IPVersion ipv)
        {
            if (ipv == IPVersion.IPv4)
            {
                string strHostName = System.Net.Dns.GetHostName();
                IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName);
                IPAddress[] addr = ipEntry.AddressList;
                byte[] addressBytes = addr[0].GetAddressBytes();
                string ipaddr = "";
                for (int i = 0; i < addressBytes.Length; i++) { ipaddr += addressBytes[i].ToString(); if (i < 3) ipaddr += "."; }
                return ipaddr;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Joins elements in order up to and including the first one that is exactly "]"; if no
        /// element is, all are joined. {"[A","|B","]","C"} gives "[A|B]".
        /// </summary>
        internal static string JoinUntilEnd(ref string[] lines)
        {
            string full = "";
            for (int i = 0; i < lines.Length; i++)
            {
                full += lines[i];
                if (lines[i] == "]") break;
            }
            return full;
        }
        /// <summary>
        /// Splits ms into two bytes. s1 holds the first two digits of its three-digit form, and s2
        /// holds the last digit with a tens digit of 1 for negative or 2 otherwise. 123 gives s1 12
        /// and s2 23. -45 formats as "-045" and gives s1 4 and s2 15. Values from -999 to 999
        /// round-trip through JoinValue.
        /// </summary>
        internal static void SplitValue(ref int ms, ref byte s1, ref byte s2)
        {
            s1 = 0; s2 = 0;
            valueText = ms.ToString("D3");
            if (ms < 0) partText = valueText.Substring(1, 1) + valueText.Substring(2, 1);
            else partText = valueText.Substring(0, 1) + valueText.Substring(1, 1);
            s1 = byte.Parse(partText);
            if (ms < 0) partText = "1" + valueText.Substring(3, 1);
            else partText = "2" + valueText.Substring(2, 1);
            s2 = byte.Parse(partText);
        }
        /// <summary>
        /// Reverses SplitValue, where a leading '1' in s2 marks a negative value. s1 12 with s2 23
        /// gives "123", which is 123. s1 4 with s2 15 gives "-045", which is -45.
        /// </summary>
        internal static int JoinValue(ref byte s1, ref byte s2)
        {
            string first = s1.ToString("D2"); string second = s2.ToString();
            string full = "-";
            if (second[0] == '1')
            {
                full = "-" + first.Substring(0, 1) + first.Substring(1, 1) + second.Substring(1, 1);
                return int.Parse(full);
            }
            else
            {
                full = first[0].ToString() + first[1].ToString() + second[1].ToString();
                return int.Parse(full);
            }
        }
        /// <summary>
        /// Encryption alone codes as 1 to 5, and compression alone as 6 for GZIP or 7 for LZIP.
        /// Both together give the encryption's tens value plus 1 for GZIP or 2 for LZIP, so RSA
        /// with GZIP gives 40 + 1 = 41. Neither, or an unmatched value in a single-option branch,
        /// gives 48.
        /// </summary>
        internal static byte GetTypeByte(EncryptionType et, CompressionType ct)
        {
            if (ct == CompressionType.None && et == EncryptionType.None) return 48;
            else if (ct == CompressionType.None && et != EncryptionType.None)
            {
                if (et == EncryptionType.RIJNDAEL) return 1;
                else if (et == EncryptionType.TDSE) return 2;
                else if (et == EncryptionType.ASE) return 3;
                else if (et == EncryptionType.RSA) return 4;
                else if (et == EncryptionType.SHA512) return 5;
            }
            else if (et == EncryptionType.None && ct != CompressionType.None)
            {
                if (ct == CompressionType.GZIP) return 6;
                else if (ct == CompressionType.LZIP) return 7;
            }
            else if (et != EncryptionType.None && ct != CompressionType.None)
            {
                byte returnbyte = 48;
                if (et == EncryptionType.RIJNDAEL) returnbyte = 10;
                else if (et == EncryptionType.TDSE) returnbyte = 20;
                else if (et == EncryptionType.ASE) returnbyte = 30;
                else if (et == EncryptionType.RSA) returnbyte = 40;
                else if (et == EncryptionType.SHA512) returnbyte = 50;

                if (ct == CompressionType.GZIP) returnbyte++;
                else if (ct == CompressionType.LZIP) returnbyte += 2;
                return returnbyte;
            }
            return 48;
        }
        /// <summary>
        /// Inverts GetTypeByte by testing tens bands from the highest down. 41 is above 40, so RSA,
        /// and not above 41, so GZIP; 22 gives TDSE with LZIP. Bytes 1 to 7 are the single-option
        /// codes, while 48 or an unmatched low byte leaves both None.
        /// </summary>
        internal static void ParseTypeByte(byte typeByte, out EncryptionType et, out CompressionType ct)
        {
            ct = CompressionType.None;
            et = EncryptionType.None;
            if (typeByte == 48) return;
            if (typeByte > 50)
            {
                et = EncryptionType.SHA512;
                if (typeByte > 51) ct = CompressionType.LZIP;
                else ct = CompressionType.GZIP;
            }
            else if (typeByte > 40)
            {
                et = EncryptionType.RSA;
                if (typeByte > 41) ct = CompressionType.LZIP;
                else ct = CompressionType.GZIP;
            }
            else if (typeByte > 30)
            {
                et = EncryptionType.ASE;
                if (typeByte > 31) ct = CompressionType.LZIP;
                else ct = CompressionType.GZIP;
            }
            else if (typeByte > 20)
            {
                et = EncryptionType.TDSE;
                if (typeByte > 21) ct = CompressionType.LZIP;
                else ct = CompressionType.GZIP;
            }
            else if (typeByte > 10)
            {
                et = EncryptionType.RIJNDAEL;
                if (typeByte > 11) ct = CompressionType.LZIP;
                else ct = CompressionType.GZIP;
            }
            else
            {
                et = EncryptionType.None;
                if (typeByte == 7) ct = CompressionType.LZIP;
                else if (typeByte == 6) ct = CompressionType.GZIP;
                else
                {
                    ct = CompressionType.None;
                    if (typeByte == 5) et = EncryptionType.SHA512;
                    else if (typeByte == 4) et = EncryptionType.RSA;
                    else if (typeByte == 3) et = EncryptionType.ASE;
                    else if (typeByte == 2) et = EncryptionType.TDSE;
                    else if (typeByte == 1) et = EncryptionType.RIJNDAEL;
                }
            }
        }
        /// <summary>
        /// Byte widths of the value types the Read and Write helpers below handle.
        /// </summary>
        internal static int SIZE_BOOL = 1;
        internal static int SIZE_BYTE = 1;
        internal static int SIZE_SHORT = 2;
        internal static int SIZE_INT = 4;
        internal static int SIZE_UINT = 4;
        internal static int SIZE_FLOAT = 4;
        internal static int SIZE_LONG = 8;
        /// <summary>
        /// Fixed ping and pong packets, encoded once when the static fields are initialised.
        /// </summary>
        internal static byte[] PING_PACKET = Encoding.UTF8.GetBytes("[BEGCPIN|0|0|CPINEND]".ToCharArray());
        internal static byte[] PONG_PACKET = Encoding.UTF8.GetBytes("[BEGCPON|0|0|CPONEND]".ToCharArray());
        /// <summary>
        /// Tick count read once, when the static fields are initialised.
        /// </summary>
        internal static int START_TICK = Environment.TickCount;
        // true while the tick count has not yet reached dueTick, which lies at most span ticks ahead (holds across the tick count's wrap)
        internal static bool IsBeforeTick(int dueTick, int now, int span) { int wait = unchecked(dueTick - now); return 0 < wait && wait <= span; }
        internal static int TIMEOUT_MS = 4000;
        /// <summary>
        /// Scratch strings written by every SplitValue call.
        /// </summary>
        private static string valueText = "", partText = "";
        internal static bool IS_LITTLE_ENDIAN = BitConverter.IsLittleEndian;
        internal static int PREFIX_SIZE = 2;

        internal static void WriteBool(bool value, byte[] buffer, int offset) { if (value) buffer[offset] = 1; else buffer[offset] = 0; }
        /// <summary>
        /// The integer writers and readers are big-endian, most significant byte first.
        /// WriteInt32(0x01020304) stores 01 02 03 04 from offset, and ReadInt32 shifts them back in
        /// the same order. The buffer must hold the full width from offset.
        /// </summary>
        internal static void WriteInt32(int value, byte[] buffer, int offset) { for (int i = 0; i < 4; i++) buffer[offset + i] = (byte)((0xFF) & (value >> ((3 - i) * 8))); }
        internal static void WriteUInt32(uint value, byte[] buffer, int offset) { for (int i = 0; i < 4; i++) buffer[offset + i] = (byte)((0xFF) & (value >> ((3 - i) * 8))); }
        internal static void WriteInt16(short value, byte[] buffer, int offset) { buffer[offset] = (byte)((0xFF) & (value >> 8)); buffer[offset + 1] = (byte)((0xFF) & value); }
        internal static void WriteUInt16(ushort value, byte[] buffer, int offset) { buffer[offset] = (byte)((0xFF) & (value >> 8)); buffer[offset + 1] = (byte)((0xFF) & value); }
        /// <summary>
        /// Unlike the integer writers, float bytes follow the host's byte order through
        /// BitConverter, and ReadSingle reads them the same way, so both ends need the same byte
        /// order.
        /// </summary>
        internal static void WriteSingle(float value, byte[] buffer, int offset)
        {
            byte[] rval = BitConverter.GetBytes(value);
            Array.Copy(rval, 0, buffer, offset, 4);
        }
        internal static void WriteInt64(long value, byte[] buffer, int offset) { for (int i = 0; i < 8; i++) buffer[i + offset] = (byte)((0xFFL) & (value >> ((7 - i) * 8))); }
        internal static void WriteUInt64(ulong value, byte[] buffer, int offset) { for (int i = 0; i < 8; i++) buffer[i + offset] = (byte)((0xFFuL) & (value >> ((7 - i) * 8))); }
        internal static bool ReadBool(byte[] buffer, int offset) { return buffer[offset] > 0; }
        internal static int ReadInt32(byte[] buffer, int offset) { int rval = 0; for (int i = 0; i < 4; i++) rval = (rval << 8) | buffer[i + offset]; return rval; }
        internal static uint ReadUInt32(byte[] buffer, int offset) { uint rval = 0; for (int i = 0; i < 4; i++) rval = (rval << 8) | buffer[i + offset]; return rval; }
        internal static long ReadInt64(byte[] buffer, int offset) { long rval = 0; for (int i = 0; i < 8; i++) rval = (rval << 8) | buffer[i + offset]; return rval; }
        internal static ulong ReadUInt64(byte[] buffer, int offset) { ulong rval = 0; for (int i = 0; i < 8; i++) rval = (rval << 8) | buffer[i + offset]; return rval; }
        /// <summary>
        /// Shifts the high byte up before the cast, so bytes FF FE read as -2 as a short and 65534
        /// as a ushort.
        /// </summary>
        internal static short ReadInt16(byte[] buffer, int offset) { return (short)((buffer[offset] << 8) | buffer[offset + 1]); }
        internal static ushort ReadUInt16(byte[] buffer, int offset) { return (ushort)((buffer[offset] << 8) | buffer[offset + 1]); }
        internal static float ReadSingle(byte[] buffer, int offset) { return BitConverter.ToSingle(buffer, offset); }
    } // end of 'NetHelper' class declaration
} // end of namespace
