/*
 * Defines the managed side of ANSI/NIST 2011 record fields: constant tables for encodings,
 * monitoring modes, impression types, positions, segment codes, acquisition profiles and
 * compression codes, plus classes that carry a date, a GMT time and application profiles. The
 * field classes convert to and from the An2k2011_*Struct types that the native calls in
 * An2k2011_NetWrapper take by ref or as arrays, through ToCStruct, FromCStruct and the array
 * helpers. The Parse methods fill a date or time from a fixed-position digit string. They report
 * status as NW_AN2K_ERRORS codes instead of throwing, and keep exception text in a shared static
 * string.
 */
using System;
using System.Text;
using An2k_2011_Net_Wrapper_Utilities;
using An2k_Net_Wrapper_Utilities;
using AN2K_NET_WRAPPER;

namespace An2k_2011_NetWrapper
{
    #region AN2K 2011 Approved Table Definitions
    /// <summary>
    /// Character-encoding index and name pairs; an index and its matching name go together as the
    /// CharEncIndex and CharEncName arguments of GB_AN2011_CreateAnsiNistStruct. No constant here
    /// has index 1.
    /// </summary>
    public class An2k2011_Table4
    {
        //Character Encoding Definitions
        public const int CHAR_ENCODING_INDEX_ASCII = 0;
        public const int CHAR_ENCODING_INDEX_UTF_16 = 2;
        public const int CHAR_ENCODING_INDEX_UTF_8 = 3;
        public const int CHAR_ENCODING_INDEX_UTF_32 = 4;

        public const string CHAR_ENCODING_NAME_ASCII = "ASCII";
        public const string CHAR_ENCODING_NAME_UTF_16 = "UTF-16";
        public const string CHAR_ENCODING_NAME_UTF_8 = "UTF-8";
        public const string CHAR_ENCODING_NAME_UTF_32 = "UTF-32";
    }

    /// <summary>
    /// Monitoring modes are text, not numeric codes, matching the string deviceMonitoringMode
    /// argument of the Type-14 and Type-15 create calls.
    /// </summary>
    public class An2k2011_Table5
    {
        //Device Monitoring Mode Definitions
        public const string DMM_CONTROLLED = "CONTROLLED";

        public const string DMM_ASSISTED = "ASSISTED";

        public const string DMM_OBSERVED = "OBSERVED";

        public const string DMM_UNATTENDED = "UNATTENDED";

        public const string DMM_UNKNOWN = "UNKNOWN";
    }

    /// <summary>
    /// Impression type codes are not grouped by value. For example, FRIT_LS_VERT_SWIPE_PLAIN = 8
    /// sits between latent codes 7 and 10, so test against named constants rather than numeric
    /// ranges.
    /// </summary>
    public class An2k2011_Table7
    {
        //Image Impression Type Definitions
        public const int FRIT_LS_UNKNOWN_PLAIN = 0;

        public const int FRIT_LS_UNKNOWN_ROLLED = 1;

        public const int FRIT_LS_UNKNOWN_PALM = 10;

        public const int FRIT_LS_UNKNOWN_PLANTAR = 30;

        public const int FRIT_LS_VERT_SWIPE_PLAIN = 8;

        public const int FRIT_LS_OPT_CONTACT_PLAIN = 20;

        public const int FRIT_LS_OPT_CONTACT_ROLLED = 21;

        public const int FRIT_LS_NON_OPT_CONTACT_PLAIN = 22;

        public const int FRIT_LS_NON_OPT_CONTACT_ROLLED = 23;

        public const int FRIT_LS_OPT_CONTACTLESS_PLAIN = 24;

        public const int FRIT_LS_OPT_CONTACTLESS_ROLLED = 25;

        public const int FRIT_LS_NON_OPT_CONTACTLESS_PLAIN = 26;

        public const int FRIT_LS_NON_OPT_CONTACTLESS_ROLLED = 27;

        public const int FRIT_NON_LIVESCAN_PLAIN = 2;

        public const int FRIT_NON_LIVESCAN_ROLLED = 3;

        public const int FRIT_NON_LIVESCAN_PALM = 11;

