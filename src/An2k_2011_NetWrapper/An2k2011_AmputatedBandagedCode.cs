/*
 * Converts amputated-or-bandaged entries between a managed class and
 * An2k2011_AmputatedBandagedCodeStruct so they can be passed to and from native code. ToCStruct
 * and FromCStruct copy one entry in each direction and cap the code string at 9 characters both
 * ways. The two static methods apply these conversions across arrays. FromCArrayToNetArray walks
 * native memory by first reading the address of the first struct, then stepping forward by the
 * marshalled struct size.
 */
using System;
using System.Runtime.InteropServices;
using An2k_2011_Net_Wrapper_Utilities;
using An2k_Net_Wrapper_Utilities;

namespace An2k_2011_NetWrapper
{
    // https://clio.fbi.gov/clio/standards/Electronic_Biometric_Transmission_Specification_(EBTS)_10.0_Final_20110209_2.pdf
    // Page 619 Amputated Bandaged Code Table
    // Page 253 Amputated Bandaged Code Subfield Definitions
    public class An2k2011_AmputatedBandagedCode
    {        
        /// <summary>
        /// Written into the struct and read back unchanged; no range is checked here.
        /// </summary>
        public int FrictionRidgePosition;
        public string AmpBandCode;

        public An2k2011_AmputatedBandagedCode() { }
        public An2k2011_AmputatedBandagedCode(int frp, string abc)
        {
            FrictionRidgePosition = frp;
            AmpBandCode = abc;
        }

        /// <summary>
        /// Builds a fresh struct on each call. The string is truncated on the object itself first,
        /// so after a call with a 12-character code the field holds only its first 9 characters.
        /// </summary>
        public An2k2011_AmputatedBandagedCodeStruct ToCStruct()
        {
            An2k2011_AmputatedBandagedCodeStruct outputStruct;

            outputStruct = new An2k2011_AmputatedBandagedCodeStruct();

            outputStruct.FrictionRidgePosition = FrictionRidgePosition;

            // A null code stays null in the struct rather than becoming an empty string.
            if (AmpBandCode != null)
            {
                if (AmpBandCode.Length > 9)
                    AmpBandCode = AmpBandCode.Substring(0, 9);
                outputStruct.AmpBandCode = string.Copy(AmpBandCode);
            }
            else
            {
                outputStruct.AmpBandCode = null;
            }

            return outputStruct;
        }
        
        /// <summary>
        /// Overwrites both fields from the struct, copying the string and then cutting it to 9
        /// characters, so a longer value from native code never reaches callers whole.
        /// </summary>
        public void FromCStruct(An2k2011_AmputatedBandagedCodeStruct input)
        {
            FrictionRidgePosition = input.FrictionRidgePosition;

            if (input.AmpBandCode != null)
            {
                AmpBandCode = string.Copy(input.AmpBandCode);

                if (AmpBandCode.Length > 9)
                    AmpBandCode = AmpBandCode.Substring(0, 9);
            }
            else
            {
                AmpBandCode = null;
            }
        }

        /// <summary>
        /// Maps each element through ToCStruct in order. Null or empty input gives null, and a null
        /// element makes the ToCStruct call throw NullReferenceException.
        /// </summary>
        public static An2k2011_AmputatedBandagedCodeStruct[] FromNetArrayToCArray(An2k2011_AmputatedBandagedCode[] ppc)
        {
            An2k2011_AmputatedBandagedCodeStruct[] ppcstruct;

            if (ppc == null || ppc.Length == 0) return null;
            ppcstruct = new An2k2011_AmputatedBandagedCodeStruct[ppc.Length];
            if (ppcstruct == null) return null;

            for (int pos = 0; pos < ppc.Length; pos++)
            {
                ppcstruct[pos] = ppc[pos].ToCStruct();
            }

            return ppcstruct;
        }

        /// <summary>
        /// ppcStructArray is read as the address of a slot that holds the pointer to the first
        /// struct, not as the first struct itself. ppcStructArrayNum must match how many structs
        /// lie there, since nothing here can check it.
        /// </summary>
        public static An2k2011_AmputatedBandagedCode[] FromCArrayToNetArray(IntPtr ppcStructArray, int ppcStructArrayNum)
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
                // Each element address is the first address plus pos times the marshalled size,
                // computed in long so the product cannot overflow int; with a 16-byte struct,
                // element 3 sits 48 bytes past the first.
                pArrayElem[pos] = new IntPtr(pFirstElem.ToInt64() + pos * (long)Marshal.SizeOf(typeof(An2k2011_AmputatedBandagedCodeStruct)));
            }

            An2k2011_AmputatedBandagedCode[] PPC;
            An2k2011_AmputatedBandagedCodeStruct PPCStruct;

            PPC = new An2k2011_AmputatedBandagedCode[ppcStructArrayNum];

            if (PPC == null)
            {
                return null;
            }

            for (int pos = 0; pos < ppcStructArrayNum; pos++)
            {
                // Each struct is read from its computed address and handed to a new object's
                // FromCStruct, so string truncation applies to every element.
                PPCStruct = (An2k2011_AmputatedBandagedCodeStruct)An2k_Utils.MarshalToStruct(pArrayElem[pos], typeof(An2k2011_AmputatedBandagedCodeStruct));

                PPC[pos] = new An2k2011_AmputatedBandagedCode();
                PPC[pos].FromCStruct(PPCStruct);
            }

            return PPC;
        }
    }
}
