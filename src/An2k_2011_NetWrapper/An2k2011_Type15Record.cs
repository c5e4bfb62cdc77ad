using System;

namespace An2k_2011_NetWrapper
{
    /// <summary>
    /// Wraps one palmprint image record built or read through the native library. The public fields
    /// mirror the last successful Create or GetInfo, and every failure path calls Init, so the
    /// fields are either all set or all reset.
    /// </summary>
    public class An2k2011_Type15Record : An2k_Engine_Net_Wrapper.An2kEngineNw_TaggedRecord
    {
        /* Public Members */
        public int impressionType;               /* Impression Type */
        public string sourceAgency;              /* Source agency/device id */
        public An2k2011_Date palmprintCaptureDate;     /* Palmprint capture date */
        public int horizontalNumberOfPixels;     /* Number of pixels in horizontal direction */
        public int verticalNumberOfPixels;       /* Number of pixels in vertical direction */
        public int scaleUnits;                   /* Units of the pixel scale */
        public int transmittedHorizontalPixelScale; /* Horizontal pixel scale */
        public int transmittedVerticalPixelScale; /* Vertical pixel scale */
        public int compressionAlgorithm;         /* Type of compression used */
        /// <summary>
        /// Private, unlike its neighbours. It is filled only by Create, GetInfo and Init, so
        /// callers see bits per pixel only through GetInfo's out value.
        /// </summary>
        private int bitsPerPixel;
        public int fingerprintPosition;          /* Finger(s) represented by this record */ /*-SYNTHETIC-!!!-*/
        public int scannedHorizontalPixelScale;  /* Scanned horizontal pixel scale */
        public int scannedVerticalPixelScale;    /* Scanned vertical pixel scale */
        /// <summary>
        /// Null and an empty array both reach the native call as a count of zero. A null array is
        /// kept as null rather than replaced with an empty one.
        /// </summary>
        public An2k2011_AmputatedBandagedCode[] amp = null; // NOTE C++ dll does not already allocates amp->amps even if amp->num == 0
        public string comment = null;               /* Comments on the APT80 image */
        /// <summary>
        /// Same rule as amp: a null array is passed with a count of zero and stored as null.
        /// </summary>
        public An2k2011_FingerOrSegmentQualityMetric[] pqm = null; // NOTE C++ dll does not already allocates pqm->pqms even if pqm->num == 0
        public string deviceMonitoringMode;      /* Device Monitoring Mode */
        /* "normal", "low", "high", and "undefined" */
        public byte[] imageBuffer = null;  /* Fingerprint image                        */
        /* (bit-packed, white=0, black=1) */
        /* Public Methods */
        // Reinitialize structure (set ints to -1 and references to null)
        public override void Init()
        {
            // The base reset runs first so the record type set below is not overwritten by it.
            base.Init();
            recordType = 15;
            impressionType = -1;
            sourceAgency = null;
            palmprintCaptureDate = null;
            horizontalNumberOfPixels = -1;
            verticalNumberOfPixels = -1;
            scaleUnits = -1;
            transmittedHorizontalPixelScale = -1;
            transmittedVerticalPixelScale = -1;
            compressionAlgorithm = -1;
            bitsPerPixel = -1;
            fingerprintPosition = -1;
            scannedHorizontalPixelScale = -1;
            scannedVerticalPixelScale = -1;
            amp = null;
            comment = null;
            pqm = null;
            deviceMonitoringMode = null;
            imageBuffer = null;
        }
        /// <summary>
        /// Returns a wrapper error code, not an exception. On any failure the object is reset
        /// through Init, and the native pointer is taken over into buffer only when the call
        /// succeeds.
        /// </summary>
        public int Create(
            int Idc,                             /* Information Designation Character (IDC) */
        int ImpressionType,                  /* Impression Type */
        string SourceAgency,                 /* Source agency/device id */
        An2k2011_Date PalmprintCaptureDate,        /* Palmprint capture date */
        int HorizontalNumberOfPixels,        /* Number of pixels in horizontal direction */
        int VerticalNumberOfPixels,          /* Number of pixels in vertical direction */
        int ScaleUnits,                      /* Units of the pixel scale */
        int TransmittedHorizontalPixelScale, /* Horizontal pixel scale */
        int TransmittedVerticalPixelScale,   /* Vertical pixel scale */
        int CompressionAlgorithm,            /* Type of compression used */
        int BitsPerPixel,
        int FingerprintPosition,             /* Finger(s) represented by this record */ /*-SYNTHETIC-!!!-*/
        int ScannedHorizontalPixelScale,     /* Scanned horizontal pixel scale */
        int ScannedVerticalPixelScale,       /* Scanned vertical pixel scale */
        An2k2011_AmputatedBandagedCode[] Amp,  /* Amputation/Bandaged field information */
        /* See An2k2011_AmputatedBandagedCode.cs */
        string Comment,                      /* Comments on the APT80 image */
        An2k2011_FingerOrSegmentQualityMetric[] Pqm,        /* Probabilistic Quality Metric. See Type 9 record */
        /* Quality for the individual fingerprint(s) */
        /* and/or segment(s) contained in the image */
        string DeviceMonitoringMode,         /* Device Monitoring Mode */
        /* "normal", "low", "high", and "undefined" */
        byte[] ImageBuffer            /* Fingerprint image                        */
        /* (bit-packed, white=0, black=1) */
        )
        {
            int ret;
            try
            {
                // Create native pointer that will be handled by the C++ method
                IntPtr ptr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(buffer);

                #region Copy ImageBuffer content on an unmanaged C pointer and performs safety checks

                IntPtr ImagePtr;
                // The image is the only required array; a null image resets the object and reports
                // a bad parameter before any unmanaged copy is made.
                if (ImageBuffer == null)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }
                // The image bytes are copied to unmanaged memory because the native call takes a
                // raw pointer plus length. This copy is freed right after the call, whatever its
                // result.
                ImagePtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(ImageBuffer.Length);
                if (ImagePtr == IntPtr.Zero)
                {
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                System.Runtime.InteropServices.Marshal.Copy(ImageBuffer, 0, ImagePtr, ImageBuffer.Length);

                #endregion
                // The count passed next to the array must match what the converter marshals, so a
                // null array counts as 0.
                int ampNum;
                if (Amp == null)
                    ampNum = 0;
                else
                    ampNum = Amp.Length;

                int pqmNum;
                if (Pqm == null)
                    pqmNum = 0;
                else
                    pqmNum = Pqm.Length;


                // Called on the argument before any null check, so a null date throws and ends in
                // the catch block with the exception code.
                An2k_2011_Net_Wrapper_Utilities.An2k2011_DateStruct PalmprintCaptureDate_c = PalmprintCaptureDate.ToCStruct();

                // Create tagged record
                ret = An2k_2011_Net_Wrapper_Utilities.An2k2011_NetWrapper.GB_AN2011_CreateType15Record(
            ptr, // ptr that will be handled by C++ method
            Idc,
            ImpressionType,
            SourceAgency,
            ref PalmprintCaptureDate_c,
            HorizontalNumberOfPixels,
            VerticalNumberOfPixels,
            ScaleUnits,
            TransmittedHorizontalPixelScale,
            TransmittedVerticalPixelScale,
            CompressionAlgorithm,
            BitsPerPixel,
            FingerprintPosition,
            ScannedHorizontalPixelScale,
            ScannedVerticalPixelScale,
            An2k2011_AmputatedBandagedCode.FromNetArrayToCArray(Amp),
            ampNum,
            Comment,
            An2k2011_FingerOrSegmentQualityMetric.FromNetArrayToCArray(Pqm),
            pqmNum,
            DeviceMonitoringMode,
            ImagePtr,
            ImageBuffer.Length);

                // Free unused memory
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ImagePtr);

                // A native error leaves buffer untouched and resets every field.
                if (ret != AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                    Init();
                    return ret;
                }
                // Convert native pointer produced by C++ method into the right .NET format, stock it in local field "buffer" and free unused memory
                buffer = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ptr, typeof(IntPtr));
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                // A zero pointer after a reported success is still treated as a failure.
                if (buffer == IntPtr.Zero)
                {
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }
            }
            catch (Exception e)
            {
                Init();
                // The exception text goes into a shared static slot, so a later failure anywhere
                // overwrites it.
                AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Type15Record.Create: " + e.Message;
                return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }

