/*
 * Records a file's full path, last write time and length, copied from a FileInfo.
 */
using System.Net.Sockets;
using System.IO;
using System;

namespace NetManager
{
    public class MyFileInfo
    {
        public string path;
        public DateTime modifytime;
        public long size;

        public void GetFileInfo(FileInfo fi)
        {
            path = fi.FullName;
            modifytime = fi.LastWriteTime;
            // Length throws for a missing file, after path and modifytime are already set.
            size = fi.Length;
        }
    }
}
