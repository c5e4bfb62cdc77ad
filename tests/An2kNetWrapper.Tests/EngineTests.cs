/*
 * Exercises the engine-level tagged and binary record classes. A transaction is assembled field by
 * field, written to bytes, and checked both through the engine accessors and through the legacy
 * NW_AN2K_ANSI_NIST parser and the RecordBytes helper. BuildTransaction is shared by most tests,
 * so each starts from the same three records, and TaggedAt is how a test looks inside a record
 * already held by the transaction.
 */
using System.Linq;
using System.Text;
using AN2K_NET_WRAPPER;
using An2k_Engine_Net_Wrapper;
using An2k_Engine_Net_Wrapper_Utilities;
using Xunit;

namespace An2kNetWrapper.Tests
{
    public class EngineTests
    {
        static readonly int OK = NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        static readonly byte[] FaceImage = Enumerable.Range(0, 64).Select(i => (byte)(255 - i)).ToArray();

        /// <summary>
        /// Fails the test at whichever of the two steps returns a status other than OK; the values
        /// become the field's items.
        /// </summary>
        static void AddField(An2kEngineNw_TaggedRecord record, uint id, params string[] values)
        {
            var field = new An2kEngineNw_FieldForTaggedRecord();
            Assert.Equal(OK, field.CreateFromValues(record.recordType, id, values));
            Assert.Equal(OK, record.InsertField(field));
        }

        /// <summary>A transaction of a Type-1, a Type-2 and a Type-10 record built by the engine.</summary>
        static An2kEngineNw_AnsiNist BuildTransaction()
        {
            var transaction = new An2kEngineNw_AnsiNist();
            Assert.Equal(OK, transaction.CreateEmpty());

            var type1 = new An2kEngineNw_TaggedRecord();
            Assert.Equal(OK, type1.CreateEmpty(1, 0));
            // Field 1.003 is never added here; the InsertRecord calls below produce it, as the
            // 1.003 assertions show. Version "0500" is what the legacy reader reports as 500.
            AddField(type1, 2, "0500");
            AddField(type1, 4, "CAR");
            AddField(type1, 5, "20261214");
            AddField(type1, 7, "DEST00001");
            AddField(type1, 8, "ORIG00001");
            AddField(type1, 9, "TCN-ENGINE");
            AddField(type1, 11, "00.00");
            AddField(type1, 12, "00.00");

            var type2 = new An2kEngineNw_TaggedRecord();
            Assert.Equal(OK, type2.CreateEmpty(2, 0));
            var names = new An2kEngineNw_FieldForTaggedRecord();
            Assert.Equal(OK, names.CreateEmpty(2, 5));
            // Each subfield carries two items, so field 2.005 ends up with two subfields.
            // RecordsFieldsSubfieldsAndImageReadBack reads them back both flattened and one
            // subfield at a time.
            foreach (var values in new[] { new[] { "ADA", "LOVELACE" }, new[] { "ALAN", "TURING" } })
            {
                var subfield = new An2kEngineNw_SubfieldForTaggedRecord();
                Assert.Equal(OK, subfield.CreateFromValues(values));
                Assert.Equal(OK, names.InsertSubfield(subfield));
            }
            Assert.Equal(OK, type2.InsertField(names));

            var type10 = new An2kEngineNw_TaggedRecord();
            Assert.Equal(OK, type10.CreateEmpty(10, 0));
            var image = new An2kEngineNw_FieldForTaggedRecord();
            Assert.Equal(OK, image.CreateFromImage(10, FaceImage));
            Assert.Equal(OK, type10.InsertField(image));

            // Records go in at consecutive indexes 0, 1 and 2, which fixes the order the tests
            // index into.
            Assert.Equal(OK, transaction.InsertRecord(type1, 0, false));
            Assert.Equal(OK, transaction.InsertRecord(type2, 1, true));
            Assert.Equal(OK, transaction.InsertRecord(type10, 2, true));
            return transaction;
        }

        static An2kEngineNw_TaggedRecord TaggedAt(An2kEngineNw_AnsiNist transaction, int index)
        {
            var record = new An2kEngineNw_TaggedRecord();
            // Only the buffer is copied into the fresh record; its record type is left unset, and
            // the tests only read fields and images through it.
            record.SetBuffer(transaction.GetRecordFromListAtIndex(index).GetBuffer());
            return record;
        }

        [Fact]
        public void WrittenTransactionIsReadByTheLegacyClasses()
        {
            var transaction = BuildTransaction();
            string idc2 = An2kEngineNetWrapperUtilities.GetStringFromTaggedRecordField(TaggedAt(transaction, 1), 2);
            string idc10 = An2kEngineNetWrapperUtilities.GetStringFromTaggedRecordField(TaggedAt(transaction, 2), 2);

            var legacy = new NW_AN2K_ANSI_NIST(transaction.WriteToBuffer());

            Assert.Equal(new uint[] { 1, 2, 10 }, legacy.NW_GetRecordsList().Select(r => r.type));
            Assert.Equal("CAR", legacy.Info.TransactionType);
            Assert.Equal(500, legacy.Info.Version);
            Assert.NotEqual(idc2, idc10);
            // Field 1.003 lists record type 1 with a count of 2 further records, then each
            // record's type and IDC. Subfields are separated by RS and items by US.
            Assert.Equal("1" + RecordBytes.US + "2" + RecordBytes.RS + "2" + RecordBytes.US + idc2 + RecordBytes.RS + "10" + RecordBytes.US + idc10,
                RecordBytes.Fields(legacy.Buffer)["1.003"]);
        }

