/*
 * Carries three kinds of quality and offset data between managed classes and their native structs.
 * The NFIQ metric class pairs a friction ridge position with a quality value, the
 * finger-or-segment metric adds algorithm vendor and product identifiers, and the point offset
 * class holds a horizontal and a vertical offset. The two metric classes share one pattern:
 * ToCStruct and FromCStruct copy integers unchanged, FromNetArrayToCArray maps an array through
 * ToCStruct, and FromCArrayToNetArray reads a pointer to the first native struct and steps by
 * marshalled size. The point offset class offers only single-value conversions.
 */
using System;
using An2k_2011_Net_Wrapper_Utilities;
using An2k_Net_Wrapper_Utilities;
using System.Runtime.InteropServices;

namespace An2k_2011_NetWrapper
{
    // https://clio.fbi.gov/clio/standards/Electronic_Biometric_Transmission_Specification_(EBTS)_10.0_Final_20110209_2.pdf
    // Page 654 - NFIQ (NIST Fingerprint Image Quality) Table
    
    public class An2k2011_NistQualityMetric
    {
        public int FrictionRidgePosition;
        /// <summary>
        /// Passed through unchanged; no range of quality values is enforced here.
        /// </summary>
        public int Quality;

        public An2k2011_NistQualityMetric() { }
        public An2k2011_NistQualityMetric(int frp, int q)
        {
            FrictionRidgePosition = frp;
            Quality = q;
        }

        /// <summary>
        /// Returns a new struct and does not modify this object.
        /// </summary>
        public An2k2011_NistQualityMetricStruct ToCStruct()
        {      
            return new An2k2011_NistQualityMetricStruct { FrictionRidgePosition = FrictionRidgePosition, Quality = Quality };
        }

        public void FromCStruct(An2k2011_NistQualityMetricStruct input)
        {
            FrictionRidgePosition = input.FrictionRidgePosition;
            Quality = input.Quality;
        }

        /// <summary>
        /// Null or empty input yields null. Each element must be non-null, since ToCStruct is
        /// called on it directly.
        /// </summary>
        public static An2k2011_NistQualityMetricStruct[] FromNetArrayToCArray(An2k2011_NistQualityMetric[] ppc)
        {
            An2k2011_NistQualityMetricStruct[] ppcstruct;

            if (ppc == null || ppc.Length == 0) return null;
            ppcstruct = new An2k2011_NistQualityMetricStruct[ppc.Length];
            if (ppcstruct == null) return null;

            for (int pos = 0; pos < ppc.Length; pos++)
            {
                ppcstruct[pos] = ppc[pos].ToCStruct();
            }

            return ppcstruct;
        }

        /// <summary>
        /// The value stored at ppcStructArray is read as the address of the first struct, and
        /// ppcStructArrayNum structs are then read from consecutive slots. A zero pointer or a
        /// count of zero or less returns null.
        /// </summary>
        public static An2k2011_NistQualityMetric[] FromCArrayToNetArray(IntPtr ppcStructArray, int ppcStructArrayNum)
        {
            // Check arguments
            if ((ppcStructArray == IntPtr.Zero) || (ppcStructArrayNum <= 0))
            {
                return null;
            }

            IntPtr[] pArrayElem = new IntPtr[ppcStructArrayNum];

            if (pArrayElem == null)
            {
                return null;
            }

            IntPtr pFirstElem = (IntPtr)An2k_Utils.MarshalToStruct(ppcStructArray, typeof(IntPtr));

            for (int pos = 0; pos < ppcStructArrayNum; pos++)
            {
                // Each address is the first plus pos times the marshalled struct size, done in
                // long arithmetic; with an 8-byte struct, element 4 starts 32 bytes past the
                // first.
                pArrayElem[pos] = new IntPtr(pFirstElem.ToInt64() + pos * (long)Marshal.SizeOf(typeof(An2k2011_NistQualityMetricStruct)));
            }

            An2k2011_NistQualityMetric[] PPC;
            An2k2011_NistQualityMetricStruct PPCStruct;

            PPC = new An2k2011_NistQualityMetric[ppcStructArrayNum];

            if (PPC == null)
            {
                return null;
            }

            for (int pos = 0; pos < ppcStructArrayNum; pos++)
            {
                PPCStruct = (An2k2011_NistQualityMetricStruct)An2k_Utils.MarshalToStruct(pArrayElem[pos], typeof(An2k2011_NistQualityMetricStruct));

                PPC[pos] = new An2k2011_NistQualityMetric();
                PPC[pos].FromCStruct(PPCStruct);
            }

            return PPC;
        }
    }

    /// <summary>
    /// Adds algorithm vendor and product identifiers to the position and quality pair; its
    /// conversions follow the same pattern as the class above.
    /// </summary>
    public class An2k2011_FingerOrSegmentQualityMetric
    {
        public int FrictionRidgePosition;
        public int Quality;
        public int AlgorithmVendorId;
        public int AlgorithmProductId;

