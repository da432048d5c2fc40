#region Includes/usings

using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;

using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Public.Exceptions;
using System.Reflection;

#endregion

namespace Zentevik.EvvaVex.Public.Utilities.Base.Native
{
    /// <summary>
    /// Impersonate class.
    /// </summary>
    public static class Impersonate
    {
        #region P/Invoke
        // advapi32.dll
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool LogonUser(String lpszUsername,
                                              String lpszDomain,
                                              IntPtr lpszPassword,
                                              int dwLogonType,
                                              int dwLogonProvider,
                                              ref IntPtr phToken);
        // kernel32.dll
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal extern static bool CloseHandle(IntPtr handle);
        #endregion P/Invoke

        /// <summary>
        /// Cached after the first successful load and shared by GetSecureDataControlInstance and
        /// IsInTestMode, so the private utilities assembly is loaded at most once per AppDomain
        /// unless loading fails.
        /// </summary>
        static Assembly utilitiesAssembly = null;
        static Type secStoreType = null;
        /// <summary>
        /// Tri-state cache: -1 means not yet read, 1 means test mode, 0 means not test mode or the
        /// lookup failed.
        /// </summary>
        static int isInTestMode = -1;
        /// <summary>
        /// Mirrors the single DWORD that GetTokenInformation writes for TokenElevationType, so
        /// PtrToStructure can read it from the unmanaged buffer.
        /// </summary>
        internal struct TOKEN_ELEVATION_TYPE
        {
            internal int elevationType;
            public TOKEN_ELEVATION_TYPE(int elevType)
            {
                elevationType = elevType;
            }
        }

        /// <summary>
        /// Values start at 1 and rise by one each, so their order must match the Win32 enumeration
        /// exactly; inserting or reordering members changes the numbers passed to
        /// GetTokenInformation.
        /// </summary>
        public enum TOKEN_INFORMATION_CLASS
        {
            /// <summary>
            /// The buffer receives a TOKEN_USER structure that contains the user account of the token.
            /// </summary>
            TokenUser = 1,

            /// <summary>
            /// The buffer receives a TOKEN_GROUPS structure that contains the group accounts associated with the token.
            /// </summary>
            TokenGroups,

            /// <summary>
            /// The buffer receives a TOKEN_PRIVILEGES structure that contains the privileges of the token.
            /// </summary>
            TokenPrivileges,

            /// <summary>
            /// The buffer receives a TOKEN_OWNER structure that contains the default owner security identifier (SID) for newly created objects.
            /// </summary>
            TokenOwner,

            /// <summary>
            /// The buffer receives a TOKEN_PRIMARY_GROUP structure that contains the default primary group SID for newly created objects.
            /// </summary>
            TokenPrimaryGroup,

            /// <summary>
            /// The buffer receives a TOKEN_DEFAULT_DACL structure that contains the default DACL for newly created objects.
            /// </summary>
            TokenDefaultDacl,

            /// <summary>
            /// The buffer receives a TOKEN_SOURCE structure that contains the source of the token. TOKEN_QUERY_SOURCE access is needed to retrieve this information.
            /// </summary>
            TokenSource,

            /// <summary>
            /// The buffer receives a TOKEN_TYPE value that indicates whether the token is a primary or impersonation token.
            /// </summary>
            TokenType,

            /// <summary>
            /// The buffer receives a SECURITY_IMPERSONATION_LEVEL value that indicates the impersonation level of the token. If the access token is not an impersonation token, the function fails.
            /// </summary>
            TokenImpersonationLevel,

            /// <summary>
            /// The buffer receives a TOKEN_STATISTICS structure that contains various token statistics.
            /// </summary>
            TokenStatistics,

            /// <summary>
            /// The buffer receives a TOKEN_GROUPS structure that contains the list of restricting SIDs in a restricted token.
            /// </summary>
            TokenRestrictedSids,

            /// <summary>
            /// The buffer receives a DWORD value that indicates the Terminal Services session identifier that is associated with the token.
            /// </summary>
            TokenSessionId,

            /// <summary>
            /// The buffer receives a TOKEN_GROUPS_AND_PRIVILEGES structure that contains the user SID, the group accounts, the restricted SIDs, and the authentication ID associated with the token.
            /// </summary>
            TokenGroupsAndPrivileges,

            /// <summary>
            /// Reserved.
            /// </summary>
            TokenSessionReference,

            /// <summary>
            /// The buffer receives a DWORD value that is nonzero if the token includes the SANDBOX_INERT flag.
            /// </summary>
            TokenSandBoxInert,

