/*
 * Moves playlist documents (.lsp XML files with LED/GlobalPage and LED/Pages sections), and the
 * media files they reference, between machines over a direct TCP link or through an FTP server. On
 * TCP, each text message is a 4-byte length followed by bytes in the system default encoding. A
 * file body follows its header as raw chunks, and the receiver acknowledges each chunk with a
 * 4-byte integer. SendLSP on one side pairs with Doing and ReceiveLSP on the other. The static
 * root, lsps, lsp_pages, mediafileuse and owner fields form one catalog shared by all instances,
 * so SetRoot must run first because every path is built by appending to root. On FTP, FtpSendLSP
 * uploads changed media, playlists and an owner refresh list, and FtpGetLsp downloads the
 * best-matching playlist and its media.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Xml;
using Rebex.Net;
using System.Xml.Serialization;

namespace NetManager {
    public class Processor {
        private BinaryReader reader;
        private BinaryWriter writer;
        /// <summary>
        /// Both _SendFile and ReceiveFile cut file bodies at this size and exchange one
        /// acknowledgement per chunk, so the two ends must agree on it; a 256000-byte file travels
        /// as 102400, 102400 and 51200 bytes.
        /// </summary>
        private const int BUF_SIZE = 1024 * 100; //100K
        /// <summary>
        /// Joined to relative names by plain string concatenation, so it needs a trailing
        /// separator; ResolveUnderRoot treats null or empty as the current directory.
        /// </summary>
        public static string root;
        /// <summary>
        /// Maps a playlist file name (no folder) to FileInfo entries for every media file it
        /// references, filled by LoadLSP(name, bImport); SendLSP, FtpSendLSP and MediaFileUsed
        /// index it directly, so a name never loaded throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, List<FileInfo>> lsps = new Dictionary<string, List<FileInfo>>();
        /// <summary>
        /// Page Name attributes of each loaded playlist, in document order, keyed like lsps.
        /// </summary>
        public static Dictionary<string, List<string>> lsp_pages = new Dictionary<string, List<string>>();
        /// <summary>
        /// Full media path mapped to the number of loaded playlists that reference it, maintained
        /// only by MediaFileUsed.
        /// </summary>
        public static Dictionary<string, int> mediafileuse = new Dictionary<string, int>();
        public TcpClient client;
        /// <summary>
        /// Ends the Doing loop and suppresses its sleep-and-reconnect step after a read error.
        /// </summary>
        public bool bStop = false;
        string name;
        string host;
        ushort port;
        /// <summary>
        /// Reader and writer wrap the same NetworkStream, so every exchange on an instance must
        /// strictly alternate as the protocol expects; bConnected only reflects the state at this
        /// moment.
        /// </summary>
        protected void Init(TcpClient the_client) {
            client = the_client;
            bConnected = client.Connected;
            NetworkStream ns = client.GetStream();
            reader = new BinaryReader(ns);
            writer = new BinaryWriter(ns);
        }
        /// <summary>
        /// Closing the client makes a Read blocked in Doing throw, and because bStop is already set
        /// the catch neither sleeps nor reconnects, so the loop ends.
        /// </summary>
        public void Stop() {
            bStop = true;
            if (client != null) {
                client.Close();
            }
            if (ftpConnected) {
                _ftp.Abort();
                _ftp.Disconnect();
            }
        }
        /// <summary>
        /// Serializer for the refresh list, a List&lt;MyFileInfo&gt; written and read by
        /// SaveFileInfosToFile and LoadFileInfosFromFile.
        /// </summary>
        private XmlSerializer XML_FILELIST = new XmlSerializer(typeof(List<MyFileInfo>));
        /// <summary>
        /// Outgoing-link instance; no socket is opened until Connect, which uses these values and
        /// logs in with the name.
        /// </summary>
        public Processor(string the_name, string the_host, ushort the_port) {
            name = the_name;
            host = the_host;
            port = the_port;
        }
        string FtpIp;
        ushort FtpPort;
        string FtpUser;
        string FtpPwd;
        /// <summary>
        /// Cleared by any failed Write and recomputed by Connect, so it can lag behind the real
        /// socket state.
        /// </summary>
        public bool bConnected = false; //连接状态
        /// <summary>
        /// True while SendLSP or FtpSendLSP runs; Ping then sends nothing and State reports the
        /// byte counters instead of talking on the busy stream.
        /// </summary>
        public bool bUsed = false;
        public string state;
        //ftp code
        public Ftp _ftp = null;
        public bool ftpConnected = false;
        /// <summary>
        /// Total passed to OnTransfer; each FTP step sets it before starting a transfer so
        /// TransferProgressProxy reports against the right size.
        /// </summary>
        private long nTranTotal = 0;
        private long nTranValue = 0;
        /// <summary>
        /// Set by SetOwner and shared by all instances; sOwner is the owner plus "_" and prefixes
        /// imported media names, while strOwner builds remote name patterns such as owner +
        /// "_*.lsp".
        /// </summary>
        private static string strOwner="";
        private static string sOwner = "";
        public MyProgress OnTransfer = null;
        public NetHandler PlayHandler = null;
        public NetHandler PauseHandler = null;
        public NetHandler StopHandler = null;
        public NetHandler StateHandler = null;
        /// <summary>
        /// FTP instance; ftpConnected only turns true in StateChanged when the client reports
        /// Ready, so a failed Connect leaves it false and Login is skipped, and a failed Login or
        /// encoding lookup clears it; callers must check ftpConnected afterwards.
        /// </summary>
        public Processor(string ftpip, ushort ftpport, string ftpuser, string ftppwd, string ftpEncoding) {
            FtpIp = ftpip;
            FtpPort = ftpport;
            FtpUser = ftpuser;
            FtpPwd = ftppwd;
            _ftp = new Ftp();
            // The handlers are attached before Connect so the state change raised while connecting
            // is already seen.
            _ftp.StateChanged += new FtpStateChangedEventHandler(StateChanged);
            _ftp.TransferProgress += new FtpTransferProgressEventHandler(TransferProgressProxy);
            try {
                _ftp.Connect(ftpip, ftpport);
            }
            catch (Exception) {
                ftpConnected = false;
            }
            if (ftpConnected) {
                try {
                    _ftp.Login(ftpuser, ftppwd);
                    _ftp.Encoding = Encoding.GetEncoding(ftpEncoding);
                }
                catch (Exception) {
                    ftpConnected = false;
                }
            }
        }
        /// <summary>
        /// Pairs the bytes moved in the current transfer with the nTranTotal set by the caller; op
        /// is "finish" only on the Finished state and empty otherwise.
        /// </summary>
        private void TransferProgressProxy(object sender, FtpTransferProgressEventArgs e) {
            nTranValue = e.BytesTransfered;
            string op = "";
            if (e.State == FtpTransferState.Finished) {
                op = "finish";
            }
            if (OnTransfer != null)
                OnTransfer(nTranTotal, nTranValue, op);
        }
        /// <summary>
        /// Only Disconnected and Ready change the flag; every other state leaves it as it was.
        /// </summary>
        private void StateChanged(object sender, FtpStateChangedEventArgs e) {
            switch (e.NewState) {
                case FtpState.Disconnected: ftpConnected = false; break;
                case FtpState.Ready: ftpConnected = true; break;
            }
        }
        /// <summary>
        /// Server-side instance wrapping a connection that was already accepted; name, host and
        /// port stay unset.
        /// </summary>
        public Processor(TcpClient the_client) {
            Init(the_client);
        }
        /// <summary>
        /// Drops any previous socket, opens a new one to host and port, and sends the login line;
        /// any exception returns false, and Doing calls this to recover after a read error.
        /// </summary>
        public bool Connect() {
            try {
                if (client != null) client.Close();
                Init(new TcpClient(host, port));
                Login(name);
            }
            catch (Exception) {
                return false;
            }
            bConnected = client.Connected;
            return client.Connected;
        }
        /// <summary>
        /// A message "ping" goes out as the Int32 4 followed by its 4 bytes; write errors are
        /// swallowed and only show up as bConnected becoming false.
        /// </summary>
        public void Write(string line) {
            try {
                byte[] bs = Encoding.Default.GetBytes(line);
                writer.Write(bs.Length);
                writer.Write(bs); //all system use Default;
                writer.Flush();
            }
            catch (Exception) {
                bConnected = false;
            }
        }
        public bool Ping() {
            try {
                if (!bUsed) Write("ping");
            }
            catch (Exception) {
                bConnected = false;
            }
            return bConnected;
        }
        /// <summary>
        /// When busy, the state text is built from the byte counters of the running SendLSP,
        /// because sending "state" would interleave with the file data; otherwise the peer's reply
        /// line becomes the state.
        /// </summary>
        public bool State() {
            try {
                if (!bUsed) {
                    Write("state");
                    state = Read();
                    return true;
                }
                state = string.Format("正在传输...{0}/{1}", uSendedBytes, uSumSendBytes);
                return true;
            }
            catch (Exception) {
                bConnected = false;
            }
            return false;
        }
        /// <summary>
        /// Blocks until a whole frame has arrived; a closed stream makes ReadInt32 throw, which
        /// Doing relies on to start its reconnect path.
        /// </summary>
        public string Read() {
            int length = reader.ReadInt32();
            byte[] bs = reader.ReadBytes(length);
            return Encoding.Default.GetString(bs);
        }
        /// <summary>
        /// Counterpart of Login: "login|Hall1" yields "Hall1", another first field yields null, and
        /// a bare "login" with no separator throws IndexOutOfRangeException.
        /// </summary>
        public string WaitLogin() {
            var ts = Read().Split('|');
            if (ts[0] == "login")
                return ts[1];
            else
                return null;
        }
        public void Login(string name) {
            Write("login" + "|" + name);
        }
        /// <summary>
        /// Reads one message per pass and switches on the text before the first "|"; "file" and
        /// "lsp" consume their bodies inline, so the stream is back at a message boundary before
        /// the next Read; only "play" passes an argument (the playlist name) to its handler.
        /// </summary>
        public void Doing() {
            while (!bStop) {
                try {
                    var line = Read();
                    if (line != null) {
                        var ss = line.Split('|');
                        switch (ss[0]) {
                            case "ping":
                                //client
                                break;
                            case "file":
                                //name length
                                ReceiveFile(ss[1], int.Parse(ss[2]), Convert.ToDateTime(ss[3]));
                                break;
                            case "lsp":
                                //name length
                                ReceiveLSP(ss[1], int.Parse(ss[2]), Convert.ToDateTime(ss[3]));
                                break;
                            case "state":
                                if (StateHandler != null) StateHandler(null);
                                break;
                            case "play":
                                if (PlayHandler != null) PlayHandler(ss[1]);
                                break;
                            case "pause":
                                if (PauseHandler != null) PauseHandler(null);
                                break;
                            case "stop":
                                if (StopHandler != null) StopHandler(null);
                                break;
                        }
                    }
                }
                catch (Exception) {
                    // On any error the loop waits five seconds and reconnects; Connect's result is
                    // ignored, so a failed attempt just throws again on the next Read and repeats
                    // the cycle until Stop.
                    if (!bStop) {
                        Thread.Sleep(new TimeSpan(0, 0, 5));
                    }
                    if (!bStop) {
                        Connect();
                    }
                }
            }
        }
        public ulong uSumSendBytes = 0;
        public ulong uSendedBytes = 0;
        /// <summary>
        /// Each chunk is written raw, without a length prefix, because the receiver already knows
        /// the size from the header; reading the receiver's Int32 acknowledgement after every chunk
        /// paces the sender. uSendedBytes feeds the progress text in State.
        /// </summary>
        private void _SendFile(string name) {
            FileStream fs = File.OpenRead(root + name);
            BinaryReader br = new BinaryReader(fs);
            int ll = (int)fs.Length;
            while (ll > 0) {
                byte[] bs = br.ReadBytes(BUF_SIZE);
                writer.Write(bs);
                writer.Flush();
                reader.ReadInt32();
                ll -= bs.Length;
                uSendedBytes += (ulong)bs.Length;
            }
            fs.Close();
        }
        /// <summary>
        /// Sends a header such as "file|Image\a.jpg|51200|&lt;time&gt;" and then the body; the time
        /// is written with the default ToString and parsed with Convert.ToDateTime on the other
        /// end, so both use their current culture.
        /// </summary>
        public void SendFile(string name) {
            FileInfo fi = new FileInfo(root + name);
            Write(string.Format("file|{0}|{1}|{2}", name, fi.Length,fi.LastWriteTime.ToString()));
            _SendFile(name);
        }
        /// <summary>
        /// With root "D:\led\", the name "Image\a.jpg" resolves to "D:\led\Image\a.jpg" and is
        /// returned, while "..\x.txt" resolves to "D:\x.txt", fails the case-insensitive prefix
        /// test and throws IOException.
        /// </summary>
        private static string ResolveUnderRoot(string name) {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            // The trailing separator added to basePath keeps a sibling folder such as "D:\led2\"
            // from passing the prefix test.
            string full = Path.GetFullPath(root + name);
            if (!full.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Path is outside the root folder: " + name);
            return full;
        }
        /// <summary>
        /// The name is relative to root, such as "Image\a.jpg"; the body is read in chunks of at
        /// most BUF_SIZE, and each chunk is answered with the length still remaining before it,
        /// which the sender only reads to keep pace.
        /// </summary>
        public void ReceiveFile(string name, int length, DateTime dt) {
            string path = ResolveUnderRoot(name);
            FileStream fs;
            try {
                fs = new FileStream(path, FileMode.Create);
            }  catch (Exception) {
                //make path
                string[] filename = name.Split('\\');
                // Treats the first open failure as a missing folder and creates root plus the part
                // before the first backslash; a second failure propagates and the body stays
                // unread.
                Directory.CreateDirectory(root + filename[0]);
                fs = new FileStream(path, FileMode.Create);
            }
            BinaryWriter bw = new BinaryWriter(fs);
            try {
                while (length > 0) {
                    byte[] bs;
                    if (length > BUF_SIZE)
                        bs = reader.ReadBytes(BUF_SIZE);
                    else
                        bs = reader.ReadBytes(length);
                    bw.Write(bs);
                    writer.Write(length); //INT32_OK
                    writer.Flush();
                    length -= bs.Length;
                }
                bw.Flush();
            }
            finally {
                fs.Close();
            }
            // Copies the sender's timestamp, so a later ReceiveLSP comparison of size and time
            // sees the file as current.
            FileInfo fi = new FileInfo(path);
            fi.LastWriteTime = dt;
        }
        /// <summary>
        /// With owner "X", type "Image" and "C:\pics\a.jpg", copies to root + "Image\X_a.jpg",
        /// creating the folder first and overwriting any existing file.
        /// </summary>
        private static void CopyFile(string type, string file_name) {
            if (!Directory.Exists(root + type)) {
                Directory.CreateDirectory(root + type);
            }
            File.Copy(file_name, root + type + "\\" + sOwner + Path.GetFileName(file_name), true);
        }
        /// <summary>
        /// With bImport, each referenced file is copied into a type folder under root, its XML node
        /// is rewritten to the new relative name, and the FileInfo is collected; without it, the
        /// node text is taken as already relative to root.
        /// </summary>
        public static void LoadPage(List<FileInfo> files, XmlNode page, bool bImport) {
            XmlNode bgimage = page.SelectSingleNode("BgImage");
            if (bgimage != null) {
                string bgimagename = bgimage.InnerText;
                if (bgimagename != "") {
                    if (bImport) {
                        //copy
                        try {
                            // A failed background-image copy only clears the node and skips the
                            // file, whereas failed sound and item copies below propagate to the
                            // caller.
                            CopyFile("Image", bgimagename);
                            //update lsp
                            bgimage.InnerText = bgimagename = "Image\\" + sOwner + Path.GetFileName(bgimagename);
                            files.Add(new FileInfo(root+bgimagename));
                        }
                        catch (Exception) {
                            bgimage.InnerText = "";
                        }
                    }
                    else {
                        files.Add(new FileInfo(root+bgimagename));
                    }
                }
            }
            XmlNode bgsounds = page.SelectSingleNode("BgSounds");
            if (bgsounds != null) {
                foreach (XmlNode sound in bgsounds.ChildNodes) {
                    string soundname = sound.InnerText;
                    if (soundname != "") {
                        if (bImport) {
                            CopyFile("Sound", soundname);
                            sound.InnerText = soundname = "Sound\\" + sOwner + Path.GetFileName(soundname);
                        }
                        files.Add(new FileInfo(root+soundname));
                    }
                }
            }
            XmlNode items = page.SelectSingleNode("Items");
            if (items != null) {
                foreach (XmlNode playitem in items.SelectNodes("PlayItem")) {
                    // Only PlayItem elements of xsi:type FileItem carry files; each FileItemBase's
                    // own xsi:type, such as "ImageFileItem", names the folder; a missing attribute
                    // throws NullReferenceException.
                    if (playitem.Attributes["xsi:type"].Value == "FileItem") {
                        foreach (XmlNode fitem in playitem.SelectSingleNode("Items").SelectNodes("FileItemBase")) {
                            string itemtype = fitem.Attributes["xsi:type"].Value;
                            XmlNode itemfilename = fitem.SelectSingleNode("FileName");
                            string filename = itemfilename.InnerText;
                            if (filename != "") {
                                if (bImport) {
                                    CopyFile(itemtype, filename);
                                    itemfilename.InnerText = filename = itemtype + "\\" + sOwner + Path.GetFileName(filename);
                                }
                                files.Add(new FileInfo(root+filename));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rewrites each reference to an absolute local path and collects the relative
        /// "Folder\File" form once: a FileName "D:\m\clip.avi" under a MediaFileItem becomes root +
        /// "MediaFileItem\clip.avi" in the XML and "MediaFileItem\clip.avi" in files.
        /// </summary>
        public static void LoadPage(List<string> files, XmlNode page) {
            XmlNode bgimage = page.SelectSingleNode("BgImage");
            if (bgimage != null) {
                string bgimagename = bgimage.InnerText;
                if (bgimagename != "") {
                    bgimagename = "Image\\" + Path.GetFileName(bgimagename);
                    //update lsp
                    bgimage.InnerText = root + bgimagename;
                    if (!files.Contains(bgimagename))
                        files.Add(bgimagename);
                }
            }
            XmlNode bgsounds = page.SelectSingleNode("BgSounds");
            if (bgsounds != null) {
                foreach (XmlNode sound in bgsounds.ChildNodes) {
                    string soundname = sound.InnerText;
                    if (soundname != "") {
                        soundname = "Sound\\" + Path.GetFileName(soundname);
                        sound.InnerText = root + soundname;
                        if (!files.Contains(soundname))
                            files.Add(soundname);
                    }
                }
            }
            XmlNode items = page.SelectSingleNode("Items");
            if (items != null) {
                foreach (XmlNode playitem in items.SelectNodes("PlayItem")) {
                    if (playitem.Attributes["xsi:type"].Value == "FileItem") {
                        foreach (XmlNode fitem in playitem.SelectSingleNode("Items").SelectNodes("FileItemBase")) {
                            string itemtype = fitem.Attributes["xsi:type"].Value;
                            XmlNode itemfilename = fitem.SelectSingleNode("FileName");
                            string filename = itemfilename.InnerText;
                            if (filename != "") {
                                filename = itemtype + "\\" + Path.GetFileName(filename);
                                itemfilename.InnerText = root + filename;
                                if (!files.Contains(filename))
                                    files.Add(filename);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the media list and page names for one playlist and registers them under the
        /// playlist's bare file name; with bImport, the media are copied under root first.
        /// </summary>
        public static void LoadLSP(string name, bool bImport) {
            List<FileInfo> files = new List<FileInfo>();
            List<string> pages = new List<string>();
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the document are not
            // fetched while loading.
            xDoc.XmlResolver = null;
            xDoc.Load(name);
            XmlNode gp = xDoc.SelectSingleNode("LED/GlobalPage");
            if (gp != null)
                LoadPage(files, gp, bImport);
            foreach (XmlNode pg in xDoc.SelectSingleNode("LED/Pages").ChildNodes) {
                LoadPage(files, pg, bImport);
                pages.Add(pg.Attributes["Name"].Value);
            }
            // The import saves the rewritten document into root under its own file name, where
            // SendLSP later reads root + name.
            if (bImport)
                xDoc.Save(root + Path.GetFileName(name));
            lsps[Path.GetFileName(name)] = files;
            // Counts one more reference for each media file even if this playlist was loaded
            // before, so loading the same name twice counts it twice.
            MediaFileUsed(Path.GetFileName(name), true);
            lsp_pages[Path.GetFileName(name)] = pages;
        }
        /// <summary>
        /// Reference counting by full path: adding increments or starts at 1, removing decrements
        /// and drops the entry at zero or below, and removing a path not in the map does nothing.
        /// </summary>
        public static void MediaFileUsed(string name, bool bAdd) {
            foreach (FileInfo fi in lsps[name]) {
                if (mediafileuse.ContainsKey(fi.FullName)) {
                    if (bAdd) {
                        mediafileuse[fi.FullName]++;
                    }
                    else {
                        mediafileuse[fi.FullName]--;
                        if (mediafileuse[fi.FullName] <= 0)
                            mediafileuse.Remove(fi.FullName);
                    }
                }
                else {
                    if (bAdd) {
                        mediafileuse[fi.FullName] = 1;
                    }
                }

            }
        }
        /// <summary>
        /// Collects relative media names into files without copying anything; with bSave, the
        /// document rewritten to absolute local paths replaces root plus its file name.
        /// </summary>
        public static void LoadLSP(string name, List<string> files, bool bSave) {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(name);
            XmlNode gp = xDoc.SelectSingleNode("LED/GlobalPage");
            if (gp != null)
                LoadPage(files, gp);
            foreach (XmlNode pg in xDoc.SelectSingleNode("LED/Pages").ChildNodes) {
                LoadPage(files, pg);
            }
            if (bSave)
                xDoc.Save(root + Path.GetFileName(name));
        }
        public static void LoadLSP(string lspfilename) {
            List<string> files = new List<string>();
            LoadLSP(lspfilename, files, true);
        }
        /// <summary>
        /// Loads every .lsp directly in root without import, so their XML is left unchanged.
        /// </summary>
        public static void LoadLSPs() {
            foreach (string file in Directory.GetFiles(root, "*.lsp")) {
                LoadLSP(file, false);
            }
        }
        public static void SetRoot(string the_root, bool bLoadlsp) {
            root = the_root;
            if (bLoadlsp) {
                LoadLSPs();
            }
        }
        /// <summary>
        /// Sends the playlist header and body, then one line per media file
        /// "Folder\File|time|length"; the receiver's ReceiveLSP answers with a count and the names
        /// it lacks, which are sent with SendFile before the final "play|name". bUsed is cleared in
        /// finally even when a step throws.
        /// </summary>
        public void SendLSP(string name) {
            bUsed = true;
            uSendedBytes = 0;
            uSumSendBytes = 0;
            try {
                List<string> fn = new List<string>();
                List<FileInfo> files = lsps[name];
                if (files != null) {
                    FileInfo fi = new FileInfo(root + name);
                    // The total grows with the playlist size here and with each requested file
                    // below, so State's progress text reflects the whole transfer.
                    uSumSendBytes += (ulong)fi.Length;
                    Write(string.Format("lsp|{0}|{1}|{2}", name, fi.Length, fi.LastWriteTime.ToString()));
                    _SendFile(name);
                    //send files list;
                    Write(files.Count.ToString());
                    foreach (var f in files) {
                        f.Refresh();
                        // Only the last folder segment is sent: "D:\led\Image\X_a.jpg" becomes
                        // "Image\X_a.jpg".
                        string[] xx = f.DirectoryName.Split('\\', '/');
                        Write(xx[xx.Length - 1] + "\\" + f.Name + "|" + f.LastWriteTime.ToString() + "|" + f.Length.ToString());
                    }
                    //receive need list
                    int count = int.Parse(Read());
                    while (count-- > 0) {
                        string sFile = Read();
                        // A requested name resolving outside root throws IOException here, so
                        // SendLSP ends before any media is sent.
                        uSumSendBytes += (ulong)(new FileInfo(ResolveUnderRoot(sFile)).Length);
                        fn.Add(sFile);
                    }
                    foreach (string nf in fn) {
                        SendFile(nf);
                    }
                    Write(string.Format("play|{0}", name));
                }
            }
            finally {
                bUsed = false;
            }
        }
        /// <summary>
        /// A missing file leaves the list untouched, and a deserialization failure is swallowed, so
        /// callers see an empty list and treat the upload as new.
        /// </summary>
        private void LoadFileInfosFromFile(string fn, List<MyFileInfo> myinfolst) {
            if (!File.Exists(fn))
                return;
            FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            try {
                var l = (XML_FILELIST.Deserialize(fs) as List<MyFileInfo>);
                foreach (MyFileInfo mi in l)
                    myinfolst.Add(mi);
            } catch (Exception) {
            } finally {
                fs.Close();
            }

        }
        /// <summary>
        /// Replaces any existing file with the serialized list.
        /// </summary>
        private void SaveFileInfosToFile(string fn, List<MyFileInfo> myinfolst) {
            FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write, FileShare.Read);
            XML_FILELIST.Serialize(fs, myinfolst);
            fs.Close();
        }
        /// <summary>
        /// Clears des first, so it ends up mirroring src one-for-one.
        /// </summary>
        private void ConvertFileInfos(List<FileInfo> src, List<MyFileInfo> des) {
            des.Clear();
            foreach(FileInfo fi in src) {
                MyFileInfo mfi = new MyFileInfo();
                mfi.GetFileInfo(fi);
                des.Add(mfi);
            }

        }
        private void GetFileInfosFromLsp(string lsp, List<MyFileInfo> myinfolst) {
            List<FileInfo> src = lsps[lsp];
            ConvertFileInfos(src, myinfolst);
        }
        /// <summary>
        /// Rebuilds the path list so its indices match flst, which ClearFTPFiles relies on when it
        /// calls IndexOf.
        /// </summary>
        private void GetFileNameList(List<MyFileInfo> flst, List<string> fnlst) {
            fnlst.Clear();
            foreach (var f in flst) {
                fnlst.Add(f.path);
            }
        }
        /// <summary>
        /// Matches by file name only: with a record "Image\X_a.jpg" of 100 bytes, a source file of
        /// the same name with 120 bytes or a later write time is queued and the record updated; an
        /// unmatched source file is queued and appended; records with no source remain.
        /// </summary>
        private void CompFileInfos(List<FileInfo> lstS, List<MyFileInfo> lstD, List<string> newlst) {
            List<string> key2s = new List<string>();
            foreach (var k in lstD) {
                key2s.Add(Path.GetFileName(k.path));
            }
            string k1;
            MyFileInfo v;
            int i;
            foreach (var f in lstS) {
                k1 = Path.GetFileName(f.FullName);
                i = key2s.IndexOf(k1);
                if (i >= 0) {
                    v = lstD[i];
                    if ((f.Length != v.size) || (f.LastWriteTime > v.modifytime)) {
                        newlst.Add(f.FullName);
                        lstD[i].path = f.FullName;
                        lstD[i].size = f.Length;
                        lstD[i].modifytime = f.LastWriteTime;
                    }
                }
                else {
                    newlst.Add(f.FullName);
                    v = new MyFileInfo();
                    v.path = f.FullName;
                    v.modifytime = f.LastWriteTime;
                    v.size = f.Length;
                    lstD.Add(v);
                }
            }
        }
        /// <summary>
        /// Returns "Error" when offline, when the name isn't three "_" parts, or on any exception;
        /// returns "" when no playlist matches or the local copy is not older; otherwise returns
        /// the local playlist path after its media are fetched.
        /// </summary>
        public string FtpGetLsp(string name) {
            if (!ftpConnected)
                return "Error";
            try {
                string groupid, subid, lspname;
                // "G1_S2_LED3" gives groupid "G1" and subid "S2", so the server root is searched
                // for G1_S2_LED3.lsp, then G1_S2_ALL.lsp, then G1_ALL.lsp.
                string[] ss = name.Split('_');
                if (ss.Length == 3) {
                    subid = ss[1];
                    groupid = ss[0];
                }
                else {
                    return "Error";
                }
                DateTime modifytime = DateTime.Now;
                lspname = "";
                //find lsp

                _ftp.ChangeDirectory("\\");
                if (_ftp.FileExists(name + ".lsp")) {
                    //单机级，直接访问
                    lspname = name + ".lsp";
                }
                else if (_ftp.FileExists(string.Format("{0}_{1}_ALL.lsp", groupid, subid))) {
                    //区域级
                    lspname = string.Format("{0}_{1}_ALL.lsp", groupid, subid);
                }
                else if (_ftp.FileExists(string.Format("{0}_ALL.lsp", groupid))) {
                    //播出级
                    lspname = string.Format("{0}_ALL.lsp", groupid);
                }
                if (!lspname.Equals(string.Empty)) {
                    //LSP文件处理
                    modifytime = _ftp.GetFileDateTime(lspname);
                    if (!File.Exists(root + lspname) || File.GetLastWriteTimeUtc(root + lspname) < modifytime) {
                        nTranTotal = _ftp.GetFileLength(lspname);
                        if (OnTransfer != null)
                            OnTransfer(nTranTotal, 0, "正在下载新节目文件" + lspname + "……");
                        _ftp.GetFile(lspname, root + lspname);
                    }
                    else
                        return "";
                }
                else {
                    return lspname;
                }
                lspname = root + lspname;

                // Stamping the server time makes the comparison above return "" on the next call
                // until the server copy changes.
                File.SetLastWriteTimeUtc(lspname, modifytime);
                string[] sss;
                string sDir, sFile;
                List<string> files = new List<string>();
                // Rewrites the saved playlist to absolute paths under root and collects names such
                // as "MediaFileItem\clip.avi".
                LoadLSP(lspname, files, true);
                foreach (string x in files) {
                    sss = x.Split('\\');
                    sDir = sss[0];
                    sFile = sss[1];
                    // Only called to throw for a name outside root; the exception makes the method
                    // return "Error".
                    ResolveUnderRoot(x);
                    if (!Directory.Exists(root + sDir)) {
                        Directory.CreateDirectory(root + sDir);
                    }
                    // The relative folder change assumes the server's current directory is the
                    // root, which the ".." below restores after each file.
                    _ftp.ChangeDirectory(sDir);
                    modifytime = _ftp.GetFileDateTime(sFile);
                    if (!File.Exists(root + x) || File.GetLastWriteTimeUtc(root + x) < modifytime) {
                        nTranTotal = _ftp.GetFileLength(sFile);
                        if (OnTransfer != null)
                            OnTransfer(nTranTotal, 0, "正在下载播放内容文件" + sFile + "……");
                        _ftp.GetFile(sFile, root + x);
                        File.SetLastWriteTimeUtc(root + x, DateTime.Now.ToUniversalTime()); //本地向服务器注册的时间，以保证在启动之前，所有的需要文件都下载完毕。
                    }
                    _ftp.ChangeDirectory("..");
                }
                return lspname;
            }
            catch (Exception) {
                return "Error";
            }
        }

        /// <summary>
        /// Both owner fields are static, so every instance uses the last owner set here.
        /// </summary>
        public static void SetOwner(string owner)
        {
            strOwner = owner;
            sOwner = strOwner + "_";
        }

        /// <summary>
        /// Converts the text to bytes in the default encoding, re-encodes those bytes as GB18030,
        /// and decodes them back into a string.
        /// </summary>
        public string UnicodeConvert(string sValue)
        {
            Encoding Default =Encoding.Default;
            Encoding GB18030 = Encoding.GetEncoding("GB18030");
            byte[] by1 = Default.GetBytes(sValue);
            byte[] by2 = Encoding.Convert(Default, GB18030, by1);
            char[] zw = new char[GB18030.GetCharCount(by2, 0, by2.Length)];
            GB18030.GetChars(by2, 0, by2.Length, zw, 0);
            return new string(zw);
        }
        /// <summary>
        /// Downloads the owner refresh list, uploads only media that changed since it, uploads the
        /// playlist once under each name in ledlsps, prunes unreferenced media with ClearFTPFiles,
        /// and uploads the updated list; any failed step reports through OnTransfer, clears bUsed
        /// and returns early.
        /// </summary>
        public void FtpSendLSP(string name, List<string> ledlsps) {
            if (!ftpConnected) return;
            bUsed = true;
            List<string> uploadfiles = new List<string>();
            List<MyFileInfo> oldfiles = new List<MyFileInfo>();
            List<FileInfo> wholefiles = lsps[name];
            bool bNew = false;
            nTranTotal = 100;
            nTranValue = 0;
            if (OnTransfer != null)
                OnTransfer(nTranTotal, nTranValue, "开始发送节目文件（" + name + "）");
            // The refresh list records path, size and time of each media file as last uploaded for
            // this owner.
            string sRefreshList = strOwner + "_refresh.lst";
            try {
                if (_ftp.FileExists(sRefreshList)) {
                    nTranTotal = _ftp.GetFileLength(sRefreshList);
                    _ftp.GetFile(sRefreshList, root + sRefreshList);
                    if (File.Exists(root + sRefreshList)) {
                        LoadFileInfosFromFile(root + sRefreshList, oldfiles);
                        if (oldfiles.Count != 0) {
                            CompFileInfos(wholefiles, oldfiles, uploadfiles);
                        }
                        else {
                            bNew = true;
                        }
                    }
                    else {
                        bNew = true;
                    }
                }
                else {
                    bNew = true;
                }
            }
            catch (Exception) {
                if (OnTransfer != null)
                    OnTransfer(nTranTotal, nTranValue, "获取文件更新列表失败。");
                bUsed = false;
                return;
            }
            // With no usable refresh list, every media file of the playlist is uploaded and the
            // list is seeded from the current files.
            if (bNew) {
                foreach (FileInfo fi in wholefiles) {
                    MyFileInfo mfi = new MyFileInfo();
                    mfi.GetFileInfo(fi);
                    oldfiles.Add(mfi);
                    uploadfiles.Add(fi.FullName);
                }
            }
            string[] sss;
            string sDir, sFile;
            foreach (string x in uploadfiles) {
                // The parent folder of the local path names the server folder:
                // "D:\led\Image\X_a.jpg" goes to folder "Image" as "X_a.jpg".
                sss = x.Split('\\', '/');
                sDir = sss[sss.Length - 2];
                try {
                    if (!_ftp.DirectoryExists(sDir)) {
                        _ftp.CreateDirectory(sDir);
                    }
                    _ftp.ChangeDirectory(sDir);
                }
                catch (Exception) {
                    if (OnTransfer != null)
                        OnTransfer(nTranTotal, nTranValue, "创建或打开目录(" + sDir + ")失败。");
                    bUsed = false;
                    return;
                }
                nTranTotal = new FileInfo(x).Length;
                if (OnTransfer != null)
                    OnTransfer(nTranTotal, nTranValue, "发送文件 " + x + " ...");
                try {
                    sFile = sss[sss.Length - 1];
                    _ftp.PutFile(x, sFile);
                }
                catch (Exception) {
                    if (OnTransfer != null)
                        OnTransfer(nTranTotal, nTranValue, "发送文件 " + x + " 失败。");
                    try {
                        _ftp.ChangeDirectory("..");
                    }
                    catch (Exception) {
                    }
                    bUsed = false;
                    return;
                }
                try {
                    _ftp.ChangeDirectory("..");
                }
                catch (Exception) {
                    if (OnTransfer != null)
                        OnTransfer(nTranTotal, nTranValue, "返回根目录失败。");
                    bUsed = false;
                    return;
                }
            }
            try {
                string[] tt;
                foreach (string lspfilename in ledlsps) {
                    tt = lspfilename.Split('_');
                    // "Own_ALL" deletes every strOwner_*.lsp on the server, and "Own_S1_ALL"
                    // deletes strOwner_S1_*.lsp, before the new playlist is uploaded; a failed
                    // listing just skips the deletion.
                    if (tt.Length == 2 && tt[1].Equals("ALL")) {
                        //播出域，清理所有
                        try {
                            tt = _ftp.GetNameList(strOwner + "_*.lsp");
                        }
                        catch { tt = null; }
                        if (tt != null) {
                            foreach (string sf in tt)
                                _ftp.DeleteFile(sf);
                        }
                    }
                    else if (tt.Length == 3 && tt[2].Equals("ALL")) {
                        //分区域，清理同区子系列表
                        try {
                            tt = _ftp.GetNameList(strOwner + "_" + tt[1] + "_*.lsp");
                        }
                        catch { tt = null; }
                        if (tt != null) {
                            foreach (string sf in tt)
                                _ftp.DeleteFile(sf);
                        }
                    }
                    // The playlist is copied under the target name, uploaded, and the local copy
                    // deleted; File.Copy does not overwrite, so a leftover copy throws and ends
                    // the whole send.
                    File.Copy(root + name, root + lspfilename + ".lsp");
                    _ftp.PutFile(root + lspfilename + ".lsp", lspfilename + ".lsp");
                    File.Delete(root + lspfilename + ".lsp");
                }
                // Pruning runs before the list is saved, so the uploaded list describes only files
                // still on the server.
                ClearFTPFiles(ref oldfiles);
                SaveFileInfosToFile(root + sRefreshList, oldfiles);
                _ftp.PutFile(root + sRefreshList, sRefreshList);
                File.Delete(root + sRefreshList);
            }
            catch {
                if (OnTransfer != null)
                    OnTransfer(nTranTotal, nTranValue, "发送节目表文件失败。");
                bUsed = false;
                return;
            }
            if (OnTransfer != null)
                OnTransfer(nTranTotal, nTranValue, "发送文件 " + name + " 完成。");
            bUsed = false;
            return;
        }
        /// <summary>
        /// Downloads every owner playlist from the server into root + "temp", collects the media
        /// names they reference, deletes owner-prefixed files in the five type folders that nothing
        /// references, and drops those files from oldfiles.
        /// </summary>
        public void ClearFTPFiles(ref List<MyFileInfo> oldfiles) {
            nTranTotal = 100;
            nTranValue = 0;
            if (OnTransfer != null)
                OnTransfer(nTranTotal, nTranValue, "开始清理FTP服务器上不再需要的文件...");
            string[] destination = new string[5] { "TextFileItem", "ImageFileItem", "FlashFileItem", "MediaFileItem", "WordFileItem" };
            if (!ftpConnected) return;
            string tempdir = root + "temp";
            string[] ss;
            if (!Directory.Exists(tempdir)) {
                Directory.CreateDirectory(tempdir);
            }
            else {
                // Clears files left from a previous run, so only the current server playlists are
                // analysed.
                ss = Directory.GetFiles(tempdir, "*.*");
                foreach (string f in ss) {
                    File.Delete(tempdir + "\\" + Path.GetFileName(f));
                }
            }
            if (OnTransfer != null)
                OnTransfer(nTranTotal, nTranValue, "获取服务器中所有LSP文件...");
            _ftp.GetFiles(strOwner + "_*.lsp", tempdir);
            ss = Directory.GetFiles(tempdir, "*.lsp");
            List<string> mediafilesname = new List<string>();
            List<string> oldfilesname = new List<string>();
            GetFileNameList(oldfiles, oldfilesname);
            if (OnTransfer != null)
                OnTransfer(nTranTotal, nTranValue, "分析不再需要的文件...");
            foreach (string sfile in ss) {
                // bSave is false, so the downloaded playlists are only read; mediafilesname
                // gathers each "Folder\File" name once.
                LoadLSP(sfile, mediafilesname, false);
            }
            // When no playlist references any media, nothing is deleted on the server and oldfiles
            // is left as it was.
            if (mediafilesname.Count > 0) {
                int m;
                foreach (string dir in destination) {
                    _ftp.ChangeDirectory("\\");
                    if (_ftp.DirectoryExists(dir)) {
                        _ftp.ChangeDirectory(dir);
                        try {
                            ss = _ftp.GetNameList(strOwner + "_*.*");
                        }
                        catch { ss = null; }
                        if (ss != null) {
                            foreach (string s in ss) {
                                // The listed name "X_a.jpg" in folder "ImageFileItem" is kept only
                                // if some playlist references "ImageFileItem\X_a.jpg".
                                if (!mediafilesname.Contains(dir + "\\" + s)) {
                                    if (_ftp.FileExists(s)) {
                                        if (OnTransfer != null)
                                            OnTransfer(nTranTotal, nTranValue, "删除文件 " + dir + "\\" + s);
                                        _ftp.DeleteFile(s);
                                    }
                                    // oldfiles holds full local paths, so the lookup rebuilds that
                                    // form, and the name list is rebuilt after each removal to
                                    // keep its indices aligned with oldfiles.
                                    m = oldfilesname.IndexOf(root + dir + "\\" + s);
                                    if (m >= 0) {
                                        oldfiles.RemoveAt(m);
                                        GetFileNameList(oldfiles, oldfilesname);
                                    }
                                }
                            }
                        }
                        _ftp.ChangeDirectory("..");
                    }
                }
                // Removal runs from the last collected index down, so earlier indices stay valid
                // while entries are removed.
                List<int> removelist = new List<int>();
                foreach (MyFileInfo mfi in oldfiles) {
                    string[] xx = mfi.path.Split('\\', '/');
                    string f = xx[xx.Length - 2] + "\\" + xx[xx.Length - 1];
                    if (!mediafilesname.Contains(f))
                        removelist.Add(oldfiles.IndexOf(mfi));
                }
                for (int i = removelist.Count - 1; i >= 0; i--) {
                    oldfiles.RemoveAt(removelist[i]);
                }
            }
        }
        /// <summary>
        /// Stores the incoming playlist, then reads one "Folder\File|time|length" line per media
        /// file and replies with the count and names that are missing locally or differ in size or
        /// write time.
        /// </summary>
        public void ReceiveLSP(string name, int length, DateTime dt) {
            ReceiveFile(name, length, dt);
            //需要文件列表
            int count = int.Parse(Read());
            List<string> needfiles = new List<string>();
            while (count-- > 0) {
                string[] ss = Read().Split('|');
                FileInfo f = new FileInfo(root + ss[0]);
                // A local file of 51200 bytes and the same time as the line is skipped; a
                // different length or time, or a missing file, is requested.
                if (!f.Exists || (f.Length != int.Parse(ss[2])) || (!f.LastWriteTime.Equals(Convert.ToDateTime(ss[1])))) {
                    needfiles.Add(ss[0]);
                }
            }
            //send back
            Write(needfiles.Count.ToString());
            foreach (string f in needfiles) {
                Write(f);
            }
        }
        //ftp added;
        public bool FtpSendLEDState(string ledname) {
            if (!ftpConnected) return false;
            //send file;
            try {
                if (!_ftp.DirectoryExists("Status")) {
                    _ftp.CreateDirectory("/Status");
                }
                try {
                    _ftp.ChangeDirectory("Status");
                    _ftp.PutFile(ledname, Path.GetFileName(ledname));
                }
                finally {
                    _ftp.ChangeDirectory("..");
                }
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// receive the ftp status files whose names are based on the led's tag.
        /// led real tag has prefix string is strOwner.
        /// </summary>
        public void FtpGetLEDState(List<string> leds) {
            // When the local Status folder doesn't exist yet, every owner status file is fetched
            // at once; otherwise each LED's file is fetched when it is missing locally or older on
            // the server. All errors are swallowed.
            if (!ftpConnected) return;
            DateTime dt;
            string file;
            try {
                if (!_ftp.DirectoryExists("Status")) {
                    return;
                }
                _ftp.ChangeDirectory("Status");
                try {
                    string localdir = root + "Status";
                    if (!Directory.Exists(localdir)) {
                        Directory.CreateDirectory(localdir);
                        nTranTotal = 100;
                        nTranValue = 0;
                        if (OnTransfer != null)
                            OnTransfer(nTranTotal, nTranValue, "正在下载状态文件...");
                        _ftp.GetFiles(strOwner + "_*_Status.txt", localdir);
                    }
                    else {
                        foreach (string ledname in leds) {
                            // Each LED name is the file prefix: "Own_Hall1" maps to
                            // "Own_Hall1_Status.txt" both on the server and in root + "Status".
                            if (_ftp.FileExists(ledname + "_Status.txt")) {
                                dt = _ftp.GetFileDateTime(ledname + "_Status.txt");
                                file = localdir + "\\" + ledname + "_Status.txt";
                                if (File.Exists(file)) {
                                    if (File.GetLastWriteTimeUtc(file) < dt) {
                                        File.Delete(file);
                                        nTranTotal = _ftp.GetFileLength(ledname + "_Status.txt");
                                        nTranValue = 0;
                                        if (OnTransfer != null)
                                            OnTransfer(nTranTotal, nTranValue, "正在下载状态文件 " + ledname + "_Status.txt ...");
                                        _ftp.GetFile(ledname + "_Status.txt", file);
                                        // Only this branch stamps the server time; a first
                                        // download in the branch below keeps the local download
                                        // time.
                                        File.SetLastWriteTimeUtc(file, dt);
                                    }
                                }
                                else {
                                    nTranTotal = _ftp.GetFileLength(ledname + "_Status.txt");
                                    nTranValue = 0;
                                    if (OnTransfer != null)
                                        OnTransfer(nTranTotal, nTranValue, "正在下载状态文件 " + ledname + "_Status.txt ...");
                                    _ftp.GetFile(ledname + "_Status.txt", file);
                                }
                            }
                        }
                    }
                }
                finally {
                    _ftp.ChangeDirectory("..");
                }
            }
            catch (Exception) {
            }
        }
    }
}
