/*
 * Entry point of the client. It builds the local contact from App.config and, when started with a
 * contact on the command line, first pushes saved offline messages to that contact. It then runs
 * the change-password form over a fresh connection to the server.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Windows.Forms;
using SolvoRio.VPN.Client.Forms;
using SolvoRio.VPN.Common;

namespace SolvoRio.VPN.Client
{
    static class Program
    {
        /// <summary>
        ///  Starts the client as the user in App.config; given "userid host listenport"
        ///  of a contact who came online, first delivers that contact's offline messages
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            NameValueCollection settings = ConfigurationManager.AppSettings;
            Contact me = new Contact();
            me.userid = settings["userid"];
            me.name = settings["name"];
            me.listenport = int.Parse(settings["listenport"]);

            // Only exactly three arguments start the offline delivery, and it finishes before the
            // form opens. A non-numeric port makes int.Parse throw, which ends Main.
            if (args.Length == 3)
            {
                Contact contact = new Contact();
                contact.userid = args[0];
                contact.host = args[1];
                contact.listenport = int.Parse(args[2]);

                SendOffLineMsg offline = new SendOffLineMsg();
                offline.Client = contact;
                offline.MyContact = me;
                offline.Process();
            }

            Application.Run(OpenChangePass(me, settings["serverhost"], int.Parse(settings["serverport"])));
        }

        internal static ChangePassForm OpenChangePass(Contact me, string serverhost, int serverport)
        {
            WSocket socket = new WSocket();
            socket.Connect(serverhost, serverport);
            // The background reader starts before the form gets the socket, so frames from the
            // server are handled on that thread, not on the UI thread.
            socket.ReceiveData();

            ChangePassForm form = new ChangePassForm();
            form.SocketObject = socket;
            form.MyContact = me;
            return form;
        }
    }
}
