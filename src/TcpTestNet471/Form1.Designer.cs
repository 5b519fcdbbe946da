namespace TcpTestNet471
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.txtIpAddress = new System.Windows.Forms.ComboBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.btnBaglan = new System.Windows.Forms.Button();
            this.btnSesCal = new System.Windows.Forms.Button();
            this.btnRoleCek = new System.Windows.Forms.Button();
            this.btnRoleBirak = new System.Windows.Forms.Button();
            this.btnRoleCekBirak = new System.Windows.Forms.Button();
            this.txtSesSayisi = new System.Windows.Forms.TextBox();
            this.txtOtoSorgu = new System.Windows.Forms.TextBox();
            this.lblOtomatikSogru = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.txtOtoSorguSuresi = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblTimerCount = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtRoleTekrar = new System.Windows.Forms.TextBox();
            this.tmrRoleCekBirak = new System.Windows.Forms.Timer(this.components);
            this.txtRoleTekrarSayisi = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtRoleOponWaitMs = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnStop = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.btnSearchDevice = new System.Windows.Forms.Button();
            this.btnKartOku = new System.Windows.Forms.Button();
            this.btnQrModeOn = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.btnQrModeOff = new System.Windows.Forms.Button();
            this.comCihazVersion = new System.Windows.Forms.ComboBox();
            this.comCihazTip = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 18);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "İp /  Dns / Port";
            // 
            // txtIpAddress
            // 
            this.txtIpAddress.FormattingEnabled = true;
            this.txtIpAddress.Location = new System.Drawing.Point(91, 16);
            this.txtIpAddress.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtIpAddress.Name = "txtIpAddress";
            this.txtIpAddress.Size = new System.Drawing.Size(155, 21);
            this.txtIpAddress.TabIndex = 2;
            this.txtIpAddress.Text = "192.168.1.177";
            this.txtIpAddress.MouseUp += new System.Windows.Forms.MouseEventHandler(this.txtIpAddress_MouseUp);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.richTextBox1.Location = new System.Drawing.Point(11, 180);
            this.richTextBox1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(474, 237);
            this.richTextBox1.TabIndex = 4;
            this.richTextBox1.Text = "";
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(11, 92);
            this.listBox1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(474, 82);
            this.listBox1.TabIndex = 5;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // btnBaglan
            // 
            this.btnBaglan.Location = new System.Drawing.Point(250, 32);
            this.btnBaglan.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnBaglan.Name = "btnBaglan";
            this.btnBaglan.Size = new System.Drawing.Size(127, 53);
            this.btnBaglan.TabIndex = 0;
            this.btnBaglan.Text = "Bağlan";
            this.btnBaglan.UseVisualStyleBackColor = true;
            this.btnBaglan.Click += new System.EventHandler(this.btnBaglan_Click);
            // 
            // btnSesCal
            // 
            this.btnSesCal.Enabled = false;
            this.btnSesCal.Location = new System.Drawing.Point(516, 212);
            this.btnSesCal.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnSesCal.Name = "btnSesCal";
            this.btnSesCal.Size = new System.Drawing.Size(87, 25);
            this.btnSesCal.TabIndex = 6;
            this.btnSesCal.Text = "Ses Çal";
            this.btnSesCal.UseVisualStyleBackColor = true;
            this.btnSesCal.Click += new System.EventHandler(this.btnSesCal_Click);
            // 
            // btnRoleCek
            // 
            this.btnRoleCek.Enabled = false;
            this.btnRoleCek.Location = new System.Drawing.Point(516, 241);
            this.btnRoleCek.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnRoleCek.Name = "btnRoleCek";
            this.btnRoleCek.Size = new System.Drawing.Size(87, 25);
            this.btnRoleCek.TabIndex = 7;
            this.btnRoleCek.Text = "Role Çek";
            this.btnRoleCek.UseVisualStyleBackColor = true;
            this.btnRoleCek.Click += new System.EventHandler(this.btnRoleCek_Click);
            // 
            // btnRoleBirak
            // 
            this.btnRoleBirak.Enabled = false;
            this.btnRoleBirak.Location = new System.Drawing.Point(607, 241);
            this.btnRoleBirak.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnRoleBirak.Name = "btnRoleBirak";
            this.btnRoleBirak.Size = new System.Drawing.Size(87, 25);
            this.btnRoleBirak.TabIndex = 7;
            this.btnRoleBirak.Text = "Role Bırak";
            this.btnRoleBirak.UseVisualStyleBackColor = true;
            this.btnRoleBirak.Click += new System.EventHandler(this.btnRoleBirak_Click);
            // 
            // btnRoleCekBirak
            // 
            this.btnRoleCekBirak.Enabled = false;
            this.btnRoleCekBirak.Location = new System.Drawing.Point(10, 62);
            this.btnRoleCekBirak.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnRoleCekBirak.Name = "btnRoleCekBirak";
            this.btnRoleCekBirak.Size = new System.Drawing.Size(87, 25);
            this.btnRoleCekBirak.TabIndex = 8;
            this.btnRoleCekBirak.Text = "Role Çek-Bırak";
            this.btnRoleCekBirak.UseVisualStyleBackColor = true;
            this.btnRoleCekBirak.Click += new System.EventHandler(this.btnRoleCekBirak_Click);
            // 
            // txtSesSayisi
            // 
            this.txtSesSayisi.Enabled = false;
            this.txtSesSayisi.Location = new System.Drawing.Point(607, 215);
            this.txtSesSayisi.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtSesSayisi.Name = "txtSesSayisi";
            this.txtSesSayisi.Size = new System.Drawing.Size(40, 20);
            this.txtSesSayisi.TabIndex = 10;
            this.txtSesSayisi.Text = "1";
            // 
            // txtOtoSorgu
            // 
            this.txtOtoSorgu.Enabled = false;
            this.txtOtoSorgu.Location = new System.Drawing.Point(102, 9);
            this.txtOtoSorgu.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtOtoSorgu.Name = "txtOtoSorgu";
            this.txtOtoSorgu.Size = new System.Drawing.Size(88, 20);
            this.txtOtoSorgu.TabIndex = 10;
            this.txtOtoSorgu.Text = "99";
            // 
            // lblOtomatikSogru
            // 
            this.lblOtomatikSogru.AutoSize = true;
            this.lblOtomatikSogru.Location = new System.Drawing.Point(11, 11);
            this.lblOtomatikSogru.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblOtomatikSogru.Name = "lblOtomatikSogru";
            this.lblOtomatikSogru.Size = new System.Drawing.Size(89, 13);
            this.lblOtomatikSogru.TabIndex = 12;
            this.lblOtomatikSogru.Text = "Oto Gidecek Kod";
            // 
            // button2
            // 
            this.button2.Enabled = false;
            this.button2.Location = new System.Drawing.Point(75, 53);
            this.button2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(113, 39);
            this.button2.TabIndex = 13;
            this.button2.Text = "HandShake Başlat";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // txtOtoSorguSuresi
            // 
            this.txtOtoSorguSuresi.Enabled = false;
            this.txtOtoSorguSuresi.Location = new System.Drawing.Point(101, 31);
            this.txtOtoSorguSuresi.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtOtoSorguSuresi.Name = "txtOtoSorguSuresi";
            this.txtOtoSorguSuresi.Size = new System.Drawing.Size(88, 20);
            this.txtOtoSorguSuresi.TabIndex = 10;
            this.txtOtoSorguSuresi.Text = "15000";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(41, 32);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Mili Saniye";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.lblTimerCount);
            this.panel1.Controls.Add(this.lblOtomatikSogru);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.txtOtoSorgu);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.txtOtoSorguSuresi);
            this.panel1.Location = new System.Drawing.Point(516, 11);
            this.panel1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(262, 99);
            this.panel1.TabIndex = 14;
            // 
            // lblTimerCount
            // 
            this.lblTimerCount.AutoSize = true;
            this.lblTimerCount.ForeColor = System.Drawing.Color.Red;
            this.lblTimerCount.Location = new System.Drawing.Point(11, 63);
            this.lblTimerCount.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTimerCount.Name = "lblTimerCount";
            this.lblTimerCount.Size = new System.Drawing.Size(13, 13);
            this.lblTimerCount.TabIndex = 14;
            this.lblTimerCount.Text = "0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 32);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(93, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "Saniyede Tekrarla";
            // 
            // txtRoleTekrar
            // 
            this.txtRoleTekrar.Location = new System.Drawing.Point(101, 29);
            this.txtRoleTekrar.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtRoleTekrar.Name = "txtRoleTekrar";
            this.txtRoleTekrar.Size = new System.Drawing.Size(50, 20);
            this.txtRoleTekrar.TabIndex = 15;
            this.txtRoleTekrar.Text = "0";
            // 
            // tmrRoleCekBirak
            // 
            this.tmrRoleCekBirak.Interval = 1000;
            this.tmrRoleCekBirak.Tick += new System.EventHandler(this.tmrRoleCekBirak_Tick);
            // 
            // txtRoleTekrarSayisi
            // 
            this.txtRoleTekrarSayisi.AutoSize = true;
            this.txtRoleTekrarSayisi.ForeColor = System.Drawing.Color.Red;
            this.txtRoleTekrarSayisi.Location = new System.Drawing.Point(177, 32);
            this.txtRoleTekrarSayisi.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.txtRoleTekrarSayisi.Name = "txtRoleTekrarSayisi";
            this.txtRoleTekrarSayisi.Size = new System.Drawing.Size(13, 13);
            this.txtRoleTekrarSayisi.TabIndex = 15;
            this.txtRoleTekrarSayisi.Text = "0";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 6);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(81, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = "Milisaniye bekle";
            // 
            // txtRoleOponWaitMs
            // 
            this.txtRoleOponWaitMs.Location = new System.Drawing.Point(102, 3);
            this.txtRoleOponWaitMs.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtRoleOponWaitMs.Name = "txtRoleOponWaitMs";
            this.txtRoleOponWaitMs.Size = new System.Drawing.Size(50, 20);
            this.txtRoleOponWaitMs.TabIndex = 17;
            this.txtRoleOponWaitMs.Text = "500";
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.btnStop);
            this.panel2.Controls.Add(this.btnRoleCekBirak);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.txtRoleTekrar);
            this.panel2.Controls.Add(this.txtRoleOponWaitMs);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.txtRoleTekrarSayisi);
            this.panel2.Location = new System.Drawing.Point(516, 114);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(262, 92);
            this.panel2.TabIndex = 19;
            // 
            // btnStop
            // 
            this.btnStop.Enabled = false;
            this.btnStop.Location = new System.Drawing.Point(103, 61);
            this.btnStop.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(49, 25);
            this.btnStop.TabIndex = 19;
            this.btnStop.Text = "Durdur";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(410, 19);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 20;
            this.button3.Text = "Udp Start";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(410, 49);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 23);
            this.button4.TabIndex = 21;
            this.button4.Text = "Udp Stop";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // btnSearchDevice
            // 
            this.btnSearchDevice.Location = new System.Drawing.Point(21, 56);
            this.btnSearchDevice.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnSearchDevice.Name = "btnSearchDevice";
            this.btnSearchDevice.Size = new System.Drawing.Size(65, 29);
            this.btnSearchDevice.TabIndex = 0;
            this.btnSearchDevice.Text = "Cihaz Ara";
            this.btnSearchDevice.UseVisualStyleBackColor = true;
            this.btnSearchDevice.Click += new System.EventHandler(this.btnSearchDevice_Click);
            // 
            // btnKartOku
            // 
            this.btnKartOku.Enabled = false;
            this.btnKartOku.Location = new System.Drawing.Point(606, 269);
            this.btnKartOku.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnKartOku.Name = "btnKartOku";
            this.btnKartOku.Size = new System.Drawing.Size(87, 25);
            this.btnKartOku.TabIndex = 9;
            this.btnKartOku.Text = "Kart Oku";
            this.btnKartOku.UseVisualStyleBackColor = true;
            this.btnKartOku.Click += new System.EventHandler(this.btnKartOku_Click);
            // 
            // btnQrModeOn
            // 
            this.btnQrModeOn.Enabled = false;
            this.btnQrModeOn.Location = new System.Drawing.Point(514, 270);
            this.btnQrModeOn.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnQrModeOn.Name = "btnQrModeOn";
            this.btnQrModeOn.Size = new System.Drawing.Size(87, 23);
            this.btnQrModeOn.TabIndex = 9;
            this.btnQrModeOn.Text = "QR Mode On";
            this.btnQrModeOn.UseVisualStyleBackColor = true;
            this.btnQrModeOn.Click += new System.EventHandler(this.btnQrModeOn_Click);
            // 
            // textBox1
            // 
            this.textBox1.Enabled = false;
            this.textBox1.Location = new System.Drawing.Point(697, 301);
            this.textBox1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(70, 20);
            this.textBox1.TabIndex = 10;
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(606, 300);
            this.button1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 23);
            this.button1.TabIndex = 11;
            this.button1.Text = "Sorgu Gönder";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // btnQrModeOff
            // 
            this.btnQrModeOff.Enabled = false;
            this.btnQrModeOff.Location = new System.Drawing.Point(514, 299);
            this.btnQrModeOff.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnQrModeOff.Name = "btnQrModeOff";
            this.btnQrModeOff.Size = new System.Drawing.Size(87, 23);
            this.btnQrModeOff.TabIndex = 9;
            this.btnQrModeOff.Text = "QR Mode Off";
            this.btnQrModeOff.UseVisualStyleBackColor = true;
            this.btnQrModeOff.Click += new System.EventHandler(this.btnQrModeOff_Click);
            // 
            // comCihazVersion
            // 
            this.comCihazVersion.FormattingEnabled = true;
            this.comCihazVersion.Items.AddRange(new object[] {
            "CRLF",
            "V2"});
            this.comCihazVersion.Location = new System.Drawing.Point(91, 65);
            this.comCihazVersion.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.comCihazVersion.Name = "comCihazVersion";
            this.comCihazVersion.Size = new System.Drawing.Size(155, 21);
            this.comCihazVersion.TabIndex = 3;
            // 
            // comCihazTip
            // 
            this.comCihazTip.FormattingEnabled = true;
            this.comCihazTip.Items.AddRange(new object[] {
            "RaltevexSorgusuzTcp",
            "Kart",
            "KartV24",
            "Karekod"});
            this.comCihazTip.Location = new System.Drawing.Point(91, 40);
            this.comCihazTip.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.comCihazTip.Name = "comCihazTip";
            this.comCihazTip.Size = new System.Drawing.Size(155, 21);
            this.comCihazTip.TabIndex = 3;
            this.comCihazTip.SelectedIndexChanged += new System.EventHandler(this.comCihazTip_SelectedIndexChanged);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(762, 429);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.txtSesSayisi);
            this.Controls.Add(this.btnQrModeOff);
            this.Controls.Add(this.btnQrModeOn);
            this.Controls.Add(this.btnKartOku);
            this.Controls.Add(this.btnRoleBirak);
            this.Controls.Add(this.btnRoleCek);
            this.Controls.Add(this.btnSesCal);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.comCihazVersion);
            this.Controls.Add(this.comCihazTip);
            this.Controls.Add(this.txtIpAddress);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnBaglan);
            this.Controls.Add(this.btnSearchDevice);
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox txtIpAddress;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button btnBaglan;
        private System.Windows.Forms.Button btnSesCal;
        private System.Windows.Forms.Button btnRoleCek;
        private System.Windows.Forms.Button btnRoleBirak;
        private System.Windows.Forms.Button btnRoleCekBirak;
        private System.Windows.Forms.TextBox txtSesSayisi;
        private System.Windows.Forms.TextBox txtOtoSorgu;
        private System.Windows.Forms.Label lblOtomatikSogru;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TextBox txtOtoSorguSuresi;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblTimerCount;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtRoleTekrar;
        private System.Windows.Forms.Timer tmrRoleCekBirak;
        private System.Windows.Forms.Label txtRoleTekrarSayisi;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtRoleOponWaitMs;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button btnSearchDevice;
        private System.Windows.Forms.Button btnKartOku;
        private System.Windows.Forms.Button btnQrModeOn;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnQrModeOff;
        private System.Windows.Forms.ComboBox comCihazVersion;
        private System.Windows.Forms.ComboBox comCihazTip;
    }
}
