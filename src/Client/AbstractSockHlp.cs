/*
 * Lets subclasses open a direct TCP link to a contact and receive its socket events. Client and
 * MyContact are write-only and must be set before ConnectToClient, which reads the host and
 * listenport of _client.
 */
using SolvoRio.VPN.Common;

namespace SolvoRio.VPN.Client
{
    /// <summary>
    ///  Base of the helpers that connect straight to a contact's listening port
    /// </summary>
    public abstract class AbstractSockHlp
    {
        protected WSocket _socket;

        protected Contact _client;
        public Contact Client
        {
            set
            {
                this._client = value;
            }
        }

        protected Contact _mycontact;
        public Contact MyContact
        {
            set
            {
                this._mycontact = value;
            }
        }

        public abstract void Process();

        internal abstract void OnConnected(object sender, SockEventArgs e);

        internal abstract void OnReadySend(object sender, SockEventArgs e);

        protected void ConnectToClient()
        {
            _socket = new WSocket();
            // Handlers are attached before Connect because WSocket.Connect raises OnConnected
            // synchronously once connected, so subscribing afterwards would miss it.
            _socket.OnConnected += new CommonDelegate(OnConnected);
            _socket.OnReadySend += new CommonDelegate(OnReadySend);
            _socket.Connect(_client.host, _client.listenport);
        }
    }
}
