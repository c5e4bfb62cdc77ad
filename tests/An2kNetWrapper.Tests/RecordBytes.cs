using System.Collections.Generic;
using System.Text;
using Xunit;

// NW_AN2K_DLL_EXCEPTION_STRING is one static shared by every call, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace An2kNetWrapper.Tests
{
    /// <summary>
    /// Reads tagged records out of ANSI/NIST-ITL bytes by the published layout, independently of
    /// the library, so that tests can check what the library wrote.
    /// </summary>
    public static class RecordBytes
    {
        public const char FS = '\x1C', GS = '\x1D', RS = '\x1E', US = '\x1F';

        /// <summary>The fields of the tagged record starting at offset start, by tag ("1.003").</summary>
        public static Dictionary<string, string> Fields(byte[] buffer, int start = 0)
        {
            string text = Encoding.Latin1.GetString(buffer, start, buffer.Length - start);
            int len = int.Parse(text.Substring(text.IndexOf(':') + 1, text.IndexOfAny(new[] { GS, FS }) - text.IndexOf(':') - 1));
            Assert.Equal(FS, text[len - 1]);
            var fields = new Dictionary<string, string>();
            foreach (string field in text.Substring(0, len - 1).Split(GS))
                fields[field.Substring(0, field.IndexOf(':'))] = field.Substring(field.IndexOf(':') + 1);
            return fields;
        }

        /// <summary>Length of the tagged record starting at offset start, from its LEN field.</summary>
        public static int Length(byte[] buffer, int start = 0)
        {
            return int.Parse(Fields(buffer, start)[Encoding.Latin1.GetString(buffer, start, 8).Split('.')[0] + ".001"]);
        }
    }
}