        public An2k2011_FingerOrSegmentQualityMetric() { }
        public An2k2011_FingerOrSegmentQualityMetric(int frp, int q, int avi, int api)
        {
            FrictionRidgePosition = frp;
            Quality = q;
            AlgorithmVendorId = avi;
            AlgorithmProductId = api;
        }

        public An2k2011_FingerOrSegmentQualityMetricStruct ToCStruct()
        {
            // The initializer lists fields in a different order from their declarations, but each
            // is matched by name, so all four values reach the struct.
            return new An2k2011_FingerOrSegmentQualityMetricStruct { FrictionRidgePosition = FrictionRidgePosition, AlgorithmVendorId = AlgorithmVendorId, AlgorithmProductId = AlgorithmProductId, Quality = Quality };
        }

        public void FromCStruct(An2k2011_FingerOrSegmentQualityMetricStruct input)
        {
            FrictionRidgePosition = input.FrictionRidgePosition;
            Quality = input.Quality;
            AlgorithmVendorId = input.AlgorithmVendorId;
            AlgorithmProductId = input.AlgorithmProductId;
        }

        /// <summary>
        /// Null or empty input returns null; otherwise elements are converted in order, and a null
        /// element throws.
        /// </summary>
        public static An2k2011_FingerOrSegmentQualityMetricStruct[] FromNetArrayToCArray(An2k2011_FingerOrSegmentQualityMetric[] ppc)
        {
            An2k2011_FingerOrSegmentQualityMetricStruct[] ppcstruct;

            if (ppc == null || ppc.Length == 0) return null;
            ppcstruct = new An2k2011_FingerOrSegmentQualityMetricStruct[ppc.Length];
            if (ppcstruct == null) return null;

            for (int pos = 0; pos < ppc.Length; pos++)
            {
                ppcstruct[pos] = ppc[pos].ToCStruct();
            }

            return ppcstruct;
        }

        /// <summary>
        /// Reads a pointer to the first struct from ppcStructArray, then reads ppcStructArrayNum
        /// structs spaced by their marshalled size. No check ties the count to what native code
        /// allocated.
        /// </summary>
        public static An2k2011_FingerOrSegmentQualityMetric[] FromCArrayToNetArray(IntPtr ppcStructArray, int ppcStructArrayNum)
        {
            // Check arguments
            if ((ppcStructArray == IntPtr.Zero) || (ppcStructArrayNum <= 0))
            {
                return null;
            }

            IntPtr[] pArrayElem = new IntPtr[ppcStructArrayNum];

            if (pArrayElem == null)
            {
                return null;
            }

            IntPtr pFirstElem = (IntPtr)An2k_Utils.MarshalToStruct(ppcStructArray, typeof(IntPtr));

            for (int pos = 0; pos < ppcStructArrayNum; pos++)
            {
                // Using long keeps pos times the struct size from overflowing int for large
                // counts.
                pArrayElem[pos] = new IntPtr(pFirstElem.ToInt64() + pos * (long)Marshal.SizeOf(typeof(An2k2011_FingerOrSegmentQualityMetricStruct)));
            }

            An2k2011_FingerOrSegmentQualityMetric[] PPC;
            An2k2011_FingerOrSegmentQualityMetricStruct PPCStruct;

            PPC = new An2k2011_FingerOrSegmentQualityMetric[ppcStructArrayNum];

            if (PPC == null)
            {
                return null;
            }

            for (int pos = 0; pos < ppcStructArrayNum; pos++)
            {
                PPCStruct = (An2k2011_FingerOrSegmentQualityMetricStruct)An2k_Utils.MarshalToStruct(pArrayElem[pos], typeof(An2k2011_FingerOrSegmentQualityMetricStruct));

                PPC[pos] = new An2k2011_FingerOrSegmentQualityMetric();
                PPC[pos].FromCStruct(PPCStruct);
            }

            return PPC;
        }
    }

    // https://clio.fbi.gov/clio/standards/Electronic_Biometric_Transmission_Specification_(EBTS)_10.0_Final_20110209_2.pdf
    // Page 654 - Point Offset for Subfields 25.014.1.2 and 25.014.3.2 Table 
    
    public class An2k2011_PointOffset
    {
        /// <summary>
        /// Unlike the two metric classes, this class has no array helpers, so arrays of offsets
        /// must be converted one element at a time with ToCStruct and FromCStruct.
        /// </summary>
        public int HorizontalPointOffset;
        public int VerticalPointOffset;

        public An2k2011_PointOffset() { }
        public An2k2011_PointOffset(int hpo, int vpo)
        {
            HorizontalPointOffset = hpo;
            VerticalPointOffset = vpo;
        }

        public An2k2011_PointOffsetStruct ToCStruct()
        {
            return new An2k2011_PointOffsetStruct { HorizontalPointOffset = HorizontalPointOffset, VerticalPointOffset = VerticalPointOffset };
        }

        public void FromCStruct(An2k2011_PointOffsetStruct input)
        {
            HorizontalPointOffset = input.HorizontalPointOffset;
            VerticalPointOffset = input.VerticalPointOffset;
        }
    }
}
