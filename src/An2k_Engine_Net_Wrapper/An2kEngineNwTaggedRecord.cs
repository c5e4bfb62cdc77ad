/*
 * Wraps native tagged-record, field and subfield objects from the AN2K_LIB engine in managed
 * classes, each holding one unmanaged address in a protected buffer field. Creation methods give
 * the engine a small unmanaged slot and let it write the new object's address there. They then
 * read that address into buffer and free the slot. Readers work the other way: they copy native
 * string arrays or image bytes into managed arrays and then hand the native memory back to the
 * engine for release. Fields and subfields are built first and then linked with InsertSubfield and
 * InsertField, while SearchField and GetSubfields return wrappers around native objects that
 * already exist. Most methods report failure as an Int32 code from NW_AN2K_ERRORS and leave a
 * message in its static string, but GetSubfields and SearchField rethrow their exceptions instead.
 */
using System;
using System.Runtime.InteropServices;
using AN2K_NET_WRAPPER;
using An2k_Net_Wrapper_Utilities;
using An2k_Engine_Net_Wrapper_Utilities;
using An2k_2011_Net_Wrapper_Utilities;

namespace An2k_Engine_Net_Wrapper
{
    public class An2kEngineNw_SubfieldForTaggedRecord
    {
        /// <summary>
        /// Address of the native subfield: IntPtr.Zero until CreateFromValues succeeds or SetBuffer
        /// assigns one. Nothing in this class frees it.
        /// </summary>
        protected IntPtr buffer;

        /// <summary>
        /// Resets only the managed pointer; any native subfield it pointed to is not released here.
        /// </summary>
        public void Init()
        {
            buffer = IntPtr.Zero;
        }

        //constructor
        public An2kEngineNw_SubfieldForTaggedRecord()
        {
            Init();
        }

