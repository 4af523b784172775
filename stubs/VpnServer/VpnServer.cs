// Stand-in for the messenger's server, which is not part of this client. Started as
// "VpnServer <port> <users file>" (one "userid|password" line a user), it prints each frame
// that a client sends, and answers a change of password whose old password is right.
// Listening on a contact's port, it also stands in for that contact's client.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SolvoRio.VPN.Stubs
{
    static class VpnServer
    {
        private static string _usersFile;
        private static readonly object _usersLock = new object();

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            _usersFile = args[1];
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Listening on port {0}", port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread serve = new Thread(() => Serve(client));
                serve.IsBackground = true;
                serve.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                StringBuilder frame = new StringBuilder();
                try
                {
                    int c;
                    while ((c = reader.Read()) > -1)
                    {
                        frame.Append((char)c);
                        if (c != '\x04')
                            continue;
                        Console.WriteLine("Received: " + Readable(frame.ToString()));
                        string answer = Answer(frame.ToString());
                        frame.Length = 0;
                        if (answer == null)
                            continue;
                        byte[] bytes = Encoding.UTF8.GetBytes(answer);
                        stream.Write(bytes, 0, bytes.Length);
                        Console.WriteLine("Answered: " + Readable(answer));
                    }
                }
                catch (IOException) { }
                Console.WriteLine("Connection closed");
            }
        }

        /// <summary>
        ///  \x01\x0B{userid}|{old}|{new}\x04 is answered \x01\x0B{userid}\x04 once the users file
        ///  holds the new password; a wrong old password, or any other frame, gets no answer
        /// </summary>
        private static string Answer(string frame)
        {
            if (!frame.StartsWith("\x01\x0B", StringComparison.Ordinal))
                return null;
            string[] fields = frame.Substring(2, frame.Length - 3).Split('|');
            if (fields.Length != 3)
                return null;
            lock (_usersLock)
            {
                string[] users = File.ReadAllLines(_usersFile);
                for (int i = 0; i < users.Length; i++)
                {
                    if (users[i] != fields[0] + "|" + fields[1])
                        continue;
                    users[i] = fields[0] + "|" + fields[2];
                    File.WriteAllLines(_usersFile, users);
                    return string.Format("\x01\x0B{0}\x04", fields[0]);
                }
            }
            return null;
        }

        private static string Readable(string frame)
        {
            return Regex.Replace(frame, "[\x00-\x1F]", m => string.Format("\\x{0:X2}", (int)m.Value[0]));
        }
    }
}
