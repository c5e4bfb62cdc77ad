/*
 * Converts friction ridge impression position coordinates, two short code strings plus a pixel
 * bounding box, between a managed class and An2k2011_PrintPositionCoordinatesStruct. ToCStruct and
 * FromCStruct each cap both strings at 9 characters and copy the four coordinates unchanged, with
 * null strings staying null. The static array methods apply these conversions per element.
 * FromCArrayToNetArray reads a pointer to the first native struct and then steps by the marshalled
 * struct size.
 */
using System;
using System.Runtime.InteropServices;
using An2k_2011_Net_Wrapper_Utilities;
using An2k_Net_Wrapper_Utilities;

namespace An2k_2011_NetWrapper
{
    // https://clio.fbi.gov/clio/standards/Electronic_Biometric_Transmission_Specification_(EBTS)_10.0_Final_20110209_2.pdf
    // Page 222 Type4 Finger Segment Position Subfield Definitions (Record Field 10.009)
    // Page 54  FBI Library Ansi 4.117:2007-n2K 2011 Code Comment Field 18.152
    // Page 596 Friction Ridge Impression Position Coordinate Table
    public class An2k2011_PrintPositionCoordinates
    {
        /// <summary>
        /// Both string fields are capped at 9 characters whenever the object is converted in either
        /// direction.
        /// </summary>
        public string FullFingerView;
        public string LocationOfASegment;
        public int LeftHorizontalCoordinate;
        public int RightHorizontalCoordinate;
        public int TopVerticalCoordinate;
        public int BottomVerticalCoordinate;

        public An2k2011_PrintPositionCoordinates() { }
        public An2k2011_PrintPositionCoordinates(string ffv, string los, int lhc, int rhc, int tvc, int bvc)
        {
            FullFingerView = ffv;
            LocationOfASegment = los;
            LeftHorizontalCoordinate = lhc;
            RightHorizontalCoordinate = rhc;
            TopVerticalCoordinate = tvc;
            BottomVerticalCoordinate = bvc;
        }

        /// <summary>
        /// Truncation is applied to this object's own fields before copying, so calling ToCStruct
        /// with a 12-character FullFingerView leaves the field holding only its first 9 characters
        /// afterward.
        /// </summary>
        public An2k2011_PrintPositionCoordinatesStruct ToCStruct()
        {
            An2k2011_PrintPositionCoordinatesStruct outputStruct;

            outputStruct = new An2k2011_PrintPositionCoordinatesStruct();

            // A null string stays null in the struct rather than becoming an empty string.
            if (FullFingerView != null)
            {
                if (FullFingerView.Length > 9)
                    FullFingerView = FullFingerView.Substring(0, 9);
                outputStruct.FullFingerView = string.Copy(FullFingerView);
            }
            else
            {
                outputStruct.FullFingerView = null;
            }

            if (LocationOfASegment != null)
            {
                if (LocationOfASegment.Length > 9)
                    LocationOfASegment = LocationOfASegment.Substring(0, 9);
                outputStruct.LocationOfASegment = string.Copy(LocationOfASegment);
            }
            else
            {
                outputStruct.LocationOfASegment = null;
            }

            outputStruct.LeftHorizontalCoordinate = LeftHorizontalCoordinate;
            outputStruct.RightHorizontalCoordinate = RightHorizontalCoordinate;
            outputStruct.TopVerticalCoordinate = TopVerticalCoordinate;
            outputStruct.BottomVerticalCoordinate = BottomVerticalCoordinate;

            return outputStruct;
        }
        

        /// <summary>
        /// Coordinates are copied first, then each string is copied and cut to 9 characters, so
        /// longer values from native memory are shortened on arrival.
        /// </summary>
        public void FromCStruct(An2k2011_PrintPositionCoordinatesStruct input)
        {
            LeftHorizontalCoordinate = input.LeftHorizontalCoordinate;
            RightHorizontalCoordinate = input.RightHorizontalCoordinate;
            TopVerticalCoordinate = input.TopVerticalCoordinate;
            BottomVerticalCoordinate = input.BottomVerticalCoordinate;

            if (input.FullFingerView != null)
            {
                FullFingerView = string.Copy(input.FullFingerView);

                if (FullFingerView.Length > 9)
                    FullFingerView = FullFingerView.Substring(0, 9);
            }
            else
            {
                FullFingerView = null;
            }

            if (input.LocationOfASegment != null)
            {
                LocationOfASegment = string.Copy(input.LocationOfASegment);

                if (LocationOfASegment.Length > 9)
                    LocationOfASegment = LocationOfASegment.Substring(0, 9);
            }
            else
            {
                LocationOfASegment = null;
            }
        }

        /// <summary>
        /// Returns null for null or empty input. Each element is converted in order through
        /// ToCStruct, which also shortens that element's strings.
        /// </summary>
        public static An2k2011_PrintPositionCoordinatesStruct[] FromNetArrayToCArray(An2k2011_PrintPositionCoordinates[] ppc)
        {
            An2k2011_PrintPositionCoordinatesStruct[] ppcstruct;

            if (ppc == null || ppc.Length == 0) return null;
            ppcstruct = new An2k2011_PrintPositionCoordinatesStruct[ppc.Length];

            for (int pos = 0; pos < ppc.Length; pos++)
            {
                ppcstruct[pos] = ppc[pos].ToCStruct();
            }

            return ppcstruct;
        }

        /// <summary>
        /// ppcStructArray holds the address of the first struct rather than being that address
        /// itself; ppcStructArrayNum structs are read from there.
        /// </summary>
        public static An2k2011_PrintPositionCoordinates[] FromCArrayToNetArray(IntPtr ppcStructArray, int ppcStructArrayNum)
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
                // Each element address is the first plus pos times the marshalled size, in long
                // arithmetic; with a 24-byte struct, element 1 is 24 bytes past the first and
                // element 3 is 72 bytes past it.
                pArrayElem[pos] = new IntPtr(pFirstElem.ToInt64() + pos * (long)Marshal.SizeOf(typeof(An2k2011_PrintPositionCoordinatesStruct)));
            }

            An2k2011_PrintPositionCoordinates[] PPC;
            An2k2011_PrintPositionCoordinatesStruct PPCStruct;

            PPC = new An2k2011_PrintPositionCoordinates[ppcStructArrayNum];

            if (PPC == null)
            {
                return null;
            }

            for (int pos = 0; pos < ppcStructArrayNum; pos++)
            {
                // Every element is read into a struct and passed through FromCStruct, so string
                // capping applies to each one.
                PPCStruct = (An2k2011_PrintPositionCoordinatesStruct) An2k_Utils.MarshalToStruct(pArrayElem[pos], typeof(An2k2011_PrintPositionCoordinatesStruct));

                PPC[pos] = new An2k2011_PrintPositionCoordinates();
                PPC[pos].FromCStruct(PPCStruct);
            }

            return PPC;
        }
    }
}