        public const int FRIT_NON_LIVESCAN_PLANTAR = 31;

        public const int FRIT_LATENT_IMPRESSION_PLAIN = 4;

        public const int FRIT_LATENT_IMPRESSION_PALM = 12;

        public const int FRIT_LATENT_IMPRESSION_PLANTAR = 32;

        public const int FRIT_LATENT_IMPRESSION_UNKNOWN = 36;

        public const int FRIT_LATENT_TRACING_PLAIN = 5;

        public const int FRIT_LATENT_TRACING_PALM = 13;

        public const int FRIT_LATENT_TRACING_PLANTAR = 33;

        public const int FRIT_LATENT_TRACING_UNKNOWN = 37;

        public const int FRIT_LATENT_PHOTO_PLAIN = 6;

        public const int FRIT_LATENT_PHOTO_PALM = 14;

        public const int FRIT_LATENT_PHOTO_PLANTAR = 34;

        public const int FRIT_LATENT_PHOTO_UNKNOWN = 38;

        public const int FRIT_LATENT_LIFT_PLAIN = 7;

        public const int FRIT_LATENT_LIFT_PALM = 15;

        public const int FRIT_LATENT_LIFT_PLANTAR = 35;

        public const int FRIT_LATENT_LIFT_UNKNOWN = 39;

        public const int FRIT_OTHER = 28;

        public const int FRIT_UNNKNOWN = 29;
    }

    /// <summary>
    /// Position codes cover 0 to 38, 40 to 50 and 81 to 84; no constant here has 39 or 51 to 80.
    /// </summary>
    public class An2k2011_Table8
    {
        //Fingerprint Position Descriptors
        public const int UNKNOWN = 0;

        public const int RIGHT_THUMB = 1;

        public const int RIGHT_INDEX = 2;

        public const int RIGHT_MIDDLE = 3;

        public const int RIGHT_RING = 4;

        public const int RIGHT_LITTLE = 5;

        public const int LEFT_THUMB = 6;

        public const int LEFT_INDEX = 7;

        public const int LEFT_MIDDLE = 8;

        public const int LEFT_RING = 9;

        public const int LEFT_LITTLE = 10;

        public const int PLAIN_RIGHT_THUMB = 11;

        public const int PLAIN_LEFT_THUMB = 12;

        public const int PLAIN_RIGHT_SLAP_4 = 13;

        public const int PLAIN_LEFT_SLAP_4 = 14;

        public const int PLAIN_LEFT_THUMBS_2 = 15;

        public const int RIGHT_EXTRA_DIGIT = 16;

        public const int LEFT_EXTRA_DIGIT = 17;

        public const int UNKNOWN_FRICTION_RIDGE = 18;

        public const int EJI_OR_TIP = 19;

        public const int UNKNOWN_PALM = 20;

        public const int RIGHT_FULL_PALM = 21;

        public const int RIGHT_WRITERS_PALM = 22;

        public const int LEFT_FULL_PALM = 23;

        public const int LEFT_WRITERS_PALM = 24;

        public const int RIGHT_LOWER_PALM = 25;

        public const int RIGHT_UPPER_PALM = 26;

        public const int LEFT_LOWER_PALM = 27;

        public const int LEFT_UPPER_PALM = 28;

        public const int RIGHT_OTHER = 29;

        public const int LEFT_OTHER = 30;

        public const int RIGHT_INTERDIGITAL = 31;

        public const int RIGHT_THENAR = 32;

        public const int RIGHT_HYPOTHENAR = 33;
        
        public const int LEFT_INTERDIGITAL = 34;

        public const int LEFT_THENAR = 35;

        public const int LEFT_HYPOTHENAR = 36;

        public const int RIGHT_GRASP = 37;

        public const int LEFT_GRASP = 38;

        public const int RIGHT_CARPAL_DELTA_AREA = 81;

        public const int LEFT_CARPAL_DELTA_AREA = 82;

        public const int RIGHT_FULL_WRITERS_PALM = 83;

        public const int LEFT_FULL_WRITERS_PALM = 84;

        public const int RIGHT_INDEX_MIDDLE = 40;

