/*
 * Declares P/Invoke entry points into AN2K_LIB.dll for ANSI/NIST 2011 records, with strings
 * marshalled as ANSI. Create calls take scalar values, managed strings and arrays of
 * An2k2011_*Struct, each array paired with a separate count. Get calls return scalars through out
 * parameters and take IntPtr for strings, arrays and image data, so callers marshal those
 * themselves, for example with An2k2011_ApplicationProfile.FromCArrayToNetArray. Two functions
 * hand native memory back to the library for release.
 */
using System;
using System.Runtime.InteropServices;

namespace An2k_2011_Net_Wrapper_Utilities
{
    /// <summary>
    /// Holds only static extern declarations, with no state of its own.
    /// </summary>
    public class An2k2011_NetWrapper
    {
        /// <summary>
        /// Every array parameter is matched by the count after it; aps may be null when ApsNum is
        /// 0, as FromNetArrayToCArray returns null for empty input. Dat and Gmt go by ref as the
        /// structs built by An2k2011_Date.ToCStruct and An2k2011_Gmt.ToCStruct.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public static extern int GB_AN2011_CreateAnsiNistStruct(
            IntPtr pAnsiNist,
            string Tot,
            ref An2k2011_DateStruct Dat,
            int Pry,
            string DestAgency,
            string OrigAgency,
            string TransContrNum,
            string TransContrRef,
            float NativeScanRes,
            float NominalTxRes,
            string DomainName,
            string DomainVersion,
            ref An2k2011_GmtStruct Gmt,
            int CharEncIndex,
            string CharEncName,
            string CharEncVersion,
            An2k2011_ApplicationProfileStruct[] aps,
            int ApsNum,
            string DestAgName,
            string OrigAgName);

