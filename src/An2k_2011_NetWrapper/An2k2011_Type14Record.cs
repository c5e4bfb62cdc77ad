/*
 * Wraps one Type-14 fingerprint image record that lives in a native buffer, and moves its values
 * between managed fields and the native engine through P/Invoke. Init puts every field back to a
 * sentinel. Create marshals managed arguments into unmanaged memory and asks the native library to
 * build the record. It stores the new native address in the inherited buffer field, then copies
 * the arguments into the fields. GetInfo reads the record from that buffer through pointer-sized
 * output slots, converts the results to managed types, releases the native allocations and mirrors
 * the values into the fields. Both methods return NW_AN2K_ERRORS codes and call Init on every
 * failure path.
 */
using System;
using System.Runtime.InteropServices;
using AN2K_NET_WRAPPER;
using An2k_Net_Wrapper_Utilities;
using An2k_2011_Net_Wrapper_Utilities;
using An2k_Engine_Net_Wrapper;

namespace An2k_2011_NetWrapper
{
    /// <summary>
    /// A class for representing a Type14Record for Ansi/nist itl 2000 
    /// files. NOTE: This class contains an exposed buffer that MUST be nullified
    /// using hte FreeMemory method to avoid memory leakage. 
    /// </summary>
    public class An2k2011_Type14Record : An2kEngineNw_TaggedRecord
    {
        //Field: User Defined Test
        public int impressionType;
        //Field: DOMAIN
        public string sourceAgency;
        //Field: DOMAIN
        public An2k2011_Date fingerprintCaptureDate;
        //Field: User Defined Test.
        public int horizontalNumberOfPixels;
        //Field: User Defined Test.
        public int verticalNumberOfPixels;
        //Field: User Defined Test.
        public int scaleUnits;
        //Field: User Defined Test.
        public int transmittedHorizontalPixelScale;
        //Field: User Defined Test.
        public int transmittedVerticalPixelScale;
        //Field: User Defined Test.
        public int compressionAlgorithm;
        //Field: BINARY
        private int bitsPerPixel;
        //Field: DOMAIN
        public int fingerprintPosition;
        //Field: COMPOSITE
        public An2k2011_PrintPositionDescriptors ppd;
        //Field: MULTIPLE
        public An2k2011_PrintPositionCoordinates[] ppc;
        //Field: DOMAIN (No MAX) definsed for Types 13, 14 15 16 and 17
        public int scannedHorizontalPixelScale;
        //Field: DOMAIN (No MAX) definsed for Types 13, 14 15 16 and 17
        public int scannedVerticalPixelScale;
        //Field: MULTIPLE
        public An2k2011_AmputatedBandagedCode[] amp;
        //Field: ASCII
        public string comment;
        //Field: MULTIPLE
        public An2k2011_FingerSegmentPosition[] seg;
        //Field: MULTIPLE
        public An2k2011_NistQualityMetric[] nqm;
        //Field: MULTIPLE
        public An2k2011_FingerOrSegmentQualityMetric[] sqm;
        //Field: MULTIPLE
        public An2k2011_FingerOrSegmentQualityMetric[] fqm;
        //Field: MULTIPLE
        public An2k2011_AlternateSegmentPosition[] aseg;
        //Field: DOMAIN
        public int simultaneousCaptureFingerprint;
        //Field: BINARY
        public bool stitchedImageFlag;
        //Field: ASCII
        public string deviceMonitoringMode;
        //Field: DOMAIN
        public int fingerprintAcquisitionProfile;
        //Field: BINARY
        public byte[] imageBuffer;

        /// <summary>
        /// Init Method
        /// </summary>
        public override void Init()
        {
            // base.Init runs first and recordType is set to 14 after it, so the record type
            // survives whatever the base reset does. -1 marks an unset number and null marks an
            // absent string, array or composite; stitchedImageFlag falls back to false. Create and
            // GetInfo call this method on each of their failure paths, so a failed call leaves
            // these fields in this state rather than half filled.
            base.Init();
            recordType = 14;
            impressionType = -1;
            sourceAgency = null;
            fingerprintCaptureDate = null;
            horizontalNumberOfPixels = -1;
            verticalNumberOfPixels =  -1;
            scaleUnits = -1;
            transmittedHorizontalPixelScale = -1;
            transmittedVerticalPixelScale = -1;
            compressionAlgorithm = -1;
            bitsPerPixel = -1;
            fingerprintPosition = -1;
            ppd = null;
            ppc = null;
            scannedHorizontalPixelScale = -1;
            scannedVerticalPixelScale = -1;
            amp = null;
            comment = null;
            seg = null;
            nqm = null;
            sqm = null;
            fqm = null;
            aseg = null;
            simultaneousCaptureFingerprint = -1;
            stitchedImageFlag = false;
            deviceMonitoringMode = null;
            fingerprintAcquisitionProfile = -1;
            imageBuffer  = null;
            
        }

