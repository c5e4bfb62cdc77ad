/*
 * Wraps an ANSI/NIST file held as a managed byte array and does every read or edit through the
 * native AN2K library. Each operation copies the array into unmanaged memory and lets
 * read_ANSI_NIST_buffer parse it into a native structure, whose address comes back through a
 * pointer slot. It then works on that structure or its records. For edits,
 * write_ANSI_NIST_2_buffer serializes the structure into a new native buffer, whose bytes replace
 * the array before the native memory is freed. The byte array is the only state kept between
 * calls, so Buffer must be set before any member other than creation is used. Failures are
 * described in the static NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING, shared by all instances,
 * and are signalled by null, an error code or a thrown Exception depending on the member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace AN2K_NET_WRAPPER
{
    //Class to manipulate an AN2K File
    public class NW_AN2K_ANSI_NIST
    {
        /// <summary>
        /// Buffer of a AN2K File
        /// </summary>
        private Byte[] BinaryBuffer;
        
        //Initialization Methods
        /// <summary>
        /// Default Contructor
        /// </summary>
        public NW_AN2K_ANSI_NIST()
        {
            //Initializes the buffer
            this.BinaryBuffer = null;
        }
        /// <summary>
        /// Constructor that is used to create a new AN2K File
        /// </summary>
        /// <param name="Version">AN2K Version. Currently defined versions 2.0 and 3.0 </param>
        /// <param name="TransactionType">AN2K Transaction Type</param>
        /// <param name="Priority">AN2K Priority for the transaction</param>
        /// <param name="DestinationAgency">AN2K Destination Agency</param>
        /// <param name="OriginatingAgency">AN2K Originating Agency</param>
        /// <param name="TransactionControl">AN2K Transaction Control</param>
        /// <param name="TransactionControlReference">AN2K Transaction Control Reference</param>
        /// <param name="NominalScanRes">AN2K Nominal Scann Resolution</param>
        /// <param name="NominalTXRes">AN2K Transmit Resolution</param>
        /// <param name="Domain">AN2K Domain</param>
        public NW_AN2K_ANSI_NIST(int Version, string TransactionType, int Priority, string DestinationAgency, string OriginatingAgency, string TransactionControl, string TransactionControlReference, float NominalScanRes, float NominalTXRes, string Domain)
        {
            //Creates a new AN2K File
            int res = NW_Create_ANSI_NIST(Version, TransactionType, Priority, DestinationAgency, OriginatingAgency, TransactionControl, TransactionControlReference, NominalScanRes, NominalTXRes, Domain);
            
            // NW_Create_ANSI_NIST already writes its own message on the paths that return
            // NW_AN2K_DLL_EXCEPTION, so only other failure codes get this generic text. For
            // example, a rejected empty TransactionType gives "Create_ANSI_NIST returned: "
            // followed by the numeric bad-parameter code. The constructor does not throw on a
            // failed creation; Buffer stays null, since the field starts null and the method
            // either sets it to null or never assigns it.
            if ((res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR) && (res != NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION))
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Create_ANSI_NIST returned: " + res;
        }
        /// <summary>
        /// Constructor that is used when an AN2K File is already created
        /// </summary>
        /// <param name="InputBuffer">AN2K Buffer</param>
        public NW_AN2K_ANSI_NIST(byte[] InputBuffer)
        {
            //Sets the buffer
            this.BinaryBuffer = InputBuffer;
        }
        /// <summary>
        /// Destructor
        /// </summary>
        ~NW_AN2K_ANSI_NIST()
        {

        }
        /// <summary>
        /// Reads or sets the AN2K buffer
        /// </summary>
        public Byte[] Buffer
        {
            // The setter stores the caller's array reference, so later changes to that array are
            // seen by the next operation. Each successful edit assigns a new array rather than
            // writing into the old one.
            set
            {
                this.BinaryBuffer = value;
            }
            // Returns the current array reference itself; it is null after a failed creation or
            // when the default constructor was used and nothing was assigned.
            get
            {
                return this.BinaryBuffer;
            }
        }
        /// <summary>
        /// This property returns a class with the type-1 ETFS Stored Information
        /// </summary>
        public NW_AN2K_ANSI_NIST_StoredInfo Info
        {
            get
            {
                // counter labels the last step reached and is appended to the catch message, so
                // "NW_AN2K_ANSI_NIST_StoredInfo: 12, ..." points at reading the first record. The
                // values are labels, not a strict sequence.
                int counter = 0;

                // Any exception inside, including a NullReferenceException when no buffer was set,
                // lands in the catch, which returns null just like the explicit failure paths.
                try
                {
                    //Defines the class to return
                    NW_AN2K_ANSI_NIST_StoredInfo ReturnStruct = new NW_AN2K_ANSI_NIST_StoredInfo();

                    //Allocates local variables
                    An2k_Net_Wrapper_Utilities.AN2K_Struct AN2K_struct = new An2k_Net_Wrapper_Utilities.AN2K_Struct();
                    int res;

                    counter = 1;
                    //Allocates the memory to the buffer being passed to the AN2K DLL
                    IntPtr BufferPtr = Marshal.AllocHGlobal(this.BinaryBuffer.Length);
                    if (BufferPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Cannot allocate memory";
                        return null;
                    }
                    Marshal.Copy(this.BinaryBuffer, 0, BufferPtr, this.BinaryBuffer.Length);

                    //Creates a pointer to the input structure
                    counter = 2;
                    // Two levels are built: a block holding an empty structure, and a slot holding
                    // that block's address. The slot is what read_ANSI_NIST_buffer receives; after
                    // the call it is read as an IntPtr to reach the parsed structure.
                    IntPtr AN2K_structPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(AN2K_struct);
                    if (AN2K_structPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Cannot allocate memory";
                        //Free the Buffer Memory
                        Marshal.FreeHGlobal(BufferPtr);
                        return null;
                    }
                    IntPtr pAN2K_structPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(AN2K_structPtr);
                    counter = 3;
                    if (pAN2K_structPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Cannot allocate memory";
                        //Free the Buffer Memory
                        Marshal.FreeHGlobal(BufferPtr);
                        //Free the struct memory
                        Marshal.FreeHGlobal(AN2K_structPtr);
                        return null;
                    }

                    //Reads the AN2K TO NIST file Type Structure
                    counter = 4;
                    // On success the slot holds the address of the structure the reader built.
                    // Every return after that address is found non-zero passes it to
                    // free_ANSI_NIST.
                    res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.read_ANSI_NIST_buffer(BufferPtr, this.BinaryBuffer.Length, pAN2K_structPtr);

                    counter = 5;
                    //Check for errors in order to avoid conversion errors
                    if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Low Level: Unable to read buffer";
                        Marshal.FreeHGlobal(BufferPtr);
                        Marshal.FreeHGlobal(AN2K_structPtr);
                        Marshal.FreeHGlobal(pAN2K_structPtr);
                        return null;
                    }

                    //Free "BufferPtr"
                    counter = 6;
                    // The input copy is not used again once the reader has returned, so it is
                    // freed before the structure is inspected.
                    Marshal.FreeHGlobal(BufferPtr);
                    
                    //Converts the handle into a pointer to recover the AN2KStruct
                    counter = 7;
                    // AN2K_structPtr is overwritten with the address the read stored in the slot.
                    // From here on it names the parsed structure, so the block marshaled above is
                    // freed first.
                    Marshal.FreeHGlobal(AN2K_structPtr);
                    AN2K_structPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pAN2K_structPtr, typeof(IntPtr));
                    // A zero address means the reader reported success without producing a
                    // structure. Only the slot is freed, since there is nothing to hand to
                    // free_ANSI_NIST.
                    if (AN2K_structPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Low Level: Unable to read buffer";
                        //Free the Structure Ptr
                        Marshal.FreeHGlobal(pAN2K_structPtr);
                        return null;
                    }

                    //Converts the resulting pointer into a Structure
                    counter = 10;
                    // The records member of the result is a native address (it is the source of
                    // Marshal.Copy below), so it is usable only until free_ANSI_NIST runs.
                    AN2K_struct = (An2k_Net_Wrapper_Utilities.AN2K_Struct)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(AN2K_structPtr, typeof(An2k_Net_Wrapper_Utilities.AN2K_Struct));

                    //Checks for errors
                    counter = 11;
                    // The Type-1 record must be the first entry. A num_records of zero or less is
                    // rejected before records is dereferenced.
                    if (AN2K_struct.num_records < 1)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Low Level: Record1 missing or not in the correct position";

                        //Deallocates the memory belonging to the lower and upper levels
                        IntPtr AN2KStruct_Ptr = Marshal.ReadIntPtr(pAN2K_structPtr);
                        // Later failure paths re-read the structure address from the slot instead
                        // of using AN2K_structPtr; both hold the same value at this point.
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2KStruct_Ptr);
                        return null;
                    }
                    
                    //Reads the record information from the Pointer
                    counter = 12;

                    //Reads the Record information from the structure
                    Byte[] buff = new Byte[IntPtr.Size];
                    // Copies the first IntPtr.Size bytes of the records array, the address of
                    // record 0, into buff; with 8-byte pointers these are bytes 0 to 7. The bytes
                    // are then staged in a small unmanaged block so MarshalToStruct can turn them
                    // back into an IntPtr.
                    Marshal.Copy(AN2K_struct.records,buff, 0, buff.Length);
                    IntPtr var_ptrLocal = Marshal.AllocHGlobal(IntPtr.Size);
                    Marshal.Copy(buff, 0, var_ptrLocal, IntPtr.Size);
                    IntPtr pRecord = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(var_ptrLocal, typeof(IntPtr));
                    // pRecord is the native address of the first record. It is marshaled into a
                    // managed AN2K_Record, which GetEFTSType1_Info later receives by ref.
                    An2k_Net_Wrapper_Utilities.AN2K_Record record = (An2k_Net_Wrapper_Utilities.AN2K_Record)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct( pRecord, typeof(An2k_Net_Wrapper_Utilities.AN2K_Record));
                    Marshal.FreeHGlobal(var_ptrLocal);
                    
                    //Checks for errors
                    counter = 13;
                    // Only a first record whose type equals NW_TYPE_1_ID is accepted; any other
                    // type frees the parsed structure and returns null.
                    if (record.type != NW_AN2K_AN2007_RECORDS.NW_TYPE_1_ID)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Low Level: Record1 type not correct";
                        //Deallocates the memory belonging to the lower and upper levels
                        IntPtr AN2KStruct_Ptr = Marshal.ReadIntPtr(pAN2K_structPtr);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2KStruct_Ptr);
                        return null;
                    }

                    //Reads the text information from the record
                    counter = 14;
                    // These five locals start at IntPtr.Zero only to seed the slots built below.
                    // The native call writes the string addresses into the slots, and the locals
                    // are reassigned from them afterwards.
                    IntPtr dsAgPtr = IntPtr.Zero;
                    IntPtr origAgPtr = IntPtr.Zero;
                    IntPtr txContPtr = IntPtr.Zero;
                    IntPtr txContRefPtr = IntPtr.Zero;
                    IntPtr domPtr = IntPtr.Zero;

                    //Allocates the Version
                    counter = 15;
                    // A fixed 12-byte block receives a string from the native call. The same 12 is
                    // passed as the length when the block is converted into TransactionType, so
                    // the conversion is bounded by the block.
                    IntPtr versionPtr = Marshal.AllocHGlobal(12);
                    if (versionPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Cannot allocate memory";
                        //Deallocates the memory belonging to the lower and upper levels
                        IntPtr AN2KStruct_Ptr = Marshal.ReadIntPtr(pAN2K_structPtr);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2KStruct_Ptr);
                        return null;
                    }
                    
                    //Pointers to the rest of the strings
                    counter = 16;
                    // Each output string gets its own pointer slot. A failed slot allocation frees
                    // the parsed structure and returns null.
                    IntPtr pDsAgPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(dsAgPtr);
                    if (pDsAgPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Cannot allocate memory";
                        //Deallocates the memory belonging to the lower and upper levels
                        IntPtr AN2KStruct_Ptr = Marshal.ReadIntPtr(pAN2K_structPtr);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2KStruct_Ptr);
                        return null;
                    }
                    counter = 17;
                    IntPtr pOrigAgPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(origAgPtr);
                    if (pOrigAgPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Cannot allocate memory";
                        //Deallocates the memory belonging to the lower and upper levels
                        IntPtr AN2KStruct_Ptr = Marshal.ReadIntPtr(pAN2K_structPtr);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2KStruct_Ptr);
                        return null;
                    }
                    counter = 18;
                    IntPtr pTxContPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(txContPtr);
                    if (pTxContPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Cannot allocate memory";
                        //Deallocates the memory belonging to the lower and upper levels
                        IntPtr AN2KStruct_Ptr = Marshal.ReadIntPtr(pAN2K_structPtr);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2KStruct_Ptr);
                        return null;
                    }
                    counter = 19;
                    IntPtr pTxContRefPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(txContRefPtr);
                    if (pTxContRefPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Cannot allocate memory";
                        //Deallocates the memory belonging to the lower and upper levels
                        IntPtr AN2KStruct_Ptr = Marshal.ReadIntPtr(pAN2K_structPtr);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2KStruct_Ptr);
                        return null;
                    }
                    counter = 20;
                    IntPtr pDomPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(domPtr);
                    if (pDomPtr == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Cannot allocate memory";
                        //Deallocates the memory belonging to the lower and upper levels
                        IntPtr AN2KStruct_Ptr = Marshal.ReadIntPtr(pAN2K_structPtr);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2KStruct_Ptr);
                        return null;
                    }

                    // Out locals for the native call; each of the five *_length values pairs with
                    // one of the five string slots.
                    counter = 21;
                    float nomScanRes;
                    float nomTxRes;
                    int version;
                    int priority;
                    int da_length;
                    int oa_length;
                    int tc_length;
                    int tcr_length;
                    int dom_length;
                    // The native call fills the integer and float outputs through out parameters.
                    // For each text field it stores a string address in that field's slot and the
                    // string length in the matching *_length value; those lengths decide below
                    // whether a field is converted.
                    res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.GetEFTSType1_Info(ref record, out version, versionPtr, out priority, pDsAgPtr, out da_length, pOrigAgPtr, out oa_length, pTxContPtr, out tc_length, pTxContRefPtr, out tcr_length,
                                                                                           out nomScanRes, out nomTxRes, pDomPtr, out dom_length);
                    
                    //Free Memory of the Structure
                    counter = 22;
                    // Reading the slot again yields the same address held in AN2K_structPtr. The
                    // structure is released before res is checked, so both outcomes free it, and
                    // no later step reads the structure or its records member.
                    IntPtr AN2KStruct_PtrAgain = Marshal.ReadIntPtr(pAN2K_structPtr);
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2KStruct_PtrAgain); 
                    //Free Structure Ptr
                    counter = 8;
                    Marshal.FreeHGlobal(pAN2K_structPtr);
                    counter = 9;
                    counter = 23;
                    
                    counter = 24;
                    // On failure the version block and all five slots are freed. The slot contents
                    // are not read, so no string is released through free_ANSI_NIST_buffer on this
                    // path.
                    if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Low Level GetEFTSType1_Info. Code error was: " + res;
                        Marshal.FreeHGlobal(versionPtr);
                        Marshal.FreeHGlobal(pDsAgPtr);
                        Marshal.FreeHGlobal(pOrigAgPtr);
                        Marshal.FreeHGlobal(pTxContPtr);
                        Marshal.FreeHGlobal(pTxContRefPtr);
                        Marshal.FreeHGlobal(pDomPtr);
                        return null;
                    }

                    //Converts the results
                    counter = 25;
                    ReturnStruct.Version = version;
                    // The 12-byte block is converted with length 12 and freed as soon as the
                    // string exists.
                    ReturnStruct.TransactionType = An2k_Net_Wrapper_Utilities.An2k_Utils.GetStringFromIntPtr(versionPtr, 12);
                    Marshal.FreeHGlobal(versionPtr);
                    ReturnStruct.Priority = priority;

                    // Each text field follows one pattern: read the address from its slot, free
                    // the slot, and convert only when the address is non-zero and the length
                    // positive. With a non-zero address and da_length 5, GetStringFromIntPtr is
                    // called with 5 and the native string is then freed with
                    // free_ANSI_NIST_buffer. With da_length 0 or a zero address, DestinationAgency
                    // is null and nothing is freed.
                    dsAgPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pDsAgPtr, typeof(IntPtr));
                    Marshal.FreeHGlobal(pDsAgPtr);
                    if ((dsAgPtr != IntPtr.Zero) && (da_length > 0))
                    {
                        ReturnStruct.DestinationAgency = An2k_Net_Wrapper_Utilities.An2k_Utils.GetStringFromIntPtr(dsAgPtr, da_length);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(dsAgPtr);
                    }
                    else
                        ReturnStruct.DestinationAgency = null;
                    
                    origAgPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pOrigAgPtr, typeof(IntPtr));
                    Marshal.FreeHGlobal(pOrigAgPtr);
                    if ((origAgPtr != IntPtr.Zero) && (oa_length > 0))
                    {
                        ReturnStruct.OriginatingAgency = An2k_Net_Wrapper_Utilities.An2k_Utils.GetStringFromIntPtr(origAgPtr, oa_length);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(origAgPtr);
                    }
                    else
                        ReturnStruct.OriginatingAgency = null;
                    
                    txContPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pTxContPtr, typeof(IntPtr));
                    Marshal.FreeHGlobal(pTxContPtr);
                    if ((txContPtr != IntPtr.Zero) && (tc_length > 0))
                    {
                        ReturnStruct.TransactionControl = An2k_Net_Wrapper_Utilities.An2k_Utils.GetStringFromIntPtr(txContPtr, tc_length);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(txContPtr);
                    }
                    else
                        ReturnStruct.TransactionControl = null;
                    
                    txContRefPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pTxContRefPtr, typeof(IntPtr));
                    Marshal.FreeHGlobal(pTxContRefPtr);
                    if ((txContRefPtr != IntPtr.Zero) && (tcr_length > 0))
                    {
                        ReturnStruct.TransactionControlReference = An2k_Net_Wrapper_Utilities.An2k_Utils.GetStringFromIntPtr(txContRefPtr, tcr_length);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(txContRefPtr);
                    }
                    else
                        ReturnStruct.TransactionControlReference = null;
                    
                    // The resolutions come straight from the out parameters with no conversion.
                    ReturnStruct.NominalScanRes = nomScanRes;
                    ReturnStruct.NominalTXRes = nomTxRes;

                    domPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pDomPtr, typeof(IntPtr));
                    Marshal.FreeHGlobal(pDomPtr);
                    if ((domPtr != IntPtr.Zero) && (dom_length > 0))
                    {
                        ReturnStruct.Domain = An2k_Net_Wrapper_Utilities.An2k_Utils.GetStringFromIntPtr(domPtr, dom_length);
                        An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(domPtr);
                    }
                    else
                        ReturnStruct.Domain = null;

                    counter = 103;
                    // Reaching here means every field has been assigned; missing text fields are
                    // null rather than empty strings.
                    return ReturnStruct;
                }
                catch (Exception exception)
                {
                    // The message combines counter with the exception text. The getter returns
                    // null, so callers must check for null and read the static message to learn
                    // the cause.
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo: " + counter + ", " + exception.Message;
                    return null;
                }
            }
        }
        /// <summary>
        /// Updates the type-1 ETFS information
        /// </summary>
        /// <param name="NominalScanningResolution">Scanning resolution</param>
        /// <param name="NominalTransmitResolution">Transmit resolution</param>
        /// <returns></returns>
        public int NW_UpdateETFStype_1(float NominalScanningResolution, float NominalTransmitResolution)
        {
            //Defines input pointers
            An2k_Net_Wrapper_Utilities.AN2K_Struct pAN2K_structure = new An2k_Net_Wrapper_Utilities.AN2K_Struct();

            // Follows the same read-edit-write cycle: parse Buffer, require a Type-1 first record,
            // pass a managed copy of that record to UpdateETFStype_1 with the two resolutions,
            // then serialize the structure and replace Buffer. The result is an NW_AN2K_ERRORS
            // code, and BinaryBuffer is replaced only when the write succeeds.
            try
            {
                IntPtr BufferPtr = Marshal.AllocHGlobal(this.BinaryBuffer.Length);
                if (BufferPtr == IntPtr.Zero)
                {
                    // Failures before the structure exists return a code (NW_AN2K_DLL_MEMORY or
                    // the reader's own result) without writing the static message. From the
                    // null-structure check on, each failure path sets it.
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                Marshal.Copy(this.BinaryBuffer, 0, BufferPtr, this.BinaryBuffer.Length);

                //Creates the memory handle for the input structure
                IntPtr AN2K_structPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(pAN2K_structure);
                if (AN2K_structPtr == IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(BufferPtr);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                // Same two-level slot as in Info: the reader replaces the slot's content with the
                // parsed structure's address.
                IntPtr pAN2K_structPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(AN2K_structPtr);
                if (pAN2K_structPtr == IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(BufferPtr);
                    Marshal.FreeHGlobal(AN2K_structPtr);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                //Reads the AN2K TO NIST file
                int res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.read_ANSI_NIST_buffer(BufferPtr, this.BinaryBuffer.Length, pAN2K_structPtr);
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(BufferPtr);
                    Marshal.FreeHGlobal(AN2K_structPtr);
                    Marshal.FreeHGlobal(pAN2K_structPtr);
                    return res;
                }

                //Free "BufferPtr"
                Marshal.FreeHGlobal(BufferPtr);


                //Converts the handle into a pointer to recover the AN2KStruct
                Marshal.FreeHGlobal(AN2K_structPtr);
                // The slot is freed right after its content is read, so later exits free only the
                // structure, through free_ANSI_NIST and the address kept in AN2K_structPtr.
                AN2K_structPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pAN2K_structPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(pAN2K_structPtr);

                if (AN2K_structPtr == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Low Level: Unable to read buffer";

                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }

                //Converts the resulting pointer into a Structure
                pAN2K_structure = (An2k_Net_Wrapper_Utilities.AN2K_Struct)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(AN2K_structPtr, typeof(An2k_Net_Wrapper_Utilities.AN2K_Struct));

                if (pAN2K_structure.num_records < 1)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Low Level: Record1 missing or not in the correct position";

                    //Deallocates the memory belonging to the lower and upper levels
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2K_structPtr);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }

                //Reads the record information from the Pointer
                Byte[] buff = new Byte[IntPtr.Size];
                // As in Info, only the first record's address is taken from the records array; the
                // update acts on that record alone.
                Marshal.Copy(pAN2K_structure.records, buff, 0, buff.Length);
                IntPtr var_ptrLocal = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.Copy(buff, 0, var_ptrLocal, IntPtr.Size);
                IntPtr pRecord = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(var_ptrLocal, typeof(IntPtr));
                An2k_Net_Wrapper_Utilities.AN2K_Record record = (An2k_Net_Wrapper_Utilities.AN2K_Record)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pRecord, typeof(An2k_Net_Wrapper_Utilities.AN2K_Record));
                Marshal.FreeHGlobal(var_ptrLocal);

                //Checks for errors
                if (record.type != NW_AN2K_AN2007_RECORDS.NW_TYPE_1_ID)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Low Level: Record1 type not correct";
                    //Deallocates the memory belonging to the lower and upper levels
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2K_structPtr);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }

                //Calls the low level function to update the rec
                res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.UpdateETFStype_1(ref record, NominalScanningResolution, NominalTransmitResolution);
                // A non-success code from UpdateETFStype_1 is returned to the caller unchanged
                // after the structure is freed.
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_UpdateETFStype_1, Low Level: Unable to update Type-1 record";
                    //Deallocates the memory belonging to the lower and upper levels
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2K_structPtr);
                    return res;
                }

                //Creates a PTR for the buffer
                IntPtr AppBufferPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(BufferPtr);

                //Same length as the buffer before
                int retLength;
                // write_ANSI_NIST_2_buffer serializes pAN2K_structure, the managed struct taken
                // from the parsed structure. It puts the size in retLength and, on success, leaves
                // the new buffer's address in AppBufferPtr's slot. The value BufferPtr seeds that
                // slot with is not read afterwards.
                res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.write_ANSI_NIST_2_buffer(AppBufferPtr, out retLength, ref pAN2K_structure);

                //Deallocates the memory belonging to the lower and upper levels
                // The structure is freed before the write result is checked, so both outcomes
                // release it.
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2K_structPtr); 

                // On a failed write only the slot is freed, and BinaryBuffer keeps its previous
                // bytes.
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_UpdateETFStype_1, Low Level: Unable to write buffer";
                    Marshal.FreeHGlobal(AppBufferPtr);
                    return res;
                }
                else
                {
                    // The native buffer's address is read from the slot, and retLength bytes are
                    // copied into a new managed array that replaces the old one. The native buffer
                    // is then returned with free_ANSI_NIST_buffer, and the new length can differ
                    // from the old one.
                    BufferPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(AppBufferPtr, typeof(IntPtr));
                    Marshal.FreeHGlobal(AppBufferPtr);
                    this.BinaryBuffer = new Byte[retLength];

                    Marshal.Copy(BufferPtr, this.BinaryBuffer, 0, retLength);
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(BufferPtr);
                }

            }
            catch (Exception exception)
            {
                // Exceptions, including a missing buffer, become NW_AN2K_DLL_EXCEPTION with the
                // message recorded; this method does not throw.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_UpdateETFStype_1: " + exception.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }
        /// <summary>
        /// Returns the number of fields currently in the file
        /// </summary>
        public int num_records
        {
            get
            { 
                // Parses Buffer only to count its records: the structure is read, its num_records
                // taken, and the structure freed. Allocation and read failures return their error
                // code in place of a count, while a missing structure or any exception throws.
                try
                {
                    //Defines input pointers
                    An2k_Net_Wrapper_Utilities.AN2K_Struct pAN2K_structure = new An2k_Net_Wrapper_Utilities.AN2K_Struct();

                    IntPtr BufferPtr = Marshal.AllocHGlobal(this.BinaryBuffer.Length);
                    if (BufferPtr == IntPtr.Zero)
                    {
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                    }
                    Marshal.Copy(this.BinaryBuffer, 0, BufferPtr, this.BinaryBuffer.Length);

                    //Creates output pointers
                    IntPtr AN2K_structPtr = System.IntPtr.Zero;
                    // The slot is seeded directly with IntPtr.Zero rather than a marshaled empty
                    // structure, so the input copy and this slot are the only blocks allocated
                    // here.
                    IntPtr pAN2K_structPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(AN2K_structPtr);
                    if (pAN2K_structPtr == IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(BufferPtr);
                        Marshal.FreeHGlobal(AN2K_structPtr);
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                    }

                    //Reads the AN2K TO NIST file
                    int res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.read_ANSI_NIST_buffer(BufferPtr, this.BinaryBuffer.Length, pAN2K_structPtr);
                    // A failing read returns the reader's code as the property value.
                    if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                    {
                        Marshal.FreeHGlobal(BufferPtr);
                        Marshal.FreeHGlobal(AN2K_structPtr);
                        Marshal.FreeHGlobal(pAN2K_structPtr);
                        return res;
                    }

                    //Free "BufferPtr"
                    Marshal.FreeHGlobal(BufferPtr);

                    //Converts the handle into a pointer to recover the AN2KStruct
                    AN2K_structPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pAN2K_structPtr, typeof(IntPtr));
                    if (AN2K_structPtr == IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(pAN2K_structPtr);
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_AN2K_ANSI_NIST_StoredInfo, Low Level: Unable to read buffer";

                        // This throw lands in the getter's own catch, which wraps it, so the
                        // caller sees "num_records property: NW_AN2K_ANSI_NIST_StoredInfo, Low
                        // Level: Unable to read buffer".
                        throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                    }

                    //Converts the resulting pointer into a Structure
                    pAN2K_structure = (An2k_Net_Wrapper_Utilities.AN2K_Struct)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(AN2K_structPtr, typeof(An2k_Net_Wrapper_Utilities.AN2K_Struct));

                    //Returns the number of fields
                    int ret = pAN2K_structure.num_records;

                    //Free Memory of the Structure
                    IntPtr AN2K_StructPtr = Marshal.ReadIntPtr(pAN2K_structPtr);
                    // The address re-read from the slot equals AN2K_structPtr; the structure and
                    // then the slot are released before the count is returned.
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(AN2K_StructPtr);
                    Marshal.FreeHGlobal(pAN2K_structPtr);
                    return ret;
                }
                catch (Exception exception)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "num_records property: " + exception.Message;
                    // The rethrow is a plain Exception built from the stored string, so only the
                    // message of the original exception is carried over.
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }
            }
        }

        //Create and Insert Methods
        /// <summary>
        /// This method creates a new AN2K File using the parameters supplied
        /// </summary>
        /// <param name="Version">AN2K Version. Currently defined versions 2.0 and 3.0 </param>
        /// <param name="TransactionType">AN2K Transaction Type</param>
        /// <param name="Priority">AN2K Priority for the transaction</param>
        /// <param name="DestinationAgency">AN2K Destination Agency</param>
        /// <param name="OriginatingAgency">AN2K Originating Agency</param>
        /// <param name="TransactionControl">AN2K Transaction Control</param>
        /// <param name="TransactionControlReference">AN2K Transaction Control Reference</param>
        /// <param name="NominalScanRes">AN2K Nominal Scann Resolution</param>
        /// <param name="NominalTXRes">AN2K Transmit Resolution</param>
        /// <param name="Domain">AN2K Domain</param>
        /// <returns>NW_AN2K_ERRORS.NW_AN2K_DLL_* code </returns>
        public int NW_Create_ANSI_NIST(int Version, string TransactionType, int Priority, string DestinationAgency, string OriginatingAgency, string TransactionControl, string TransactionControlReference, float NominalScanRes, float NominalTXRes, string Domain)
        {
            // Builds a new file from the parameters: Create_ANSI_NIST makes a native structure,
            // write_ANSI_NIST_2_buffer serializes it, and the bytes become Buffer. Count labels
            // the last step reached for the catch message, and the result is an NW_AN2K_ERRORS
            // code.
            int Count = 0;
            try
            {
                Count = 1;
                // TransactionType, DestinationAgency, OriginatingAgency and TransactionControl
                // must be non-null and non-empty. TransactionControlReference and Domain are
                // passed on unchecked. A rejected call clears Buffer and returns
                // NW_AN2K_DLL_BAD_PARAMETER without setting the message.
                if ((TransactionType == null) || (TransactionType.Length == 0) || (DestinationAgency == null) || (DestinationAgency.Length == 0) || (OriginatingAgency == null) || (OriginatingAgency.Length == 0) || (TransactionControl == null) || (TransactionControl.Length == 0))
                {
                    this.BinaryBuffer = null;
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }

                Count = 2;
                IntPtr ret = new IntPtr();
                Count = 3;
                // ptrRet is a slot seeded with a zero address; after a successful call the code
                // reads the new structure's address back from it.
                IntPtr ptrRet = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(ret);
                Count = 4;
                int res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.Create_ANSI_NIST(ptrRet, Version, TransactionType, Priority, DestinationAgency, OriginatingAgency, TransactionControl, TransactionControlReference, NominalScanRes, NominalTXRes, Domain);

                Count = 5;
                // A non-success code from the native creation clears Buffer and is returned as is,
                // without a message.
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    this.BinaryBuffer = null;
                    return res;
                }
                
                Count = 6;
                ret = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrRet, typeof(IntPtr));
                Count = 7;
                // A success code with a zero address becomes NW_AN2K_DLL_EXCEPTION with its own
                // message, and the slot is not read further.
                if (ret == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_Create_ANSI_NIST: a null ptr was returned by low level Create_ANSI_NIST() function";
                    this.BinaryBuffer = null;
                    Count = 9;
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }

                Count = 8;
                // This managed AN2K_Struct value is what write_ANSI_NIST_2_buffer receives by ref
                // below.
                An2k_Net_Wrapper_Utilities.AN2K_Struct AN2K_struct = (An2k_Net_Wrapper_Utilities.AN2K_Struct)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ret, typeof(An2k_Net_Wrapper_Utilities.AN2K_Struct));

                Count = 10;
                IntPtr appBufferPtr = new IntPtr();
                Count = 11;
                // A second slot, also seeded with zero, receives the address of the serialized
                // buffer.
                IntPtr ptrAppBufferPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(appBufferPtr);

                Count = 12;
                int retLength;
                res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.write_ANSI_NIST_2_buffer(ptrAppBufferPtr, out retLength, ref AN2K_struct);

                Count = 13;
                // The structure address is read from the slot again; it equals ret. The structure
                // and its slot are freed before the write result is checked, so they are released
                // whether or not the write succeeded.
                IntPtr FreeIt = Marshal.ReadIntPtr(ptrRet);
                Count = 14;
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(FreeIt);
                Marshal.FreeHGlobal(ptrRet);

                Count = 15;
                // On a failed write the code is returned without a message, and BinaryBuffer is
                // not assigned, so it keeps whatever it held before the call.
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                    return res;
                
                Count = 16;
                // retLength bytes are copied from the native buffer into a new array that becomes
                // Buffer, and the native buffer is then freed with free_ANSI_NIST_buffer.
                appBufferPtr = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrAppBufferPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(ptrAppBufferPtr);
                Count = 17;
                this.BinaryBuffer = new Byte[retLength];
                Count = 18;
                Marshal.Copy(appBufferPtr, this.BinaryBuffer, 0, retLength);
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(appBufferPtr);
                Count = 19;
            }
            catch (Exception exception)
            {
                // Any exception clears Buffer, records Count with the message, and returns
                // NW_AN2K_DLL_EXCEPTION; nothing is thrown to the caller.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_Create_ANSI_NIST: " + Count + ", " + exception.Message;
                this.BinaryBuffer = null;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }

        //Search Methods
        /// <summary>
        /// Returns a list of records that match by its type
        /// </summary>
        /// <param name="RecordType">Type of records to search</param>
        /// <returns></returns>
        private List<NW_AN2K_RECORD> NW_search_ANSI_NIST_record(uint RecordType)
        {
            // Finds the records of the given type. It parses Buffer, has search_ANSI_NIST_record
            // build a native list of matching record addresses, wraps a copy of each record in an
            // NW_AN2K_RECORD, then frees the list and the structure. Every failure, including no
            // match, throws.
            try
            {
                IntPtr ptrRet = System.IntPtr.Zero;

                //Allocates memory for the AN2K structure
                IntPtr ppAnsiNist = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(ptrRet);
                // The slot starts with a zero address, and the reader writes the parsed
                // structure's address into it.
                if (ppAnsiNist == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_search_ANSI_NIST_record: cannot allocate ppAnsiNist";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Converts the buffer into a structure read 
                IntPtr ptrToBuffer = Marshal.AllocHGlobal(this.BinaryBuffer.Length);
                if (ptrToBuffer == IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ppAnsiNist);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_search_ANSI_NIST_record: cannot allocate ptrToBuffer";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }
                Marshal.Copy(this.BinaryBuffer, 0, ptrToBuffer, this.BinaryBuffer.Length);
                int res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.read_ANSI_NIST_buffer(ptrToBuffer, this.BinaryBuffer.Length, ppAnsiNist);
                // The input copy is freed right after the read, before the result is checked, so
                // no later exit has to release it.
                Marshal.FreeHGlobal(ptrToBuffer);
                
                //Checks the result
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(ppAnsiNist);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_search_ANSI_NIST_record, Low level: read_ANSI_NIST_buffer() returned " + res;
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Converts the AN2K Structure
                ptrRet = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ppAnsiNist, typeof(IntPtr));
                Marshal.FreeHGlobal(ppAnsiNist);
                if (ptrRet == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_search_ANSI_NIST_record: pAnsiNist null ptr";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                An2k_Net_Wrapper_Utilities.AN2K_Struct ansiNist = (An2k_Net_Wrapper_Utilities.AN2K_Struct)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrRet, typeof(An2k_Net_Wrapper_Utilities.AN2K_Struct));


                //Allocates memory for the list of records
                IntPtr VarpList = System.IntPtr.Zero;
                IntPtr ppList = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(VarpList);
                if (ppList == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_search_ANSI_NIST_record: cannot allocate ppList";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Calls the low level function to search for the records
                res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.search_ANSI_NIST_record(ppList, RecordType, ref ansiNist);
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    //In case of error free memory
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(ptrRet);
                    Marshal.FreeHGlobal(ppList);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_search_ANSI_NIST_record, Low level: search_ANSI_NIST_record() returned " + res;
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }
                
                //Updates the pointer
                VarpList = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ppList, typeof(IntPtr));
                if (VarpList == IntPtr.Zero)
                {
                    //In case of error free memory
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(ptrRet); 
                    Marshal.FreeHGlobal(ppList);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_search_ANSI_NIST_record: pList null ptr";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Reads the list of records in the memory pointer
                An2k_Net_Wrapper_Utilities.AN2K_RecordList pList = (An2k_Net_Wrapper_Utilities.AN2K_RecordList)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(VarpList, typeof(An2k_Net_Wrapper_Utilities.AN2K_RecordList));
                // A list with a zero records pointer or a count of zero is thrown as a failure
                // after both the list and the structure are freed, so a type with no matches never
                // yields an empty list.
                if ((pList.records == IntPtr.Zero) || (pList.num_records == 0))
                {
                    //In case of error free memory
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(ptrRet); 
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_record_list(VarpList);
                    Marshal.FreeHGlobal(ppList);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_search_ANSI_NIST_record: pList null ptr";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Marshalls all the records in lists
                Byte[] buff = new Byte[IntPtr.Size * pList.num_records];
                // buff receives the whole array of record addresses at once, IntPtr.Size bytes per
                // entry. With 8-byte pointers and 3 matches it is 24 bytes, and the loop takes the
                // addresses at offsets 0, 8 and 16.
                Marshal.Copy(pList.records, buff, 0, buff.Length);
                List<NW_AN2K_RECORD> ret = new List<NW_AN2K_RECORD>();
                for (int i = 0; i < pList.num_records; i++)
                {
                    //Converts the pointer into a structure
                    IntPtr ptrLocal = Marshal.AllocHGlobal(IntPtr.Size);
                    // Each address is staged in a small unmanaged block, read back as an IntPtr,
                    // and the record it points to is marshaled into tempRecord.
                    Marshal.Copy(buff, i * IntPtr.Size, ptrLocal, IntPtr.Size);
                    IntPtr ptrStructure = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrLocal, typeof(IntPtr));
                    An2k_Net_Wrapper_Utilities.AN2K_Record tempRecord = (An2k_Net_Wrapper_Utilities.AN2K_Record)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrStructure, typeof(An2k_Net_Wrapper_Utilities.AN2K_Record));

                    //Copies the record into a different pointer
                    An2k_Net_Wrapper_Utilities.AN2K_Record var_record = new An2k_Net_Wrapper_Utilities.AN2K_Record();
                    // rec_copy fills var_record from tempRecord. NW_AN2K_RECORD is built from a
                    // pointer made out of var_record, not from ptrStructure, which is not used
                    // again once free_ANSI_NIST and free_ANSI_NIST_record_list run after the loop.
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.rec_copy(ref var_record, ref tempRecord);
                    NW_AN2K_RECORD AN2KRecord = new NW_AN2K_RECORD(An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(var_record));
                    
                    //Adds the new item into the list
                    ret.Add(AN2KRecord);

                    //Free
                    Marshal.FreeHGlobal(ptrLocal);
                }

                //Frees the memory for the pointers
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(ptrRet);
                // The record list and the structure are released separately after all wrappers
                // exist; the list slot is freed last.
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_record_list(VarpList);
                Marshal.FreeHGlobal(ppList);
                return ret;
            }
            catch (Exception exception)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_search_ANSI_NIST_record: " + exception.Message;
                // Every failure inside is rethrown with this method's name prepended, so an
                // explicit failure carries the name twice, e.g. "NW_search_ANSI_NIST_record:
                // NW_search_ANSI_NIST_record: pList null ptr".
                throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            }
        }
        /// <summary>
        /// Returns all the fields in this file
        /// </summary>
        /// <returns></returns>
        public List<NW_AN2K_RECORD> NW_GetRecordsList()
        {
            // Returns a wrapper for each record in Buffer, in the order of the structure's own
            // records array. It uses the same read and copy steps as the type search but skips the
            // native search, and failures throw.
            try
            {
                IntPtr ptrRet = System.IntPtr.Zero;

                //Allocates memory for the AN2K structure
                IntPtr ppAnsiNist = Marshal.AllocHGlobal(IntPtr.Size);
                if (ppAnsiNist == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_GetRecordsList: cannot allocate ppAnsiNist";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Converts the buffer into a structure read 
                IntPtr ptrToBuffer = Marshal.AllocHGlobal(this.BinaryBuffer.Length);
                if (ptrToBuffer == IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ppAnsiNist);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_GetRecordsList: cannot allocate ptrToBuffer";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }
                Marshal.Copy(this.BinaryBuffer, 0, ptrToBuffer, this.BinaryBuffer.Length);
                int res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.read_ANSI_NIST_buffer(ptrToBuffer, this.BinaryBuffer.Length, ppAnsiNist);
                Marshal.FreeHGlobal(ptrToBuffer);

                //Checks the result
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(ppAnsiNist);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_GetRecordsList, Low level: read_ANSI_NIST_buffer() returned " + res;
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Converts the AN2K Structure
                ptrRet = Marshal.ReadIntPtr(ppAnsiNist);
                // Unlike the type search, the slot stays allocated until the end and is freed
                // together with the structure.
                if (ptrRet == IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ppAnsiNist);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_GetRecordsList: pAnsiNist null ptr";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                An2k_Net_Wrapper_Utilities.AN2K_Struct ansiNist = (An2k_Net_Wrapper_Utilities.AN2K_Struct)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrRet, typeof(An2k_Net_Wrapper_Utilities.AN2K_Struct));

                //Marshalls all the records in lists
                Byte[] buff = new Byte[IntPtr.Size * ansiNist.num_records];
                // num_records from the structure sizes the copy: 2 records with 8-byte pointers
                // copy 16 bytes, and the loop reads offsets 0 and 8.
                Marshal.Copy(ansiNist.records, buff, 0, buff.Length);
                List<NW_AN2K_RECORD> ret = new List<NW_AN2K_RECORD>();
                for (int i = 0; i < ansiNist.num_records; i++)
                {
                    //Converts the pointer into a structure
                    IntPtr ptrLocal = Marshal.AllocHGlobal(IntPtr.Size);
                    Marshal.Copy(buff, i * IntPtr.Size, ptrLocal, IntPtr.Size);
                    IntPtr ptrStructure = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrLocal, typeof(IntPtr));
                    An2k_Net_Wrapper_Utilities.AN2K_Record tempRecord = (An2k_Net_Wrapper_Utilities.AN2K_Record)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrStructure, typeof(An2k_Net_Wrapper_Utilities.AN2K_Record));
                    
                    //Copies the record into a different pointer
                    An2k_Net_Wrapper_Utilities.AN2K_Record var_record = new An2k_Net_Wrapper_Utilities.AN2K_Record();
                    // Same copying as the type search: each wrapper gets a pointer built from
                    // var_record, which rec_copy filled.
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.rec_copy(ref var_record, ref tempRecord);
                    NW_AN2K_RECORD AN2KRecord = new NW_AN2K_RECORD(An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(var_record));
                    
                    //Adds the new item into the list
                    ret.Add(AN2KRecord);

                    //Free the memory
                    Marshal.FreeHGlobal(ptrLocal);
                }

                //Frees the memory for the pointers
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(ptrRet);
                // The structure is released through free_ANSI_NIST before its slot, and only after
                // every wrapper has been created.
                Marshal.FreeHGlobal(ppAnsiNist);
                return ret;
            }
            catch (Exception exception)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_GetRecordsList: " + exception.Message;
                throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            }
        }
        /// <summary>
        /// Inserts the a record in an ETFS file
        /// </summary>
        /// <param name="Record">Record to insert</param>
        /// <param name="Position">Position to insert this record (Counting after the Type-2 record)</param>
        /// <returns></returns>
        public int NW_insert_ANSI_NIST_record_ETFS(NW_AN2K_RECORD Record, int Position)
        {
            // Inserts a copy of Record's native record at Position: parse Buffer, copy the record
            // with rec_copy, call insert_ANSI_NIST_record_ETFS on the parsed structure, then
            // serialize and replace Buffer. Count labels steps for the catch message. A zero
            // RecPtr gives NW_AN2K_DLL_BAD_PARAMETER and a failed write gives the write's code;
            // other failures throw.
            int Count = 0;
            try
            {
                //Checks for errors
                if (Record.RecPtr == IntPtr.Zero)
                {
                    // The check dereferences Record, so a null Record raises an exception that the
                    // catch rethrows.
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }

                //Allocates memory for the AN2K structure
                IntPtr ppAnsiNist = Marshal.AllocHGlobal(IntPtr.Size);
                if (ppAnsiNist == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_insert_ANSI_NIST_record_ETFS: cannot allocate ppAnsiNist";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                Count = 1;
                //Converts the buffer into a structure read 
                IntPtr ptrToBuffer = Marshal.AllocHGlobal(this.BinaryBuffer.Length);
                if (ptrToBuffer == IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ppAnsiNist);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_insert_ANSI_NIST_record_ETFS: cannot allocate ptrToBuffer";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }
                Marshal.Copy(this.BinaryBuffer, 0, ptrToBuffer, this.BinaryBuffer.Length);
                int res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.read_ANSI_NIST_buffer(ptrToBuffer, this.BinaryBuffer.Length, ppAnsiNist);
                //Free memory for buffer
                Count = 2;
                Marshal.FreeHGlobal(ptrToBuffer);

                //Checks the result
                Count = 3;
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Count = 8;
                    //In case of error free memory
                    Marshal.FreeHGlobal(ppAnsiNist);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_insert_ANSI_NIST_record_ETFS, Low level: read_ANSI_NIST_buffer() returned " + res;
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Converts the AN2K Structure to something usefull
                Count = 9;
                // The insert works on the native structure through ptrAnsiNist;
                // insert_ANSI_NIST_record_ETFS takes that pointer rather than a managed struct.
                IntPtr ptrAnsiNist = Marshal.ReadIntPtr(ppAnsiNist);
                if (ptrAnsiNist == IntPtr.Zero)
                {
                    Count = 10;
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_insert_ANSI_NIST_record_ETFS: pAnsiNist null ptr";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                Count = 11;
                //Converts the record
                An2k_Net_Wrapper_Utilities.AN2K_Record varRecord = new An2k_Net_Wrapper_Utilities.AN2K_Record();
                // The caller's record is marshaled from RecPtr and rec_copy fills varRecord from
                // it; the insert call receives varRecord by ref, not RecPtr.
                An2k_Net_Wrapper_Utilities.AN2K_Record inRecord = (An2k_Net_Wrapper_Utilities.AN2K_Record)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(Record.RecPtr, typeof(An2k_Net_Wrapper_Utilities.AN2K_Record));
                Count = 12;
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.rec_copy(ref varRecord, ref inRecord);

                //Calls the low level function
                Count = 6;
                // Position is passed through unchecked. A non-success code frees the structure and
                // the slot and is thrown.
                res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.insert_ANSI_NIST_record_ETFS(Position, ref varRecord, ptrAnsiNist);
                Count = 7;
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    //In case of error free memory
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(ptrAnsiNist);
                    Count = 4;
                    Marshal.FreeHGlobal(ppAnsiNist);
                    Count = 5;
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_delete_ANSI_NIST_record, Low level: insert_ANSI_NIST_record_ETFS() returned " + res;
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Writes the buffer
                IntPtr appBuffer = new IntPtr();
                IntPtr ppBuffer = Marshal.AllocHGlobal(IntPtr.Size);
                if (ppBuffer == IntPtr.Zero)
                {
                    Count = 13;
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_insert_ANSI_NIST_record_ETFS: pAppBuffer null ptr";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                // The structure is marshaled only after the insert, so the value handed to the
                // write reflects its state after the new record was added.
                An2k_Net_Wrapper_Utilities.AN2K_Struct pANSI_NIST = (An2k_Net_Wrapper_Utilities.AN2K_Struct)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrAnsiNist, typeof(An2k_Net_Wrapper_Utilities.AN2K_Struct));
                
                int retLength;
                res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.write_ANSI_NIST_2_buffer(ppBuffer, out retLength, ref pANSI_NIST); 
                
                //Frees the structures
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(ptrAnsiNist);
                // The structure and slot are freed before the write result is checked, so both
                // outcomes release them.
                Marshal.FreeHGlobal(ppAnsiNist);

                // A failed write returns its code directly, without a message, and BinaryBuffer
                // keeps its old bytes.
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(ppBuffer);
                    return res;
                }

                // As after the other writes, the new bytes replace BinaryBuffer and the native
                // buffer goes back to the library through free_ANSI_NIST_buffer.
                appBuffer = Marshal.ReadIntPtr(ppBuffer);
                Marshal.FreeHGlobal(ppBuffer);
                this.BinaryBuffer = new Byte[retLength];
                Marshal.Copy(appBuffer, this.BinaryBuffer, 0, retLength);
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(appBuffer);

                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception exception)
            {
                // Explicit throws above also pass through here, gaining this prefix and the Count
                // value; a failed read, for instance, reports "NW_insert_ANSI_NIST_record_ETFS:
                // Count = 8, ...".
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_insert_ANSI_NIST_record_ETFS: Count = " + Count + ", " + exception.Message;
                throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            }
        }

        //Delete Methods
        /// <summary>
        /// Deletes a record at a specific position (All records to be deleted should be counted using the NW_GetRecordList() method )
        /// </summary>
        /// <param name="RecordIndex">Position of the record to be deleted</param>
        /// <returns></returns>
        public int NW_delete_ANSI_NIST_record(int RecordIndex)
        {
            // Removes the record at RecordIndex: parse Buffer, call delete_ANSI_NIST_record on the
            // native structure, then serialize and replace Buffer. A failed write returns its
            // code; every other failure throws.
            try
            {
                //Defines input pointers
                IntPtr ptrRet = System.IntPtr.Zero;

                //Allocates memory for the AN2K structure
                IntPtr ppAnsiNist = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(ptrRet);
                if (ppAnsiNist == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_delete_ANSI_NIST_record: cannot allocate ppAnsiNist";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Converts the buffer into a structure read 
                IntPtr ptrToBuffer = Marshal.AllocHGlobal(this.BinaryBuffer.Length);
                if (ptrToBuffer == IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ppAnsiNist);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_delete_ANSI_NIST_record: cannot allocate ptrToBuffer";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }
                Marshal.Copy(this.BinaryBuffer, 0, ptrToBuffer, this.BinaryBuffer.Length);
                // Same read as the other editors: the input copy is freed right after the call,
                // and the slot right after its content is taken.
                int res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.read_ANSI_NIST_buffer(ptrToBuffer, this.BinaryBuffer.Length, ppAnsiNist);
                Marshal.FreeHGlobal(ptrToBuffer);

                //Checks the result
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(ppAnsiNist);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_delete_ANSI_NIST_record, Low level: read_ANSI_NIST_buffer() returned " + res;
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Converts the AN2K Structure to something usefull
                ptrRet = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ppAnsiNist, typeof(IntPtr));
                Marshal.FreeHGlobal(ppAnsiNist);
                if (ptrRet == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_delete_ANSI_NIST_record: pAnsiNist null ptr";
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Calls the low level function
                res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.delete_ANSI_NIST_record(RecordIndex, ptrRet);
                // RecordIndex is passed through unchecked. A non-success code frees the structure
                // and is thrown.
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    //In case of error free memory
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(ptrRet);
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_delete_ANSI_NIST_record, Low level: delete_ANSI_NIST_record() returned " + res;
                    throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
                }

                //Copy the AN2K Structure, read after the delete so that it no longer counts the deleted record
                An2k_Net_Wrapper_Utilities.AN2K_Struct ansiNist = (An2k_Net_Wrapper_Utilities.AN2K_Struct)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptrRet, typeof(An2k_Net_Wrapper_Utilities.AN2K_Struct));

                //Writes the buffer
                IntPtr appBuffer = System.IntPtr.Zero;
                IntPtr ppBuffer = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(appBuffer);
                int retLength;
                // The write gets the managed struct read after the delete, and the structure is
                // freed immediately afterwards whatever the result.
                res = An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.write_ANSI_NIST_2_buffer(ppBuffer, out retLength, ref ansiNist);
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST(ptrRet); 
                // On a failed write the slot is freed, the message set and the code returned;
                // BinaryBuffer keeps its old bytes.
                if (res != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_delete_ANSI_NIST_record, Low Level: Unable to write buffer";
                    Marshal.FreeHGlobal(ppBuffer);
                    return res;
                }

                // On success the new bytes, retLength long, replace BinaryBuffer, and the native
                // buffer is freed.
                appBuffer = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ppBuffer, typeof(IntPtr));
                Marshal.FreeHGlobal(ppBuffer);
                this.BinaryBuffer = new Byte[retLength];
                Marshal.Copy(appBuffer, this.BinaryBuffer, 0, retLength);
                An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(appBuffer);

                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (Exception exception)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_delete_ANSI_NIST_record: " + exception.Message;
                // As in the other list and edit methods, the rethrow carries only the message,
                // prefixed with this method's name.
                throw new Exception(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            }
        }
    }
}
