#region Includes/usings

using System.Security.Principal;

using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Utilities.Base.Native;

#endregion

namespace Zentevik.EvvaVex.Public.Utilities.Base.Native
{
    /// <summary>
    /// ImpersonateAs class.
    /// </summary>
    public class ImpersonateAs
    {
        #region Define constants.

        /// <summary>
        /// Account names that User looks up in the secure store and logs on locally; they must
        /// match both the store keys and the local accounts.
        /// </summary>
        private const string RestrictedUser = "PMWRestrictedUser";
        private const string DatabaseUser = "PMWDatabaseUser";
        private const string ServerUser = "PMWServerUser";
        private const string AdminUser = "PMWAdminUser";

        #endregion

        /// <summary>
        /// This function defines the method to be used to impersonate restricted user.
        /// </summary>
        public static WindowsImpersonationContext AsRestrictedUser()
        {
            // Returns null when the account has no stored password, or in test mode when the logon
            // fails; callers must allow for that.
            return Impersonate.User(RestrictedUser);
        }

        /// <summary>
        /// This function defines the method to be used to impersonate database user.
        /// </summary>
        public static WindowsImpersonationContext AsDatabaseUser()
        {
            return Impersonate.User(DatabaseUser);
        }

        /// <summary>
        /// This function defines the method to be used to impersonate server user.
        /// </summary>
        public static WindowsImpersonationContext AsServerUser()
        {
            return Impersonate.User(ServerUser);
        }

        /// <summary>
        /// This function defines the method to be used to impersonate admin user.
        /// </summary>
        public static WindowsImpersonationContext AsAdminUser()
        {
            return Impersonate.User(AdminUser);
        }
    }
}
