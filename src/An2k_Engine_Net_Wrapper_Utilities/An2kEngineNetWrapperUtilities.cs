/*
 * Declares the P/Invoke entry points into AN2K_LIB.dll that the tagged-record wrappers call, and
 * adds a helper that reads one text value from a record field. The wrapper classes pass pointer
 * outputs such as outField as the address of a pointer slot they allocate and the engine fills.
 * Every entry point returns an int code checked against NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR,
 * except GB_AN_ENGINE_Free, which returns nothing.
 */
using System;
using AN2K_NET_WRAPPER;

namespace An2k_Engine_Net_Wrapper_Utilities
{
    
    /// <summary>
    /// Static P/Invoke declarations. CharSet.Ansi makes each String[] argument marshal as an array
    /// of ANSI char pointers.
    /// </summary>
    public class An2k_Engine_NetWrapper
    {
        /// <summary>
        /// The array and its count are passed separately, so callers pass values.Length to keep
        /// them in step.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_CreateSubFieldFromValuesForTaggedRecords(IntPtr outSubField, String[] valuesToInsertArray, int numOfValuesToInsert);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_CreateEmptyFieldForTaggedRecords(IntPtr outField, int recordType, int fieldId);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_InsertSubfieldIntoFieldForTaggedRecords(IntPtr fieldToUpdate, IntPtr subfieldToInsert);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_CreateFieldFromValuesForTaggedRecords(IntPtr outField, int recordType, int fieldId, String[] valuesToInsertArray, int numOfValuesToInsert);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_CreateImageFieldForTaggedRecord(IntPtr outField, int recordType, IntPtr imageBuffer, int imageBufferLen);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_CreateEmptyTaggedRecord(IntPtr outRecord, int recordType, int Idc);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_InsertFieldIntoTaggedRecord(IntPtr recordToUpdate, IntPtr fieldToInsert);

        /// <summary>
        /// Takes the image as an unmanaged pointer with an explicit byte length, and the other
        /// record values as plain ints.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_CreateBinaryRecord(IntPtr outRecord, int recordType, int Idc, int impressionType, IntPtr fgp, int imageScanResolution, int horizontalNumberOfPixels, int verticalNumberOfPixels, int compressionAlgorithm, IntPtr imageBuffer, int imageBufferLen);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_CreateEmptyAnsiNistStruct(IntPtr pAnsinistToBeCreated);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_InsertRecordInAnsiNist(IntPtr RecordToBeInserted, IntPtr ansi_nist, int RecordIndex, int AutomaticIDC);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_SearchFieldInTaggedRecord(IntPtr recordToLookup, int FieldId, IntPtr FoundField);

        /// <summary>
        /// The wrappers read a native string-pointer array address out of pValuesToGet and later
        /// release that array with GB_AN_ENGINE_FreeStringArray.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_GetValuesFromFieldForTaggedRecords(IntPtr inField, IntPtr pValuesToGet, out int pNumOfValuesToGet);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_GetValuesFromSubfieldForTaggedRecords(IntPtr inSubField, IntPtr pValuesToGet, out int pNumOfValuesToGet);

        /// <summary>
        /// The wrappers release the buffer written to pImageBuffer through
        /// GB_AN_ENGINE_FreeGenericMem, which is not declared in this class.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_GetImageFieldFromTaggedRecord(IntPtr recordToRead, IntPtr pImageBuffer, out int imgLen);

        /// <summary>
        /// The wrappers pass the same count that the matching Get call returned.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GB_AN_ENGINE_FreeStringArray(IntPtr ValuesToFree, int numOfValuesToFree);

        [System.Runtime.InteropServices.DllImport("AN2K_LIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void GB_AN_ENGINE_Free(IntPtr anStructToBeFreed, IntPtr recordToBeFreed, IntPtr fieldToBeFreed, IntPtr subfieldToBeFreed, IntPtr itemToBeFreed);
    }

    public class An2kEngineNetWrapperUtilities
    {
        /// <summary>
        /// Returns the first value of field fieldId in recToRead and ignores any extra values. It
        /// returns null when SearchField finds nothing or the field has no values. An error code
        /// from GetValuesFromItems, or an exception from SearchField, ends in a thrown Exception.
        /// </summary>
        public static string GetStringFromTaggedRecordField(An2k_Engine_Net_Wrapper.An2kEngineNw_TaggedRecord recToRead, uint fieldId)
        {
            try
            {
                An2k_Engine_Net_Wrapper.An2kEngineNw_FieldForTaggedRecord pfield = recToRead.SearchField((int)fieldId);
                if (pfield != null)
                {
                    String[] values;

                    int res = pfield.GetValuesFromItems(out values);
                    // The throw below is caught by this method's own catch and rewrapped, so the
                    // final message is the catch prefix followed by this text with the code and
                    // field id.
                    if (res != AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                    {
                        AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING =
                            "GetStringFromTaggedRecordField returned " + (res) + " for field " + fieldId;

                        throw new Exception(AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                    }
                    // A null array, which GetValuesFromItems gives for a count of zero, returns
                    // null just as an empty one does.
                    if (values != null && values.Length >= 1)
                    {
                        return values[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                // Every exception from the try, including the one thrown above, is replaced by a
                // new Exception carrying the prefixed message; the original is not kept as an
                // inner exception.
                AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Type1Record.GetInfo: " + e.Message;
                throw new Exception(AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            }
        }


    }

}
