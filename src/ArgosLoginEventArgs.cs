using System;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The Argos account (login) whose username and password the Argos web service accepted.
    /// </summary>
    public class ArgosLoginEventArgs : EventArgs
    {
        public ArgosLoginEventArgs(string login)
        {
            Login = login;
        }

        /// <summary>
        /// The username of the account.
        /// </summary>
        public string Login { get; private set; }
    }
}