        /// <summary>
        /// The engine writes the address of a native array of string pointers into the slot and the
        /// count into numOfValuesToGet. Each entry is copied to a managed string, and null entries
        /// stay null. A success code with a null array means the engine gave no array or a count of
        /// zero.
        /// </summary>
        public Int32 GetValuesFromItems(out string[] pValuesToGet)
        {
            pValuesToGet = null;

            try
            {
                int numOfValuesToGet;

                IntPtr pPtr = IntPtr.Zero;
                // Unmanaged slot, initialised to a null address, that the engine overwrites with
                // the array's address. Every path that doesn't throw frees it with FreeHGlobal.
                IntPtr pValuesPtr = An2k_Utils.MarshalToPointer(pPtr);

                int res = An2k_Engine_NetWrapper.GB_AN_ENGINE_GetValuesFromSubfieldForTaggedRecords(buffer, pValuesPtr, out numOfValuesToGet);
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(pValuesPtr);
                    pValuesToGet = null;
                    return res;
                }

                // Reads back the address the engine stored in the slot.
                pPtr = (IntPtr)An2k_Utils.MarshalToStruct(pValuesPtr, typeof(IntPtr));
                if (pPtr != IntPtr.Zero && numOfValuesToGet > 0)
                {
                    pValuesToGet = new string[numOfValuesToGet];

                    // Copies the whole pointer table at once. For 3 values on a 64-bit process
                    // IntPtr.Size is 8, so 24 bytes are copied and entry 2 starts at byte 16.
                    byte[] buff = new byte[IntPtr.Size * numOfValuesToGet];
                    Marshal.Copy(pPtr, buff, 0, buff.Length);

                    for (int cnt = 0; cnt < numOfValuesToGet; cnt++)
                    {
                        // Each pointer-sized slice is moved into a temporary unmanaged block so
                        // MarshalToStruct can read it as an IntPtr; the block is freed at the end
                        // of each pass.
                        IntPtr tmpVal = Marshal.AllocHGlobal(IntPtr.Size);
                        Marshal.Copy(buff, cnt * IntPtr.Size, tmpVal, IntPtr.Size);

                        IntPtr strPtr = (IntPtr)An2k_Utils.MarshalToStruct(tmpVal, typeof(IntPtr));
                        if (strPtr != IntPtr.Zero)
                        {
                            pValuesToGet[cnt] = An2k_Utils.GetStringFromIntPtr(strPtr, 0);
                        }
                        else
                        {
                            pValuesToGet[cnt] = null;
                        }
                        Marshal.FreeHGlobal(tmpVal);
                    }

                    // Must come after the loop: the strings read above live in this native array,
                    // so freeing it earlier would have GetStringFromIntPtr read released memory.
                    An2k_Engine_NetWrapper.GB_AN_ENGINE_FreeStringArray(pPtr, numOfValuesToGet);
                }
                else
                {
                    pValuesToGet = null;
                }
                Marshal.FreeHGlobal(pValuesPtr);

                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception e)
            {
                // Exceptions become a return code. The message goes into the shared static
                // NW_AN2K_DLL_EXCEPTION_STRING, which any later failure that sets it overwrites.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_SubfieldForTaggedRecord.GetValuesFromItems: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        /// <summary>
        /// Builds a new native subfield holding the given strings, marshalled as ANSI, and stores
        /// its address in buffer. A null values array throws at values.Length and is reported as
        /// the exception code.
        /// </summary>
        public Int32 CreateFromValues(string[] values)
        {
            try
            {
                // Because buffer is cleared first, a failed call leaves the object holding
                // IntPtr.Zero rather than its previous subfield, and the old native subfield is
                // not freed.
                buffer = IntPtr.Zero;
                IntPtr bufferPtr = An2k_Utils.MarshalToPointer(buffer);

                int ret = An2k_Engine_NetWrapper.GB_AN_ENGINE_CreateSubFieldFromValuesForTaggedRecords(bufferPtr, values, values.Length);
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(bufferPtr);
                    return ret;
                }

                // On success the engine has written the new subfield's address into the slot, so
                // it is read before the slot is freed.
                buffer = (IntPtr)An2k_Utils.MarshalToStruct(bufferPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(bufferPtr);

                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_SubfieldForTaggedRecord.CreateFromValues: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }
        public IntPtr GetBuffer()
        {
            return buffer;
        }

        /// <summary>
        /// Replaces the pointer without releasing the old one. GetSubfields uses this to wrap
        /// subfield addresses read from a field, without copying them.
        /// </summary>
        public void SetBuffer(IntPtr Buf)
        {
            buffer = Buf;
        }
    }

    /// <summary>
    /// Managed handle to one native tagged-record field. recordType and fieldId mirror the values
    /// it was created or found with; both are 0 before creation and after a failed create.
    /// </summary>
    public class An2kEngineNw_FieldForTaggedRecord
    {
        public uint recordType;
        public uint fieldId;

        /// <summary>
        /// Address of the native field, set by the Create methods, SetBuffer or SearchField.
        /// </summary>
        protected IntPtr buffer;

        public void Init()
        {
            fieldId = 0;
            recordType = 0;
            buffer = IntPtr.Zero;
        }

        //constructor
        public An2kEngineNw_FieldForTaggedRecord()
        {
            Init();
        }

        public IntPtr GetBuffer()
        {
            return buffer;
        }

        public void SetBuffer(IntPtr buf)
        {
            buffer = buf;
        }

        /// <summary>
        /// Uses the same slot, copy and free order as the subfield GetValuesFromItems, but passes
        /// this field's address to the field-level engine call.
        /// </summary>
        public Int32 GetValuesFromItems(out string[] pValuesToGet)
        {
            pValuesToGet = null;
            try
            {
                int numOfValuesToGet;

                IntPtr pPtr = IntPtr.Zero;

                IntPtr pValuesPtr = An2k_Utils.MarshalToPointer(pPtr);

                int res = An2k_Engine_NetWrapper.GB_AN_ENGINE_GetValuesFromFieldForTaggedRecords(buffer, pValuesPtr, out numOfValuesToGet);
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(pValuesPtr);
                    pValuesToGet = null;
                    return res;
                }

                pPtr = (IntPtr)An2k_Utils.MarshalToStruct(pValuesPtr, typeof(IntPtr));
                if (pPtr != IntPtr.Zero && numOfValuesToGet > 0)
                {
                    pValuesToGet = new string[numOfValuesToGet];

                    byte[] buff = new byte[IntPtr.Size * numOfValuesToGet];
                    // All numOfValuesToGet pointers are copied out before any string is read. The
                    // array is released with GB_AN_ENGINE_FreeStringArray only after the loop.
                    Marshal.Copy(pPtr, buff, 0, buff.Length);

                    for (int cnt = 0; cnt < numOfValuesToGet; cnt++)
                    {
                        IntPtr tmpVal = Marshal.AllocHGlobal(IntPtr.Size);
                        Marshal.Copy(buff, cnt * IntPtr.Size, tmpVal, IntPtr.Size);

                        IntPtr strPtr = (IntPtr)An2k_Utils.MarshalToStruct(tmpVal, typeof(IntPtr));
                        if (strPtr != IntPtr.Zero)
                        {
                            pValuesToGet[cnt] = An2k_Utils.GetStringFromIntPtr(strPtr, 0);
                        }
                        else
                        {
                            pValuesToGet[cnt] = null;
                        }
                        Marshal.FreeHGlobal(tmpVal);
                    }

                    An2k_Engine_NetWrapper.GB_AN_ENGINE_FreeStringArray(pPtr, numOfValuesToGet);
                }
                else
                {
                    pValuesToGet = null;
                }
                Marshal.FreeHGlobal(pValuesPtr);

                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_FieldForTaggedRecord.GetValuesFromItems: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        /// <summary>
        /// Builds an image field for a record of the given type from raw image bytes. The bytes are
        /// copied into a temporary unmanaged block for the call and freed right after it, whatever
        /// the result. On success fieldId is set to 999 rather than to a caller-chosen id.
        /// </summary>
        public Int32 CreateFromImage(uint type, byte[] imageBuffer)
        {
            try
            {
                buffer = IntPtr.Zero;
                IntPtr bufferPtr = An2k_Utils.MarshalToPointer(buffer);

                IntPtr bufferImg = System.Runtime.InteropServices.Marshal.AllocHGlobal(imageBuffer.Length);
                if (bufferImg == IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(bufferPtr);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                Marshal.Copy(imageBuffer, 0, bufferImg, imageBuffer.Length);

                // (int)type reinterprets the uint, so a type above int.MaxValue reaches the engine
                // as a negative number; the other Create calls cast the same way.
                int ret = An2k_Engine_NetWrapper.GB_AN_ENGINE_CreateImageFieldForTaggedRecord(bufferPtr, (int)type, bufferImg, imageBuffer.Length);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(bufferImg);
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(bufferPtr);
                    recordType = 0;
                    fieldId = 0;
                    return ret;
                }

                buffer = (IntPtr)An2k_Utils.MarshalToStruct(bufferPtr, typeof(IntPtr));
                recordType = type;
                fieldId = 999;
                System.Runtime.InteropServices.Marshal.FreeHGlobal(bufferPtr);

                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_FieldForTaggedRecord.CreateAsImageField: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        /// <summary>
        /// Builds a native field of the given record type and id from the strings. Type and id are
        /// recorded only after the engine succeeds; on failure both reset to 0 and buffer stays
        /// IntPtr.Zero.
        /// </summary>
        public Int32 CreateFromValues(uint type, uint id, string[] values)
        {
            try
            {
                buffer = IntPtr.Zero;
                IntPtr bufferPtr = An2k_Utils.MarshalToPointer(buffer);

                int ret = An2k_Engine_NetWrapper.GB_AN_ENGINE_CreateFieldFromValuesForTaggedRecords(bufferPtr, (int)type, (int)id, values, values.Length);
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(bufferPtr);
                    recordType = 0;
                    fieldId = 0;
                    return ret;
                }

                buffer = (IntPtr)An2k_Utils.MarshalToStruct(bufferPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(bufferPtr);
                recordType = type;
                fieldId = id;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_FieldForTaggedRecord.CreateFromValues: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        /// <summary>
        /// Creates a native field with no values, which InsertSubfield can then fill. It follows
        /// the same slot and reset rules as CreateFromValues.
        /// </summary>
        public Int32 CreateEmpty(uint type, uint id)
        {
            try
            {
                buffer = IntPtr.Zero;
                IntPtr bufferPtr = An2k_Utils.MarshalToPointer(buffer);

                int ret = An2k_Engine_NetWrapper.GB_AN_ENGINE_CreateEmptyFieldForTaggedRecords(bufferPtr, (int)type, (int)id);
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(bufferPtr);
                    recordType = 0;
                    fieldId = 0;
                    return ret;
                }

                buffer = (IntPtr)An2k_Utils.MarshalToStruct(bufferPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(bufferPtr);
                recordType = type;
                fieldId = id;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_FieldForTaggedRecord.CreateEmpty: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        /// <summary>
        /// Passes both native addresses as they are and returns the engine's code unchanged. A null
        /// argument throws at GetBuffer and yields the exception code.
        /// </summary>
        public Int32 InsertSubfield(An2kEngineNw_SubfieldForTaggedRecord subfieldToInsert)
        {
            try
            {
                int ret = An2k_Engine_NetWrapper.GB_AN_ENGINE_InsertSubfieldIntoFieldForTaggedRecords(buffer, subfieldToInsert.GetBuffer());
                return ret;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_FieldForTaggedRecord.InsertSubfield: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        /// <summary>
        /// Reads the An2k_Field struct at buffer to get num_subfields and the address of its
        /// subfield pointer table. Each table entry then becomes a new wrapper through SetBuffer.
        /// Unlike most methods here, it throws on error instead of returning a code.
        /// </summary>
        public An2kEngineNw_SubfieldForTaggedRecord[] GetSubfields()
        {
            try
            {
                An2k_Field f = (An2k_Field)An2k_Utils.MarshalToStruct(buffer, typeof(An2k_Field));

                // Example: 2 subfields on a 64-bit process copy 16 bytes, with entry 1 at offset
                // 8.
                byte[] buff = new byte[IntPtr.Size * f.num_subfields];
                Marshal.Copy(f.subfields, buff, 0, buff.Length);

                An2kEngineNw_SubfieldForTaggedRecord[] pSubfields = new An2kEngineNw_SubfieldForTaggedRecord[f.num_subfields];

                for (int cnt = 0; cnt < f.num_subfields; cnt++)
                {
                    IntPtr tmpVal = Marshal.AllocHGlobal(IntPtr.Size);
                    Marshal.Copy(buff, cnt * IntPtr.Size, tmpVal, IntPtr.Size);

                    IntPtr subfPtr = (IntPtr)An2k_Utils.MarshalToStruct(tmpVal, typeof(IntPtr));
                    An2k_Subfield sf = (An2k_Subfield)An2k_Utils.MarshalToStruct(subfPtr, typeof(An2k_Subfield));

                    pSubfields[cnt] = new An2kEngineNw_SubfieldForTaggedRecord();
                    // The wrapper holds the same address as the field's table entry, not a copy of
                    // the subfield.
                    pSubfields[cnt].SetBuffer(subfPtr);
                    Marshal.FreeHGlobal(tmpVal);
                }

                return pSubfields;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_FieldForTaggedRecord.GetSubfields: " + e.Message;
                // Rethrows with the stored message, so callers get an exception rather than an
                // error code.
                throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            }
        }
    }

    /// <summary>
    /// Base holder for a native record address plus its managed record type and IDC. The setters
    /// change only these managed values, never the native record.
    /// </summary>
    public class An2kEngineNw_Record
    {
        public uint recordType;
        public int recordIdc;

        protected IntPtr buffer;

        public IntPtr GetBuffer()
        {
            return buffer;
        }

        public void SetBuffer(IntPtr ptr)
        {
            buffer = ptr;
        }

        public void SetRecordType(uint type)
        {
            recordType = type;
        }

        public void SetIdc(int idc)
        {
            recordIdc = idc;
        }
    }

    public class An2kEngineNw_TaggedRecord : An2kEngineNw_Record
    {
        /// <summary>
        /// Marks the record as not created: IDC -1, type 0, no native address. The constructor
        /// calls it, so an override in a derived class runs before that class's own constructor
        /// body.
        /// </summary>
        public virtual void Init()
        {
            recordIdc = -1;
            recordType = 0;
            buffer = IntPtr.Zero;
        }

        //constructor
        public An2kEngineNw_TaggedRecord()
        {
            Init();
        }

        /// <summary>
        /// The engine writes a native buffer address into the slot and its length into imgLen. The
        /// bytes are copied and that buffer is released through
        /// An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem. A success code with a null array means
        /// the length was 0 or the address was null.
        /// </summary>
        public Int32 GetImage(out byte[] imageBuffer)
        {
            imageBuffer = null;

            try
            {
                int imgLen;

                IntPtr pPtr = IntPtr.Zero;
                IntPtr pImagePtr = An2k_Utils.MarshalToPointer(pPtr);

                int res = An2k_Engine_NetWrapper.GB_AN_ENGINE_GetImageFieldFromTaggedRecord(buffer, pImagePtr, out imgLen);
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(pImagePtr);
                    imageBuffer = null;
                    return res;
                }

                // The slot is freed separately on each branch: here after its address is read, and
                // below without reading it when imgLen is 0 or less.
                if (imgLen > 0)
                {
                    pPtr = (IntPtr)An2k_Utils.MarshalToStruct(pImagePtr, typeof(IntPtr));
                    Marshal.FreeHGlobal(pImagePtr);
                    if (pPtr != IntPtr.Zero)
                    {
                        imageBuffer = new byte[imgLen];

                        System.Runtime.InteropServices.Marshal.Copy(pPtr, imageBuffer, 0, imgLen);
                        An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(pPtr);
                    }
                    else
                    {
                        imageBuffer = null;
                    }
                }
                else
                {
                    Marshal.FreeHGlobal(pImagePtr);
                    imageBuffer = null;
                }


                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_TaggedRecord.GetImage: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        /// <summary>
        /// Asks the engine for an empty tagged record of the given type and IDC and stores its
        /// address in buffer. The managed type and IDC are updated only on success, and reset to 0
        /// and -1 on failure.
        /// </summary>
        public Int32 CreateEmpty(uint type, int idc)
        {
            try
            {
                buffer = IntPtr.Zero;
                IntPtr bufferPtr = An2k_Utils.MarshalToPointer(buffer);

                int ret = An2k_Engine_NetWrapper.GB_AN_ENGINE_CreateEmptyTaggedRecord(bufferPtr, (int)type, idc);
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(bufferPtr);
                    recordType = 0;
                    recordIdc = -1;
                    return ret;
                }

                //retrieve record inside the pointer
                buffer = (IntPtr)An2k_Utils.MarshalToStruct(bufferPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(bufferPtr);

                recordType = type;
                recordIdc = idc;

                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_TaggedRecord.CreateEmpty: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        /// <summary>
        /// Links a created field into this record and returns the engine's code unchanged.
        /// </summary>
        public Int32 InsertField(An2kEngineNw_FieldForTaggedRecord fieldToInsert)
        {
            try
            {
                int ret = An2k_Engine_NetWrapper.GB_AN_ENGINE_InsertFieldIntoTaggedRecord(buffer, fieldToInsert.GetBuffer());
                return ret;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_TaggedRecord.InsertField: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        /// <summary>
        /// Returns a wrapper around the engine's address for the field with this id. It returns
        /// null for any non-success code, so not-found and other engine errors look the same. The
        /// wrapper copies this record's recordType and takes fieldId from the argument.
        /// </summary>
        public An2kEngineNw_FieldForTaggedRecord SearchField(int fieldId)
        {
            try
            {
                An2kEngineNw_FieldForTaggedRecord field = new An2kEngineNw_FieldForTaggedRecord();
                // The new field's buffer is IntPtr.Zero, so the slot starts out holding a null
                // address that the engine overwrites.
                IntPtr fieldPtr = An2k_Utils.MarshalToPointer(field.GetBuffer());

                int ret = An2k_Engine_NetWrapper.GB_AN_ENGINE_SearchFieldInTaggedRecord(buffer, fieldId, fieldPtr);
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(fieldPtr);
                    return null;
                }
                field.SetBuffer((IntPtr)An2k_Utils.MarshalToStruct(fieldPtr, typeof(IntPtr)));
                Marshal.FreeHGlobal(fieldPtr);
                field.recordType = recordType;
                field.fieldId = (uint)fieldId;

                return field;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_TaggedRecord.SearchField: " + e.Message;
                // Exceptions are rethrown rather than turned into null, so callers face both
                // outcomes.
                throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            }
        }
    }
}
