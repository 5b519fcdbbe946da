// Stand-in for the RFID reader board (a device): answers the UDP (55550) and TCP (55555)
// protocol that RfidNetworkConfigurator and Form1 speak, announces itself every hb seconds and
// advertises itself over mDNS. Its config comes from the command line (--name Board1 --ip ...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Makaretu.Dns;
using RfidReader;

namespace RfidBoard
{
    static class Program
    {
        const int UdpPort = RfidNetworkConfigurator.UdpPort, TcpPort = RfidNetworkConfigurator.TcpPort;
        static readonly string[] InfoFields = { "mac", "ip", "sn", "gw", "dns", "dns2", "dhcp", "name", "id", "ver", "model", "hb" };
        static readonly Dictionary<string, string> StartValues = new Dictionary<string, string>
        {
            ["mac"] = "02:00:00:00:00:01", ["ip"] = "10.55.0.2", ["sn"] = "255.255.255.0", ["gw"] = "10.55.0.1",
            ["dns"] = "10.55.0.1", ["dns2"] = "0.0.0.0", ["dhcp"] = "0", ["name"] = "Board1", ["id"] = "1",
            ["ver"] = "1.0", ["model"] = "RFID", ["hb"] = "5", ["key"] = "", ["card"] = "CARD1234",
        };
        static Dictionary<string, string> config;
        static readonly List<TcpClient> clients = new List<TcpClient>();
        static UdpClient udp;

        static void Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string key = args[i].TrimStart('-').ToLowerInvariant();
                if (!StartValues.ContainsKey(key)) { Console.Error.WriteLine("unknown option " + args[i]); Environment.Exit(2); }
                StartValues[key] = args[i + 1];
            }
            StartValues["mac"] = RfidNetworkConfigurator.NormalizeMac(StartValues["mac"]);
            config = new Dictionary<string, string>(StartValues);

            udp = new UdpClient();
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.EnableBroadcast = true;
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, UdpPort));
            Task.Run(UdpLoop);
            Task.Run(Heartbeat);

            var listener = new TcpListener(IPAddress.Any, TcpPort);
            listener.Start();
            Task.Run(() => AcceptLoop(listener));

            var mdns = new MulticastService();
            var sd = new ServiceDiscovery(mdns);
            sd.Advertise(new ServiceProfile(StartValues["name"], "_raltevex._tcp", TcpPort, new[] { IPAddress.Parse(StartValues["ip"]) }));
            mdns.Start();
            Log($"board {StartValues["name"]} mac={StartValues["mac"]} ip={StartValues["ip"]}: UDP {UdpPort}, TCP {TcpPort}, mDNS _raltevex._tcp");

            // Each line typed here goes to the connected clients as a card read.
            string line;
            while ((line = Console.ReadLine()) != null)
                Send(Encoding.ASCII.GetBytes(line));
            Thread.Sleep(Timeout.Infinite);
        }

        static void Log(string text) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {text}");

        static string Reply(string head)
        {
            lock (config) return head + string.Concat(InfoFields.Select(f => "|" + f + "=" + config[f]));
        }

        static void Broadcast(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            udp.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, UdpPort));
        }

        static async Task Heartbeat()
        {
            while (true)
            {
                int.TryParse(config["hb"], out int hb);
                await Task.Delay(TimeSpan.FromSeconds(Math.Max(1, hb)));
                if (hb > 0) lock (config) Broadcast($"RFID_DEVICE:{config["name"]}:{config["ip"]}");
            }
        }

        static async Task UdpLoop()
        {
            while (true)
            {
                var result = await udp.ReceiveAsync();
                string message = Encoding.ASCII.GetString(result.Buffer).Trim();
                string head = message.Split('|')[0].ToUpperInvariant();
                var f = RfidNetworkConfigurator.ParseFields(message);
                f.TryGetValue("mac", out string mac);
                bool forMe = RfidNetworkConfigurator.NormalizeMac(mac) == config["mac"];
                switch (head)
                {
                    case "SOLVEREN_SEARCH":
                        Log($"UDP search from {result.RemoteEndPoint}: {message}");
                        if (mac == null || forMe) Broadcast(Reply("SOLVEREN_INFO"));
                        break;
                    case "SOLVEREN_SET":
                    case "SOLVEREN_RESET":
                        if (!forMe) break;
                        Log($"UDP from {result.RemoteEndPoint}: {message}");
                        string outcome = KeyOk(RfidNetworkConfigurator.GetField(f, "key")) ? "ok" : "badkey";
                        if (outcome == "ok" && head == "SOLVEREN_SET")
                            lock (config)
                                foreach (string field in InfoFields)
                                    if (field != "mac" && f.TryGetValue(field, out string value)) config[field] = value;
                        Broadcast($"SOLVEREN_SETACK|mac={config["mac"]}|result={outcome}");
                        break;
                }
            }
        }

        static bool KeyOk(string key) => config["key"] == "" || config["key"] == key;

        static void Send(byte[] data)
        {
            lock (clients)
                foreach (var client in clients)
                    try { client.GetStream().Write(data, 0, data.Length); } catch (Exception) { }
        }

        static async Task AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                lock (clients) clients.Add(client);
                Log($"TCP client {client.Client.RemoteEndPoint} connected");
                _ = Task.Run(() => Serve(client));
            }
        }

        static async Task Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var buffer = new byte[1024];
            int read;
            try
            {
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    Log("TCP received: " + string.Join(" ", buffer.Take(read)));
                    string answer = Command(buffer[0], Encoding.ASCII.GetString(buffer, 1, read - 1));
                    if (answer == null) continue;
                    Log("TCP reply: " + answer);
                    byte[] data = Encoding.ASCII.GetBytes(answer);
                    await stream.WriteAsync(data, 0, data.Length);
                }
            }
            catch (Exception) { }
            lock (clients) clients.Remove(client);
            client.Close();
            Log("TCP client closed");
        }

        // The reply to one command, or null when the board answers nothing.
        static string Command(byte command, string text)
        {
            switch (command)
            {
                case 80: return config["card"];
                case 0xA0: return Reply("CFG");
                case 0xA2:
                    if (!KeyOk(text.Trim())) return "ERR|key";
                    lock (config) foreach (var kv in StartValues) config[kv.Key] = kv.Value;
                    return "OK|cleared";
                case 0xA1:
                    string[] p = text.Trim().Split('|');
                    string[] names = p[0] == "STATIC" ? new[] { "ip", "sn", "gw", "dns", "dns2", "name", "id" }
                        : p[0] == "DHCP" ? new[] { "name", "id" } : null;
                    if (names == null || p.Length != names.Length + 2) return "ERR|format";
                    if (!KeyOk(p[p.Length - 1])) return "ERR|key";
                    lock (config)
                    {
                        for (int i = 0; i < names.Length; i++) config[names[i]] = p[i + 1];
                        config["dhcp"] = p[0] == "DHCP" ? "1" : "0";
                    }
                    return "OK|" + p[0];
                default: return null;
            }
        }
    }
}
