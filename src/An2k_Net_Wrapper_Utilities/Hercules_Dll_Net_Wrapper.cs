/*
 * Declares the P/Invoke entry points into the native AN2K_LIB.dll for ANSI/NIST transactions and
 * their Type-1, 2, 4, 14 and 15 records. Each call returns either an int status or nothing.
 * Strings go in as ANSI char pointers; text and lists come back through IntPtr arguments the
 * caller supplies, while lengths and scalars come back as out parameters. Records are passed
 * either as an IntPtr or as ref AN2K_Record, which marshals a copy of the struct in and back out.
 * None of the declarations set CallingConvention, so the platform default applies.
 */
using System;
using System.Runtime.InteropServices;


namespace An2k_Net_Wrapper_Utilities
{
    /// <summary>
    /// Contains only static extern declarations and holds no state. The runtime loads the DLL on
    /// the first call to any entry point, and a missing DLL surfaces as DllNotFoundException at
    /// that call.
    /// </summary>
    public class An2kdll_NetWrapper
    {
        /*---------------------------------------------------------------------------*/
        /* Module:  an2kcreatelib.c */
        /*---------------------------------------------------------------------------*/
        [DllImport("AN2K_LIB.dll")]
        public extern static int rec_copy(ref AN2K_Record dst, ref AN2K_Record src);


        /*---------------------------------------------------------------------------*/
        /* Module:  an2kdecodelib.c */
        /*---------------------------------------------------------------------------*/
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int Create_ANSI_NIST(IntPtr oansi_nist, int Version, string TypeOfTransaction, int Priority, string DestinationAgency, string OriginatingAgency, string TransactionControlID, string TransactionControlReference, Single NominalScanningResolution, Single NominalTransmitResolution, string DomainNameID);

        /// <summary>
        /// Each text value (transaction type, agencies, control number and reference, and the last
        /// one) uses an IntPtr buffer. Every buffer except TransactionType is paired with an out
        /// int length, while version, priority and the two resolutions come back directly as out
        /// values.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int GetEFTSType1_Info(ref AN2K_Record record, out int Version, IntPtr TransactionType, out int Priority, IntPtr pDestinationAgency, out int DestAgencyLen, IntPtr pOriginatingAgency, out int OriginatingAgencyLen, IntPtr pTransContrNum, out int TransContrNumLen, IntPtr pTransContrRef, out int TransContrRefLen, out Single NominalScanRes, out Single NominalTXRes, IntPtr pDominion, out int DominionLen);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int UpdateETFStype_1(ref AN2K_Record record, Single NominalScanningResolution, Single NominalTransmitResolution);

        /// <summary>
        /// Takes the output record location and the image as raw pointers, plus the image size,
        /// width, height and depth. Compression, source, comment and finger position are ANSI
        /// strings, and the five list arguments are raw IntPtr values the caller prepares itself.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int image2ETFStype_14(IntPtr orecord, IntPtr FingerprintImage, int FPImageSize, int FPImageWidth, int FPImageHeight, int FPImagePixelDepth, double ScanResolutionPPMM, string CompressionType, int ImpressionType, string ImageSource, string Comment, string FingerPosition, IntPtr AmputationList, IntPtr boundaries, IntPtr qualities, IntPtr segqual, IntPtr altqual);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int UpdateETFStype_14(IntPtr record, IntPtr FingerprintImage, int FPImageSize, int FPImageWidth, int FPImageHeight, double ScanResolutionPPMM, IntPtr AmputationList, IntPtr boundaries, IntPtr qualities, IntPtr segqual, IntPtr altqual);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int UpdateType1415ScaleUnits(IntPtr recordToUpdate, int newScale);

        /// <summary>
        /// The record goes in by ref and every scalar comes back as out. The sixteen output
        /// arguments line up in order with the sixteen fields of NW_AN2K_Type14_StoredInfo.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int Get_EFTStype14_Info(ref AN2K_Record record, IntPtr FingerprintImage, out int ImageSize, out int w, out int h, out int PixelDepth, out Double Resolution_ppmm, IntPtr ImageCompression, out int ImageImpression, IntPtr source_str, IntPtr comment, IntPtr finger_position_list, IntPtr pamp_list, IntPtr pboundaries, IntPtr pqualities, IntPtr psegqual, IntPtr paltqual);

