/*
 * Tests the 2011 record classes. A Type-1 is built with every optional field, Type-4, Type-14 and
 * Type-15 records are inserted, and the transaction is written and parsed again from its bytes.
 * Each record's GetInfo must then return exactly what was passed to Create. The static arrays
 * serve both as inputs and as expected values, and structured values are compared as JSON text
 * rather than by reference. Other tests check argument validation in Date, Gmt, Type-1 and Type-14
 * creation, that optional fields given as null are left out, and that the legacy parser reads the
 * 2011 output.
 */
using System.Linq;
using System.Text;
using System.Text.Json;
using AN2K_NET_WRAPPER;
using An2k_2011_NetWrapper;
using Xunit;

namespace An2kNetWrapper.Tests
{
    public class Records2011Tests
    {
        static readonly int OK = NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR;
        /// <summary>
        /// There are three distinct byte patterns, one per image record, so a mix-up of images
        /// between records fails the comparison.
        /// </summary>
        static readonly byte[] Fingers = Enumerable.Range(0, 200).Select(i => (byte)(i * 5)).ToArray();
        static readonly byte[] Palm = Enumerable.Range(0, 120).Select(i => (byte)(i ^ 0x5A)).ToArray();
        static readonly byte[] Thumb = Enumerable.Range(0, 30).Select(i => (byte)(i + 100)).ToArray();

        /// <summary>
        /// These are the Type-14 optional structures that the read-back test expects back field for
        /// field.
        /// </summary>
        static readonly An2k2011_PrintPositionDescriptors Ppd = new An2k2011_PrintPositionDescriptors { DecimalFingerPosition = 19, FingerImageCode = "EJI" };
        static readonly An2k2011_PrintPositionCoordinates[] Ppc =
        {
            new An2k2011_PrintPositionCoordinates("FV1", "PRX", 1, 2, 3, 4),
            new An2k2011_PrintPositionCoordinates("FV2", "DST", 5, 6, 7, 8),
        };
        static readonly An2k2011_AmputatedBandagedCode[] Amp = { new An2k2011_AmputatedBandagedCode(2, "XX"), new An2k2011_AmputatedBandagedCode(3, "UP") };
        static readonly An2k2011_FingerSegmentPosition[] Seg = { new An2k2011_FingerSegmentPosition(2, 0, 9, 0, 9), new An2k2011_FingerSegmentPosition(3, 10, 19, 0, 9) };
        static readonly An2k2011_NistQualityMetric[] Nqm = { new An2k2011_NistQualityMetric(2, 3) };
        static readonly An2k2011_FingerOrSegmentQualityMetric[] Sqm = { new An2k2011_FingerOrSegmentQualityMetric(2, 60, 31, 1) };
        static readonly An2k2011_FingerOrSegmentQualityMetric[] Fqm = { new An2k2011_FingerOrSegmentQualityMetric(3, 70, 32, 2) };
        /// <summary>
        /// Palm quality entries for positions 21 and 22, used only by the Type-15.
        /// </summary>
        static readonly An2k2011_FingerOrSegmentQualityMetric[] Pqm =
        {
            new An2k2011_FingerOrSegmentQualityMetric(21, 80, 33, 3),
            new An2k2011_FingerOrSegmentQualityMetric(22, 90, 34, 4),
        };
        /// <summary>
        /// Each alternate segment is a finger followed by its polygon points, three points each
        /// here.
        /// </summary>
        static readonly An2k2011_AlternateSegmentPosition[] Aseg =
        {
            new An2k2011_AlternateSegmentPosition(2, new[] { new An2k2011_PointOffset(1, 1), new An2k2011_PointOffset(9, 1), new An2k2011_PointOffset(5, 9) }),
            new An2k2011_AlternateSegmentPosition(3, new[] { new An2k2011_PointOffset(11, 2), new An2k2011_PointOffset(19, 2), new An2k2011_PointOffset(15, 9) }),
        };

