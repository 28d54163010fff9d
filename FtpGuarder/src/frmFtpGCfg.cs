/*
 * A settings dialog that edits the FGCfg object in its public config field. The Load handler
 * copies that object into the controls, and ReadUpdateString turns the stored schedule strings
 * back into panel values. Changing the update or clear combo runs its handler, which shows the one
 * panel that fits the chosen schedule kind. On save, btnOk_Click checks the required fields and
 * writes every value back into the same object, using GetUpdateString to build the schedule
 * strings. The browse buttons only fill text boxes; nothing reaches config until the dialog is
 * saved.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace FtpGuarder
{
    public partial class frmFtpGCfg : Form
    {
        /// <summary>
        /// Load reads this object's fields with no null check, so the caller must assign it before
        /// showing the form; btnOk_Click writes the edited values straight back into it.
        /// </summary>
        public FGCfg config;

        /// <summary>
        /// InitializeComponent only builds the controls; they are filled from config later, in the
        /// Load handler.
        /// </summary>
        public frmFtpGCfg()
        {
            InitializeComponent();
        }

        private void frmFtpGCfg_Load(object sender, EventArgs e)
        {
            
            tcFtpCfg.SelectedIndex = 0;
            //分组定义
            edtGrpName1.Text = config.grpName1;
            edtGrpName2.Text = config.grpName2;
            edtLedName.Text = config.LedName;
            edtLspPath.Text = config.LspPath;
            edtPrgPath.Text = config.PrgPath;
            //FTP服务器
            edtFtpHost.Text = config.FtpHost;
            edtFtpPort.Text = config.FtpPort;
            edtFtpUser.Text = config.FtpUsr;
            edtFtpPsw.Text = config.FtpPsw;
            edtLocalPath.Text = config.LocalPath;
            edtRemotDataPath.Text = config.RemotDataPath;
            edtRemotStatusPath.Text = config.RemotStatusPath;
            //定时
            cbbEncoding.SelectedIndex = cbbEncoding.Items.IndexOf(config.ftpEncoding);
            // Setting SelectedIndex raises cbbUpdate_SelectedIndexChanged at once, so that handler
            // picks the panel and its defaults before ReadUpdateString below writes the stored
            // values over them.
            cbbUpdate.SelectedIndex = config.nJhUpdate;
            cbbClear.SelectedIndex = config.nJhClear;
            chkNoStatus.Checked = !config.bJhStatus;
            // NumericUpDown throws if the value lies outside its range, which the designer sets to
            // 0 to 480.
            nudTimeStatus.Value = config.nJhStatus;
            // Both strings go through the same parser; their first field (upd... or clr...) tells
            // it which set of controls to fill.
            if (!config.JhUpdate.Equals(string.Empty))
            {
                ReadUpdateString(config.JhUpdate);
            }
            if (!config.JhClear.Equals(string.Empty))
            {
                ReadUpdateString(config.JhClear);
            }
            chkAutoRun.Checked = config.bAutoRun;

        }

        /// <summary>
        /// Hides every update panel and shows the time picker and its two labels again, then shows
        /// the panel that fits the chosen kind. Index 0 (no update) shows nothing at all.
        /// </summary>
        private void cbbUpdate_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nIndex = cbbUpdate.SelectedIndex;
            pnlMin.Visible = false;
            pnlDay.Visible = false;
            pnlWeek.Visible = false;
            pnlMon.Visible = false;
            lblZai.Visible = true;
            lblUpdPrg.Visible = true;
            dtpUpdTime.Visible = true;
            Panel pnlShow = null;
            switch (nIndex)
            {
                case 0:
                    lblZai.Visible = false;
                    lblUpdPrg.Visible = false;
                    dtpUpdTime.Visible = false;
                    break;
                case 1:
                    pnlShow = pnlMin;
                    // The || stops Substring from running on an empty string. The unit defaults to
                    // index 0 only when no interval schedule is stored, so reopening the dialog
                    // keeps the saved unit.
                    if (config.JhUpdate.Equals(string.Empty) || ! config.JhUpdate.Substring(0, 6).Equals("updMin"))
                    {
                        cbbUpdTime.SelectedIndex = 0;
                    }
                    break;
                case 2:
                    pnlShow = pnlDay;
                    break;
                case 3:
                    pnlShow = pnlWeek;
                    // Same guard as the interval case: the weekday defaults to index 0 only when
                    // the stored schedule is not a weekly one.
                    if (config.JhUpdate.Equals(string.Empty) || !config.JhUpdate.Substring(0, 7).Equals("updWeek"))
                    {
                        cbbWeek.SelectedIndex = 0;
                    }
                    break;
                case 4:
                    pnlShow = pnlMon;
                    break;
                default:
                    break;
            }
            if (null != pnlShow)
            {
                // The designer places these panels at different spots. Moving each one to (80, 11)
                // and bringing it to front makes whichever is chosen fill the same slot beside the
                // combo. pnlMin is 432 wide, so at Left 80 it also covers the time picker at 391.
                pnlShow.BringToFront();
                pnlShow.Left = 80;
                pnlShow.Top = 11;
                pnlShow.Visible = true;
            }
        }

        /// <summary>
        /// Works like the update handler but has no time picker to toggle. Index 0 (no clearing)
        /// leaves all three clear panels hidden.
        /// </summary>
        private void cbbClear_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nIndex = cbbClear.SelectedIndex;
            pnlClrDay.Visible = false;
            pnlClrWeek.Visible = false;
            pnlClrMon.Visible = false;
            Panel pnlShow = null;
            switch (nIndex)
            {
                case 1:
                    pnlShow = pnlClrDay;
                    break;
                case 2:
                    pnlShow = pnlClrWeek;
                    if (config.JhClear.Equals(string.Empty) || !config.JhClear.StartsWith("clrWeek"))
                    {
                        // With no stored weekly clear schedule, the weekly clear day defaults to
                        // index 0, Sunday.
                        cbbClrWeek.SelectedIndex = 0;
                    }
                    break;
                case 3:
                    pnlShow = pnlClrMon;
                    break;
                default:
                    break;
            }
            if (null != pnlShow)
            {
                pnlShow.BringToFront();
                // Placed at Left 120, so the clear panels start right of the clear combo, which
                // ends at 74.
                pnlShow.Left = 120;
                pnlShow.Top = 11;
                pnlShow.Visible = true;
            }
        }

        /// <summary>
        /// Parses the strings GetUpdateString builds: kind|value for clear schedules and
        /// kind|value|time for update schedules. An unknown kind leaves every control unchanged.
        /// </summary>
        private void ReadUpdateString(string updstr)
        {
            string[] strgrp = updstr.Split('|');
            if (strgrp.Length == 0)
            {
                return;
            }

            switch (strgrp[0])
            {
                case "updMin"://每x分/小时1,x值2,0分/小时3
                    nudValue.Value = int.Parse(strgrp[1]);
                    cbbUpdTime.SelectedIndex = int.Parse(strgrp[2]);
                    break;
                case "updDay":
                    // A weekday bitmask: bit 0x1 is Sunday (chkW7) and 0x2 through 0x40 are Monday
                    // to Saturday. For example, "updDay|62|8:30:00" checks Monday to Friday, since
                    // 62 = 0x2+0x4+0x8+0x10+0x20, and sets the time to 8:30.
                    uint nWeeks1 = uint.Parse(strgrp[1]);
                    this.chkW7.Checked = ((nWeeks1 & 0x1) == 0x1 ? true : false);
                    this.chkW1.Checked = ((nWeeks1 & 0x2) == 0x2 ? true : false);
                    this.chkW2.Checked = ((nWeeks1 & 0x4) == 0x4 ? true : false);
                    this.chkW3.Checked = ((nWeeks1 & 0x8) == 0x8 ? true : false);
                    this.chkW4.Checked = ((nWeeks1 & 0x10) == 0x10 ? true : false);
                    this.chkW5.Checked = ((nWeeks1 & 0x20) == 0x20 ? true : false);
                    this.chkW6.Checked = ((nWeeks1 & 0x40) == 0x40 ? true : false);

                    // DateTime.Parse on a time-only string gives today's date at that time; the
                    // picker's H:mm format shows only the time part.
                    dtpUpdTime.Value = DateTime.Parse(strgrp[2]);
                    break;
                case "updWeek":
                    // The index maps straight to the list order, where 0 is Sunday and 6 is
                    // Saturday.
                    cbbWeek.SelectedIndex = int.Parse(strgrp[1]);
                    dtpUpdTime.Value = DateTime.Parse(strgrp[2]);
                    break;
                case "updMon":
                    nudDays.Value = int.Parse(strgrp[1]);
                    dtpUpdTime.Value = DateTime.Parse(strgrp[2]);
                    break;
                case "clrDay":
                    uint nWeeks2 = uint.Parse(strgrp[1]);
                    this.chkClrW7.Checked = ((nWeeks2 & 0x1) == 0x1 ? true : false);
                    this.chkClrW1.Checked = ((nWeeks2 & 0x2) == 0x2 ? true : false);
                    this.chkClrW2.Checked = ((nWeeks2 & 0x4) == 0x4 ? true : false);
                    this.chkClrW3.Checked = ((nWeeks2 & 0x8) == 0x8 ? true : false);
                    this.chkClrW4.Checked = ((nWeeks2 & 0x10) == 0x10 ? true : false);
                    this.chkClrW5.Checked = ((nWeeks2 & 0x20) == 0x20 ? true : false);
                    this.chkClrW6.Checked = ((nWeeks2 & 0x40) == 0x40 ? true : false);
                    break;
                case "clrWeek":
                    cbbClrWeek.SelectedIndex = int.Parse(strgrp[1]);
                    break;
                case "clrMon":
                    nudClrMonDays.Value = int.Parse(strgrp[1]);
                    break;
            }
        }

        /// <summary>
        /// Builds the inverse of ReadUpdateString. nType 1 to 4 match the cbbUpdate indexes and 5
        /// to 7 are cbbClear indexes plus 4; any other value, including 0, gives an empty string.
        /// Only the first two or three slots of strary are joined.
        /// </summary>
        private string GetUpdateString(int nType)
        {
            string strupd = "";
            string[] strary = new string[10];
            uint nWeek = 0;
            switch (nType)
            {
                case 1:
                    strary[0] = "updMin";
                    strary[1] = nudValue.Value.ToString();
                    strary[2] = cbbUpdTime.SelectedIndex.ToString();
                    // For example, 30 with unit index 0 gives "updMin|30|0".
                    strupd = string.Join("|", strary, 0, 3);
                    break;
                case 2:
                    strary[0] = "updDay";
                    nWeek = 0;
                    // Adds up the same bitmask ReadUpdateString decodes; all seven days checked
                    // gives 127.
                    if (this.chkW7.Checked) nWeek += 0x1;
                    if (this.chkW1.Checked) nWeek += 0x2;
                    if (this.chkW2.Checked) nWeek += 0x4;
                    if (this.chkW3.Checked) nWeek += 0x8;
                    if (this.chkW4.Checked) nWeek += 0x10;
                    if (this.chkW5.Checked) nWeek += 0x20;
                    if (this.chkW6.Checked) nWeek += 0x40;
                    strary[1] = nWeek.ToString();
                    // Stored with seconds, e.g. "8:30:00", which DateTime.Parse reads back on the
                    // next load.
                    strary[2] = dtpUpdTime.Value.ToString("H:mm:ss");
                    strupd = string.Join("|", strary, 0, 3);
                    break;
                case 3:
                    strary[0] = "updWeek";
                    strary[1] = cbbWeek.SelectedIndex.ToString();
                    strary[2] = dtpUpdTime.Value.ToString("H:mm:ss");
                    strupd = string.Join("|", strary, 0, 3);
                    break;
                case 4:
                    strary[0] = "updMon";
                    strary[1] = nudDays.Value.ToString();
                    strary[2] = dtpUpdTime.Value.ToString("H:mm:ss");
                    strupd = string.Join("|", strary, 0, 3);
                    break;
                case 5:
                    strary[0] = "clrDay";
                    nWeek = 0;
                    if (this.chkClrW7.Checked) nWeek += 0x1;
                    if (this.chkClrW1.Checked) nWeek += 0x2;
                    if (this.chkClrW2.Checked) nWeek += 0x4;
                    if (this.chkClrW3.Checked) nWeek += 0x8;
                    if (this.chkClrW4.Checked) nWeek += 0x10;
                    if (this.chkClrW5.Checked) nWeek += 0x20;
                    if (this.chkClrW6.Checked) nWeek += 0x40;
                    strary[1] = nWeek.ToString();
                    // Clear schedules carry no time of day, so only two fields are joined, e.g.
                    // "clrDay|62".
                    strupd = string.Join("|", strary, 0, 2);
                    break;
                case 6:
                    strary[0] = "clrWeek";
                    strary[1] = cbbClrWeek.SelectedIndex.ToString();
                    strupd = string.Join("|", strary, 0, 2);
                    break;
                case 7:
                    strary[0] = "clrMon";
                    strary[1] = nudClrMonDays.Value.ToString();
                    strupd = string.Join("|", strary, 0, 2);
                    break;
                default:
                    strupd = "";
                    break;
            }
            return strupd;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // All three fields must be non-empty before anything is written to config, so a failed
            // check leaves the object as it was.
            if (edtGrpName1.Text.Equals(string.Empty) || edtLedName.Text.Equals(string.Empty)
                || edtLocalPath.Text.Equals(string.Empty))
            {
                MessageBox.Show("“一级组名”和“显示屏名称”不能为空！", "分组定义错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // btnOk carries DialogResult.OK, which would close the dialog; setting None here
                // keeps it open so the user can fix the fields.
                this.DialogResult = DialogResult.None;
                return;
            }
            config.grpName1 = edtGrpName1.Text;
            config.grpName2 = edtGrpName2.Text;
            config.LedName = edtLedName.Text;
            config.LspPath = edtLspPath.Text;
            config.PrgPath = edtPrgPath.Text;

            config.FtpHost = edtFtpHost.Text;
            config.FtpPort = edtFtpPort.Text;
            config.FtpUsr = edtFtpUser.Text;
            config.FtpPsw = edtFtpPsw.Text;
            string strLpath = edtLocalPath.Text;
            // The check above ensures at least one character, so Length - 1 is a valid index. A
            // path such as D:\data is stored as D:\data\, while one already ending in a backslash
            // is kept as is.
            if (!strLpath.Substring(strLpath.Length - 1, 1).Equals("\\"))
            {
                strLpath += "\\";
            }
            config.LocalPath = strLpath;

            config.ftpEncoding = cbbEncoding.Text;
            config.nJhUpdate = cbbUpdate.SelectedIndex;
            config.nJhClear = cbbClear.SelectedIndex;
            config.bJhStatus = !chkNoStatus.Checked;
            config.nJhStatus = (int)nudTimeStatus.Value;
            config.bAutoRun = chkAutoRun.Checked;
            // With update index 0, GetUpdateString falls to its default and stores an empty
            // string.
            config.JhUpdate = GetUpdateString(config.nJhUpdate);
            if (config.nJhClear == 0)
            {
                config.JhClear = "";
            }
            else
            {
                // Adding 4 maps clear index 1, 2, 3 to the clrDay, clrWeek and clrMon kinds 5, 6,
                // 7.
                config.JhClear = GetUpdateString(config.nJhClear + 4);
            }
        }

        private void btnLspPath_Click(object sender, EventArgs e)
        {
            openFileDialog1.Title = "播放器路径";
            // The preset file name and a filter with that single name limit the choice to that one
            // executable.
            openFileDialog1.FileName = "LspPro6.exe";
            openFileDialog1.Filter = "紫金播放器6执行文件|LspPro6.exe";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                edtLspPath.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// The start folder comes from the saved config, not from the text box: the stored program
        /// path if it exists, otherwise the folder of the stored player path if that exists,
        /// otherwise none.
        /// </summary>
        private void btnPrgPath_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.Description = "请指定紫金播放器6节目文件存储路径。";
            folderBrowserDialog1.SelectedPath = string.Empty;
            if (config.PrgPath.Equals(string.Empty))
            {
                if (!config.LspPath.Equals(string.Empty))
                {
                    if (Directory.Exists(Path.GetDirectoryName(config.LspPath)))
                    {

                        folderBrowserDialog1.SelectedPath = Path.GetDirectoryName(config.LspPath);
                    }
                }
            }
            else
            {
                if (Directory.Exists(config.PrgPath))
                {
                    folderBrowserDialog1.SelectedPath = config.PrgPath;
                }
            }
            if (folderBrowserDialog1.RootFolder.Equals(string.Empty))
            {
                folderBrowserDialog1.RootFolder = Environment.SpecialFolder.Personal;
                folderBrowserDialog1.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                edtPrgPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Same start-folder logic as btnPrgPath_Click, but when no local path is stored and the
        /// player's folder exists, it starts in the application's own startup folder instead. A
        /// path typed but not yet saved is not used.
        /// </summary>
        private void btnLocalPath_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.Description = "请指定本地节目和数据文件存储路径。";
            folderBrowserDialog1.SelectedPath = string.Empty;
            if (config.LocalPath.Equals(string.Empty))
            {
                if (!config.LspPath.Equals(string.Empty))
                {
                    if (Directory.Exists(Path.GetDirectoryName(config.LspPath)))
                    {

                        folderBrowserDialog1.SelectedPath = Application.StartupPath;
                    }
                }
            }
            else
            {
                if (Directory.Exists(config.LocalPath))
                {
                    folderBrowserDialog1.SelectedPath = config.LocalPath;
                }
            }
            if (folderBrowserDialog1.RootFolder.Equals(string.Empty))
            {
                folderBrowserDialog1.RootFolder = Environment.SpecialFolder.Personal;
                folderBrowserDialog1.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                // Stored without a trailing backslash; btnOk_Click adds it on save.
                edtLocalPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }
    }

}
