#region include

using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

#endregion

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
    ///<summary>
    /// A common class to handle the enviroment settings for a PMW instance/process.
    ///</summary>
    public class EvvaVexEnvironmentSettings
    {
        #region attributes

        /// <summary>
        /// Stays null only if the static constructor could not find the method at all; Init then
        /// does nothing.
        /// </summary>
        private static MethodInfo setEnvironmentMethodInfo = null;

        #endregion attributes

        #region constructor
        ///<summary>
        ///constructor, only static members used.
        ///</summary>
        static EvvaVexEnvironmentSettings()
        {
            // The same-version name pattern as in Impersonate is used so the matching private
            // utilities assembly is loaded.
            try
            {
                string assemblyName = Assembly.GetExecutingAssembly().FullName;
                int iIndex = assemblyName.IndexOf(',');
                string privateAssemblyName = "Zentevik.EvvaVex.Private.Base.Utilities" + assemblyName.Substring(iIndex);
                Assembly privateAssembly = Assembly.Load(privateAssemblyName);
                Type platformType = privateAssembly.GetType("Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities.PlatformUtil");
                setEnvironmentMethodInfo = platformType.GetMethod("SetEnvironmentString", BindingFlags.Public | BindingFlags.Static);
            }
            catch(Exception)
            {
                // The fallback resolves the type only from this assembly or mscorlib; if it is not
                // found, GetType returns null, the next line throws, and the type initializer
                // fails.
                Type platformType = Type.GetType("Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities.PlatformUtil");
                setEnvironmentMethodInfo = platformType.GetMethod("SetEnvironmentString");
            }
        }

        #endregion

        #region public methods

        ///<summary>
        ///Initializes all environment values.
        ///</summary>
        public static void Init()
        {
            // should be called from platform.service.client e.g. platform.main console application startup
            if (setEnvironmentMethodInfo != null)
            {
                // The values are compile-time constants, so they describe the build of this
                // assembly, not of the assembly that calls Init.
                setEnvironmentMethodInfo.Invoke(null, new object[] { "EVVAVEX_PRODUCTVERSION", ProjectConstants.AutoVersion });
                setEnvironmentMethodInfo.Invoke(null, new object[] { "EVVAVEX_TITLE", ProjectConstants.Title });
                setEnvironmentMethodInfo.Invoke(null, new object[] { "EVVAVEX_VERSION", ProjectConstants.Version });
                setEnvironmentMethodInfo.Invoke(null, new object[] { "EVVAVEX_BUILDDATETIME", ProjectConstants.BuildDateTime });
                setEnvironmentMethodInfo.Invoke(null, new object[] { "EVVAVEX_BUILDDIRECTORY", ProjectConstants.DeliveryBinDirectory });
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets an optional alias for the current process.
        /// <remarks><para>If the current process is executed with the commandline parameter '-alias' this functions returns the
        /// parameter value, otherwise null.</para></remarks>
        /// </summary>
        public static string ProcessAlias
        {
            get
            {
                if (!processAliasDetermined)
                {
                    // The search runs only once; later changes to the command line are not seen.
                    string[] args = Environment.GetCommandLineArgs();

                    // first argument is exe name
                    if (args != null && args.Length > 1)
                    {
                        // Starts at the second-to-last argument so args[i + 1] always exists. The
                        // search runs backwards, so the last "-alias" wins; for example "app
                        // -alias A -alias B" gives "B".
                        for (int i = args.Length - 2; i >= 0; i--)
                        {
                            if (StringComparer.InvariantCultureIgnoreCase.Compare(args[i], "-alias") == 0)
                            {
                                // The value is taken as it stands, even if it is another switch.
                                processAlias = args[i + 1];
                                break;
                            }
                        }
                    }
                    processAliasDetermined = true;
                }
                return processAlias;
            }
        }

        static bool processAliasDetermined = false;
        static string processAlias = null;

        /// <summary>
        /// Optimal a Alias provided by the commandline otherwise a"normalized process name".
        /// A "normalized process name" is the  processname starting from first character until dot. For Example 
        /// for process "Zentevik.EvvaVex.Public.Services.Client.Console" the name is "Client"
        /// </summary>
        public static string ProcessName
        {
            // The result is cached, so the alias or process name is worked out only once.
            get
            {
                if (!processNameDetermined)
                {
                    string name = ProcessAlias;
                    if (name == null)
                    {
                        Process currentProcess = Process.GetCurrentProcess();
                        name = currentProcess.ProcessName;
                        // Removes leading and trailing dots before the prefix check.
                        name = name.Trim('.');
                        // Only names with the "Zentevik." prefix are shortened to their last
                        // segment; for example "Zentevik.EvvaVex.Public.Services.Client.Console"
                        // gives "Console", even though the summary says "Client". Any other name
                        // is kept whole.
                        if (name.StartsWith("Zentevik.", true, CultureInfo.InvariantCulture))
                        {
                            int lastIndex = name.LastIndexOf(".");
                            if (lastIndex > 0)
                            {
                                name = name.Substring(lastIndex + 1);
                            }
                        }
                    }

                    processName = name;
                    processNameDetermined = true;
                }
                return processName;
            }
        }

        private static bool processNameDetermined = false;
        private static string processName = null;

        #endregion
    }
}