        /// <summary>
        /// Create An2k2011_Type14Record
        /// </summary>

        /// <param name="Idc"></param>
        /// <param name="ImpressionType"></param>
        /// <param name="SourceAgency"></param>
        /// <param name="FingerprintCaptureDate"></param>
        /// <param name="HorizontalNumberOfPixels"></param>
        /// <param name="VerticalNumberOfPixels"></param>
        /// <param name="ScaleUnits"></param>
        /// <param name="TransmittedHorizontalPixelScale"></param>
        /// <param name="TransmittedVerticalPixelScale"></param>
        /// <param name="CompressionAlgorithm"></param>
        /// <param name="BitsPerPixel"></param>
        /// <param name="FingerprintPosition"></param>
        /// <param name="Ppd"></param>
        /// <param name="Ppc"></param>
        /// <param name="ScannedHorizontalPixelScale"></param>
        /// <param name="ScannedVerticalPixelScale"></param>
        /// <param name="Amp"></param>
        /// <param name="Comment"></param>
        /// <param name="Seg"></param>
        /// <param name="Nqm"></param>
        /// <param name="Sqm"></param>
        /// <param name="Fqm"></param>
        /// <param name="Aseg"></param>
        /// <param name="SimultaneousCaptureFingerprint"></param>
        /// <param name="StitchedImageFlag"></param>
        /// <param name="DeviceMonitoringMode"></param>
        /// <param name="FingerprintAcquisitionProfile"></param>
        /// <param name="ImageBuffer"></param>
        /// <returns></returns>
        public int Create(int Idc, int ImpressionType, string SourceAgency, An2k2011_Date FingerprintCaptureDate,
            int HorizontalNumberOfPixels, int VerticalNumberOfPixels, int ScaleUnits, int TransmittedHorizontalPixelScale,
            int TransmittedVerticalPixelScale, int CompressionAlgorithm, int BitsPerPixel, int FingerprintPosition, 
            An2k2011_PrintPositionDescriptors Ppd, An2k2011_PrintPositionCoordinates[] Ppc, int ScannedHorizontalPixelScale,
            int ScannedVerticalPixelScale, An2k2011_AmputatedBandagedCode[] Amp, string Comment, An2k2011_FingerSegmentPosition[] Seg,
        An2k2011_NistQualityMetric[] Nqm, An2k2011_FingerOrSegmentQualityMetric[] Sqm, An2k2011_FingerOrSegmentQualityMetric[] Fqm, An2k2011_AlternateSegmentPosition[] Aseg, int SimultaneousCaptureFingerprint,
            bool StitchedImageFlag, string DeviceMonitoringMode, int FingerprintAcquisitionProfile, byte[] ImageBuffer)
        {

            // Everything from marshalling to the native call sits inside this try. An exception,
            // such as the NullReferenceException thrown when FingerprintCaptureDate is null and
            // its ToCStruct is called, ends in the catch, which resets the fields and returns
            // NW_AN2K_DLL_EXCEPTION. The buffPtr made just below is an unmanaged pointer-sized
            // slot holding the current buffer address; the native create writes the new record
            // address into that slot.
            try
            {
                //1. Convert C# Buffer to IntPtr
                IntPtr buffPtr = An2k_Utils.MarshalToPointer(buffer);

                //2. Convert ImageBuffer
                IntPtr imagePtr = IntPtr.Zero;
                // With no image, imagePtr stays IntPtr.Zero and this length stays 0, so the native
                // side receives a zero pointer with a zero length.
                int imagePtrLen = 0;
                // A supplied image is copied byte for byte into a block from AllocHGlobal of
                // exactly ImageBuffer.Length bytes. The managed array itself is never handed to
                // native code, so the caller may reuse it after the call returns.
                if (ImageBuffer != null)
                {
                    imagePtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(ImageBuffer.Length);
                    if (imagePtr == IntPtr.Zero)
                    {
                        Init();
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                    }
                    imagePtrLen = ImageBuffer.Length;
                    // Copy the array to unmanaged memory.
                    System.Runtime.InteropServices.Marshal.Copy(ImageBuffer, 0, imagePtr, ImageBuffer.Length);
                }
                else if (!(Amp != null && Amp.Length == 1 && Amp[0].AmpBandCode.Equals("UP")))
                {
                    // A missing image is accepted only when Amp holds exactly one entry whose
                    // AmpBandCode equals "UP". Any other case returns NW_AN2K_DLL_BAD_PARAMETER:
                    // Amp null, empty or with two entries, or one entry with another code.
                    // Example: ImageBuffer null and Amp = [ {AmpBandCode "UP"} ] continues with
                    // imagePtr Zero and imagePtrLen 0. A null AmpBandCode makes Equals throw,
                    // which the catch handles.
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }
                
                // 3. Create An2k2011_DateStruct
                An2k2011_DateStruct dateStruct = FingerprintCaptureDate.ToCStruct();

                // 4. Create An2k2011_PrintPositionDescriptorsStruct
                IntPtr ppdPtr;
                // The descriptors are optional. When Ppd is present, its C struct is copied into
                // unmanaged memory by MarshalToPointer. When it is absent, the native side
                // receives IntPtr.Zero. Either way ppdPtr is released right after the native call,
                // and FreeHGlobal does nothing for IntPtr.Zero.
                if (Ppd != null)
                {
                    An2k2011_PrintPositionDescriptorsStruct ppdStruct = Ppd.ToCStruct();
                    ppdPtr = An2k_Utils.MarshalToPointer(ppdStruct);
                }
                else
                        ppdPtr = IntPtr.Zero;


                // The native interface takes this flag as an int: true is sent as 1 and false as
                // 0.
                int stitchedImage = (StitchedImageFlag == true) ? 1 : 0;
                //6. Convert An2k2011_AlternateSegmentPosition[] to IntPtr
                IntPtr asegPtr = An2k2011_AlternateSegmentPosition.FromNetArrayToCArray(Aseg);

                //7. SET Upp all the Array Lengths, and copy Net Arrays to C Structures
                int ppcLen, ampLen, segLen, nqmLen, sqmLen, fqmLen, asegLen;

                // A null array is sent as length 0, and the array itself, possibly null, goes to
                // its FromNetArrayToCArray inside the call. Example: Seg with 4 entries gives
                // segLen 4 and a four-element C array; Seg null gives segLen 0.
                ppcLen = (Ppc == null) ? 0 : Ppc.Length;
                ampLen = (Amp == null) ? 0 : Amp.Length;
                segLen = (Seg == null) ? 0 : Seg.Length;
                nqmLen = (Nqm == null) ? 0 : Nqm.Length;
                sqmLen = (Sqm == null) ? 0 : Sqm.Length;
                fqmLen = (Fqm == null) ? 0 : Fqm.Length;
                asegLen = (Aseg == null) ? 0 : Aseg.Length;

                int result;
                // Both branches make the same native call with the same argument list. The only
                // difference reaches the native side through ppdPtr, which is IntPtr.Zero when Ppd
                // is null.
                if (Ppd != null)
                {
                    // The C arrays for Ppc, Amp, Seg, Nqm, Sqm and Fqm are built inline in the
                    // argument list, so no local keeps their addresses. Only the Aseg array is
                    // held in a local, and it is released after the call with its own routine.
                    result = An2k2011_NetWrapper.GB_AN2011_CreateType14Record(buffPtr, Idc, ImpressionType, SourceAgency, ref dateStruct,
                        HorizontalNumberOfPixels, VerticalNumberOfPixels, ScaleUnits, TransmittedHorizontalPixelScale, TransmittedVerticalPixelScale,
                        CompressionAlgorithm, BitsPerPixel, FingerprintPosition, ppdPtr, An2k2011_PrintPositionCoordinates.FromNetArrayToCArray(Ppc), ppcLen,
                        ScannedHorizontalPixelScale, ScannedVerticalPixelScale, An2k2011_AmputatedBandagedCode.FromNetArrayToCArray(Amp), ampLen, Comment,
                        An2k2011_FingerSegmentPosition.FromNetArrayToCArray(Seg), segLen, An2k2011_NistQualityMetric.FromNetArrayToCArray(Nqm), nqmLen,
                        An2k2011_FingerOrSegmentQualityMetric.FromNetArrayToCArray(Sqm), sqmLen, An2k2011_FingerOrSegmentQualityMetric.FromNetArrayToCArray(Fqm), fqmLen,
                        asegPtr, asegLen, SimultaneousCaptureFingerprint, stitchedImage, DeviceMonitoringMode,
                        FingerprintAcquisitionProfile, imagePtr, imagePtrLen);
                }
                else
                {
                    result = An2k2011_NetWrapper.GB_AN2011_CreateType14Record(buffPtr, Idc, ImpressionType, SourceAgency, ref dateStruct,
                      HorizontalNumberOfPixels, VerticalNumberOfPixels, ScaleUnits, TransmittedHorizontalPixelScale, TransmittedVerticalPixelScale,
                      CompressionAlgorithm, BitsPerPixel, FingerprintPosition, ppdPtr, An2k2011_PrintPositionCoordinates.FromNetArrayToCArray(Ppc), ppcLen,
                      ScannedHorizontalPixelScale, ScannedVerticalPixelScale, An2k2011_AmputatedBandagedCode.FromNetArrayToCArray(Amp), ampLen, Comment,
                      An2k2011_FingerSegmentPosition.FromNetArrayToCArray(Seg), segLen, An2k2011_NistQualityMetric.FromNetArrayToCArray(Nqm), nqmLen,
                      An2k2011_FingerOrSegmentQualityMetric.FromNetArrayToCArray(Sqm), sqmLen, An2k2011_FingerOrSegmentQualityMetric.FromNetArrayToCArray(Fqm), fqmLen,
                      asegPtr, asegLen, SimultaneousCaptureFingerprint, stitchedImage, DeviceMonitoringMode,
                      FingerprintAcquisitionProfile, imagePtr, imagePtrLen);
                }

                //8. MUST Free ASEG Array if this method returns or there will be exessive memory problems
                if (asegPtr != IntPtr.Zero)
                {
                    // The Aseg C array is released with Aseg.Length as its element count, which
                    // matches the asegLen sent to the native side. This happens before the result
                    // is checked, so the array is freed whether the native create succeeded or
                    // failed.
                    An2k2011_AlternateSegmentPosition.FreeMemoryForAspArrayStruct(asegPtr, Aseg.Length);
                }
                // The native side keeps its own copies of the image and the descriptors.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(imagePtr);
                // This runs before the result check, so the image copy and the descriptor block
                // are released on both the success and the failure path. When no image or no Ppd
                // was given, the pointer released here is IntPtr.Zero.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ppdPtr);

                //9 Confirm Result, Update the Buffer, and Check the Buffer.
                if (result != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    // On a native failure the slot is released and the fields are reset. The
                    // buffer field is only reassigned on the success path, so here it keeps
                    // whatever value it had before the call.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffPtr);
                    Init();
                    return result;
                }

                // The address the native side wrote into the slot becomes this record's buffer. It
                // has to be read before the slot is freed on the next line.
                buffer = (IntPtr)An2k_Utils.MarshalToStruct(buffPtr, typeof(IntPtr));
                //Free the Double Pointer
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffPtr);

                // A zero address after a reported success is treated as NW_AN2K_DLL_BAD_PARAMETER,
                // and the fields are reset.
                if (buffer == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }

            }
            catch (Exception e)
            {
                Init();
                // The message goes into the static NW_AN2K_DLL_EXCEPTION_STRING, where a caller
                // who sees NW_AN2K_DLL_EXCEPTION can read it. A later exception from any method
                // that sets this string overwrites it.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Type4Record.Create: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            //UPDATE THE CLASS FIELDS
            recordType = 14;
            // Fields are written only after the native record exists and the buffer is set.
            // Arrays, the date object, Ppd and ImageBuffer are stored as references, so later
            // changes the caller makes to those objects show through these fields. Idc goes to the
            // native call but is not kept in any field here.
            impressionType = ImpressionType;
            sourceAgency = SourceAgency;
            fingerprintCaptureDate = FingerprintCaptureDate;
            horizontalNumberOfPixels = HorizontalNumberOfPixels;
            verticalNumberOfPixels = VerticalNumberOfPixels;
            scaleUnits = ScaleUnits;
            transmittedHorizontalPixelScale = TransmittedHorizontalPixelScale;
            transmittedVerticalPixelScale = TransmittedVerticalPixelScale;
            compressionAlgorithm = CompressionAlgorithm;
            bitsPerPixel = BitsPerPixel;
            fingerprintPosition = FingerprintPosition;
            ppd = Ppd;
            ppc = Ppc;
            scannedHorizontalPixelScale = ScannedHorizontalPixelScale;
            scannedVerticalPixelScale = ScannedVerticalPixelScale;
            amp = Amp;
            comment = Comment;
            seg = Seg;
            nqm = Nqm;
            sqm = Sqm;
            fqm = Fqm;
            aseg = Aseg;
            simultaneousCaptureFingerprint = SimultaneousCaptureFingerprint;
            stitchedImageFlag = StitchedImageFlag;
            deviceMonitoringMode = DeviceMonitoringMode;
            fingerprintAcquisitionProfile = FingerprintAcquisitionProfile;
            imageBuffer = ImageBuffer;

            //return
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }

        /// <summary>
        /// Gets and Parses the Type14Record Information From
        /// the Native NIST Buffer.
        /// </summary>
        /// <param name="Idc"></param>
        /// <param name="ImpressionType"></param>
        /// <param name="SourceAgency"></param>
        /// <param name="FingerprintCaptureDate"></param>
        /// <param name="HorizontalNumberOfPixels"></param>
        /// <param name="VerticalNumberOfPixels"></param>
        /// <param name="ScaleUnits"></param>
        /// <param name="TransmittedHorizontalPixelScale"></param>
        /// <param name="TransmittedVerticalPixelScale"></param>
        /// <param name="CompressionAlgorithm"></param>
        /// <param name="BitsPerPixel"></param>
        /// <param name="FingerprintPosition"></param>
        /// <param name="Ppd"></param>
        /// <param name="Ppc"></param>
        /// <param name="ScannedHorizontalPixelScale"></param>
        /// <param name="ScannedVerticalPixelScale"></param>
        /// <param name="Amp"></param>
        /// <param name="Comment"></param>
        /// <param name="Seg"></param>
        /// <param name="Nqm"></param>
        /// <param name="Sqm"></param>
        /// <param name="Fqm"></param>
        /// <param name="Aseg"></param>
        /// <param name="SimultaneousCaptureFingerprint"></param>
        /// <param name="StitchedImageFlag"></param>
        /// <param name="DeviceMonitoringMode"></param>
        /// <param name="FingerprintAcquisitionProfile"></param>
        /// <param name="ImageBuffer"></param>
        /// <returns></returns>
        public int GetInfo(out int Idc, out int ImpressionType, out string SourceAgency, out An2k2011_Date FingerprintCaptureDate, out int HorizontalNumberOfPixels,
            out int VerticalNumberOfPixels, out int ScaleUnits, out int TransmittedHorizontalPixelScale, out int TransmittedVerticalPixelScale,
            out int CompressionAlgorithm, out int BitsPerPixel, out int FingerprintPosition, out An2k2011_PrintPositionDescriptors Ppd,
            out An2k2011_PrintPositionCoordinates[] Ppc, out int ScannedHorizontalPixelScale, out int ScannedVerticalPixelScale,
            out An2k2011_AmputatedBandagedCode[] Amp, out string Comment, out An2k2011_FingerSegmentPosition[] Seg,
            out An2k2011_NistQualityMetric[] Nqm, out An2k2011_FingerOrSegmentQualityMetric[] Sqm, out An2k2011_FingerOrSegmentQualityMetric[] Fqm, out An2k2011_AlternateSegmentPosition[] Aseg,
            out int SimultaneousCaptureFingerprint, out bool StitchedImageFlag, out string DeviceMonitoringMode, out int FingerprintAcquisitionProfile, out byte[] ImageBuffer)
        {
            // C# requires every out parameter to be assigned before any return, including the
            // early memory returns and the catch. These sentinels are what the caller sees when
            // the method fails before the native call. After that call, the out values are
            // whatever the native side wrote.
            Idc = -1;
            ImpressionType = -1;
            SourceAgency = null;
            FingerprintCaptureDate = null;
            HorizontalNumberOfPixels = -1;
            VerticalNumberOfPixels = -1;
            ScaleUnits = -1;
            TransmittedHorizontalPixelScale = -1;
            TransmittedVerticalPixelScale = -1;
            CompressionAlgorithm = -1;
            BitsPerPixel = -1;
            FingerprintPosition = -1;
            Ppd = null;
            Ppc = null;
            ScannedHorizontalPixelScale = -1;
            ScannedVerticalPixelScale = -1;
            Amp = null;
            Comment = null;
            Seg = null;
            Nqm = null;
            Sqm = null;
            Fqm = null;
            Aseg = null;
            SimultaneousCaptureFingerprint = -1;
            StitchedImageFlag = false;
            DeviceMonitoringMode = null;
            FingerprintAcquisitionProfile = -1;
            ImageBuffer = null;

            // Every step after the defaults, from slot allocation to the native frees, sits in
            // this try. An exception resets the fields and returns NW_AN2K_DLL_EXCEPTION with its
            // message saved.
            try
            {
                //Declarations
                An2k2011_DateStruct fingerprintCaptureDateStruct = new An2k2011_DateStruct();
                // The date struct and this descriptor struct start zeroed and are passed by ref,
                // so the native call fills them in place.
                An2k2011_PrintPositionDescriptorsStruct ppdStruct = new An2k2011_PrintPositionDescriptorsStruct();

                // Each output pointer uses the same pattern. A zero IntPtr is copied by
                // MarshalToPointer into a fresh unmanaged pointer-sized slot, and that slot's
                // address goes to the native call. The native side writes the address of its own
                // allocation into the slot. A zero slot address means the slot could not be made,
                // which is reported as NW_AN2K_DLL_MEMORY. Eleven slots are made this way: seven
                // arrays, the image and three strings.
                IntPtr ppcPtr = new IntPtr();
                IntPtr sourcePpcPtr = An2k_Utils.MarshalToPointer(ppcPtr);
                if (sourcePpcPtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                IntPtr ampPtr = new IntPtr();
                IntPtr sourceAmpPtr = An2k_Utils.MarshalToPointer(ampPtr);
                if (sourceAmpPtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                IntPtr segPtr = new IntPtr();
                IntPtr sourceSegPtr = An2k_Utils.MarshalToPointer(segPtr);
                if (sourceSegPtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                IntPtr nqmPtr = new IntPtr();
                IntPtr sourceNqmPtr = An2k_Utils.MarshalToPointer(nqmPtr);
                if (sourceNqmPtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                IntPtr sqmPtr = new IntPtr();
                IntPtr sourceSqmPtr = An2k_Utils.MarshalToPointer(sqmPtr);
                if (sourceSqmPtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                IntPtr fqmPtr = new IntPtr();
                IntPtr sourceFqmPtr = An2k_Utils.MarshalToPointer(fqmPtr);
                if (sourceFqmPtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                IntPtr asegPtr = new IntPtr();
                IntPtr sourceAsegPtr = An2k_Utils.MarshalToPointer(asegPtr);
                if (sourceAsegPtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                // The image slot receives the address of native image data. Its length comes back
                // separately in imageLen.
                IntPtr imagePtr = new IntPtr();
                IntPtr sourceImagePtr = An2k_Utils.MarshalToPointer(imagePtr);
                if (sourceImagePtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                // The three string slots receive char pointers that the native side allocated.
                // Each is later copied into a managed string and released with
                // free_ANSI_NIST_buffer.
                IntPtr sourceAgencyPtr = new IntPtr();
                IntPtr sAgencyPtr = An2k_Utils.MarshalToPointer(sourceAgencyPtr);
                if (sAgencyPtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                IntPtr commentPtr = new IntPtr();
                IntPtr sourceCommentPtr = An2k_Utils.MarshalToPointer(commentPtr);
                if (sourceCommentPtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                IntPtr deviceMonitoringModePtr = new IntPtr();
                IntPtr sourceDeviceMonitoringModePtr = An2k_Utils.MarshalToPointer(deviceMonitoringModePtr);
                if (sourceDeviceMonitoringModePtr == IntPtr.Zero)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                // The native call fills these counts. Each count sizes the conversion of its
                // array, and asegArrayLen is also the element count for releasing the Aseg array.
                int ppcArrayLen, ampArrayLen, segArrayLen, nqmArrayLen, sqmArrayLen, fqmArrayLen, asegArrayLen;
                int stitchedImage, imageLen;

                // The record is read from the inherited buffer, which Create or other code must
                // have set before this call.
                int result = An2k2011_NetWrapper.GB_AN2011_GetType14RecordInfo(buffer, out Idc, out ImpressionType,
                    sAgencyPtr, ref fingerprintCaptureDateStruct, out HorizontalNumberOfPixels,
                    out VerticalNumberOfPixels, out ScaleUnits, out TransmittedHorizontalPixelScale, out TransmittedVerticalPixelScale,
                    out CompressionAlgorithm, out BitsPerPixel, out FingerprintPosition, ref ppdStruct, sourcePpcPtr, out ppcArrayLen,
                    out ScannedHorizontalPixelScale, out ScannedVerticalPixelScale, sourceAmpPtr, out ampArrayLen, sourceCommentPtr,
                    sourceSegPtr, out segArrayLen, sourceNqmPtr, out nqmArrayLen, sourceSqmPtr, out sqmArrayLen, sourceFqmPtr, out fqmArrayLen, sourceAsegPtr, out asegArrayLen,
                    out SimultaneousCaptureFingerprint, out stitchedImage, sourceDeviceMonitoringModePtr, out FingerprintAcquisitionProfile, sourceImagePtr, out imageLen);

                // On a native failure the fields are reset and the native code is returned. Out
                // parameters that the native call wrote keep those values.
                if (result != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Init();
                    return result;
                }

                // The date object is rebuilt from the struct the native side filled, so a new
                // An2k2011_Date is returned on each success.
                FingerprintCaptureDate = new An2k2011_Date();
                FingerprintCaptureDate.FromCStruct(fingerprintCaptureDateStruct);

                //Convert the Int to Bool
                if (stitchedImage != 0)
                    StitchedImageFlag = true;
                else
                    StitchedImageFlag = false;

                //Convert Image Ptr To Net Byte Array
                imagePtr = (IntPtr)An2k_Utils.MarshalToStruct(sourceImagePtr, typeof(IntPtr));
                // The managed image array is sized by imageLen. A length of 0 gives an empty
                // array, and a negative length makes new throw OverflowException, which the catch
                // turns into NW_AN2K_DLL_EXCEPTION. When the native side gave no image pointer,
                // the array stays zero filled at that length.
                ImageBuffer = new byte[imageLen];
                if (ImageBuffer == null)
                {
                    Init();
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                // Copy the Buffer to a Net Managed One. A record without image data may give no
                // image pointer.
                if (imagePtr != IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.Copy(imagePtr, ImageBuffer, 0, imageLen);

                // Convert SourceAgncyPtr to Net String, Free ANSI and Free HGlobal
                sourceAgencyPtr = (IntPtr)An2k_Utils.MarshalToStruct(sAgencyPtr, typeof(IntPtr));
                // The slot is read into sourceAgencyPtr before it is freed. The text is copied
                // into a managed string before free_ANSI_NIST_buffer releases the native copy,
                // because reversing that order would read released memory. A null native pointer
                // yields a null SourceAgency.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sAgencyPtr);
                if (sourceAgencyPtr != IntPtr.Zero)
                {
                    SourceAgency = An2k_Utils.GetStringFromIntPtr(sourceAgencyPtr, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(sourceAgencyPtr);
                }
                else
                    SourceAgency = null;

                // Convert CommentPtr to Net String, Free ANSI and Free HGlobal
                commentPtr = (IntPtr)An2k_Utils.MarshalToStruct(sourceCommentPtr, typeof(IntPtr));
                // The same read, free and copy order as the source agency applies to the comment
                // string; a null native pointer gives a null Comment.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceCommentPtr);
                if (commentPtr != IntPtr.Zero)
                {
                    Comment = An2k_Utils.GetStringFromIntPtr(commentPtr, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(commentPtr);
                }
                else
                    Comment = null;

                // Convert DeviceMonitoringMode to Net String, Free ANSI and Free HGlobal
                deviceMonitoringModePtr = (IntPtr)An2k_Utils.MarshalToStruct(sourceDeviceMonitoringModePtr, typeof(IntPtr));
                // The device monitoring mode follows the same order. Its native string is released
                // only after the managed copy exists.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceDeviceMonitoringModePtr);
                if (deviceMonitoringModePtr != IntPtr.Zero)
                {
                    DeviceMonitoringMode = An2k_Utils.GetStringFromIntPtr(deviceMonitoringModePtr, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(deviceMonitoringModePtr);
                }
                else
                    DeviceMonitoringMode = null;


                // Convert An2k2011PrintPositionDescriptorsStruct To Class
                Ppd = new An2k2011_PrintPositionDescriptors();
                // Ppd is always a new object after a successful call, even if the native side left
                // the struct zeroed. So GetInfo never returns a null Ppd on success, while Create
                // accepts null. The array conversions that follow take the slot addresses and run
                // before the frees below, because they need the native arrays to still exist.
                Ppd.FromCStruct(ppdStruct);

                // Convert An2k2011PrintPositionCoordinates* to NET Array
                Ppc = An2k2011_PrintPositionCoordinates.FromCArrayToNetArray(sourcePpcPtr, ppcArrayLen);

                // Convert An2k2011AmputatedBandagedCode* to NET Array
                Amp = An2k2011_AmputatedBandagedCode.FromCArrayToNetArray(sourceAmpPtr, ampArrayLen);

                // Convert An2k2011FingerSegmentPosition* to NET Array
                Seg = An2k2011_FingerSegmentPosition.FromCArrayToNetArray(sourceSegPtr, segArrayLen);

                // Convert An2k2011NistQualityMetric* to NET Array
                Nqm = An2k2011_NistQualityMetric.FromCArrayToNetArray(sourceNqmPtr, nqmArrayLen);

                // Convert An2k2011FingerOrSegmentQualityMetric* to NET Array
                Sqm = An2k2011_FingerOrSegmentQualityMetric.FromCArrayToNetArray(sourceSqmPtr, sqmArrayLen);

                // Convert An2k2011FingerOrSegmentQualityMetric* to NET Array
                Fqm = An2k2011_FingerOrSegmentQualityMetric.FromCArrayToNetArray(sourceFqmPtr, fqmArrayLen);

                // Convert An2k2011AlternateSegmentPosition* to NET Array
                Aseg = An2k2011_AlternateSegmentPosition.FromCArrayToNetArray(sourceAsegPtr, asegArrayLen);

                //FREE IMAGE
                An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(imagePtr);
                // The image bytes were already copied into ImageBuffer. The native image is
                // released through the engine first, and then its slot is freed here.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceImagePtr);

                //FREE ARRAYS
                ppcPtr = (IntPtr)An2k_Utils.MarshalToStruct(sourcePpcPtr, typeof(IntPtr));
                An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(ppcPtr);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourcePpcPtr);

                ampPtr = (IntPtr)An2k_Utils.MarshalToStruct(sourceAmpPtr, typeof(IntPtr));
                An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(ampPtr);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceAmpPtr);

                segPtr = (IntPtr)An2k_Utils.MarshalToStruct(sourceSegPtr, typeof(IntPtr));
                An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(segPtr);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceSegPtr);

                nqmPtr = (IntPtr)An2k_Utils.MarshalToStruct(sourceNqmPtr, typeof(IntPtr));
                An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(nqmPtr);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceNqmPtr);

                sqmPtr = (IntPtr)An2k_Utils.MarshalToStruct(sourceSqmPtr, typeof(IntPtr));
                An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(sqmPtr);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceSqmPtr);

                fqmPtr = (IntPtr)An2k_Utils.MarshalToStruct(sourceFqmPtr, typeof(IntPtr));
                An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(fqmPtr);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceFqmPtr);

                asegPtr = (IntPtr)An2k_Utils.MarshalToStruct(sourceAsegPtr, typeof(IntPtr));
                // The Aseg array is released with its own native routine, which takes the element
                // count asegArrayLen, as the count-based release does in Create.
                An2k2011_NetWrapper.GB_AN2011_FreeAsegArray(asegPtr, asegArrayLen);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceAsegPtr);
                
            }
            catch (Exception e)
            {
                Init();
                // As in Create, the method name and the exception message go into the shared
                // static string. Out parameters keep whatever had been assigned when the exception
                // was thrown.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Type14Record.GetInfo: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            //Update Fields
            recordType = 14;
            // On success the fields mirror the values just read, and the returned arrays and
            // strings are the same objects as the fields. Idc is returned only through its out
            // parameter and is not stored in a field.
            impressionType = ImpressionType;
            sourceAgency = SourceAgency;
            fingerprintCaptureDate = FingerprintCaptureDate;
            horizontalNumberOfPixels = HorizontalNumberOfPixels;
            verticalNumberOfPixels = VerticalNumberOfPixels;
            scaleUnits = ScaleUnits;
            transmittedHorizontalPixelScale = TransmittedHorizontalPixelScale;
            transmittedVerticalPixelScale = TransmittedVerticalPixelScale;
            compressionAlgorithm = CompressionAlgorithm;
            bitsPerPixel = BitsPerPixel;
            fingerprintPosition = FingerprintPosition;
            ppd = Ppd;
            ppc = Ppc;
            scannedHorizontalPixelScale = ScannedHorizontalPixelScale;
            scannedVerticalPixelScale = ScannedVerticalPixelScale;
            amp = Amp;
            comment = Comment;
            seg = Seg;
            nqm = Nqm;
            sqm = Sqm;
            fqm = Fqm;
            aseg = Aseg;
            simultaneousCaptureFingerprint = SimultaneousCaptureFingerprint;
            stitchedImageFlag = StitchedImageFlag;
            deviceMonitoringMode = DeviceMonitoringMode;
            fingerprintAcquisitionProfile = FingerprintAcquisitionProfile;
            imageBuffer = ImageBuffer;

            //return
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }
    }
}
