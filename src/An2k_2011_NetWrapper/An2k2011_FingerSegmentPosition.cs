/*
 * Converts finger segment boxes, each a friction ridge position plus four pixel coordinates,
 * between a managed class and An2k2011_FingerSegmentPositionStruct. ToCStruct and FromCStruct copy
 * all five integers unchanged in either direction, and the two static methods repeat them over
 * whole arrays. When reading native memory, FromCArrayToNetArray first reads the pointer to the
 * first struct, then steps through the elements by the marshalled struct size.
 */
using System;
using An2k_2011_Net_Wrapper_Utilities;
using An2k_Net_Wrapper_Utilities;
using System.Runtime.InteropServices;

namespace An2k_2011_NetWrapper
{
    // https://clio.fbi.gov/clio/standards/Electronic_Biometric_Transmission_Specification_(EBTS)_10.0_Final_20110209_2.pdf
    // Page 647 Finger Segment Position Table

    public class An2k2011_FingerSegmentPosition
    {
        /// <summary>
        /// None of the five values is validated; for instance, a left coordinate larger than the
        /// right one passes through as is.
        /// </summary>
        public int FrictionRidgePosition;
        public int LeftHorizontalCoordinate;            
        public int RightHorizontalCoordinate;           
        public int TopVerticalCoordinate;               
        public int BottomVerticalCoordinate;

        public An2k2011_FingerSegmentPosition() { }
        public An2k2011_FingerSegmentPosition(int frp, int lhc, int rhc, int tvc, int bvc)
        {
            FrictionRidgePosition = frp;
            LeftHorizontalCoordinate = lhc;
            RightHorizontalCoordinate = rhc;
            TopVerticalCoordinate = tvc;
            BottomVerticalCoordinate = bvc;
        }

        /// <summary>
        /// Returns a new struct on each call and leaves this object unchanged.
        /// </summary>
        public An2k2011_FingerSegmentPositionStruct ToCStruct()
        {
            return new An2k2011_FingerSegmentPositionStruct { FrictionRidgePosition = FrictionRidgePosition, LeftHorizontalCoordinate = LeftHorizontalCoordinate, RightHorizontalCoordinate = RightHorizontalCoordinate, TopVerticalCoordinate = TopVerticalCoordinate, BottomVerticalCoordinate = BottomVerticalCoordinate };
        }

        public void FromCStruct(An2k2011_FingerSegmentPositionStruct input)
        {
            FrictionRidgePosition = input.FrictionRidgePosition;
            LeftHorizontalCoordinate = input.LeftHorizontalCoordinate;
            RightHorizontalCoordinate = input.RightHorizontalCoordinate;
            TopVerticalCoordinate = input.TopVerticalCoordinate;
            BottomVerticalCoordinate = input.BottomVerticalCoordinate;
        }

        /// <summary>
        /// Null or empty input returns null rather than an empty array. Otherwise each element is
        /// converted in order, and a null element throws from the ToCStruct call.
        /// </summary>
        public static An2k2011_FingerSegmentPositionStruct[] FromNetArrayToCArray(An2k2011_FingerSegmentPosition[] ppc)
        {
            An2k2011_FingerSegmentPositionStruct[] ppcstruct;

            if (ppc == null || ppc.Length == 0) return null;
            ppcstruct = new An2k2011_FingerSegmentPositionStruct[ppc.Length];
            if (ppcstruct == null) return null;

            for (int pos = 0; pos < ppc.Length; pos++)
            {
                ppcstruct[pos] = ppc[pos].ToCStruct();
            }

            return ppcstruct;
        }

        /// <summary>
        /// ppcStructArray points to a location holding the address of the first struct.
        /// ppcStructArrayNum is taken as the element count, with no way here to check it against
        /// the native side.
        /// </summary>
        public static An2k2011_FingerSegmentPosition[] FromCArrayToNetArray(IntPtr ppcStructArray, int ppcStructArrayNum)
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
                // Offsets use long so pos times the struct size cannot overflow int; with a
                // 20-byte struct, element 2 is read 40 bytes after the first.
                pArrayElem[pos] = new IntPtr(pFirstElem.ToInt64() + pos * (long)Marshal.SizeOf(typeof(An2k2011_FingerSegmentPositionStruct)));
            }

            An2k2011_FingerSegmentPosition[] PPC;
            An2k2011_FingerSegmentPositionStruct PPCStruct;

            PPC = new An2k2011_FingerSegmentPosition[ppcStructArrayNum];

            if (PPC == null)
            {
                return null;
            }

            for (int pos = 0; pos < ppcStructArrayNum; pos++)
            {
                // Each element is read from its own address into a struct and then copied into a
                // new object.
                PPCStruct = (An2k2011_FingerSegmentPositionStruct)An2k_Utils.MarshalToStruct(pArrayElem[pos], typeof(An2k2011_FingerSegmentPositionStruct));

                PPC[pos] = new An2k2011_FingerSegmentPosition();
                PPC[pos].FromCStruct(PPCStruct);
            }

            return PPC;
        }
    }
}
