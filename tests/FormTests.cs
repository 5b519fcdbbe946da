using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Makaretu.Dns;
using TcpTestNet471;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RfidTools.Tests
{
    // Form1 as Program runs it: shown, with the message loop's synchronization context, pumped here.
    public abstract class FormTestBase : IDisposable
    {
        protected readonly Form1 form;

        protected FormTestBase()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            form = new Form1();
            form.Show();
            Application.DoEvents();
        }

        protected T Find<T>(string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        protected void Click(string name) => Find<Button>(name).PerformClick();

        protected string Log => Find<RichTextBox>("richTextBox1").Text;

        protected void PumpUntil(Func<bool> done, int ms = 8000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (!done() && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done(), "timed out; log:\n" + Log);
        }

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
            mdns.Dispose();
            base.Dispose();
        }

        [Fact]
        public void StartSelectsFirstTypeAndVersion()
        {
            Assert.Equal("RaltevexSorgusuzTcp", Find<ComboBox>("comCihazTip").Text);
            Assert.Equal("CRLF", Find<ComboBox>("comCihazVersion").Text);
        }

        [Fact]
        public void SearchListsAdvertisedReaderAndSelectingFillsAddress()
        {
            PumpUntil(() => Log.Contains("-----arama bitti------"));
            var list = Find<ListBox>("listBox1");
            Assert.Contains("127.0.0.1 / TestReader", list.Items.Cast<string>());
            Find<ComboBox>("txtIpAddress").Text = "";
            list.SelectedItem = "127.0.0.1 / TestReader";
            Assert.Equal("127.0.0.1", Find<ComboBox>("txtIpAddress").Text);
        }
    }
}
