// Stand-in for the NuGet package Zeroconf, which is not served here. It holds only the members
// Form1 calls and hands the mDNS work on to Makaretu.Dns.Multicast.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Makaretu.Dns;

namespace Zeroconf
{
    public sealed class ZeroconfHost
    {
        public string Id { get; internal set; }
        public string DisplayName { get; internal set; }
        public string IPAddress { get; internal set; }
        // Service type -> SRV port.
        public IReadOnlyDictionary<string, string> Services { get; internal set; }
    }

    public static class ZeroconfResolver
    {
        static readonly TimeSpan DefaultScanTime = TimeSpan.FromSeconds(2);

        // One host per instance of the type that answers with its SRV and A records.
        public static async Task<IReadOnlyList<ZeroconfHost>> ResolveAsync(
            string protocol, TimeSpan scanTime = default(TimeSpan), int retries = 1)
        {
            var type = new DomainName(protocol);
            var records = await QueryAsync(type, scanTime, retries);
            var hosts = new List<ZeroconfHost>();
            foreach (var instance in records.OfType<PTRRecord>().Where(r => r.Name == type)
                         .Select(r => r.DomainName).Distinct())
            {
                var srv = records.OfType<SRVRecord>().FirstOrDefault(r => r.Name == instance);
                var address = srv == null ? null : records.OfType<ARecord>().FirstOrDefault(r => r.Name == srv.Target);
                if (address == null) continue;
                hosts.Add(new ZeroconfHost
                {
                    Id = address.Address.ToString(),
                    DisplayName = instance.Labels[0],
                    IPAddress = address.Address.ToString(),
                    Services = new Dictionary<string, string> { { protocol, srv.Port.ToString() } }
                });
            }
            return hosts;
        }

        // The service types announced on the network (DNS-SD), as "_x._tcp.local.".
        public static async Task<IReadOnlyList<string>> BrowseDomainsAsync(TimeSpan scanTime = default(TimeSpan))
        {
            var records = await QueryAsync(ServiceDiscovery.ServiceName, scanTime, 1);
            return records.OfType<PTRRecord>().Where(r => r.Name == ServiceDiscovery.ServiceName)
                .Select(r => r.DomainName + ".").Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        // Sends the PTR query in rounds spread over scanTime and gathers every record answered.
        static async Task<List<ResourceRecord>> QueryAsync(DomainName name, TimeSpan scanTime, int rounds)
        {
            if (scanTime <= TimeSpan.Zero) scanTime = DefaultScanTime;
            rounds = Math.Max(1, rounds);
            var records = new List<ResourceRecord>();
            using (var mdns = new MulticastService())
            {
                mdns.AnswerReceived += (s, e) =>
                {
                    lock (records) records.AddRange(e.Message.Answers.Concat(e.Message.AdditionalRecords));
                };
                mdns.Start();
                for (int i = 0; i < rounds; i++)
                {
                    mdns.SendQuery(name, type: DnsType.PTR);
                    await Task.Delay(TimeSpan.FromTicks(scanTime.Ticks / rounds));
                }
                mdns.Stop();
            }
            lock (records) return new List<ResourceRecord>(records);
        }
    }
}
