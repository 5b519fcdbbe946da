/*
 * Drives a WinForms test bench for devices reached over TCP on port 55555 or over a serial port at
 * 115200 baud, with mDNS and UDP broadcast discovery to find them. The connect button picks the
 * transport from the device-type combo. The command buttons then build small byte commands and
 * send them through StreamWrite over TCP or through SerialPort.Write. Incoming data reaches the
 * log through AddMessage, from background reader threads, serial DataReceived events and the async
 * UDP loop. The tcpClient, stream and port fields are shared by all of these and are replaced on
 * each connect or reconnect, so readers and writers use whatever connection the fields hold at
 * that moment.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Zeroconf;

namespace TcpTestNet471
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Serial connection for the QR and card device types. It is replaced on each serial
        /// connect, and it is closed by the connect button, by the page load and by a mouse-up on
        /// the address combo.
        /// </summary>
        SerialPort port;
        /// <summary>
        /// Current TCP connection. ReadResponse, ReadResponse2, StreamWrite and btnKartOku_Click
        /// read this field rather than a captured copy, so a reconnect that assigns a new client
        /// redirects all of them.
        /// </summary>
        TcpClient tcpClient;
        /// <summary>
        /// Stream of tcpClient. Both places that connect assign it right after Connect, together
        /// with a 2000 ms ReadTimeout, and it must be replaced whenever tcpClient is.
        /// </summary>
        NetworkStream stream;
        /// <summary>
        /// UDP socket of the discovery listener; the listener closes it in its finally block when
        /// its loop ends.
        /// </summary>
        UdpClient udpClient;

        /// <summary>
        /// Reconnect attempt counter shown in the failure log. It starts at 1, and ReadResponse2
        /// adds one after each failed attempt; nothing shown resets it, so counts carry over from
        /// one outage to the next.
        /// </summary>
        int baglantiDenemeSayisi = 1;
        /// <summary>
        /// Number of relay cycles sent in the current repeat run. It is reset to 0 when a run
        /// starts and is shown in txtRoleTekrarSayisi.
        /// </summary>
        int roleCekmeSayisi = 0;

        public Form1()
        {
            InitializeComponent();
            CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// Appends a timestamped line to the log. Reader threads, the serial event and the UDP loop
        /// all call it, so off the UI thread it re-enters itself through Invoke, which blocks the
        /// caller until the UI thread has appended the text. The stamp reads day.month.year
        /// hours:minutes:seconds, then a colon and the milliseconds.
        /// </summary>
        private void AddMessage(string message)
        {
            if (richTextBox1.InvokeRequired)
            {
                richTextBox1.Invoke(new Action<string>(AddMessage), message);

            }
            else
            {
                richTextBox1.AppendText($"{DateTime.Now:dd.MM.yyyy HH:mm:ss:fff} : {message} \r\n");
                // Keeps the newest line in view after each append.
                richTextBox1.ScrollToCaret();
            }
        }

        /// <summary>
        /// Sets the default combo choices and fills the address combo with serial port names. The
        /// same combo takes a host name or IP for TCP, and when any port exists its default text is
        /// replaced by the first port name.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            comCihazVersion.SelectedIndex = 0;
            // Setting the index raises comCihazTip_SelectedIndexChanged. For index 0 nothing is
            // rebuilt, so the designer's version list stays.
            comCihazTip.SelectedIndex = 0;

            if (port != null)
            {
                if (port.IsOpen)
                {
                    port.Close();
                }
            }

            this.txtIpAddress.Items.Clear();
            // When no port is found, the count check below leaves the selection untouched.
            string[] ports = SerialPort.GetPortNames();
            foreach (string portName in ports)
            {
                this.txtIpAddress.Items.Add(portName);
            }

            if (txtIpAddress.Items.Count > 0)
                txtIpAddress.SelectedIndex = 0;
        }

        #region Mdns

        /// <summary>
        /// Resolves the mDNS service type in one call with the library's default scan settings. It
        /// logs each responder's id, name, address and service entries and lists each one as
        /// address / name. The search button stays disabled for the duration. When exactly one
        /// device answers, its address and the TCP device type are filled in, so a connect can
        /// follow directly.
        /// </summary>
        public async Task EnumerateAllServicesFromAllHosts()
        {
            btnSearchDevice.Enabled = false;
            listBox1.Items.Clear();
            try
            {
                var responses = await ZeroconfResolver.ResolveAsync("_raltevex._tcp.local.");
                foreach (var resp in responses)
                {
                    AddMessage(resp.Id + Environment.NewLine);
                    AddMessage(resp.DisplayName + Environment.NewLine);
                    AddMessage(resp.IPAddress + Environment.NewLine);
                    // The ' / ' separator is what listBox1_SelectedIndexChanged and the
                    // single-result check below split on to recover the address.
                    string listboxItem = resp.IPAddress + " / " + resp.DisplayName;
                    listBox1.Items.Add(listboxItem);

                    foreach (var item in resp.Services)
                    {
                        // A null service value logs as empty text because of the ?. operator.
                        AddMessage(item.Key + " -- " + item.Value?.ToString() + Environment.NewLine);
                    }
                    AddMessage("-----item end------" + Environment.NewLine);
                }

                // Only a single result is picked automatically; with two or more, the user chooses
                // from the list.
                if (listBox1.Items.Count == 1)
                {
                    if (listBox1.Items[0].ToString().Contains('/'))
                    {
                        // Example: 'host / Reader' splits on '/' into 'host ' and ' Reader', and
                        // the first part is trimmed to 'host'.
                        txtIpAddress.Text = listBox1.Items[0].ToString().Split('/')[0].Trim();
                        comCihazTip.Text = "RaltevexSorgusuzTcp";
                    }
                }
            }
            catch (Exception ex)
            {
                AddMessage("Hata: " + ex.Message);
                btnSearchDevice.Enabled = true;
            }
            // The button is enabled again whether the scan succeeded or threw.
            btnSearchDevice.Enabled = true;
        }

        /// <summary>
        /// Runs the same scan with a 10 s scan time and 3 retries. It logs one field per line and
        /// adds a notice when nothing answers, but it does not fill in the address.
        /// </summary>
        private async Task SearchReaderAsync() //"_raltevex._tcp.local."
        {
            try
            {
                listBox1.Items.Clear();
                // Zeroconf üzerinden tüm servisleri tara
                var results = await ZeroconfResolver.ResolveAsync(
                    "_raltevex._tcp.local.",
                    scanTime: TimeSpan.FromSeconds(10),
                    retries: 3);

                if (results.Count == 0)
                {
                    AddMessage("Hiçbir cihaz bulunamadı.");
                }

                // Bulunan cihazları yazdır
                foreach (var resp in results)
                {
                    AddMessage($"ID: {resp.Id}");
                    AddMessage($"Display Name: {resp.DisplayName}");
                    AddMessage($"IP Address: {resp.IPAddress}");

                    string listboxItem = resp.IPAddress + " / " + resp.DisplayName;

                    listBox1.Items.Add(listboxItem);

                    // Her bir cihaza ait servisleri yazdır
                    foreach (var service in resp.Services)
                    {
                        AddMessage($"{service.Key} -- {service.Value}");
                    }

                    AddMessage("-----item end------");
                }
            }
            catch (Exception ex)
            {
                AddMessage("Hata oluştu: " + ex.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Starts both discovery routines without awaiting them, so the handler returns at once
        /// while they continue on the UI thread. Each clears listBox1 when it starts and then adds
        /// its own finds, so the list can hold entries from both.
        /// </summary>
        private void btnSearchDevice_Click(object sender, EventArgs e)
        {
            AddMessage("-----Cihaz aranıyor------");
            EnumerateAllServicesFromAllHosts();
            DiscoverAllServicesAsync();
        }

        /// <summary>
        /// Browses the advertised domains, keeps those that contain the service type, resolves each
        /// one and lists its hosts. It logs the end of the search even after an error.
        /// </summary>
        private async Task DiscoverAllServicesAsync()
        {
            try
            {
                listBox1.Items.Clear();
                // Servis türü genelde: "_raltevex._tcp.local."
                var browseResults = await ZeroconfResolver.BrowseDomainsAsync();

                // Contains rather than equality also lets through entries that only include the
                // service type.
                var raltevexServices = browseResults
                    .Where(s => s.Contains("_raltevex._tcp.local."));

                foreach (var service in raltevexServices)
                {
                    var hosts = await ZeroconfResolver.ResolveAsync(service);

                    foreach (var host in hosts)
                    {
                        AddMessage("Bulunan cihaz: " + host.IPAddress + " / " + host.DisplayName);

                        listBox1.Items.Add(host.IPAddress + " / " + host.DisplayName);
                    }
                }
            }
            catch (Exception ex)
            {
                AddMessage("Hata: " + ex.Message);
            }
            finally
            {

            }
            AddMessage("-----arama bitti------");
        }

        /// <summary>
        /// Selecting a discovered entry copies its address part into the address combo and switches
        /// the device type to TCP. UDP entries hold no '/' unless their name or address contains
        /// one, so those are normally ignored here.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem != null)
            {
                if (listBox1.SelectedItem.ToString().Contains('/'))
                {
                    txtIpAddress.Text = listBox1.SelectedItem.ToString().Split('/')[0].Trim();
                    comCihazTip.Text = "RaltevexSorgusuzTcp";
                }
            }
        }


        #endregion

        #region TcpClient


        /// <summary>
        /// Enables or disables all command buttons and the beep count box together; the handshake
        /// and repeat controls in the panels are set separately.
        /// </summary>
        private void BtnStatus(bool enabled)
        {
            btnRoleBirak.Enabled = btnRoleCekBirak.Enabled = btnRoleCek.Enabled = btnSesCal.Enabled = btnKartOku.Enabled = txtSesSayisi.Enabled = btnQrModeOn.Enabled = btnQrModeOff.Enabled = enabled;
        }

        /// <summary>
        /// Uses the button's caption as the connection state. While the caption reads Bağlantıyı
        /// Kapat, a click closes the TCP connection, or the serial port if no TCP connection is
        /// open, and unlocks the address and type controls. Otherwise it opens a TCP connection for
        /// the TCP type, or a serial port at 115200 8N1 for the QR and card types, and locks those
        /// controls so the type cannot change under an open connection. Exceptions from
        /// TcpClient.Connect or SerialPort.Open propagate out of this handler.
        /// </summary>
        private void btnBaglan_Click(object sender, EventArgs e)
        {
            if (btnBaglan.Text == "Bağlantıyı Kapat")
            {
                if (tcpClient != null && tcpClient.Connected)
                {
                    stream.Close();
                    tcpClient.Close();
                    btnBaglan.Text = "Bağlan";
                    txtIpAddress.Enabled = comCihazTip.Enabled = comCihazVersion.Enabled = panel1.Enabled = button2.Enabled = true;
                }
                else if (port != null && port.IsOpen)
                {
                    port.Close();
                    btnBaglan.Text = "Bağlan";
                    txtIpAddress.Enabled = comCihazTip.Enabled = comCihazVersion.Enabled = panel1.Enabled = button2.Enabled = true;
                }
            }
            else if (string.IsNullOrWhiteSpace(txtIpAddress.Text))
            {
                MessageBox.Show("Port seçimi veya Ip adresi yok");
            }
            else if (comCihazTip.Text == "RaltevexSorgusuzTcp")
            {
                // A connection still open from before is closed first, so the fields can take the
                // new one.
                if (tcpClient != null)
                {
                    if (tcpClient.Connected)
                    {
                        stream.Close();
                        tcpClient.Close();
                        btnBaglan.Text = "Bağlan";
                        txtIpAddress.Enabled = comCihazTip.Enabled = comCihazVersion.Enabled = true;
                    }
                }



                // This local port shadows the serial field within this branch. 55555 is the fixed
                // TCP port, also used by ReconnectionTcpClient.
                int port = 55555;

                tcpClient = new TcpClient();
                tcpClient.Connect(txtIpAddress.Text.Trim(), port);
                stream = tcpClient.GetStream();
                // A read that waits longer than 2000 ms throws IOException.
                stream.ReadTimeout = 2000;

                BtnStatus(true);
                // The thread argument is passed, but the loop works on the tcpClient and stream
                // fields. Bağlantıyı Kapat closes the stream under the loop; the ObjectDisposedException
                // that follows ends the thread. As a background thread it, and the reconnect loop it
                // runs, end with the program when the window is closed.
                Thread thread = new Thread(a => { try { ReadResponse2(a); } catch (ObjectDisposedException) { } });
                thread.IsBackground = true;
                thread.Start(tcpClient);
                AddMessage(string.Format("Connected to: {0}-{1}:{2}\r\n", comCihazTip.Text, txtIpAddress.Text, port));
                btnBaglan.Text = "Bağlantıyı Kapat";
                txtIpAddress.Enabled = comCihazTip.Enabled = comCihazVersion.Enabled = false;
                this.panel1.Enabled = button2.Enabled = this.txtOtoSorgu.Enabled = txtOtoSorguSuresi.Enabled = true;
                // PerformClick raises Click only when the button can be selected. So panel1 and
                // button2 must be enabled on the line above before this call starts the handshake
                // timer. A handshake still running from before is stopped first, as a click on a
                // running handshake stops it.
                timer1.Stop();
                button2.PerformClick();
            }
            else if (comCihazTip.Text == "Karekod")
            {
                // Any open serial port is closed before a new one is created on the chosen name.
                if (port != null)
                {
                    if (port.IsOpen)
                    {
                        port.Close();
                        btnBaglan.Text = "Bağlan";
                        txtIpAddress.Enabled = comCihazTip.Enabled = comCihazVersion.Enabled = true;
                    }
                }

                // The combo text must be a serial port name here.
                port = new SerialPort(txtIpAddress.Text, 115200, Parity.None, 8, StopBits.One);

                // QR data is logged through port_DataReceived, which picks the framing from the
                // version combo.
                port.DataReceived += port_DataReceived;
                port.Open();
                BtnStatus(true);
                AddMessage("-> " + comCihazTip.Text + " - Bağlantı sağlandı");
                btnBaglan.Text = "Bağlantıyı Kapat";
                txtIpAddress.Enabled = comCihazTip.Enabled = comCihazVersion.Enabled = false;


            }
            else if (comCihazTip.Text.ToLower().StartsWith("kart"))
            {
                if (port != null)
                {
                    if (port.IsOpen)
                    {
                        port.Close();
                        btnBaglan.Text = "Bağlan";
                        txtIpAddress.Enabled = comCihazTip.Enabled = comCihazVersion.Enabled = true;
                    }
                }
                port = new SerialPort(txtIpAddress.Text, 115200, Parity.None, 8, StopBits.One);

                // Among card versions, only KartRaltevexV2sorgusuz gets the receive handler.
                // Nothing the other versions send is logged.
                if (comCihazVersion.Text == "KartRaltevexV2sorgusuz")
                {
                    port.DataReceived += port_DataReceived;
                }

                port.Open();
                BtnStatus(true);
                AddMessage("-> " + comCihazTip.Text + " - Bağlantı sağlandı");
                btnBaglan.Text = "Bağlantıyı Kapat";
                txtIpAddress.Enabled = comCihazTip.Enabled = comCihazVersion.Enabled = false;
            }
        }

        /// <summary>
        /// Runs on a secondary thread for each serial receive event. For V2 and the unqueried card
        /// version, it reads whatever bytes are buffered and decodes them as UTF-8, so one message
        /// can arrive split over several events. For CRLF, it reads one line and blocks until the
        /// port's NewLine arrives. Any other version text reads nothing.
        /// </summary>
        void port_DataReceived(object sender, SerialDataReceivedEventArgs e)  //qrmode ve KartRaltevexV2sorgusuz için
        {
            SerialPort spL = sender as SerialPort;
            string strTemp = "";
            if (comCihazVersion.Text == "V2" || comCihazVersion.Text == "KartRaltevexV2sorgusuz")
            {
                int dataLength = spL.BytesToRead;
                byte[] dataReceived = new byte[dataLength];
                spL.Read(dataReceived, 0, dataLength);

                strTemp = Encoding.UTF8.GetString(dataReceived);
                AddMessage("- " + strTemp);
            }

            if (comCihazVersion.Text == "CRLF")
            {
                strTemp = spL.ReadLine();
                AddMessage("- " + strTemp);
            }
        }

        /// <summary>
        /// Makes one reconnect attempt. It pings the saved address, and only if the ping succeeds
        /// does it open a new TCP connection to port 55555, start a ReadResponse reader and
        /// re-enable the command buttons. It returns false on a failed ping or on any exception,
        /// and ReadResponse2 calls it once a second until it returns true.
        /// </summary>
        private bool ReconnectionTcpClient()
        {
            try
            {
                Ping pingSender = new Ping();
                PingReply reply;

                // Send with only a host uses its default timeout. A name that cannot be resolved
                // throws, which ends in the catch and returns false.
                reply = pingSender.Send(txtIpAddress.Text);

                if (reply.Status != IPStatus.Success)
                {
                    AddMessage(string.Format("Reconnected failed : {0}\n", baglantiDenemeSayisi));
                    return false;
                }

                // The fields are reassigned, so later writes and the new reader use this
                // connection.
                tcpClient = new TcpClient();
                tcpClient.Connect(txtIpAddress.Text.Trim(), 55555);
                stream = tcpClient.GetStream();
                stream.ReadTimeout = 2000;
                // After a reconnect, ReadResponse does the reading. It closes the connection after
                // one failed ping and does not start another reconnect. Like the first reader, it
                // ends when Bağlantıyı Kapat closes the stream, and with the program.
                Thread thread = new Thread(a => { try { ReadResponse(a); } catch (ObjectDisposedException) { } });
                thread.IsBackground = true;
                thread.Start(tcpClient);

                BtnStatus(true);
                AddMessage("Reconnected \n");
                return true;
            }
            catch (Exception)
            {
                // A connect that failed leaves no open socket behind for the next attempt.
                tcpClient?.Close();
                return false;
            }
        }

        /// <summary>
        /// Reader used after a reconnect. Every 100 ms it drains whatever the stream has, logs each
        /// read as ASCII and resets the silence clock. After 10 s without data it pings on every
        /// pass, because a successful ping does not reset the clock, and the first failed ping ends
        /// the loop and closes the connection. It also stops when Connected turns false, without
        /// closing anything.
        /// </summary>
        private void ReadResponse(Object arg)
        {
            bool timeout = false;
            DateTime dt = DateTime.Now;
            while (tcpClient.Connected && !timeout)
            {
                if (stream.DataAvailable)
                {
                    dt = DateTime.Now;
                    while (stream.DataAvailable)
                    {
                        Byte[] response = new Byte[1024];

                        // Only the bytes read are decoded, and each read is logged on its own.
                        int bytesRead = stream.Read(response, 0, 1024);
                        Char[] responseToChars = new Char[1024];
                        ASCIIEncoding ascii = new ASCIIEncoding();
                        ascii.GetDecoder().GetChars(response, 0, bytesRead, responseToChars, 0);

                        // Only bytesRead characters are turned into text, so the zero-filled rest
                        // of the buffer is not logged.
                        AddMessage(new string(responseToChars, 0, bytesRead));
                    }
                }
                else
                {
                    if (DateTime.Now > dt.AddSeconds(10)) //Ping the device after 10 seconds without data
                    {
                        Ping pingSender = new Ping();
                        PingReply reply;

                        // A host name that no longer resolves makes Send throw; that counts as a
                        // failed ping, not as the end of the reader thread.
                        try { reply = pingSender.Send(txtIpAddress.Text); }
                        catch (Exception) { reply = null; }
                        if (reply == null || reply.Status != IPStatus.Success)
                        {
                            AddMessage("Connection refused\n");
                            timeout = true;
                        }
                    }

                }
                System.Threading.Thread.Sleep(100); //Just for reducing the cpu load in while loop
            }


            // A loop that ended because Connected went false skips this and leaves the stream and
            // client as they are.
            if (timeout)
            {
                AddMessage("A timeout occured\n");
                stream.Close();
                tcpClient.Close();
            }
        }

        /// <summary>
        /// Reader for a connection opened by the connect button. It waits 50 ms after data first
        /// shows up, so more of the message can arrive before it reads, then logs each read as
        /// ASCII. After 5 s of silence it pings the device; success restarts the 5 s clock. Failure
        /// disables the command buttons, closes the connection and retries ReconnectionTcpClient
        /// once a second until an attempt succeeds, which hands reading over to ReadResponse.
        /// </summary>
        private void ReadResponse2(Object arg)
        {
            bool timeout = false;
            DateTime dt = DateTime.Now;
            while (tcpClient.Connected && !timeout)
            {
                if (stream.DataAvailable)
                {
                    System.Threading.Thread.Sleep(50);
                    dt = DateTime.Now;
                    while (stream.DataAvailable)
                    {
                        Byte[] response = new Byte[1024];
                        int bytesRead = stream.Read(response, 0, response.Length);
                        // A zero-byte read is skipped rather than logged.
                        if (bytesRead > 0)
                        {
                            Console.WriteLine("Received: {0}", bytesRead);
                            string data = System.Text.Encoding.ASCII.GetString(response, 0, bytesRead);
                            AddMessage(data);
                        }
                    }
                }
                else
                {
                    if (DateTime.Now > dt.AddSeconds(5)) //Ping the device after 5 seconds without data
                    {
                        Ping pingSender = new Ping();
                        PingReply reply;

                        // A host name that no longer resolves makes Send throw; that counts as a
                        // failed ping, not as the end of the reader thread.
                        try { reply = pingSender.Send(txtIpAddress.Text); }
                        catch (Exception) { reply = null; }
                        if (reply == null || reply.Status != IPStatus.Success)
                        {
                            AddMessage("Connection refused\n");
                            timeout = true;

                            // The buttons stay disabled while the link is down, and a successful
                            // reconnect enables them again.
                            BtnStatus(false);
                        }
                        else
                        {
                            // Resetting the clock spaces the pings 5 s apart while the link stays
                            // quiet but reachable.
                            dt = DateTime.Now;
                        }
                    }
                }
            }

            if (timeout)
            {
                AddMessage("A timeout occured\n");
                //reconnect the client
                stream.Close();
                tcpClient.Close();
                // This loop runs on the reader thread and ends only when a reconnect succeeds.
                // Example: three failed attempts raise the counter from 1 to 4 and take about 3 s
                // plus the ping time.
                while (!ReconnectionTcpClient()) //Wait until is reconnected
                {
                    baglantiDenemeSayisi++;
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Writes a command to the TCP stream and waits for the write to finish, so it returns only
        /// after the bytes are handed to the socket. With no connection it logs and returns. A
        /// stream that is closed or fails during the write is logged instead of thrown. Serial
        /// commands use port.Write and never pass through here.
        /// </summary>
        void StreamWrite(byte[] komut)
        {
            if (tcpClient == null || !tcpClient.Connected || stream == null)
            {
                AddMessage("Write atlandı: bağlantı yok\n");
                return;
            }

            try
            {
                var result = stream.BeginWrite(komut, 0, komut.Length, null, null); //async
                result.AsyncWaitHandle.WaitOne();
                stream.EndWrite(result);
            }
            catch (ObjectDisposedException)
            {
                AddMessage("Write atlandı: stream kapalı\n");
            }
            catch (IOException ex)
            {
                AddMessage("Write hatası: " + ex.Message + "\n");
            }
        }
        #endregion

        /// <summary>
        /// Sends the beep command with a count. Empty text keeps the default of 1. Text that is not
        /// a number or is below 0 is refused, and so are counts above 10; only IOException from the
        /// write is caught. The TCP type uses StreamWrite. One card version sends a text line,
        /// three others send the same two bytes on the serial port, and KartV3 sends nothing.
        /// </summary>
        private void btnSesCal_Click(object sender, EventArgs e)
        {
            try
            {
                int adet = 1;

                // The nested if binds the else below to TryParse, so a blank box skips validation
                // and keeps adet at 1.
                if (!string.IsNullOrWhiteSpace(txtSesSayisi.Text))
                    if(int.TryParse(txtSesSayisi.Text, out adet) && adet >= 0)
                    {
                        if (adet > 10)
                        {
                            MessageBox.Show("10 dan küçük bir sayı giriniz");
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Geçerli bir sayı giriniz");
                        return;
                    }
                    


                if (comCihazTip.Text == "RaltevexSorgusuzTcp")
                {
                    // Counts above 10 and below 0 are refused before this. Convert.ToByte then fits
                    // the count into the second byte. A count of 3 sends {113, 3}.
                    byte[] komut = new byte[2] { 113, Convert.ToByte(adet) };
                    StreamWrite(komut);
                    AddMessage("Ses Çaldı\n");
                }
                else if (comCihazTip.Text.StartsWith("Kart"))
                {
                    // Example: a count of 3 writes the text 70-3 followed by the port's NewLine,
                    // because the cast byte is formatted as its decimal value.
                    if (comCihazVersion.Text == "KartRaltevexV1")
                    {
                        port.WriteLine($"{(byte)0x46}-{adet}");
                        AddMessage("Ses Çaldı");
                    }
                    else if ((comCihazVersion.Text == "KartRaltevexV2" || comCihazVersion.Text == "KartRaltevexV2sorgusuz"))
                    {
                        byte[] msg = new byte[2] { 113, Convert.ToByte(adet) };
                        port.Write(msg, 0, msg.Length);
                        AddMessage("Ses Çaldı");
                    }
                    else if (comCihazVersion.Text == "KartRaltevexV24")
                    {
                        byte[] msg = new byte[2] { 113, Convert.ToByte(adet) };
                        port.Write(msg, 0, msg.Length);
                        AddMessage("Ses Çaldı");
                    }
                }
            }
            catch (System.IO.IOException ioEx)
            {
                AddMessage("Hata: " + ioEx.Message);
            }
        }

        /// <summary>
        /// Sends the single-byte relay command. The TCP type and the last card path use the same
        /// byte, while three card versions under the plain card type use another. Any other type or
        /// version sends nothing and logs nothing.
        /// </summary>
        private void btnRoleCek_Click(object sender, EventArgs e)
        {
            if (comCihazTip.Text == "RaltevexSorgusuzTcp")
            {
                byte[] komut = new byte[1] { 64 };
                StreamWrite(komut);
                AddMessage("Role Çekildi\n");
            }
            else if (comCihazTip.Text == "Kart" && (comCihazVersion.Text == "KartRaltevexV1" || comCihazVersion.Text == "KartRaltevexV2" || comCihazVersion.Text == "KartRaltevexV2sorgusuz"))
            {
                byte[] msg = new byte[1] { 96 };
                port.Write(msg, 0, msg.Length);
                AddMessage("Role Çekildi\n");
            }
            else if (comCihazTip.Text.StartsWith("Kart") && comCihazVersion.Text == "KartRaltevexV24")
            {
                byte[] msg = new byte[1] { 64 };
                port.Write(msg, 0, msg.Length);
                AddMessage("Role Çekildi\n");
            }
        }

        /// <summary>
        /// Release counterpart of btnRoleCek_Click, with its own byte on each path; only two card
        /// versions are handled here.
        /// </summary>
        private void btnRoleBirak_Click(object sender, EventArgs e)
        {
            if (comCihazTip.Text == "RaltevexSorgusuzTcp")
            {
                byte[] komut = new byte[1] { 65 };
                StreamWrite(komut);
                AddMessage("Role Bırakıldı\n");
            }
            else if (comCihazTip.Text == "Kart" && comCihazVersion.Text == "KartRaltevexV1")
            {
                byte[] msg = new byte[1] { 97 };
                port.Write(msg, 0, msg.Length);
                AddMessage("Role Bırakıldı\n");
            }
            else if (comCihazTip.Text.StartsWith("Kart") && comCihazVersion.Text == "KartRaltevexV24")
            {
                byte[] msg = new byte[1] { 65 };
                port.Write(msg, 0, msg.Length);
                AddMessage("Role Bırakıldı\n");
            }
        }

        /// <summary>
        /// Sends one pull-and-release cycle, with the hold time taken from txtRoleOponWaitMs;
        /// int.Parse throws on text that is not a number. The TCP and last card paths send the low
        /// byte first: 500 ms gives 500 &amp; 0xFF = 244 and 500 &gt;&gt; 8 = 1, so {66, 244, 1}.
        /// The KartV3 path sends the high byte first after 'I', giving {'I', 1, 244}, and sends
        /// only when txtRoleTekrar holds a positive number. Times above 65535 ms keep only their
        /// low 16 bits.
        /// </summary>
        private void RoleCekBirak()
        {
            if (comCihazTip.Text == "RaltevexSorgusuzTcp")
            {
                int waitMs = int.Parse(txtRoleOponWaitMs.Text.Trim());
                byte b0 = (byte)(waitMs & 0xFF);
                byte b1 = (byte)((waitMs >> 8) & 0xFF);
                byte[] komut = new byte[3] { 66, b0, b1 }; //en son iki byte zaman için
                StreamWrite(komut);
                AddMessage("Role Çek Bırak\n");
            }
            else if (comCihazTip.Text == "Kart" && comCihazVersion.Text == "KartRaltevexV1")
            {
                byte[] msg = new byte[1] { 98 };
                port.Write(msg, 0, msg.Length);
                AddMessage("Role Çek Bırak\n");
            }
            else if (comCihazTip.Text == "Kart" && comCihazVersion.Text == "KartV3")
            {
                int adet = 0;
                int.TryParse(txtRoleTekrar.Text, out adet);
                if (adet > 0)
                {
                    int waitMs = int.Parse(txtRoleOponWaitMs.Text.Trim());

                    byte[] msg = new byte[3] { (byte)'I', (byte)(waitMs >> 8), (byte)waitMs }; //milisaniye bilgisi gönder

                    port.Write(msg, 0, msg.Length);
                }
            }
            else if (comCihazTip.Text.StartsWith("Kart") && comCihazVersion.Text == "KartRaltevexV24")
            {
                int waitMs = int.Parse(txtRoleOponWaitMs.Text.Trim());
                byte b0 = (byte)(waitMs & 0xFF);
                byte b1 = (byte)((waitMs >> 8) & 0xFF);
                byte[] komut = new byte[3] { 66, b0, b1 };
                port.Write(komut, 0, komut.Length);
                AddMessage("Role Çek Bırak");
            }
        }

        /// <summary>
        /// Starts a repeat run when the repeat box holds a positive number of seconds and a wait is
        /// given. The timer interval is those seconds plus the wait: 2 and 500 give 2 × 1000 + 500
        /// = 2500 ms between cycles. The first cycle is sent and counted at once, and
        /// tmrRoleCekBirak_Tick sends the rest. Otherwise any running repeat is stopped and one
        /// cycle is sent.
        /// </summary>
        private void btnRoleCekBirak_Click(object sender, EventArgs e)
        {
            int adet = 0;
            roleCekmeSayisi = 0;

            int.TryParse(txtRoleTekrar.Text, out adet);

            if (!string.IsNullOrEmpty(txtRoleTekrar.Text) && adet > 0 && !string.IsNullOrWhiteSpace(txtRoleOponWaitMs.Text))
            {
                // int.Parse throws on a wait that is not a number, before the timer starts.
                tmrRoleCekBirak.Interval = adet * 1000 + int.Parse(txtRoleOponWaitMs.Text);
                tmrRoleCekBirak.Start();

                btnStop.Enabled = true;
                btnRoleCekBirak.Enabled = false;

                RoleCekBirak();

                roleCekmeSayisi++;
                // Click handlers run on the UI thread, so the direct branch is the one taken here.
                if (txtRoleTekrarSayisi.InvokeRequired)
                {
                    txtRoleTekrarSayisi.Invoke((Action)(() =>
                    {
                        txtRoleTekrarSayisi.Text = roleCekmeSayisi.ToString();
                    }));
                }
                else
                {
                    txtRoleTekrarSayisi.Text = roleCekmeSayisi.ToString();
                }
            }
            else
            {
                if (tmrRoleCekBirak.Enabled)
                    tmrRoleCekBirak.Stop();

                RoleCekBirak();
            }


        }

        /// <summary>
        /// Rebuilds the version list for the QR and plain card types and selects its first entry.
        /// Other types keep whatever list is present, so the version text the send handlers test
        /// depends on which of these two types was chosen last, or on the designer's list if
        /// neither was.
        /// </summary>
        private void comCihazTip_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comCihazTip.Text == "Karekod") //KarekodCihazi
            {
                comCihazVersion.Items.Clear();
                comCihazVersion.ResetText();
                comCihazVersion.Items.Add("CRLF");
                comCihazVersion.Items.Add("V2");
                comCihazVersion.SelectedIndex = 0;
            }
            else if (comCihazTip.Text == "Kart")
            {
                comCihazVersion.Items.Clear();
                comCihazVersion.ResetText();
                comCihazVersion.Items.Add("KartRaltevexV1");
                comCihazVersion.Items.Add("KartV3");
                comCihazVersion.Items.Add("KartRaltevexV24");
                comCihazVersion.Items.Add("KartRaltevexV2");
                comCihazVersion.Items.Add("KartRaltevexV2sorgusuz");
                comCihazVersion.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Refreshes the serial port names each time the mouse is released over the address combo,
        /// and closes any open serial port first.
        /// </summary>
        private void txtIpAddress_MouseUp(object sender, MouseEventArgs e)
        {
            if (port != null)
            {
                if (port.IsOpen)
                {
                    port.Close();
                }
            }

            this.txtIpAddress.Items.Clear();
            string[] ports = SerialPort.GetPortNames();
            foreach (string portName in ports)
            {
                this.txtIpAddress.Items.Add(portName);
            }
        }

        /// <summary>
        /// Sends the read byte straight on the socket, waits up to 3 s for an answer and logs up to
        /// 32 bytes. It then drains any remaining stream data in 128-byte reads. It runs on the UI
        /// thread, so the window does not respond during the wait.
        /// </summary>
        private void btnKartOku_Click(object sender, EventArgs e) //(tag okuyicisi icin)
        {
            // Cards are read over TCP only; serial readers have no read command.
            if (tcpClient == null || !tcpClient.Connected)
            {
                AddMessage("Kart okuma atlandı: TCP bağlantısı yok\n");
                return;
            }

            byte[] buffer = new byte[1] { 80 };
            tcpClient.Client.Send(buffer);

            // The wait is given in microseconds: 3,000,000 is 3 s. Receive takes up to 32 bytes
            // straight from the socket, and they are logged.
            if (tcpClient.Client.Poll(3000000, SelectMode.SelectRead))
            {
                byte[] dataBuffer = new byte[32];
                int bytesRead = tcpClient.Client.Receive(dataBuffer);
                AddMessage(Encoding.ASCII.GetString(dataBuffer, 0, bytesRead));
            }

            // The reader thread polls the same stream, so arriving data may be logged by either
            // one.
            while (stream.DataAvailable)
            {
                Byte[] response = new Byte[128];

                int bytesRead = stream.Read(response, 0, 128);
                Char[] responseToChars = new Char[128];
                ASCIIEncoding ascii = new ASCIIEncoding();
                ascii.GetDecoder().GetChars(response, 0, bytesRead, responseToChars, 0);

                AddMessage(new string(responseToChars, 0, bytesRead));
            }
        }

        /// <summary>
        /// Two-byte command sent only over TCP through StreamWrite; with no TCP connection it is
        /// logged as skipped. The serial QR connection does not use this path.
        /// </summary>
        private void btnQrModeOn_Click(object sender, EventArgs e)
        {
            byte[] komut = new byte[2] { 0x90, 0x01 };
            StreamWrite(komut);
        }

        /// <summary>
        /// Same command, with 0x00 as its second byte.
        /// </summary>
        private void btnQrModeOff_Click(object sender, EventArgs e)
        {
            byte[] komut = new byte[2] { 0x90, 0x00 };
            StreamWrite(komut);
        }

        //Sorgu gondermeyenlerde
        private void button2_Click(object sender, EventArgs e) //handshake
        {
            // A click while the handshake runs stops it.
            if (timer1.Enabled)
            {
                timer1.Stop();
                button2.Text = "HandShake Başlat";
                return;
            }

            // The interval comes from txtOtoSorguSuresi in milliseconds; the default 15000 sends a
            // handshake every 15 s. int.Parse throws on text that is not a number, and a value of
            // 0 or less makes the Interval setter throw.
            timer1.Interval = int.Parse(txtOtoSorguSuresi.Text);
            timer1.Enabled = true;
            timer1.Start();
            // The first handshake goes out at once, and the timer sends the rest.
            HandShake();
            button2.Text = " Durdur";
        }

        /// <summary>
        /// Sends the single handshake byte over TCP and adds one to the counter label. It does
        /// nothing when txtOtoSorgu is blank. byte.Parse throws unless the box holds a number from
        /// 0 to 255, and then nothing is sent.
        /// </summary>
        void HandShake()
        {
            if (!string.IsNullOrWhiteSpace(txtOtoSorgu.Text))
            {
                byte tagId = byte.Parse(txtOtoSorgu.Text);
                byte[] komut = new byte[1] { 0x99 };
                StreamWrite(komut);

                if (lblTimerCount.InvokeRequired)
                {
                    lblTimerCount.Invoke((Action)(() =>
                    {
                        lblTimerCount.Text = ((int.Parse(lblTimerCount.Text) + 1).ToString());
                    }));
                }
                else
                {
                    lblTimerCount.Text = ((int.Parse(lblTimerCount.Text) + 1).ToString());
                }
            }
        }

        /// <summary>
        /// Windows Forms timer ticks run on the UI thread, so each handshake write holds the UI
        /// until StreamWrite returns.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            HandShake();
        }

        /// <summary>
        /// Sends one more cycle per interval. The count keeps rising until btnStop_Click, or a
        /// click that takes the single-cycle branch, stops the timer.
        /// </summary>
        private void tmrRoleCekBirak_Tick(object sender, EventArgs e)
        {
            RoleCekBirak();
            roleCekmeSayisi++;
            if (txtRoleTekrarSayisi.InvokeRequired)
            {
                txtRoleTekrarSayisi.Invoke((Action)(() =>
                {
                    txtRoleTekrarSayisi.Text = roleCekmeSayisi.ToString();
                }));
            }
            else
            {
                txtRoleTekrarSayisi.Text = roleCekmeSayisi.ToString();
            }
        }

        /// <summary>
        /// Starts device discovery as soon as the window first appears; PerformClick works here
        /// because the search button starts out enabled.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            btnSearchDevice.PerformClick();
        }

        /// <summary>
        /// Ends a repeat run; the count label keeps its last value.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            btnRoleCekBirak.Enabled = true;
            btnStop.Enabled = false;

            tmrRoleCekBirak.Stop();
        }

        /// <summary>
        /// Starts the UDP listener unless one is running. The flag is set before the await, so a
        /// second click while listening does nothing, and the await returns only when the listener
        /// ends.
        /// </summary>
        private async void button3_Click(object sender, EventArgs e)
        {
            if (!isListening)
            {
                isListening = true; // Bayrak zaten false ise true yap
                listBox1.Items.Clear(); // Mevcut mesajları temizle
                await StartUdpListenerAsync(); // Belirtilen porttaki UDP trafiğini dinle
            }
        }

        /// <summary>
        /// Shared start and stop flag: set by button3_Click, cleared by button4_Click and by the
        /// listener's finally block.
        /// </summary>
        bool isListening = false; // Dinlemeyi durdurma bayrağı


        /// <summary>
        /// Listens for datagrams on UDP port 55550 on all interfaces and logs each one with its
        /// sender. Datagrams of the form RFID_DEVICE:name:ip are also listed;
        /// 'RFID_DEVICE:Reader:host' splits into three parts, giving the name 'Reader' and the
        /// address 'host'. The stop flag is read at the top of each pass, after a receive
        /// completes. An ObjectDisposedException is logged as a stop, and any other error is logged
        /// in full.
        /// </summary>
        private async Task StartUdpListenerAsync()
        {
            try
            {
                udpClient = new UdpClient();
                udpClient.EnableBroadcast = true;
                // ReuseAddress must be set before Bind; it lets the port be bound while another
                // socket already holds it.
                udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpClient.Client.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Any, 55550)); // 55550 portuna bağlan


                AddMessage("UDP dinleme başlatıldı (Port: 55550)...");

                while (isListening) // Dinleme devam ederken döngüyü çalıştır
                {
                    var result = await udpClient.ReceiveAsync(); // Gelen UDP paketlerini async olarak al

                    string receivedMessage = Encoding.UTF8.GetString(result.Buffer); // Mesajı string'e çevir
                    string senderIP = result.RemoteEndPoint.Address.ToString();    // Gönderen IP'yi al

                    AddMessage($"Ham mesaj: {receivedMessage}");
                    AddMessage($"Gönderen IP: {senderIP}, Port: {result.RemoteEndPoint.Port}");

                    if (receivedMessage.StartsWith("RFID_DEVICE:"))
                    {
                        // Parts beyond the third are ignored, so an address that contains ':'
                        // keeps only its first piece.
                        string[] parts = receivedMessage.Split(':'); // ":" ile mesajı parçala
                        if (parts.Length >= 3)
                        {
                            string displayName = parts[1]; // "Device" olsun (DisplayName)
                            string deviceIP = parts[2];    // IP adresi

                            string displayMessage = $"Cihaz bulundu: DisplayName = {displayName}, IP = {deviceIP}, Gönderen = {senderIP}";
                            AddMessage(displayMessage);

                            // Started from the button, the loop resumes on the UI thread after
                            // each await, so the direct branch is normally taken.
                            if (listBox1.InvokeRequired)
                                listBox1.Invoke((Action)(() => listBox1.Items.Add(displayMessage)));
                            else
                                listBox1.Items.Add(displayMessage);
                        }
                        else
                        {
                            AddMessage("Hata: Mesaj formatı eksik!");
                        }
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                AddMessage("UDP dinleme durduruldu.");
            }
            catch (Exception ex)
            {
                AddMessage($"Hata: {ex}");
            }
            finally
            {
                // Runs on every exit, so a later Udp Start click binds a fresh socket.
                udpClient?.Close(); // UDP istemcisini kapat
                isListening = false; // Dinleme bayrağını sıfırla
            }
        }

        /// <summary>
        /// Variant of the listener that binds port 55550 through the UdpClient constructor, without
        /// ReuseAddress or broadcast set. It adds entries to the list directly and logs only the
        /// message of any error.
        /// </summary>
        private async Task StartUdpListenerAsync2()
        {
            try
            {
                udpClient = new UdpClient(55550);
                AddMessage("UDP dinleme başlatıldı (Port: 55550)...");

                while (isListening) // Dinleme devam ederken döngüyü çalıştır
                {
                    var result = await udpClient.ReceiveAsync(); // Gelen UDP paketlerini async olarak al

                    string receivedMessage = Encoding.UTF8.GetString(result.Buffer); // Mesajı string'e çevir
                    string senderIP = result.RemoteEndPoint.Address.ToString();    // Gönderen IP'yi al

                    AddMessage("Ham mesaj: " + receivedMessage);

                    if (receivedMessage.StartsWith("RFID_DEVICE:"))
                    {
                        string[] parts = receivedMessage.Split(':'); // ":" ile mesajı parçala
                        if (parts.Length >= 3)
                        {
                            string displayName = parts[1]; // "Device" olsun (DisplayName)
                            string deviceIP = parts[2];    // IP adresi

                            string displayMessage = $"Cihaz bulundu: DisplayName = {displayName}, IP = {deviceIP}, Gönderen = {senderIP}";
                            AddMessage(displayMessage);
                            listBox1.Items.Add(displayMessage); // ListBox'a ekle
                        }
                        else
                        {
                            AddMessage("Hata: Mesaj formatı eksik!");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                AddMessage("Hata: " + ex.Message);
            }
            finally
            {
                udpClient?.Close(); // UDP istemcisini kapat
                isListening = false; // Dinleme bayrağını sıfırla
            }
        }

        /// <summary>
        /// Only clears the flag. The listener loop ends after its current receive completes, and
        /// its finally block then closes the socket.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            isListening = false;
            AddMessage("Dinleme durduruldu.");
        }
    }
}
