/*
 * String constants naming broker contexts, which callers pass as the context name to
 * BrokerUtilities.GetBroker. Each is a compile-time const, so its value is copied into the calling
 * assemblies, and those must be rebuilt when a value changes.
 */
namespace Zentevik.EvvaVex.Public.Utilities.Base
{
	public class BrokerContextConstants
	{
		/// <summary>
		/// The values below are written out in full, not built from this prefix, so changing it
		/// updates none of them.
		/// </summary>
		public const string pmsPrefix = "PMS_";
		/// <summary>
		/// LogUtility.Main passes this literal to GetBroker. GetBroker substitutes "EvvaVex.Public"
		/// only for a null name, never for this value.
		/// </summary>
		public const string defaultContext = "DEFAULT";
		public const string performersContext = "PERFORMERS";
		public const string dicomContext = "DICOM";
		public const string acrnemaContext = "ACRNEMA";
		public const string evdbContext = "EVDB";
		public const string dbContext = "DB";
		public const string externalContext = "EXTERNAL";
		public const string decoratorContext = "DECORATOR";
		public const string testDecoratorContext = "TEST_DECORATOR";
		public const string configContext = "CONFIG";
		public const string multiFormatContext = "MULTIFORMAT";
		public const string streamerContext = "STREAMER";
		public const string fieldServiceContext = "FIELD_SERVICE";
		public const string mppsTestContext = "MPPS_TEST";
		public const string mppsFileContext = "MPPS_FILE";
		public const string inMemoryRepContext = "INMEMORY_REP";
		public const string inMemoryRepINetContext = "INMEMORY_REP_INET";
		public const string fileContext = "FILE";
		public const string piimFileRepContext = "PIIM_FILE_REP";
		public const string auditContext = "AUDIT";
		public const string mppsCookieContext = "MPPS_COOKIE";
		public const string fieldServicePrintContext = "FIELD_SERVICE_PRINT";
		/// <summary>
		/// Most of the entries from here to the end of this group equal pmsPrefix plus the value of
		/// a non-prefixed constant further down; for example, "PMS_DICOM_SCU" is the prefix plus
		/// dicomScuContext. "PMS_DICOM_MPPS" has no such counterpart.
		/// </summary>
		public const string pmsDicomContext = "PMS_DICOM";
		public const string pmsDicomDvdContext = "PMS_DICOM_DVD";
		public const string pmsDicomCdContext = "PMS_DICOM_CD";
		public const string pmsDicomModContext = "PMS_DICOM_MOD";
		public const string pmsDicomFileContext = "PMS_DICOM_FILE";
		public const string pmsDicomRisScuContext = "PMS_DICOM_RIS_SCU";
		public const string pmsDicomMppsContext = "PMS_DICOM_MPPS";
		public const string pmsDicomScuContext = "PMS_DICOM_SCU";
		public const string pmsDicomScpContext = "PMS_DICOM_SCP";
		public const string pmsAcrnemaModContext = "PMS_ACRNEMA_MOD";
		public const string pmsEvdbContext = "PMS_EVDB";
		public const string pmsDicomRemovableMediaContext = "PMS_DICOM_REMOVABLE_MEDIA";
		public const string pmsDicomVRContext = "PMS_DICOM_VIRTUAL_MEDIA";
		/// <summary>
		/// Non-prefixed counterparts of the PMS_ group above. Each value extends dicomContext or
		/// acrnemaContext with an underscore suffix.
		/// </summary>
		public const string dicomMediaContext = "DICOM_MEDIA";
		public const string dicomDvdContext = "DICOM_DVD";
		public const string dicomCdContext = "DICOM_CD";
		public const string dicomModContext = "DICOM_MOD";
		public const string dicomFileContext = "DICOM_FILE";
		public const string dicomRisScuContext = "DICOM_RIS_SCU";
		public const string dicomPrintContext = "DICOM_PRINT";
		public const string dicomScuContext = "DICOM_SCU";
		public const string dicomScpContext = "DICOM_SCP";
		public const string acrnemaModContext = "ACRNEMA_MOD";
		public const string dicomRemovableMediaContext = "DICOM_REMOVABLE_MEDIA";
		public const string dicomVRContext = "DICOM_VIRTUAL_MEDIA";
		/// <summary>
		/// Each value is multiFormatContext followed by an underscore suffix.
		/// </summary>
		public const string multiFormatTiffContext = "MULTIFORMAT_TIFF";
		public const string multiFormatJpegContext = "MULTIFORMAT_JPEG";
		public const string multiFormatPngContext = "MULTIFORMAT_PNG";
		public const string multiFormatGifContext = "MULTIFORMAT_GIF";
		public const string multiFormatBmpContext = "MULTIFORMAT_BMP";
		public const string multiFormatAviContext = "MULTIFORMAT_AVI";
		public const string multiFormatPdfContext = "MULTIFORMAT_PDF";
		public const string multiFormatEmbeddedDocumentContext = "MULTIFORMAT_EMBEDDED_DOCUMENT";
		/// <summary>
		/// These values extend streamerContext, written out as a leading qualifier rather than a
		/// trailing suffix.
		/// </summary>
		public const string xmlStreamerContext = "XML_STREAMER";
		public const string binaryStreamerContext = "BINARY_STREAMER";
		public const string syslogTcpContext = "SYSLOG_TCP";
		public const string syslogUdpContext = "SYSLOG_UDP";
		public const string flexlmBasedLicenseManager = "FLEXLM_BASED_LICENSE_MANAGER";
		public const string ircContext = "IRC";
	}
}
