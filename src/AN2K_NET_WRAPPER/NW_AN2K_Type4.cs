/*
 * Type-4 counterpart of the Type-15 wrapper, in which NW_AN2K_Type4_RECORD keeps a native record
 * address in the inherited RecPtr. NW_image2ETFStype_4 copies image bytes to unmanaged memory, has
 * the native library build a record and stores its address. The Info getter copies the record's
 * image, settings and a six-element int array back into a new NW_AN2K_Type4_StoredInfo.
 * NW_UpdateETFStype_4 rewrites the record and repoints RecPtr. Failures are reported through
 * NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING with a null or error-code result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using An2k_Net_Wrapper_Utilities;

namespace AN2K_NET_WRAPPER
{
    /// <summary>
    /// Managed snapshot filled by Info; unlike the Type-15 holder it has no pixel depth or quality
    /// list, and it keeps the resolution as an int.
    /// </summary>
    public class NW_AN2K_Type4_StoredInfo
    {
        public byte[] ImagePtr;
        public int ImageSize;
        public int w;
        public int h;
        public int ImageResolution;
        public string ImageCompression;
        public int ImageImpression;
        /// <summary>
        /// Holds six decimal strings when set by Info, one per element of the native int array,
        /// zeros included.
        /// </summary>
        public List<string> finger_position_list;
    }

    public class NW_AN2K_Type4_RECORD : NW_AN2K_RECORD
    {
        /// <summary>
        /// Сохраняет в NW_AN2K_Type4_StoredInfo инфрмацию из записи.
        /// </summary>
        /// <returns>
        /// возвращает заполненный экземпляр NW_AN2K_Type4_StoredInfo, либо null,
        /// если не удалось получить информацию из записи.
        /// </returns>


        public NW_AN2K_Type4_StoredInfo Info
        {
            // Like the Type-15 getter, each read calls the native library and allocates a new
            // snapshot; a zero RecPtr or a native error gives null.
            get
            {
                try
                {
                    if (RecPtr != IntPtr.Zero)
                    {
                        AN2K_Record rec = (AN2K_Record)An2k_Utils.MarshalToStruct(RecPtr, typeof(AN2K_Record));
                        IntPtr iptr = IntPtr.Zero;
                        // ip_ptr is an unmanaged slot that the native call may fill with the image
                        // buffer address; comp is the 10-byte compression text buffer read back
                        // below.
                        IntPtr ip_ptr = An2k_Utils.MarshalToPointer(iptr);
                        IntPtr comp = Marshal.AllocHGlobal(10);

                        int size, w, h, imp_int, res;
                        // Six-element array that the native call fills; its length fixes the size
                        // of finger_position_list.
                        int[] fl = new int[6];

                        int i = NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;

                        // Passes rec by ref; any result other than NW_AN2K_DLL_NO_ERROR frees the
                        // two blocks and returns null.
                        if ((i = An2kdll_NetWrapper.Get_EFTStype4_Info(ref rec, ip_ptr,
                            out size, out imp_int, fl, out res, out w, out h, comp)) != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                        {
                            NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Get_EFTStype4_Info returned: " + i.ToString();
                            Marshal.FreeHGlobal(ip_ptr);
                            Marshal.FreeHGlobal(comp);
                            return null;
                        }

                        NW_AN2K_Type4_StoredInfo info = new NW_AN2K_Type4_StoredInfo();

                        info.finger_position_list = new List<string>();
                        // Reuses i as the loop counter once its error-code value is no longer
                        // needed; for example, an element 7 becomes the string "7".
                        for (i = 0; i < fl.Length; i++)
                        {
                            string str = fl[i].ToString();
                            info.finger_position_list.Add(str);
                        }
                        info.h = h;
                        info.ImageCompression = An2k_Utils.GetStringFromIntPtr(comp, 10);
                        info.ImageImpression = imp_int;

                        // The image pointer is read and copied only for a positive size, so
                        // ImagePtr is null for size 0 or for a zero pointer.
                        if (size > 0)
                        {
                            iptr = (IntPtr)An2k_Utils.MarshalToStruct(ip_ptr, typeof(IntPtr));
                            if (iptr != IntPtr.Zero)
                            {
                                info.ImagePtr = new byte[size];
                                Marshal.Copy(iptr, info.ImagePtr, 0, size);
                            }
                            else
                            {
                                info.ImagePtr = null;
                            }
                        }
                        else
                        {
                            info.ImagePtr = null;
                        }

                        info.ImageResolution = res;
                        info.ImageSize = size;
                        info.w = w;

                        // iptr is non-zero only if it was read back above, so the native image
                        // buffer is released right after its bytes are copied.
                        if (!iptr.Equals(IntPtr.Zero)) { An2kdll_NetWrapper.free_ANSI_NIST_buffer(iptr); }

                        Marshal.FreeHGlobal(ip_ptr);
                        Marshal.FreeHGlobal(comp);
                        return info;
                    }
                    else
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "No info in record";
                        return null;
                    }
                }
                catch (Exception e)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Exception in getting NW_AN2K_Type15_RECORD.info: " + e.Message;
                    return null;
                }
            }
        }

        /// <summary>
        /// Низкоуровневая функция конвертирования изображения в запись EFTSType4
        /// </summary>
        public int NW_image2ETFStype_4(
        byte[] ImagePtr,
        int ImageSize,
        int ImageImpression,
        string finger_position,
        int ImageResolution,
        int w,
        int h,
        string ImageCompression)
        {
            // Checks the compression string and image size, copies the image into unmanaged
            // memory, has the native library build a record, frees the copy, then stores the
            // record address from the irp slot in RecPtr; errors return a code instead of
            // throwing.
            try
            {
                IntPtr ip;
                int ret;
                IntPtr irp = An2k_Utils.MarshalToPointer(IntPtr.Zero);

                // Only ImageCompression is checked for null here; finger_position is checked by
                // int.Parse below.
                if (ImageCompression == null)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Bad Image Compression";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }

                //проверяем существует ли ImagePtr с ImageSize символов и выделяем память
                if (ImagePtr != null && ImageSize > 0)
                {
                    // For example, ImageSize 2048 with a 2000-byte array returns
                    // NW_AN2K_DLL_BAD_PARAMETER; a null array or an ImageSize of zero or less
                    // sends a zero pointer and size 0 instead.
                    if (ImagePtr.Length < ImageSize)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Number Of pixels less than ImageSize";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                    }
                    ip = Marshal.AllocHGlobal(ImageSize);
                    if (ip == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot allocate memory";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    Marshal.Copy(ImagePtr, 0, ip, ImageSize);
                }
                else
                {
                    ip = IntPtr.Zero;
                    ImageSize = 0;
                }

                // finger_position is parsed as a plain integer: "3" gives 3, while null or text
                // such as "x" throws, and the catch turns that into NW_AN2K_DLL_EXCEPTION.
                ret = An2kdll_NetWrapper.image2ETFStype_4(
                     irp,
                     ip,
                     ImageSize,
                     ImageImpression,
                     int.Parse(finger_position),
                     ImageResolution,
                     w,
                     h,
                     ImageCompression);


                // The image copy is freed before ret is checked, so it is released on both
                // outcomes.
                if (!ip.Equals(IntPtr.Zero)) { Marshal.FreeHGlobal(ip); }

                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level image2ETFStype_4 function";
                    // On failure RecPtr keeps its previous value.
                    Marshal.FreeHGlobal(irp);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }



                //Конвертируем irp в RecPtr
                RecPtr = (IntPtr)An2k_Utils.MarshalToStruct(irp, typeof(IntPtr));
                // The address is read from the slot before the slot is freed; a zero address is
                // reported as an error just below.
                Marshal.FreeHGlobal(irp);

                //проверка валидности RecPtr
                if (RecPtr == IntPtr.Zero)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level MarshalToStruct function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_image2ETFStype_4: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }

        /// <summary>
        /// Низкоуровневая функция для обновления информации записи ЕFTSType4
        /// </summary>
        /// <param name="ImagePtr">Новое изображение</param>
        /// <param name="ImageSize"> Размер изображения в пикселях</param>
        /// <param name="ImageResolution">Разрешение нового изображения</param>
        /// <param name="w">Ширина нового изображения</param>
        /// <param name="h">Высота нового изображения</param>
        private int NW_UpdateETFStype_4(
        byte[] ImagePtr,
        int ImageSize,
        int ImageResolution,
        int w,
        int h)
        {
            // Rewrites the record at RecPtr with a new image, size, resolution, w and h, using the
            // same copy, call and free sequence as the Type-15 update but with no quality list.
            try
            {
                IntPtr ip;
                int ret;

                if (ImagePtr != null && ImageSize > 0)
                {
                    if (ImagePtr.Length < ImageSize)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Number Of pixels less than ImageSize";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                    }
                    ip = Marshal.AllocHGlobal(ImageSize);
                    if (ip == IntPtr.Zero)
                    {
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot allocate memory";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    Marshal.Copy(ImagePtr, 0, ip, ImageSize);
                }
                else
                {
                    ip = IntPtr.Zero;
                    ImageSize = 0;
                }

                // The struct is copied out of RecPtr and passed by ref, so the native changes to
                // the struct itself land in rec and reach RecPtr only when rec is marshalled back
                // below.
                AN2K_Record rec = (AN2K_Record)An2k_Utils.MarshalToStruct(RecPtr, typeof(AN2K_Record));

                ret = An2kdll_NetWrapper.UpdateETFStype_4(ref rec, ip, ImageSize, ImageResolution, w, h);

                if (!ip.Equals(IntPtr.Zero)) { Marshal.FreeHGlobal(ip); }


                // On failure RecPtr is not reassigned and the changed rec is discarded.
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level UpdateETFStype_4 function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }

                //Конвертируем структуру обратно
                RecPtr = An2k_Utils.MarshalToPointer(rec);


                //проверка валидности RecPtr
                if (RecPtr == IntPtr.Zero)
                {
                    // RecPtr now holds whatever MarshalToPointer returned for rec; a zero here
                    // leaves the object without a record, so Info would return null.
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level MarshalToStruct function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }

            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_UpdateETFStype_4: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }

    }
}
