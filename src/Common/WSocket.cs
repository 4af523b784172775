/*
 * Wraps one IPv4 TCP socket for the messenger. Connect blocks and then raises OnConnected.
 * SendData sends asynchronously and raises OnReadySend when the send completes. ReceiveData starts
 * a background thread that splits incoming text at \x04 and raises OnChangePassSuccess for
 * change-password answers. Each event is raised with this object as sender, on whichever thread
 * triggered it.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SolvoRio.VPN.Common
{
    /// <summary>
    ///  A TCP connection that speaks the messenger's frames: \x01, a command byte,
    ///  the fields joined by '|', \x04
    /// </summary>
    public class WSocket
    {
        private const char CmdChangePass = '\x0B';

        public Socket Soc { get; set; }

        public event CommonDelegate OnConnected;
        public event CommonDelegate OnReadySend;
        public event CommonDelegate OnChangePassSuccess;

        public WSocket()
        {
            Soc = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        public void Connect(string host, int port)
        {
            Soc.Connect(host, port);
            Raise(OnConnected);
        }

        public void SendData(string data)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(data);
            Soc.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, OnSent, null);
        }

        private void OnSent(IAsyncResult ar)
        {
            try
            {
                // A failed send, or a socket closed in the meantime, ends the callback silently,
                // so OnReadySend fires only after a successful EndSend.
                Soc.EndSend(ar);
            }
            catch (SocketException) { return; }
            catch (ObjectDisposedException) { return; }
            Raise(OnReadySend);
        }

        public void ReceiveData()
        {
            Thread reader = new Thread(ReadFrames);
            reader.IsBackground = true;
            reader.Start();
        }

        private void ReadFrames()
        {
            StreamReader reader = new StreamReader(new NetworkStream(Soc), Encoding.UTF8);
            StringBuilder frame = new StringBuilder();
            try
            {
                int c;
                // Read returns -1 when the peer closes the connection; an IOException, or disposal
                // through CloseSocket, also ends the thread quietly.
                while ((c = reader.Read()) > -1)
                {
                    if (c != '\x04')
                    {
                        frame.Append((char)c);
                        continue;
                    }
                    // The terminating \x04 is never appended. For \x01\x0Balice, frame[0] is \x01
                    // and frame[1] is the command, so the event is raised. Any other frame,
                    // including one shorter than two characters, is dropped when the buffer is
                    // reset.
                    if (frame.Length > 1 && frame[0] == '\x01' && frame[1] == CmdChangePass)
                        Raise(OnChangePassSuccess);
                    frame.Length = 0;
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public void CloseSocket()
        {
            Soc.Shutdown(SocketShutdown.Both);
            Soc.Close();
        }

        private void Raise(CommonDelegate handler)
        {
            if (handler != null)
                handler(this, new SockEventArgs());
        }
    }
}