        public const int RIGHT_MIDDLE_RING = 41;

        public const int RIGHT_RING_LITTLE = 42;

        public const int LEFT_INDEX_MIDDLE = 43;

        public const int LEFT_MIDDLE_RING = 44;

        public const int LEFT_RING_LITTLE = 45;

        public const int RIGHT_LEFT_INDEX = 46;

        public const int RIGHT_INDEX_MIDDLE_RING = 47;

        public const int RIGHT_MIDDLE_RING_LITTLE = 48;

        public const int LEFT_INDEX_MIDDLE_RING = 49;

        public const int LEFT_MIDDLE_RING_LITTLE = 50;
    }

    /// <summary>
    /// Segment codes are three-letter strings except the two "NA" entries.
    /// </summary>
    public class An2k2011_Table9
    {
        //Finger Segment Position Codes
        public const string ENTIRE_JOINT_IMAGE = "EJI";

        public const string ROLLED_TIP = "TIP";

        public const string FULL_FINGER_ROLLED = "FV1";

        public const string FULL_FINGER_LEFT_SIDE = "FV2";

        public const string FULL_FINGER_CENTER = "FV3";

        public const string FULL_FINGER_RIGHT_SIDE = "FV4";

        public const string FVC_ONLY_NA = "NA";

        public const string LOS_PROXIMAL = "PRX";

        public const string LOS_DISTAL = "DST";

        public const string LOS_MEDIAL = "MED";

        /// <summary>
        /// Same string as FVC_ONLY_NA, so a stored "NA" equals both constants; only the field it
        /// was read from tells which one applies.
        /// </summary>
        public const string LOS_ONLY_NA = "NA";
    }

    /// <summary>
    /// Profile values are not consecutive: 45 lies between 40 and 50. They feed the
    /// fingerprintAcquisitionProfile argument of GB_AN2011_CreateType14Record.
    /// </summary>
    public class An2k2011_Table12
    {
        //Fingerprint Acquisition Profile Definitions
        public const int FAP_10 = 10;

        public const int FAP_20 = 20;

        public const int FAP_30 = 30;

        public const int FAP_40 = 40;

        public const int FAP_45 = 45;

        public const int FAP_50 = 50;

        public const int FAP_60 = 60;
    }

    /// <summary>
    /// Codes 0 to 6 are the values that travel in the compressionAlgorithm arguments and out
    /// parameters of the native record calls.
    /// </summary>
    public class An2k2011_Table15
    {
        //Image Compression Algorithm Definitions
        public const int CODE_UNCOMPRESSED = 0;

        public const int CODE_WSQ20 = 1;

        public const int CODE_JPEGB = 2;

        public const int CODE_JPEGL = 3;

        public const int CODE_JP2 = 4;

        public const int CODE_JP2L = 5;

        public const int CODE_PNG = 6;
    }

    /// <summary>
    /// Record types as the native record struct holds them (NW_AN2K_AN2007_RECORDS.NW_TYPE_1_ID).
    /// </summary>
    public enum An2kRecordType
    {
        an2kRecType1 = 1
    }
    #endregion AN2K 2011 Approved Table Definitions

    #region An2k2011 Field Definitions

    #region Date And Time
    /// <summary>
    /// Plain year, month and day holder with no range checks; any Int32 values are kept and handed
    /// to native code unchanged.
    /// </summary>
    public class An2k2011_Date
    {
        public Int32 Year;
        public Int32 Month;
        public Int32 Day;

        /// <summary>
        /// Copies field by field into a new An2k2011_DateStruct, the form the native create and get
        /// calls take by ref.
        /// </summary>
        public An2k2011_DateStruct ToCStruct()
        {
            An2k2011_DateStruct dat = new An2k2011_DateStruct();
            dat.Day = this.Day;
            dat.Month = this.Month;
            dat.Year = this.Year;
            return dat;
        }

        /// <summary>
        /// Reverse of ToCStruct. It takes a struct such as one a native get call filled through its
        /// ref date parameter.
        /// </summary>
        public void FromCStruct(An2k2011_DateStruct input)
        {
            this.Day = input.Day;
            this.Month = input.Month;
            this.Year = input.Year;
        }

