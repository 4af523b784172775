/*
 * Builds the change-password frame; for userid alice, old secret and new newpass it yields
 * \x01\x0Balice|secret|newpass\x04.
 */
using SolvoRio.VPN.Common;

namespace SolvoRio.VPN.Client
{
    public class MainFormControler
    {
        /// <summary>
        ///  The change-password frame: \x01\x0B{userid}|{old}|{new}\x04
        /// </summary>
        public string getChgPassCmd(Contact contact, string oldPass, string newPass)
        {
            return string.Format("\x01\x0B{0}|{1}|{2}\x04", contact.userid, oldPass, newPass);
        }
    }
}
