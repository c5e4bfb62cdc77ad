/*
 * Tests the NW_AN2K_ANSI_NIST wrapper by building Type-1 transactions, reading their header back
 * through Info, updating the two resolution fields, and listing records. Each test checks both the
 * wrapper's return value and the raw buffer, which RecordBytes.Fields splits into a map keyed by
 * tag such as "1.011". Failures are checked through the static NW_AN2K_DLL_EXCEPTION_STRING, which
 * is shared across calls, so a test that reads it must first clear it or first make the call that
 * sets it.
 */
using System;
using System.Linq;
using System.Text;
using AN2K_NET_WRAPPER;
using Xunit;

namespace An2kNetWrapper.Tests
{
    public class TransactionTests
    {
        /// <summary>
        /// Shared with other tests; defaults to version 300, and passes the field values that the
        /// assertions below expect, including 9.84 as the second resolution.
        /// </summary>
        internal static NW_AN2K_ANSI_NIST NewTransaction(int version = 300)
        {
            return new NW_AN2K_ANSI_NIST(version, "CAR", 3, "DEST00001", "ORIG00001", "TCN-42", "TCR-7", 19.69f, 9.84f, "NORAM");
        }

        [Fact]
        public void CreateWritesOneType1Record()
        {
            byte[] buffer = NewTransaction().Buffer;

            var fields = RecordBytes.Fields(buffer);
            // Field 1.001 holds the record's own length, so it must equal the whole buffer length
            // when the transaction has only this record.
            Assert.Equal(buffer.Length, int.Parse(fields["1.001"]));
            Assert.Equal("0300", fields["1.002"]);
            // Field 1.003 is two subfields joined by the unit separator: a "1" and a "0", the
            // latter because there are no further records.
            Assert.Equal("1" + RecordBytes.US + "0", fields["1.003"]);
            Assert.Equal("CAR", fields["1.004"]);
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), fields["1.005"]);
            Assert.Equal("3", fields["1.006"]);
            Assert.Equal("DEST00001", fields["1.007"]);
            Assert.Equal("ORIG00001", fields["1.008"]);
            Assert.Equal("TCN-42", fields["1.009"]);
            Assert.Equal("TCR-7", fields["1.010"]);
            Assert.Equal("19.69", fields["1.011"]);
            // Resolutions are written with two integer digits and two decimals, so 9.84 becomes
            // "09.84".
            Assert.Equal("09.84", fields["1.012"]);
            Assert.Equal("NORAM", fields["1.013"]);
        }

        [Fact]
        public void CreateWithoutTransactionControlLeavesNoBuffer()
        {
            // With a null transaction control number, construction fails and leaves no buffer, and
            // the error is reported only through the static exception string.
            var transaction = new NW_AN2K_ANSI_NIST(300, "CAR", 3, "DEST00001", "ORIG00001", null, null, 19.69f, 19.69f, null);
            Assert.Null(transaction.Buffer);
            Assert.Equal("Create_ANSI_NIST returned: " + NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER, NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);

            // A direct call with an empty transaction type also gives BAD_PARAMETER and still
            // writes no buffer.
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER, transaction.NW_Create_ANSI_NIST(300, "", 3, "D", "O", "T", null, 1, 1, null));
            Assert.Null(transaction.Buffer);
        }

        [Theory]
        [InlineData(300)]
        [InlineData(400)]
        public void InfoReadsBackEveryHeaderField(int version)
        {
            // A round trip: the buffer from the creating constructor is parsed again through the
            // byte-array constructor.
            var transaction = new NW_AN2K_ANSI_NIST(NewTransaction(version).Buffer);

            NW_AN2K_ANSI_NIST_StoredInfo info = transaction.Info;
            Assert.Equal(version, info.Version);
            Assert.Equal("CAR", info.TransactionType);
            Assert.Equal(3, info.Priority);
            Assert.Equal("DEST00001", info.DestinationAgency);
            Assert.Equal("ORIG00001", info.OriginatingAgency);
            Assert.Equal("TCN-42", info.TransactionControl);
            Assert.Equal("TCR-7", info.TransactionControlReference);
            Assert.Equal(19.69f, info.NominalScanRes, 0.001f);
            Assert.Equal(9.84f, info.NominalTXRes, 0.001f);
            Assert.Equal("NORAM", info.Domain);
            Assert.Equal(1, transaction.num_records);
        }

        [Fact]
        public void InfoOfBytesThatAreNotAnsiNistIsNull()
        {
            // Cleared first so the assertion below cannot pass on a message left by an earlier
            // test.
            NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING = null;
            // Field 1.001 claims 99 bytes, but the whole input is only 20 bytes long and has no
            // other Type-1 fields.
            var transaction = new NW_AN2K_ANSI_NIST(Encoding.ASCII.GetBytes("1.001:99\x1D" + "1.002:0300\x1C"));

            Assert.Null(transaction.Info);
            Assert.False(string.IsNullOrEmpty(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING));
        }

        [Fact]
        public void UpdateChangesTheResolutionsOnly()
        {
            var transaction = NewTransaction();

            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR, transaction.NW_UpdateETFStype_1(20.5f, 10.25f));

            var fields = RecordBytes.Fields(transaction.Buffer);
            Assert.Equal("20.50", fields["1.011"]);
            Assert.Equal("10.25", fields["1.012"]);
            NW_AN2K_ANSI_NIST_StoredInfo info = transaction.Info;
            Assert.Equal(20.5f, info.NominalScanRes, 0.001f);
            Assert.Equal(10.25f, info.NominalTXRes, 0.001f);
            // The other header fields must stay as created, proving that the update rewrites only
            // 1.011 and 1.012.
            Assert.Equal("CAR", info.TransactionType);
            Assert.Equal("TCN-42", info.TransactionControl);
            Assert.Equal("NORAM", info.Domain);
        }

        [Fact]
        public void RecordsListHoldsTheType1RecordWithItsFields()
        {
            var transaction = NewTransaction();

            var records = transaction.NW_GetRecordsList();

            Assert.Single(records);
            Assert.Equal(1u, records[0].type);
            // The record's field count must equal the number of tagged fields actually in the
            // buffer.
            Assert.Equal(RecordBytes.Fields(transaction.Buffer).Count, records[0].num_fields);
        }

        /// <summary>A Type-1 record written by hand with fields 1.001 to 1.009, then the given fields.</summary>
        static NW_AN2K_ANSI_NIST HandWritten(string moreFields)
        {
            // Fields 1.010 to 1.013 are left out; any extra fields passed in must begin with a
            // group separator, because they come before the closing file separator.
            string body = "\x1D" + "1.002:0400\x1D" + "1.003:1\x1F" + "0\x1D" + "1.004:CRM\x1D" + "1.005:20260101\x1D" + "1.006:2\x1D" +
                          "1.007:DAIHAND\x1D" + "1.008:ORIHAND\x1D" + "1.009:TCNHAND" + moreFields + "\x1C";
            int len = "1.001:".Length + body.Length;
            // The length field counts its own digits. With an empty moreFields, the body is 97
            // characters, so len becomes 103; 106 has 3 digits, so len becomes 106, which matches
            // the 6 + 3 + 97 bytes that are written.
            len += (len + 3).ToString().Length;
            return new NW_AN2K_ANSI_NIST(Encoding.ASCII.GetBytes("1.001:" + len + body));
        }

        [Fact]
        public void UpdateOfAType1WithoutResolutionFieldsFails()
        {
            var transaction = HandWritten("");
            byte[] before = transaction.Buffer;

            // With 1.011 and 1.012 absent, the update fails, and the buffer must keep its previous
            // contents.
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_FIELD_NOT_FOUND, transaction.NW_UpdateETFStype_1(19.69f, 19.69f));
            Assert.Equal("NW_UpdateETFStype_1, Low Level: Unable to update Type-1 record", NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            Assert.Equal(before, transaction.Buffer);
        }

        [Fact]
        public void InfoReadsAType1RecordWrittenByHand()
        {
            // Only the two resolutions are added, so the missing 1.010 and 1.013 are read back as
            // null.
            var transaction = HandWritten("\x1D" + "1.011:19.69\x1D" + "1.012:00.00");

            NW_AN2K_ANSI_NIST_StoredInfo info = transaction.Info;
            Assert.Equal(400, info.Version);
            Assert.Equal("CRM", info.TransactionType);
            Assert.Equal(2, info.Priority);
            Assert.Equal("DAIHAND", info.DestinationAgency);
            Assert.Equal("ORIHAND", info.OriginatingAgency);
            Assert.Equal("TCNHAND", info.TransactionControl);
            Assert.Null(info.TransactionControlReference);
            Assert.Equal(19.69f, info.NominalScanRes, 0.001f);
            Assert.Null(info.Domain);
        }
    }
}
