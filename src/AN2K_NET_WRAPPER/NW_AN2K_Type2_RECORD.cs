using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using An2k_Net_Wrapper_Utilities;

namespace AN2K_NET_WRAPPER
{
    /// <summary>
    /// This class create and represents the wrapper for the type-2 AN2K Record within ANSI/NIST.
    /// </summary>
    public class NW_AN2K_Type2_RECORD : NW_AN2K_RECORD
    {
        /// <summary>
        /// Meta data associated with the type 2 record which is stored in the ANSI/NIST file.
        /// </summary>
        public NW_AN2K_Type2_StoredInfo Info
        {
            get
            {
                try
                {
                    // A zero RecPtr means no record has been created or loaded on this object yet,
                    // so there is nothing to query.
                    if (this.RecPtr != IntPtr.Zero)
                    {
                        AN2K_Record rec = (AN2K_Record)An2k_Utils.MarshalToStruct(this.RecPtr, typeof(AN2K_Record));
                        //allocate unmanaged memory for strings returned
                        IntPtr MakP = Marshal.AllocHGlobal(25);
                        // The sizes 25, 25 and 50 must stay equal to the lengths passed to
                        // GetStringFromIntPtr further down. Changing one without the other reads
                        // past the buffer or cuts the text short.
                        IntPtr ModlP = Marshal.AllocHGlobal(25);
                        IntPtr SerP = Marshal.AllocHGlobal(50);
                        IntPtr AmpPtr = IntPtr.Zero;
                        // The slot behind AmpP starts out holding IntPtr.Zero, and
                        // Get_EFTStype2_Info writes the address of its amputation list into it. If
                        // no list is written, the slot still reads zero at the check below.
                        IntPtr AmpP = An2k_Utils.MarshalToPointer(AmpPtr);
                        int res = An2kdll_NetWrapper.Get_EFTStype2_Info(ref rec, MakP, ModlP, SerP, AmpP);

                        // Failures are reported through the shared exception string, and the
                        // getter returns null instead of throwing. Callers must check for null.
                        if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                        {
                            NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Get_EFTStype2_Info returned: " + res;
                            Marshal.FreeHGlobal(MakP);
                            Marshal.FreeHGlobal(ModlP);
                            Marshal.FreeHGlobal(SerP);
                            Marshal.FreeHGlobal(AmpP);
                            return null;
                        }
                        // This reads back the list address that the native call stored in the
                        // slot. It reads the slot, not the AmpPtr local, which still holds zero
                        // from before the call.
                        AmpPtr = (IntPtr)An2k_Utils.MarshalToStruct(AmpP, typeof(IntPtr));
                        Marshal.FreeHGlobal(AmpP);
                        AN2K_FingerAmpList amp_list;
                        List<NW_AN2K_FING_AMP> amp_list2;
                        if (AmpPtr != IntPtr.Zero)
                        {
                            amp_list = (AN2K_FingerAmpList)An2k_Utils.MarshalToStruct(AmpPtr, typeof(AN2K_FingerAmpList));
                            amp_list2 = An2k_Utils.CreateNETListFromAmpList(amp_list);
                            //free c++ list
                            An2kdll_NetWrapper.free_ANSI_NIST_amp_list(AmpPtr);
                        }
                        else
                        {
                            // When there are no amputations, the result gets an empty list rather
                            // than null.
                            amp_list2 = new List<NW_AN2K_FING_AMP>();
                        }

                        // The strings are copied out of the unmanaged buffers before those buffers
                        // are freed below.
                        NW_AN2K_Type2_StoredInfo t2 = new NW_AN2K_Type2_StoredInfo();
                        t2.amp_list = amp_list2;
                        t2.Mak = An2k_Utils.GetStringFromIntPtr(MakP, 25);
                        t2.Modl = An2k_Utils.GetStringFromIntPtr(ModlP, 25);
                        t2.SerNo = An2k_Utils.GetStringFromIntPtr(SerP, 50);
                        //free c# memory
                        Marshal.FreeHGlobal(MakP);
                        Marshal.FreeHGlobal(ModlP);
                        Marshal.FreeHGlobal(SerP);

                        return t2;
                    }
                    else
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "No info in record";
                        return null;
                    }
                }
                catch (Exception e)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Exception in getting NW_AN2K_Type2_RECORD.info: " + e.Message;
                    return null;
                }
            }
        }
        /// <summary>
        /// Create a type-2 record and add it to an ANS/NIST file for ETFS. Reqired for both ETFS data and some agencies such as the FBI
        /// </summary>
        /// <param name="Mak"> Device make (required).</param>
        /// <param name="Modl">Device model (required).</param>
        /// <param name="SerNo">Device serial number - this is required for the FBI agency and for most hardware, though it is optional for ETFS agency.</param>
        /// <param name="amp_list">NW_AN2K_FING_AMP entries describing finger amputations to be stored in the record.
        /// This list may be empty if none are to be stored.</param>
        /// <returns>An error code indicating either success (NW_AN2K_DLL_NO_ERROR) or failure (various error codes).
        /// </returns>
        public int NW_CreateETFStype_2(string Mak, string Modl, string SerNo, List<NW_AN2K_FING_AMP> amp_list)
        {
            try
            {
                int res;
                // recPtr points to an unmanaged slot that starts at zero. CreateETFStype_2 writes
                // the address of the new record into it, and that address is read back after the
                // call.
                IntPtr recPtr = An2k_Utils.MarshalToPointer(new IntPtr());
                AN2K_FingerAmpList amps;
                IntPtr amp_list_Ptr = IntPtr.Zero;
                //marshal the list if there is one
                if (amp_list != null && amp_list.Count > 0)
                {
                    amps = An2k_Utils.CreateAmpListFromNETList(amp_list);
                    // A non-empty input that converts to zero fingers is treated as a conversion
                    // failure, so nothing is passed to the native side.
                    if (amps.num_fingers == 0)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create amputation list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    amp_list_Ptr = An2k_Utils.MarshalToPointer(amps);
                }
                else
                {
                    amps = new AN2K_FingerAmpList();
                    amps.num_fingers = 0;
                }
                // With no amputations, amp_list_Ptr stays IntPtr.Zero, and the native call
                // receives a null list pointer.
                res = An2kdll_NetWrapper.CreateETFStype_2(recPtr, Mak, Modl, SerNo, amp_list_Ptr);
                //free allocated memory of the list
                if (amps.num_fingers > 0)
                {
                    An2k_Utils.FreeAllocatedMemForList(amps.fingers, amps.num_fingers);
                    Marshal.FreeHGlobal(amp_list_Ptr);
                }

                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level CreateETFStype_2 function";
                    Marshal.FreeHGlobal(recPtr);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }

                // RecPtr is only set after success, so a failed create leaves the previous RecPtr
                // unchanged.
                this.RecPtr = (IntPtr)An2k_Utils.MarshalToStruct(recPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(recPtr);
                // A zero address here means the native call reported success but wrote no record.
                if (this.RecPtr == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level MarshalToStruct function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }
            }
            catch (Exception e)
            {
                // Any exception is turned into the generic exception code, and its message is kept
                // in the shared exception string.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_CreateETFStype_2: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }
        /// <summary>
        /// Update/replace a type-2 record within an ANSI/NIST file for ETFS. For internal use only.
        /// </summary>
        /// <param name="Mak"> Device make (required).</param>
        /// <param name="Modl">Device model (required).</param>
        /// <param name="SerNo">Device serial number - this is required for the FBI agency and for most hardware, though it is optional for ETFS agency.</param>
        /// <param name="amp_list">NW_AN2K_FING_AMP entries describing finger amputations to be stored in the record.
        /// This list may be empty if none are to be stored.</param>
        /// <returns>An error code indicating either success (NW_AN2K_DLL_NO_ERROR) or failure (various error codes).
        /// </returns>
        int NW_UpdateETFStype_2(string Mak, string Modl, string SerNo, List<NW_AN2K_FING_AMP> amp_list)
        {
            try
            {
                int res = 0;
                AN2K_FingerAmpList amp_list2;
                IntPtr amp_list_Ptr = IntPtr.Zero;
                //marshal the list if there is one
                if (amp_list != null && amp_list.Count > 0)
                {
                    // A non-empty input that converts to zero fingers is treated as a conversion
                    // failure, as in NW_CreateETFStype_2.
                    amp_list2 = An2k_Utils.CreateAmpListFromNETList(amp_list);
                    if (amp_list2.num_fingers == 0)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create amputation list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    amp_list_Ptr = An2k_Utils.MarshalToPointer(amp_list2);
                }
                else
                {
                    amp_list2 = new AN2K_FingerAmpList();
                    amp_list2.num_fingers = 0;
                }
                // The native record is copied into a managed struct. That copy is what
                // UpdateETFStype_2 modifies through ref.
                AN2K_Record rec = (AN2K_Record)An2k_Utils.MarshalToStruct(RecPtr, typeof(AN2K_Record));
                // Here the amputation list is passed as the struct itself, not as a pointer, and
                // an empty list is passed with num_fingers set to 0.
                res = An2kdll_NetWrapper.UpdateETFStype_2(ref rec, Mak, Modl, SerNo, amp_list2);

                // The converted finger array is freed before res is checked, so it is released on
                // both the success and the failure path.
                if (amp_list2.num_fingers > 0)
                {
                    An2k_Utils.FreeAllocatedMemForList(amp_list2.fingers, amp_list2.num_fingers);
                    Marshal.FreeHGlobal(amp_list_Ptr);
                }

                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level UpdateETFStype_2 function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }
                // After the update, RecPtr points to a freshly marshalled copy of the changed
                // struct. The record it pointed to before the call is no longer referenced from
                // this object.
                RecPtr = An2k_Utils.MarshalToPointer(rec);
                if (RecPtr == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level MarshalToStruct function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_UpdateETFStype_2: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }

    }

    /// <summary>
    /// Meta-data stored in a type-2 record within ANSI/NIST.
    /// </summary>
    public class NW_AN2K_ANSI_NIST_StoredInfo
    {
        /// <summary>
        /// Version number of NIST library used when writing the file.  Not for public use.
        /// </summary>
        public int Version;

        /// <summary>
        /// The value of the TOT value in Type-2 record.
        /// </summary>
        public string TransactionType;

        /// <summary>
        /// Priority level.  1-4, 4 being most urgent.  Default is 3.
        /// </summary>
        public int Priority;

        /// <summary>
        /// The intended receipient of the ANSI/NIST transaction.  For ETFS, for instance, this is generally ETFS.
        /// </summary>
        public string DestinationAgency;

        /// <summary>
        /// The originating agency of the file.
        /// </summary>
        public string OriginatingAgency;

        /// <summary>
        /// A unique numerical id for the transaction or an agency's own control id.  Agency may choose to use id in any manner.
        /// For ETFS, this may be the SensorID.
        /// </summary>
        public string TransactionControl;

        /// <summary>
        /// An alternate numerical id or agency's own control id.
        /// </summary>
        public string TransactionControlReference;

        /// <summary>
        /// Nominal scan resolution of certain records.  Not really for public use -- may not be very reliable.
        /// </summary>
        public float NominalScanRes;

        /// <summary>
        /// Nominal transmit resolution.  Not really for public use -- may not be very reliable.
        /// </summary>
        public float NominalTXRes;

        /// <summary>
        /// Not for public use.
        /// </summary>
        public string Domain;
    }
}
