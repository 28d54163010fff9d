/*
 * Tests the FtpGuarder settings dialog, the loading of settings and a full run of the program.
 * Scheduled builds settings with an update schedule, a clear schedule and a status value of 30.
 * The dialog tests show frmFtpGCfg with these settings, check the controls it filled, then either
 * edit some and press OK or blank the display name and expect an error box. The last test uses
 * Processor to publish a display program to the test server. It then installs FtpGuarder.exe with
 * a settings file in a temporary folder, runs it under mono, and checks the downloaded files and
 * the uploaded status file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using FtpGuarder;
using NetManager;
using Xunit;

public class FtpGuarderTests
{
	/// <summary>
	/// Searches nested controls by name and takes the first match; the indexing throws when no
	/// control matches.
	/// </summary>
	static T Find<T>(Form form, string name) where T : Control
	{
		return (T)form.Controls.Find(name, true)[0];
	}

	static FGCfg Scheduled()
	{
		FGCfg config = new FGCfg();
		config.grpName1 = "grp";
		config.grpName2 = "sub";
		config.LedName = "led1";
		config.FtpHost = "127.0.0.1";
		config.FtpPort = "2121";
		config.FtpUsr = "user";
		config.FtpPsw = "secret";
		config.LocalPath = "D:\\data";
		config.ftpEncoding = "GBK";
		config.nJhUpdate = 3;
		// The second field becomes cbbWeek's index 3 and the third becomes the time 8:30, as the
		// first test checks.
		config.JhUpdate = "updWeek|3|8:30:00";
		config.nJhClear = 3;
		config.JhClear = "clrMon|15";
		config.bJhStatus = true;
		config.nJhStatus = 30;
		return config;
	}

	[Fact]
	public void DialogShowsTheSchedulesPanelsAndSaveWritesEveryVisibleFieldBack()
	{
		FGCfg config = Scheduled();
		using (frmFtpGCfg form = new frmFtpGCfg())
		{
			form.config = config;
			form.Show();
			// The schedules' page, where a user looks at them.
			Find<TabControl>(form, "tcFtpCfg").SelectedTab = Find<TabPage>(form, "tpgTimer");
			// Pumps pending window messages before the controls are inspected.
			Application.DoEvents();

			Assert.True(Find<Panel>(form, "pnlWeek").Visible);
			Assert.False(Find<Panel>(form, "pnlDay").Visible);
			Assert.Equal(3, Find<ComboBox>(form, "cbbWeek").SelectedIndex);
			Assert.Equal(new TimeSpan(8, 30, 0), Find<DateTimePicker>(form, "dtpUpdTime").Value.TimeOfDay);
			Assert.True(Find<Panel>(form, "pnlClrMon").Visible);
			Assert.Equal(15, Find<NumericUpDown>(form, "nudClrMonDays").Value);
			Assert.Equal("GBK", Find<ComboBox>(form, "cbbEncoding").Text);
			Assert.False(Find<CheckBox>(form, "chkNoStatus").Checked);

			Find<TextBox>(form, "edtLedName").Text = "led2";
			Find<TextBox>(form, "edtFtpPort").Text = "21";
			Find<TextBox>(form, "edtPrgPath").Text = "D:\\programs";
			Find<ComboBox>(form, "cbbWeek").SelectedIndex = 5;
			Find<ComboBox>(form, "cbbClear").SelectedIndex = 2;
			Find<ComboBox>(form, "cbbClrWeek").SelectedIndex = 1;
			Find<CheckBox>(form, "chkNoStatus").Checked = true;
			Find<CheckBox>(form, "chkAutoRun").Checked = true;
			Find<Button>(form, "btnOk").PerformClick();
		}

		Assert.Equal("led2", config.LedName);
		Assert.Equal("21", config.FtpPort);
		Assert.Equal("D:\\programs", config.PrgPath);
		// The saved local path gains a trailing backslash, although its field was never edited.
		Assert.Equal("D:\\data\\", config.LocalPath);
		Assert.Equal("GBK", config.ftpEncoding);
		// Only the weekday index changed, so the time part is written back unchanged.
		Assert.Equal("updWeek|5|8:30:00", config.JhUpdate);
		Assert.Equal(2, config.nJhClear);
		// Clear choice 2 saves the clear schedule in the weekly form with weekday index 1. The
		// checked chkNoStatus turns bJhStatus off, while nJhStatus keeps 30.
		Assert.Equal("clrWeek|1", config.JhClear);
		Assert.False(config.bJhStatus);
		Assert.Equal(30, config.nJhStatus);
		Assert.True(config.bAutoRun);
	}

	[Fact]
	public void SavingWithoutADisplayNameShowsTheErrorAndKeepsTheDialogOpen()
	{
		FGCfg config = Scheduled();
		using (frmFtpGCfg form = new frmFtpGCfg())
		{
			form.config = config;
			form.Show();
			Application.DoEvents();
			Find<TextBox>(form, "edtLedName").Text = "";
			Find<TextBox>(form, "edtFtpHost").Text = "changed";

			// Closes the error box as soon as it shows.
			string shown = null;
			// PerformClick blocks while the modal error box is open. This timer therefore ticks
			// inside that modal loop, records the title of the first other open form and closes
			// it.
			Timer closer = new Timer();
			closer.Interval = 100;
			closer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					if (open != form)
					{
						shown = open.Text;
						open.Close();
						closer.Stop();
						return;
					}
				}
			};
			closer.Start();
			Find<Button>(form, "btnOk").PerformClick();
			closer.Stop();

			Assert.Equal("分组定义错误", shown);
			// The dialog stays open with no result, and config keeps its old display name and host
			// even though the host field was edited, so nothing is saved when validation fails.
			Assert.Equal(DialogResult.None, form.DialogResult);
			Assert.True(form.Visible);
		}
		Assert.Equal("led1", config.LedName);
		Assert.Equal("127.0.0.1", config.FtpHost);
	}

	[Fact]
	public void AMissingSettingsFileGivesTheDefaults()
	{
		// Folder has just emptied the folder, so the settings file cannot exist and Load must fall
		// back to the defaults: an empty display name, update schedule 0 and status value 5.
		FGCfg defaults = FGCfg.Load(Path.Combine(FtpServer.Folder("settings"), "FtpGuarder.xml"));
		Assert.Equal("", defaults.LedName);
		Assert.Equal(0, defaults.nJhUpdate);
		Assert.Equal(5, defaults.nJhStatus);
	}

	[Fact]
	public void StartedProgramFetchesTheDisplaysProgramAndReportsItsState()
	{
		FtpServer.ClearRoot();
		string work = Path.Combine(Path.GetTempPath(), "ftpguarder-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(work);
		try
		{
			// Publish a display program as the managing side does.
			string source = Path.Combine(work, "source");
			// The trailing separator is kept because paths below are built by concatenation, e.g.
			// publish + "Image/grp_bg.png".
			string publish = Path.Combine(work, "publish") + "/";
			Directory.CreateDirectory(source);
			Directory.CreateDirectory(publish);
			Programs.Reset("grp", publish);
			Processor.LoadLSP(Programs.Make(source, "show.lsp", "pic.jpg"), true);
			Processor publisher = new Processor("127.0.0.1", (ushort)FtpServer.Port, FtpServer.User, FtpServer.Password, "UTF-8");
			// The target name grp_sub_led1 joins the group, subgroup and display name that
			// Scheduled also gives the installed program, so it will look for this file.
			publisher.FtpSendLSP("show.lsp", new List<string> { "grp_sub_led1" });
			Assert.True(File.Exists(Path.Combine(FtpServer.Root, "grp_sub_led1.lsp")));

			// The program and its settings file, as installed.
			string program = Path.Combine(work, "program");
			string local = Path.Combine(work, "local") + "/";
			Directory.CreateDirectory(program);
			Directory.CreateDirectory(local);
			foreach (string file in new[] { "FtpGuarder.exe", "Rebex.dll" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(program, file));
			FGCfg config = Scheduled();
			config.FtpPort = FtpServer.Port.ToString();
			config.FtpUsr = FtpServer.User;
			config.FtpPsw = FtpServer.Password;
			config.ftpEncoding = "UTF-8";
			config.LocalPath = local;
			config.Save(Path.Combine(program, "FtpGuarder.xml"));

			// Standard output is read to the end before the wait for exit, so the child cannot
			// block on a full pipe.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(program, "FtpGuarder.exe") + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process guarder = Process.Start(start))
			{
				string output = guarder.StandardOutput.ReadToEnd();
				Assert.True(guarder.WaitForExit(60000));
				Assert.Equal(0, guarder.ExitCode);
				// The output pairs each display name with the local path of its program.
				Assert.Contains("grp_sub_led1: " + local + "grp_sub_led1.lsp", output);
			}

			// Each media file must arrive under the same relative path with identical bytes.
			foreach (string medium in new[] { "Image/grp_bg.png", "Sound/grp_music.mp3", "ImageFileItem/grp_pic.jpg" })
				Assert.Equal(File.ReadAllBytes(publish + medium), File.ReadAllBytes(local + medium));
			// The status file the program uploaded must end with the local program path.
			string status = File.ReadAllText(Path.Combine(FtpServer.Root, "Status", "grp_sub_led1_Status.txt"));
			Assert.EndsWith(" " + local + "grp_sub_led1.lsp", status);
		}
		finally
		{
			// Removes every temporary folder, whether the test passed or failed.
			Directory.Delete(work, true);
		}
	}
}
