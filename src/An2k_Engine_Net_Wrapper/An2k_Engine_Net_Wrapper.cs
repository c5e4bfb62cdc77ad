/*
 * Wraps a native engine that builds record and container structures, moving data between managed
 * and unmanaged memory with Marshal. An2kEngineNw_BinaryRecord.Create copies a six-byte
 * finger-position array and an image into unmanaged blocks and calls the native creator. It keeps
 * the returned record address in the inherited buffer, along with managed copies of its inputs.
 * An2kEngineNw_AnsiNist holds the address of one native container. CreateEmpty must succeed first;
 * then InsertRecord adds native records by address, GetRecordFromListAtIndex reads one back, and
 * WriteToBuffer serializes the container to bytes. Most methods report failure as NW_AN2K_ERRORS
 * codes and store exception text in a shared static string.
 */
using System;
using System.Runtime.InteropServices;
using AN2K_NET_WRAPPER;
using An2k_Net_Wrapper_Utilities;
using An2k_Engine_Net_Wrapper_Utilities;
using An2k_2011_Net_Wrapper_Utilities;

namespace An2k_Engine_Net_Wrapper
{
    /// <summary>
    /// Pairs a native binary image record with managed copies of the values it was built from;
    /// Create fills both at once.
    /// </summary>
    public class An2kEngineNw_BinaryRecord: An2kEngineNw_Record
    {
        /// <summary>
        /// Stays -1, as set by Init, until a Create call succeeds.
        /// </summary>
        public int recordImpressionType;

        /// <summary>
        /// Six-byte managed copy of the fgp argument; null until Create succeeds.
        /// </summary>
        public byte[] recordFgp;

        public int recordImageScanResolution;

        public int recordHorizontalNumberOfPixels;

        public int recordVerticalNumberOfPixels;

        public int recordCompressionAlgorithm;

        /// <summary>
        /// Managed copy of the image bytes given to Create, with the same length as that argument.
        /// </summary>
        public byte[] recordImageBuffer;

        public An2kEngineNw_BinaryRecord()
        {
            Init();
        }

        /// <summary>
        /// Resets every field to its unset state: buffer to IntPtr.Zero, recordType to 0, the int
        /// fields to -1 and both arrays to null. Create calls it after a native failure, so a
        /// failed call leaves the object in this state.
        /// </summary>
        public void Init()
        {
            buffer = IntPtr.Zero;
            recordType = 0;
            recordIdc = -1;
            recordImpressionType = -1;
            recordImageScanResolution = -1;
            recordHorizontalNumberOfPixels = -1;
            recordVerticalNumberOfPixels = -1;
            recordCompressionAlgorithm = -1;
            recordFgp = null;
            recordImageBuffer = null;
        }

