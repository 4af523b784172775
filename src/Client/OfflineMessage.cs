namespace SolvoRio.VPN.Client
{
    /// <summary>
    ///  A message saved in Offline\ for a contact who was offline
    /// </summary>
    public class OfflineMessage
    {
        public string message;
    }
}