        /// <summary>
        /// pAps with pApsNum has the same (IntPtr, count) shape that FromCArrayToNetArray reads.
        /// Every string field comes back through an IntPtr rather than a string, so nothing is
        /// marshalled automatically.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public static extern int GB_AN2011_GetType1RecordInfo(
            IntPtr record, out int pVersion,
            IntPtr pTypeOfTransaction,
            ref An2k2011_DateStruct Dat,
            out int pPriority,
            IntPtr pDestAgency,
            IntPtr pOrigAgency,
            IntPtr pTransContrNum,
            IntPtr pTransContrRef,
            out float pNativeScanRes,
            out float pNominalTxRes,
            IntPtr pDomainName,
            IntPtr pDomainVersion,
            ref An2k2011_GmtStruct Gmt,
            out int pCharEncIndex,
            IntPtr pCharEncName,
            IntPtr pCharEncVersion,
            IntPtr pAps,
            out int pApsNum,
            IntPtr pDestAgName,
            IntPtr pOrigAgName
            );

        /// <summary>
        /// The position comes back as a single byte in fgp, while the other scalars are int.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public static extern int GB_AN2011_GetType4RecordInfo(
            IntPtr record,
            out int pIdc,
            out int pImpressionType,
            out byte fgp,
            out int pImageScanResolution,
            out int pHorizontalNumberOfPixels,
            out int pVerticalNumberOfPixels,
            out int pCompressionAlgorithm,
            IntPtr pImageBuffer,
            out int pImageBufferLen);

        /// <summary>
        /// ppd and aseg go as raw IntPtr, and the other structured fields as managed struct arrays
        /// with counts. Codes from An2k2011_Table7, Table8, Table12, Table15 and Table5 belong in
        /// impressionType, fingerprintPosition, fingerprintAcquisitionProfile, compressionAlgorithm
        /// and deviceMonitoringMode.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public static extern int GB_AN2011_CreateType14Record(
            IntPtr pRecord,
            int idc,
            int impressionType,
            string sourceAgency,
            ref An2k2011_DateStruct fingerprintCaptureDate,
            int horizontalNumberOfPixels,
            int verticalNumberOfPixels,
            int scaleUnits,
            int transmittedHorizontalPixelScale,
            int transmittedVerticalPixelScale,
            int compressionAlgorithm,
            int bitsPerPixel,
            int fingerprintPosition,
            IntPtr ppd,
            An2k2011_PrintPositionCoordinatesStruct[] ppc,
            int ppcNum,
            int scannedHorizontalPixelScale,
            int scannedVerticalPixelScale,
            An2k2011_AmputatedBandagedCodeStruct[] amp,
            int ampNum,
            string comment,
            An2k2011_FingerSegmentPositionStruct[] seg,
            int segNum,
            An2k2011_NistQualityMetricStruct[] nqm,
            int nqmNum,
            An2k2011_FingerOrSegmentQualityMetricStruct[] sqm,
            int sqmNum,
            An2k2011_FingerOrSegmentQualityMetricStruct[] fqm,
            int fqmNum,
            IntPtr aseg,
            int asegNum,
            int simultaneousCaptureFingerprint,
            int stitchedImageFlag,
            string deviceMonitoringMode,
            int fingerprintAcquisitionProfile,
            IntPtr imageBuffer,
            int imageBufferLen);

        /// <summary>
        /// ppd is filled by ref here, unlike the IntPtr form the create call takes. pAseg with
        /// pAsegNum matches the (array, count) pair that GB_AN2011_FreeAsegArray takes.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public static extern int GB_AN2011_GetType14RecordInfo(
            IntPtr record,
            out int pIdc,
            out int pImpressionType,
            IntPtr pSourceAgency,
            ref An2k2011_DateStruct fingerprintCaptureDate,
            out int pHorizontalNumberOfPixels,
            out int pVerticalNumberOfPixels,
            out int pScaleUnits,
            out int pTransmittedHorizontalPixelScale,
            out int pTransmittedVerticalPixelScale,
            out int pCompressionAlgorithm,
            out int pBitsPerPixel,
            out int pFingerprintPosition,
            ref An2k2011_PrintPositionDescriptorsStruct ppd,
            IntPtr pPpc,
            out int pPpcNum,
            out int pScannedHorizontalPixelScale,
            out int pScannedVerticalPixelScale,
            IntPtr pAmp,
            out int pAmpNum,
            IntPtr pComment,
            IntPtr pSeg,
            out int pSegNum,
            IntPtr pNqm,
            out int pNqmNum,
            IntPtr pSqm,
            out int pSqmNum,
            IntPtr pFqm,
            out int pFqmNum,
            IntPtr pAseg,
            out int pAsegNum,
            out int pSimultaneousCaptureFingerprint,
            out int pStitchedImageFlag,
            IntPtr pDeviceMonitoringMode,
            out int pFingerprintAcquisitionProfile,
            IntPtr pImageBuffer,
            out int pImageBufferLen);

        /// <summary>
        /// Same layout as the Type-14 create call without the position, segment, NIST-quality and
        /// acquisition-profile parameters. Its quality list pqm reuses
        /// An2k2011_FingerOrSegmentQualityMetricStruct.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public static extern int GB_AN2011_CreateType15Record(
            IntPtr pRecord,
            int idc,
            int impressionType,
            string sourceAgency,
            ref An2k2011_DateStruct palmprintCaptureDate,
            int horizontalNumberOfPixels,
            int verticalNumberOfPixels,
            int scaleUnits,
            int transmittedHorizontalPixelScale,
            int transmittedVerticalPixelScale,
            int compressionAlgorithm,
            int bitsPerPixel,
            int fingerprintPosition,
            int scannedHorizontalPixelScale,
            int scannedVerticalPixelScale,
            An2k2011_AmputatedBandagedCodeStruct[] amp,
            int ampNum,
            string comment,
            An2k2011_FingerOrSegmentQualityMetricStruct[] pqm,
            int pqmNum,
            string deviceMonitoringMode,
            IntPtr imageBuffer,
            int imageBufferLen);


        /// <summary>
        /// Returns the Type-15 fields in the same order GB_AN2011_CreateType15Record takes them,
        /// with IntPtr in place of each string and array.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public static extern int GB_AN2011_GetType15RecordInfo(
            IntPtr record,
            out int pIdc,
            out int pImpressionType,
            IntPtr pSourceAgency,
            ref An2k2011_DateStruct PalmprintCaptureDate,
            out int pHorizontalNumberOfPixels,
            out int pVerticalNumberOfPixels,
            out int pScaleUnits,
            out int pTransmittedHorizontalPixelScale,
            out int pTransmittedVerticalPixelScale,
            out int pCompressionAlgorithm,
            out int pBitsPerPixel,
            out int pFingerprintPosition,
            out int pScannedHorizontalPixelScale,
            out int pScannedVerticalPixelScale,
            IntPtr pAmp,
            out int pAmpNum,
            IntPtr pComment,
            IntPtr pPqm,
            out int pPqmNum,
            IntPtr pDeviceMonitoringMode,
            IntPtr pImageBuffer,
            out int pImageBufferLen);

        /// <summary>
        /// Hands a single native allocation back to the library by pointer.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public static extern void GB_AN_ENGINE_FreeGenericMem(IntPtr MemToFree);
        /// <summary>
        /// Takes the array pointer together with its element count, the same pair the Type-14 get
        /// call returns in pAseg and pAsegNum.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public static extern void GB_AN2011_FreeAsegArray(IntPtr asegArray,int asegNum);
    }
}
