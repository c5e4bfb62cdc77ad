/*
 * Tests the legacy NW_AN2K record classes. Each record type is created from its arguments and read
 * back through its Info object, and Type-14 and Type-15 records are also updated in place. The
 * transaction class is checked for inserting, listing and deleting records, and for how field
 * 1.003 follows those changes. Image and Amputations build deterministic inputs so a replacement
 * can be told apart from the original. Failure paths are checked to leave the transaction buffer
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AN2K_NET_WRAPPER;
using Xunit;

namespace An2kNetWrapper.Tests
{
    public class LegacyRecordTests
    {
        static readonly int OK = NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;

        /// <summary>
        /// Bytes are i * 7 + seed truncated to a byte, so two calls with the same arguments compare
        /// equal and different seeds give different contents. For seed 1, i = 40 gives 281, which
        /// is stored as 25.
        /// </summary>
        static byte[] Image(int size, int seed)
        {
            return Enumerable.Range(0, size).Select(i => (byte)(i * 7 + seed)).ToArray();
        }

        /// <summary>
        /// The first entry stays fixed and only finger 7's code varies, so an update test can see
        /// whether the whole list was replaced.
        /// </summary>
        static List<NW_AN2K_FING_AMP> Amputations(string code)
        {
            return new List<NW_AN2K_FING_AMP> { new NW_AN2K_FING_AMP("2", "XX"), new NW_AN2K_FING_AMP("7", code) };
        }

        static NW_AN2K_Type14_RECORD NewType14()
        {
            var record = new NW_AN2K_Type14_RECORD();
            // The 200 bytes match 20 x 10 pixels at depth 8. The finger position is passed as "13"
            // and comes back as "013".
            int res = record.NW_image2ETFStype_14(Image(200, 1), 200, 20, 10, 8, 19.69, "NONE", 1, "SRCAGENCY", "a comment", "13",
                Amputations("UP"),
                new List<NW_AN2K_FING_SEGMENT> { new NW_AN2K_FING_SEGMENT("2", 1, 9, 2, 8), new NW_AN2K_FING_SEGMENT("3", 10, 19, 0, 9) },
                new List<NW_AN2K_FING_QUALITY> { new NW_AN2K_FING_QUALITY("2", 3), new NW_AN2K_FING_QUALITY("3", 1) },
                new List<NW_AN2K_ALT_QUAL> { new NW_AN2K_ALT_QUAL("2", 55, 31, 1), new NW_AN2K_ALT_QUAL("3", 66, 31, 2) },
                new List<NW_AN2K_ALT_QUAL> { new NW_AN2K_ALT_QUAL("2", 80, 12, 3), new NW_AN2K_ALT_QUAL("3", 90, 12, 4) });
            Assert.Equal(OK, res);
            return record;
        }

        static NW_AN2K_Type2_RECORD NewType2()
        {
            var record = new NW_AN2K_Type2_RECORD();
            Assert.Equal(OK, record.NW_CreateETFStype_2("MAKER", "MODEL-9", "SN0001", Amputations("UP")));
            return record;
        }

        static void AssertAmputations(string code, List<NW_AN2K_FING_AMP> amps)
        {
            // Entries are compared as "finger:code" strings, so their order matters as well.
            Assert.Equal(new[] { "2:XX", "7:" + code }, amps.Select(a => a.fing_id + ":" + a.amp_code));
        }

        [Fact]
        public void Type2InfoGivesBackDeviceAndAmputations()
        {
            NW_AN2K_Type2_StoredInfo info = NewType2().Info;

            Assert.Equal("MAKER", info.Mak);
            Assert.Equal("MODEL-9", info.Modl);
            Assert.Equal("SN0001", info.SerNo);
            AssertAmputations("UP", info.amp_list);
        }

        [Fact]
        public void Type4InfoGivesBackImageAndHeader()
        {
            var record = new NW_AN2K_Type4_RECORD();
            Assert.Equal(OK, record.NW_image2ETFStype_4(Image(60, 3), 60, 1, "2", 1, 6, 10, "NONE"));

            NW_AN2K_Type4_StoredInfo info = record.Info;
            Assert.Equal(Image(60, 3), info.ImagePtr);
            Assert.Equal(60, info.ImageSize);
            Assert.Equal(6, info.w);
            Assert.Equal(10, info.h);
            Assert.Equal(1, info.ImageResolution);
            Assert.Equal("NONE", info.ImageCompression);
            Assert.Equal(1, info.ImageImpression);
            // The single position "2" comes back padded with five "255" entries to six.
            Assert.Equal(new[] { "2", "255", "255", "255", "255", "255" }, info.finger_position_list);
        }

        [Fact]
        public void Type14InfoGivesBackEveryValue()
        {
            NW_AN2K_Type14_StoredInfo info = NewType14().Info;

            Assert.Equal(Image(200, 1), info.ImagePtr);
            Assert.Equal(200, info.ImageSize);
            Assert.Equal(20, info.w);
            Assert.Equal(10, info.h);
            Assert.Equal(8, info.PixelDepth);
            // The last argument is a precision in decimal places, so the stored resolution only
            // has to round to 19.7.
            Assert.Equal(19.69, info.Resolution_ppmm, 1);
            Assert.Equal("NONE", info.ImageCompression);
            Assert.Equal(1, info.ImageImpression);
            Assert.Equal("SRCAGENCY", info.source_str);
            Assert.Equal("a comment", info.comment);
            Assert.Equal(new[] { "013" }, info.finger_position_list);
            AssertAmputations("UP", info.amp_list);
            Assert.Equal(new[] { "2:1,9,2,8", "3:10,19,0,9" },
                info.segmentation_list.Select(s => s.fing_id + ":" + s.left_bound + "," + s.right_bound + "," + s.top_bound + "," + s.bottom_bound));
            Assert.Equal(new[] { "2:3", "3:1" }, info.NFIQ_quality_list.Select(q => q.fing_id + ":" + q.quality));
            Assert.Equal(new[] { "2:55,31,1", "3:66,31,2" },
                info.segmentation_quality_list.Select(q => q.fing_id + ":" + q.quality + "," + q.Vendor_ID + "," + q.Algorithm_ID));
            Assert.Equal(new[] { "2:80,12,3", "3:90,12,4" },
                info.alternate_quality_list.Select(q => q.fing_id + ":" + q.quality + "," + q.Vendor_ID + "," + q.Algorithm_ID));
        }

        [Fact]
        public void Type14UpdateReplacesImageAndAmputationsOnly()
        {
            var record = NewType14();

            // Null segmentation and quality lists leave the existing ones in place. Only the image
            // and the amputation list are replaced, as the asserts below check.
            Assert.Equal(OK, record.NW_UpdateETFStype_14(Image(200, 9), 200, 20, 10, 19.69, Amputations("XX"), null, null, null, null));

            NW_AN2K_Type14_StoredInfo info = record.Info;
            Assert.Equal(Image(200, 9), info.ImagePtr);
            AssertAmputations("XX", info.amp_list);
            Assert.Equal("a comment", info.comment);
            Assert.Equal(2, info.segmentation_list.Count);
            Assert.Equal(2, info.alternate_quality_list.Count);
        }

        [Fact]
        public void Type14ScaleUnitsKeepTheResolution()
        {
            var record = NewType14();

            // Changing the scale units must not change the resolution reported in pixels per
            // millimetre.
            Assert.Equal(OK, record.NW_UpdateType1415ScaleUnits(1));

            Assert.Equal(19.69, record.Info.Resolution_ppmm, 1);
        }

        [Fact]
        public void Type14NeedsCompressionAndFingerPosition()
        {
            var record = new NW_AN2K_Type14_RECORD();
            // A null compression and, separately, a null finger position are each refused, and
            // neither call leaves a native record behind.
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER,
                record.NW_image2ETFStype_14(Image(4, 0), 4, 2, 2, 8, 19.69, null, 1, "S", "C", "13", null, null, null, null, null));
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER,
                record.NW_image2ETFStype_14(Image(4, 0), 4, 2, 2, 8, 19.69, "NONE", 1, "S", "C", null, null, null, null, null, null));
            Assert.Equal(IntPtr.Zero, record.RecPtr);
        }

        [Fact]
        public void Type15InfoGivesBackEveryValueAndUpdateReplacesTheImage()
        {
            var record = new NW_AN2K_Type15_RECORD();
            var qualities = new List<NW_AN2K_PALM_QUAL> { new NW_AN2K_PALM_QUAL("21", 70, 10, 1), new NW_AN2K_PALM_QUAL("22", 40, 11, 2) };
            Assert.Equal(OK, record.NW_image2ETFStype_15(Image(48, 5), 48, 8, 6, 8, 39.37, "NONE", 10, "PALMSRC", "palm", "21", qualities));

            NW_AN2K_Type15_StoredInfo info = record.Info;
            Assert.Equal(Image(48, 5), info.ImagePtr);
            Assert.Equal(8, info.w);
            Assert.Equal(6, info.h);
            Assert.Equal(8, info.PixelDepth);
            Assert.Equal(39.37, info.Resolution_ppmm, 1);
            Assert.Equal("NONE", info.ImageCompression);
            Assert.Equal(10, info.ImageImpression);
            Assert.Equal("PALMSRC", info.source_str);
            Assert.Equal("palm", info.comment);
            Assert.Equal("21", info.PalmPosition);
            Assert.Equal(new[] { "21:70,10,1", "22:40,11,2" },
                info.palm_quality_list.Select(q => q.PalmID + ":" + q.quality + "," + q.Vendor_ID + "," + q.Algorithm_ID));

            // The null quality list keeps the two palm quality entries from creation.
            Assert.Equal(OK, record.NW_UpdateETFStype_15(Image(48, 77), 48, 8, 6, 39.37, null));
            Assert.Equal(Image(48, 77), record.Info.ImagePtr);
            Assert.Equal(2, record.Info.palm_quality_list.Count);
        }

        static NW_AN2K_ANSI_NIST TransactionWithType14And2()
        {
            // Records go in at indexes 1 and 2, after the Type-1 at index 0, giving the order 1,
            // 14, 2.
            var transaction = TransactionTests.NewTransaction();
            Assert.Equal(OK, transaction.NW_insert_ANSI_NIST_record_ETFS(NewType14(), 1));
            Assert.Equal(OK, transaction.NW_insert_ANSI_NIST_record_ETFS(NewType2(), 2));
            return transaction;
        }

        [Fact]
        public void InsertedRecordsAreListedAndReadBack()
        {
            var transaction = TransactionWithType14And2();

            // Each legacy insertion lists its record in 1.003 with IDC "00", and the first
            // subfield's count becomes 2.
            Assert.Equal("1" + RecordBytes.US + "2" + RecordBytes.RS + "14" + RecordBytes.US + "00" + RecordBytes.RS + "2" + RecordBytes.US + "00",
                RecordBytes.Fields(transaction.Buffer)["1.003"]);
            Assert.Equal(3, transaction.num_records);
            var records = transaction.NW_GetRecordsList();
            Assert.Equal(new uint[] { 1, 14, 2 }, records.Select(r => r.type));

            // The pointer moves into a new Type-14 wrapper and the list entry is cleared, leaving
            // type14 as the only wrapper that holds it.
            var type14 = new NW_AN2K_Type14_RECORD { RecPtr = records[1].RecPtr };
            records[1].RecPtr = IntPtr.Zero;
            Assert.Equal(Image(200, 1), type14.Info.ImagePtr);
            Assert.Equal("SRCAGENCY", type14.Info.source_str);
        }

        [Fact]
        public void DeleteRemovesTheRecordAndItsCntEntry()
        {
            var transaction = TransactionWithType14And2();

            // Index 1 is the Type-14, so the count drops to 1 and its 1.003 entry goes.
            Assert.Equal(OK, transaction.NW_delete_ANSI_NIST_record(1));

            Assert.Equal(new uint[] { 1, 2 }, transaction.NW_GetRecordsList().Select(r => r.type));
            Assert.Equal("1" + RecordBytes.US + "1" + RecordBytes.RS + "2" + RecordBytes.US + "00", RecordBytes.Fields(transaction.Buffer)["1.003"]);
            int type1Length = RecordBytes.Length(transaction.Buffer);
            // The buffer must be exactly the Type-1 followed by one more record, with no leftover
            // bytes of the deleted record.
            Assert.Equal(transaction.Buffer.Length, type1Length + RecordBytes.Length(transaction.Buffer, type1Length));
            // The first item of field 2.067 confirms that the remaining record is the Type-2 built
            // by NewType2.
            Assert.Equal("MAKER", RecordBytes.Fields(transaction.Buffer, type1Length)["2.067"].Split(RecordBytes.US)[0]);
        }

        [Fact]
        public void DeletePastTheEndThrowsWithTheMessageSet()
        {
            var transaction = TransactionWithType14And2();
            byte[] before = transaction.Buffer;

            // Index 3 is past the last of three records. This call throws instead of returning a
            // status, and stores the same message in NW_AN2K_DLL_EXCEPTION_STRING.
            var error = Assert.Throws<Exception>(() => transaction.NW_delete_ANSI_NIST_record(3));

            Assert.Contains("delete_ANSI_NIST_record", error.Message);
            Assert.Equal(error.Message, NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            // The same reference shows the buffer was not replaced.
            Assert.Same(before, transaction.Buffer);
        }

        [Fact]
        public void InsertOfRecordWithoutPointerIsRefused()
        {
            var transaction = TransactionTests.NewTransaction();
            byte[] before = transaction.Buffer;

            // A record that was never created has no pointer; it is refused and the buffer stays
            // unchanged.
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER, transaction.NW_insert_ANSI_NIST_record_ETFS(new NW_AN2K_Type2_RECORD(), 1));
            Assert.Same(before, transaction.Buffer);
        }

        [Fact]
        public void RecordWithoutPointerHasNoInfo()
        {
            // Info is null when the record has no pointer, and the reason is left in the shared
            // exception string.
            Assert.Null(new NW_AN2K_Type4_RECORD().Info);
            Assert.Equal("No info in record", NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
        }
    }
}