        static string Json(object value)
        {
            // System.Text.Json skips public fields unless IncludeFields is set. Without it, values
            // whose data sits in public fields would serialize as empty objects and compare equal
            // whatever their content.
            return JsonSerializer.Serialize(value, new JsonSerializerOptions { IncludeFields = true });
        }

        static An2k2011_Type1Record NewType1()
        {
            var gmt = new An2k2011_Gmt();
            // Fourteen digits parse to 2026-12-14 10:30:00, the values
            // Type1GetInfoGivesBackEveryValue checks.
            Assert.Equal(OK, gmt.Parse("20261214103000"));
            var type1 = new An2k2011_Type1Record();
            // Every optional Type-1 argument is given, including two application profiles, so
            // GetInfo has a value to return for each.
            Assert.Equal(OK, type1.Create("CAR", new An2k2011_Date(2026, 12, 14), 2, "DEST00001", "ORIG00001", "TCN-2011", "TCR-2011",
                19.69f, 19.69f, "NORAM", "11.0", gmt, An2k2011_Table4.CHAR_ENCODING_INDEX_UTF_8, An2k2011_Table4.CHAR_ENCODING_NAME_UTF_8, "8.0",
                new[] { new An2k2011_ApplicationProfile("ORG1", "PROFILE1", "1.0"), new An2k2011_ApplicationProfile("ORG2", "PROFILE2", "2.0") },
                "Destination Agency", "Originating Agency"));
            return type1;
        }

        static An2k2011_Type14Record NewType14(byte[] image, params An2k2011_AmputatedBandagedCode[] amp)
        {
            // This overload uses the shared Aseg as the alternate segments.
            return NewType14(image, Aseg, amp);
        }

        static An2k2011_Type14Record NewType14(byte[] image, An2k2011_AlternateSegmentPosition[] aseg, An2k2011_AmputatedBandagedCode[] amp)
        {
            var type14 = new An2k2011_Type14Record();
            // The status of Create is not asserted here, so callers check GetBuffer against
            // IntPtr.Zero to see whether the record was built.
            type14.Create(1, An2k2011_Table7.FRIT_LS_OPT_CONTACT_PLAIN, "SRC-14", new An2k2011_Date(2026, 11, 30), 20, 10, 2, 197, 197,
                An2k2011_Table15.CODE_UNCOMPRESSED, 8, An2k2011_Table8.PLAIN_RIGHT_SLAP_4, Ppd, Ppc, 197, 197, amp, "slap", Seg, Nqm, Sqm, Fqm,
                aseg, 1, true, An2k2011_Table5.DMM_ASSISTED, An2k2011_Table12.FAP_45, image);
            return type14;
        }

        /// <summary>A 2011 Type-1 transaction with a Type-4, a Type-14 and a Type-15 record, written and read back.</summary>
        static byte[] WriteTransaction()
        {
            var type1 = NewType1();
            var type4 = new An2k2011_Type4Record();
            Assert.Equal(OK, type4.Create(1, 1, 2, 1, 6, 5, An2k2011_Table15.CODE_UNCOMPRESSED, Thumb));
            var type14 = NewType14(Fingers, Amp);
            Assert.NotEqual(System.IntPtr.Zero, type14.GetBuffer());
            var type15 = new An2k2011_Type15Record();
            Assert.Equal(OK, type15.Create(3, An2k2011_Table7.FRIT_LS_UNKNOWN_PALM, "SRC-15", new An2k2011_Date(2026, 10, 1), 12, 10, 1, 500, 500,
                An2k2011_Table15.CODE_UNCOMPRESSED, 8, An2k2011_Table8.RIGHT_FULL_PALM, 500, 500, Amp, "palm", Pqm, An2k2011_Table5.DMM_OBSERVED, Palm));

            // Insertion indexes 1 to 3 follow the Type-1, and the read-back tests use the same
            // indexes.
            Assert.Equal(OK, type1.InsertRecord(type4, 1, false));
            Assert.Equal(OK, type1.InsertRecord(type14, 2, false));
            Assert.Equal(OK, type1.InsertRecord(type15, 3, false));
            return type1.WriteToBuffer();
        }

