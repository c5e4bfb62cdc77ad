/*
 * Runs a round trip through three wrapper layers. The 2011 record classes build a Type-1 and a
 * Type-14 record, and the Type-1 serializes the whole transaction. The bytes read back from disk
 * are then parsed three ways: by the 2011 class, record by record through engine tagged records,
 * and by the legacy NW_AN2K_ANSI_NIST parser. Every call that returns a status goes through Check,
 * so the program stops at the first failing step.
 */
using System;
using System.IO;
using System.Linq;
using AN2K_NET_WRAPPER;
using An2k_2011_NetWrapper;
using An2k_Engine_Net_Wrapper;
using An2k_Engine_Net_Wrapper_Utilities;

// Builds an ANSI/NIST-ITL 1-2011 transaction (a Type-1 and a Type-14 record), writes it to the
// given file, reads the file back and prints what it holds.
class Program
{
    /// <summary>
    /// Returns status unchanged on success. Any other value prints the step, the code and the
    /// shared NW_AN2K_DLL_EXCEPTION_STRING, then ends the process with exit code 1, so a caller
    /// never receives a failing status.
    /// </summary>
    static int Check(int status, string step)
    {
        if (status != NW_AN2K_ERRORS.NW_AN2K_DLL_NO_ERROR)
        {
            Console.Error.WriteLine(step + " failed with " + status + ": " + NW_AN2K_ERRORS.NW_AN2K_DLL_EXCEPTION_STRING);
            Environment.Exit(1);
        }
        return status;
    }

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: An2kExample <output file>");
            return 2;
        }

        var gmt = new An2k2011_Gmt();
        // The format string gives the 14 digits that An2k2011_Gmt.Parse requires; a bare 8-digit
        // date is refused.
        Check(gmt.Parse(DateTime.UtcNow.ToString("yyyyMMddHHmmss")), "Gmt.Parse");
        var type1 = new An2k2011_Type1Record();
        Check(type1.Create("CAR", new An2k2011_Date(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day), 4, "DEST00001", "ORIG00001",
            "TCN-0001", null, 19.69f, 19.69f, null, null, gmt, -1, null, null, null, null, null), "Type-1 Create");

        const int width = 32, height = 24;
        byte[] image = new byte[width * height];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                image[y * width + x] = (byte)((x * 255 / (width - 1) + y * 8) % 256);
        var type14 = new An2k2011_Type14Record();
        Check(type14.Create(1, An2k2011_Table7.FRIT_LS_OPT_CONTACT_PLAIN, "ORIG00001", new An2k2011_Date(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day),
            width, height, 2, 197, 197, An2k2011_Table15.CODE_UNCOMPRESSED, 8, An2k2011_Table8.RIGHT_INDEX, null, null, 0, 0, null, "generated image",
            null, null, null, null, null, 0, false, null, 0, image), "Type-14 Create");
        Check(type1.InsertRecord(type14, 1, true), "InsertRecord");

        File.WriteAllBytes(args[0], type1.WriteToBuffer());
        byte[] bytes = File.ReadAllBytes(args[0]);

        var read = new An2k2011_Type1Record();
        Check(read.Create(bytes), "Create from " + args[0]);
        Console.WriteLine("Type-1: version " + read.version + ", TOT " + read.typeOfTransaction + ", DAT " + read.dateOfTransaction.Year + "-" +
            read.dateOfTransaction.Month + "-" + read.dateOfTransaction.Day + ", PRY " + read.priority + ", DAI " + read.destinationAgency +
            ", ORI " + read.originatingAgency + ", TCN " + read.transactionControlNumber);
        // The index is probed until GetRecordFromListAtIndex returns null, one past the last
        // record.
        for (int i = 0; read.GetRecordFromListAtIndex(i) != null; i++)
        {
            var record = new An2kEngineNw_TaggedRecord();
            record.SetBuffer(read.GetRecordFromListAtIndex(i).GetBuffer());
            record.SetRecordType(read.GetRecordFromListAtIndex(i).recordType);
            // Record 0 is the Type-1 and is printed without an IDC; every other record has its IDC
            // read from field 2.
            string idc = i == 0 ? "-" : An2kEngineNetWrapperUtilities.GetStringFromTaggedRecordField(record, 2);
            Console.WriteLine("record " + i + ": type " + record.recordType + ", IDC " + idc);
        }

        var legacy = new NW_AN2K_ANSI_NIST(bytes);
        Console.WriteLine("legacy record types: " + string.Join(", ", legacy.NW_GetRecordsList().Select(r => r.type)));
        return 0;
    }
}
