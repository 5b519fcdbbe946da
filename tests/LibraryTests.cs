using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RfidReader;
using Xunit;

namespace RfidTools.Tests
{
    public class LibraryTests
    {
        // A board on UDP 55550: waits for a message with the given head, answers by broadcast and
        // returns what it received.
        static Task<string> UdpBoard(string head, params string[] replies)
        {
            var udp = new UdpClient();
            // ReuseAddress before Bind lets this socket share port 55550 with other sockets on the
            // same machine; without EnableBroadcast the sends to the broadcast address would fail.
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.EnableBroadcast = true;
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, RfidNetworkConfigurator.UdpPort));
            // The socket is bound before the task starts, so the library's request, sent right
            // after, cannot be missed.
            return Task.Run(async () =>
            {
                using (udp)
                {
                    string message;
                    do message = Encoding.ASCII.GetString((await udp.ReceiveAsync()).Buffer);
                    while (!message.StartsWith(head + "|") && message != head);
                    // One broadcast per reply, in the given order, so tests can control which
                    // reply the library sees first.
                    foreach (string reply in replies)
                    {
                        byte[] data = Encoding.ASCII.GetBytes(reply);
                        udp.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, RfidNetworkConfigurator.UdpPort));
                    }
                    // The whole matched message, which tests compare with the exact text the
                    // library should send.
                    return message;
                }
            });
        }

        // A board on TCP 127.0.0.1:55555: answers one command and returns its bytes.
        static Task<byte[]> TcpBoard(string reply)
        {
            var listener = new TcpListener(IPAddress.Loopback, RfidNetworkConfigurator.TcpPort);
            // Listening before the task starts, so the library's connect finds the port open; the
            // finally stops it even when accept or read fails.
            listener.Start();
            return Task.Run(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var buffer = new byte[256];
                        // One Read of up to 256 bytes is taken as the whole command: first byte
                        // the code, the rest its text.
                        int read = stream.Read(buffer, 0, buffer.Length);
                        byte[] data = Encoding.ASCII.GetBytes(reply);
                        stream.Write(data, 0, data.Length);
                        return buffer.Take(read).ToArray();
                    }
                }
                finally { listener.Stop(); }
            });
        }

        /// <summary>
        /// MAC in lower case with colons, dhcp=1 and hb=7; the tests expect AABBCCDDEE01, mode DHCP
        /// and a 7 s heartbeat.
        /// </summary>
        const string Info = "SOLVEREN_INFO|mac=aa:bb:cc:dd:ee:01|ip=10.55.0.9|name=Board1|dhcp=1|hb=7";

        [Fact]
        public async Task DiscoverMergesLegacyAnnouncementIntoInfoReplyByMac()
        {
            var board = UdpBoard("SOLVEREN_SEARCH", "RFID_DEVICE:Old:10.55.0.9", Info);
            var devices = await RfidNetworkConfigurator.DiscoverAsync(1000);
            await board;
            var device = Assert.Single(devices);
            Assert.Equal("AABBCCDDEE01", device.MacAddress);
            Assert.Equal("Board1", device.DeviceName);
        }

        [Fact]
        public async Task DiscoverDropsIpOnlyReplyForAddressOfMacEntry()
        {
            // The same replies in the other order: the legacy line for an address already known is
            // dropped, not added as a second device.
            var board = UdpBoard("SOLVEREN_SEARCH", Info, "RFID_DEVICE:Old:10.55.0.9");
            var devices = await RfidNetworkConfigurator.DiscoverAsync(1000);
            await board;
            Assert.Equal("Board1", Assert.Single(devices).DeviceName);
        }

        [Fact]
        public void ParseDeviceInfoReadsFields()
        {
            // A trailing CRLF must not stop the fields from being read.
            var info = RfidNetworkConfigurator.ParseDeviceInfo(Info + "\r\n");
            Assert.Equal("DHCP", info.Mode);
            Assert.Equal(7, info.HeartbeatSec);
            Assert.Equal("AABBCCDDEE01", info.MacAddress);
            Assert.Equal("10.55.0.9", info.IpAddress);
        }

        [Theory]
        [InlineData("SOLVEREN_INFO")]
        [InlineData("|SOLVEREN_INFO|mac=01")]
        [InlineData("HELLO|mac=01")]
        public void ParseDeviceInfoRefusesNonReplies(string raw)
        {
            // Null for a head with no fields, an empty head before a leading "|", and an unknown
            // head.
            Assert.Null(RfidNetworkConfigurator.ParseDeviceInfo(raw));
        }

        [Fact]
        public void InfoReplyWithoutIpTakesSenderAddress()
        {
            // Without ip= the sender's address given as second argument fills IpAddress.
            var info = RfidNetworkConfigurator.ParseDiscoveryMessage("SOLVEREN_INFO|mac=01", IPAddress.Parse("10.55.0.7"));
            Assert.Equal("10.55.0.7", info.IpAddress);
        }

        [Fact]
        public async Task SetStaticViaUdpSendsSetAndReturnsAckResult()
        {
            var board = UdpBoard("SOLVEREN_SET", "SOLVEREN_SETACK|mac=AABBCCDDEE01|result=saved");
            string result = await RfidNetworkConfigurator.SetStaticViaUdpAsync(
                "aa:bb:cc:dd:ee:01", "10.55.0.20", "255.255.255.0", "10.55.0.1", "10.55.0.1", "", "Board1", " 5 ");
            Assert.Equal("saved", result);
            Assert.Equal("SOLVEREN_SET|mac=AABBCCDDEE01|dhcp=0|ip=10.55.0.20|sn=255.255.255.0|gw=10.55.0.1" +
                         "|dns=10.55.0.1|dns2=0.0.0.0|name=Board1|id=5", await board);
        }

        [Fact]
        public async Task AckFromAnotherMacIsIgnored()
        {
            var board = UdpBoard("SOLVEREN_RESET", "SOLVEREN_SETACK|mac=AABBCCDDEE02|result=ok");
            // The ack names another MAC, so the library keeps waiting and gives TIMEOUT after 600
            // ms.
            Assert.Equal("TIMEOUT", await RfidNetworkConfigurator.ResetViaUdpAsync("AABBCCDDEE01", waitAckMs: 600));
            await board;
        }

        [Fact]
        public async Task KeyFieldIsSentOnlyWhenGiven()
        {
            var board = UdpBoard("SOLVEREN_SET", "SOLVEREN_SETACK|mac=AABBCCDDEE01");
            // An ack without result= counts as ok; the key goes last.
            Assert.Equal("ok", await RfidNetworkConfigurator.SetDhcpViaUdpAsync("AABBCCDDEE01", "Board1", "1", "k1"));
            Assert.Equal("SOLVEREN_SET|mac=AABBCCDDEE01|dhcp=1|name=Board1|id=1|key=k1", await board);

            board = UdpBoard("SOLVEREN_SET", "SOLVEREN_SETACK|mac=AABBCCDDEE01");
            await RfidNetworkConfigurator.SetDhcpViaUdpAsync("AABBCCDDEE01", "Board1", "1", " ");
            // A key of only spaces is treated as no key.
            Assert.DoesNotContain("key=", await board);
        }

        [Fact]
        public async Task SetStaticOverTcpSendsA1AndPositionalText()
        {
            var board = TcpBoard("OK|STATIC\r\n");
            string reply = await RfidNetworkConfigurator.SetStaticAsync(
                "127.0.0.1", "10.55.0.20", "255.255.255.0", "10.55.0.1", "10.55.0.1", "", "Board1", "5", "k1");
            Assert.Equal("OK|STATIC", reply);
            byte[] sent = await board;
            Assert.Equal(0xA1, sent[0]);
            Assert.Equal("STATIC|10.55.0.20|255.255.255.0|10.55.0.1|10.55.0.1|0.0.0.0|Board1|5|k1",
                Encoding.ASCII.GetString(sent, 1, sent.Length - 1));
        }

        [Fact]
        public async Task TcpCommandToUnreachableBoardEndsAtTimeout()
        {
            // 192.0.2.1 (a documentation address) is routed to the board-side namespace, which drops it.
            var read = RfidNetworkConfigurator.ReadConfigAsync("192.0.2.1", 500);
            // The read must end within 5 s and end cancelled, not with a reply.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(5000)));
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => read);
        }

        [Fact]
        public async Task SeparatorsInNameCannotBreakFraming()
        {
            var board = TcpBoard("OK|DHCP");
            await RfidNetworkConfigurator.SetDhcpAsync("127.0.0.1", "Gate|1\r\n", "");
            byte[] sent = await board;
            // The name must arrive as Gate_1, with the "|" replaced and the line break gone, so
            // the text is exactly DHCP|Gate_1|0|.
            Assert.Equal("DHCP|Gate_1|0|", Encoding.ASCII.GetString(sent, 1, sent.Length - 1));
        }

        [Fact]
        public async Task ClearConfigSendsA2WithKeyBytes()
        {
            var board = TcpBoard("OK|cleared");
            Assert.Equal("OK|cleared", await RfidNetworkConfigurator.ClearConfigAsync("127.0.0.1", "k1"));
            // The key's bytes follow the code 0xA2 directly, with no separator.
            Assert.Equal(new byte[] { 0xA2, (byte)'k', (byte)'1' }, await board);
        }
    }
}
