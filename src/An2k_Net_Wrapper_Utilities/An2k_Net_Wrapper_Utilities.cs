using System;
using System.Runtime.InteropServices;
using System.Security;
using An2k_Engine_Net_Wrapper_Utilities;

namespace An2k_Net_Wrapper_Utilities
{
    // WARNING C# vs C++ : DO NOT CHANGE ORDER OF STRUCTURE DECLARATION

    //**********************************************************************
    // AN2K_FingerSegment contains the sub-finger bounding box for a
    // single finger.  The fing_id contains the two-character finger id
    // taken from the first two-characters of the SEG_POS field in the
    // Type-10/12 Records.  The left_bound, right_bound,
    // top_bound, and bottom_bound are taken from the SEG_POS four tuple
    // which is i,x,y,w,h.  ALl four coordinate values are decimal in
    // entry and returned as a string.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_FingerSegment
    {
        /// <summary>
        /// Each SizeConst includes the terminator: 3 holds a two-char id, 5 holds up to four
        /// digits. The whole struct is 3 + 4 * 5 = 23 bytes with Pack = 1.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string fing_id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string left_bound;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string right_bound;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string top_bound;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string bottom_bound;
    }

    /// <summary>
    /// 3 + 2 = 5 bytes, so only a single-character quality value fits.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_FingerQuality
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string fing_id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
        public string quality;
    }

    //**********************************************************************
    // AN2K_FingerAmp contains the two character amputation/bandage codes.
    // The fing_id contains a single digit amputation/bandage code as taken
    // from the Type-9 Record.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_FingerAmp
    {
        /// <summary>
        /// 3 + 3 = 6 bytes per entry; an amp_code longer than two characters is cut off.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string fing_id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string amp_code;
    }

    //**********************************************************************
    // AN2K_FingerQuality contains the two digit finger quality data. The
    // fing_id contains a single digit finger position number as taken
    // from the Type-9 Record.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_PalmQuality
    {
        /// <summary>
        /// 3 + 4 + 6 + 6 = 19 bytes per entry, the same shape as AN2K_AlternateQuality.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string PalmID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string quality;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public string Vendor_ID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public string Algorithm_ID;
    }

    //**********************************************************************
    // AN2K_FingerBoundList is a record structure containing all of the
    // finger location records for four fingers with sub-finger bounding
    // boxes that make up an ANSI/NIST standard compliant Type-13 Record.
    // num_fingers indicates the number of AN2K_FingerSegment structures
    // that comprise the AN2K_FingerBoundList record structure.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_FourFingBound
    {
        /// <summary>
        /// With Pack = 1 the pointer follows the count at offset 4 with no alignment gap. The
        /// native struct must use the same packing.
        /// </summary>
        public int num_fingers;
        public IntPtr fingers;           // Points to array of AN2K_FingerSegment
    }

    //**********************************************************************
    // AN2K_FingerQualityList is a record structure containing all of the
    // finger qualities for four fingers that make up an ANSI/NIST standard
    // compliant Type-14 Record. num_fingers indicates the number of
    // AN2K_FingerQuality structures that comprise the AN2K_FingerQualityList
    // record structure.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_FourFingerQuality
    {
        public int num_fingers;
        public IntPtr fingers;           // Points to array of AN2K_FingerQuality
    }

    //**********************************************************************
    // AN2K_FingerQualityList is a record structure containing all of the
    // finger qualities for four fingers that make up an ANSI/NIST standard
    // compliant Type-14 Record. num_fingers indicates the number of
    // AN2K_FingerQuality structures that comprise the AN2K_FingerQualityList
    // record structure.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_AlternateQuality
    {
        /// <summary>
        /// Same 19-byte layout as AN2K_PalmQuality, and the two must change together.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string fing_id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string quality;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public string Vendor_ID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public string Algorithm_ID;
    }

    //**********************************************************************
    // AN2K_AlternateQualityList record structure containes Finger Quality list
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_AlternateQualityList
    {
        public int num_fingers;

        public IntPtr fingers;                 // Point to array of AN2K_FingerQualityList
    }

    //**********************************************************************
    // AN2K_FingerAmpList is a record structure containing all of the
    // amputation/bandage codes for ten fingers that make up an ANSI/NIST standard
    // compliant Type-14 Record. num_fingers indicates the number of
    // AN2K_FingerAmp structures that comprise the AN2K_FingerAmpList
    // record structure.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_FingerAmpList
    {
        public int num_fingers;

        public IntPtr fingers;           // Point to array of AN2K_FingerAmp
    }
    //**********************************************************************
    //PalmQualityList is a record structure containing all of the PalmQuality data for Type 16 Record.
    //Num is the number of AN2K_FingerQuality structures  in Quality list. 
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_PalmQualityList
    {
        /// <summary>
        /// The field names are spelled this way in the code; the count gives the number of
        /// AN2K_PalmQuality entries at the pointer.
        /// </summary>
        public int AlgorhythmsNumber;
        public IntPtr Algorhythms;           // Point to array of AN2K_PalmQuality structures.
    }
}