            // Save info in local fields
            recordType = 15;
            // Fields are copied only after every native step has succeeded, so a failed call never
            // leaves half-updated state. The arrays and the image are stored by reference, not
            // copied.
            impressionType = ImpressionType;
            sourceAgency = SourceAgency;
            palmprintCaptureDate = PalmprintCaptureDate;
            horizontalNumberOfPixels = HorizontalNumberOfPixels;
            verticalNumberOfPixels = VerticalNumberOfPixels;
            scaleUnits = ScaleUnits;
            transmittedHorizontalPixelScale = TransmittedHorizontalPixelScale;
            transmittedVerticalPixelScale = TransmittedVerticalPixelScale;
            compressionAlgorithm = CompressionAlgorithm;
            bitsPerPixel = BitsPerPixel;
            fingerprintPosition = FingerprintPosition;
            scannedHorizontalPixelScale = ScannedHorizontalPixelScale;
            scannedVerticalPixelScale = ScannedVerticalPixelScale;
            amp = Amp;
            comment = Comment;
            pqm = Pqm;
            deviceMonitoringMode = DeviceMonitoringMode;
            imageBuffer = ImageBuffer;


            return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR; // No Error
        }
        /// <summary>
        /// Reads the record held in buffer. Every out value is first set to -1 or null, so a caller
        /// that ignores the return code still sees those defaults on failure.
        /// </summary>
        public int GetInfo(
            out int Idc,                             /* Information Designation Character (IDC) */
            out int ImpressionType,                  /* Impression Type */
            out string SourceAgency,                 /* Source agency/device id */
            out An2k2011_Date PalmprintCaptureDate,        /* Palmprint capture date */
            out int HorizontalNumberOfPixels,        /* Number of pixels in horizontal direction */
            out int VerticalNumberOfPixels,          /* Number of pixels in vertical direction */
            out int ScaleUnits,                      /* Units of the pixel scale */
            out int TransmittedHorizontalPixelScale, /* Horizontal pixel scale */
            out int TransmittedVerticalPixelScale,   /* Vertical pixel scale */
            out int CompressionAlgorithm,            /* Type of compression used */
            out int BitsPerPixel,
            out int FingerprintPosition,             /* Finger(s) represented by this record */ /*-SYNTHETIC-!!!-*/
            out int ScannedHorizontalPixelScale,     /* Scanned horizontal pixel scale */
            out int ScannedVerticalPixelScale,       /* Scanned vertical pixel scale */
            out An2k2011_AmputatedBandagedCode[] Amp,  /* Amputation/Bandaged field information */
            /* See An2k2011_AmputatedBandagedCode.cs */
            out string Comment,                      /* Comments on the APT80 image */
            out An2k2011_FingerOrSegmentQualityMetric[] Pqm,        /* Probabilistic Quality Metric. See Type 9 record */
            /* Quality for the individual fingerprint(s) */
            /* and/or segment(s) contained in the image */
            out string DeviceMonitoringMode,         /* Device Monitoring Mode */
            /* "normal", "low", "high", and "undefined" */
            out byte[] ImageBuffer              /* Fingerprint image                        */
            /* (bit-packed, white=0, black=1) */
            )
        {
            // Reinit fields to default values
            Idc = -1;
            ImpressionType = -1;
            SourceAgency = null;
            PalmprintCaptureDate = null;
            HorizontalNumberOfPixels = -1;
            VerticalNumberOfPixels = -1;
            ScaleUnits = -1;
            TransmittedHorizontalPixelScale = -1;
            TransmittedVerticalPixelScale = -1;
            CompressionAlgorithm = -1;
            BitsPerPixel = -1;
            FingerprintPosition = -1;
            ScannedHorizontalPixelScale = -1;
            ScannedVerticalPixelScale = -1;
            Amp = null;
            Comment = null;
            Pqm = null;
            DeviceMonitoringMode = null;
            ImageBuffer = null;

            // Each string, array and image comes back through a pointer-to-pointer. One unmanaged
            // slot is allocated per value, and the native side fills it with an address it owns.
            try
            {
                #region Allocates pointers that C++ will handle

                // temp C# structures handled by the C++ method
                An2k_2011_Net_Wrapper_Utilities.An2k2011_DateStruct palmprintCaptureDate_c;
                palmprintCaptureDate_c = new An2k_2011_Net_Wrapper_Utilities.An2k2011_DateStruct();

                IntPtr ampCStructArray;
                ampCStructArray = new System.IntPtr();
                // MarshalToPointer copies the zero IntPtr into fresh unmanaged memory, so the slot
                // starts at zero until the native call writes to it.
                IntPtr ampCStructArrayPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(ampCStructArray);
                // Slots allocated before a failing check are not freed on these early returns.
                if (ampCStructArrayPtr == System.IntPtr.Zero)
                {
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                int ampCStructCountInt;

                IntPtr pqmCStructArray;
                pqmCStructArray = new System.IntPtr();
                IntPtr pqmCStructArrayPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(pqmCStructArray);
                if (pqmCStructArrayPtr == System.IntPtr.Zero)
                {
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                int pqmCStructCountInt;

                IntPtr imageBufferHandler = new IntPtr();
                IntPtr imageBufferHandlerPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(imageBufferHandler);
                if (imageBufferHandlerPtr == IntPtr.Zero)
                {
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                int imageBufferLength;

                IntPtr sourceAgencyHandler = new IntPtr();
                IntPtr sourceAgencyHandlerPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(sourceAgencyHandler);
                if (sourceAgencyHandlerPtr == IntPtr.Zero)
                {
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                IntPtr commentHandler = new IntPtr();
                IntPtr commentHandlerPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(commentHandler);
                if (commentHandlerPtr == System.IntPtr.Zero)
                {
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                IntPtr pdmModeHandler = new IntPtr();
                IntPtr pdmModeHandlerPtr = An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToPointer(pdmModeHandler);
                if (pdmModeHandlerPtr == IntPtr.Zero)
                {
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                #endregion
                int ret;

                // Call C++ method
                ret = An2k_2011_Net_Wrapper_Utilities.An2k2011_NetWrapper.GB_AN2011_GetType15RecordInfo(
            buffer,         // pointer handled by C++ method
            out Idc,
            out ImpressionType,
            // Source Agency
            sourceAgencyHandlerPtr,     // pointer handled by C++ method
            // Palmprint capture Date
            ref palmprintCaptureDate_c,
            out HorizontalNumberOfPixels,
            out VerticalNumberOfPixels,
            out ScaleUnits,
            out TransmittedHorizontalPixelScale,
            out TransmittedVerticalPixelScale,
            out CompressionAlgorithm,
            out BitsPerPixel,
            out FingerprintPosition,
            out ScannedHorizontalPixelScale,
            out ScannedVerticalPixelScale,
            // Amp informations
            ampCStructArrayPtr,     // pointer handled by C++ method
            out ampCStructCountInt,
            // Comment
            commentHandlerPtr,      // pointer handled by C++ method
            // pqm informations
            pqmCStructArrayPtr,     // pointer handled by C++ method
            out pqmCStructCountInt,
            // Device Monitoring Mode
            pdmModeHandlerPtr,  // pointer handled by C++ method
            // Image Buffer
            imageBufferHandlerPtr,  // pointer handled by C++ method
            out imageBufferLength);

                // On failure the slots allocated above are freed without being read.
                if (ret != AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ampCStructArrayPtr);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pqmCStructArrayPtr);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(imageBufferHandlerPtr);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceAgencyHandlerPtr);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(commentHandlerPtr);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pdmModeHandlerPtr);
                    Init();
                    return ret;
                }

                PalmprintCaptureDate = new An2k2011_Date();
                PalmprintCaptureDate.FromCStruct(palmprintCaptureDate_c);

                // convert and save SourceAgency into a .NET formatted field
                sourceAgencyHandler = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(sourceAgencyHandlerPtr, typeof(IntPtr));
                System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceAgencyHandlerPtr);
                // A zero address means the field is absent, and the out value stays null.
                if (sourceAgencyHandler != IntPtr.Zero)
                {
                    SourceAgency = An2k_Net_Wrapper_Utilities.An2k_Utils.GetStringFromIntPtr(sourceAgencyHandler, 0);
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(sourceAgencyHandler);
                }
                else
                    SourceAgency = null;

                // convert and save Comment into a .NET formatted field
                commentHandler = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(commentHandlerPtr, typeof(IntPtr));
                System.Runtime.InteropServices.Marshal.FreeHGlobal(commentHandlerPtr);
                if (commentHandler != IntPtr.Zero)
                {
                    Comment = An2k_Net_Wrapper_Utilities.An2k_Utils.GetStringFromIntPtr(commentHandler, 0);
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(commentHandler);
                }
                else
                    Comment = null;

                // convert and save Device Monitoring Mode into a .NET formatted field
                pdmModeHandler = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pdmModeHandlerPtr, typeof(IntPtr));
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pdmModeHandlerPtr);
                if (pdmModeHandler != IntPtr.Zero)
                {
                    DeviceMonitoringMode = An2k_Net_Wrapper_Utilities.An2k_Utils.GetStringFromIntPtr(pdmModeHandler, 0);
                    An2k_Net_Wrapper_Utilities.An2kdll_NetWrapper.free_ANSI_NIST_buffer(pdmModeHandler);       // pdmMode created and linked by the dll (not by us), need to use a specific freeing
                }
                else
                    DeviceMonitoringMode = null;

                // convert and save ImagePtr into a .NET formatted field
                imageBufferHandler = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(imageBufferHandlerPtr, typeof(IntPtr));
                ImageBuffer = new byte[imageBufferLength];
                // A new byte array is never null; the managed runtime throws OutOfMemoryException
                // instead, which the catch below turns into the exception code.
                if (ImageBuffer == null)
                {
                    Init();
                    return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }
                System.Runtime.InteropServices.Marshal.Copy(imageBufferHandler, ImageBuffer, 0, imageBufferLength);

                #region AmputatedBandagedCode convert to .NET format
                // Converted from the slot pointers together with their counts. The native arrays
                // are released only after this conversion.
                Amp = An2k2011_AmputatedBandagedCode.FromCArrayToNetArray(ampCStructArrayPtr, ampCStructCountInt);
                #endregion
                #region PqmScore convert to .NET format
                // convert pqmCStructArray to Pqm, a C# structure
                Pqm = An2k2011_FingerOrSegmentQualityMetric.FromCArrayToNetArray(pqmCStructArrayPtr, pqmCStructCountInt);
                #endregion
                // Free unused memory
                An2k_2011_Net_Wrapper_Utilities.An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(imageBufferHandler);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(imageBufferHandlerPtr);
                // The addresses the library wrote are read from the slots before each is freed.
                ampCStructArray = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(ampCStructArrayPtr, typeof(IntPtr));
                An2k_2011_Net_Wrapper_Utilities.An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(ampCStructArray);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ampCStructArrayPtr);
                pqmCStructArray = (IntPtr)An2k_Net_Wrapper_Utilities.An2k_Utils.MarshalToStruct(pqmCStructArrayPtr, typeof(IntPtr));
                An2k_2011_Net_Wrapper_Utilities.An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(pqmCStructArray);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pqmCStructArrayPtr);
            }
            catch (Exception e)
            {
                Init();
                AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Type15Record.GetInfo: " + e.Message;
                return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }

            // Save info in local fields
            recordType = 15;
            // Same all-or-nothing rule as Create: fields change only when every step has passed.
            impressionType = ImpressionType;
            sourceAgency = SourceAgency;
            palmprintCaptureDate = PalmprintCaptureDate;
            horizontalNumberOfPixels = HorizontalNumberOfPixels;
            verticalNumberOfPixels = VerticalNumberOfPixels;
            scaleUnits = ScaleUnits;
            transmittedHorizontalPixelScale = TransmittedHorizontalPixelScale;
            transmittedVerticalPixelScale = TransmittedVerticalPixelScale;
            compressionAlgorithm = CompressionAlgorithm;
            bitsPerPixel = BitsPerPixel;
            fingerprintPosition = FingerprintPosition;
            scannedHorizontalPixelScale = ScannedHorizontalPixelScale;
            scannedVerticalPixelScale = ScannedVerticalPixelScale;
            amp = Amp;
            comment = Comment;
            pqm = Pqm;
            deviceMonitoringMode = DeviceMonitoringMode;
            imageBuffer = ImageBuffer;

            return AN2K_NET_WRAPPER.NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR; // No error
        }
    }
}
