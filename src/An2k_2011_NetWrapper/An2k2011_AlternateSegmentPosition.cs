using System;
using System.Runtime.InteropServices;
using An2k_Net_Wrapper_Utilities;
using An2k_2011_Net_Wrapper_Utilities;
namespace An2k_2011_NetWrapper
{
    /// <summary>
    /// Managed form of an alternate segment position, a ridge position plus its core/delta points.
    /// It converts to and from the native struct layout.
    /// </summary>
    public class An2k2011_AlternateSegmentPosition
    {
        /// <summary>
        /// The position of this segment within the set of friction ridges
        /// relative to the core.
        /// </summary>
        public int FrictionRidgePosition;
        /// <summary>
        /// The number of points that can be in a set of core delta. Ranges from 1 to 2.
        /// </summary>
        public int NumberOfPoints;
        /// <summary>
        /// Refers to a set a core delta, can have 1 or 2 core delta.
        /// </summary>
        public An2k2011_PointOffset[] Points; 
        /// <summary>
        /// Default Construtor
        /// </summary>
        public An2k2011_AlternateSegmentPosition()
        { 
        }
        /// <summary>
        /// Constrctor based on a friction ridge position and a set of core deltas for this segment.
        /// </summary>
        /// <param name="frp">The friction position</param>
        /// <param name="p">The collection of core deltas (1 or 2 only)</param>
        public An2k2011_AlternateSegmentPosition(int frp, An2k2011_PointOffset[] p)
        {
            FrictionRidgePosition = frp;
            if (p != null)
            {
                // The count is taken from the array length. The 1 to 2 range is not checked here.
                NumberOfPoints = p.Length;
                Points = p;
            }
            else
            {
                NumberOfPoints = 0;
                Points = null;
            }
        }
        /// <summary>
        /// Converts this class instance into C structure.
        /// </summary>
        /// <returns>An2k2011_AlternateSegmentPositionStruct</returns>
        public An2k2011_AlternateSegmentPositionStruct ToCStruct()
        {
            An2k2011_AlternateSegmentPositionStruct ST = new An2k2011_AlternateSegmentPositionStruct();
            ST.FrictionRidgePosition = FrictionRidgePosition;
            ST.NumberOfPoints = NumberOfPoints;
            // The copy loop follows NumberOfPoints, not Points.Length, so Points must hold at
            // least NumberOfPoints entries.
            if (NumberOfPoints > 0 && Points != null)
            {
                // The points are packed back to back into one buffer. For example, 2 points of a
                // 12-byte struct need 24 bytes, with the second point at offset 12.
                byte[] bt = new byte[Marshal.SizeOf(typeof(An2k2011_PointOffsetStruct)) * NumberOfPoints];
                for (int i = 0; i < NumberOfPoints; i++)
                {
                    An2k2011_PointOffsetStruct pp = Points[i].ToCStruct();
                    IntPtr ptO = An2k_Utils.MarshalToPointer(pp);
                    Marshal.Copy(ptO, bt, Marshal.SizeOf(typeof(An2k2011_PointOffsetStruct)) * i, Marshal.SizeOf(typeof(An2k2011_PointOffsetStruct)));
                    Marshal.FreeHGlobal(ptO);
                }
                // This unmanaged block belongs to the caller. When the struct is produced through
                // FromNetArrayToCArray, FreeMemoryForAspArrayStruct releases it.
                ST.Points = Marshal.AllocHGlobal(bt.Length);
                Marshal.Copy(bt, 0, ST.Points, bt.Length);
            }
            else
            {
                ST.Points = IntPtr.Zero;
                // This keeps the count at 0 whenever the pointer is IntPtr.Zero, so native code
                // never sees a count without data.
                ST.NumberOfPoints = 0;
            }
            return ST;
        }
        /// <summary>
        /// Populates this class instance from a given C structure
        /// </summary>
        /// <param name="input">An2k2011_AlternateSegmentPositionStruct</param>
        public void FromCStruct(An2k2011_AlternateSegmentPositionStruct input)
        {
            FrictionRidgePosition = input.FrictionRidgePosition;
            NumberOfPoints = input.NumberOfPoints;
            // A zero count or a null pointer both give null Points and a count of 0.
            if (NumberOfPoints > 0 && input.Points != IntPtr.Zero)
            {
                IntPtr[] ptInptr = new IntPtr[NumberOfPoints];
                for (int i = 0; i < NumberOfPoints; i++)
                {
                    ptInptr[i] = new IntPtr(input.Points.ToInt64() + (i * Marshal.SizeOf(typeof(An2k2011_PointOffsetStruct))));
                }
                Points = new An2k2011_PointOffset[NumberOfPoints];
                for (int i = 0; i < NumberOfPoints; i++)
                {
                    An2k2011_PointOffsetStruct p = (An2k2011_PointOffsetStruct)An2k_Utils.MarshalToStruct(ptInptr[i], typeof(An2k2011_PointOffsetStruct));
                    An2k2011_PointOffset pOut = new An2k2011_PointOffset();
                    pOut.FromCStruct(p);
                    Points[i] = pOut;
                }
            }
            else
            {
                Points = null;
                NumberOfPoints = 0;
            }
        }
        /// <summary>
        /// Converts an array of  An2k2011_AlternateSegmentPosition classes into C array of pointers.
        /// </summary>
        /// <param name="ppc">An2k2011_AlternateSegmentPosition[]</param>
        /// <returns>IntPtr </returns>
        public static IntPtr FromNetArrayToCArray(An2k2011_AlternateSegmentPosition[] ppc)
        {
            // A null or empty list allocates nothing and returns IntPtr.Zero.
            // FreeMemoryForAspArrayStruct accepts that value and does nothing.
            if (ppc == null || ppc.Length == 0) return IntPtr.Zero;
            byte[] ToOut = new byte[Marshal.SizeOf(typeof(An2k2011_AlternateSegmentPositionStruct)) * ppc.Length];
            if (ToOut == null) return IntPtr.Zero;
            for (int i = 0; i < ppc.Length; i++)
            {
                // Each ToCStruct call allocates its own points block. Only the pointer to it is
                // copied into the outer buffer.
                An2k2011_AlternateSegmentPositionStruct pStruct = ppc[i].ToCStruct();
                IntPtr ptStruct = An2k_Utils.MarshalToPointer(pStruct);
                if (ptStruct == IntPtr.Zero) return IntPtr.Zero;
                Marshal.Copy(ptStruct, ToOut, Marshal.SizeOf(pStruct) * i, Marshal.SizeOf(pStruct));
                Marshal.FreeHGlobal(ptStruct);
            }
            IntPtr ppcP = Marshal.AllocHGlobal(ToOut.Length);
            if (ppcP == IntPtr.Zero) return IntPtr.Zero;
            Marshal.Copy(ToOut, 0, ppcP, ToOut.Length);
            return ppcP;
        }
        /// <summary>
        /// Frees allocated memory for An2k2011_AlternateSegmentPositionStruct Array returned 
        /// from  FromNetArrayToCArray()
        /// </summary>
        /// <param name="pToAspStruct">IntPtr pointer to allocated array.</param>
        /// <param name="NumOfAspElements">Number of elements in the array.</param>
        public static void FreeMemoryForAspArrayStruct(IntPtr pToAspStruct, int NumOfAspElements)
        {
            // NumOfAspElements must match the count given to FromNetArrayToCArray. Elements are
            // found only by stride, so a larger count reads past the block.
            if (pToAspStruct == IntPtr.Zero || NumOfAspElements <= 0) return;

            IntPtr[] ptInptr = new IntPtr[NumOfAspElements];
            if (ptInptr == null) return;

            for (int i = 0; i < NumOfAspElements; i++)
            {
                // Element i starts at base + i * struct size. For example, if the struct were 16
                // bytes, element 2 would start at base + 32.
                ptInptr[i] = new IntPtr(pToAspStruct.ToInt64() + (i * Marshal.SizeOf(typeof(An2k2011_AlternateSegmentPositionStruct))));
            }
            for (int i = 0; i < NumOfAspElements; i++)
            {
                An2k2011_AlternateSegmentPositionStruct p = (An2k2011_AlternateSegmentPositionStruct)
                            An2k_Utils.MarshalToStruct(ptInptr[i], typeof(An2k2011_AlternateSegmentPositionStruct));
                // Each element's Points block came from a separate AllocHGlobal in ToCStruct. It
                // is freed here, before the outer block, because the element pointers can only be
                // read while the outer block is still allocated. Elements with no points carry
                // IntPtr.Zero, which FreeHGlobal ignores.
                Marshal.FreeHGlobal(p.Points);
            }
            Marshal.FreeHGlobal(pToAspStruct);
        }
        /// <summary>
        /// Converts an array of  An2k2011_AlternateSegmentPositionStruct structures back to managed class array.
        /// </summary>
        /// <param name="ppcStructArray">IntPtr</param>
        /// <param name="ppcStructArrayNum">Number of the An2k2011_AlternateSegmentPositionStruct elements that this pointer contains.</param>
        /// <returns>An2k2011_AlternateSegmentPosition[]</returns>
        public static An2k2011_AlternateSegmentPosition[] FromCArrayToNetArray(IntPtr ppcStructArray, int ppcStructArrayNum)
        {
            if (ppcStructArray == IntPtr.Zero || ppcStructArrayNum <= 0) return null;
            IntPtr[] ptInptr = new IntPtr[ppcStructArrayNum];
            if (ptInptr == null) return null;
            // The argument is read as the address of a pointer, and the array base is the IntPtr
            // stored there. So this method takes one more level of indirection than
            // FreeMemoryForAspArrayStruct, which takes the array base directly.
            IntPtr p = (IntPtr)An2k_Utils.MarshalToStruct(ppcStructArray, typeof(IntPtr));
            for (int i = 0; i < ppcStructArrayNum; i++)
            {
                ptInptr[i] = new IntPtr(p.ToInt64() + (i * Marshal.SizeOf(typeof(An2k2011_AlternateSegmentPositionStruct))));
            }
            An2k2011_AlternateSegmentPosition[] Out = new An2k2011_AlternateSegmentPosition[ppcStructArrayNum];
            if (Out == null) return null;
            for (int i = 0; i < ppcStructArrayNum; i++)
            {
                An2k2011_AlternateSegmentPositionStruct eachStruct = (An2k2011_AlternateSegmentPositionStruct)
                            An2k_Utils.MarshalToStruct(ptInptr[i], typeof(An2k2011_AlternateSegmentPositionStruct));
                Out[i] = new An2k2011_AlternateSegmentPosition();
                Out[i].FromCStruct(eachStruct);
            }
            return Out;
        }
        
    }
}