        public An2k2011_Date()
        {
            Init();
        }

        public void Init()
        {
            this.Year = 0;
            this.Month = 0;
            this.Day = 0;
        }

        /// <summary>
        /// Sets all three fields directly, so it does not need Init.
        /// </summary>
        public An2k2011_Date(Int32 y, Int32 m, Int32 d)
        {
            this.Year = y;
            this.Month = m;
            this.Day = d;
        }

        /// <summary>
        /// Returns NW_AN2K_DLL_NO_ERROR, NW_AN2K_DLL_BAD_PARAMETER or NW_AN2K_DLL_EXCEPTION rather
        /// than throwing.
        /// </summary>
        public Int32 Parse(string date)
        {
            try
            {
                // Rejecting strings shorter than 8 keeps Substring from throwing. A null date
                // throws NullReferenceException here, which the catch block turns into
                // NW_AN2K_DLL_EXCEPTION.
                if (date.Length < 8) return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                // Layout is YYYYMMDD at offsets 0, 4 and 6, and characters after the eighth are
                // ignored. Both "20110315" and "20110315xyz" give Year 2011, Month 3, Day 15.
                string Sy = date.Substring(0, 4);
                string Sm = date.Substring(4, 2);
                string Sd = date.Substring(6, 2);
                // TryParse writes straight into the fields, and the && chain stops at the first
                // failure, so a bad string leaves the object partly changed. For "2011AB15", Year
                // becomes 2011, Month is set to 0 and Day keeps its old value. A sign is accepted,
                // so "2011-315" gives Month -3.
                if (Int32.TryParse(Sy, out Year) &&
                    Int32.TryParse(Sm, out Month) &&
                    Int32.TryParse(Sd, out Day))
                {
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
                }
                else
                {
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }
            }
            catch (Exception ex)
            {
                // The method name prefixes the message in the static NW_AN2K_DLL_EXCEPTION_STRING,
                // so a reader of that string can tell which parser failed.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Date.Parse: " + ex.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }
    }

    /// <summary>
    /// Date plus hour, minute and second. Its lower-case time field names match those of
    /// An2k2011_GmtStruct, which ToCStruct and FromCStruct copy one to one.
    /// </summary>
    public class An2k2011_Gmt
    {
        public Int32 Year;
        public Int32 Month;
        public Int32 Day;
        public Int32 hour;
        public Int32 minute;
        public Int32 second;

        public An2k2011_GmtStruct ToCStruct()
        {
            An2k2011_GmtStruct gmt = new An2k2011_GmtStruct();
            gmt.Day = this.Day;
            gmt.Month = this.Month;
            gmt.Year = this.Year;
            gmt.hour = this.hour;
            gmt.minute = this.minute;
            gmt.second = this.second;
            return gmt;
        }

        public void FromCStruct(An2k2011_GmtStruct input)
        {
            this.Day = input.Day;
            this.Month = input.Month;
            this.Year = input.Year;
            this.hour = input.hour;
            this.minute = input.minute;
            this.second = input.second;
        }
        public void Init()
        {
            this.Year = 0;
            this.Month = 0;
            this.Day = 0;
            this.hour = 0;
            this.minute = 0;
            this.second = 0;
        }
        /// <summary>
        /// Init zeroes all six fields, so an unparsed instance converts to an all-zero struct.
        /// </summary>
        public An2k2011_Gmt()
        {
            Init();
        }

        public Int32 Parse(string date)
        {
            try
            {
                // Layout is YYYYMMDDhhmmss; "20110315134500" gives 2011-03-15 13:45:00. Sign
                // handling, partial updates and trailing-character handling work as in
                // An2k2011_Date.Parse, here across six fields.
                if (date.Length < 14) return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                string Sy = date.Substring(0, 4);
                string Sm = date.Substring(4, 2);
                string Sd = date.Substring(6, 2);
                string Sh = date.Substring(8, 2);
                string Smin = date.Substring(10, 2);
                string Ss = date.Substring(12, 2);
                if (Int32.TryParse(Sy, out Year) &&
                    Int32.TryParse(Sm, out Month) &&
                    Int32.TryParse(Sd, out Day) &&
                    Int32.TryParse(Sh, out hour) &&
                    Int32.TryParse(Smin, out minute) &&
                    Int32.TryParse(Ss, out second))
                {
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
                }
                else
                {
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }
            }
            catch (Exception ex)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Gmt.Parse: " + ex.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }
    }
    #endregion Date And Time

    #region Type 1 Fields and Substructures

    #region An2k2011 Exportable Structures
    /// <summary>
    /// Holds three strings that ToCStruct copies as they are, with null staying null.
    /// </summary>
    public class An2k2011_ApplicationProfile
    {
        public string AppProfOrg;
        public string AppProfName;
        public string AppProfVer;

        public An2k2011_ApplicationProfile()
        {
            AppProfOrg = null;
            AppProfName = null;
            AppProfVer = null;
        }

        public An2k2011_ApplicationProfile(string org, string name, string ver)
        {
            AppProfOrg = org;
            AppProfName = name;
            AppProfVer = ver;
        }

        public An2k2011_ApplicationProfileStruct ToCStruct()
        {
            An2k2011_ApplicationProfileStruct aps = new An2k2011_ApplicationProfileStruct();
            aps.AppProfName = this.AppProfName;
            aps.AppProfOrg = this.AppProfOrg;
            aps.AppProfVer = this.AppProfVer;
            return aps;
        }

        /// <summary>
        /// Null or empty input returns null rather than an empty array, which goes with an ApsNum
        /// of 0 in GB_AN2011_CreateAnsiNistStruct. A null element throws NullReferenceException
        /// when ToCStruct is called on it.
        /// </summary>
        public static An2k2011_ApplicationProfileStruct[] FromNetArrayToCArray(An2k2011_ApplicationProfile[] ppc)
        {
            if (ppc == null || ppc.Length == 0) return null;
            An2k2011_ApplicationProfileStruct[] output = new An2k2011_ApplicationProfileStruct[ppc.Length];
            for (int i = 0; i < ppc.Length; i++)
            {
                output[i] = ppc[i].ToCStruct();
            }
            return output;
        }

        public static An2k2011_ApplicationProfile[] FromCArrayToNetArray(IntPtr apsStructArray, int apsStructArrayNum)
        {
            // A negative count passes this check, and then allocating structPtrArray throws
            // OverflowException.
            if (apsStructArray == IntPtr.Zero || apsStructArrayNum == 0) return null;
            IntPtr[] structPtrArray = new IntPtr[apsStructArrayNum];
            // apsStructArray is treated as the address of a pointer. The IntPtr obtained from it
            // is the base of one contiguous block of structs.
            IntPtr readPtr = (IntPtr)An2k_Utils.MarshalToStruct(apsStructArray, typeof(IntPtr));
            for (int i = 0; i < apsStructArrayNum; i++)
            {
                // Element i lies at base + i × SizeOf(An2k2011_ApplicationProfileStruct); with
                // element size S, element 2 starts at base + 2S.
                structPtrArray[i] = new IntPtr(readPtr.ToInt64() + (i * System.Runtime.InteropServices.Marshal.SizeOf(typeof(An2k2011_ApplicationProfileStruct))));
            }
            An2k2011_ApplicationProfile[] returnStructArray = new An2k2011_ApplicationProfile[apsStructArrayNum];
            for (int i = 0; i < apsStructArrayNum; i++)
            {
                // Each struct's three strings become a new managed object. The native block is
                // only read here, never released.
                An2k2011_ApplicationProfileStruct inputStruct = (An2k2011_ApplicationProfileStruct)An2k_Utils.MarshalToStruct(structPtrArray[i], typeof(An2k2011_ApplicationProfileStruct));
                returnStructArray[i] = new An2k2011_ApplicationProfile(inputStruct.AppProfOrg, inputStruct.AppProfName, inputStruct.AppProfVer);
            }
            return returnStructArray;
        }
    }

    #endregion An2k2011 Exportable Structures

    #endregion Type 1 Fields and Substructures

    #endregion An2k2011 Field Definitions

}
