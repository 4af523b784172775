/*
 * Delivers stored offline messages to a contact who is now online. Process gathers matching files
 * from the Offline folder and connects only if there are any. Once connected, it starts receiving
 * and sends logon info. Each ready-to-send event then sends one file's message and deletes that
 * file, and once the counter reaches the end of the list the socket is closed. _filecounter is the
 * cursor shared by Process and OnReadySend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;   
using SolvoRio.VPN.Common;

namespace SolvoRio.VPN.Client
{
    /// <summary>
    ///  For sending offline message to online user
    /// </summary>
    public class SendOffLineMsg : AbstractSockHlp
    {
        private List<string> _filelist;

        /// <summary>
        /// Index of the next file in _filelist; Process resets it to 0 and SendMessage advances it.
        /// </summary>
        private volatile int _filecounter;

        public SendOffLineMsg ()
        {
        }

        internal override void OnReadySend(object sender, SockEventArgs e)
        {
            // Example with two files: the ready events at counter 0 and 1 send them, and the third
            // event sees 2 == Count and closes the socket.
            if (_filecounter < _filelist.Count)
                SendMessage(_filelist[_filecounter]);
            else _socket.CloseSocket();
        }

        public override void Process()
        {
            _filelist = GetOfflineMsgfiles();
            // With no files, no connection is made at all.
            if (_filelist.Count == 0) return;
            _filecounter = 0;
            ConnectToClient();
        }

        internal override void OnConnected(object sender, SockEventArgs e)
        {
            _socket.ReceiveData();
            SentLogonInfo();
        }

        private List<string> GetOfflineMsgfiles() 
        {
            List<string> filelist = new List<string>();
            // The path is relative to the working directory, and GetFiles throws if the folder
            // does not exist.
            string[] allFiles = Directory.GetFiles("Offline\\");
            foreach (string filename in allFiles)
            {
                string name = Path.GetFileNameWithoutExtension(filename);
                // Example with userid "bob": "bob_17" passes (its last '_' is at index 3),
                // "bob_17_2" fails (last '_' at 5), and "bobby_1" fails the prefix check.
                if (name.StartsWith(_client.userid + "_") && name.LastIndexOf('_') == _client.userid.Length)
                    filelist.Add(filename);
            }
            return filelist;
         }

        /// <summary>
        /// Sending "logon" information to B
        /// </summary>
        private void SentLogonInfo()
        {
            string buffer = string.Format("\x01\x06{0}|{1}|{2}\x04",
                _mycontact.userid, "XXX", _mycontact.listenport);

            _socket.SendData(buffer);
        }

        private void SendMessage(string filename)
        {
            XMLSerializer xmlHelper = new XMLSerializer();

            // The counter advances before the try, so a file that fails to load is skipped rather
            // than retried, and it stays on disk.
            _filecounter++;

            try
            {
                OfflineMessage msg =
                    (OfflineMessage)xmlHelper.DeserializeFromFile(filename, typeof(SolvoRio.VPN.Client.OfflineMessage));

                //send online
                string buffer = string.Format("\x1\x09{0}|{1}|{2}|{3}\x4",
                    _mycontact.userid, "1", "Offline message from " + _mycontact.name, msg.message);

                _socket.SendData(buffer);
                // The file is deleted only after SendData returns without throwing.
                RemoveFile(filename);
            }
            catch { }
        }

        private void RemoveFile(string filename)
        {
            try
            {
                File.Delete(filename);
            }
            catch
            { }
        }

    }
}