        /// <summary>
        /// Only the first six bytes of fgp are used: an eight-byte array is cut to six, and a
        /// four-byte array is rejected with NW_AN2K_DLL_BAD_PARAMETER. A null fgp or imageBuffer
        /// throws inside the try, and the catch turns that into NW_AN2K_DLL_EXCEPTION.
        /// </summary>
        public virtual int Create(uint type, Int32 idc, Int32 impressionType, byte[] fgp, Int32 imageScanResolution, Int32 horizontalNumberOfPixels, Int32 verticalNumberOfPixels, Int32 compressionAlgorithm, byte[] imageBuffer)
        {
            try
            {
                IntPtr bufferIntPtr;
                IntPtr bufferStructIntPtr;
                bool ok_ptr;
                int res;

                //check fgp array size
                ok_ptr = (fgp.Length >= 6) ? true : false;
                if (!ok_ptr)
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;

                //alloc memor for out parameter
                buffer = new IntPtr();
                bufferIntPtr = An2k_Utils.MarshalToPointer(buffer);

                //alloc memory for image buffer
                bufferStructIntPtr = Marshal.AllocHGlobal(imageBuffer.Length);
                ok_ptr = (bufferStructIntPtr != IntPtr.Zero) ? true : false;
                if (!ok_ptr)
                {
                    Marshal.FreeHGlobal(bufferIntPtr);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                Marshal.Copy(imageBuffer, 0, bufferStructIntPtr, imageBuffer.Length);

                //alloc memory for fgp array
                IntPtr fgPos = Marshal.AllocHGlobal(6);
                ok_ptr = (fgPos != IntPtr.Zero) ? true : false;
                if (!ok_ptr)
                {
                    Marshal.FreeHGlobal(bufferStructIntPtr);
                    Marshal.FreeHGlobal(bufferIntPtr);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                Marshal.Copy(fgp, 0, fgPos, 6);

                // The native side gets the slot address rather than buffer itself so it can hand
                // back the record it allocates; imageBuffer.Length is passed as the image size.
                res = An2k_Engine_NetWrapper.GB_AN_ENGINE_CreateBinaryRecord(bufferIntPtr,
                                                                        (int)type,
                                                                        idc,
                                                                        impressionType,
                                                                        fgPos,
                                                                        imageScanResolution,
                                                                        horizontalNumberOfPixels,
                                                                        verticalNumberOfPixels,
                                                                        compressionAlgorithm,
                                                                        bufferStructIntPtr,
                                                                        imageBuffer.Length);
                // Both staged blocks are released before the result is checked, so later paths
                // only have the out-parameter slot left to free.
                Marshal.FreeHGlobal(bufferStructIntPtr);
                Marshal.FreeHGlobal(fgPos);
                ok_ptr = (res == NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR) ? true : false;
                if (!ok_ptr)
                {
                    // On failure the slot is freed and Init clears the fields, so buffer is
                    // IntPtr.Zero again and the native error code is returned unchanged.
                    Marshal.FreeHGlobal(bufferIntPtr);
                    Init();
                    return res;
                }

                // Reads back the record address that the native call wrote into the slot; the slot
                // is freed once it has been read.
                buffer = (IntPtr)An2k_Utils.MarshalToStruct(bufferIntPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(bufferIntPtr);

                // The managed fields are set only after the native record exists, so they mirror
                // the values it was built from.
                recordType = type;
                recordIdc = idc;
                recordImpressionType = impressionType;
                recordImageScanResolution = imageScanResolution;
                recordHorizontalNumberOfPixels = horizontalNumberOfPixels;
                recordVerticalNumberOfPixels = verticalNumberOfPixels;
                recordCompressionAlgorithm = compressionAlgorithm;
                recordFgp = new byte[6];

                //check for memory allocation
                ok_ptr = (recordFgp != null) ? true : false;
                if (!ok_ptr)
                {
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                Array.Copy(fgp, recordFgp, 6);
                

                recordImageBuffer = new byte[imageBuffer.Length];

                //check for memory allocation
                ok_ptr = (recordImageBuffer != null) ? true : false;
                if (!ok_ptr)
                {
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                Array.Copy(imageBuffer, recordImageBuffer, imageBuffer.Length);

                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;


            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_BinaryRecord.Create: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }
    }

    /// <summary>
    /// Holds the address of one native container struct in buffer; every method except CreateEmpty
    /// reads that address, so CreateEmpty has to succeed first.
    /// </summary>
    public class An2kEngineNw_AnsiNist
    {
        protected IntPtr buffer;

        public An2kEngineNw_AnsiNist()
        {
            buffer = IntPtr.Zero;
        }

        /// <summary>
        /// Uses the same out-parameter slot pattern as the binary record's Create. If the native
        /// call fails, buffer keeps the zero value it was just given, and the slot is still freed
        /// before the code is returned.
        /// </summary>
        public int CreateEmpty()
        {
            try
            {
                int ret;

                //alloc memor for out parameter
                buffer = new IntPtr();
                IntPtr bufferIntPtr = An2k_Utils.MarshalToPointer(buffer);

                ret = An2k_Engine_NetWrapper.GB_AN_ENGINE_CreateEmptyAnsiNistStruct(bufferIntPtr);

                if (ret == NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    buffer = (IntPtr)An2k_Utils.MarshalToStruct(bufferIntPtr, typeof(IntPtr));
                }

                Marshal.FreeHGlobal(bufferIntPtr);

                return ret;
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_AnsiNist.CreateEmpty: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        public int InsertRecord(An2kEngineNw_Record recordToInsert, int index, bool autoIdc)
        {
            try
            {
                // Hands the record's native address and this container's address straight to the
                // engine, converting autoIdc to 1 or 0, and returns the engine's code unchanged.
                return An2k_Engine_NetWrapper.GB_AN_ENGINE_InsertRecordInAnsiNist(recordToInsert.GetBuffer(), buffer, index, autoIdc ? 1 : 0);
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_AnsiNist.InsertRecord: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }


        /// <summary>
        /// Has no try/catch, so marshalling errors reach the caller. Returns null when index is at
        /// or beyond num_records.
        /// </summary>
        public An2kEngineNw_Record GetRecordFromListAtIndex(int index)
        {
            AN2K_Struct ansiNistStruct = (AN2K_Struct)An2k_Utils.MarshalToStruct(buffer, typeof(AN2K_Struct));

            if(index < ansiNistStruct.num_records){
                // Copies the whole native array of record pointers into managed bytes: num_records
                // entries of IntPtr.Size bytes each.
                byte[] recordIntPtrArray = new byte[IntPtr.Size * ansiNistStruct.num_records];
                Marshal.Copy(ansiNistStruct.records, recordIntPtrArray, 0, recordIntPtrArray.Length);

                IntPtr recordsIntPtr = Marshal.AllocHGlobal(IntPtr.Size);
                // Moves entry index into a pointer-sized unmanaged slot so it can be read back as
                // an IntPtr; in a 64-bit process, index 2 takes bytes 16 to 23.
                Marshal.Copy(recordIntPtrArray, index * IntPtr.Size, recordsIntPtr, IntPtr.Size);

                IntPtr recordStructIntPtr = (IntPtr)An2k_Utils.MarshalToStruct(recordsIntPtr, typeof(IntPtr));
                // The record struct is read only to learn its type; the returned wrapper is given
                // the record's native address inside the container.
                AN2K_Record recordStruct = (AN2K_Record)An2k_Utils.MarshalToStruct(recordStructIntPtr, typeof(AN2K_Record));

                An2kEngineNw_Record record = new An2kEngineNw_Record();
                record.SetBuffer(recordStructIntPtr);
                record.SetRecordType(recordStruct.type);
                Marshal.FreeHGlobal(recordsIntPtr);
                return record;
            }
            return null;
        }

        /// <summary>
        /// Unlike the other methods, this one rethrows after an exception instead of returning a
        /// code, and it returns null when the native writer reports an error.
        /// </summary>
        public byte[] WriteToBuffer()
        {
            try
            {
                AN2K_Struct ansiNistStruct = (AN2K_Struct)An2k_Utils.MarshalToStruct(buffer, typeof(AN2K_Struct));
                IntPtr bufferOut = new IntPtr();
                IntPtr bufferOutOut = An2k_Utils.MarshalToPointer(bufferOut);
                Int32 bufferSize;

                // ansiNistStruct is a managed copy of the native container, passed by reference.
                // The writer stores the address of its output in the slot and the output length in
                // bufferSize.
                int ret = An2kdll_NetWrapper.write_ANSI_NIST_2_buffer(bufferOutOut, out bufferSize, ref ansiNistStruct);
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {                   
                    Marshal.FreeHGlobal(bufferOutOut);
                    return null;
                }

                bufferOut = (IntPtr)An2k_Utils.MarshalToStruct(bufferOutOut, typeof(IntPtr));
                Marshal.FreeHGlobal(bufferOutOut);
                byte[] bufferArray = new byte[bufferSize];
                // Copies exactly bufferSize bytes into a managed array before the native output
                // block is released, so the returned array does not depend on that block.
                Marshal.Copy(bufferOut, bufferArray, 0, bufferSize);

                An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(bufferOut);

                return bufferArray;
                
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2kEngineNw_AnsiNist.WriteToBuffer: " + e.Message;
                throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            }
        }
    }
}
