using System;
using System.IO;
using System.Security.Cryptography;

namespace Forensic_Video_Report
{
    /// <summary>
    /// Hashes one video file with MD5 on a queue thread. The hash is read back with Md5Hash() in
    /// the FinishExecution handler.
    /// </summary>
    public class ThreadWorkItemMD5 : WorkItem
    {
        private string _filename = "";
        private string _md5hash = "";

        public ThreadWorkItemMD5(string Name, int ThisFileID)
        {
            _filename = Name; //filename with path...
            this.ID = ThisFileID;
        }

        /// <summary>
        /// 32 lowercase hex characters, as VideoItem writes its own hash; empty until Perform has
        /// read the whole file, and after a read error.
        /// </summary>
        public string Md5Hash()
        {
            return _md5hash;
        }

        public override void Perform()
        {
            try
            {
                using (FileStream fileStream = File.OpenRead(_filename))
                using (MD5 md5 = new MD5CryptoServiceProvider())
                {
                    _md5hash = BitConverter.ToString(md5.ComputeHash(fileStream)).Replace("-", "").ToLower();
                }
            }
            catch
            {
                _md5hash = "";
            }
        }
    }
}
