/*
 * Wraps a native ANSI/NIST-ITL 1-2011 transaction whose first record is Type-1, keeping the native
 * struct pointer in buffer and a managed copy of the Type-1 fields in public fields. Create with
 * field values asks the native library to build the struct, Create(byte[]) parses a binary
 * transaction, and GetInfo reads the fields back out of the native Type-1 record. The value-based
 * Create and GetInfo update the cached fields only after success. Create(byte[]) fills the fields
 * as it reads, and calls Init to clear them when the record check, the field read or the version
 * check fails. Each native exchange passes a small unmanaged slot holding a pointer; the native
 * side writes an address into it, and the code reads the address back and frees the slot. Init
 * only zeroes buffer and does not release the native struct, so a struct still held must be freed
 * before Init runs.
 */
using System;
using System.Text;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using AN2K_NET_WRAPPER;

using An2k_Net_Wrapper_Utilities;
using An2k_2011_Net_Wrapper_Utilities;
using An2k_Engine_Net_Wrapper;
using An2k_Engine_Net_Wrapper_Utilities;

namespace An2k_2011_NetWrapper
{
    /// <summary>
    /// ANSI/NIST-ITL 1-2011 Type-1 Record abstraction.
    /// </summary>
    public class An2k2011_Type1Record : An2kEngineNw_AnsiNist
    {
        /// <summary>
        /// ANSI/NIST record field abstractions. Read-only.
        /// </summary>
        public string typeOfTransaction, destinationAgency, originatingAgency, transactionControlNumber, transactionControlReference, domainName, domainVersion, charEncodeName, charEncodeVersion, destinationAgencyName, originatingAgencyName;
        /// <summary>
        /// Set from the Dat argument in the value-based Create, or rebuilt from the native date
        /// struct in Create(byte[]) and GetInfo; null after Init.
        /// </summary>
        public An2k2011_Date dateOfTransaction;
        /// <summary>
        /// All three are -1 after Init. version is filled only by Create(byte[]) and GetInfo from
        /// the native record; the value-based Create leaves it as it was. A charEncodeIndex of -1
        /// means no character encoding index was given.
        /// </summary>
        public int priority, version, charEncodeIndex;
        /// <summary>
        /// Both are -1 after Init, which marks them as unset, just as null does for the string
        /// fields.
        /// </summary>
        public float nativeScanResolution, nominalTransmitResolution;
        /// <summary>
        /// After a successful Create(byte[]) or GetInfo this is always a new object, even when the
        /// record has no GMT, because it is built from whatever struct the native call left behind.
        /// </summary>
        public An2k2011_Gmt gmt;
        /// <summary>
        /// Application profiles, kept privately. They come from the Aps argument or from the native
        /// profile array, and are null when none were given or returned.
        /// </summary>
        private An2k2011_ApplicationProfile[] aps;

/*........................................................................................................................................*/

        /// <summary>
        /// Creates an empty record.
        /// </summary>
        public An2k2011_Type1Record()
        {
            // Starts with a zero native pointer and unset fields, so the first Create finds no
            // earlier struct to free.
            Init();
        }


/*........................................................................................................................................*/

        /// <summary>
        /// Resets record field abstractions to initial values.
        /// </summary>
        public void Init()
        {
            // Only the managed pointer is cleared; any native struct it referred to stays
            // allocated, which is why Create(byte[]) frees it before calling Init.
            buffer = IntPtr.Zero;
            typeOfTransaction = null;
            dateOfTransaction = null;
            // -1 is the unset marker for numeric fields; GetInfo uses the same defaults for its
            // out parameters, except the version.
            priority = -1;
            version = -1;
            destinationAgency = null;
            originatingAgency = null;
            transactionControlNumber = null;
            transactionControlReference = null;
            nativeScanResolution = -1;
            nominalTransmitResolution = -1;
            domainName = null;
            domainVersion = null;
            gmt = null;
            charEncodeIndex = -1;
            charEncodeName = null;
            charEncodeVersion = null;
            aps = null;
            destinationAgencyName = null;
            originatingAgencyName = null;
        }


/*........................................................................................................................................*/