        /// <summary>
        /// Unlike image2ETFStype_14, impression, finger position and resolution are passed here as
        /// ints rather than strings.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int image2ETFStype_4(IntPtr orecord, IntPtr FingerprintImage, int FPImageSize, int ImpressionType, int FingerPosition, int ScanResolutionID, int FPImageWidth, int FPImageHeight, string CompressionType);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int UpdateETFStype_4(ref AN2K_Record orecord, IntPtr FingerprintImage, int FPImageSize, int ScanResolutionID, int FPImageWidth, int FPImageHeight);

        /// <summary>
        /// finger_position is an int array marked [In][Out], so its contents are copied to native
        /// memory before the call and back afterwards. The caller chooses the array's length.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int Get_EFTStype4_Info(ref AN2K_Record orecord, IntPtr FingerprintImage, out int ImageSize, out int ImageImpression, [Out][In] int[] finger_position, out int ImageResolution, out int w, out int h, IntPtr ImageCompression);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int CreateETFStype_2(IntPtr orecord, string Mak, string Modl, string SerNo, IntPtr amp_list);

        /// <summary>
        /// Takes the amputation list as an AN2K_FingerAmpList struct by value, while
        /// CreateETFStype_2 takes it as an IntPtr. The two calls therefore need the list in
        /// different forms.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int UpdateETFStype_2(ref AN2K_Record orecord, string Mak, string Modl, string SerNo, AN2K_FingerAmpList amp_list);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int image2ETFStype_15(IntPtr orecord, IntPtr PPImage, int PPImageSize, int PPImageWidth, int PPImageHeight, int BitsPerPixel, double PPImageResolutionPPMM, string CompressionType, int ImpressionType, string ImageSource, string Comment, string PalmPosition, IntPtr PalmQualitiesList);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int Get_EFTStype15_Info(ref AN2K_Record record, IntPtr PPImage, out int ImageSize, out int w, out int h, out int BitsPerPixel, out Double Resolution_ppmm, IntPtr ImageCompression, out int ImageImpression, IntPtr source_str, IntPtr comment, IntPtr PalmPosition, IntPtr PalmQualitiesList);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int UpdateETFStype_15(ref AN2K_Record orecord, IntPtr PPImage, int PPImageSize, int PPImageWidth, int PPImageHeight, double PPImageResolutionPPMM, IntPtr PalmQualitiesList);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int Get_EFTStype2_Info(ref AN2K_Record orecord, IntPtr Mak, IntPtr Modl, IntPtr SerNo, IntPtr pamp_list);

        /// <summary>
        /// RecordToBeInserted is passed by ref, so native code works on a marshaled copy of the
        /// struct, and any changes it makes to that copy are written back after the call.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int insert_ANSI_NIST_record_ETFS(int RecordIndex, ref AN2K_Record RecordToBeInserted, IntPtr pAnsiNist);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int delete_ANSI_NIST_record(int RecordIndex, IntPtr pAnsiNist);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int read_ANSI_NIST_buffer(IntPtr buffer, int bufLen, IntPtr oansi_nist);

        /// <summary>
        /// RecordType is a uint, the same type that NW_AN2K_RECORD.type returns.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int search_ANSI_NIST_record(IntPtr oRecList, uint RecordType, ref AN2K_Struct ansi_nist);

        /// <summary>
        /// ansi_nist is passed as ref AN2K_Struct, while read_ANSI_NIST_buffer and free_ANSI_NIST
        /// take the transaction as IntPtr. A caller holding only a pointer has to marshal it to the
        /// struct before calling this.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static int write_ANSI_NIST_2_buffer(IntPtr pOutBuffer, out int bufLen, ref AN2K_Struct ansi_nist);

        /// <summary>
        /// The free_ entry points each take a single pointer and return void, so none of them
        /// reports a failure to the caller.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static void free_ANSI_NIST(IntPtr ansi_nist);

        /// <summary>
        /// NW_AN2K_RECORD's finalizer passes its stored pointer here when the pointer is non-zero.
        /// </summary>
        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static void free_ANSI_NIST_record(IntPtr record);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static void free_ANSI_NIST_record_list(IntPtr record_list);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static void free_FOUR_FING_BOUND(IntPtr boundaries);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static void free_FOUR_FING_QUALITY(IntPtr qualities);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static void free_ANSI_NIST_amp_list(IntPtr amp_list);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static void free_ANSI_NIST_alt_qual_list(IntPtr alt_qual_list);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static void free_ANSI_NIST_palm_qual_list(IntPtr palm_qual_list);

        [DllImport("AN2K_LIB.dll", CharSet = CharSet.Ansi)]
        public extern static void free_ANSI_NIST_buffer(IntPtr buffer);
    }
}
