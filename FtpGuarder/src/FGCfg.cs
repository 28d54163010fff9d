using System.IO;
using System.Xml.Serialization;

namespace FtpGuarder
{
    /// <summary>
    /// The settings of FtpGuarder, as frmFtpGCfg shows and edits them.
    /// </summary>
    public class FGCfg
    {
        //分组定义
        public string grpName1 = "";
        public string grpName2 = "";
        public string LedName = "";
        public string LspPath = "";
        public string PrgPath = "";
        //FTP服务器
        public string FtpHost = "";
        public string FtpPort = "";
        public string FtpUsr = "";
        public string FtpPsw = "";
        public string LocalPath = "";
        public string RemotDataPath = "";
        public string RemotStatusPath = "";
        public string ftpEncoding = "";
        //定时: indexes of cbbUpdate (0-4) and cbbClear (0-3), and their schedule strings
        public int nJhUpdate = 0;
        public int nJhClear = 0;
        public string JhUpdate = "";
        public string JhClear = "";
        // Status reports every nJhStatus minutes (0-480).
        public bool bJhStatus = false;
        public int nJhStatus = 5;
        public bool bAutoRun = false;

        private static XmlSerializer XML_CFG = new XmlSerializer(typeof(FGCfg));

        /// <summary>
        /// Reads the settings file; with no file there, the defaults.
        /// </summary>
        public static FGCfg Load(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return new FGCfg();
            }
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return (FGCfg)XML_CFG.Deserialize(fs);
            }
        }

        public void Save(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                XML_CFG.Serialize(fs, this);
            }
        }
    }
}
