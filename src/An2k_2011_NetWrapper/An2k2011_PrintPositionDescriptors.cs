/*
 * Converts a decimal finger position and its finger image code between a managed class and
 * An2k2011_PrintPositionDescriptorsStruct, capping the code at 9 characters in both directions.
 */
using An2k_2011_Net_Wrapper_Utilities;

namespace An2k_2011_NetWrapper
{
    // https://clio.fbi.gov/clio/standards/Electronic_Biometric_Transmission_Specification_(EBTS)_10.0_Final_20110209_2.pdf
    // Page 579 Friction Ridge Impression Position Descriptor Table
    public class An2k2011_PrintPositionDescriptors
    {
        /// <summary>
        /// Copied to and from the struct unchanged; no range is checked.
        /// </summary>
        public int DecimalFingerPosition;
        public string FingerImageCode;

        /*
         * filters the FingerImageCode for max number of characters (9)
         * 
         */
        public An2k2011_PrintPositionDescriptorsStruct ToCStruct()
        {
            An2k2011_PrintPositionDescriptorsStruct outputStruct = new An2k2011_PrintPositionDescriptorsStruct();

            outputStruct.DecimalFingerPosition = DecimalFingerPosition;
                        
            // The cut is made on the field itself, so the object keeps the shortened code after
            // the call. A null code skips the cut and stays null in the struct.
            if ( FingerImageCode != null && FingerImageCode.Length > 9 )
                FingerImageCode = FingerImageCode.Substring(0, 9);
            outputStruct.FingerImageCode = FingerImageCode != null ? string.Copy(FingerImageCode) : null;

            return outputStruct;
        }
        /*
         * filters the FingerImageCode for max number of characters (9)
         * 
         */
        public void FromCStruct(An2k2011_PrintPositionDescriptorsStruct input)
        {
            DecimalFingerPosition = input.DecimalFingerPosition;
                        
            // A null code from the struct clears the field to null instead of keeping the old
            // value.
            if (input.FingerImageCode != null)
            {
                FingerImageCode = string.Copy(input.FingerImageCode);

                if (FingerImageCode.Length > 9)
                    FingerImageCode = FingerImageCode.Substring(0, 9);
            }
            else
            {
                FingerImageCode = null;
            }
        }
    }
}
