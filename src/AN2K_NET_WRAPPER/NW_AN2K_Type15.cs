/*
 * Wraps a native ANSI/NIST Type-15 palm record in NW_AN2K_Type15_RECORD and moves data between
 * managed arrays and lists and unmanaged memory. NW_image2ETFStype_15 copies image bytes and a
 * palm quality list into unmanaged blocks, has the native library build a record, and stores the
 * returned address in the inherited RecPtr. NW_UpdateETFStype_15 rewrites that record, and the
 * Info getter reads it back into a new NW_AN2K_Type15_StoredInfo. RecPtr is the state they share,
 * so it must be non-zero before Info can succeed. Failures set the shared
 * NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING and return an error code or null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using An2k_Net_Wrapper_Utilities;

namespace AN2K_NET_WRAPPER
{
    /// <summary>
    /// Plain holder that the Info getter fills with one snapshot of a record; every field is a
    /// managed type, so no unmanaged memory is held here.
    /// </summary>
    public class NW_AN2K_Type15_StoredInfo
    {
        /// <summary>
        /// Managed copy of the image bytes, or null when the record reports no image or a zero
        /// image pointer; ImageSize can still be non-zero in that second case.
        /// </summary>
        public byte[] ImagePtr;
        public int ImageSize;
        public int w;
        public int h;
        public int PixelDepth;
        public double Resolution_ppmm;
        /// <summary>
        /// Read from a 10-byte native buffer, like PalmPosition; source_str and comment come from
        /// 44-byte and 136-byte buffers.
        /// </summary>
        public string ImageCompression;
        public int ImageImpression;
        public string source_str;
        public string comment;
        public string PalmPosition;
        /// <summary>
        /// Never null when set by Info: an empty list stands for a record with no quality entries.
        /// </summary>
        public List<NW_AN2K_PALM_QUAL> palm_quality_list;
    }

    public class NW_AN2K_Type15_RECORD : NW_AN2K_RECORD
    {
        /// <summary>
        /// Сохраняет в NW_AN2K_Type15_StoredInfo инфрмацию из записи.
        /// </summary>
        /// <returns>
        /// возвращает заполненный экземпляр NW_AN2K_Type15_StoredInfo, либо null,
        /// если не удалось получить информацию из записи.
        /// </returns>


        public NW_AN2K_Type15_StoredInfo Info
        {
            // Each read calls the native library again and returns a fresh object, so keep the
            // result rather than reading the property repeatedly.
            get
            {
                try
                {
                    if (RecPtr != IntPtr.Zero)
                    {
                        // Managed copy of the record struct at RecPtr, which the native getter
                        // receives by ref.
                        AN2K_Record rec = (AN2K_Record)An2k_Utils.MarshalToStruct(RecPtr, typeof(AN2K_Record));
                        IntPtr iptr = IntPtr.Zero;
                        // ip_ptr is an unmanaged slot holding a zero pointer; the native call may
                        // write the image buffer address into it, and that address is read back
                        // only when size is positive.
                        IntPtr ip_ptr = An2k_Utils.MarshalToPointer(iptr);

                        // Output buffers for the text fields; the same lengths (10, 44, 136, 10)
                        // are passed to GetStringFromIntPtr below, so change both together.
                        IntPtr comp = Marshal.AllocHGlobal(10);
                        IntPtr sp = Marshal.AllocHGlobal(44);
                        IntPtr comm = Marshal.AllocHGlobal(136);
                        IntPtr ppos = Marshal.AllocHGlobal(10);

                        int size, w, h, pixel_depth, imp_int;
                        double res_ppmm;

                        IntPtr pq_ptr = IntPtr.Zero;
                        // pq_ptr_ptr is read back later to find the quality list.
                        IntPtr pq_ptr_ptr = An2k_Utils.MarshalToPointer(pq_ptr);

                        int i = NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;

                        // Fills the out values and writes into the buffers and slots allocated
                        // above; any code other than NW_AN2K_DLL_NO_ERROR makes the getter return
                        // null.
                        if ((i = An2kdll_NetWrapper.Get_EFTStype15_Info(ref rec, ip_ptr,
                            out size, out w, out h, out pixel_depth, out res_ppmm, comp, 
                            out imp_int, sp, comm, ppos, pq_ptr_ptr)) != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                        {
                            NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Get_EFTStype14_Info returned: " + i.ToString();
                            // Frees the blocks allocated above before returning, since no other
                            // variable holds these pointers.
                            Marshal.FreeHGlobal(ip_ptr);
                            Marshal.FreeHGlobal(comp);
                            Marshal.FreeHGlobal(sp);
                            Marshal.FreeHGlobal(comm);
                            Marshal.FreeHGlobal(ppos);
                            Marshal.FreeHGlobal(pq_ptr_ptr);
                            return null;
                        }


                        // The native side may have replaced the zero in pq_ptr_ptr with a list
                        // address; it is read back before the slot is freed.
                        pq_ptr = (IntPtr)An2k_Utils.MarshalToStruct(pq_ptr_ptr, typeof(IntPtr));
                        Marshal.FreeHGlobal(pq_ptr_ptr);
                        AN2K_PalmQualityList an2k_palm_qual_list;
                        List<NW_AN2K_PALM_QUAL> palm_quality_list;

                        if (pq_ptr != IntPtr.Zero)
                        {
                            an2k_palm_qual_list = (AN2K_PalmQualityList)An2k_Utils.MarshalToStruct(pq_ptr, typeof(AN2K_PalmQualityList));
                            palm_quality_list = An2k_Utils.CreateNETListFromPalmQualList(an2k_palm_qual_list);
                            // The native list is released right after conversion, so only the
                            // managed palm_quality_list outlives this call.
                            An2kdll_NetWrapper.free_ANSI_NIST_palm_qual_list(pq_ptr);
                        }
                        else
                        {
                            palm_quality_list = new List<NW_AN2K_PALM_QUAL>();
                        }

                        NW_AN2K_Type15_StoredInfo info = new NW_AN2K_Type15_StoredInfo();

                        info.comment = An2k_Utils.GetStringFromIntPtr(comm, 136);
                        info.PalmPosition = An2k_Utils.GetStringFromIntPtr(ppos, 10);
                        info.palm_quality_list = palm_quality_list;
                        info.h = h;
                        info.ImageCompression = An2k_Utils.GetStringFromIntPtr(comp, 10);
                        info.ImageImpression = imp_int;
                        // The image pointer is read only for a positive size; for example, size 0
                        // leaves ImagePtr null and iptr at zero even if the slot holds an address.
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
                        info.ImageSize = size;
                        info.PixelDepth = pixel_depth;
                        info.Resolution_ppmm = res_ppmm;
                        info.source_str = An2k_Utils.GetStringFromIntPtr(sp, 44);
                        info.w = w;

                        // iptr can be non-zero only when it was read back above, so the native
                        // buffer is freed just after its bytes have been copied.
                        if (!iptr.Equals(IntPtr.Zero)) { An2kdll_NetWrapper.free_ANSI_NIST_buffer(iptr); }

                        // pq_ptr_ptr is not freed here because it was freed right after being
                        // read.
                        Marshal.FreeHGlobal(ip_ptr);
                        Marshal.FreeHGlobal(comp);
                        Marshal.FreeHGlobal(sp);
                        Marshal.FreeHGlobal(comm);
                        Marshal.FreeHGlobal(ppos);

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
                    // Any exception, including marshalling errors, yields null, and its message is
                    // kept for the caller.
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Exception in getting NW_AN2K_Type15_RECORD.info: " + e.Message;
                    return null;
                }
            }
        }

        /// <summary>
        /// Низкоуровневая функция конвертирования изображения в запись EFTSType15
        /// </summary>
        public int NW_image2ETFStype_15(
        byte[] ImagePtr,
        int ImageSize,
        int w,
        int h,
        byte PixelDepth,
        double Resolution_ppmm,
        string ImageCompression,
        int ImageImpression,
        string source_str,
        string comment,
        string PalmPosition,
        List<NW_AN2K_PALM_QUAL> PalmQualitiesList)
        {
            // Validates the inputs, copies the image and quality list to unmanaged memory, asks
            // the native library to build a record, frees the temporary copies, then stores the
            // new record address in RecPtr; the method returns NW_AN2K_DLL_NO_ERROR or an error
            // code and does not throw.
            try
            {
                //Вычисляем указатели на ImagePtr, source_str, comment и пальмовые позиции
                IntPtr ip;
                int ret;
                // irp is an unmanaged slot holding a zero pointer into which the native call
                // writes the new record's address.
                IntPtr irp = An2k_Utils.MarshalToPointer(IntPtr.Zero);
                AN2K_PalmQualityList pql;
                IntPtr pql_ptr;

                // Only these two strings are required; source_str and comment are passed on as
                // given, null included.
                if (ImageCompression == null || PalmPosition == null)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Bad Image Compression or Palm Position";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER;
                }

                //проверяем существует ли ImagePtr с ImageSize символов и выделяем память
                if (ImagePtr != null && ImageSize > 0)
                {
                    // For example, ImageSize 1000 with a 900-byte array is rejected, while a
                    // longer array is accepted and only its first ImageSize bytes are sent.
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
                    // A null array or a size of zero or less sends no image: the pointer is zero
                    // and the size is forced to 0.
                    ip = IntPtr.Zero;
                    ImageSize = 0;
                }

                pql_ptr = IntPtr.Zero;

                if (PalmQualitiesList != null && PalmQualitiesList.Count > 0)
                {
                    pql = An2k_Utils.CreatePalmQualListFromNETList(PalmQualitiesList);


                    // A zero count from a non-empty input list means conversion failed; the image
                    // copy is freed before returning.
                    if (pql.AlgorhythmsNumber == 0)
                    {
                        if (!ip.Equals(IntPtr.Zero)) { Marshal.FreeHGlobal(ip); }
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create PALM quality list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }

                    pql_ptr = An2k_Utils.MarshalToPointer(pql);
                }
                else
                {
                    // A zero count here tells the cleanup after the native call that there is no
                    // list memory to free.
                    pql = new AN2K_PalmQualityList();
                    pql.AlgorhythmsNumber = 0;
                }



                // pql_ptr stays zero when no quality list was given.
                ret = An2kdll_NetWrapper.image2ETFStype_15(
                     irp,
                     ip,
                     ImageSize,
                     w,
                     h,
                     PixelDepth,
                     Resolution_ppmm,
                     ImageCompression,
                     ImageImpression,
                     source_str,
                     comment,
                     PalmPosition, pql_ptr);


                // The temporary copies are freed before ret is checked, so success and failure
                // both release them.
                if (!ip.Equals(IntPtr.Zero)) { Marshal.FreeHGlobal(ip); }
                if (pql.AlgorhythmsNumber > 0) { An2k_Utils.FreeAllocatedMemForList(pql.Algorhythms, pql.AlgorhythmsNumber); Marshal.FreeHGlobal(pql_ptr); }


                // On failure RecPtr keeps its previous value and only the slot is freed.
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level image2ETFStype_15 function";
                    Marshal.FreeHGlobal(irp);
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }



                //Конвертируем irp в RecPtr
                RecPtr = (IntPtr)An2k_Utils.MarshalToStruct(irp, typeof(IntPtr));
                // The slot is freed only after its content has been read into RecPtr.
                Marshal.FreeHGlobal(irp);

                //проверка валидности RecPtr
                if (RecPtr == IntPtr.Zero)
                {
                    // A success code that comes with a zero record address is still reported as a
                    // failure.
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level MarshalToStruct function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }
            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_image2ETFStype_15: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }

        /// <summary>
        /// Низкоуровневая функция для обновления информации записи ЕFTSType15
        /// </summary>
        /// <param name="ImagePtr">Новое изображение</param>
        /// <param name="ImageSize"> Размер изображения в пикселях</param>
        /// <param name="w">Ширина нового изображения</param>
        /// <param name="h">Высота нового изображения</param>
        /// <param name="Resolution_ppmm">Разрешение нового изображения</param>
        /// <param name="PalmQualitiesList">Список качества нового изображения</param>
        public int NW_UpdateETFStype_15(
        byte[] ImagePtr,
        int ImageSize,
        int w,
        int h,
        double Resolution_ppmm,
        List<NW_AN2K_PALM_QUAL> PalmQualitiesList)
        {
            // Uses the same copy, call and cleanup pattern as NW_image2ETFStype_15, but edits the
            // existing record at RecPtr instead of building one; no compression, impression,
            // source, comment or position is passed.
            try
            {
                IntPtr ip = IntPtr.Zero;
                int ret = 0;

                if (ImagePtr != null && ImageSize > 0)
                {
                    // As in the build method, an array shorter than ImageSize is rejected before
                    // any memory is allocated.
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

                IntPtr pql_ptr = IntPtr.Zero;

                AN2K_PalmQualityList pql;

                // A null or empty list sends a zero pointer; a non-empty list that converts to
                // zero entries is an error.
                if (PalmQualitiesList != null && PalmQualitiesList.Count > 0)
                {
                    pql = An2k_Utils.CreatePalmQualListFromNETList(PalmQualitiesList);
                    if (pql.AlgorhythmsNumber == 0)
                    {
                        if (!ip.Equals(IntPtr.Zero)) { Marshal.FreeHGlobal(ip); }
                        NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Cannot create PALM quality list";
                        return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                    }
                    pql_ptr = An2k_Utils.MarshalToPointer(pql);
                }
                else
                {
                    pql = new AN2K_PalmQualityList();
                    pql.AlgorhythmsNumber = 0;
                }


                // The struct at RecPtr is copied out, updated through ref, and written back below.
                AN2K_Record rec = (AN2K_Record)An2k_Utils.MarshalToStruct(RecPtr, typeof(AN2K_Record));

                ret = An2kdll_NetWrapper.UpdateETFStype_15(ref rec, ip, ImageSize, w, h, Resolution_ppmm, pql_ptr);

                if (!ip.Equals(IntPtr.Zero)) { Marshal.FreeHGlobal(ip); }
                if(pql.AlgorhythmsNumber > 0) { An2k_Utils.FreeAllocatedMemForList(pql.Algorhythms, pql.AlgorhythmsNumber); Marshal.FreeHGlobal(pql_ptr); }


                // On failure RecPtr is not reassigned and the updated rec struct is dropped.
                if (ret != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
                {
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level UpdateETFStype_15 function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }

                //Конвертируем структуру обратно
                RecPtr = An2k_Utils.MarshalToPointer(rec);


                //проверка валидности RecPtr
                if (RecPtr == IntPtr.Zero)
                {
                    // RecPtr is replaced by the pointer returned for the updated rec, so a zero
                    // here leaves the object with no record, and Info will then return null.
                    NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "Error in low level MarshalToStruct function";
                    return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
                }

            }
            catch (Exception e)
            {
                NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = "NW_image2ETFStype_15: " + e.Message;
                return NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION;
            }
            return NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        }
    }
}