            /// <summary>
            /// Reserved.
            /// </summary>
            TokenAuditPolicy,

            /// <summary>
            /// The buffer receives a TOKEN_ORIGIN value. If the token resulted from a logon that used explicit credentials, such as passing a name, domain, and password to the LogonUser function, then the TOKEN_ORIGIN structure will contain the ID of the logon session that created it. If the token resulted from network authentication, then the TOKEN_ORIGIN structure will contain zero.
            /// </summary>
            TokenOrigin,

            /// <summary>
            /// The buffer receives a TOKEN_ELEVATION_TYPE value that specifies the elevation level of the token.
            /// </summary>
            TokenElevationType,

            /// <summary>
            /// The buffer receives a TOKEN_LINKED_TOKEN structure that contains a handle to another token that is linked to this token.
            /// </summary>
            TokenLinkedToken,

            /// <summary>
            /// The buffer receives a TOKEN_ELEVATION structure that specifies whether the token is elevated.
            /// </summary>
            TokenElevation,

            /// <summary>
            /// The buffer receives a DWORD value that is nonzero if the token has ever been filtered.
            /// </summary>
            TokenHasRestrictions,

            /// <summary>
            /// The buffer receives a TOKEN_ACCESS_INFORMATION structure that specifies security information contained in the token.
            /// </summary>
            TokenAccessInformation,

            /// <summary>
            /// The buffer receives a DWORD value that is nonzero if virtualization is allowed for the token.
            /// </summary>
            TokenVirtualizationAllowed,

            /// <summary>
            /// The buffer receives a DWORD value that is nonzero if virtualization is enabled for the token.
            /// </summary>
            TokenVirtualizationEnabled,

            /// <summary>
            /// The buffer receives a TOKEN_MANDATORY_LABEL structure that specifies the token's integrity level.
            /// </summary>
            TokenIntegrityLevel,

            /// <summary>
            /// The buffer receives a DWORD value that is nonzero if the token has the UIAccess flag set.
            /// </summary>
            TokenUIAccess,

            /// <summary>
            /// The buffer receives a TOKEN_MANDATORY_POLICY structure that specifies the token's mandatory integrity policy.
            /// </summary>
            TokenMandatoryPolicy,

            /// <summary>
            /// The buffer receives a TOKEN_GROUPS structure that specifies the token's logon SID.
            /// </summary>
            TokenLogonSid,

            /// <summary>
            /// The maximum value for this enumeration
            /// </summary>
            MaxTokenInfoClass
        };

        // Win2K advapi32.dll
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool GetTokenInformation(IntPtr TokenHandle,
                                                        TOKEN_INFORMATION_CLASS TokenInformationClass,
                                                        IntPtr TokenInformation,
                                                        int TokenInformationLength,
                                                        out int ReturnLength
                                                        );
       