        static An2k2011_Type1Record Reread()
        {
            var reread = new An2k2011_Type1Record();
            // Each call writes and parses a fresh transaction, so no two tests share record state.
            Assert.Equal(OK, reread.Create(WriteTransaction()));
            return reread;
        }

        [Fact]
        public void Type1GetInfoGivesBackEveryValue()
        {
            var reread = new An2k2011_Type1Record();
            Assert.Equal(OK, reread.Create(NewType1().WriteToBuffer()));

            int version, pry, encodingIndex;
            string tot, dai, ori, tcn, tcr, domain, domainVersion, encodingName, encodingVersion, dan, oan;
            An2k2011_Date dat;
            An2k2011_Gmt gmt;
            float nsr, ntr;
            An2k2011_ApplicationProfile[] aps;
            Assert.Equal(OK, reread.GetInfo(out version, out tot, out dat, out pry, out dai, out ori, out tcn, out tcr, out nsr, out ntr,
                out domain, out domainVersion, out gmt, out encodingIndex, out encodingName, out encodingVersion, out aps, out dan, out oan));

            Assert.Equal(500, version);
            // The UTF-8 index constant reads back as 3, alongside its name "UTF-8".
            Assert.Equal(new object[] { "CAR", 2, "DEST00001", "ORIG00001", "TCN-2011", "TCR-2011", "NORAM", "11.0", 3, "UTF-8", "8.0", "Destination Agency", "Originating Agency" },
                new object[] { tot, pry, dai, ori, tcn, tcr, domain, domainVersion, encodingIndex, encodingName, encodingVersion, dan, oan });
            Assert.Equal(Json(new An2k2011_Date(2026, 12, 14)), Json(dat));
            Assert.Equal(Json(new[] { 2026, 12, 14, 10, 30, 0 }), Json(new[] { gmt.Year, gmt.Month, gmt.Day, gmt.hour, gmt.minute, gmt.second }));
            Assert.Equal(19.69f, nsr, 0.001f);
            Assert.Equal(19.69f, ntr, 0.001f);
            // Each application profile is flattened to organization, name and version joined by
            // spaces, and their order is kept.
            Assert.Equal("[\"ORG1 PROFILE1 1.0\",\"ORG2 PROFILE2 2.0\"]", Json(aps.Select(a => a.AppProfOrg + " " + a.AppProfName + " " + a.AppProfVer)));
        }

