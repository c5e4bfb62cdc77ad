/*
 * Defines the managed side of an ANSI/NIST record API. Most of it is groups of public static
 * constants: result codes, versions, compression names, impression codes, finger and palm
 * positions, and record type numbers. Small mutable holder classes pair a finger or palm id with
 * bounds, quality or an amputation code. NW_AN2K_RECORD wraps a native record pointer, and
 * NW_AN2K_Type14_StoredInfo is a plain bag of fields for Type-14 image data. NW_AN2K_RECORD is the
 * only type here that touches native memory: it reads fields through Marshal.PtrToStructure and
 * frees its pointer through An2kdll_NetWrapper.free_ANSI_NIST_record in its finalizer. Its
 * failures are written to the shared static NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING before
 * being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using An2k_Net_Wrapper_Utilities;

namespace AN2K_NET_WRAPPER
{
    /// <summary>
    /// Result codes are plain ints: 0 is success, the failures listed are negative, and
    /// NW_AN2K_DLL_EXCEPTION is the positive 255. These fields are static and not readonly, so any
    /// code can reassign a value at run time for the whole process.
    /// </summary>
    public class NW_AN2K_ERRORS
    {
        public static int NW_AN2K_DLL_NO_ERROR = 0; //No Error occurred
        public static int NW_AN2K_DLL_BAD_PARAMETER = -1;  //Bad Parameter was passed to the  Function
        public static int NW_AN2K_DLL_MEMORY = -2; //Memory Error occurred
        /// <summary>
        /// Shares the value -3 with NW_AN2K_DLL_FIELD_NOT_FOUND, so a caller comparing a result
        /// against -3 cannot tell a missing record from a missing field.
        /// </summary>
        public static int NW_AN2K_DLL_RECORD_NOT_FOUND = -3; //Record does not exist or not found
        public static int NW_AN2K_DLL_FIELD_NOT_FOUND = -3;  //Field does not exist or not found
        public static int NW_AN2K_DLL_GENERIC = -4;	// Failure occurred copying data	
        public static int NW_AN2K_DLL_EXCEPTION = 255; //Not a clean exception.  Terminate NW Dll calling function

        /// <summary>
        /// Holds the last message set by NW_AN2K_RECORD, prefixed with the member that failed, for
        /// example "NW_AN2K_RECORD type get: " followed by the exception text. It is one static
        /// slot shared by all instances and threads, so a later failure overwrites an earlier
        /// message.
        /// </summary>
        public static String NW_AN2K_DLL_EXCEPTION_STRING;
    }

    /// <summary>
    /// Each version is stored as its digits without the leading zero, so NW_VERSION_0300 holds 300.
    /// </summary>
    public class NW_AN2K_VERSIONS
    {
        public static int NW_VERSION_0200 = 200;
        public static int NW_VERSION_0300 = 300;
        public static int NW_VERSION_0400 = 400;

    }

    /// <summary>
    /// 8 is the only pixel depth defined in this group.
    /// </summary>
    public class NW_AN2K_PIXEL_DEPTH_DEFINITIONS
    {
        public static int NW_PIXEL_DEPTH_8BPP = 8;
    }

    /// <summary>
    /// Compression values come in pairs of a text name and a single-digit string, running from "0"
    /// for NONE to "6" for PNG. Nothing in this group converts one form into the other.
    /// </summary>
    public class NW_AN2K_COMP_ALGORITHMS
    {
        public static string NW_COMP_NONE = "NONE";
        public static string NW_BIN_COMP_NONE = "0";
        public static string NW_COMP_WSQ = "WSQ20";
        public static string NW_BIN_COMP_WSQ = "1";
        public static string NW_COMP_JPEGB = "JPEGB";
        public static string NW_BIN_COMP_JPEGB = "2";
        public static string NW_COMP_JPEGL = "JPEGL";
        public static string NW_BIN_COMP_JPEGL = "3";
        public static string NW_JPG2K_COMP = "JP2";
        public static string NW_BIN_COMP_JPEG2K = "4";
        public static string NW_JPG2KL_COMP = "JP2L";
        public static string NW_BIN_COMP_JPEG2KL = "5";
        public static string NW_PNG_COMP = "PNG";
        public static string NW_BIN_COMP_PNG = "6";
    }

    /// <summary>
    /// Impression codes run from 0 to 7. The first four split live and non-live scans into plain
    /// and rolled; the last four cover latent sources.
    /// </summary>
    public class NW_AN2K_IMPRESSION_CODES
    {
        public static int NW_ETFS_14_LIVE_SCAN_PLAN = 0; //live scan plain fingerprint
        public static int NW_ETFS_14_LIVE_SCAN_ROLLED = 1; //live scan rolled fingerprint
        public static int NW_ETFS_14_NON_LIVE_SCAN_PLAN = 2; //non-live scan plain fingerprint
        public static int NW_ETFS_14_NON_LIVE_SCAN_ROLLED = 3; //non-live scan rolled fingerprint
        public static int NW_ETFS_14_LATENT_IMPRESSION = 4;	// taken from an existing latent finger impression 
        public static int NW_ETFS_14_LATENT_TRACING = 5;	//	taken from  anexisting latent fingerprint impression after processing thru tracing paper
        public static int NW_ETFS_14_LATENT_PHOTO = 6;	// taken from an existing photograph containing fingerprints
        public static int NW_ETFS_14_LATENT_LIFT = 7;	// taken from a physical lift of a latent fingerprint.. i.e. lifted with tape or similar physical medium
    }

    /// <summary>
    /// Finger positions are kept as decimal strings rather than ints. This matches the string
    /// FingerPosition parameter of image2ETFStype_14, so they can be passed to it directly.
    /// </summary>
    public class NW_AN2K_FINGER_POSITIONS
    {
        public static string NW_ETFS_14_FGP_UNKNOWN = "0";
        public static string NW_ETFS_14_FGP_RIGHT_THUMB = "1";
        public static string NW_ETFS_14_FGP_RIGHT_INDEX = "2";
        public static string NW_ETFS_14_FGP_RIGHT_MIDDLE = "3";
        public static string NW_ETFS_14_FGP_RIGHT_RING = "4";
        public static string NW_ETFS_14_FGP_RIGHT_LITTLE = "5";
        public static string NW_ETFS_14_FGP_LEFT_THUMB = "6";
        public static string NW_ETFS_14_FGP_LEFT_INDEX = "7";
        public static string NW_ETFS_14_FGP_LEFT_MIDDLE = "8";
        public static string NW_ETFS_14_FGP_LEFT_RING = "9";
        public static string NW_ETFS_14_FGP_LEFT_LITTLE = "10";
        public static string NW_ETFS_14_FGP_PLAIN_RIGHT_THUMB = "11";
        public static string NW_ETFS_14_FGP_PLAIN_LEFT_THUMB = "12";
        public static string NW_ETFS_14_FGP_RIGHT_4_FING = "13";
        public static string NW_ETFS_14_FGP_LEFT_4_FING = "14";
        public static string NW_ETFS_14_FGP_2_THUMBS = "15";
    }

    /// <summary>
    /// Palm positions continue the numbering from "20" to "36". Like finger positions they are
    /// strings, matching the string PalmPosition parameter of image2ETFStype_15.
    /// </summary>
    public class NW_AN2K_PALM_POSITIONS
    {
        public static string NW_ETFS_15_PLP_UNKNOWN = "20";
        public static string NW_ETFS_15_PLP_RIGTH_FULL_PALM = "21";
        public static string NW_ETFS_15_PLP_RIGHT_WRITER_PALM = "22";
        public static string NW_ETFS_15_PLP_LEFT_FULL_PALM = "23";
        public static string NW_ETFS_15_PLP_LEFT_WRITER_PALM = "24";
        public static string NW_ETFS_15_PLP_RIGTH_LOWER_PALM = "25";
        public static string NW_ETFS_15_PLP_RIGHT_UPPER_PALM = "26";
        public static string NW_ETFS_15_PLP_LEFT_LOWER_PALM = "27";
        public static string NW_ETFS_15_PLP_LEFT_UPPER_PALM = "28";
        public static string NW_ETFS_15_PLP_RIGHT_OTHER = "29";
        public static string NW_ETFS_15_PLP_LEFT_OTHER = "30";
        public static string NW_ETFS_15_PLP_RIGHT_INTERDIGITAL = "31";	// Not in the converted list.
        public static string NW_ETFS_15_PLP_RIGHT_THENAR = "32";		// Not in the converted list.
        public static string NW_ETFS_15_PLP_RIGHT_HYPOTHENAR = "33";	// Not in the converted list.
        public static string NW_ETFS_15_PLP_LEFT_INTERDIGITAL = "34";	// Not in the converted list.
        public static string NW_ETFS_15_PLP_LEFT_THENAR = "35";		// Not in the converted list.
        public static string NW_ETFS_15_PLP_LEFT_HYPOTHENAR = "36";	// Not in the converted list.
    }

    public class NW_AN2K_AMPUTATION_CODES
    {
        public static string NW_AMPUTATION = "XX";
        public static string NW_UNABLE_TO_PRINT = "UP";
        // The rest are defined using the fingers above, 
        // ex. NW_ETFS_14_FGP_LEFT_RING comes out to 09 and
        // would appear "AM09=..." in the Amputation list.
    }

    /// <summary>
    /// Only two values fall within these bounds: 0 and 1.
    /// </summary>
    public class NW_AN2K_TYPE_4_RESOLUTION_PARAMETERS
    {
        public static int NW_ETFS_TYPE4_MAX_RES_VAL = 1;
        public static int NW_ETFS_TYPE4_MIN_RES_VAL = 0;
    }

    /// <summary>
    /// Record type numbers are ints, and the list jumps from 17 to 99. NW_AN2K_RECORD.type is a
    /// uint, so comparing one of these ints with it widens both operands to long.
    /// </summary>
    public class NW_AN2K_AN2007_RECORDS
    {
        public static int NW_TYPE_1_ID = 1;		/* Logical Transaction record */
        public static int NW_TYPE_2_ID = 2;		/* User-defined Descriptive Text record */
        public static int NW_TYPE_3_ID = 3;		/* Low-Resolution Grayscale Fingerprint Image record */
        public static int NW_TYPE_4_ID = 4;		/* High-Resolution Grayscale Fingerprint Image record */
        public static int NW_TYPE_5_ID = 5;		/* Low-Resolution Binary Fingerprint Image record */
        public static int NW_TYPE_6_ID = 6;		/* High-Resolution Binary Fingerprint Image record */
        public static int NW_TYPE_7_ID = 7;		/* User-defined Image record */
        public static int NW_TYPE_8_ID = 8;		/* Signature Image record */
        public static int NW_TYPE_9_ID = 9;		/* Minutiae Data record */
        public static int NW_TYPE_10_ID = 10;	/* High-Resolution Grayscale Facial Image record */
        public static int NW_TYPE_11_ID = 11;	/* General-purpose Variable-resolution Grayscale Image record */
        public static int NW_TYPE_12_ID = 12;	/* General-purpose Variable-resolution Binary Image record */

        public static int NW_TYPE_13_ID = 13;	/* EBTS: Variable-resolution Latent image Record */
        public static int NW_TYPE_14_ID = 14;	/* EBTS: Variable-resolution Fingerprint Image Record */
        public static int NW_TYPE_15_ID = 15;	/* EBTS: Variable-resolution Palmprint Image Record */

        public static int NW_TYPE_16_ID = 16;	/* Reserved for future use
                           (revision-specific, user-defined variable-resolution
                            8-bit or 24-bit unsigned integer binary data) */
        public static int NW_TYPE_17_ID = 17;	/* EBTS: Iris Image Record */

        public static int NW_TYPE_99_ID = 99;	/* CBEFF Biometrics Data Block record */
    }

    /// <summary>
    /// Mutable holder for one finger's bounding box and its identifier. Values are stored as given,
    /// with no check that left &lt;= right or top &lt;= bottom, and each bound is limited to the
    /// short range -32768..32767.
    /// </summary>
    public class NW_AN2K_FING_SEGMENT
    {
        private short b_left;
        private short b_right;
        private short b_top;
        private short b_bottom;
        private string Identifier;

        /// <summary>
        /// Arguments arrive in the order left, right, top, bottom. All four bounds share one type,
        /// so swapping two of them still compiles.
        /// </summary>
        public NW_AN2K_FING_SEGMENT(string in_fing_id, short in_left_bound, short in_right_bound, short in_top_bound, short in_bottom_bound)
        {
            Identifier = in_fing_id;
            b_left = in_left_bound;
            b_right = in_right_bound;
            b_top = in_top_bound;
            b_bottom = in_bottom_bound;
        }

        public string fing_id
        {
            set
            {
                Identifier = value;
            }
            get
            {
                return Identifier;
            }
        }

        public short left_bound
        {
            set
            {
                b_left = value;
            }
            get
            {
                return b_left;
            }
        }

        public short right_bound
        {
            set
            {
                b_right = value;
            }
            get
            {
                return b_right;
            }
        }

        public short top_bound
        {
            set
            {
                b_top = value;
            }
            get
            {
                return b_top;
            }
        }

        public short bottom_bound
        {
            set
            {
                b_bottom = value;
            }
            get
            {
                return b_bottom;
            }
        }
    }

    /// <summary>
    /// Pairs a finger id with a one-byte quality, so the quality can range from 0 to 255; nothing
    /// narrows that range further.
    /// </summary>
    public class NW_AN2K_FING_QUALITY
    {
        private string Identifier;
        private byte NFIQ_quality;

        public NW_AN2K_FING_QUALITY(string in_fing_id, byte in_quality)
        {
            Identifier = in_fing_id;
            NFIQ_quality = in_quality;
        }

        public string fing_id
        {
            set
            {
                Identifier = value;
            }

            get
            {
                return Identifier;
            }
        }

        public byte quality
        {
            set
            {
                NFIQ_quality = value;
            }

            get
            {
                return NFIQ_quality;
            }
        }
    }

    /// <summary>
    /// Pairs a finger id with an amputation code string such as
    /// NW_AN2K_AMPUTATION_CODES.NW_AMPUTATION. Both values are stored unchecked and may be null.
    /// </summary>
    public class NW_AN2K_FING_AMP
    {
        private string Identifier;
        private string AmputationCode;

        public NW_AN2K_FING_AMP(string in_fing_id, string in_AmpCode)
        {
            Identifier = in_fing_id;
            AmputationCode = in_AmpCode;
        }

        public string fing_id
        {
            set
            {
                Identifier = value;
            }
            get
            {
                return Identifier;
            }
        }

        public string amp_code
        {
            set
            {
                AmputationCode = value;
            }
            get
            {
                return AmputationCode;
            }
        }
    }

    /// <summary>
    /// Holds a byte quality (0..255) and UInt16 vendor and algorithm ids (0..65535 each). It has
    /// the same shape as NW_AN2K_PALM_QUAL apart from the name of the id property.
    /// </summary>
    public class NW_AN2K_ALT_QUAL
    {
        private string Identifier;
        private byte ALT_quality;
        private UInt16 Vendor;
        private UInt16 Algorithm;

        /// <summary>
        /// Argument order is id, quality, vendor, algorithm. Vendor and algorithm are both UInt16,
        /// so swapping them still compiles.
        /// </summary>
        public NW_AN2K_ALT_QUAL(string in_fing_id, byte in_quality, UInt16 in_Vendor_ID, UInt16 in_Algorithm_ID)
        {
            Identifier = in_fing_id;
            ALT_quality = in_quality;
            Vendor = in_Vendor_ID;
            Algorithm = in_Algorithm_ID;
        }

        public string fing_id
        {
            set
            {
                Identifier = value;
            }
            get
            {
                return Identifier;
            }
        }

        public byte quality
        {
            set
            {
                ALT_quality = value;
            }

            get
            {
                return ALT_quality;
            }
        }

        public UInt16 Vendor_ID
        {
            set
            {
                Vendor = value;
            }
            get
            {
                return Vendor;
            }
        }

        public UInt16 Algorithm_ID
        {
            set
            {
                Algorithm = value;
            }
            get
            {
                return Algorithm;
            }
        }
    }

    /// <summary>
    /// Has the same fields as NW_AN2K_ALT_QUAL but exposes the id as PalmID. The two are separate
    /// types, so an instance of one cannot go into a list of the other.
    /// </summary>
    public class NW_AN2K_PALM_QUAL
    {
        private string Identifier;
        private byte Palm_quality;
        private UInt16 Vendor;
        private UInt16 Algorithm;

        public NW_AN2K_PALM_QUAL(string in_PalmID, byte in_quality, UInt16 in_Vendor_ID, UInt16 in_Algorithm_ID)
        {
            Identifier = in_PalmID;
            Palm_quality = in_quality;
            Vendor = in_Vendor_ID;
            Algorithm = in_Algorithm_ID;
        }

        public string PalmID
        {
            set
            {
                Identifier = value;
            }

            get
            {
                return Identifier;
            }
        }

        public byte quality
        {
            set
            {
                Palm_quality = value;
            }

            get
            {
                return Palm_quality;
            }
        }

        public UInt16 Vendor_ID
        {
            set
            {
                Vendor = value;
            }

            get
            {
                return Vendor;
            }
        }

        public UInt16 Algorithm_ID
        {
            set
            {
                Algorithm = value;
            }

            get
            {
                return Algorithm;
            }
        }
    }

    /// <summary>
    /// Wraps a pointer to a native record. The pointer lives in the protected field Ptr behind the
    /// RecPtr property, so subclasses can read or replace it directly.
    /// </summary>
    public class NW_AN2K_RECORD
    {
        protected IntPtr Ptr;

        /// <summary>
        /// Starts with a zero pointer, so type and num_fields return 0 until RecPtr is set.
        /// </summary>
        public NW_AN2K_RECORD()
        {
            try
            {
                RecPtr = IntPtr.Zero;
            }
            catch (Exception ex)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_RECORD(): " + ex.Message;
                throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            }
        }

        /// <summary>
        /// Adopts an existing native record, and this instance's finalizer later frees it. The
        /// caller therefore hands over ownership and must not free the same pointer itself. Any
        /// exception raised in this body is caught and discarded, leaving the object constructed.
        /// </summary>
        public NW_AN2K_RECORD(IntPtr Rec)
        {
            try
            {
                if (RecPtr != IntPtr.Zero)
                {
                    An2kdll_NetWrapper.free_ANSI_NIST_record(RecPtr);
                }
                RecPtr = Rec;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread at an unpredictable time and frees the
        /// native record only when the pointer is non-zero. It swallows exceptions because an
        /// exception escaping a finalizer would end the process.
        /// </summary>
        ~NW_AN2K_RECORD()
        {
            try
            {
                if (RecPtr != IntPtr.Zero)
                {
                    An2kdll_NetWrapper.free_ANSI_NIST_record(RecPtr);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each read copies the whole native struct into a managed AN2K_Record through
        /// Marshal.PtrToStructure and returns one field. With a zero pointer it returns 0 without
        /// touching native memory.
        /// </summary>
        public uint type
        {
            get
            {
                try
                {
                    AN2K_Record temp;
                    if (RecPtr != IntPtr.Zero)
                    {
                        temp = (AN2K_Record)Marshal.PtrToStructure(RecPtr, typeof(AN2K_Record));
                        return temp.type;
                    }
                    return 0;

                }
                catch (Exception ex)
                {
                    // The message is saved to the shared static string and then thrown as a new
                    // plain Exception. The original exception type and stack trace are not carried
                    // along.
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_RECORD type get: " + ex.Message;
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }
            }
        }

        /// <summary>
        /// Uses the same copy-and-read path as type, so reading both properties copies the native
        /// struct twice.
        /// </summary>
        public int num_fields
        {
            get
            {
                try
                {
                    AN2K_Record temp;
                    if (RecPtr != IntPtr.Zero)
                    {
                        temp = (AN2K_Record)Marshal.PtrToStructure(RecPtr, typeof(AN2K_Record));
                        return temp.num_fields;
                    }
                    return 0;
                }

                catch (Exception ex)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_RECORD num_fields get: " + ex.Message;
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }
            }
        }

        /// <summary>
        /// Setting RecPtr does not free the previous pointer, so a replaced non-zero value stays
        /// with whoever else holds it. The finalizer frees only the value present at collection
        /// time.
        /// </summary>
        public IntPtr RecPtr
        {
            get
            {
                return Ptr;
            }

            set
            {
                Ptr = value;
            }
        }

    }

    /// <summary>
    /// Plain field bag for one Type-14 image and its metadata. ImageSize is a separate field and is
    /// not derived from ImagePtr.Length.
    /// </summary>
    public class NW_AN2K_Type14_StoredInfo
    {
        public byte[] ImagePtr;
        public int ImageSize;
        public int w;
        public int h;
        public int PixelDepth;
        /// <summary>
        /// A double, matching the double resolution parameters of image2ETFStype_14 and
        /// Get_EFTStype14_Info.
        /// </summary>
        public Double Resolution_ppmm;
        public string ImageCompression;
        public int ImageImpression;
        public string source_str;
        public string comment;
        public List<string> finger_position_list;
        public List<NW_AN2K_FING_AMP> amp_list;
        public List<NW_AN2K_FING_SEGMENT> segmentation_list;
        public List<NW_AN2K_FING_QUALITY> NFIQ_quality_list;
        public List<NW_AN2K_ALT_QUAL> segmentation_quality_list;
        public List<NW_AN2K_ALT_QUAL> alternate_quality_list;

        /// <summary>
        /// Only finger_position_list is created here; the other five lists stay null until
        /// assigned. The 6 is an initial capacity, not a count, so the list starts empty and grows
        /// past six entries if needed.
        /// </summary>
        public NW_AN2K_Type14_StoredInfo()
        {
            finger_position_list = new List<string>(6);
        }
    }
}
