/*
 * Converts one type-14 record between .NET values and a native library, with the inherited RecPtr
 * as the only shared state. The Info getter reads the record at RecPtr into a new
 * NW_AN2K_Type14_StoredInfo. NW_image2ETFStype_14 builds a new native record from managed data and
 * stores its address in RecPtr, and the two update methods change the record RecPtr already refers
 * to. The calls that take data copy managed arrays, strings and lists into unmanaged memory, pass
 * them to An2kdll_NetWrapper, copy any results back and release the unmanaged blocks afterwards.
 * Failures are not thrown to the caller: each method writes a message into the static
 * NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING and returns null or an error code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using An2k_Net_Wrapper_Utilities;


namespace AN2K_NET_WRAPPER
{
    /// <summary>
    /// Adds type-14 reading, building and updating to NW_AN2K_RECORD. Every member works through
    /// the inherited RecPtr, which holds the address of the native record: Info reads it,
    /// NW_image2ETFStype_14 sets it, and the update methods pass it to the native library.
    /// </summary>
    public class NW_AN2K_Type14_RECORD : NW_AN2K_RECORD
    {

        /// <summary>
        /// Each read makes a fresh native call and builds a new NW_AN2K_Type14_StoredInfo, so
        /// repeated reads repeat the full marshalling round trip. The getter returns null, with a
        /// message in NW_AN2K_DLL_EXCEPTION_STRING, in three cases: RecPtr is zero,
        /// Get_EFTStype14_Info returns an error code, or an exception is raised anywhere in the
        /// body.
        /// </summary>
        public NW_AN2K_Type14_StoredInfo Info
        {
            get
            {
                try
                {
                    AN2K_Record an2kRec;
                    System.IntPtr pixels;
                    System.IntPtr pixelsPtr;

                    int imageSize;
                    int w, h;
                    int pixelDepth;
                    double resolutionPpmm;
                    IntPtr imageCompression;
                    int imageImpression;
                    IntPtr sourceAgency;
                    IntPtr comment;
                    // Each of the five native lists uses a pair of variables. The ...Pointer
                    // variable is a cell that starts out holding IntPtr.Zero and is handed to the
                    // native call. The plain variable later receives whatever address the call
                    // stored in that cell, and IntPtr.Zero there means the record has no such
                    // list.
                    IntPtr finger_amp_blocks;
                    IntPtr finger_amp_pointer;
                    IntPtr segFourMinExt;
                    IntPtr segFourMinPointer;
                    IntPtr qualityFourMin;
                    IntPtr qualityFourMinPointer;
                    IntPtr segmentationQuality;
                    IntPtr segmentationQualityPointer;
                    IntPtr alternateQualityMetric;
                    IntPtr alternateQualityMetricPointer;
                    IntPtr finger_position_list;
                    int ret;

                    if (!(this.RecPtr == IntPtr.Zero))
                    {
                        // The native query takes the record as an AN2K_Record structure passed by
                        // ref, so the unmanaged record at RecPtr is first marshalled into that
                        // managed struct.
                        an2kRec = (AN2K_Record)An2k_Utils.MarshalToStruct(this.RecPtr, (typeof(AN2K_Record)));
                        pixels = IntPtr.Zero;
                        // pixelsPtr is a cell holding IntPtr.Zero into which the native call can
                        // write the address of a pixel buffer. The cell is read back only when the
                        // reported imageSize is positive.
                        pixelsPtr = An2k_Utils.MarshalToPointer(pixels);
                        // The getter allocates these fixed-size buffers for the three text fields
                        // itself. The same byte counts are passed to GetStringFromIntPtr when the
                        // text is read back, and all three buffers are released with FreeHGlobal
                        // before info is returned.
                        imageCompression = Marshal.AllocHGlobal(10);
                        sourceAgency = Marshal.AllocHGlobal(44);
                        comment = Marshal.AllocHGlobal(136);
                        finger_amp_blocks = IntPtr.Zero;
                        finger_amp_pointer = An2k_Utils.MarshalToPointer(finger_amp_blocks);
                        segFourMinExt = IntPtr.Zero;
                        segFourMinPointer = An2k_Utils.MarshalToPointer(segFourMinExt);
                        qualityFourMin = IntPtr.Zero;
                        qualityFourMinPointer = An2k_Utils.MarshalToPointer(qualityFourMin);
                        segmentationQuality = IntPtr.Zero;
                        segmentationQualityPointer = An2k_Utils.MarshalToPointer(segmentationQuality);
                        alternateQualityMetric = IntPtr.Zero;
                        alternateQualityMetricPointer = An2k_Utils.MarshalToPointer(alternateQualityMetric);
                        // 18 bytes hold up to six finger-position entries of three bytes each,
                        // matching the 6 by 3 indexing of the decoding loop below.
                        finger_position_list = Marshal.AllocHGlobal(18);
                        // The call fills the out ints and the double directly and writes text into
                        // the caller-supplied buffers. It can also store addresses of
                        // native-allocated pixel data and lists in the six pointer cells; the code
                        // below handles both a filled cell and one left at zero.
                        ret = An2kdll_NetWrapper.Get_EFTStype14_Info(ref an2kRec, pixelsPtr, out imageSize, out w, out h, out pixelDepth, out resolutionPpmm, imageCompression, out imageImpression, sourceAgency, comment, finger_position_list, finger_amp_pointer, segFourMinPointer, qualityFourMinPointer, segmentationQualityPointer, alternateQualityMetricPointer);

                        // Any result other than NW_AN2K_DLL_NO_ERROR is appended to the message
                        // text, so the caller can see the native code, and the getter returns
                        // null.
                        if (!(ret == NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR))
                        {
                            NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Get_EFTStype14_Info returned: " + ret;
                            return null;
                        }

                         Byte[] bytesFingerPosition;
                        bytesFingerPosition = new Byte[18];
                        // The whole position buffer is copied into a managed array in one step, so
                        // the loop can index plain bytes instead of reading unmanaged memory one
                        // byte at a time.
                        Marshal.Copy(finger_position_list, bytesFingerPosition, 0, 18);

                        List<String> fingerPositionList = new List<String>();
                        // Entries are read in order at offsets 0, 3, 6, 9, 12 and 15, and a zero
                        // first byte marks the end of the list; setting i to 6 stops the scan
                        // there. For example, bytes '0','1','3' followed by a 0 at offset 3 give
                        // the single entry "013". A zero at offset 0 gives an empty list, and six
                        // filled entries give six strings. Each byte becomes the char with the
                        // same code value.
                        for (int i = 0; i < 6; i++)
                        {
                            if (bytesFingerPosition[i * 3] != 0)
                            {
                                string finger = "";
                                finger += (char)bytesFingerPosition[i * 3];
                                finger += (char)bytesFingerPosition[i * 3 + 1];
                                finger += (char)bytesFingerPosition[i * 3 + 2];
                                fingerPositionList.Add(finger);
                            }
                            else
                                i = 6;
                        }

                        List<NW_AN2K_FING_AMP> Amp_List;
                        // The amputation cell is read back as an IntPtr to learn whether the
                        // native call produced a list: zero means none, anything else is the
                        // address of an AN2K_FingerAmpList.
                        finger_amp_blocks = (IntPtr)An2k_Utils.MarshalToStruct(finger_amp_pointer, (typeof(IntPtr)));
                        if (!(finger_amp_blocks == IntPtr.Zero))
                        {
                            AN2K_FingerAmpList list_fing_amp =
                                (AN2K_FingerAmpList) An2k_Utils.MarshalToStruct(finger_amp_blocks, typeof (AN2K_FingerAmpList));

                            // The native struct is converted to managed NW_AN2K_FING_AMP objects
                            // before free_ANSI_NIST_amp_list releases it, so the data is still
                            // valid while it is read. The cell itself is then released with
                            // FreeHGlobal.
                            Amp_List = An2k_Utils.CreateNETListFromAmpList(list_fing_amp);
                            An2kdll_NetWrapper.free_ANSI_NIST_amp_list(finger_amp_blocks);
                            Marshal.FreeHGlobal(finger_amp_pointer);
                        }
                        else
                        {
                            // Even with no list, the cell is still released, and an empty list is
                            // used so info.amp_list is never null.
                            Marshal.FreeHGlobal(finger_amp_pointer);
                            Amp_List = new List<NW_AN2K_FING_AMP>();
                        }
                        List<NW_AN2K_FING_SEGMENT> NFP_List;
                        // The four-finger segmentation list follows the same read, convert and
                        // free sequence, released with free_FOUR_FING_BOUND. When the cell holds
                        // zero, an empty NW_AN2K_FING_SEGMENT list is used.
                        segFourMinExt = (IntPtr)An2k_Utils.MarshalToStruct(segFourMinPointer, (typeof(IntPtr)));
                        if (!(segFourMinExt == IntPtr.Zero))
                        {
                            AN2K_FourFingBound list_four_fing_bound =
                                (AN2K_FourFingBound) An2k_Utils.MarshalToStruct(segFourMinExt, typeof (AN2K_FourFingBound));

                            NFP_List = An2k_Utils.CreateNETListFromSegmList(list_four_fing_bound);
                            An2kdll_NetWrapper.free_FOUR_FING_BOUND(segFourMinExt);
                            Marshal.FreeHGlobal(segFourMinPointer);

                        }
                        else
                        {
                            Marshal.FreeHGlobal(segFourMinPointer);
                            NFP_List = new List<NW_AN2K_FING_SEGMENT>();
                        }
                        List<NW_AN2K_FING_QUALITY> NFQ_List;
                        // The NFIQ quality list follows the same sequence, released with
                        // free_FOUR_FING_QUALITY, or becomes an empty list when the cell holds
                        // zero.
                        qualityFourMin = (IntPtr)An2k_Utils.MarshalToStruct(qualityFourMinPointer, (typeof(IntPtr)));
                        if (!(qualityFourMin == IntPtr.Zero))
                        {
                            AN2K_FourFingerQuality list_fingers_quality =
                                (AN2K_FourFingerQuality) An2k_Utils.MarshalToStruct(qualityFourMin, typeof (AN2K_FourFingerQuality));

                            NFQ_List = An2k_Utils.CreateNETListFromNfiqList(list_fingers_quality);
                            An2kdll_NetWrapper.free_FOUR_FING_QUALITY(qualityFourMin);
                            Marshal.FreeHGlobal(qualityFourMinPointer);
                        }
                        else
                        {
                            Marshal.FreeHGlobal(qualityFourMinPointer);
                            NFQ_List = new List<NW_AN2K_FING_QUALITY>();
                        }
                        List<NW_AN2K_ALT_QUAL> AQ_List;
                        // The segmentation-quality cell and the alternate-quality cell below share
                        // the AN2K_AlternateQualityList layout, the CreateNETListFromAltQualList
                        // converter and the free_ANSI_NIST_alt_qual_list release. Only the cell
                        // they come from and the info field they end up in differ.
                        segmentationQuality = (IntPtr)An2k_Utils.MarshalToStruct(segmentationQualityPointer, (typeof(IntPtr)));
                        if (!(segmentationQuality == IntPtr.Zero))
                        {
                            AN2K_AlternateQualityList alt_list =
                                (AN2K_AlternateQualityList)
                                    An2k_Utils.MarshalToStruct(segmentationQuality,
                                        typeof (AN2K_AlternateQualityList));
                            AQ_List = An2k_Utils.CreateNETListFromAltQualList(alt_list);
                            An2kdll_NetWrapper.free_ANSI_NIST_alt_qual_list(segmentationQuality);
                            Marshal.FreeHGlobal(segmentationQualityPointer);
                        }
                        else
                        {
                            Marshal.FreeHGlobal(segmentationQualityPointer);
                            AQ_List = new List<NW_AN2K_ALT_QUAL>();
                        }
                        List<NW_AN2K_ALT_QUAL> AltQ_List;
                        // The alternate quality metric list is handled exactly like the
                        // segmentation quality list above and is stored in
                        // info.alternate_quality_list.
                        alternateQualityMetric = (IntPtr)An2k_Utils.MarshalToStruct(alternateQualityMetricPointer, (typeof(IntPtr)));
                        if (!(alternateQualityMetric == IntPtr.Zero))
                        {
                            AN2K_AlternateQualityList alt_list =
                                (AN2K_AlternateQualityList)
                                    An2k_Utils.MarshalToStruct(alternateQualityMetric,
                                        typeof (AN2K_AlternateQualityList));
                            AltQ_List = An2k_Utils.CreateNETListFromAltQualList(alt_list);
                            An2kdll_NetWrapper.free_ANSI_NIST_alt_qual_list(alternateQualityMetric);
                            Marshal.FreeHGlobal(alternateQualityMetricPointer);
                        }
                        else
                        {
                            Marshal.FreeHGlobal(alternateQualityMetricPointer);
                            AltQ_List = new List<NW_AN2K_ALT_QUAL>();
                        }

                        // Each of the five list fields receives a non-null list here, either
                        // converted native data or the empty list chosen in the else branch.
                        NW_AN2K_Type14_StoredInfo info = new NW_AN2K_Type14_StoredInfo();
                        info.alternate_quality_list = AltQ_List;
                        info.amp_list = Amp_List;
                        // Each text field is read back using the same length its buffer was
                        // allocated with: 136 for the comment, 10 for the compression and 44 for
                        // the source agency.
                        info.comment = An2k_Utils.GetStringFromIntPtr(comment, 136);
                        info.finger_position_list = fingerPositionList;
                        info.h = h;
                        info.ImageCompression = An2k_Utils.GetStringFromIntPtr(imageCompression, 10);
                        info.ImageImpression = imageImpression;
                        // The pixel cell is re-read only when imageSize is positive. Otherwise
                        // pixels keeps the IntPtr.Zero assigned before the call, and the native
                        // buffer release further down is skipped. For imageSize 0, ImagePtr is
                        // null and ImageSize is stored as 0.
                        if (imageSize > 0)
                        {
                            pixels = (IntPtr) An2k_Utils.MarshalToStruct(pixelsPtr, (typeof (IntPtr)));
                            if (!(pixels == IntPtr.Zero))
                            {
                                // The pixels are copied into a new managed array of exactly
                                // imageSize bytes, so the returned info does not refer to native
                                // memory once the buffer is released below.
                                info.ImagePtr = new Byte[imageSize];
                                Marshal.Copy(pixels, info.ImagePtr, 0, imageSize);
                            }
                            else
                                info.ImagePtr = null;
                        }
                        else 
                            info.ImagePtr = null;
                        // ImageSize is stored as the native call reported it, even in the case
                        // where ImagePtr was left null because the pixel cell held zero.
                        info.ImageSize = imageSize;
                        info.NFIQ_quality_list = NFQ_List;
                        info.PixelDepth = pixelDepth;
                        info.Resolution_ppmm = resolutionPpmm;
                        info.segmentation_list = NFP_List;
                        info.segmentation_quality_list = AQ_List;
                        info.source_str = An2k_Utils.GetStringFromIntPtr(sourceAgency, 44);
                        info.w = w;

                        // The native pixel buffer is returned through free_ANSI_NIST_buffer. The
                        // cells and text buffers set up in this getter are released with
                        // FreeHGlobal, so each kind of memory goes back through its own release
                        // routine.
                        if (!(pixels.Equals(IntPtr.Zero)))
                        {
                             An2kdll_NetWrapper.free_ANSI_NIST_buffer(pixels);
                        }
                        Marshal.FreeHGlobal(pixelsPtr);
                        Marshal.FreeHGlobal(imageCompression);
                        Marshal.FreeHGlobal(sourceAgency);
                        Marshal.FreeHGlobal(comment);
                        Marshal.FreeHGlobal(finger_position_list);
                        return info;
                    }
                    else
                    {
                        // A zero RecPtr means no record has been built or assigned to this object,
                        // so there is nothing to query.
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "No info in record";
                        return null;
                    }
                }
                catch (Exception e)
                {
                    // An exception from marshalling, from Marshal.Copy or from the string helpers
                    // becomes a null result, with the exception text placed in the shared message.
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Exception in getting NW_AN2K_Type14_RECORD.info: " + e.Message;
                    return null;
                }
            }
           
        }
        
       
        /// <summary>
        /// Takes image data and builds a type-14 ANSI/NIST record held by this object.
        /// </summary>
        /// <param name="ImagePtr">A byte[] containing the raw 8-bit image pixels </param>
        /// <param name="ImageSize">length of image array. w*h == ImageSize</param>
        /// <param name="w">pixel width</param>
        /// <param name="h">pixel height</param>
        /// <param name="PixelDepth">the image pixel depth in bits (bits per pixel)</param>
        /// <param name="Resolution_ppmm">resolution (pixels per millimeter)</param>
        /// <param name="ImageCompression">Algorithm used to compress image.
        ///using NIST variable length code words to indicate the following values:
        /// None	 
        /// WSQ20	
        /// JPEGB	
        /// JPEGL	
        /// JP2	    
        /// JPEG2000
        /// PNG
        /// </param>
        /// <param name="ImageImpression">Image type as specified in ANSI/NIST-ITL/ICD-1-2000.
        ///Possible values for NIST variable length code words:
        ///0       Live-scan plain
        ///1       Live-scan rolled
        ///2       Nonlive-scan plain
        ///3       Nonlive-scan rolled
        ///4       Latent impression
        ///5       Latent tracing
        ///6       Latent photo
        ///7       Latent lift
        ///8       Live-scan swipe, use if known that sensor generated a swipe image
        ///9       Live-scan vertical roll
        ///10      Live-scan palm
        ///11      Non live-scan palm
        ///12      Latent palm impression
        ///13      Latent palm tracing
        ///14      Latent palm photo
        ///15      Latent palm lift
        /// </param>
        /// <param name="source_str"> Source Agency (CGA) field's text; maximum 255 characters;
        ///IDC is Issuing Country Code as specified in ANSI/NIST-ICD 1-2000 for Code word.
        ///Example: 1.033.OCA.Issuing state or country</param>
        /// <param name="comment"> Comment (UDF) field's text associated with this image; maximum 255 characters</param>
        /// <param name="finger_position"> Finger Position as specified in ANSI/NIST-ITL 1-2000 for the UNKNOWN codeword:
        /// Accepted values 0-16
        /// 0 -  Unknown
        /// 1 -  Right thumb
        /// 2 - Right index finger
        /// 3 - Right middle finger
        /// 4 - Right ring finger
        /// 5 - Right little finger
        /// 6 - Left thumb
        /// 7 - Left index finger
        /// 8 -  Left middle finger
        /// 9 -  Left ring finger
        ///10 - Left little finger
        ///12 -  Plain right thumb
        ///13 -  Plain left thumb
        ///14 -  Plain right four fingers
        ///15 -  Plain left four fingers
        ///16 -  Plain thumbs
        ///</param>
        /// <param name="amp_list">
        ///  ["Synchronized Amputation" UDF]
        ///
        ///  The synchronized amputation and synchronized print information to be
        ///  stored in the Type-14 amplist fields, or NULL.
        ///
        ///  Values allowed:
        ///   code 0 -  Unknown
        ///        1 -  Right thumb
        ///        2 -  Right index finger
        ///        3 -  Right middle finger
        ///        4 -  Right ring finger
        ///        5 -  Right little finger
        ///        6 -  Left thumb
        ///        7 -  Left index finger
        ///        8 -  Left middle finger
        ///        9 -  Left ring finger
        ///        10 -  Left little finger
        ///  missing 0 indicates a missing finger
        ///  present 1 indicates a normal print
        ///          2 indicates a bad print
        ///          3 indicates an amputated finger
        ///  count 0 indicates no possible prints
        ///          -1 indicates unknown print count (fingers are bad or missing > 0)
        ///          >0 indicates number of possible prints (fingers are bad or missing > 0)
        ///  type 0-6
        ///  fgp  number of the finger whose position cannot be determined
        ///  ntimi 0 or 1
        /// </param>
        /// <param name="segmentation_list"> Four Fingers Segmentation Points Min (SEG_FOUR_MIN_EXT) or NULL</param>
        /// <param name="NFIQ_quality_list"> Four Fingers or single finger Quality Metric (QUALITYFOURMIN) or NULL</param>
        /// <param name="segmentation_quality_list"> Segmentation Quality Metric (SEG_QUALITY_MIN) or NULL</param>
        /// <param name="alternate_quality_list">Segmentation Quality Alternate Metric (QUALITY_FOUR_MIN_ALT_1 – QUALITY_FOUR_MIN_ALT_5) or NULL </param>

        public int NW_image2ETFStype_14(byte[] ImagePtr, int ImageSize, int w, int h,
           byte PixelDepth, double Resolution_ppmm, string ImageCompression, int ImageImpression,
           string source_str, string comment, string finger_position, List<NW_AN2K_FING_AMP> amp_list, List<NW_AN2K_FING_SEGMENT> segmentation_list, List<NW_AN2K_FING_QUALITY> NFIQ_quality_list, List<NW_AN2K_ALT_QUAL> segmentation_quality_list, List<NW_AN2K_ALT_QUAL> alternate_quality_list)
        {
            // Builds unmanaged copies of the image and of up to five optional lists, hands them to
            // image2ETFStype_14 and, on success, stores the new record address in RecPtr. The
            // result is NW_AN2K_DLL_NO_ERROR on success; otherwise it is NW_AN2K_DLL_BAD_PARAMETER
            // or NW_AN2K_DLL_EXCEPTION, with a message in NW_AN2K_DLL_EXCEPTION_STRING.
            try
            {
                System.IntPtr imagePtr;

                // Only ImageCompression and finger_position are checked for null, before anything
                // is allocated. source_str and comment are passed to the native call as given.
                if (ImageCompression == null || finger_position == null)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Bad Image Compression or Finger Position";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }

                // A null array or a non-positive ImageSize both mean "no image", and the native
                // call then receives IntPtr.Zero and size 0. For example, Length 100 with
                // ImageSize 120 is rejected as a bad parameter, while Length 120 with ImageSize
                // 100 copies only the first 100 bytes.
                if (ImagePtr != null && ImageSize > 0)
                {
                    if (ImagePtr.Length < ImageSize)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Number Of pixels less than ImageSize";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                    }
                    // The pixels are copied into unmanaged memory because the native builder takes
                    // a raw pointer. This block is released straight after the native call, and
                    // also on every early return that follows.
                    imagePtr = Marshal.AllocHGlobal(ImageSize);
                    if (imagePtr == System.IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot allocate memory";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    Marshal.Copy(ImagePtr, 0, imagePtr, ImageSize);
                }
                else
                {
                    imagePtr = IntPtr.Zero;
                    ImageSize = 0;
                }


                // Each optional list follows one pattern. A null or empty list leaves its pointer
                // at IntPtr.Zero and gets a placeholder struct with num_fingers 0. A non-empty
                // list is converted by an An2k_Utils helper, and a converted struct whose
                // num_fingers is 0 is treated as a conversion failure.
                System.IntPtr fing_amp_list;
                fing_amp_list = IntPtr.Zero;
                AN2K_FingerAmpList fingerAmpList;
                if(amp_list != null && amp_list.Count > 0)
                {
                    fingerAmpList = An2k_Utils.CreateAmpListFromNETList(amp_list);
                    // On a conversion failure only what was set up earlier is released. At this
                    // first list that is just the image copy, since no other list exists yet.
                    if (fingerAmpList.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create amputation list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    // The converted struct is marshalled to an unmanaged pointer for the native
                    // call. Its fingers data is released later through FreeAllocatedMemForList,
                    // and the pointer itself through FreeHGlobal.
                    fing_amp_list = An2k_Utils.MarshalToPointer(fingerAmpList);
                }
                else
                {
                    // The placeholder's num_fingers of 0 is what every later release check tests,
                    // so a list that was never built is skipped when fingers data is freed.
                    fingerAmpList = new AN2K_FingerAmpList();
                    fingerAmpList.num_fingers = 0;
                }
                System.IntPtr seg_four_min_ext_list;
                seg_four_min_ext_list = IntPtr.Zero;
                AN2K_FourFingBound segFourMinExtList;
                if (segmentation_list != null && segmentation_list.Count > 0)
                {
                    segFourMinExtList = An2k_Utils.CreateSegmListFromNETList(segmentation_list);
                    if (segFourMinExtList.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        // Each later conversion failure frees the image copy and the fingers data
                        // of every list converted before it. That is why the lists are always
                        // built in the same order, and each failure branch releases one more list
                        // than the one before.
                        if(fingerAmpList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create segmentation list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    seg_four_min_ext_list = An2k_Utils.MarshalToPointer(segFourMinExtList);
                }
                else
                {
                    segFourMinExtList = new AN2K_FourFingBound();
                    segFourMinExtList.num_fingers = 0;
                }
                System.IntPtr NFIQ_fingers_list;
                NFIQ_fingers_list = IntPtr.Zero;
                AN2K_FourFingerQuality NFIQ_fingersList;
                if (NFIQ_quality_list != null && NFIQ_quality_list.Count > 0)
                {
                    // The NFIQ quality list is converted the same way; its failure branch also
                    // releases the amputation and segmentation fingers data when those lists were
                    // built.
                    NFIQ_fingersList = An2k_Utils.CreateNfiqListFromNETList(NFIQ_quality_list);
                    if (NFIQ_fingersList.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        if (fingerAmpList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                        if (segFourMinExtList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(segFourMinExtList.fingers, segFourMinExtList.num_fingers);
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create Nfiq quality list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    NFIQ_fingers_list = An2k_Utils.MarshalToPointer(NFIQ_fingersList);
                }
                else
                {
                    NFIQ_fingersList = new AN2K_FourFingerQuality();
                    NFIQ_fingersList.num_fingers = 0;
                }

                System.IntPtr segmentation_quality_pointer_list;
                segmentation_quality_pointer_list = IntPtr.Zero;
                AN2K_AlternateQualityList segmentation_quality_list_object;
                // The segmentation quality and alternate quality lists share
                // AN2K_AlternateQualityList and CreateAltQualListFromNETList, so the same
                // conversion and failure rule applies to both.
                if (segmentation_quality_list != null && segmentation_quality_list.Count > 0)
                {
                    segmentation_quality_list_object = An2k_Utils.CreateAltQualListFromNETList(segmentation_quality_list);
                    if (segmentation_quality_list_object.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        if (fingerAmpList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                        if (segFourMinExtList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(segFourMinExtList.fingers, segFourMinExtList.num_fingers);
                        if (NFIQ_fingersList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(NFIQ_fingersList.fingers, NFIQ_fingersList.num_fingers);
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create SEGMENTATION quality list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    segmentation_quality_pointer_list = An2k_Utils.MarshalToPointer(segmentation_quality_list_object);
                }
                else
                {
                    segmentation_quality_list_object = new AN2K_AlternateQualityList();
                    segmentation_quality_list_object.num_fingers = 0;
                }
                System.IntPtr alternate_quality_pointer_list;
                alternate_quality_pointer_list = IntPtr.Zero;
                AN2K_AlternateQualityList alternate_quality_list_object;
                if (alternate_quality_list != null && alternate_quality_list.Count > 0)
                {
                    // As the last list, its failure branch releases the fingers data of all four
                    // lists that may have been converted before it.
                    alternate_quality_list_object = An2k_Utils.CreateAltQualListFromNETList(alternate_quality_list);
                    if (alternate_quality_list_object.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        if (fingerAmpList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                        if (segFourMinExtList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(segFourMinExtList.fingers, segFourMinExtList.num_fingers);
                        if (NFIQ_fingersList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(NFIQ_fingersList.fingers, NFIQ_fingersList.num_fingers);
                        if (segmentation_quality_list_object.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(segmentation_quality_list_object.fingers, segmentation_quality_list_object.num_fingers);
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create ALTERNATE quality list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    alternate_quality_pointer_list = An2k_Utils.MarshalToPointer(alternate_quality_list_object);
                }
                else
                {
                    alternate_quality_list_object = new AN2K_AlternateQualityList();
                    alternate_quality_list_object.num_fingers = 0;
                }
                IntPtr recPtr;

                 // recPtr is an out slot one pointer wide. The native builder writes the address
                 // of the record it creates into this slot.
                 recPtr= Marshal.AllocHGlobal(IntPtr.Size);
                 int ret;
                ret = An2kdll_NetWrapper.image2ETFStype_14(recPtr,
                    imagePtr,
                    ImageSize,
                    w,
                    h,
                    PixelDepth,
                    Resolution_ppmm,
                    ImageCompression,
                    ImageImpression,
                    source_str,
                    comment,
                    finger_position,
                    fing_amp_list,
                    seg_four_min_ext_list,
                    NFIQ_fingers_list,
                    segmentation_quality_pointer_list,
                    alternate_quality_pointer_list
                );
                // Release runs before the native result is checked, so success and failure alike
                // free the image copy, the fingers data of each converted list and each list
                // pointer.
                if (!(imagePtr.Equals(IntPtr.Zero)))
                {
                    Marshal.FreeHGlobal(imagePtr);
                }
                if (fingerAmpList.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                if (segFourMinExtList.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(segFourMinExtList.fingers, segFourMinExtList.num_fingers);
                if (NFIQ_fingersList.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(NFIQ_fingersList.fingers, NFIQ_fingersList.num_fingers);
                if (segmentation_quality_list_object.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(segmentation_quality_list_object.fingers, segmentation_quality_list_object.num_fingers);
                if (alternate_quality_list_object.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(alternate_quality_list_object.fingers, alternate_quality_list_object.num_fingers);
                // FreeHGlobal is called for all five list pointers, including those left at
                // IntPtr.Zero for lists that were not supplied, because Marshal.FreeHGlobal does
                // nothing for IntPtr.Zero.
                Marshal.FreeHGlobal(fing_amp_list);
                Marshal.FreeHGlobal(seg_four_min_ext_list);
                Marshal.FreeHGlobal(NFIQ_fingers_list);
                Marshal.FreeHGlobal(segmentation_quality_pointer_list);
                Marshal.FreeHGlobal(alternate_quality_pointer_list);
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level image2ETFStype_14 function";
                    // On a native error the out slot is still released and RecPtr is not assigned,
                    // so it keeps whatever it held before the call.
                    Marshal.FreeHGlobal(recPtr);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }
                // The record address is copied out of the slot before the slot is released. From
                // here on, RecPtr is the record that Info and the update methods work on.
                RecPtr = Marshal.ReadIntPtr(recPtr);
                Marshal.FreeHGlobal(recPtr);
                

                // A success code that comes with a zero address is still reported as an exception,
                // and RecPtr is left at zero.
                if (RecPtr == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level MarshalToStruct function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }
            }
            catch (Exception e)
            {
                // Any exception during conversion, copying or the native call becomes
                // NW_AN2K_DLL_EXCEPTION, with the exception text placed in the shared message.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_image2ETFStype_14: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }

        /// <summary>
        /// Updates a type-14/15 ANSI/NIST record with a new image scale units.
        /// </summary>
        /// <param name="NewScale"> New scale units:
        ///                          1 pixels per inch
        ///                          2 pixels per centimeter</param>
        public int NW_UpdateType1415ScaleUnits(int NewScale)
        {
            // Passes RecPtr and NewScale straight to UpdateType1415ScaleUnits, so the record
            // RecPtr refers to is changed in place and nothing new is stored back. Any non-zero
            // result is reported with a fixed message rather than the native code.
            try
            {
                int ret = 0;

                ret = (An2kdll_NetWrapper.UpdateType1415ScaleUnits(RecPtr, NewScale));
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level UpdateType1415ScaleUnits function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "UpdateType1415ScaleUnits: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }

        /// <summary>
        /// Takes image data and updates this type-14 ANSI/NIST record with the parameters specified to the function
        /// </summary>
        /// <param name="ImagePtr">A byte[] containing the raw 8-bit image pixels </param>
        /// <param name="ImageSize">length of image array. w*h == ImageSize</param>
        /// <param name="w">pixel width</param>
        /// <param name="h">pixel height</param>
        /// <param name="Resolution_ppmm">resolution (pixels per millimeter)</param>
        /// <param name="amp_list"> Synchronized amputation list or NULL</param>
        /// <param name="segmentation_list"> Four Fingers Segmentation Points Min (SEG_FOUR_MIN_EXT) or NULL</param>
        /// <param name="NFIQ_quality_list"> Four Fingers or single finger Quality Metric (QUALITYFOURMIN) or NULL</param>
        /// <param name="segmentation_quality_list"> Segmentation Quality Metric (SEG_QUALITY_MIN) or NULL</param>
        /// <param name="alternate_quality_list">Segmentation Quality Alternate Metric (QUALITY_FOUR_MIN_ALT_1 – QUALITY_FOUR_MIN_ALT_5) or NULL </param>
        
        public int NW_UpdateETFStype_14(byte[] ImagePtr, int ImageSize, int w, int h,
           double Resolution_ppmm, List<NW_AN2K_FING_AMP> amp_list, List<NW_AN2K_FING_SEGMENT> segmentation_list, List<NW_AN2K_FING_QUALITY> NFIQ_quality_list, List<NW_AN2K_ALT_QUAL> segmentation_quality_list, List<NW_AN2K_ALT_QUAL> alternate_quality_list)
        {
            // Follows the same conversion, release and failure steps as NW_image2ETFStype_14. The
            // difference is that it passes the existing RecPtr instead of an out slot, so the
            // record is modified in place and RecPtr keeps its value.
            try
            {
                System.IntPtr imagePtr = IntPtr.Zero;
                int ret = 0;

                // As in the build method, a null array or non-positive ImageSize sends IntPtr.Zero
                // and size 0, and an array shorter than ImageSize is rejected. For example, Length
                // 50 with ImageSize 64 returns NW_AN2K_DLL_BAD_PARAMETER.
                if (ImagePtr != null && ImageSize > 0)
                {
                    if (ImagePtr.Length < ImageSize)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Number Of pixels less than ImageSize";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                    }
                    imagePtr = Marshal.AllocHGlobal(ImageSize);
                    if (imagePtr == System.IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot allocate memory";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    Marshal.Copy(ImagePtr, 0, imagePtr, ImageSize);
                }
                else
                {
                    imagePtr = IntPtr.Zero;
                    ImageSize = 0;
                }


                System.IntPtr fing_amp_list = IntPtr.Zero;
                // Here each placeholder struct is created first with num_fingers 0 and replaced
                // only when a non-empty list is supplied. This gives the same release behaviour as
                // the if/else form in the build method.
                AN2K_FingerAmpList fingerAmpList = new AN2K_FingerAmpList();
                fingerAmpList.num_fingers = 0;
                if (amp_list != null && amp_list.Count > 0)
                {
                    fingerAmpList = An2k_Utils.CreateAmpListFromNETList(amp_list);
                    if (fingerAmpList.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create amputation list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    fing_amp_list = An2k_Utils.MarshalToPointer(fingerAmpList);
                }
  
                System.IntPtr seg_four_min_ext_list = IntPtr.Zero;
                AN2K_FourFingBound segFourMinExtList = new AN2K_FourFingBound();
                segFourMinExtList.num_fingers = 0;
                if (segmentation_list != null && segmentation_list.Count > 0)
                {
                    // A segmentation conversion failure frees the image copy and, when one was
                    // built, the amputation fingers data.
                    segFourMinExtList = An2k_Utils.CreateSegmListFromNETList(segmentation_list);
                    if (segFourMinExtList.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        if (fingerAmpList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create segmentation list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    seg_four_min_ext_list = An2k_Utils.MarshalToPointer(segFourMinExtList);
                }
               

                System.IntPtr NFIQ_fingers_list = IntPtr.Zero;
                AN2K_FourFingerQuality NFIQ_fingersList = new AN2K_FourFingerQuality();
                NFIQ_fingersList.num_fingers = 0;
                if (NFIQ_quality_list != null && NFIQ_quality_list.Count > 0)
                {
                    // An NFIQ conversion failure frees the image copy plus the amputation and
                    // segmentation fingers data that exist at that point.
                    NFIQ_fingersList = An2k_Utils.CreateNfiqListFromNETList(NFIQ_quality_list);
                    if (NFIQ_fingersList.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        if (fingerAmpList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                        if (segFourMinExtList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(segFourMinExtList.fingers, segFourMinExtList.num_fingers);
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create Nfiq quality list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    NFIQ_fingers_list = An2k_Utils.MarshalToPointer(NFIQ_fingersList);
                }
  
                System.IntPtr segmentation_quality_pointer_list = IntPtr.Zero;
                AN2K_AlternateQualityList segmentation_quality_list_object = new AN2K_AlternateQualityList();
                segmentation_quality_list_object.num_fingers = 0;
                if (segmentation_quality_list != null && segmentation_quality_list.Count > 0)
                {
                    // Segmentation quality uses the alternate-quality converter, as in the build
                    // method, and its failure branch releases the three lists converted before it.
                    segmentation_quality_list_object = An2k_Utils.CreateAltQualListFromNETList(segmentation_quality_list);
                    if (segmentation_quality_list_object.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        if (fingerAmpList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                        if (segFourMinExtList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(segFourMinExtList.fingers, segFourMinExtList.num_fingers);
                        if (NFIQ_fingersList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(NFIQ_fingersList.fingers, NFIQ_fingersList.num_fingers);
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create SEGMENTATION quality list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    segmentation_quality_pointer_list = An2k_Utils.MarshalToPointer(segmentation_quality_list_object);
                }
      
                System.IntPtr alternate_quality_pointer_list = IntPtr.Zero;
                AN2K_AlternateQualityList alternate_quality_list_object = new AN2K_AlternateQualityList();
                alternate_quality_list_object.num_fingers = 0;
                if (alternate_quality_list != null && alternate_quality_list.Count > 0)
                {
                    // The last list's failure branch releases the fingers data of all four earlier
                    // lists that were built.
                    alternate_quality_list_object = An2k_Utils.CreateAltQualListFromNETList(alternate_quality_list);
                    if (alternate_quality_list_object.num_fingers == 0)
                    {
                        if (!(imagePtr.Equals(IntPtr.Zero)))
                        {
                            Marshal.FreeHGlobal(imagePtr);
                        }
                        if (fingerAmpList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                        if (segFourMinExtList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(segFourMinExtList.fingers, segFourMinExtList.num_fingers);
                        if (NFIQ_fingersList.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(NFIQ_fingersList.fingers, NFIQ_fingersList.num_fingers);
                        if (segmentation_quality_list_object.num_fingers > 0)
                            An2k_Utils.FreeAllocatedMemForList(segmentation_quality_list_object.fingers, segmentation_quality_list_object.num_fingers);
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create ALTERNATE quality list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    alternate_quality_pointer_list = An2k_Utils.MarshalToPointer(alternate_quality_list_object);
                }

                // Compared with the build call, no pixel depth, compression, impression, text or
                // finger position is passed; only the image, its size and dimensions, the
                // resolution and the five list pointers go to the native update.
                ret = An2kdll_NetWrapper.UpdateETFStype_14(RecPtr,
                    imagePtr,
                    ImageSize,
                    w,
                    h,
                    Resolution_ppmm,
                    fing_amp_list,
                    seg_four_min_ext_list,
                    NFIQ_fingers_list,
                    segmentation_quality_pointer_list,
                    alternate_quality_pointer_list
                );
                // As in the build method, release happens before the result is checked, so both
                // outcomes free the image copy, the fingers data of each list and each list
                // pointer, including the IntPtr.Zero ones.
                if (!(imagePtr.Equals(IntPtr.Zero)))
                {
                    Marshal.FreeHGlobal(imagePtr);
                }
                if (fingerAmpList.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(fingerAmpList.fingers, fingerAmpList.num_fingers);
                if (segFourMinExtList.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(segFourMinExtList.fingers, segFourMinExtList.num_fingers);
                if (NFIQ_fingersList.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(NFIQ_fingersList.fingers, NFIQ_fingersList.num_fingers);
                if (segmentation_quality_list_object.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(segmentation_quality_list_object.fingers, segmentation_quality_list_object.num_fingers);
                if (alternate_quality_list_object.num_fingers > 0)
                    An2k_Utils.FreeAllocatedMemForList(alternate_quality_list_object.fingers, alternate_quality_list_object.num_fingers);
                Marshal.FreeHGlobal(fing_amp_list);
                Marshal.FreeHGlobal(seg_four_min_ext_list);
                Marshal.FreeHGlobal(NFIQ_fingers_list);
                Marshal.FreeHGlobal(segmentation_quality_pointer_list);
                Marshal.FreeHGlobal(alternate_quality_pointer_list);
                // On failure RecPtr is left as it was, and the message names the native function
                // but not the code it returned.
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level UpdateETFStype_14 function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }
            }
            catch (Exception e)
            {
                // Exceptions become NW_AN2K_DLL_EXCEPTION, with the exception text in the shared
                // message.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_image2ETFStype_14: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }
    }
}