        [Fact]
        public void DateAndGmtParseRejectShortOrNonNumericText()
        {
            var date = new An2k2011_Date();
            // Seven characters are too short for yyyyMMdd, and letters get the same refusal code;
            // null instead gives the distinct EXCEPTION code.
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER, date.Parse("2026121"));
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER, date.Parse("2026AB14"));
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION, date.Parse(null));
            Assert.Equal(OK, date.Parse("20261214"));
            Assert.Equal(Json(new An2k2011_Date(2026, 12, 14)), Json(date));
            // Gmt needs all 14 digits, so a bare date fails.
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER, new An2k2011_Gmt().Parse("20261214"));
        }

        [Fact]
        public void Type1CreateLeavesOutTheOptionalFieldsGivenAsNull()
        {
            var type1 = new An2k2011_Type1Record();
            Assert.Equal(OK, type1.Create("CAR", new An2k2011_Date(2026, 12, 14), 2, "DEST00001", "ORIG00001", "TCN-2011", null,
                19.69f, 19.69f, null, null, null, -1, null, null, null, null, null));

            // Optional arguments given as null produce no tag at all rather than an empty one,
            // while 1.009 still holds the TCN.
            var fields = RecordBytes.Fields(type1.WriteToBuffer());
            Assert.Equal("TCN-2011", fields["1.009"]);
            Assert.DoesNotContain("1.014", fields.Keys);
            Assert.DoesNotContain("1.016", fields.Keys);
        }

        [Fact]
        public void Type1CreateRefusesOlderVersionsAndOtherBytes()
        {
            var type1 = new An2k2011_Type1Record();

            // A version 300 transaction is refused as a bad parameter, while text that is not a
            // transaction only has to fail with some code.
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER, type1.Create(TransactionTests.NewTransaction(300).Buffer));
            Assert.NotEqual(OK, type1.Create(Encoding.ASCII.GetBytes("not an ANSI/NIST-ITL transaction")));
        }

        [Fact]
        public void Type4ReadBackGivesEveryValueAndTheImage()
        {
            var type4 = new An2k2011_Type4Record();
            type4.SetBuffer(Reread().GetRecordFromListAtIndex(1).GetBuffer());

            int idc, impression, resolution, w, h, compression;
            byte fgp;
            byte[] image;
            Assert.Equal(OK, type4.GetInfo(out idc, out impression, out fgp, out resolution, out w, out h, out compression, out image));

            // fgp holds the position passed to Create, compression 0 is what CODE_UNCOMPRESSED
            // reads back as, and recordFgp holds the full six-byte list padded with 255.
            Assert.Equal(new[] { 1, 1, 2, 1, 6, 5, 0 }, new[] { idc, impression, fgp, resolution, w, h, compression });
            Assert.Equal(Thumb, image);
            Assert.Equal(new byte[] { 2, 255, 255, 255, 255, 255 }, type4.recordFgp);
        }

        [Fact]
        public void Type14ReadBackGivesEveryValue()
        {
            var type14 = new An2k2011_Type14Record();
            type14.SetBuffer(Reread().GetRecordFromListAtIndex(2).GetBuffer());

            int idc, impression, w, h, slc, thps, tvps, compression, bpx, fgp, shps, svps, scf, fap;
            string source, comment, dmm;
            An2k2011_Date date;
            An2k2011_PrintPositionDescriptors ppd;
            An2k2011_PrintPositionCoordinates[] ppc;
            An2k2011_AmputatedBandagedCode[] amp;
            An2k2011_FingerSegmentPosition[] seg;
            An2k2011_NistQualityMetric[] nqm;
            An2k2011_FingerOrSegmentQualityMetric[] sqm, fqm;
            An2k2011_AlternateSegmentPosition[] aseg;
            bool stitched;
            byte[] image;
            Assert.Equal(OK, type14.GetInfo(out idc, out impression, out source, out date, out w, out h, out slc, out thps, out tvps, out compression,
                out bpx, out fgp, out ppd, out ppc, out shps, out svps, out amp, out comment, out seg, out nqm, out sqm, out fqm, out aseg,
                out scf, out stitched, out dmm, out fap, out image));

            // Table constants come back as their numeric codes: 20 for the impression, 13 for the
            // finger position, 45 for FAP_45 and 0 for uncompressed.
            Assert.Equal(new[] { 1, 20, 20, 10, 2, 197, 197, 0, 8, 13, 197, 197, 1, 45 },
                new[] { idc, impression, w, h, slc, thps, tvps, compression, bpx, fgp, shps, svps, scf, fap });
            Assert.Equal(new[] { "SRC-14", "slap", "ASSISTED" }, new[] { source, comment, dmm });
            Assert.True(stitched);
            Assert.Equal(Json(new An2k2011_Date(2026, 11, 30)), Json(date));
            // All structured fields are compared as one JSON text, so order within each array
            // matters too.
            Assert.Equal(Json(new object[] { Ppd, Ppc, Amp, Seg, Nqm, Sqm, Fqm, Aseg }), Json(new object[] { ppd, ppc, amp, seg, nqm, sqm, fqm, aseg }));
            Assert.Equal(Fingers, image);
        }

        [Fact]
        public void Type14KeepsEveryPointOfALongAlternateSegment()
        {
            // Sixty points with large offsets, every one of which must come back in order.
            var points = Enumerable.Range(0, 60).Select(i => new An2k2011_PointOffset(1000 + i, 2000 + i)).ToArray();
            var type1 = NewType1();
            Assert.Equal(OK, type1.InsertRecord(NewType14(Fingers, new[] { new An2k2011_AlternateSegmentPosition(2, points) }, Amp), 1, false));

            byte[] buffer = type1.WriteToBuffer();

            // The expected 14.025 text is finger 2, the point count 60, then each horizontal and
            // vertical offset, all separated by US.
            string expected = "2" + RecordBytes.US + "60" + string.Concat(points.Select(p => RecordBytes.US + p.HorizontalPointOffset.ToString() + RecordBytes.US + p.VerticalPointOffset));
            // Passing the Type-1 length as the offset makes Fields parse the Type-14 record that
            // follows it.
            Assert.Equal(expected, RecordBytes.Fields(buffer, RecordBytes.Length(buffer))["14.025"]);
        }

        [Fact]
        public void Type14NeedsAnImageUnlessUnableToPrint()
        {
            // A null image is refused when the amputation codes are XX and UP.
            Assert.Equal(NW_AN2K_ERRORS.NW_AN2K_DLL_BAD_PARAMETER, new An2k2011_Type14Record().Create(1, 0, "S", new An2k2011_Date(2026, 1, 1),
                1, 1, 2, 197, 197, 0, 8, 2, null, null, 0, 0, Amp, null, null, null, null, null, null, 0, false, null, 0, null));

            // With only an UP amputation code, a null image is accepted, and the written record
            // has field 14.018 but no 14.999.
            var unableToPrint = NewType14(null, new An2k2011_AmputatedBandagedCode(2, "UP"));
            Assert.NotEqual(System.IntPtr.Zero, unableToPrint.GetBuffer());
            var type1 = NewType1();
            Assert.Equal(OK, type1.InsertRecord(unableToPrint, 1, false));
            byte[] buffer = type1.WriteToBuffer();
            var fields = RecordBytes.Fields(buffer, RecordBytes.Length(buffer));
            Assert.Equal("2" + RecordBytes.US + "UP", fields["14.018"]);
            Assert.DoesNotContain("14.999", fields.Keys);
        }

        [Fact]
        public void Type15ReadBackGivesEveryValue()
        {
            var type15 = new An2k2011_Type15Record();
            type15.SetBuffer(Reread().GetRecordFromListAtIndex(3).GetBuffer());

            int idc, impression, w, h, slc, thps, tvps, compression, bpx, position, shps, svps;
            string source, comment, dmm;
            An2k2011_Date date;
            An2k2011_AmputatedBandagedCode[] amp;
            An2k2011_FingerOrSegmentQualityMetric[] pqm;
            byte[] image;
            Assert.Equal(OK, type15.GetInfo(out idc, out impression, out source, out date, out w, out h, out slc, out thps, out tvps, out compression,
                out bpx, out position, out shps, out svps, out amp, out comment, out pqm, out dmm, out image));

            // RIGHT_FULL_PALM reads back as position 21.
            Assert.Equal(new[] { 3, 10, 12, 10, 1, 500, 500, 0, 8, 21, 500, 500 },
                new[] { idc, impression, w, h, slc, thps, tvps, compression, bpx, position, shps, svps });
            Assert.Equal(new[] { "SRC-15", "palm", "OBSERVED" }, new[] { source, comment, dmm });
            Assert.Equal(Json(new An2k2011_Date(2026, 10, 1)), Json(date));
            Assert.Equal(Json(new object[] { Amp, Pqm }), Json(new object[] { amp, pqm }));
            Assert.Equal(Palm, image);
        }

        [Fact]
        public void LegacyClassesReadThe2011Transaction()
        {
            var legacy = new NW_AN2K_ANSI_NIST(WriteTransaction());

            // The legacy parser lists all four records in order and reads the TCN from the 2011
            // Type-1.
            Assert.Equal(new uint[] { 1, 4, 14, 15 }, legacy.NW_GetRecordsList().Select(r => r.type));
            Assert.Equal("TCN-2011", legacy.Info.TransactionControl);
        }
    }
}
