using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Makaretu.Dns;
using TcpTestNet471;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RfidTools.Tests
{
    // Form1 as Program runs it: shown, its awaits resuming on its own thread, pumped here. (Mono's
    // WindowsFormsSynchronizationContext stays bound to the first thread that made one, and xunit
    // may run each test on another thread, so the context posts through the form itself.)
    public abstract class FormTestBase : IDisposable
    {
        /// <summary>
        /// A new form for every test, since xunit builds a new instance of the test class per test.
        /// </summary>
        protected readonly Form1 form;

        /// <summary>
        /// Every Post goes to the form's thread through BeginInvoke; Send is not overridden and so
        /// keeps the base behaviour of running the callback inline.
        /// </summary>
        sealed class FormContext : SynchronizationContext
        {
            readonly Control control;
            public FormContext(Control control) { this.control = control; }
            public override void Post(SendOrPostCallback d, object state) => control.BeginInvoke(d, state);
        }

        protected FormTestBase()
        {
            form = new Form1();
            // The context is set before Show, so the search that Show starts captures it and
            // resumes on this thread.
            SynchronizationContext.SetSynchronizationContext(new FormContext(form));
            form.Show();
            // One pass handles the messages that Show queued, including continuations already
            // posted through the context.
            Application.DoEvents();
        }

        /// <summary>
        /// Searches nested controls too; Single throws when the name matches none or several, and
        /// the cast throws for another control type, so a renamed control fails at once.
        /// </summary>
        protected T Find<T>(string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>
        /// PerformClick raises Click on this thread, so the handler runs up to its first await
        /// before this returns.
        /// </summary>
        protected void Click(string name) => Find<Button>(name).PerformClick();

        /// <summary>
        /// Reads the log text afresh on each use.
        /// </summary>
        protected string Log => Find<RichTextBox>("richTextBox1").Text;

        // Runs the message loop until done or ms have passed; returns done().
        protected static bool Pump(Func<bool> done, int ms)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            // Polls every 20 ms, so a condition is seen about 20 ms late at most; with ms of 0 or
            // less the loop never runs. Negative checks pass a condition that should stay false
            // and so pump for the full ms.
            while (!done() && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // Checked once more after the loop, so a condition that became true on the last pass
            // still counts.
            return done();
        }

        /// <summary>
        /// A timeout fails with the whole log in the message, so the failure shows what the form
        /// had printed.
        /// </summary>
        protected void PumpUntil(Func<bool> done, int ms = 8000) => Assert.True(Pump(done, ms), "timed out; log:\n" + Log);

        /// <summary>
        /// One DoEvents after closing handles the messages the close queued before the next test
        /// builds its form.
        /// </summary>
        public virtual void Dispose()
        {
            form.Close();
            form.Dispose();
            Application.DoEvents();
        }
    }

    public class FormStartAndSearchTests : FormTestBase
    {
        // A field initializer runs before the base constructor shows the form and so starts its search.
        readonly MulticastService mdns = Advertise();

        static MulticastService Advertise()
        {
            var mdns = new MulticastService();
            new ServiceDiscovery(mdns).Advertise(new ServiceProfile("TestReader", "_raltevex._tcp", 55555, new[] { IPAddress.Loopback }));
            mdns.Start();
            return mdns;
        }

        public override void Dispose()
        {
            // The advertisement is stopped before the form closes; both happen after every test.
            mdns.Dispose();
            base.Dispose();
        }

        [Fact]
        public void StartSelectsFirstTypeAndVersion()
        {
            // Values right after construction and Show, with no user input.
            Assert.Equal("RaltevexSorgusuzTcp", Find<ComboBox>("comCihazTip").Text);
            Assert.Equal("CRLF", Find<ComboBox>("comCihazVersion").Text);
        }

        [Fact]
        public void SearchListsAdvertisedReaderAndSelectingFillsAddress()
        {
            // The list is checked only after the form logs the end of its search.
            PumpUntil(() => Log.Contains("-----arama bitti------"));
            var list = Find<ListBox>("listBox1");
            Assert.Contains("127.0.0.1 / TestReader", list.Items.Cast<string>());
            // Cleared first, so the next assert shows that selecting the entry wrote the address,
            // not a value left from start-up.
            Find<ComboBox>("txtIpAddress").Text = "";
            list.SelectedItem = "127.0.0.1 / TestReader";
            Assert.Equal("127.0.0.1", Find<ComboBox>("txtIpAddress").Text);
        }
    }

    // Form1 connected over TCP to a reader peer on 127.0.0.1:55555.
    public class FormTcpTests : FormTestBase
    {
        /// <summary>
        /// Created with each test but started only in Connect; Dispose stops it and frees port
        /// 55555.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 55555);
        /// <summary>
        /// The board's end of the form's connection; each Connect replaces it.
        /// </summary>
        TcpClient peer;

        /// <summary>
        /// Types the address, clicks btnBaglan and accepts the form's socket; the first thing the
        /// form must send is the single byte 0x99.
        /// </summary>
        void Connect()
        {
            listener.Start();
            Find<ComboBox>("txtIpAddress").Text = "127.0.0.1";
            Click("btnBaglan");
            peer = listener.AcceptTcpClient();
            Assert.Equal(new byte[] { 0x99 }, Receive(1));
        }

        /// <summary>
        /// Pumps until count bytes are buffered, then reads exactly that many, so two sends read
        /// together are compared as one run in order.
        /// </summary>
        byte[] Receive(int count)
        {
            PumpUntil(() => peer.Available >= count);
            var data = new byte[count];
            Assert.Equal(count, peer.GetStream().Read(data, 0, count));
            return data;
        }

        // Tells whether the thread that writes to the console (the reader thread, "Received: n") is a
        // background thread, which ends with the program when its window is closed.
        sealed class ConsoleThreadProbe : StringWriter
        {
            /// <summary>
            /// Null until a WriteLine with one format argument runs; the override keeps only the
            /// kind of the calling thread and drops the text.
            /// </summary>
            public bool? Background;
            public override void WriteLine(string format, object arg0) => Background = Thread.CurrentThread.IsBackground;
        }

        [Fact]
        public void ConnectLogsReaderTextOnceAndCloses()
        {
            Connect();
            // The original writer is saved and put back in finally, even if the wait times out.
            var console = Console.Out;
            var probe = new ConsoleThreadProbe();
            Console.SetOut(probe);
            try
            {
                // Bytes the peer sends without any request.
                peer.GetStream().Write(Encoding.ASCII.GetBytes("PUSHED99"), 0, 8);
                PumpUntil(() => Log.Contains("PUSHED99"));
            }
            finally { Console.SetOut(console); }
            // If nothing wrote through the overridden overload, Background stays null and this
            // assert fails as well.
            Assert.True(probe.Background, "the reader thread would keep the program running after its window closes");
            Application.DoEvents();
            // The PUSHED99 line must appear exactly once, as a stamp of digits and dots, a time, "
            // : " and the text, so a read logged twice or split fails.
            Assert.Matches(@"^[\d.]+ [\d:]+ : PUSHED99\s*$", Log.Split('\n').Single(line => line.Contains("PUSHED99")));

            // A second click disconnects; Read returning 0 means the form closed its end, and
            // ReceiveTimeout turns a hang into an exception after 3 s.
            Click("btnBaglan");
            Assert.Equal("Bağlan", Find<Button>("btnBaglan").Text);
            peer.ReceiveTimeout = 3000;
            Assert.Equal(0, peer.GetStream().Read(new byte[1], 0, 1));

            // A button pressed while disconnected must only log that the write was skipped.
            Click("btnRoleCek");
            Assert.Contains("Write atlandı: bağlantı yok", Log);

            // Connecting again starts the handshake again, although it still runs from before.
            peer.Close();
            // Connect starts the listener again, which is already listening, and again expects the
            // byte 0x99.
            Connect();
            Click("btnBaglan");
        }

        [Fact]
        public void FailedPingReconnectsAndLogsEachReadAlone()
        {
            // A reader found by the startup search would take over the address box.
            PumpUntil(() => Log.Contains("-----arama bitti------"));
            Connect();
            var address = Find<ComboBox>("txtIpAddress");
            var log = Find<RichTextBox>("richTextBox1");
            // A name that does not resolve (.invalid) makes the ping after 5 s without data fail; the
            // reconnect that follows pings and connects to 127.0.0.1 again.
            address.Text = "no-such-reader.invalid";
            // Once the log shows "Connection refused", the handler puts back the loopback address
            // so the next reconnect can reach the listener.
            log.TextChanged += (s, e) => { if (log.Text.Contains("Connection refused")) address.Text = "127.0.0.1"; };
            // Up to 30 s for the form's new connection to queue, which covers the 5 s without data
            // and the failed ping.
            PumpUntil(() => listener.Pending(), 30000);
            // The old peer is dropped; the new connection's handshake byte is left unread.
            peer.Close();
            peer = listener.AcceptTcpClient();

            peer.GetStream().Write(Encoding.ASCII.GetBytes("AB"), 0, 2);
            PumpUntil(() => Log.Contains("AB"));
            peer.GetStream().Write(Encoding.ASCII.GetBytes("CD"), 0, 2);
            PumpUntil(() => Log.Contains("CD"));
            Application.DoEvents();
            // Two reads sent apart must get separate lines; the CD line holds only CD, so nothing
            // from AB carries over.
            Assert.Matches(@"^[\d.]+ [\d:]+ : CD\s*$", Log.Split('\n').Single(line => line.Contains("CD")));
            Click("btnBaglan");
        }

        [Fact]
        public void HandshakeSendsAtOnceAndEveryInterval()
        {
            // With a 300 ms interval, Connect reads the first 0x99 and the counter shows 1; the
            // second byte comes an interval later and shows 2.
            Find<TextBox>("txtOtoSorguSuresi").Text = "300";
            Connect();
            Assert.Equal("1", Find<Label>("lblTimerCount").Text);
            Assert.Equal(new byte[] { 0x99 }, Receive(1));
            Assert.Equal("2", Find<Label>("lblTimerCount").Text);

            Click("button2");
            Assert.Equal("HandShake Başlat", Find<Button>("button2").Text);
            // button2 stops the handshake; 700 ms is more than two intervals without a byte.
            Assert.False(Pump(() => peer.Available > 0, 700), "the handshake went on after it was stopped");
            Click("btnBaglan");
        }

        [Fact]
        public void CommandButtonsSendTheirBytes()
        {
            Connect();
            Find<TextBox>("txtSesSayisi").Text = "3";
            Click("btnSesCal");
            // btnSesCal sends 113 followed by the value of txtSesSayisi.
            Assert.Equal(new byte[] { 113, 3 }, Receive(2));
            Click("btnRoleCek");
            Click("btnRoleBirak");
            // The two relay buttons are read together, so their order is checked as well.
            Assert.Equal(new byte[] { 64, 65 }, Receive(2));
            Click("btnQrModeOn");
            Click("btnQrModeOff");
            Assert.Equal(new byte[] { 0x90, 1, 0x90, 0 }, Receive(4));
            Click("btnBaglan");
        }

        [Fact]
        public void RelayPulseRepeatsUntilStopped()
        {
            Connect();
            Find<TextBox>("txtRoleTekrar").Text = "1";
            Click("btnRoleCekBirak");
            // Three bytes, repeated; txtRoleTekrarSayisi counts each send.
            Assert.Equal(new byte[] { 66, 244, 1 }, Receive(3));
            Assert.Equal("1", Find<Label>("txtRoleTekrarSayisi").Text);
            Assert.Equal(new byte[] { 66, 244, 1 }, Receive(3));
            Assert.Equal("2", Find<Label>("txtRoleTekrarSayisi").Text);
            Click("btnStop");
            // After btnStop nothing may arrive within 1.8 s.
            Assert.False(Pump(() => peer.Available > 0, 1800));
            Click("btnBaglan");
        }

        [Fact]
        public void CardReadSendsRequestAndLogsReply()
        {
            Connect();
            // The peer answers from a pool thread, because this thread is busy in Click and then
            // blocked in Result, which does not pump.
            var reader = Task.Run(() =>
            {
                var request = new byte[1];
                peer.GetStream().Read(request, 0, 1);
                peer.GetStream().Write(Encoding.ASCII.GetBytes("CARD1234"), 0, 8);
                return request[0];
            });
            Click("btnKartOku");
            // The request is the single byte 80; the peer answers with the card text only after
            // reading it.
            Assert.Equal(80, reader.Result);
            PumpUntil(() => Log.Contains("CARD1234"));
            Click("btnBaglan");
        }

        public override void Dispose()
        {
            // peer is null when a test failed before Connect.
            peer?.Close();
            listener.Stop();
            base.Dispose();
        }
    }

    /// <summary>
    /// Tests with no TCP reader: the type and version lists, a serial port played by a socat pty
    /// pair, and listening for UDP announcements.
    /// </summary>
    public class FormSerialAndUdpTests : FormTestBase
    {
        [Fact]
        public void DeviceTypeRebuildsVersionList()
        {
            var type = Find<ComboBox>("comCihazTip");
            var version = Find<ComboBox>("comCihazVersion");
            type.SelectedItem = "Kart";
            // Choosing a type replaces the version list whole; the assert compares every item in
            // order.
            Assert.Equal(new[] { "KartRaltevexV1", "KartV3", "KartRaltevexV24", "KartRaltevexV2", "KartRaltevexV2sorgusuz" },
                version.Items.Cast<string>());
            type.SelectedItem = "Karekod";
            Assert.Equal(new[] { "CRLF", "V2" }, version.Items.Cast<string>());
        }

        [Fact]
        public void CardV24OverSerialWritesRelayPull()
        {
            // A new temporary folder for each run holds the two pty links, so links left by an
            // earlier run cannot clash.
            string dir = Path.Combine(Path.GetTempPath(), "rfid-pty-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string a = Path.Combine(dir, "A"), b = Path.Combine(dir, "B");
            // socat joins two raw pseudo-terminals without echo and links them as A and B, so
            // bytes written to one are read from the other; socat must be on the PATH.
            using (var socat = Process.Start("socat", $"pty,raw,echo=0,link={a} pty,raw,echo=0,link={b}"))
            {
                try
                {
                    // socat makes the links after it starts, so the test waits until both exist.
                    PumpUntil(() => File.Exists(a) && File.Exists(b));
                    using (var other = new FileStream(b, FileMode.Open, FileAccess.Read))
                    {
                        Find<ComboBox>("comCihazTip").SelectedItem = "Kart";
                        Find<ComboBox>("comCihazVersion").SelectedItem = "KartRaltevexV24";
                        // The address box takes the pty path; with this type and version the form
                        // is expected to open it as a serial port.
                        Find<ComboBox>("txtIpAddress").Text = a;
                        Click("btnBaglan");
                        Click("btnRoleCek");
                        // ReadByte blocks, so it runs on a pool thread bounded by Wait(5000); 64
                        // is the byte btnRoleCek also sends over TCP.
                        var read = Task.Run(() => other.ReadByte());
                        Assert.True(read.Wait(5000), "nothing arrived at the pty");
                        Assert.Equal(64, read.Result);
                        Click("btnKartOku");
                        // Card reading needs the TCP link, so over serial it is only logged.
                        Assert.Contains("Kart okuma atlandı: TCP bağlantısı yok", Log);
                        Click("btnBaglan");
                    }
                }
                finally { socat.Kill(); Directory.Delete(dir, true); }
            }
        }

        [Fact]
        public void UdpListenListsAnnouncementsUntilStopped()
        {
            // The test sends nothing until the form logs that listening has started.
            Click("button3");
            PumpUntil(() => Log.Contains("UDP dinleme başlatıldı"));
            using (var sender = new UdpClient())
            {
                Action<string> send = text => sender.Send(Encoding.UTF8.GetBytes(text), text.Length, "127.0.0.1", 55550);
                // A RFID_DEVICE:name:ip announcement must be listed with its name and address.
                send("RFID_DEVICE:Board1:10.55.0.9");
                PumpUntil(() => Find<ListBox>("listBox1").Items.Cast<string>()
                    .Any(i => i.StartsWith("Cihaz bulundu: DisplayName = Board1, IP = 10.55.0.9")));
                // An announcement missing its address part gives the error line instead.
                send("RFID_DEVICE:x");
                PumpUntil(() => Log.Contains("Hata: Mesaj formatı eksik!"));

                // After button4 the next datagram is still logged raw, but the one after it must
                // not appear within 300 ms, so listening ends after at most one more message.
                Click("button4");
                send("last");
                PumpUntil(() => Log.Contains("Ham mesaj: last"));
                send("after");
                Assert.False(Pump(() => Log.Contains("Ham mesaj: after"), 300));
            }
        }
    }
}
