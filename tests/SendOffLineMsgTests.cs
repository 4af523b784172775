/*
 * Tests delivery of saved offline messages. Each test recreates the Offline folder, saves XML
 * files named after contacts and runs SendOffLineMsg toward a listener standing in for contact
 * bob. Only the files of bob may be sent and deleted; bobby_1.xml, saved in every test, must stay.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using SolvoRio.VPN.Common;
using Xunit;

namespace SolvoRio.VPN.Client.Tests
{
    public class SendOffLineMsgTests : IDisposable
    {
        // Mono keeps the backslash of the client's "Offline\\" as a character of the folder's name
        private const string Folder = "Offline\\";

        private readonly TcpListener _bob = new TcpListener(IPAddress.Loopback, 0);

        public SendOffLineMsgTests()
        {
            // Deleting and recreating the folder keeps files from one test out of the next.
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder);
            _bob.Start();
            Save("bobby_1.xml", "hi bobby");
        }

        public void Dispose()
        {
            _bob.Stop();
        }

        private static void Save(string filename, string message)
        {
            OfflineMessage msg = new OfflineMessage();
            msg.message = message;
            using (FileStream stream = File.Create(Path.Combine(Folder, filename)))
                new XmlSerializer(typeof(OfflineMessage)).Serialize(stream, msg);
        }

        private void ProcessForBob()
        {
            Contact bob = new Contact();
            bob.userid = "bob";
            bob.host = "localhost";
            bob.listenport = ((IPEndPoint)_bob.LocalEndpoint).Port;
            Contact me = new Contact();
            me.userid = "alice";
            me.name = "Alice";
            me.listenport = 9001;

            SendOffLineMsg offline = new SendOffLineMsg();
            offline.Client = bob;
            offline.MyContact = me;
            offline.Process();
        }

        [Fact]
        public void SavedMessagesReachTheContactAfterTheLogon()
        {
            Save("bob_1.xml", "hello");
            Save("bob_2.xml", "are you there?");

            ProcessForBob();

            byte[] received;
            // Poll waits up to 5000000 microseconds, five seconds, for the incoming connection
            // before AcceptSocket is called.
            Assert.True(_bob.Server.Poll(5000000, SelectMode.SelectRead));
            using (Socket client = _bob.AcceptSocket())
            using (MemoryStream all = new MemoryStream())
            {
                client.ReceiveTimeout = 5000;
                // CopyTo reads until the sender closes its socket; if it never closes, the receive
                // timeout ends the read with an exception.
                new NetworkStream(client).CopyTo(all);
                received = all.ToArray();
            }
            // Splitting at \x04 and dropping empty entries leaves one string per frame without its
            // terminator.
            string[] frames = Encoding.UTF8.GetString(received).Split(new[] { '\x04' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("\x01\x06" + "alice|XXX|9001", frames[0]);
            // The message frames are sorted before comparing because the order in which the folder
            // lists its files is not fixed.
            Assert.Equal(new[] {
                "\x01\x09" + "alice|1|Offline message from Alice|are you there?",
                "\x01\x09" + "alice|1|Offline message from Alice|hello" }, frames.Skip(1).OrderBy(f => f, StringComparer.Ordinal));
            // Waits up to five seconds for the sent files to be deleted, so that only bobby_1.xml
            // remains.
            SpinWait.SpinUntil(() => Directory.GetFiles(Folder).Length == 1, 5000);
            Assert.Equal(new[] { Path.Combine(Folder, "bobby_1.xml") }, Directory.GetFiles(Folder));
        }

        [Fact]
        public void NoSavedMessageMakesNoConnection()
        {
            ProcessForBob();

            // With no file for bob, Pending is false right after Process, which means no
            // connection was attempted.
            Assert.False(_bob.Pending());
            Assert.Single(Directory.GetFiles(Folder));
        }
    }
}
