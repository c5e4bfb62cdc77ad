/*
 * Moves data between managed objects and unmanaged memory for the native wrappers.
 * MarshalToPointer and MarshalToStruct are the basic steps: copy a struct into a new AllocHGlobal
 * block, or read one back from an address. The Create…FromNETList methods turn .NET lists into
 * native lists, each made of a count and an unmanaged array of pointers to separate element
 * blocks; the CreateNETListFrom… methods convert back. Several numeric fields are stored as
 * strings in the native structs and parsed on the way back. Blocks built by the list builders can
 * be released with FreeAllocatedMemForList, and GetStringFromIntPtr reads zero-terminated byte
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AN2K_NET_WRAPPER;

namespace An2k_Net_Wrapper_Utilities
{
    public class An2k_Utils
    {

        /// <summary>
        /// Allocates Marshal.SizeOf(data) bytes and copies data into them; the caller owns the
        /// block and must release it with Marshal.FreeHGlobal. Passing an IntPtr gives an
        /// IntPtr.Size block holding that pointer value, which the wrappers use both as an
        /// out-parameter slot and to get a pointer's raw bytes.
        /// </summary>
        public static IntPtr MarshalToPointer(Object data)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, intPtr, false);
            return intPtr;
        }

        /// <summary>
        /// Returns a boxed copy of the struct at buf for the caller to cast; buf itself is not
        /// freed.
        /// </summary>
        public static Object MarshalToStruct(IntPtr buf, Type t)
        {
            return Marshal.PtrToStructure(buf, t);
        }

        /// <summary>
        /// PtrToStructure reads Marshal.SizeOf(t) bytes, so bufArr needs at least that many. The
        /// temporary block is freed before the copy is returned.
        /// </summary>
        public static Object DeserializeToStruct(byte[] bufArr, Type t)
        {
            IntPtr unmanagedPtr = Marshal.AllocHGlobal(bufArr.Length);
            if (unmanagedPtr == IntPtr.Zero)
            {
                throw new Exception("ByteArrayToStruct, cannot alloc memory");
            }

            Marshal.Copy(bufArr, 0, unmanagedPtr, bufArr.Length);
            Object ret = MarshalToStruct(unmanagedPtr, t);
            Marshal.FreeHGlobal(unmanagedPtr);
            return ret;
        }

        /// <summary>
        /// Each byte becomes one char, so bytes above 127 map to U+0080 to U+00FF rather than being
        /// decoded as UTF-8. With strSize above zero, at most strSize bytes are read, and the text
        /// stops at the first zero byte: bytes 'A','B',0,'C' with strSize 4 give "AB". With strSize
        /// zero or below, the length is found first by scanning for the terminating zero.
        /// </summary>
        public static string GetStringFromIntPtr(IntPtr Source, int strSize)
        {
            if (strSize > 0)
            {
                string str = "";
                byte[] buf = new byte[strSize];
                Marshal.Copy(Source, buf, 0, strSize);

                // Copy the string from the buffer to the return variable.
                for (int i = 0; i < strSize; ++i)
                {
                    if (buf[i] != 0)
                    {
                        str += (char)buf[i];
                    }
                    else
                    {
                        break;
                    }
                }
                return str;
            }
            else
            {
                IntPtr src = Source;
                byte[] nExist = new byte[1];
                bool exit = false;
                strSize = 0;
                // Walks one byte at a time until it reaches a zero byte, counting the bytes before
                // it; for "AB" followed by zero, the count ends at 2.
                while (!exit)
                {
                    
                    Marshal.Copy(src, nExist, 0, 1);
                    if (nExist[0] == 0)
                        exit = true;
                    else
                    {
                        src = new IntPtr(src.ToInt64() + 1);
                        strSize++;
                    }
                }
               

                if (strSize > 0)
                {
                    string str = "";
                    byte[] buf = new byte[strSize];
                    Marshal.Copy(Source, buf, 0, strSize);


                    // Copy the string from the buffer to the return variable.
                    for (int i = 0; i < strSize; ++i)
                    {
                        if (buf[i] != 0)
                        {
                            str += (char)buf[i];
                        }
                        else
                        {

                            break;
                        }
                    }
                    return str;
                }
                // Reached when the very first byte is zero.
                return "";
            }
        }

        /// <summary>
        /// Each element is copied into its own unmanaged block, whose address is kept. A second,
        /// temporary block holding that address exists only so the pointer's bytes can be copied
        /// into slot i of IntPtrArray, and it is freed at once. The pointer array is allocated
        /// last, so the returned struct owns num_fingers element blocks plus the array block.
        /// </summary>
        public static AN2K_FingerAmpList CreateAmpListFromNETList(List<NW_AN2K_FING_AMP> AmpList)
        {
            AN2K_FingerAmpList outList = new AN2K_FingerAmpList();
            byte[] IntPtrArray = new byte[IntPtr.Size * AmpList.Count];
            for (int i = 0; i < AmpList.Count; i++)
            {
                AN2K_FingerAmp fingAmp = new AN2K_FingerAmp();
                fingAmp.amp_code = AmpList[i].amp_code;
                fingAmp.fing_id = AmpList[i].fing_id;
                IntPtr dataIntPtr = MarshalToPointer(fingAmp);
                IntPtr dataIntPtrOut = MarshalToPointer(dataIntPtr);
                Marshal.Copy(dataIntPtrOut, IntPtrArray, IntPtr.Size * i, IntPtr.Size);
                Marshal.FreeHGlobal(dataIntPtrOut);
            }
            outList.fingers = Marshal.AllocHGlobal(IntPtrArray.Length);
            outList.num_fingers = AmpList.Count;
            Marshal.Copy(IntPtrArray, 0, outList.fingers, IntPtrArray.Length);
            return outList;
        }

        /// <summary>
        /// Reads the native list without freeing any of it. Each element address is copied out
        /// through a temporary IntPtr.Size block, freed on every pass, and the items keep the
        /// native array order.
        /// </summary>
        public static List<NW_AN2K_FING_AMP> CreateNETListFromAmpList(AN2K_FingerAmpList AmpList)
        {
            // num_fingers alone decides how many pointer entries are read, so it has to match the
            // length of the native array.
            byte[] IntPtrArray = new byte[IntPtr.Size * AmpList.num_fingers];
            Marshal.Copy(AmpList.fingers, IntPtrArray, 0, IntPtrArray.Length);
            List<NW_AN2K_FING_AMP> outList = new List<NW_AN2K_FING_AMP>();

            for (int i = 0; i < AmpList.num_fingers; i++)
            {
                IntPtr ptr = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.Copy(IntPtrArray, i * IntPtr.Size, ptr, IntPtr.Size);
                IntPtr ptr2 = (IntPtr)MarshalToStruct(ptr, typeof(IntPtr));
                AN2K_FingerAmp Amp = (AN2K_FingerAmp)An2k_Utils.MarshalToStruct(ptr2, typeof(AN2K_FingerAmp));
                NW_AN2K_FING_AMP n = new NW_AN2K_FING_AMP(Amp.fing_id, Amp.amp_code);
                outList.Add(n);
                Marshal.FreeHGlobal(ptr);
            }
            return outList;
        }

        /// <summary>
        /// Builds the same layout as CreateAmpListFromNETList; the four bounds are stored as their
        /// decimal strings, so a left bound of 120 becomes "120".
        /// </summary>
        public static AN2K_FourFingBound CreateSegmListFromNETList(List<NW_AN2K_FING_SEGMENT> SegmList)
        {
            AN2K_FourFingBound outList = new AN2K_FourFingBound();
            byte[] IntPtrArray = new byte[IntPtr.Size * SegmList.Count];
            for (int i = 0; i < SegmList.Count; i++)
            {
                AN2K_FingerSegment fingerSegment = new AN2K_FingerSegment();
                fingerSegment.bottom_bound = SegmList[i].bottom_bound.ToString();
                fingerSegment.left_bound = SegmList[i].left_bound.ToString();
                fingerSegment.right_bound = SegmList[i].right_bound.ToString();
                fingerSegment.top_bound = SegmList[i].top_bound.ToString();
                fingerSegment.fing_id = SegmList[i].fing_id;
                IntPtr dataIntPtr = MarshalToPointer(fingerSegment);
                IntPtr dataIntPtrOut = MarshalToPointer(dataIntPtr);
                Marshal.Copy(dataIntPtrOut, IntPtrArray, IntPtr.Size * i, IntPtr.Size);
                Marshal.FreeHGlobal(dataIntPtrOut);
            }
            outList.fingers = Marshal.AllocHGlobal(IntPtrArray.Length);
            outList.num_fingers = SegmList.Count;
            Marshal.Copy(IntPtrArray, 0, outList.fingers, IntPtrArray.Length);
            return outList;
        }

        public static List<NW_AN2K_FING_SEGMENT> CreateNETListFromSegmList(AN2K_FourFingBound SegmList)
        {
            byte[] IntPtrArray = new byte[IntPtr.Size * SegmList.num_fingers];
            Marshal.Copy(SegmList.fingers, IntPtrArray, 0, IntPtrArray.Length);
            List<NW_AN2K_FING_SEGMENT> outList = new List<NW_AN2K_FING_SEGMENT>();

            for (int i = 0; i < SegmList.num_fingers; i++)
            {
                IntPtr ptr = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.Copy(IntPtrArray, i * IntPtr.Size, ptr, IntPtr.Size);
                IntPtr ptr2 = (IntPtr)MarshalToStruct(ptr, typeof(IntPtr));
                AN2K_FingerSegment segment = (AN2K_FingerSegment)An2k_Utils.MarshalToStruct(ptr2, typeof(AN2K_FingerSegment));
                // Bounds are parsed back with Int16.Parse, so each string must hold a whole number
                // from -32768 to 32767. Anything else throws and ends the conversion of the whole
                // list.
                NW_AN2K_FING_SEGMENT n = new NW_AN2K_FING_SEGMENT(segment.fing_id, Int16.Parse(segment.left_bound), Int16.Parse(segment.right_bound), Int16.Parse(segment.top_bound), Int16.Parse(segment.bottom_bound));
                outList.Add(n);
                Marshal.FreeHGlobal(ptr);
            }
            return outList;
        }

        /// <summary>
        /// Builds the same pointer-array layout as the other builders, but it allocates the array
        /// first and writes each element address straight into slot i with Marshal.WriteIntPtr,
        /// with no temporary block.
        /// </summary>
        public static AN2K_FourFingerQuality CreateNfiqListFromNETList(List<NW_AN2K_FING_QUALITY> QualList)
        {
            AN2K_FourFingerQuality outList = new AN2K_FourFingerQuality();
            outList.fingers = Marshal.AllocHGlobal(IntPtr.Size * QualList.Count);
            for (int i = 0; i < QualList.Count; i++)
            {
                AN2K_FingerQuality tmpStruct = new AN2K_FingerQuality();
                // Quality is stored as its decimal string and parsed back with byte.Parse when
                // read.
                tmpStruct.quality = QualList[i].quality.ToString();
                tmpStruct.fing_id = QualList[i].fing_id;
                IntPtr ptrData = MarshalToPointer(tmpStruct);
                Marshal.WriteIntPtr(outList.fingers, IntPtr.Size * i, ptrData);
            }
            outList.num_fingers = QualList.Count;
            return outList;
        }

        public static List<NW_AN2K_FING_QUALITY> CreateNETListFromNfiqList(AN2K_FourFingerQuality QualList)
        {
            byte[] IntPtrArray = new byte[IntPtr.Size * QualList.num_fingers];
            Marshal.Copy(QualList.fingers, IntPtrArray, 0, IntPtrArray.Length);
            List<NW_AN2K_FING_QUALITY> outList = new List<NW_AN2K_FING_QUALITY>();
            for (int i = 0; i < QualList.num_fingers; i++)
            {
                IntPtr ptr = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.Copy(IntPtrArray, i * IntPtr.Size, ptr, IntPtr.Size);
                IntPtr ptr2 = (IntPtr)MarshalToStruct(ptr, typeof(IntPtr));
                AN2K_FingerQuality quality = (AN2K_FingerQuality)An2k_Utils.MarshalToStruct(ptr2, typeof(AN2K_FingerQuality));
                // byte.Parse accepts only 0 to 255, so a quality string outside that range throws.
                NW_AN2K_FING_QUALITY n = new NW_AN2K_FING_QUALITY(quality.fing_id, byte.Parse(quality.quality));
                outList.Add(n);
                Marshal.FreeHGlobal(ptr);
            }
            return outList;
        }

        /// <summary>
        /// Builds the same layout as CreateAmpListFromNETList, with Algorithm_ID, Vendor_ID and
        /// quality stored as strings.
        /// </summary>
        public static AN2K_AlternateQualityList CreateAltQualListFromNETList(List<NW_AN2K_ALT_QUAL> AltQualList)
        {
            AN2K_AlternateQualityList outList = new AN2K_AlternateQualityList();
            byte[] IntPtrArray = new byte[IntPtr.Size * AltQualList.Count];
            for (int i = 0; i < AltQualList.Count; i++)
            {
                AN2K_AlternateQuality altQuality = new AN2K_AlternateQuality();

                altQuality.Algorithm_ID = AltQualList[i].Algorithm_ID.ToString();
                altQuality.Vendor_ID = AltQualList[i].Vendor_ID.ToString();
                altQuality.quality = AltQualList[i].quality.ToString();
                altQuality.fing_id = AltQualList[i].fing_id;

                IntPtr dataIntPtr = MarshalToPointer(altQuality);
                IntPtr dataIntPtrOut = MarshalToPointer(dataIntPtr);
                Marshal.Copy(dataIntPtrOut, IntPtrArray, IntPtr.Size * i, IntPtr.Size);
                Marshal.FreeHGlobal(dataIntPtrOut);
            }
            outList.fingers = Marshal.AllocHGlobal(IntPtrArray.Length);
            outList.num_fingers = AltQualList.Count;
            Marshal.Copy(IntPtrArray, 0, outList.fingers, IntPtrArray.Length);
            return outList;
        }

        public static List<NW_AN2K_ALT_QUAL> CreateNETListFromAltQualList(AN2K_AlternateQualityList AltQualList)
        {
            byte[] IntPtrArray = new byte[IntPtr.Size * AltQualList.num_fingers];
            Marshal.Copy(AltQualList.fingers, IntPtrArray, 0, IntPtrArray.Length);
            List<NW_AN2K_ALT_QUAL> outList = new List<NW_AN2K_ALT_QUAL>();

            for (int i = 0; i < AltQualList.num_fingers; i++)
            {
                IntPtr ptr = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.Copy(IntPtrArray, i * IntPtr.Size, ptr, IntPtr.Size);
                IntPtr ptr2 = (IntPtr)MarshalToStruct(ptr, typeof(IntPtr));
                AN2K_AlternateQuality altQuality = (AN2K_AlternateQuality)An2k_Utils.MarshalToStruct(ptr2, typeof(AN2K_AlternateQuality));
                // quality must parse as a byte and both IDs as UInt16 (0 to 65535); the
                // constructor takes fing_id, quality, Vendor_ID and Algorithm_ID in that order.
                NW_AN2K_ALT_QUAL n = new NW_AN2K_ALT_QUAL(altQuality.fing_id, byte.Parse(altQuality.quality), UInt16.Parse(altQuality.Vendor_ID), UInt16.Parse(altQuality.Algorithm_ID));
                outList.Add(n);
                Marshal.FreeHGlobal(ptr);
            }
            return outList;
        }

        /// <summary>
        /// Builds the same layout as the finger list builders, but the pointer array and its count
        /// go in Algorhythms and AlgorhythmsNumber, and each element carries PalmID.
        /// </summary>
        public static AN2K_PalmQualityList CreatePalmQualListFromNETList(List<NW_AN2K_PALM_QUAL> PalmQualList)
        {
            AN2K_PalmQualityList outList = new AN2K_PalmQualityList();
            byte[] IntPtrArray = new byte[IntPtr.Size * PalmQualList.Count];
            for (int i = 0; i < PalmQualList.Count; i++)
            {
                AN2K_PalmQuality palmQuality = new AN2K_PalmQuality();

                palmQuality.Algorithm_ID = PalmQualList[i].Algorithm_ID.ToString();
                palmQuality.Vendor_ID = PalmQualList[i].Vendor_ID.ToString();
                palmQuality.quality = PalmQualList[i].quality.ToString();
                palmQuality.PalmID = PalmQualList[i].PalmID;

                IntPtr dataIntPtr = MarshalToPointer(palmQuality);
                IntPtr dataIntPtrOut = MarshalToPointer(dataIntPtr);
                Marshal.Copy(dataIntPtrOut, IntPtrArray, IntPtr.Size * i, IntPtr.Size);
                Marshal.FreeHGlobal(dataIntPtrOut);
            }
            outList.Algorhythms = Marshal.AllocHGlobal(IntPtrArray.Length);
            outList.AlgorhythmsNumber = PalmQualList.Count;
            Marshal.Copy(IntPtrArray, 0, outList.Algorhythms, IntPtrArray.Length);
            return outList;
        }

        /// <summary>
        /// Reads Algorhythms and AlgorhythmsNumber the way the finger readers read fingers and
        /// num_fingers; parsing follows CreateNETListFromAltQualList.
        /// </summary>
        public static List<NW_AN2K_PALM_QUAL> CreateNETListFromPalmQualList(AN2K_PalmQualityList PalmQualList)
        {
            byte[] IntPtrArray = new byte[IntPtr.Size * PalmQualList.AlgorhythmsNumber];
            Marshal.Copy(PalmQualList.Algorhythms, IntPtrArray, 0, IntPtrArray.Length);
            List<NW_AN2K_PALM_QUAL> outList = new List<NW_AN2K_PALM_QUAL>();

            for (int i = 0; i < PalmQualList.AlgorhythmsNumber; i++)
            {
                IntPtr ptr = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.Copy(IntPtrArray, i * IntPtr.Size, ptr, IntPtr.Size);
                IntPtr ptr2 = (IntPtr)MarshalToStruct(ptr, typeof(IntPtr));
                AN2K_PalmQuality palmQuality = (AN2K_PalmQuality)An2k_Utils.MarshalToStruct(ptr2, typeof(AN2K_PalmQuality));
                NW_AN2K_PALM_QUAL n = new NW_AN2K_PALM_QUAL(palmQuality.PalmID, byte.Parse(palmQuality.quality), UInt16.Parse(palmQuality.Vendor_ID), UInt16.Parse(palmQuality.Algorithm_ID));
                outList.Add(n);
                Marshal.FreeHGlobal(ptr);
            }
            return outList;
        }


        /// <summary>
        /// Frees each element block whose address sits in the first NumElem entries of the array.
        /// NumElem must equal the count used when the list was built. The array block ListToFree
        /// is freed last.
        /// </summary>
        public static void FreeAllocatedMemForList(IntPtr ListToFree, int NumElem)
        {
            // The whole pointer array is copied to managed bytes first, so the element addresses
            // can still be read while blocks are being released.
            byte[] IntPtrArray = new byte[IntPtr.Size * NumElem];
            Marshal.Copy(ListToFree, IntPtrArray, 0, IntPtrArray.Length);

            // Each slot is read through a temporary block, and the element block it names is freed
            // before that temporary block. The element blocks come from AllocHGlobal in the list
            // builders above, so FreeHGlobal is the matching release.
            for (int i = 0; i < NumElem; i++)
            {
                IntPtr ptr = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.Copy(IntPtrArray, i * IntPtr.Size, ptr, IntPtr.Size);
                IntPtr ptr2 = (IntPtr)MarshalToStruct(ptr, typeof(IntPtr));
                Marshal.FreeHGlobal(ptr2);
                Marshal.FreeHGlobal(ptr);
            }
            Marshal.FreeHGlobal(ListToFree);
        }

    }
}