namespace An2k_Engine_Net_Wrapper_Utilities
{
    //**********************************************************************
    // An2k_Field is a structure containing all of the subfields and subitems
    // associated with a particular field. The id string is the human-readable
    // field id as specified in the standard: i.e. LEN, UDF, CNT, TOT, etc.
    // This id string is contained in the variable padded buffer in the
    // an2k_defs.h file. The sixth character is -1 indicating a fixed length
    // idstring with no seperator (i.e. IMP), or the ascii keyboard code for the
    // separator character (i.e. GS, US, FS). The field record_type provides
    // the AN2K_RECORD_TYPE associated with the field. If this field type is
    // binary data and is not described in the variable_padded_buffer in the
    // an2k_defs.h file, then the field identifier string will be set to NULL.
    // If the field type is unknown, the id string will be padded instead.
    // The field also includes a pointer to an array of subfield pointers.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k_Field
    {
        /// <summary>
        /// Marshalled as a string pointer, not an inline buffer, so the struct size depends on
        /// pointer size.
        /// </summary>
        public string id;                       /* field mnemonic */
        /// <summary>
        /// Example from the comment: a Type-4 record gives 4 shifted left 8 bits, which is 0x400.
        /// </summary>
        public uint record_type;                /* AN2K_RECORD_TYPE shifted 8 bits to left...i.e. 04
                                     * for Type-4 Record */
        public uint field_int;                  /* used internally */
        public int num_bytes;                  /* Includes the field separator, gs_char, and all
                                * associated subfields and subitems */
        public int num_subfields;              /* Zero-based number of subfields */
        public int alloc_subfields;            /* Number of allocated subfield pointers */
        /// <summary>
        /// Points to an array of pointers, each addressing one An2k_Subfield.
        /// </summary>
        public IntPtr subfields;                     /* Array of subfield structure pointers */
        public int gs_char;                    /* 28 for the GS char, -1 if not used...end with RS */
    }
    //**********************************************************************
    // An2k_Subfield is a structure containing all of the items associated
    // with a particular subfield. If there are no subitems, the number of
    // items will be set to zero. An An2k_Field structure contains an array
    // of An2k_Subfield pointers.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k_Subfield
    {
        public int num_bytes;                  /* Includes separator and all items */
        /// <summary>
        /// Zero-based like num_subfields.
        /// </summary>
        public int num_items;                  /* Zero-based number of items */
        public int alloc_items;                /* Number of allocated item pointers */
        public IntPtr items;                         /* Array of item structure pointers */
        public int rs_char;                    /* 30 for the RS char, -1 if not used...end with RS */
    }
}

namespace An2k_Net_Wrapper_Utilities
{
    //**********************************************************************
    // AN2K_Record is a structure containing all of the record information in
    // NIST binary exchange format (BEF). The structure contains an array of
    // field structures that contain all of the subfield and subitem information.

    // NOTE Each record includes a number of included binary fields which must
    // NOTE contain the same string identifier as the binary data. These binary
    // NOTE subfields also include a length tag value which must be filled with the
    // NOTE number of associated binary octets. These tag values are used to scan
    // NOTE for the next tag field to simplify calculation of the total record length.

    // NOTE The first field of each record must contain the string identifier as
    // NOTE also found in the second field of the variable padded buffer which is
    // NOTE declared at the beginning of the an2k_defs.h file. Accordingly, every
    // NOTE correct record type requires that the length of the string defined first
    // NOTE must be less than 16 characters; as verified by the define of
    // NOTE AN2K_FIELD_MNEMONIC_LENGTH. Similarly, the AN2K_MAX_SUBFIELDS define must
    // NOTE be as large as the total number of subfields found in any structure
    // NOTE but it can be larger.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_Record
    {
        /// <summary>
        /// Uses the same shifted encoding as An2k_Field.record_type.
        /// </summary>
        public uint type;                       /* AN2K_RECORD_TYPE shifted 8 bits to the left,
                                 * so 04 for Type-4 Record, for example */
        public int total_bytes;                /* Length of all fields combined*/
        public int num_bytes;                  /* Includes all fields and field separators */
        /// <summary>
        /// Zero-based: the fields array holds this value plus one pointers when full.
        /// </summary>
        public int num_fields;                 /* Zero-based number of fields */
        public int alloc_fields;               /* Number of allocated field pointers */
        public IntPtr fields;                        /* Points to array of field structure pointers */
        public int fs_char;                    /* 29 for the FS char, -1 if not used...separates records */
    }

    //**********************************************************************
    // RecordList is also a structure that contains a series of pointers to
    // AN2K Record structures.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct AN2K_RecordList
    {
        public int num_records;
        /// <summary>
        /// Points to num_records record pointers; ownership stays with the native side.
        /// </summary>
        public IntPtr records;
    }
    
    // Fixed Data Sets end */
    //**********************************************************************
    // AN2K_Struct is the primary structure in the library. It is a container
    // of records. The version string is one of the legal version numbers as
    // provided by the AN2K_VERSION field in the an2k_defs.h file. Each of the
    // record structures also includes a previously specifed version number.
    // NOTE Version number strings must not exceed 15 characters in length.
    // NOTE The first field of each record must contain the string identifier which 
    // NOTE must be less than 16 characters; as verified by the define of
    // NOTE AN2K_FIELD_MNEMONIC_LENGTH. Similarly, the AN2K_MAX_RECORDS define must
    // NOTE be as large as the total number of records found in any structure
    // NOTE but it can be larger.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    // An2kdll.dll does not use CharSet = CharSet.ANSI
    public struct AN2K_Struct
    {
        public uint version;                     /* Must be AN2K_VERSION from an2k_defs.h */
        /// <summary>
        /// Since creation leaves this unset, it is not a reliable size right after a record is
        /// built.
        /// </summary>
        public int num_bytes;                  /* Includes all records and separators */ // NOTE C++ dll does not set num_bytes during creation
        /// <summary>
        /// Zero-based, as in AN2K_Record.num_fields.
        /// </summary>
        public int num_records;                /* Zero-based number of records */
        public int alloc_records;              /* Number of allocated record pointers */
        /// <summary>
        /// Points to an array of AN2K_Record pointers, with alloc_records slots allocated.
        /// </summary>
        public IntPtr records;                       /* Points to array of record structure pointers */
    }
}
