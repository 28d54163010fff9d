using System;
using System.IO;
using System.Windows.Forms;
using NetManager;

namespace FtpGuarder
{
    static class Program
    {
        /// <summary>
        /// Loads the settings beside the program; shows the settings dialog on the first run or
        /// with /cfg, and saves what it returns; then makes one guard pass: fetches the display's
        /// program when the server has a newer one, and reports the state when that is set.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string cfgFile = Path.Combine(Application.StartupPath, "FtpGuarder.xml");
            bool bFirstRun = !File.Exists(cfgFile);
            FGCfg config = FGCfg.Load(cfgFile);
            if (bFirstRun || Array.IndexOf(args, "/cfg") >= 0)
            {
                Application.EnableVisualStyles();
                frmFtpGCfg frm = new frmFtpGCfg();
                frm.config = config;
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    config.Save(cfgFile);
                }
                else if (bFirstRun)
                {
                    // Nothing to guard without settings.
                    return;
                }
            }

            Processor processor = new Processor(config.FtpHost, ushort.Parse(config.FtpPort), config.FtpUsr, config.FtpPsw, config.ftpEncoding);
            processor.OnTransfer = delegate(long total, long value, string op)
            {
                Console.WriteLine("{0}/{1} {2}", value, total, op);
            };
            Processor.SetRoot(config.LocalPath, false);
            string ledName = config.grpName1 + "_" + config.grpName2 + "_" + config.LedName;
            string result = processor.FtpGetLsp(ledName);
            Console.WriteLine("{0}: {1}", ledName, result);
            if (config.bJhStatus)
            {
                string statusFile = config.LocalPath + ledName + "_Status.txt";
                File.WriteAllText(statusFile, DateTime.Now.ToString() + " " + result);
                processor.FtpSendLEDState(statusFile);
            }
        }
    }
}
