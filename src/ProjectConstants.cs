#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
    ///<summary>
    /// Commom place to store project/framework version.
    ///</summary>
    public class ProjectConstants
    {
        #region public methods

        /// <summary>
        /// Force Static Init
        /// </summary>
        public static Type ForceStaticClassInit()
        {
            // Touching this method runs EvvaVexEnvironmentSettings' static constructor and
            // publishes the environment variables.
            EvvaVexEnvironmentSettings.Init();
            return typeof(ProjectConstants);
        }

        #endregion

        #region properties
        ///<summary>
        /// Defines the MajorNumber of the current framework version.
        ///</summary>
        public const string MajorNumber = "10";
        /// <summary>
        /// Defines the MinorNumber of the current framework version.
        /// </summary>
        public const string MinorNumber = "1";
        /// <summary>
        /// Defines the BuildNumber of the current framework version.
        /// </summary>
        public const string BuildNumber = "4161";
        /// <summary>
        /// Defines the RevisionNumber of the current framework version.
        /// </summary>
        public const string RevisionNumber = "37637";
        /// <summary>
        /// Defines the Level of the current framework version.
        /// </summary>
        public const string Level = "2";
        /// <summary>
        /// Defines the VersionLevel of the current framework version.
        /// </summary>
        public const string VersionLevel = "1";
        /// <summary>
        /// Defines the build.
        /// </summary>
        public const string Build = "Release";
        /// <summary>
        /// Defines the BuildDate.
        /// </summary>
        public const string BuildDate = "20110524";
        /// <summary>
        /// Defines the BuildDateTime.
        /// </summary>
        public const string BuildDateTime = "Tue May 24 22:23:18 2011";
        /// <summary>
        /// Defines the DeliveryBinDirectory.
        /// </summary>
        public const string DeliveryBinDirectory = "C:/BuildViews/Build_pii101lx/TORDENIA/Delivery/Bin";
        /// <summary>
        /// Defines the Version.
        /// </summary>
        public const string Version = MajorNumber + "." + MinorNumber + "." + VersionLevel + "." + Level;

        /// <summary>
        /// The AutoVersion baby.
        /// </summary>
        public const string AutoVersion = MajorNumber + "." + MinorNumber + "." + BuildNumber + "." + "2217";

        /// <summary>
        /// Defines the Title.
        /// </summary>
        public const string Title = "PMW " + ProjectConstants.AutoVersion + " " + "Version " + ProjectConstants.VersionLevel + " " + "Level " + ProjectConstants.Level;
        /// <summary>
        /// Defines the Copyright.
        /// </summary>
        public const string Copyright = "(c) Example Vendor Ltd. 2001 - 2010";
        /// <summary>
        /// Defines the Description.
        /// </summary>
        public const string Description = "Example Vendor" + " " + "Workspot X86" + " " + RevisionNumber + " " + BuildDateTime + " " + "svn/mip/branches/pii-sw101v1lx";
        /// <summary>
        /// Defines the Company.
        /// </summary>
        public const string Company = "Example Vendor Ltd.";
        /// <summary>
        /// Defines the FileVersion.
        /// </summary>
        public const string FileVersion = MajorNumber + "." + MinorNumber + "." + BuildNumber + "." + "2217";
        /// <summary>
        /// Defines the Trademark.
        /// </summary>
        public const string Trademark = "Example Vendor Ltd.";
        /// <summary>
        /// Defines the Culture.
        /// </summary>
        public const string Culture = "";
        /// <summary>
        /// Defines the Product.
        /// </summary>
        public const string Product = "PMW";
        /// <summary>
        /// Defines the InformationalVersion, enables consistency between fourth digit of version number ( bnr.rev)
        /// and informational version (Build Number [unknown])
        /// </summary>
        public const string InformationalVersion = MajorNumber + "." + MinorNumber + "." + BuildNumber + "." + "2217";
        ///<summary>
        /// Determines if assemblies should be created using SUGO.
        ///</summary>

        public static bool Optimized = true;

        #endregion
    }
}