        [Fact]
        public void RecordsFieldsSubfieldsAndImageReadBack()
        {
            var transaction = BuildTransaction();

            Assert.Equal(new uint[] { 1, 2, 10 }, Enumerable.Range(0, 3).Select(i => transaction.GetRecordFromListAtIndex(i).recordType));
            // Index 3 is one past the last record and gives null, the same end signal the example
            // program's loop relies on.
            Assert.Null(transaction.GetRecordFromListAtIndex(3));

            var type2 = TaggedAt(transaction, 1);
            var names = type2.SearchField(5);
            string[] values;
            // Called on the whole field, GetValuesFromItems flattens every subfield in order,
            // giving four items here.
            Assert.Equal(OK, names.GetValuesFromItems(out values));
            Assert.Equal(new[] { "ADA", "LOVELACE", "ALAN", "TURING" }, values);
            var subfields = names.GetSubfields();
            Assert.Equal(2, subfields.Length);
            Assert.Equal(OK, subfields[1].GetValuesFromItems(out values));
            Assert.Equal(new[] { "ALAN", "TURING" }, values);
            Assert.Null(type2.SearchField(6));

            byte[] image;
            Assert.Equal(OK, TaggedAt(transaction, 2).GetImage(out image));
            Assert.Equal(FaceImage, image);

            Assert.Equal("TCN-ENGINE", An2kEngineNetWrapperUtilities.GetStringFromTaggedRecordField(TaggedAt(transaction, 0), 9));
            // An absent field gives null rather than an empty string.
            Assert.Null(An2kEngineNetWrapperUtilities.GetStringFromTaggedRecordField(TaggedAt(transaction, 0), 10));
        }

        [Fact]
        public void ImageFieldWithNoItemGivesNoImage()
        {
            var type10 = new An2kEngineNw_TaggedRecord();
            Assert.Equal(OK, type10.CreateEmpty(10, 1));
            var image = new An2kEngineNw_FieldForTaggedRecord();
            Assert.Equal(OK, image.CreateEmpty(10, 999));
            Assert.Equal(OK, type10.InsertField(image));

            byte[] buffer;
            Assert.Equal(OK, type10.GetImage(out buffer));
            // Field 999 was created empty, so GetImage still reports OK but hands back a null
            // buffer.
            Assert.Null(buffer);
        }

        [Fact]
        public void BinaryRecordIsWrittenWithItsHeaderAndImage()
        {
            var transaction = BuildTransaction();
            var type4 = new An2kEngineNw_BinaryRecord();
            byte[] fingerprint = Enumerable.Range(0, 40).Select(i => (byte)(i * 3)).ToArray();
            Assert.Equal(OK, type4.Create(4, 7, 1, new byte[] { 2, 3, 255, 255, 255, 255 }, 1, 8, 5, 0, fingerprint));
            Assert.Equal(OK, transaction.InsertRecord(type4, 3, false));

            byte[] buffer = transaction.WriteToBuffer();

            // RecordBytes.Length reads the length of the record at the given offset. Three steps
            // skip the Type-1, Type-2 and Type-10, so start lands on the Type-4.
            int start = RecordBytes.Length(buffer);
            start += RecordBytes.Length(buffer, start);
            start += RecordBytes.Length(buffer, start);
            // 58 is the 18 header bytes plus the 40 image bytes. The other bytes echo the Create
            // arguments 7, 1, the six positions, 1, 8, 5 and 0, with 8 and 5 written as two-byte
            // big-endian values.
            byte[] header = { 0, 0, 0, 58, 7, 1, 2, 3, 255, 255, 255, 255, 1, 0, 8, 0, 5, 0 };
            Assert.Equal(header, buffer.Skip(start).Take(18));
            Assert.Equal(fingerprint, buffer.Skip(start + 18));
            // The 1.003 entry for the Type-4 carries its IDC zero-padded to two digits.
            Assert.EndsWith(RecordBytes.RS + "4" + RecordBytes.US + "07", RecordBytes.Fields(buffer)["1.003"]);
        }

        [Fact]
        public void BinaryRecordNeedsSixPositions()
        {
            var type4 = new An2kEngineNw_BinaryRecord();

            // Two position bytes instead of six are refused, and the record keeps no native
            // buffer.
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER, type4.Create(4, 1, 1, new byte[] { 2, 255 }, 1, 8, 5, 0, new byte[40]));
            Assert.Equal(System.IntPtr.Zero, type4.GetBuffer());
        }
    }
}
