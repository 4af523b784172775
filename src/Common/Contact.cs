namespace SolvoRio.VPN.Common
{
    /// <summary>
    ///  A user of the messenger, and where that user's client listens
    /// </summary>
    public class Contact
    {
        public string userid;
        public string name;
        public string host;
        public int listenport;
    }
}
