/*
 * Drives the change-password form end to end against a local listener that plays the server. Each
 * test opens the form through Program.OpenChangePass, types into its fields by control name,
 * clicks the change button and checks the frame the listener receives. A WinForms timer closes
 * each message box and records its text, so the asserts compare the list of messages shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SolvoRio.VPN.Client.Forms;
using SolvoRio.VPN.Common;
using Xunit;

namespace SolvoRio.VPN.Client.Tests
{
    public class ChangePassFormTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, which is read back from LocalEndpoint.
        /// </summary>
        private readonly TcpListener _server = new TcpListener(IPAddress.Loopback, 0);
        private readonly Socket _accepted;
        private readonly ChangePassForm _form;
        private readonly System.Windows.Forms.Timer _closer = new System.Windows.Forms.Timer();
        private readonly List<string> _shown = new List<string>();

        public ChangePassFormTests()
        {
            _server.Start();
            Contact me = new Contact();
            me.userid = "alice";
            _form = Program.OpenChangePass(me, "localhost", ((IPEndPoint)_server.LocalEndpoint).Port);
            // OpenChangePass connects synchronously, so the connection is already queued when
            // AcceptSocket runs.
            _accepted = _server.AcceptSocket();
            // With a 5000 ms timeout, ReceiveFrame throws instead of hanging if the form sends
            // nothing.
            _accepted.ReceiveTimeout = 5000;
            _form.Show();

            // the form's message boxes are modal: note each one's text and close it
            _closer.Interval = 100;
            _closer.Tick += delegate
            {
                // The open forms are copied first because closing one changes
                // Application.OpenForms during the loop.
                foreach (Form open in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    // Message boxes are recognised by a private msgbox_text field read through
                    // reflection; forms without that field are left open.
                    FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text == null)
                        continue;
                    _shown.Add((string)text.GetValue(open));
                    open.Close();
                }
            };
            _closer.Start();
        }

        public void Dispose()
        {
            _closer.Dispose();
            _form.Close();
            _accepted.Close();
            _server.Stop();
        }

        private void Change(string oldPass, string newPass1, string newPass2)
        {
            _form.Controls.Find("txtOldPass", true)[0].Text = oldPass;
            _form.Controls.Find("txtNewPass1", true)[0].Text = newPass1;
            _form.Controls.Find("txtNewPass2", true)[0].Text = newPass2;
            ((Button)_form.Controls.Find("btnChange", true)[0]).PerformClick();
        }

        private string ReceiveFrame()
        {
            byte[] buffer = new byte[256];
            // Returns whatever a single Receive delivers, up to 256 bytes, decoded as UTF-8.
            return Encoding.UTF8.GetString(buffer, 0, _accepted.Receive(buffer));
        }

        private void WaitForMessages(int count, int seconds)
        {
            // Pumps the UI message loop so the closing timer can tick. It stops once count
            // messages are recorded or the deadline passes, and the caller's assert then reports
            // any shortfall.
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (_shown.Count < count && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void ChangeIsSentAndTheServersAnswerReported()
        {
            foreach (string field in new[] { "txtOldPass", "txtNewPass1", "txtNewPass2" })
                Assert.Equal('*', ((TextBox)_form.Controls.Find(field, true)[0]).PasswordChar);
            Change("secret", "newpass", "newpass");

            Assert.Equal("\x01\x0B" + "alice|secret|newpass\x04", ReceiveFrame());
            // A change-password frame holding the userid is what the reader thread of WSocket
            // treats as success.
            _accepted.Send(Encoding.UTF8.GetBytes("\x01\x0B" + "alice\x04"));
            WaitForMessages(1, 4);
            Assert.Equal(new[] { "Successfully changed password." }, _shown);
            // After a success, the caption of the cancel button is expected to read Close.
            Assert.Equal("Close", _form.Controls.Find("btnCancel", true)[0].Text);
        }

        [Fact]
        public void BadEntryIsRefusedAndNoAnswerIsAFailure()
        {
            // Blank new passwords and mismatched ones are refused in that order, each with its own
            // message.
            Change("secret", "", "");
            Change("secret", "newpass", "other");
            WaitForMessages(2, 2);
            Assert.Equal(new[] {
                "Invalid new password or password can not be blank!",
                "New password not match. Please re-key in the new password again" }, _shown);

            // the first frame that the server gets is the one of a valid entry
            Change("wrong", "newpass", "newpass");
            Assert.Equal("\x01\x0B" + "alice|wrong|newpass\x04", ReceiveFrame());
            // The listener never answers the wrong password. The test waits up to eight seconds
            // for a third message, which must report failure.
            WaitForMessages(3, 8);
            Assert.Equal("Fail to change password!!!", _shown[2]);
        }
    }
}