        /// <summary>
        /// Builds the ANSI/NIST Type-1 record.
        /// </summary>
        /// <param name="Tot">Type of Transaction.</param>
        /// <param name="Dat">Date of Transaction.</param>
        /// <param name="Pry">Priority.</param>
        /// <param name="DestAgency">Destination Agency.</param>
        /// <param name="OrigAgency">Originating Agency.</param>
        /// <param name="TransContrNum">Transaction Control Number.</param>
        /// <param name="TransContrRef">Transaction Control Reference. Optional: may be null.</param>
        /// <param name="NativeScanRes">Native scan resolution.</param>
        /// <param name="NominalTxRes">Nominal transmit resolution.</param>
        /// <param name="DomainName">Domain Name or OID. Optional: may be null.</param>
        /// <param name="DomainVersion">Domain Version if this is a name. Optional: may be null.</param>
        /// <param name="Gmt">GMT. Optional: may be null.</param>
        /// <param name="CharEncIndex">Character Encoding Index. Optional: -1 if not provied.</param>
        /// <param name="CharEncName">Character Encoding Name if this is a name. Optional: may be null.</param>
        /// <param name="CharEncVersion">Character Encoding Version. Optional: may be null.</param>
        /// <param name="Aps">Application Profiles. Optional: may be null.</param>
        /// <param name="DestAgName">Destination Agency Name. Optional: may be null.</param>
        /// <param name="OrigAgName">Originating Agency Name. Optional: may be null.</param>
        /// <returns>NO-ERROR upon success, error code upon error.</returns>
        public int Create(string Tot, An2k2011_Date Dat, int Pry, string DestAgency, string OrigAgency, string TransContrNum, string TransContrRef, float NativeScanRes, float NominalTxRes, string DomainName, string DomainVersion, An2k2011_Gmt Gmt, int CharEncIndex, string CharEncName, string CharEncVersion, An2k2011_ApplicationProfile[] Aps, string DestAgName, string OrigAgName)
        {
            // The catch turns any managed exception into NW_AN2K_DLL_EXCEPTION plus a message, so
            // this overload reports failures only through its return value.
            try
            {
                // The slot holds the current value of buffer. The native builder receives the
                // slot's address and writes the address of the struct it builds back into it.
                IntPtr bufferPtr = An2k_Utils.MarshalToPointer(buffer);                                                   // get pointer to buffer
                                                                                                                          // buffer does have an underlying C++ counterpart, hence bufferPtr can't be 0
                if (bufferPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                // Dat is converted here, inside the try. Any exception on this line ends in the
                // catch below and returns NW_AN2K_DLL_EXCEPTION. A null Gmt is passed as a zero
                // struct, which writes no GMT field.
                An2k2011_DateStruct dateStruct = Dat.ToCStruct();
                An2k2011_GmtStruct gmtStruct = (Gmt == null) ? new An2k2011_GmtStruct() : Gmt.ToCStruct();
                // Count sent with the converted profile array. A null Aps gives 0 and an array of
                // three profiles gives 3, so the native side never reads past the array it was
                // given.
                int sizeofAps = (Aps == null) ? 0 : Aps.Length;
                // The string arguments go to the native side as they are, and the optional ones
                // may be null. The native builder creates the record from these values, and its
                // result code decides everything that follows.
                int r = An2k2011_NetWrapper.GB_AN2011_CreateAnsiNistStruct(bufferPtr, Tot,                                // create Type1 record inside this buffer
                                                                            ref dateStruct, Pry, DestAgency, OrigAgency, TransContrNum, TransContrRef, NativeScanRes, NominalTxRes,
                                                                            DomainName, DomainVersion, ref gmtStruct, CharEncIndex, CharEncName, CharEncVersion,
                                                                            An2k2011_ApplicationProfile.FromNetArrayToCArray(Aps), sizeofAps, DestAgName, OrigAgName);
                // On failure the slot is released, and buffer and all cached fields keep their
                // previous values.
                if (r != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR) { Marshal.FreeHGlobal(bufferPtr); return r; }                // old buffer is not freed before writing to it!

                // Reads back the struct address the native builder left in the slot; it becomes
                // the handle that later calls such as GetInfo work on.
                buffer = (IntPtr)An2k_Utils.MarshalToStruct(bufferPtr, typeof(IntPtr));                                   // since we've succeded in writing Type1 record in the same buffer,
                                                                                                                          // all record fields will be just overwritten
                Marshal.FreeHGlobal(bufferPtr);

                // The cached fields are set only after the native build succeeded. Dat, Gmt and
                // Aps are stored as references, so later changes to those objects show through
                // these fields but not in the native record.
                typeOfTransaction = Tot;
                dateOfTransaction = Dat;
                priority = Pry;
                destinationAgency = DestAgency;
                originatingAgency = OrigAgency;
                transactionControlNumber = TransContrNum;
                transactionControlReference = TransContrRef;
                nativeScanResolution = NativeScanRes;
                nominalTransmitResolution = NominalTxRes;
                domainName = DomainName;
                domainVersion = DomainVersion;
                gmt = Gmt;
                charEncodeIndex = CharEncIndex;
                charEncodeName = CharEncName;
                charEncodeVersion = CharEncVersion;
                aps = Aps;
                destinationAgencyName = DestAgName;
                originatingAgencyName = OrigAgName;
                // version is not assigned in this overload; a later GetInfo reads it from the
                // native record.
                return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
            }
            catch (System.Exception Ex)
            {
                // The static message names this method, so a caller that gets
                // NW_AN2K_DLL_EXCEPTION can read where it was thrown. A null Dat, for example,
                // ends here.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Type1Record.Create: " + Ex.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }


/*........................................................................................................................................*/

        /// <summary>
        /// Builds the ANSI/NIST Type-1 record based on the given binary record.
        /// </summary>
        /// <param name="binaryBuffer">Binary record.</param>
        /// <returns>NO-ERROR upon success, error code upon error.</returns>
        public int Create(byte[] binaryBuffer)
        {
            if (buffer != IntPtr.Zero) An2k_Engine_NetWrapper.GB_AN_ENGINE_Free(buffer, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);      // if the buffer contains any previous struct, free it
                                                                                                        // must be done first, as Init() would create a new struct without freeing the old one

            Init();

            // Init has just set buffer to zero, so the slot starts empty and the reader fills it
            // with the address of a new struct.
            IntPtr bufferPtr = An2k_Utils.MarshalToPointer(buffer);                                     // get pointer to buffer
                                                                                                        // buffer does have an underlying C++ counterpart, hence bufferPtr can't be 0
            if (bufferPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            // The reader takes a raw pointer and a length, so the managed bytes are copied into
            // unmanaged memory of the same size. A null binaryBuffer throws here, after the
            // previous struct has already been released.
            IntPtr bin = Marshal.AllocHGlobal(binaryBuffer.Length);
            if (bin == IntPtr.Zero)
            {
                Marshal.FreeHGlobal(bufferPtr);
                return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
            }

            Marshal.Copy(binaryBuffer, 0, bin, binaryBuffer.Length);

            // Parses the copied bytes as a whole ANSI/NIST transaction, not just a Type-1 record;
            // the first record's type is checked afterwards.
            int r = An2kdll_NetWrapper.read_ANSI_NIST_buffer(bin, binaryBuffer.Length, bufferPtr);      // create An2kStructMgr inside this buffer

            // The unmanaged copy is released as soon as the reader returns, whether or not it
            // succeeded.
            Marshal.FreeHGlobal(bin);

            if (r != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
            {
                Marshal.FreeHGlobal(bufferPtr);
                return r;                                                                               // old buffer was already NULLed, hence nothing left to do
            }

            // From here on buffer owns the parsed struct. The failure paths below that reset the
            // fields release it with GB_AN_ENGINE_Free first, because Init alone would only drop
            // the pointer.
            buffer = (IntPtr)An2k_Utils.MarshalToStruct(bufferPtr, typeof(IntPtr));
            Marshal.FreeHGlobal(bufferPtr);

            // Index 0 is the first record of the parsed transaction. If it is missing or is not
            // Type-1, the struct is freed, the object is left as after Init, and
            // NW_AN2K_DLL_BAD_PARAMETER is returned.
            An2kEngineNw_Record r1 = GetRecordFromListAtIndex(0);
            if (r1 == null || r1.recordType != (uint)An2kRecordType.an2kRecType1)                       // every struct must have a Type1 record
            {
                An2k_Engine_NetWrapper.GB_AN_ENGINE_Free(buffer, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                Init();
                return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
            }

            // Zeroed structs for the native call to fill. They become managed objects only after
            // the result code and the version check both pass.
            An2k2011_DateStruct dateStruct = new An2k2011_DateStruct();
            An2k2011_GmtStruct gmtStruct = new An2k2011_GmtStruct();

            // Each string output gets its own slot. new IntPtr() is IntPtr.Zero, so a slot that is
            // still zero after the call means the record has no value for that field.
            IntPtr _typeOfTransaction = new IntPtr();
            IntPtr _typeOfTransactionPtr = An2k_Utils.MarshalToPointer(_typeOfTransaction);
            if (_typeOfTransactionPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _destinationAgency = new IntPtr();
            IntPtr _destinationAgencyPtr = An2k_Utils.MarshalToPointer(_destinationAgency);
            if (_destinationAgencyPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _originatingAgency = new IntPtr();
            IntPtr _originatingAgencyPtr = An2k_Utils.MarshalToPointer(_originatingAgency);
            if (_originatingAgencyPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _transactionControlNumber = new IntPtr();
            IntPtr _transactionControlNumberPtr = An2k_Utils.MarshalToPointer(_transactionControlNumber);
            if (_transactionControlNumberPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _transactionControlReference = new IntPtr();
            IntPtr _transactionControlReferencePtr = An2k_Utils.MarshalToPointer(_transactionControlReference);
            if (_transactionControlReferencePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _domainName = new IntPtr();
            IntPtr _domainNamePtr = An2k_Utils.MarshalToPointer(_domainName);
            if (_domainNamePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _domainVersion = new IntPtr();
            IntPtr _domainVersionPtr = An2k_Utils.MarshalToPointer(_domainVersion);
            if (_domainVersionPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _charEncodeName = new IntPtr();
            IntPtr _charEncodeNamePtr = An2k_Utils.MarshalToPointer(_charEncodeName);
            if (_charEncodeNamePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _charEncodeVersion = new IntPtr();
            IntPtr _charEncodeVersionPtr = An2k_Utils.MarshalToPointer(_charEncodeVersion);
            if (_charEncodeVersionPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            // Slot for the address of the native application-profile array, paired with apsCount
            // below.
            IntPtr _apps = new IntPtr();
            IntPtr _appsPtr = An2k_Utils.MarshalToPointer(_apps);
            if (_appsPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _destinationAgencyName = new IntPtr();
            IntPtr _destinationAgencyNamePtr = An2k_Utils.MarshalToPointer(_destinationAgencyName);
            if (_destinationAgencyNamePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            IntPtr _originatingAgencyName = new IntPtr();
            IntPtr _originatingAgencyNamePtr = An2k_Utils.MarshalToPointer(_originatingAgencyName);
            if (_originatingAgencyNamePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

            int apsCount;
            // Numeric outputs such as version, priority and the two resolutions go straight into
            // the fields, and string and array addresses go into the slots, before the result code
            // is examined. On failure Init clears these values further down.
            r = An2k2011_NetWrapper.GB_AN2011_GetType1RecordInfo(r1.GetBuffer(), out version,
                                _typeOfTransactionPtr, ref dateStruct, out priority, _destinationAgencyPtr, _originatingAgencyPtr, _transactionControlNumberPtr, _transactionControlReferencePtr,
                                out nativeScanResolution, out nominalTransmitResolution, _domainNamePtr, _domainVersionPtr, ref gmtStruct, out charEncodeIndex, _charEncodeNamePtr, _charEncodeVersionPtr,
                                _appsPtr, out apsCount, _destinationAgencyNamePtr, _originatingAgencyNamePtr);

            // Every slot is read and released, and every returned string converted, before r is
            // tested, so the native memory handed out by the call is given back on the failure
            // path as well.
            IntPtr _tot = (IntPtr)An2k_Utils.MarshalToStruct(_typeOfTransactionPtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_typeOfTransactionPtr);

            IntPtr _da = (IntPtr)An2k_Utils.MarshalToStruct(_destinationAgencyPtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_destinationAgencyPtr);

            IntPtr _oa = (IntPtr)An2k_Utils.MarshalToStruct(_originatingAgencyPtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_originatingAgencyPtr);

            IntPtr _tcn = (IntPtr)An2k_Utils.MarshalToStruct(_transactionControlNumberPtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_transactionControlNumberPtr);

            IntPtr _tcr = (IntPtr)An2k_Utils.MarshalToStruct(_transactionControlReferencePtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_transactionControlReferencePtr);

            IntPtr _dn = (IntPtr)An2k_Utils.MarshalToStruct(_domainNamePtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_domainNamePtr);

            IntPtr _dv = (IntPtr)An2k_Utils.MarshalToStruct(_domainVersionPtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_domainVersionPtr);

            IntPtr _cen = (IntPtr)An2k_Utils.MarshalToStruct(_charEncodeNamePtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_charEncodeNamePtr);

            IntPtr _cev = (IntPtr)An2k_Utils.MarshalToStruct(_charEncodeVersionPtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_charEncodeVersionPtr);

            IntPtr _dan = (IntPtr)An2k_Utils.MarshalToStruct(_destinationAgencyNamePtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_destinationAgencyNamePtr);

            IntPtr _oan = (IntPtr)An2k_Utils.MarshalToStruct(_originatingAgencyNamePtr, typeof(IntPtr));
            Marshal.FreeHGlobal(_originatingAgencyNamePtr);

            // The native string is copied into a managed one first and only then released with
            // free_ANSI_NIST_buffer; in the other order the copy would read freed memory.
            if (_tot != IntPtr.Zero)
            {
                typeOfTransaction = An2k_Utils.GetStringFromIntPtr(_tot, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_tot);
            }
            else typeOfTransaction = null;

            if (_da != IntPtr.Zero)
            {
                destinationAgency = An2k_Utils.GetStringFromIntPtr(_da, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_da);
            }
            else destinationAgency = null;

            if (_oa != IntPtr.Zero)
            {
                originatingAgency = An2k_Utils.GetStringFromIntPtr(_oa, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_oa);
            }
            else originatingAgency = null;

            if (_tcn != IntPtr.Zero)
            {
                transactionControlNumber = An2k_Utils.GetStringFromIntPtr(_tcn, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_tcn);
            }
            else transactionControlNumber = null;

            // The transaction control reference, like the domain, encoding and agency-name fields
            // below, is optional, so a zero address here is the normal way an absent field comes
            // back and leaves the field null.
            if (_tcr != IntPtr.Zero)
            {
                transactionControlReference = An2k_Utils.GetStringFromIntPtr(_tcr, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_tcr);
            }
            else transactionControlReference = null;

            if (_dn != IntPtr.Zero)
            {
                domainName = An2k_Utils.GetStringFromIntPtr(_dn, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_dn);
            }
            else domainName = null;

            if (_dv != IntPtr.Zero)
            {
                domainVersion = An2k_Utils.GetStringFromIntPtr(_dv, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_dv);
            }
            else domainVersion = null;

            if (_cen != IntPtr.Zero)
            {
                charEncodeName = An2k_Utils.GetStringFromIntPtr(_cen, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_cen);
            }
            else charEncodeName = null;

            if (_cev != IntPtr.Zero)
            {
                charEncodeVersion = An2k_Utils.GetStringFromIntPtr(_cev, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_cev);
            }
            else charEncodeVersion = null;

            if (_dan != IntPtr.Zero)
            {
                destinationAgencyName = An2k_Utils.GetStringFromIntPtr(_dan, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_dan);
            }
            else destinationAgencyName = null;

            if (_oan != IntPtr.Zero)
            {
                originatingAgencyName = An2k_Utils.GetStringFromIntPtr(_oan, 0);
                An2kdll_NetWrapper.free_ANSI_NIST_buffer(_oan);
            }
            else originatingAgencyName = null;

            // Builds the managed profile array from the native array reached through the slot,
            // using the count the native call returned.
            aps = An2k2011_ApplicationProfile.FromCArrayToNetArray(_appsPtr, apsCount);
            // The array address is read again so its block can be freed. That block is freed only
            // when the conversion returned an array, while the slot itself is always freed.
            _apps = (IntPtr)An2k_Utils.MarshalToStruct(_appsPtr, typeof(IntPtr));
            if (aps != null)
            {
                Marshal.FreeHGlobal(_apps);
            }
            Marshal.FreeHGlobal(_appsPtr);

            if (r != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)                                               // free the buffer if any error occured
            {
                // The struct is released before Init, because Init only zeroes buffer. The strings
                // and numbers read above are reset too, so a failed read leaves no partial fields
                // behind.
                An2k_Engine_NetWrapper.GB_AN_ENGINE_Free(buffer, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                Init();
                return r;
            }
            // Example: a record reporting 400 is freed and rejected with
            // NW_AN2K_DLL_BAD_PARAMETER, while 500 or 510 carries on. The check comes after the
            // field read because the version is one of its outputs.
            if (version < 500)                                                                          // only ANSI-NIST-ITL 1-2011 allowed in this wrapper, hence version must be at least 5.0.0
            {
                An2k_Engine_NetWrapper.GB_AN_ENGINE_Free(buffer, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                Init();
                return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
            }

            // Date and GMT objects are created only on full success; both are then non-null, even
            // if the native structs stayed zeroed.
            dateOfTransaction = new An2k2011_Date();
            dateOfTransaction.FromCStruct(dateStruct);
            gmt = new An2k2011_Gmt();
            gmt.FromCStruct(gmtStruct);
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }


/*........................................................................................................................................*/

        /// <summary>
        /// Gets ANSI/NIST Type-1 record fields.
        /// </summary>
        /// <param name="AnVersion">ANSI/NIST Version. (Read-only.)</param>
        /// <param name="Tot">Type of Transaction.</param>
        /// <param name="Dat">Date of Transaction.</param>
        /// <param name="Pry">Priority.</param>
        /// <param name="DestAgency">Destination Agency.</param>
        /// <param name="OrigAgency">Originating Agency.</param>
        /// <param name="TransContrNum">Transaction Control Number.</param>
        /// <param name="TransContrRef">Transaction Control Reference. Optional: may be null.</param>
        /// <param name="NativeScanRes">Native scan resolution.</param>
        /// <param name="NominalTxRes">Nominal transmit resolution.</param>
        /// <param name="DomainName">Domain Name or OID. Optional: may be null.</param>
        /// <param name="DomainVersion">Domain Version if this is a name. Optional: may be null.</param>
        /// <param name="Gmt">GMT. Optional: may be null.</param>
        /// <param name="CharEncIndex">Character Encoding Index. Optional: -1 if not provied.</param>
        /// <param name="CharEncName">Character Encoding Name if this is a name. Optional: may be null.</param>
        /// <param name="CharEncVersion">Character Encoding Version. Optional: may be null.</param>
        /// <param name="Aps">Application Profiles. Optional: may be null.</param>
        /// <param name="DestAgName">Destination Agency Name. Optional: may be null.</param>
        /// <param name="OrigAgName">Originating Agency Name. Optional: may be null.</param>
        public int GetInfo(out int AnVersion, out string Tot, out An2k2011_Date Dat, out int Pry, out string DestAgency, out string OrigAgency, out string TransContrNum, out string TransContrRef, out float NativeScanRes, out float NominalTxRes, out string DomainName, out string DomainVersion, out An2k2011_Gmt Gmt, out int CharEncIndex, out string CharEncName, out string CharEncVersion, out An2k2011_ApplicationProfile[] Aps, out string DestAgName, out string OrigAgName)
        {
            // Every out parameter gets its default first, because C# requires each one to be
            // assigned before any return; the early failures below hand the caller these values.
            // AnVersion defaults to 0, unlike the -1 that Init puts in version.
            AnVersion = 0;
            Tot = null;
            Dat = null;
            Pry = -1;
            DestAgency = null;
            OrigAgency = null;
            TransContrNum = null;
            TransContrRef = null;
            NativeScanRes = -1;
            NominalTxRes = -1;
            DomainName = null;
            DomainVersion = null;
            Gmt = null;
            CharEncIndex = -1;
            CharEncName = null;
            CharEncVersion = null;
            Aps = null;
            DestAgName = null;
            OrigAgName = null;

            // Unlike Create(byte[]), this reads from whatever native struct buffer holds now and
            // does not reject versions below 500.
            try
            {
                An2kEngineNw_Record r1 = GetRecordFromListAtIndex(0);
                // Returns without touching the cached fields when the first record is missing or
                // is not Type-1.
                if (r1 == null || r1.recordType != (uint)An2kRecordType.an2kRecType1) return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;                           // every struct has a Type1 record

                // Zeroed structs for the date and GMT, turned into objects only if the native call
                // succeeds.
                An2k2011_DateStruct dateStruct = new An2k2011_DateStruct();
                An2k2011_GmtStruct gmtStruct = new An2k2011_GmtStruct();

                // Same slot scheme as Create(byte[]): a zeroed pointer for each string field,
                // which the native call may overwrite with the address of a string.
                IntPtr _typeOfTransaction = new IntPtr();
                IntPtr _typeOfTransactionPtr = An2k_Utils.MarshalToPointer(_typeOfTransaction);
                if (_typeOfTransactionPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _destinationAgency = new IntPtr();
                IntPtr _destinationAgencyPtr = An2k_Utils.MarshalToPointer(_destinationAgency);
                if (_destinationAgencyPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _originatingAgency = new IntPtr();
                IntPtr _originatingAgencyPtr = An2k_Utils.MarshalToPointer(_originatingAgency);
                if (_originatingAgencyPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _transactionControlNumber = new IntPtr();
                IntPtr _transactionControlNumberPtr = An2k_Utils.MarshalToPointer(_transactionControlNumber);
                if (_transactionControlNumberPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _transactionControlReference = new IntPtr();
                IntPtr _transactionControlReferencePtr = An2k_Utils.MarshalToPointer(_transactionControlReference);
                if (_transactionControlReferencePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _domainName = new IntPtr();
                IntPtr _domainNamePtr = An2k_Utils.MarshalToPointer(_domainName);
                if (_domainNamePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _domainVersion = new IntPtr();
                IntPtr _domainVersionPtr = An2k_Utils.MarshalToPointer(_domainVersion);
                if (_domainVersionPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _charEncodeName = new IntPtr();
                IntPtr _charEncodeNamePtr = An2k_Utils.MarshalToPointer(_charEncodeName);
                if (_charEncodeNamePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _charEncodeVersion = new IntPtr();
                IntPtr _charEncodeVersionPtr = An2k_Utils.MarshalToPointer(_charEncodeVersion);
                if (_charEncodeVersionPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _apps = new IntPtr();
                IntPtr _appsPtr = An2k_Utils.MarshalToPointer(_apps);
                if (_appsPtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _destinationAgencyName = new IntPtr();
                IntPtr _destinationAgencyNamePtr = An2k_Utils.MarshalToPointer(_destinationAgencyName);
                if (_destinationAgencyNamePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                IntPtr _originatingAgencyName = new IntPtr();
                IntPtr _originatingAgencyNamePtr = An2k_Utils.MarshalToPointer(_originatingAgencyName);
                if (_originatingAgencyNamePtr == IntPtr.Zero) return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;

                int apsCount;
                // The numeric out parameters are written directly, so after a native error the
                // caller may still see partly filled outputs while the cached fields stay
                // unchanged.
                int r = An2k2011_NetWrapper.GB_AN2011_GetType1RecordInfo(r1.GetBuffer(), out AnVersion,
                                    _typeOfTransactionPtr, ref dateStruct, out Pry, _destinationAgencyPtr, _originatingAgencyPtr, _transactionControlNumberPtr, _transactionControlReferencePtr,
                                    out NativeScanRes, out NominalTxRes, _domainNamePtr, _domainVersionPtr, ref gmtStruct, out CharEncIndex, _charEncodeNamePtr, _charEncodeVersionPtr,
                                    _appsPtr, out apsCount, _destinationAgencyNamePtr, _originatingAgencyNamePtr);

                // Each slot is read and freed at once, before the error check, so no slot is left
                // allocated whatever r holds.
                IntPtr _tot = (IntPtr)An2k_Utils.MarshalToStruct(_typeOfTransactionPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_typeOfTransactionPtr);

                IntPtr _da = (IntPtr)An2k_Utils.MarshalToStruct(_destinationAgencyPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_destinationAgencyPtr);

                IntPtr _oa = (IntPtr)An2k_Utils.MarshalToStruct(_originatingAgencyPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_originatingAgencyPtr);

                IntPtr _tcn = (IntPtr)An2k_Utils.MarshalToStruct(_transactionControlNumberPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_transactionControlNumberPtr);

                IntPtr _tcr = (IntPtr)An2k_Utils.MarshalToStruct(_transactionControlReferencePtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_transactionControlReferencePtr);

                IntPtr _dn = (IntPtr)An2k_Utils.MarshalToStruct(_domainNamePtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_domainNamePtr);

                IntPtr _dv = (IntPtr)An2k_Utils.MarshalToStruct(_domainVersionPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_domainVersionPtr);

                IntPtr _cen = (IntPtr)An2k_Utils.MarshalToStruct(_charEncodeNamePtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_charEncodeNamePtr);

                IntPtr _cev = (IntPtr)An2k_Utils.MarshalToStruct(_charEncodeVersionPtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_charEncodeVersionPtr);

                IntPtr _dan = (IntPtr)An2k_Utils.MarshalToStruct(_destinationAgencyNamePtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_destinationAgencyNamePtr);

                IntPtr _oan = (IntPtr)An2k_Utils.MarshalToStruct(_originatingAgencyNamePtr, typeof(IntPtr));
                Marshal.FreeHGlobal(_originatingAgencyNamePtr);

                // A zero address leaves the matching out parameter null; otherwise the string is
                // copied before its native memory is released.
                if (_tot != IntPtr.Zero)
                {
                    Tot = An2k_Utils.GetStringFromIntPtr(_tot, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_tot);
                }
                else Tot = null;

                if (_da != IntPtr.Zero)
                {
                    DestAgency = An2k_Utils.GetStringFromIntPtr(_da, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_da);
                }
                else DestAgency = null;

                if (_oa != IntPtr.Zero)
                {
                    OrigAgency = An2k_Utils.GetStringFromIntPtr(_oa, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_oa);
                }
                else OrigAgency = null;

                if (_tcn != IntPtr.Zero)
                {
                    TransContrNum = An2k_Utils.GetStringFromIntPtr(_tcn, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_tcn);
                }
                else TransContrNum = null;

                if (_tcr != IntPtr.Zero)
                {
                    TransContrRef = An2k_Utils.GetStringFromIntPtr(_tcr, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_tcr);
                }
                else TransContrRef = null;

                if (_dn != IntPtr.Zero)
                {
                    DomainName = An2k_Utils.GetStringFromIntPtr(_dn, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_dn);
                }
                else DomainName = null;

                if (_dv != IntPtr.Zero)
                {
                    DomainVersion = An2k_Utils.GetStringFromIntPtr(_dv, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_dv);
                }
                else DomainVersion = null;

                if (_cen != IntPtr.Zero)
                {
                    CharEncName = An2k_Utils.GetStringFromIntPtr(_cen, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_cen);
                }
                else CharEncName = null;

                if (_cev != IntPtr.Zero)
                {
                    CharEncVersion = An2k_Utils.GetStringFromIntPtr(_cev, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_cev);
                }
                else CharEncVersion = null;

                if (_dan != IntPtr.Zero)
                {
                    DestAgName = An2k_Utils.GetStringFromIntPtr(_dan, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_dan);
                }
                else DestAgName = null;

                if (_oan != IntPtr.Zero)
                {
                    OrigAgName = An2k_Utils.GetStringFromIntPtr(_oan, 0);
                    An2kdll_NetWrapper.free_ANSI_NIST_buffer(_oan);
                }
                else OrigAgName = null;

                // Converted and released before r is checked, so the profile array memory is freed
                // when the call fails as well.
                Aps = An2k2011_ApplicationProfile.FromCArrayToNetArray(_appsPtr, apsCount);
                _apps = (IntPtr)An2k_Utils.MarshalToStruct(_appsPtr, typeof(IntPtr));
                if (Aps != null)
                {
                    Marshal.FreeHGlobal(_apps);
                }
                Marshal.FreeHGlobal(_appsPtr);

                // On a native error Dat and Gmt stay null, and the method returns before the
                // cached fields are refreshed.
                if (r != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR) return r;
                // Only a successful read reaches this point, so Dat and Gmt are always new objects
                // here.
                Dat = new An2k2011_Date();
                Dat.FromCStruct(dateStruct);
                Gmt = new An2k2011_Gmt();
                Gmt.FromCStruct(gmtStruct);
            }
            catch (System.Exception Ex)
            {
                // The message names this method, in the same way as the value-based Create, so the
                // source of NW_AN2K_DLL_EXCEPTION can be told apart.
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Type1Record.GetInfo: " + Ex.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }

            // Reached only after a successful read. The cached fields are replaced with the
            // returned values, which also fills version, a field the value-based Create never
            // sets.
            version = AnVersion;
            dateOfTransaction = Dat;
            priority = Pry;
            typeOfTransaction = Tot;
            destinationAgency = DestAgency;
            originatingAgency = OrigAgency;
            transactionControlNumber = TransContrNum;
            transactionControlReference = TransContrRef;
            nativeScanResolution = NativeScanRes;
            nominalTransmitResolution = NominalTxRes;
            domainName = DomainName;
            domainVersion = DomainVersion;
            gmt = Gmt;
            charEncodeIndex = CharEncIndex;
            charEncodeName = CharEncName;
            charEncodeVersion = CharEncVersion;
            aps = Aps;
            destinationAgencyName = DestAgName;
            originatingAgencyName = OrigAgName;
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }
    }
}
