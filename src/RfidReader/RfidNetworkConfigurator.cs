/*
 * Finds and configures networked RFID reader boards over two channels: UDP broadcasts on UdpPort
 * and direct TCP commands on TcpPort. Discovery broadcasts a search both to the limited broadcast
 * address and to the directed broadcast of each active IPv4 interface. Each reply is parsed into
 * RfidDeviceInfo and merged so that a board appears once, keyed by MAC when it sent one and by IP
 * otherwise. The UDP set and reset calls name one board by normalized MAC in a pipe-delimited
 * key=value message, then wait for a matching SOLVEREN_SETACK and return its result or TIMEOUT.
 * The TCP calls connect to a known IP, write one command byte plus an optional ASCII payload, and
 * return the trimmed text of one read.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RfidReader
{
    /// <summary>
    /// Holds one board's identity and network settings as strings, exactly as they came from a
    /// discovery or config reply; absent fields stay empty rather than null.
    /// </summary>
    public sealed class RfidDeviceInfo
    {
        public string IpAddress { get; set; } = "";
        public string MacAddress { get; set; } = "";
        public string Version { get; set; } = "";
        public string Model { get; set; } = "";
        public string Mode { get; set; } = ""; // DHCP / STATIC
        public string Active { get; set; } = ""; // dhcp / static
        /// <summary>
        /// True when the board is configured for DHCP but reports static as its active mode, for
        /// example Mode "DHCP" with Active "static"; both comparisons ignore case.
        /// </summary>
        public bool IsDhcpFallbackToStatic =>
            string.Equals(Mode, "DHCP", StringComparison.OrdinalIgnoreCase) &&
            string.Equals(Active, "static", StringComparison.OrdinalIgnoreCase);
        public string DeviceName { get; set; } = "";
        public string Id { get; set; } = "";
        public string Subnet { get; set; } = "";
        public string Gateway { get; set; } = "";
        public string Dns { get; set; } = "";
        public string Dns2 { get; set; } = "";
        public int HeartbeatSec { get; set; }
    }

    public static class RfidNetworkConfigurator
    {
        public const int UdpPort = 55550;
        public const int TcpPort = 55555;

        public static Dictionary<string, string> ParseFields(string message)
        {
            // Keys are case-insensitive, so "MAC=..." and "mac=..." land on the same entry, and a
            // later duplicate key overwrites the earlier one.
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(message)) return d;
            foreach (string part in message.Split('|'))
            {
                // The split is at the first '=', so a value may itself contain '='; for "a=1|b= x
                // |=z|c", only a and b are kept, because "=z" has an empty key and "c" has no '='.
                int eq = part.IndexOf('=');
                if (eq <= 0) continue;
                string key = part.Substring(0, eq).Trim();
                string val = part.Substring(eq + 1).Trim();
                if (key.Length > 0) d[key] = val;
            }
            return d;
        }

        public static string GetField(Dictionary<string, string> fields, string key, string def = "")
        {
            string v;
            return fields != null && fields.TryGetValue(key, out v) ? v : def;
        }

        /// <summary>
        /// Keeps only hex digits, upper-cased, so "aa:bb:cc:dd:ee:ff" and "AA-BB-CC-DD-EE-FF" both
        /// become "AABBCCDDEEFF"; input shorter than 12 digits is returned as it is, not padded.
        /// </summary>
        public static string NormalizeMac(string mac)
        {
            if (string.IsNullOrEmpty(mac)) return "";
            var sb = new StringBuilder(12);
            foreach (char c in mac)
                if (Uri.IsHexDigit(c)) sb.Append(char.ToUpperInvariant(c));
            string s = sb.ToString();
            if (s.Length > 12) s = s.Substring(0, 12);
            return s;
        }

        public static async Task<List<RfidDeviceInfo>> DiscoverAsync(int listenMs = 5000, CancellationToken cancellationToken = default(CancellationToken))
        {
            var devices = new Dictionary<string, RfidDeviceInfo>(StringComparer.OrdinalIgnoreCase);
            using (var udp = new UdpClient())
            {
                // Binding UdpPort lets replies sent to that port on this host reach this socket;
                // ReuseAddress allows the bind while another socket that also sets it holds the
                // port.
                udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udp.EnableBroadcast = true;
                udp.Client.Bind(new IPEndPoint(IPAddress.Any, UdpPort));

                SendBroadcast(udp, Encoding.ASCII.GetBytes("SOLVEREN_SEARCH"));

                DateTime end = DateTime.UtcNow.AddMilliseconds(listenMs);
                Task<UdpReceiveResult> receiveTask = null;
                // Replies are gathered until listenMs passes or cancellation is requested; the
                // list is built from the merged dictionary, so a board that answers several
                // broadcasts appears once.
                while (DateTime.UtcNow < end && !cancellationToken.IsCancellationRequested)
                {
                    // A pending receive is kept across iterations and only replaced after it
                    // completes, so waking up on the 500 ms delay never drops a datagram that is
                    // still in flight.
                    if (receiveTask == null) receiveTask = udp.ReceiveAsync();
                    int remaining = (int)Math.Max(1, (end - DateTime.UtcNow).TotalMilliseconds);
                    // When the token is cancelled, the delay finishes at once, WhenAny returns it,
                    // and the loop test then ends the wait.
                    var delayTask = Task.Delay(Math.Min(500, remaining), cancellationToken);
                    var completed = await Task.WhenAny(receiveTask, delayTask);
                    if (completed != receiveTask) continue;

                    UdpReceiveResult result;
                    try { result = receiveTask.Result; }
                    catch { receiveTask = null; continue; }
                    receiveTask = null;

                    string message = Encoding.ASCII.GetString(result.Buffer).Trim();
                    RfidDeviceInfo info = ParseDiscoveryMessage(message, result.RemoteEndPoint.Address);
                    MergeDevice(devices, info);
                }

                return new List<RfidDeviceInfo>(devices.Values);
            }
        }

        // Broadcasts SOLVEREN_SEARCH (optionally filtered by mac=) without blocking.
        public static void SendSearch(UdpClient udp, string targetMac = null)
        {
            // A null client sends nothing; a blank or non-hex targetMac sends the plain search
            // with no mac= filter.
            if (udp == null) return;
            string msg = "SOLVEREN_SEARCH";
            string mac = NormalizeMac(targetMac);
            if (!string.IsNullOrEmpty(mac)) msg += "|mac=" + mac;
            SendBroadcast(udp, Encoding.ASCII.GetBytes(msg));
        }

        // Parses SOLVEREN_INFO (UDP discovery) and CFG (TCP config reply),
        // into the same RfidDeviceInfo shape. Returns null if raw isn't a recognized response.
        public static RfidDeviceInfo ParseDeviceInfo(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return null;
            // Trailing CR/LF and spaces are removed before the head check, so a line-terminated
            // TCP reply parses the same as a UDP datagram.
            string trimmed = raw.Trim().TrimEnd('\r', '\n').Trim();
            int pipe = trimmed.IndexOf('|');
            // A pipe at index 0, or no pipe at all, means there is no head, so a bare "CFG"
            // returns null.
            if (pipe <= 0) return null;

            string head = trimmed.Substring(0, pipe);
            if (!head.Equals("SOLVEREN_INFO", StringComparison.OrdinalIgnoreCase) &&
                !head.Equals("CFG", StringComparison.OrdinalIgnoreCase))
                return null;

            var f = ParseFields(trimmed.Substring(pipe + 1));
            // A missing or non-numeric hb field leaves HeartbeatSec at 0.
            int.TryParse(GetField(f, "hb", "0"), out int hb);

            // Mode is "DHCP" only when the dhcp field is exactly "1"; a missing field or any other
            // value gives "STATIC", while Active is copied raw.
            return new RfidDeviceInfo
            {
                MacAddress = NormalizeMac(GetField(f, "mac", "")),
                IpAddress = GetField(f, "ip", ""),
                Subnet = GetField(f, "sn", ""),
                Gateway = GetField(f, "gw", ""),
                Dns = GetField(f, "dns", ""),
                Dns2 = GetField(f, "dns2", ""),
                Mode = GetField(f, "dhcp", "0") == "1" ? "DHCP" : "STATIC",
                Active = GetField(f, "active", ""),
                DeviceName = GetField(f, "name", ""),
                Id = GetField(f, "id", ""),
                Version = GetField(f, "ver", ""),
                Model = GetField(f, "model", ""),
                HeartbeatSec = hb
            };
        }

        // Accepts both legacy RFID_DEVICE and the new SOLVEREN_INFO (which also carries MAC).
        public static RfidDeviceInfo ParseDiscoveryMessage(string message, IPAddress remote)
        {
            if (string.IsNullOrEmpty(message)) return null;

            // The prefix test also admits heads such as "SOLVEREN_INFOX"; ParseDeviceInfo then
            // rejects them and null is returned.
            if (message.StartsWith("SOLVEREN_INFO", StringComparison.OrdinalIgnoreCase))
            {
                var info = ParseDeviceInfo(message);
                // When the reply carries no ip field, the sender's address is used, so the entry
                // can still be merged and reached later.
                if (info != null && string.IsNullOrEmpty(info.IpAddress))
                    info.IpAddress = remote?.ToString() ?? "";
                return info;
            }

            if (message.StartsWith("RFID_DEVICE:", StringComparison.OrdinalIgnoreCase))
            {
                // The legacy form is RFID_DEVICE:name:ip, where parts[0] is the tag; such an entry
                // has no MAC and can only be keyed by IP.
                string[] parts = message.Split(':');
                return new RfidDeviceInfo
                {
                    DeviceName = parts.Length > 1 ? parts[1] : "",
                    IpAddress = parts.Length > 2 ? parts[2] : remote?.ToString() ?? "",
                };
            }

            return null;
        }

        /// <summary>
        /// MAC and IP strings share one case-insensitive key space; an entry with no MAC and no IP
        /// is dropped.
        /// </summary>
        private static void MergeDevice(Dictionary<string, RfidDeviceInfo> devices, RfidDeviceInfo info)
        {
            if (info == null) return;
            bool hasMac = !string.IsNullOrEmpty(info.MacAddress);

            // Prefer keying by MAC now. Remove the older IP-keyed duplicate.
            if (hasMac)
            {
                if (!string.IsNullOrEmpty(info.IpAddress) &&
                    devices.TryGetValue(info.IpAddress, out RfidDeviceInfo oldIpKeyed) &&
                    string.IsNullOrEmpty(oldIpKeyed.MacAddress))
                {
                    devices.Remove(info.IpAddress);
                }
                devices[info.MacAddress] = info;
            }
            else
            {
                // In the reverse order, a MAC-less reply whose IP matches an entry that already
                // has a MAC is ignored, so the richer entry is kept.
                foreach (var establishedDevice in devices.Values)
                    if (!string.IsNullOrEmpty(establishedDevice.MacAddress) && establishedDevice.IpAddress == info.IpAddress)
                        return;
                // The first MAC-less reply for an IP wins; later ones for the same IP do not
                // replace it.
                if (!string.IsNullOrEmpty(info.IpAddress) && !devices.ContainsKey(info.IpAddress))
                    devices[info.IpAddress] = info;
            }
        }

        // Configure one board by MAC and wait for SOLVEREN_SETACK.
        public static Task<string> SetStaticViaUdpAsync(
            string targetMac, string ip, string subnet, string gateway, string dns1, string dns2,
            string deviceName, string id, string configKey = "", int waitAckMs = 4000)
        {
            string mac = NormalizeMac(targetMac);
            if (string.IsNullOrWhiteSpace(dns2)) dns2 = "0.0.0.0";

            var sb = new StringBuilder();
            sb.Append("SOLVEREN_SET|mac=").Append(mac);
            sb.Append("|dhcp=0");
            // Each value passes through SafeText, so a name like "Dock|A" is sent as "Dock_A"
            // instead of opening a new field.
            sb.Append("|ip=").Append(SafeText(ip));
            sb.Append("|sn=").Append(SafeText(subnet));
            sb.Append("|gw=").Append(SafeText(gateway));
            sb.Append("|dns=").Append(SafeText(dns1));
            sb.Append("|dns2=").Append(SafeText(dns2));
            sb.Append("|name=").Append(SafeText(deviceName));
            sb.Append("|id=").Append(SafeText(NormalizeId(id)));
            AppendKey(sb, configKey);

            // The normalized MAC is passed as well, so only an ack from this board ends the wait.
            return SendUdpAndWaitAckAsync(sb.ToString(), mac, waitAckMs);
        }

        public static Task<string> SetDhcpViaUdpAsync(
            string targetMac, string deviceName, string id, string configKey = "", int waitAckMs = 4000)
        {
            // Only name and id are sent with dhcp=1; address fields are left out.
            string mac = NormalizeMac(targetMac);
            var sb = new StringBuilder();
            sb.Append("SOLVEREN_SET|mac=").Append(mac);
            sb.Append("|dhcp=1");
            sb.Append("|name=").Append(SafeText(deviceName));
            sb.Append("|id=").Append(SafeText(NormalizeId(id)));
            AppendKey(sb, configKey);

            return SendUdpAndWaitAckAsync(sb.ToString(), mac, waitAckMs);
        }

        // Soft reboot one board by MAC.
        public static Task<string> ResetViaUdpAsync(string targetMac, string configKey = "", int waitAckMs = 4000)
        {
            string mac = NormalizeMac(targetMac);
            var sb = new StringBuilder();
            // The key, when non-blank, is the only field after the MAC.
            sb.Append("SOLVEREN_RESET|mac=").Append(mac);
            AppendKey(sb, configKey);
            return SendUdpAndWaitAckAsync(sb.ToString(), mac, waitAckMs);
        }

        /// <summary>
        /// Sends one broadcast, then reads datagrams until a SOLVEREN_SETACK arrives from the
        /// target MAC or waitAckMs runs out; other traffic on the port, such as search replies, is
        /// skipped.
        /// </summary>
        private static async Task<string> SendUdpAndWaitAckAsync(string message, string targetMac, int waitAckMs)
        {
            var data = Encoding.ASCII.GetBytes(message);
            using (var udp = new UdpClient())
            {
                udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udp.EnableBroadcast = true;
                udp.Client.Bind(new IPEndPoint(IPAddress.Any, UdpPort));
                SendBroadcast(udp, data);

                DateTime end = DateTime.UtcNow.AddMilliseconds(waitAckMs);
                while (DateTime.UtcNow < end)
                {
                    var receiveTask = udp.ReceiveAsync();
                    int remaining = (int)Math.Max(1, (end - DateTime.UtcNow).TotalMilliseconds);
                    // Reaching the deadline before a datagram ends the loop at once with
                    // "TIMEOUT".
                    var completed = await Task.WhenAny(receiveTask, Task.Delay(remaining));
                    if (completed != receiveTask) break;

                    UdpReceiveResult result;
                    try { result = receiveTask.Result; }
                    catch { continue; }

                    string resp = Encoding.ASCII.GetString(result.Buffer).Trim();
                    if (!resp.StartsWith("SOLVEREN_SETACK", StringComparison.OrdinalIgnoreCase))
                        continue;
                    // The whole datagram is parsed; the "SOLVEREN_SETACK" head has no '=' and is
                    // skipped by ParseFields, so only its key=value parts count.
                    var f = ParseFields(resp);
                    string ackMac = NormalizeMac(GetField(f, "mac", ""));
                    // An empty targetMac accepts an ack from any board; otherwise an ack whose mac
                    // field is missing or different keeps the wait going.
                    if (!string.IsNullOrEmpty(targetMac) &&
                        !string.Equals(ackMac, targetMac, StringComparison.OrdinalIgnoreCase))
                        continue;
                    // An ack with no result field counts as "ok".
                    return GetField(f, "result", "ok");
                }
                return "TIMEOUT";
            }
        }

        public static Task<string> SetDhcpAsync(
            string deviceIp, string deviceName, string id, string configKey = "", int timeoutMs = 3000)
        {
            // Fields are positional, not key=value, and the key slot is always present, so a blank
            // key leaves a trailing separator, for example "DHCP|Dock|0|".
            string payload = "DHCP|" + SafeText(deviceName) + "|" + SafeText(NormalizeId(id)) + "|" + SafeText(configKey);
            return SendConfigCommandAsync(deviceIp, payload, timeoutMs);
        }

        public static Task<string> SetStaticAsync(
            string deviceIp,
            string newIp,
            string subnet,
            string gateway,
            string dns1,
            string dns2,
            string deviceName,
            string id,
            string configKey = "",
            int timeoutMs = 3000)
        {
            if (string.IsNullOrWhiteSpace(dns2)) dns2 = "0.0.0.0";

            string payload =
                "STATIC|" +
                SafeText(newIp) + "|" +
                SafeText(subnet) + "|" +
                SafeText(gateway) + "|" +
                SafeText(dns1) + "|" +
                SafeText(dns2) + "|" +
                SafeText(deviceName) + "|" +
                SafeText(NormalizeId(id)) + "|" +
                SafeText(configKey);

            return SendConfigCommandAsync(deviceIp, payload, timeoutMs);
        }

        public static Task<string> ReadConfigAsync(string deviceIp, int timeoutMs = 3000)
        {
            // Sends the single byte 0xA0 with no payload; the result is the raw reply text, which
            // ParseDeviceInfo can turn into RfidDeviceInfo when it starts with "CFG|".
            return SendRawCommandAsync(deviceIp, new byte[] { 0xA0 }, timeoutMs);
        }

        public static Task<string> ClearConfigAsync(string deviceIp, string configKey = "", int timeoutMs = 3000)
        {
            // The key follows the 0xA2 byte directly with no separator; a blank key sends that
            // byte alone.
            byte[] keyBytes = Encoding.ASCII.GetBytes(SafeText(configKey));
            byte[] data = new byte[1 + keyBytes.Length];
            data[0] = 0xA2;
            Buffer.BlockCopy(keyBytes, 0, data, 1, keyBytes.Length);
            return SendRawCommandAsync(deviceIp, data, timeoutMs);
        }

        private static Task<string> SendConfigCommandAsync(string deviceIp, string payload, int timeoutMs)
        {
            // Frame is the byte 0xA1 followed by the ASCII payload; characters outside ASCII are
            // encoded as '?'.
            byte[] payloadBytes = Encoding.ASCII.GetBytes(payload);
            byte[] data = new byte[1 + payloadBytes.Length];
            data[0] = 0xA1;
            Buffer.BlockCopy(payloadBytes, 0, data, 1, payloadBytes.Length);
            return SendRawCommandAsync(deviceIp, data, timeoutMs);
        }

        private static async Task<string> SendRawCommandAsync(
            string deviceIp,
            byte[] data,
            int timeoutMs)
        {
            // The token source starts counting on creation, so timeoutMs bounds connect, write and
            // read together rather than each step separately.
            using (var client = new TcpClient())
            using (var cts = new CancellationTokenSource(timeoutMs))
            {
                // IPAddress.Parse throws for text that is not an address, before any connection is
                // attempted. The connect takes no token, so it is given up, with the same
                // OperationCanceledException as a late read, once the timeout ends first.
                Task connect = client.ConnectAsync(IPAddress.Parse(deviceIp), TcpPort);
                await Task.WhenAny(connect, Task.Delay(Timeout.Infinite, cts.Token));
                cts.Token.ThrowIfCancellationRequested();
                await connect;
                client.ReceiveTimeout = timeoutMs;
                client.SendTimeout = timeoutMs;

                using (NetworkStream stream = client.GetStream())
                {
                    await stream.WriteAsync(data, 0, data.Length, cts.Token);
                    await stream.FlushAsync(cts.Token);

                    // Only one read is made, so the result is whatever the first read delivers, at
                    // most 256 bytes; a closed connection reads 0 bytes and gives "".
                    byte[] buffer = new byte[256];
                    int read = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token);
                    return Encoding.ASCII.GetString(buffer, 0, read).Trim();
                }
            }
        }

        /// <summary>
        /// Each send has its own catch, so a failed limited broadcast or one failing interface does
        /// not stop the others; a board may therefore get the same message more than once.
        /// </summary>
        private static void SendBroadcast(UdpClient udp, byte[] data)
        {
            try
            {
                udp.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, UdpPort));
            }
            catch { }

            foreach (IPEndPoint endpoint in GetBroadcastEndpoints())
            {
                try { udp.Send(data, data.Length, endpoint); }
                catch { }
            }
        }

        /// <summary>
        /// Builds a directed broadcast for each IPv4 address on an up, non-loopback interface,
        /// keeping any endpoints found before an exception in the enumeration.
        /// </summary>
        private static IEnumerable<IPEndPoint> GetBroadcastEndpoints()
        {
            var endpoints = new List<IPEndPoint>();
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up) continue;
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;

                    IPInterfaceProperties props = nic.GetIPProperties();
                    foreach (UnicastIPAddressInformation unicast in props.UnicastAddresses)
                    {
                        if (unicast.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                        IPAddress mask = unicast.IPv4Mask;
                        if (mask == null) continue;

                        byte[] addressBytes = unicast.Address.GetAddressBytes();
                        byte[] maskBytes = mask.GetAddressBytes();
                        if (addressBytes.Length != 4 || maskBytes.Length != 4) continue;

                        byte[] broadcastBytes = new byte[4];
                        bool hasPrefix = false;
                        for (int i = 0; i < 4; i++)
                        {
                            broadcastBytes[i] = (byte)(addressBytes[i] | (~maskBytes[i] & 0xFF));
                            if (maskBytes[i] != 0) hasPrefix = true;
                        }
                        if (!hasPrefix) continue;
                        endpoints.Add(new IPEndPoint(new IPAddress(broadcastBytes), UdpPort));
                    }
                }
            }
            catch { }
            return endpoints;
        }

        private static void AppendKey(StringBuilder sb, string configKey)
        {
            // The key= field is appended only for a non-blank key, so messages without a key have
            // no key field at all.
            if (!string.IsNullOrWhiteSpace(configKey))
                sb.Append("|key=").Append(SafeText(configKey));
        }

        private static string NormalizeId(string id)
        {
            // A blank or null id is sent as "0", so the id field always carries a value.
            return string.IsNullOrWhiteSpace(id) ? "0" : id.Trim();
        }

        private static string SafeText(string text)
        {
            // Null becomes "", '|' becomes '_', and CR and LF are removed, so "A|B\r\n" is sent as
            // "A_B" and a value cannot add a field or end the line.
            return (text ?? "")
                .Replace("|", "_")
                .Replace("\r", "")
                .Replace("\n", "")
                .Trim();
        }
    }
}