        /// <summary>
        /// Impersonation method for windows user.
        /// Use this method to impersonate windows user.
        /// Use String.Empty as domain with user@domain principal to avoid
        /// impersonation failure for users logged in through active alias/proxies.
        /// </summary>
        /// <param name="userName">user name to be impersonated</param>
        /// <returns>impersonationContext</returns>
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        public static System.Security.Principal.WindowsImpersonationContext User(string userName)
        {
            // "." makes LogonUser authenticate against the local account database, so every name
            // passed in must be a local account.
            String domain = ".";     // localhost

            WindowsImpersonationContext impersonationContext = null;
            
            // IntPtr is a value type and is initialized to zero
            IntPtr password = IntPtr.Zero;
            // Both handles start at zero so the finally block can tell whether there is anything
            // to free or close.
            IntPtr token = IntPtr.Zero;
            // Returns null without impersonating when the secure store cannot be created or holds
            // no password for the user; callers must handle a null context.
            try
            {
                // retrieve password in temporal buffer
                ISecureDataControl secureDataControl = GetSecureDataControlInstance();

                if (null == secureDataControl) return null;

                // The password is looked up by the account name itself, so each impersonated user
                // needs its own entry in the secure store.
                SecureString pwd = secureDataControl.GetSecureData(userName);
                
                if (null == pwd) return null;

                // The BSTR holds the password in clear text in unmanaged memory until ZeroFreeBSTR
                // wipes and frees it.
                password = Marshal.SecureStringToBSTR(pwd);

                // The token is queried only after a successful logon, so a failed logon keeps
                // LogonUser's error code for the message below.
                bool success = LogonUser(
                    userName,
                    domain,
                    password,
                    2, // LOGON32_LOGON_INTERACTIVE,
                    0, // LOGON32_PROVIDER_DEFAULT
                    ref token
                    );

                //Check to see whether its a split token.
                if (success && IsTokenSplit(token))
                {
                    // Release the first token before logging on again.
                    CloseHandle(token);
                    // Zeroed right after closing so the finally block does not close the same
                    // handle twice if the second logon fails.
                    token = IntPtr.Zero;

                    //If split token, then make the same logon userProvidedName user roles instead of delegate user roles
                    success = LogonUser(
                        userName,
                        domain,
                        password,
                        4, // LOGON32_LOGON_BATCH,  
                        0, // LOGON32_PROVIDER_DEFAULT
                        ref token
                        );                    
                }

                // Wiped as soon as the logon calls no longer need it, instead of waiting for the
                // finally block.
                if (password != IntPtr.Zero)
                {
                    // Perform cleanup whether or not the call succeeded.
                    Marshal.ZeroFreeBSTR(password);
                    // Zeroed so the finally block does not free the BSTR a second time.
                    password = IntPtr.Zero;
                }                

                // Success?
                if (!success)
                {
                    // Failure; 
                    int err = Marshal.GetLastWin32Error();
                    // Contains only the user name and the Win32 error code, never the password.
                    string errorMessage = "LogonUser failed for " + userName + ", due to error code : " + err;
                    // In test mode a failed logon returns null instead of throwing, so tests can
                    // run on machines without the service accounts.
                    if (IsInTestMode())
                    {
                        return null;
                    }
                    else
                    {
                        throw new FailException(errorMessage);
                    }
                }

                // WindowsIdentity takes its own duplicate of the token, which is why the finally
                // block can close the original token once impersonation has started.
                WindowsIdentity impersonationIdentity = new WindowsIdentity(token);                
                // Impersonation is per thread; the caller must pass the returned context to
                // UndoImpersonate on the same thread.
                impersonationContext = impersonationIdentity.Impersonate();
                
                // The application performs all thread-level permission checks against the thread token instead of the process token. 
                // The thread token can impersonate another user in an application that acts for multiple users
                // SuppressFlowWindowsIdentity doesn't work on Windows 98, for example
                // While coming back from remoting call, the impersonation is lost.So, call the SuppressFlowWindowsIdentity  to
                // preserver the impersonation context for the remoting service that is being used : Bug #1811238.
                try
                {
                    // Call SecurityContext.IsWindowsIdentityFlowSuppressed() before calling SuppressFlowWindowsIdentity to avoid NotSupportedException on Windows 98.
                    if (!System.Security.SecurityContext.IsWindowsIdentityFlowSuppressed())
                    {
                        // Stops the impersonated identity from flowing to work started from this
                        // thread; UndoImpersonate restores the flow.
                        System.Security.SecurityContext.SuppressFlowWindowsIdentity();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                // If we reach here it is possible that sufficient windows 
                // priveliges do not exist.
                // Ignore the exception in test mode.In other modes this 
                // exception will be thrown.
                if (!IsInTestMode())
                {
                    // Outside test mode every failure propagates; in test mode the method falls
                    // through and returns null, since the context is only set after a successful
                    // Impersonate.
                    throw;
                }
            }
            finally
            {
                // Only non-zero when an exception occurred between the BSTR allocation and the
                // early wipe above.
                if (password != System.IntPtr.Zero)
                {
                    // Perform cleanup whether or not the call succeeded.
                    Marshal.ZeroFreeBSTR(password);
                }

                // Always closed here, whether or not impersonation succeeded, so no token handle
                // is ever left open.
                if (token != IntPtr.Zero)
                {
                    // Close logged on windows user token
                    CloseHandle(token);
                } 
            }
            return impersonationContext;
        }

        /// <summary>
        /// Undoes the user impersonation
        /// </summary>
        /// <param name="impersonationContext">
        ///  impersonationContext
        /// </param>
        public static void UndoImpersonate(System.Security.Principal.WindowsImpersonationContext impersonationContext)
        {
            // A null context is ignored, so the result of User can be passed back without a check
            // even when impersonation did not happen.
            if (null != impersonationContext)
            {
                // Flow is restored before Undo so the thread's state matches the order in which
                // User set it up; any failure here is swallowed so that Undo still runs.
                try
                {
                    // Call SecurityContext.IsWindowsIdentityFlowSuppressed() before calling RestoreFlow to avoid NotSupportedException on Windows 98.
                    if (System.Security.SecurityContext.IsWindowsIdentityFlowSuppressed())
                    {
                        System.Security.SecurityContext.RestoreFlow();
                    }
                }
                catch (Exception)
                {
                }

                impersonationContext.Undo();
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the assembly or the SecureStore type cannot be
        /// loaded; User treats null as no password available.
        /// </summary>
        static ISecureDataControl GetSecureDataControlInstance()
        {
            ISecureDataControl secureDataControl = null;

            try
            {
                if (utilitiesAssembly == null)
                {
                    string utilityAssemblyName = GetPrivateUtilitiesAssemblyName();
                    utilitiesAssembly = Assembly.Load(utilityAssemblyName);
                }

                if (secStoreType == null)
                {
                    secStoreType = utilitiesAssembly.GetType("Zentevik.EvvaVex.Private.Base.Utilities.SecureStore");
                }

                // A new store instance is created on every call; only the assembly and the type
                // are cached.
                secureDataControl = (ISecureDataControl)Activator.CreateInstance(secStoreType, false);
            }
            catch
            {
                
            }

            return secureDataControl;
        }

        /// <summary>
        /// Read once through reflection from the private SystemConstants.TestMode property and
        /// cached for the life of the AppDomain.
        /// </summary>
        static bool IsInTestMode()
        {
            if (isInTestMode == -1)
            {
                try
                {
                    if (utilitiesAssembly == null)
                    {
                        string utilityAssemblyName = GetPrivateUtilitiesAssemblyName();
                        utilitiesAssembly = Assembly.Load(utilityAssemblyName);
                    }
                    var systemConstantsType = utilitiesAssembly.GetType("Zentevik.EvvaVex.Private.Base.Utilities.SystemConstants");
                    PropertyInfo pi = systemConstantsType.GetProperty("TestMode");
                    var result = (bool)pi.GetValue(null, null);
                    isInTestMode = result ? 1 : 0;
                }
                catch
                {
                    // Any reflection failure counts as production mode, so errors from User are
                    // thrown rather than hidden.
                    isInTestMode = 0;
                }
                
            }

            return (isInTestMode == 1);
        }

        static string GetPrivateUtilitiesAssemblyName()
        {
            string currentAssemblyName = Assembly.GetExecutingAssembly().FullName;
            int index = currentAssemblyName.IndexOf(',');
            string privateUtilityAssemblyName = "Zentevik.EvvaVex.Private.Base.Utilities" + currentAssemblyName.Substring(index);
            return privateUtilityAssemblyName;
        }

        /// <summary>
        /// A false result means either that the token is not limited or that the query failed; the
        /// two cases cannot be told apart.
        /// </summary>
        static bool IsTokenSplit(IntPtr hToken)
        {
            bool isSplitToken = false;
            bool retVal = false;
            int retLength = 0;

            // The first call passes a zero-length buffer only to learn the size required in
            // retLength, so it is expected to fail.
            retVal = GetTokenInformation(hToken, TOKEN_INFORMATION_CLASS.TokenElevationType, IntPtr.Zero, retLength, out retLength);

            IntPtr retArray = Marshal.AllocHGlobal(retLength);

            // The second call runs only when the size query failed, which is the normal path.
            if (!retVal)
            {
                retVal = GetTokenInformation(hToken, TOKEN_INFORMATION_CLASS.TokenElevationType, retArray, retLength, out retLength);
            }

            if (retVal)
            {
                // Reads the value as a 32-bit integer.
                TOKEN_ELEVATION_TYPE elevationType = (TOKEN_ELEVATION_TYPE)Marshal.PtrToStructure(retArray, typeof(TOKEN_ELEVATION_TYPE));

                // Checks whether the token is split or not.
                //		TokenElevationTypeDefault	The token does not have a linked token. This value indicates
                //										that either User Account Control is disabled, or the user
                //										is a built-in administrator account, or the user is a
                //										standard user that does not have administrative credentials.
                //		TokenElevationTypeFull		The token is an elevated token.
                //		TokenElevationTypeLimited	The token is a limited token. This value indicates either
                //										that User Account Control is disabled, or the token is a
                //										filtered token of a standard user.
                if (elevationType.elevationType == 3) // TokenElevationTypeLimited
                {
                    isSplitToken = true;
                }
            }

            // Freed on every path, including when the query failed.
            Marshal.FreeHGlobal(retArray);

            return isSplitToken;
        }
    }
}
