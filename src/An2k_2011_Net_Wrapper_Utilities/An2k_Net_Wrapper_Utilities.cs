using System;
using System.Runtime.InteropServices;
using System.Security;

namespace An2k_2011_Net_Wrapper_Utilities
{
    /// <summary>
    /// All layouts here are Pack = 1, so fields follow each other with no padding. The native
    /// structs must be declared with the same packing and field order, or every later field is read
    /// at the wrong offset.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_AlternateSegmentPositionStruct
    {
        public int FrictionRidgePosition;       /* Friction Ridge Position */
        public int NumberOfPoints;              /* Amount points defining alternate segment position */
        /// <summary>
        /// Holds NumberOfPoints entries of An2k2011_PointOffsetStruct, read by the caller; this
        /// struct does not own or free the array.
        /// </summary>
        public IntPtr Points;                   // points to an array of An2k2011_PointOffsetStruct
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_AmputatedBandagedCodeStruct
    {
        public int FrictionRidgePosition;    /* Friction Ridge Position */
        /// <summary>
        /// Inlined as a fixed 10-char buffer that includes the terminator, so at most 9 characters
        /// survive marshalling and longer codes are cut off.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string AmpBandCode;          /* Amputation or Bandaged Code value */
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_ApplicationProfileStruct
    {
        /// <summary>
        /// No MarshalAs is given, so these marshal as pointers to strings using the default
        /// charset, not as inline buffers.
        /// </summary>
        public string AppProfOrg;
        public string AppProfName;
        public string AppProfVer;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_DateStruct
    {
        /// <summary>
        /// Three 4-byte ints, 12 bytes, passed by ref to the create and read calls.
        /// </summary>
        public int Year;            /* Year captured field valid range 0000-9999 */
        public int Month;            /* Month captured field (valid on 1-12) */
        public int Day;             /* Day captured field (valid 1-31) */
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_FingerOrSegmentQualityMetricStruct
    {
        /// <summary>
        /// Four ints, 16 bytes per entry; array offsets on the native side step by 16.
        /// </summary>
        public int FrictionRidgePosition;/* Friction Ridge Position value */
        /* 1-13 per ANSI/NIST-ITL 1-2007 */
        public int Quality;              /* Finger/Segment Quality Metric value */
        /* 0-255 per ANSI/NIST-ITL 1-2007 */
        /* see pqm.h for details */
        public int AlgorithmVendorId;    /* Quality Algorithm Vendor ID value */
        /* 1-9999 per ANSI/NIST-ITL 1-2007 */
        public int AlgorithmProductId;   /* Quality Algorithm Product ID value */
        /* 1-9999 per ANSI/NIST-ITL 1-2007 */
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_FingerSegmentPositionStruct
    {
        public int FrictionRidgePosition;       /* Friction Ridge Position */
        public int LeftHorizontalCoordinate;    /* Horizontal coordinate value of */
        /* upper left corner (valid 0-9999) */
        public int RightHorizontalCoordinate;   /* Horizontal coordinate value of */
        /* lower right corner (valid 0-9999) */
        public int TopVerticalCoordinate;       /* Vertical coordinate value of */
        /* upper left corner (valid 0-9999) */
        public int BottomVerticalCoordinate;    /* Vertical coordinate value of */
        /* lower right corner (valid 0-9999) */
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_GmtStruct
    {
        public int Year;            /* Year captured field valid range 0000-9999 */
        public int Month;            /* Month captured field (valid on 1-12) */
        public int Day;             /* Day captured field (valid 1-31) */
        /// <summary>
        /// Extends An2k2011_DateStruct with three ints, so the first 12 bytes match that layout.
        /// </summary>
        public int hour;            /* valid range 0-23 */
        public int minute;          /* valid range 0-59 */
        public int second;          /* valid range 0-59 */
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_NistQualityMetricStruct
    {
        public int FrictionRidgePosition;/* Friction Ridge Position value */
        /* 1-13 per ANSI/NIST-ITL 1-2007 */
        public int Quality;              /* Finger/Segment Quality Metric value */
        /* 0-100 per ANSI/NIST-ITL 1-2007 */
        /* see nqm.h for details */
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_PointOffsetStruct
    {
        public int HorizontalPointOffset;       /* Horizontal offset for alternate segment position point */
        /* pixel units */
        public int VerticalPointOffset;         /* Vertical offset for alternate segment position point */
        /* pixel units */
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_PrintPositionCoordinatesStruct
    {
        /// <summary>
        /// Two inline 10-char buffers come before the ints, so the first int sits at offset 20.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string FullFingerView;             /*  Full Finger View flag */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string LocationOfASegment;         /*  Segment Location flag */
        public int LeftHorizontalCoordinate;    /* Horizontal coordinate value of */
        /* upper left corner (valid 0-9999) */
        public int RightHorizontalCoordinate;   /* Horizontal coordinate value of */
        /* lower right corner (valid 0-9999) */
        public int TopVerticalCoordinate;       /* Vertical coordinate value of */
        /* upper left corner  (valid 0-9999) */
        public int BottomVerticalCoordinate;    /* Vertical coordinate value of */
        /* lower right corner (valid 0-9999) */
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct An2k2011_PrintPositionDescriptorsStruct
    {
        public int DecimalFingerPosition;         /*  Decimal Finger Position */
        /// <summary>
        /// Inline 10-char buffer after one int, giving a 14-byte struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string FingerImageCode;            /*  Finger Image Code */
    }
}
