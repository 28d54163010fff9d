namespace FtpGuarder
{
    partial class frmFtpGCfg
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

        private void InitializeComponent()
        {
            this.tcFtpCfg = new System.Windows.Forms.TabControl();
            this.tpgGroup = new System.Windows.Forms.TabPage();
            this.grpLsppro = new System.Windows.Forms.GroupBox();
            this.btnPrgPath = new System.Windows.Forms.Button();
            this.edtPrgPath = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.btnLspPath = new System.Windows.Forms.Button();
            this.edtLspPath = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.grpGroup = new System.Windows.Forms.GroupBox();
            this.edtLedName = new System.Windows.Forms.TextBox();
            this.edtGrpName2 = new System.Windows.Forms.TextBox();
            this.edtGrpName1 = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.tpgFtp = new System.Windows.Forms.TabPage();
            this.cbbEncoding = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.btnLocalPath = new System.Windows.Forms.Button();
            this.edtRemotStatusPath = new System.Windows.Forms.TextBox();
            this.edtRemotDataPath = new System.Windows.Forms.TextBox();
            this.edtLocalPath = new System.Windows.Forms.TextBox();
            this.edtFtpPsw = new System.Windows.Forms.TextBox();
            this.edtFtpUser = new System.Windows.Forms.TextBox();
            this.edtFtpPort = new System.Windows.Forms.TextBox();
            this.edtFtpHost = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tpgTimer = new System.Windows.Forms.TabPage();
            this.grpTimerStatus = new System.Windows.Forms.GroupBox();
            this.nudTimeStatus = new System.Windows.Forms.NumericUpDown();
            this.lblStatusTime2 = new System.Windows.Forms.Label();
            this.lblStatusTime1 = new System.Windows.Forms.Label();
            this.chkNoStatus = new System.Windows.Forms.CheckBox();
            this.grpTimerClear = new System.Windows.Forms.GroupBox();
            this.pnlClrWeek = new System.Windows.Forms.Panel();
            this.cbbClrWeek = new System.Windows.Forms.ComboBox();
            this.pnlClrDay = new System.Windows.Forms.Panel();
            this.chkClrW7 = new System.Windows.Forms.CheckBox();
            this.chkClrW6 = new System.Windows.Forms.CheckBox();
            this.chkClrW5 = new System.Windows.Forms.CheckBox();
            this.chkClrW4 = new System.Windows.Forms.CheckBox();
            this.chkClrW3 = new System.Windows.Forms.CheckBox();
            this.chkClrW2 = new System.Windows.Forms.CheckBox();
            this.chkClrW1 = new System.Windows.Forms.CheckBox();
            this.pnlClrMon = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.nudClrMonDays = new System.Windows.Forms.NumericUpDown();
            this.cbbClear = new System.Windows.Forms.ComboBox();
            this.grpTimerDownload = new System.Windows.Forms.GroupBox();
            this.pnlMin = new System.Windows.Forms.Panel();
            this.label16 = new System.Windows.Forms.Label();
            this.cbbUpdTime = new System.Windows.Forms.ComboBox();
            this.nudValue = new System.Windows.Forms.NumericUpDown();
            this.pnlWeek = new System.Windows.Forms.Panel();
            this.cbbWeek = new System.Windows.Forms.ComboBox();
            this.pnlMon = new System.Windows.Forms.Panel();
            this.label15 = new System.Windows.Forms.Label();
            this.nudDays = new System.Windows.Forms.NumericUpDown();
            this.pnlDay = new System.Windows.Forms.Panel();
            this.chkW7 = new System.Windows.Forms.CheckBox();
            this.chkW6 = new System.Windows.Forms.CheckBox();
            this.chkW5 = new System.Windows.Forms.CheckBox();
            this.chkW4 = new System.Windows.Forms.CheckBox();
            this.chkW3 = new System.Windows.Forms.CheckBox();
            this.chkW2 = new System.Windows.Forms.CheckBox();
            this.chkW1 = new System.Windows.Forms.CheckBox();
            this.lblZai = new System.Windows.Forms.Label();
            this.lblUpdPrg = new System.Windows.Forms.Label();
            this.dtpUpdTime = new System.Windows.Forms.DateTimePicker();
            this.cbbUpdate = new System.Windows.Forms.ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.chkAutoRun = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.tcFtpCfg.SuspendLayout();
            this.tpgGroup.SuspendLayout();
            this.grpLsppro.SuspendLayout();
            this.grpGroup.SuspendLayout();
            this.tpgFtp.SuspendLayout();
            this.tpgTimer.SuspendLayout();
            this.grpTimerStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTimeStatus)).BeginInit();
            this.grpTimerClear.SuspendLayout();
            this.pnlClrWeek.SuspendLayout();
            this.pnlClrDay.SuspendLayout();
            this.pnlClrMon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudClrMonDays)).BeginInit();
            this.grpTimerDownload.SuspendLayout();
            this.pnlMin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).BeginInit();
            this.pnlWeek.SuspendLayout();
            this.pnlMon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDays)).BeginInit();
            this.pnlDay.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcFtpCfg
            // 
            this.tcFtpCfg.Controls.Add(this.tpgGroup);
            this.tcFtpCfg.Controls.Add(this.tpgFtp);
            this.tcFtpCfg.Controls.Add(this.tpgTimer);
            this.tcFtpCfg.Location = new System.Drawing.Point(12, 12);
            this.tcFtpCfg.Name = "tcFtpCfg";
            this.tcFtpCfg.SelectedIndex = 0;
            this.tcFtpCfg.Size = new System.Drawing.Size(537, 231);
            this.tcFtpCfg.TabIndex = 0;
            // 
            // tpgGroup
            // 
            this.tpgGroup.Controls.Add(this.grpLsppro);
            this.tpgGroup.Controls.Add(this.grpGroup);
            this.tpgGroup.Location = new System.Drawing.Point(4, 22);
            this.tpgGroup.Name = "tpgGroup";
            this.tpgGroup.Padding = new System.Windows.Forms.Padding(3);
            this.tpgGroup.Size = new System.Drawing.Size(529, 205);
            this.tpgGroup.TabIndex = 1;
            this.tpgGroup.Text = "显示屏设置";
            this.tpgGroup.UseVisualStyleBackColor = true;
            // 
            // grpLsppro
            // 
            this.grpLsppro.Controls.Add(this.btnPrgPath);
            this.grpLsppro.Controls.Add(this.edtPrgPath);
            this.grpLsppro.Controls.Add(this.label9);
            this.grpLsppro.Controls.Add(this.btnLspPath);
            this.grpLsppro.Controls.Add(this.edtLspPath);
            this.grpLsppro.Controls.Add(this.label8);
            this.grpLsppro.Location = new System.Drawing.Point(6, 112);
            this.grpLsppro.Name = "grpLsppro";
            this.grpLsppro.Size = new System.Drawing.Size(517, 87);
            this.grpLsppro.TabIndex = 1;
            this.grpLsppro.TabStop = false;
            this.grpLsppro.Text = "播放器";
            // 
            // btnPrgPath
            // 
            this.btnPrgPath.Location = new System.Drawing.Point(444, 68);
            this.btnPrgPath.Name = "btnPrgPath";
            this.btnPrgPath.Size = new System.Drawing.Size(46, 23);
            this.btnPrgPath.TabIndex = 19;
            this.btnPrgPath.Text = "浏览";
            this.btnPrgPath.UseVisualStyleBackColor = true;
            this.btnPrgPath.Visible = false;
            this.btnPrgPath.Click += new System.EventHandler(this.btnPrgPath_Click);
            // 
            // edtPrgPath
            // 
            this.edtPrgPath.Location = new System.Drawing.Point(113, 69);
            this.edtPrgPath.Name = "edtPrgPath";
            this.edtPrgPath.Size = new System.Drawing.Size(329, 21);
            this.edtPrgPath.TabIndex = 18;
            this.edtPrgPath.Visible = false;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(36, 72);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(71, 12);
            this.label9.TabIndex = 17;
            this.label9.Text = "节目表路径:";
            this.label9.Visible = false;
            // 
            // btnLspPath
            // 
            this.btnLspPath.Location = new System.Drawing.Point(444, 37);
            this.btnLspPath.Name = "btnLspPath";
            this.btnLspPath.Size = new System.Drawing.Size(46, 23);
            this.btnLspPath.TabIndex = 16;
            this.btnLspPath.Text = "浏览";
            this.btnLspPath.UseVisualStyleBackColor = true;
            this.btnLspPath.Click += new System.EventHandler(this.btnLspPath_Click);
            // 
            // edtLspPath
            // 
            this.edtLspPath.Location = new System.Drawing.Point(113, 38);
            this.edtLspPath.Name = "edtLspPath";
            this.edtLspPath.Size = new System.Drawing.Size(329, 21);
            this.edtLspPath.TabIndex = 15;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(36, 41);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(71, 12);
            this.label8.TabIndex = 0;
            this.label8.Text = "播放器路径:";
            // 
            // grpGroup
            // 
            this.grpGroup.Controls.Add(this.edtLedName);
            this.grpGroup.Controls.Add(this.edtGrpName2);
            this.grpGroup.Controls.Add(this.edtGrpName1);
            this.grpGroup.Controls.Add(this.label12);
            this.grpGroup.Controls.Add(this.label11);
            this.grpGroup.Controls.Add(this.label10);
            this.grpGroup.Location = new System.Drawing.Point(6, 6);
            this.grpGroup.Name = "grpGroup";
            this.grpGroup.Size = new System.Drawing.Size(517, 100);
            this.grpGroup.TabIndex = 0;
            this.grpGroup.TabStop = false;
            this.grpGroup.Text = "分组定义";
            // 
            // edtLedName
            // 
            this.edtLedName.Location = new System.Drawing.Point(151, 68);
            this.edtLedName.Name = "edtLedName";
            this.edtLedName.Size = new System.Drawing.Size(252, 21);
            this.edtLedName.TabIndex = 5;
            // 
            // edtGrpName2
            // 
            this.edtGrpName2.Location = new System.Drawing.Point(151, 41);
            this.edtGrpName2.Name = "edtGrpName2";
            this.edtGrpName2.Size = new System.Drawing.Size(252, 21);
            this.edtGrpName2.TabIndex = 4;
            // 
            // edtGrpName1
            // 
            this.edtGrpName1.Location = new System.Drawing.Point(151, 14);
            this.edtGrpName1.Name = "edtGrpName1";
            this.edtGrpName1.Size = new System.Drawing.Size(252, 21);
            this.edtGrpName1.TabIndex = 3;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(74, 71);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(71, 12);
            this.label12.TabIndex = 2;
            this.label12.Text = "显示屏名称:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(86, 44);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(59, 12);
            this.label11.TabIndex = 1;
            this.label11.Text = "二级组名:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(86, 17);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(59, 12);
            this.label10.TabIndex = 0;
            this.label10.Text = "一级组名:";
            // 
            // tpgFtp
            // 
            this.tpgFtp.Controls.Add(this.cbbEncoding);
            this.tpgFtp.Controls.Add(this.label14);
            this.tpgFtp.Controls.Add(this.btnLocalPath);
            this.tpgFtp.Controls.Add(this.edtRemotStatusPath);
            this.tpgFtp.Controls.Add(this.edtRemotDataPath);
            this.tpgFtp.Controls.Add(this.edtLocalPath);
            this.tpgFtp.Controls.Add(this.edtFtpPsw);
            this.tpgFtp.Controls.Add(this.edtFtpUser);
            this.tpgFtp.Controls.Add(this.edtFtpPort);
            this.tpgFtp.Controls.Add(this.edtFtpHost);
            this.tpgFtp.Controls.Add(this.label7);
            this.tpgFtp.Controls.Add(this.label6);
            this.tpgFtp.Controls.Add(this.label5);
            this.tpgFtp.Controls.Add(this.label4);
            this.tpgFtp.Controls.Add(this.label3);
            this.tpgFtp.Controls.Add(this.label2);
            this.tpgFtp.Controls.Add(this.label1);
            this.tpgFtp.Location = new System.Drawing.Point(4, 22);
            this.tpgFtp.Name = "tpgFtp";
            this.tpgFtp.Padding = new System.Windows.Forms.Padding(3);
            this.tpgFtp.Size = new System.Drawing.Size(529, 205);
            this.tpgFtp.TabIndex = 0;
            this.tpgFtp.Text = "FTP参数";
            this.tpgFtp.UseVisualStyleBackColor = true;
            // 
            // cbbEncoding
            // 
            this.cbbEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbEncoding.FormattingEnabled = true;
            this.cbbEncoding.Items.AddRange(new object[] {
            "ASCII",
            "UTF-8",
            "UTF-16",
            "GBK",
            "GB18030",
            "BIG5",
            "Big5-HKSCS"});
            this.cbbEncoding.Location = new System.Drawing.Point(386, 38);
            this.cbbEncoding.Name = "cbbEncoding";
            this.cbbEncoding.Size = new System.Drawing.Size(121, 20);
            this.cbbEncoding.TabIndex = 23;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(255, 41);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(125, 12);
            this.label14.TabIndex = 22;
            this.label14.Text = "FTP服务器编码字符集:";
            // 
            // btnLocalPath
            // 
            this.btnLocalPath.Location = new System.Drawing.Point(461, 118);
            this.btnLocalPath.Name = "btnLocalPath";
            this.btnLocalPath.Size = new System.Drawing.Size(46, 23);
            this.btnLocalPath.TabIndex = 14;
            this.btnLocalPath.Text = "浏览";
            this.btnLocalPath.UseVisualStyleBackColor = true;
            this.btnLocalPath.Click += new System.EventHandler(this.btnLocalPath_Click);
            // 
            // edtRemotStatusPath
            // 
            this.edtRemotStatusPath.Location = new System.Drawing.Point(129, 173);
            this.edtRemotStatusPath.Name = "edtRemotStatusPath";
            this.edtRemotStatusPath.Size = new System.Drawing.Size(381, 21);
            this.edtRemotStatusPath.TabIndex = 13;
            this.edtRemotStatusPath.Visible = false;
            // 
            // edtRemotDataPath
            // 
            this.edtRemotDataPath.Location = new System.Drawing.Point(129, 146);
            this.edtRemotDataPath.Name = "edtRemotDataPath";
            this.edtRemotDataPath.Size = new System.Drawing.Size(381, 21);
            this.edtRemotDataPath.TabIndex = 12;
            this.edtRemotDataPath.Visible = false;
            // 
            // edtLocalPath
            // 
            this.edtLocalPath.Location = new System.Drawing.Point(129, 119);
            this.edtLocalPath.Name = "edtLocalPath";
            this.edtLocalPath.Size = new System.Drawing.Size(329, 21);
            this.edtLocalPath.TabIndex = 11;
            // 
            // edtFtpPsw
            // 
            this.edtFtpPsw.Location = new System.Drawing.Point(129, 92);
            this.edtFtpPsw.Name = "edtFtpPsw";
            this.edtFtpPsw.Size = new System.Drawing.Size(100, 21);
            this.edtFtpPsw.TabIndex = 10;
            // 
            // edtFtpUser
            // 
            this.edtFtpUser.Location = new System.Drawing.Point(129, 65);
            this.edtFtpUser.Name = "edtFtpUser";
            this.edtFtpUser.Size = new System.Drawing.Size(100, 21);
            this.edtFtpUser.TabIndex = 9;
            // 
            // edtFtpPort
            // 
            this.edtFtpPort.Location = new System.Drawing.Point(129, 38);
            this.edtFtpPort.Name = "edtFtpPort";
            this.edtFtpPort.Size = new System.Drawing.Size(100, 21);
            this.edtFtpPort.TabIndex = 8;
            // 
            // edtFtpHost
            // 
            this.edtFtpHost.Location = new System.Drawing.Point(129, 11);
            this.edtFtpHost.Name = "edtFtpHost";
            this.edtFtpHost.Size = new System.Drawing.Size(211, 21);
            this.edtFtpHost.TabIndex = 7;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(16, 176);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(107, 12);
            this.label7.TabIndex = 6;
            this.label7.Text = "远程状态文件路径:";
            this.label7.Visible = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(64, 122);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(59, 12);
            this.label6.TabIndex = 5;
            this.label6.Text = "本地路径:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(16, 149);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(107, 12);
            this.label5.TabIndex = 4;
            this.label5.Text = "远程数据文件路径:";
            this.label5.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(70, 95);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 3;
            this.label4.Text = "FTP密码:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(58, 68);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 2;
            this.label3.Text = "FTP用户名:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(113, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "FTP服务器通讯端口:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(34, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "FTP服务器地址:";
            // 
            // tpgTimer
            // 
            this.tpgTimer.Controls.Add(this.grpTimerStatus);
            this.tpgTimer.Controls.Add(this.grpTimerClear);
            this.tpgTimer.Controls.Add(this.grpTimerDownload);
            this.tpgTimer.Location = new System.Drawing.Point(4, 22);
            this.tpgTimer.Name = "tpgTimer";
            this.tpgTimer.Padding = new System.Windows.Forms.Padding(3);
            this.tpgTimer.Size = new System.Drawing.Size(529, 205);
            this.tpgTimer.TabIndex = 2;
            this.tpgTimer.Text = "定时参数";
            this.tpgTimer.UseVisualStyleBackColor = true;
            // 
            // grpTimerStatus
            // 
            this.grpTimerStatus.Controls.Add(this.nudTimeStatus);
            this.grpTimerStatus.Controls.Add(this.lblStatusTime2);
            this.grpTimerStatus.Controls.Add(this.lblStatusTime1);
            this.grpTimerStatus.Controls.Add(this.chkNoStatus);
            this.grpTimerStatus.Location = new System.Drawing.Point(6, 132);
            this.grpTimerStatus.Name = "grpTimerStatus";
            this.grpTimerStatus.Size = new System.Drawing.Size(517, 67);
            this.grpTimerStatus.TabIndex = 2;
            this.grpTimerStatus.TabStop = false;
            this.grpTimerStatus.Text = "状态反馈";
            // 
            // nudTimeStatus
            // 
            this.nudTimeStatus.Location = new System.Drawing.Point(63, 40);
            this.nudTimeStatus.Maximum = new decimal(new int[] {
            480,
            0,
            0,
            0});
            this.nudTimeStatus.Name = "nudTimeStatus";
            this.nudTimeStatus.Size = new System.Drawing.Size(120, 21);
            this.nudTimeStatus.TabIndex = 3;
            this.nudTimeStatus.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // lblStatusTime2
            // 
            this.lblStatusTime2.AutoSize = true;
            this.lblStatusTime2.Location = new System.Drawing.Point(189, 44);
            this.lblStatusTime2.Name = "lblStatusTime2";
            this.lblStatusTime2.Size = new System.Drawing.Size(161, 12);
            this.lblStatusTime2.TabIndex = 2;
            this.lblStatusTime2.Text = "分钟回传一次本地运行状态。";
            // 
            // lblStatusTime1
            // 
            this.lblStatusTime1.AutoSize = true;
            this.lblStatusTime1.Location = new System.Drawing.Point(28, 44);
            this.lblStatusTime1.Name = "lblStatusTime1";
            this.lblStatusTime1.Size = new System.Drawing.Size(29, 12);
            this.lblStatusTime1.TabIndex = 1;
            this.lblStatusTime1.Text = "每隔";
            // 
            // chkNoStatus
            // 
            this.chkNoStatus.AutoSize = true;
            this.chkNoStatus.Location = new System.Drawing.Point(32, 20);
            this.chkNoStatus.Name = "chkNoStatus";
            this.chkNoStatus.Size = new System.Drawing.Size(108, 16);
            this.chkNoStatus.TabIndex = 0;
            this.chkNoStatus.Text = "不回传运行状态";
            this.chkNoStatus.UseVisualStyleBackColor = true;
            // 
            // grpTimerClear
            // 
            this.grpTimerClear.Controls.Add(this.pnlClrWeek);
            this.grpTimerClear.Controls.Add(this.pnlClrDay);
            this.grpTimerClear.Controls.Add(this.pnlClrMon);
            this.grpTimerClear.Controls.Add(this.cbbClear);
            this.grpTimerClear.Location = new System.Drawing.Point(6, 69);
            this.grpTimerClear.Name = "grpTimerClear";
            this.grpTimerClear.Size = new System.Drawing.Size(517, 57);
            this.grpTimerClear.TabIndex = 1;
            this.grpTimerClear.TabStop = false;
            this.grpTimerClear.Text = "清除垃圾";
            // 
            // pnlClrWeek
            // 
            this.pnlClrWeek.Controls.Add(this.cbbClrWeek);
            this.pnlClrWeek.Location = new System.Drawing.Point(370, 17);
            this.pnlClrWeek.Name = "pnlClrWeek";
            this.pnlClrWeek.Size = new System.Drawing.Size(282, 40);
            this.pnlClrWeek.TabIndex = 10;
            // 
            // cbbClrWeek
            // 
            this.cbbClrWeek.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbClrWeek.FormattingEnabled = true;
            this.cbbClrWeek.Items.AddRange(new object[] {
            "星期日",
            "星期一",
            "星期二",
            "星期三",
            "星期四",
            "星期五",
            "星期六"});
            this.cbbClrWeek.Location = new System.Drawing.Point(81, 9);
            this.cbbClrWeek.Name = "cbbClrWeek";
            this.cbbClrWeek.Size = new System.Drawing.Size(121, 20);
            this.cbbClrWeek.TabIndex = 0;
            // 
            // pnlClrDay
            // 
            this.pnlClrDay.Controls.Add(this.chkClrW7);
            this.pnlClrDay.Controls.Add(this.chkClrW6);
            this.pnlClrDay.Controls.Add(this.chkClrW5);
            this.pnlClrDay.Controls.Add(this.chkClrW4);
            this.pnlClrDay.Controls.Add(this.chkClrW3);
            this.pnlClrDay.Controls.Add(this.chkClrW2);
            this.pnlClrDay.Controls.Add(this.chkClrW1);
            this.pnlClrDay.Location = new System.Drawing.Point(116, 8);
            this.pnlClrDay.Name = "pnlClrDay";
            this.pnlClrDay.Size = new System.Drawing.Size(282, 40);
            this.pnlClrDay.TabIndex = 9;
            this.pnlClrDay.Visible = false;
            // 
            // chkClrW7
            // 
            this.chkClrW7.AutoSize = true;
            this.chkClrW7.ForeColor = System.Drawing.Color.OrangeRed;
            this.chkClrW7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkClrW7.Location = new System.Drawing.Point(135, 21);
            this.chkClrW7.Name = "chkClrW7";
            this.chkClrW7.Size = new System.Drawing.Size(60, 16);
            this.chkClrW7.TabIndex = 14;
            this.chkClrW7.Text = "星期日";
            this.chkClrW7.UseVisualStyleBackColor = true;
            // 
            // chkClrW6
            // 
            this.chkClrW6.AutoSize = true;
            this.chkClrW6.ForeColor = System.Drawing.Color.Green;
            this.chkClrW6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkClrW6.Location = new System.Drawing.Point(69, 21);
            this.chkClrW6.Name = "chkClrW6";
            this.chkClrW6.Size = new System.Drawing.Size(60, 16);
            this.chkClrW6.TabIndex = 13;
            this.chkClrW6.Text = "星期六";
            this.chkClrW6.UseVisualStyleBackColor = true;
            // 
            // chkClrW5
            // 
            this.chkClrW5.AutoSize = true;
            this.chkClrW5.Checked = true;
            this.chkClrW5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkClrW5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkClrW5.Location = new System.Drawing.Point(3, 21);
            this.chkClrW5.Name = "chkClrW5";
            this.chkClrW5.Size = new System.Drawing.Size(60, 16);
            this.chkClrW5.TabIndex = 12;
            this.chkClrW5.Text = "星期五";
            this.chkClrW5.UseVisualStyleBackColor = true;
            // 
            // chkClrW4
            // 
            this.chkClrW4.AutoSize = true;
            this.chkClrW4.Checked = true;
            this.chkClrW4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkClrW4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkClrW4.Location = new System.Drawing.Point(201, 3);
            this.chkClrW4.Name = "chkClrW4";
            this.chkClrW4.Size = new System.Drawing.Size(60, 16);
            this.chkClrW4.TabIndex = 11;
            this.chkClrW4.Text = "星期四";
            this.chkClrW4.UseVisualStyleBackColor = true;
            // 
            // chkClrW3
            // 
            this.chkClrW3.AutoSize = true;
            this.chkClrW3.Checked = true;
            this.chkClrW3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkClrW3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkClrW3.Location = new System.Drawing.Point(135, 3);
            this.chkClrW3.Name = "chkClrW3";
            this.chkClrW3.Size = new System.Drawing.Size(60, 16);
            this.chkClrW3.TabIndex = 10;
            this.chkClrW3.Text = "星期三";
            this.chkClrW3.UseVisualStyleBackColor = true;
            // 
            // chkClrW2
            // 
            this.chkClrW2.AutoSize = true;
            this.chkClrW2.Checked = true;
            this.chkClrW2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkClrW2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkClrW2.Location = new System.Drawing.Point(69, 3);
            this.chkClrW2.Name = "chkClrW2";
            this.chkClrW2.Size = new System.Drawing.Size(60, 16);
            this.chkClrW2.TabIndex = 9;
            this.chkClrW2.Text = "星期二";
            this.chkClrW2.UseVisualStyleBackColor = true;
            // 
            // chkClrW1
            // 
            this.chkClrW1.AutoSize = true;
            this.chkClrW1.Checked = true;
            this.chkClrW1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkClrW1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkClrW1.Location = new System.Drawing.Point(3, 3);
            this.chkClrW1.Name = "chkClrW1";
            this.chkClrW1.Size = new System.Drawing.Size(60, 16);
            this.chkClrW1.TabIndex = 8;
            this.chkClrW1.Text = "星期一";
            this.chkClrW1.UseVisualStyleBackColor = true;
            // 
            // pnlClrMon
            // 
            this.pnlClrMon.Controls.Add(this.label13);
            this.pnlClrMon.Controls.Add(this.nudClrMonDays);
            this.pnlClrMon.Location = new System.Drawing.Point(80, 11);
            this.pnlClrMon.Name = "pnlClrMon";
            this.pnlClrMon.Size = new System.Drawing.Size(282, 40);
            this.pnlClrMon.TabIndex = 8;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(162, 15);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(17, 12);
            this.label13.TabIndex = 1;
            this.label13.Text = "日";
            // 
            // nudClrMonDays
            // 
            this.nudClrMonDays.Location = new System.Drawing.Point(111, 10);
            this.nudClrMonDays.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.nudClrMonDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudClrMonDays.Name = "nudClrMonDays";
            this.nudClrMonDays.Size = new System.Drawing.Size(45, 21);
            this.nudClrMonDays.TabIndex = 0;
            this.nudClrMonDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cbbClear
            // 
            this.cbbClear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbClear.FormattingEnabled = true;
            this.cbbClear.Items.AddRange(new object[] {
            "不清除",
            "每天",
            "每周",
            "每月"});
            this.cbbClear.Location = new System.Drawing.Point(15, 20);
            this.cbbClear.Name = "cbbClear";
            this.cbbClear.Size = new System.Drawing.Size(59, 20);
            this.cbbClear.TabIndex = 0;
            this.cbbClear.SelectedIndexChanged += new System.EventHandler(this.cbbClear_SelectedIndexChanged);
            // 
            // grpTimerDownload
            // 
            this.grpTimerDownload.Controls.Add(this.pnlMin);
            this.grpTimerDownload.Controls.Add(this.pnlWeek);
            this.grpTimerDownload.Controls.Add(this.pnlMon);
            this.grpTimerDownload.Controls.Add(this.pnlDay);
            this.grpTimerDownload.Controls.Add(this.lblZai);
            this.grpTimerDownload.Controls.Add(this.lblUpdPrg);
            this.grpTimerDownload.Controls.Add(this.dtpUpdTime);
            this.grpTimerDownload.Controls.Add(this.cbbUpdate);
            this.grpTimerDownload.Location = new System.Drawing.Point(6, 6);
            this.grpTimerDownload.Name = "grpTimerDownload";
            this.grpTimerDownload.Size = new System.Drawing.Size(517, 57);
            this.grpTimerDownload.TabIndex = 0;
            this.grpTimerDownload.TabStop = false;
            this.grpTimerDownload.Text = "节目更新";
            // 
            // pnlMin
            // 
            this.pnlMin.Controls.Add(this.label16);
            this.pnlMin.Controls.Add(this.cbbUpdTime);
            this.pnlMin.Controls.Add(this.nudValue);
            this.pnlMin.Location = new System.Drawing.Point(476, 14);
            this.pnlMin.Name = "pnlMin";
            this.pnlMin.Size = new System.Drawing.Size(432, 40);
            this.pnlMin.TabIndex = 8;
            this.pnlMin.Visible = false;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(248, 13);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(65, 12);
            this.label16.TabIndex = 2;
            this.label16.Text = "更新节目。";
            // 
            // cbbUpdTime
            // 
            this.cbbUpdTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbUpdTime.FormattingEnabled = true;
            this.cbbUpdTime.Items.AddRange(new object[] {
            "分钟",
            "小时"});
            this.cbbUpdTime.Location = new System.Drawing.Point(165, 8);
            this.cbbUpdTime.Name = "cbbUpdTime";
            this.cbbUpdTime.Size = new System.Drawing.Size(76, 20);
            this.cbbUpdTime.TabIndex = 1;
            // 
            // nudValue
            // 
            this.nudValue.Location = new System.Drawing.Point(71, 8);
            this.nudValue.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.nudValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudValue.Name = "nudValue";
            this.nudValue.Size = new System.Drawing.Size(88, 21);
            this.nudValue.TabIndex = 0;
            this.nudValue.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // pnlWeek
            // 
            this.pnlWeek.Controls.Add(this.cbbWeek);
            this.pnlWeek.Location = new System.Drawing.Point(63, 45);
            this.pnlWeek.Name = "pnlWeek";
            this.pnlWeek.Size = new System.Drawing.Size(282, 40);
            this.pnlWeek.TabIndex = 6;
            // 
            // cbbWeek
            // 
            this.cbbWeek.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbWeek.FormattingEnabled = true;
            this.cbbWeek.Items.AddRange(new object[] {
            "星期日",
            "星期一",
            "星期二",
            "星期三",
            "星期四",
            "星期五",
            "星期六"});
            this.cbbWeek.Location = new System.Drawing.Point(81, 9);
            this.cbbWeek.Name = "cbbWeek";
            this.cbbWeek.Size = new System.Drawing.Size(121, 20);
            this.cbbWeek.TabIndex = 0;
            // 
            // pnlMon
            // 
            this.pnlMon.Controls.Add(this.label15);
            this.pnlMon.Controls.Add(this.nudDays);
            this.pnlMon.Location = new System.Drawing.Point(103, 23);
            this.pnlMon.Name = "pnlMon";
            this.pnlMon.Size = new System.Drawing.Size(282, 40);
            this.pnlMon.TabIndex = 7;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(162, 15);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(17, 12);
            this.label15.TabIndex = 1;
            this.label15.Text = "日";
            // 
            // nudDays
            // 
            this.nudDays.Location = new System.Drawing.Point(111, 10);
            this.nudDays.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.nudDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudDays.Name = "nudDays";
            this.nudDays.Size = new System.Drawing.Size(45, 21);
            this.nudDays.TabIndex = 0;
            this.nudDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // pnlDay
            // 
            this.pnlDay.Controls.Add(this.chkW7);
            this.pnlDay.Controls.Add(this.chkW6);
            this.pnlDay.Controls.Add(this.chkW5);
            this.pnlDay.Controls.Add(this.chkW4);
            this.pnlDay.Controls.Add(this.chkW3);
            this.pnlDay.Controls.Add(this.chkW2);
            this.pnlDay.Controls.Add(this.chkW1);
            this.pnlDay.Location = new System.Drawing.Point(80, 11);
            this.pnlDay.Name = "pnlDay";
            this.pnlDay.Size = new System.Drawing.Size(282, 40);
            this.pnlDay.TabIndex = 5;
            this.pnlDay.Visible = false;
            // 
            // chkW7
            // 
            this.chkW7.AutoSize = true;
            this.chkW7.ForeColor = System.Drawing.Color.OrangeRed;
            this.chkW7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkW7.Location = new System.Drawing.Point(135, 21);
            this.chkW7.Name = "chkW7";
            this.chkW7.Size = new System.Drawing.Size(60, 16);
            this.chkW7.TabIndex = 14;
            this.chkW7.Text = "星期日";
            this.chkW7.UseVisualStyleBackColor = true;
            // 
            // chkW6
            // 
            this.chkW6.AutoSize = true;
            this.chkW6.ForeColor = System.Drawing.Color.Green;
            this.chkW6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkW6.Location = new System.Drawing.Point(69, 21);
            this.chkW6.Name = "chkW6";
            this.chkW6.Size = new System.Drawing.Size(60, 16);
            this.chkW6.TabIndex = 13;
            this.chkW6.Text = "星期六";
            this.chkW6.UseVisualStyleBackColor = true;
            // 
            // chkW5
            // 
            this.chkW5.AutoSize = true;
            this.chkW5.Checked = true;
            this.chkW5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkW5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkW5.Location = new System.Drawing.Point(3, 21);
            this.chkW5.Name = "chkW5";
            this.chkW5.Size = new System.Drawing.Size(60, 16);
            this.chkW5.TabIndex = 12;
            this.chkW5.Text = "星期五";
            this.chkW5.UseVisualStyleBackColor = true;
            // 
            // chkW4
            // 
            this.chkW4.AutoSize = true;
            this.chkW4.Checked = true;
            this.chkW4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkW4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkW4.Location = new System.Drawing.Point(201, 3);
            this.chkW4.Name = "chkW4";
            this.chkW4.Size = new System.Drawing.Size(60, 16);
            this.chkW4.TabIndex = 11;
            this.chkW4.Text = "星期四";
            this.chkW4.UseVisualStyleBackColor = true;
            // 
            // chkW3
            // 
            this.chkW3.AutoSize = true;
            this.chkW3.Checked = true;
            this.chkW3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkW3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkW3.Location = new System.Drawing.Point(135, 3);
            this.chkW3.Name = "chkW3";
            this.chkW3.Size = new System.Drawing.Size(60, 16);
            this.chkW3.TabIndex = 10;
            this.chkW3.Text = "星期三";
            this.chkW3.UseVisualStyleBackColor = true;
            // 
            // chkW2
            // 
            this.chkW2.AutoSize = true;
            this.chkW2.Checked = true;
            this.chkW2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkW2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkW2.Location = new System.Drawing.Point(69, 3);
            this.chkW2.Name = "chkW2";
            this.chkW2.Size = new System.Drawing.Size(60, 16);
            this.chkW2.TabIndex = 9;
            this.chkW2.Text = "星期二";
            this.chkW2.UseVisualStyleBackColor = true;
            // 
            // chkW1
            // 
            this.chkW1.AutoSize = true;
            this.chkW1.Checked = true;
            this.chkW1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkW1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkW1.Location = new System.Drawing.Point(3, 3);
            this.chkW1.Name = "chkW1";
            this.chkW1.Size = new System.Drawing.Size(60, 16);
            this.chkW1.TabIndex = 8;
            this.chkW1.Text = "星期一";
            this.chkW1.UseVisualStyleBackColor = true;
            // 
            // lblZai
            // 
            this.lblZai.AutoSize = true;
            this.lblZai.Location = new System.Drawing.Point(368, 26);
            this.lblZai.Name = "lblZai";
            this.lblZai.Size = new System.Drawing.Size(17, 12);
            this.lblZai.TabIndex = 4;
            this.lblZai.Text = "在";
            // 
            // lblUpdPrg
            // 
            this.lblUpdPrg.AutoSize = true;
            this.lblUpdPrg.Location = new System.Drawing.Point(459, 26);
            this.lblUpdPrg.Name = "lblUpdPrg";
            this.lblUpdPrg.Size = new System.Drawing.Size(53, 12);
            this.lblUpdPrg.TabIndex = 3;
            this.lblUpdPrg.Text = "更新节目";
            // 
            // dtpUpdTime
            // 
            this.dtpUpdTime.CustomFormat = "H:mm";
            this.dtpUpdTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpUpdTime.Location = new System.Drawing.Point(391, 23);
            this.dtpUpdTime.Name = "dtpUpdTime";
            this.dtpUpdTime.ShowUpDown = true;
            this.dtpUpdTime.Size = new System.Drawing.Size(62, 21);
            this.dtpUpdTime.TabIndex = 2;
            this.dtpUpdTime.Value = new System.DateTime(2010, 11, 2, 0, 0, 0, 0);
            // 
            // cbbUpdate
            // 
            this.cbbUpdate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbUpdate.FormattingEnabled = true;
            this.cbbUpdate.Items.AddRange(new object[] {
            "不更新",
            "每隔",
            "每天",
            "每周",
            "每月"});
            this.cbbUpdate.Location = new System.Drawing.Point(15, 20);
            this.cbbUpdate.Name = "cbbUpdate";
            this.cbbUpdate.Size = new System.Drawing.Size(59, 20);
            this.cbbUpdate.TabIndex = 1;
            this.cbbUpdate.SelectedIndexChanged += new System.EventHandler(this.cbbUpdate_SelectedIndexChanged);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(389, 249);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "保存";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(470, 249);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // chkAutoRun
            // 
            this.chkAutoRun.AutoSize = true;
            this.chkAutoRun.Location = new System.Drawing.Point(12, 256);
            this.chkAutoRun.Name = "chkAutoRun";
            this.chkAutoRun.Size = new System.Drawing.Size(186, 16);
            this.chkAutoRun.TabIndex = 3;
            this.chkAutoRun.Text = "Windows启动后自动运行本程序";
            this.chkAutoRun.UseVisualStyleBackColor = true;
            // 
            // frmFtpGCfg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(561, 279);
            this.Controls.Add(this.chkAutoRun);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tcFtpCfg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFtpGCfg";
            this.Text = "参数设置";
            this.Load += new System.EventHandler(this.frmFtpGCfg_Load);
            this.tcFtpCfg.ResumeLayout(false);
            this.tpgGroup.ResumeLayout(false);
            this.grpLsppro.ResumeLayout(false);
            this.grpLsppro.PerformLayout();
            this.grpGroup.ResumeLayout(false);
            this.grpGroup.PerformLayout();
            this.tpgFtp.ResumeLayout(false);
            this.tpgFtp.PerformLayout();
            this.tpgTimer.ResumeLayout(false);
            this.grpTimerStatus.ResumeLayout(false);
            this.grpTimerStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTimeStatus)).EndInit();
            this.grpTimerClear.ResumeLayout(false);
            this.pnlClrWeek.ResumeLayout(false);
            this.pnlClrDay.ResumeLayout(false);
            this.pnlClrDay.PerformLayout();
            this.pnlClrMon.ResumeLayout(false);
            this.pnlClrMon.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudClrMonDays)).EndInit();
            this.grpTimerDownload.ResumeLayout(false);
            this.grpTimerDownload.PerformLayout();
            this.pnlMin.ResumeLayout(false);
            this.pnlMin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).EndInit();
            this.pnlWeek.ResumeLayout(false);
            this.pnlMon.ResumeLayout(false);
            this.pnlMon.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDays)).EndInit();
            this.pnlDay.ResumeLayout(false);
            this.pnlDay.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TabControl tcFtpCfg;
        private System.Windows.Forms.TabPage tpgFtp;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tpgGroup;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox edtFtpUser;
        private System.Windows.Forms.TextBox edtFtpPort;
        private System.Windows.Forms.TextBox edtFtpHost;
        private System.Windows.Forms.Button btnLocalPath;
        private System.Windows.Forms.TextBox edtRemotStatusPath;
        private System.Windows.Forms.TextBox edtRemotDataPath;
        private System.Windows.Forms.TextBox edtLocalPath;
        private System.Windows.Forms.TextBox edtFtpPsw;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.GroupBox grpLsppro;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox grpGroup;
        private System.Windows.Forms.Button btnPrgPath;
        private System.Windows.Forms.TextBox edtPrgPath;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnLspPath;
        private System.Windows.Forms.TextBox edtLspPath;
        private System.Windows.Forms.TextBox edtLedName;
        private System.Windows.Forms.TextBox edtGrpName2;
        private System.Windows.Forms.TextBox edtGrpName1;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TabPage tpgTimer;
        private System.Windows.Forms.GroupBox grpTimerStatus;
        private System.Windows.Forms.GroupBox grpTimerClear;
        private System.Windows.Forms.GroupBox grpTimerDownload;
        private System.Windows.Forms.Label lblStatusTime2;
        private System.Windows.Forms.Label lblStatusTime1;
        private System.Windows.Forms.CheckBox chkNoStatus;
        private System.Windows.Forms.NumericUpDown nudTimeStatus;
        private System.Windows.Forms.ComboBox cbbClear;
        private System.Windows.Forms.DateTimePicker dtpUpdTime;
        private System.Windows.Forms.ComboBox cbbUpdate;
        private System.Windows.Forms.Panel pnlDay;
        private System.Windows.Forms.Label lblZai;
        private System.Windows.Forms.Label lblUpdPrg;
        private System.Windows.Forms.CheckBox chkW7;
        private System.Windows.Forms.CheckBox chkW6;
        private System.Windows.Forms.CheckBox chkW5;
        private System.Windows.Forms.CheckBox chkW4;
        private System.Windows.Forms.CheckBox chkW3;
        private System.Windows.Forms.CheckBox chkW2;
        private System.Windows.Forms.CheckBox chkW1;
        private System.Windows.Forms.CheckBox chkAutoRun;
        private System.Windows.Forms.Panel pnlWeek;
        private System.Windows.Forms.ComboBox cbbWeek;
        private System.Windows.Forms.Panel pnlMon;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.NumericUpDown nudDays;
        private System.Windows.Forms.Panel pnlMin;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ComboBox cbbUpdTime;
        private System.Windows.Forms.NumericUpDown nudValue;
        private System.Windows.Forms.Panel pnlClrWeek;
        private System.Windows.Forms.ComboBox cbbClrWeek;
        private System.Windows.Forms.Panel pnlClrDay;
        private System.Windows.Forms.CheckBox chkClrW7;
        private System.Windows.Forms.CheckBox chkClrW6;
        private System.Windows.Forms.CheckBox chkClrW5;
        private System.Windows.Forms.CheckBox chkClrW4;
        private System.Windows.Forms.CheckBox chkClrW3;
        private System.Windows.Forms.CheckBox chkClrW2;
        private System.Windows.Forms.CheckBox chkClrW1;
        private System.Windows.Forms.Panel pnlClrMon;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown nudClrMonDays;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        public System.Windows.Forms.ComboBox cbbEncoding;
        private System.Windows.Forms.Label label14;
    }
}
