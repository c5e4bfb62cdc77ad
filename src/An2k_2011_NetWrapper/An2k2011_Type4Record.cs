/*
 * Wraps a Type-4 fingerprint image record on top of An2kEngineNw_BinaryRecord. Create expands a
 * single finger position byte into the 6-byte position array the base call takes, padding with
 * 255, and fixes the record type at 4. GetInfo asks native code to decode the inherited buffer,
 * copies the returned image out of native memory, frees the native allocations, and then caches
 * every decoded value in the base record fields. Both methods return an NW_AN2K_ERRORS code and
 * turn exceptions into NW_AN2K_DLL_EXCEPTION, storing the message in a static string shared across
 * calls.
 */
using System;
using System.Runtime.InteropServices;
using An2k_2011_Net_Wrapper_Utilities;
using An2k_Net_Wrapper_Utilities;
using An2k_Engine_Net_Wrapper;
using AN2K_NET_WRAPPER;

namespace An2k_2011_NetWrapper
{
    public class An2k2011_Type4Record : An2kEngineNw_BinaryRecord
    {
        public An2k2011_Type4Record() { }

        public int Create(int idc, int impressionType, byte fgp, int imageScanResolution, int horizontalNumberOfPixels, int verticalNumberOfPixels, int compressionAlgorithm, byte[] imageBuffer)
        {
            try
            {
                // Slot 0 holds fgp and slots 1 to 5 are filled with 255, so fgp 2 becomes {2, 255,
                // 255, 255, 255, 255}; GetInfo rebuilds recordFgp in the same shape.
                byte[] fgpArray = new byte[6];
                fgpArray[0] = fgp;
                for (int pos = 1; pos < 6; pos++)
                {
                    fgpArray[pos] = 255;
                }

                return base.Create(4u, idc, impressionType, fgpArray, imageScanResolution, horizontalNumberOfPixels, verticalNumberOfPixels, compressionAlgorithm, imageBuffer);
            }
            catch (Exception ex)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Type4Record.Create: " + ex.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
        }

        public int GetInfo(out int Idc, out int ImpressionType, out byte Fgp, out int ImageScanResolution, out int HorizontalNumberOfPixels, out int VerticalNumberOfPixels, out int CompressionAlgorithm, out byte[] ImageBuffer)
        {
            // Out parameters are set to -1, 0 or null first, so callers see defined values when an
            // error code is returned early.
            Idc = -1;
            ImpressionType = -1;
            Fgp = 0;
            ImageScanResolution = -1;
            HorizontalNumberOfPixels = -1;
            VerticalNumberOfPixels = -1;
            CompressionAlgorithm = -1;
            ImageBuffer = null;

            IntPtr imagePtr;
            IntPtr imagePtrHolder;
            int imageLength;
            int result;

            try
            {
                imagePtr = IntPtr.Zero;
                // The holder is a native slot into which GB_AN2011_GetType4RecordInfo writes the
                // image address. It is released with Marshal.FreeHGlobal on both the error path
                // and the success path.
                imagePtrHolder = An2k_Utils.MarshalToPointer(imagePtr);
                if (imagePtrHolder == IntPtr.Zero)
                {
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                result = An2k2011_NetWrapper.GB_AN2011_GetType4RecordInfo(buffer, out Idc, out ImpressionType, out Fgp, out ImageScanResolution, out HorizontalNumberOfPixels, out VerticalNumberOfPixels, out CompressionAlgorithm, imagePtrHolder, out imageLength);
                if (result != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    Marshal.FreeHGlobal(imagePtrHolder);
                    return result;
                }

                // The image address is read out of the holder only after a successful call.
                imagePtr = (IntPtr)An2k_Utils.MarshalToStruct(imagePtrHolder, typeof(IntPtr));

                ImageBuffer = new byte[imageLength];
                if (ImageBuffer == null)
                {
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
                }

                // The bytes are copied before GB_AN_ENGINE_FreeGenericMem releases the native
                // image, so the managed array does not depend on that memory afterwards.
                Marshal.Copy(imagePtr, ImageBuffer, 0, imageLength);
                Marshal.FreeHGlobal(imagePtrHolder);
                An2k2011_NetWrapper.GB_AN_ENGINE_FreeGenericMem(imagePtr);
            }
            catch (Exception ex)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "An2k2011_Type4Record.GetInfo: " + ex.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }

            // Base record fields are set only after decoding succeeds, so a failed call leaves any
            // earlier cached values as they were.
            recordCompressionAlgorithm = CompressionAlgorithm;
            recordFgp = new byte[6];
            recordFgp[0] = Fgp;
            for (int pos = 1; pos < 6; pos++)
            {
                recordFgp[pos] = 255;
            }
            recordHorizontalNumberOfPixels = HorizontalNumberOfPixels;
            recordIdc = Idc;

            // A separate copy is stored, so later changes to the returned ImageBuffer do not alter
            // the cached record image.
            recordImageBuffer = new byte[ImageBuffer.Length];
            if (recordImageBuffer == null)
            {
                return NW_AN2K_ERRORS.NW_AN2K_DLL_MEMORY;
            }

            Array.Copy(ImageBuffer, recordImageBuffer, ImageBuffer.Length);
            recordImageScanResolution = ImageScanResolution;
            recordImpressionType = ImpressionType;
            recordType = 4u;
            recordVerticalNumberOfPixels = VerticalNumberOfPixels;

            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }
    }
}
