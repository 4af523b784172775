/*
 * Defines the handler shape shared by every WSocket event; the event arguments carry no data.
 */
using System;

namespace SolvoRio.VPN.Common
{
    public delegate void CommonDelegate(object sender, SockEventArgs e);

    public class SockEventArgs : EventArgs
    {
    }
}
