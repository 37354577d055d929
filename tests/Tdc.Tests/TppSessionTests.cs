/*
 * Loads a small parameter file through TppSession and checks what the session reports back: model,
 * family, model-type flags, Argos units and resolution text. It then decodes packed message
 * records against the file's message layout. Each test writes the shared ParameterFile text to its
 * own temporary file and opens its own session in a using block, so no state carries between
 * tests. Failure paths are checked through the session's last-error text and through
 * CurrentFileInfo staying null.
 */
using System.IO;
using System.Linq;
using Zennetia.Tpp;
using Xunit;

namespace Zennetia.Tdc.Tests
{
    /// <summary>
    /// The engine session as the decoders use it: a parameter file loaded, its units read, and a
    /// packed message decoded into the record line the reports read.
    /// </summary>
    public class TppSessionTests
    {
        /// <summary>
        /// Each unit line is read as two values: the assertions below expect the first as the CTN
        /// and the second as the Argos ID that lookups use. A unit line with only one value is
        /// rejected in the last test.
        /// </summary>
        private const string ParameterFile = @"ZTPF 1
# A GPS collar with one Argos transmitter.
model=TGW-4400
family=GPS Argos
productType=3
parameterTime=1700000000
unit=654321,123456
resolution=latitudes,-90,90,0.00001
resolution=longitudes,-180,180,0.00001
message=gpsRecord,23,0,4,1
field=10,87,1,1,0
field=12,4,32,1,0
field=13,36,25,0.00001,-90
field=14,61,26,0.00001,-180
";

        private static string WriteFile(string text)
        {
            // A random name in the temp folder gives each call its own file, so tests never share
            // one; the file is not deleted afterwards.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".tpf");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ParameterFile_YieldsModelAndArgosUnits()
        {
            using (TppSession session = new TppSession())
            {
                string path = WriteFile(ParameterFile);
                // The session's error text is passed as the assertion message, so a failed load
                // shows its reason.
                Assert.True(session.LoadParameterFile(path), session.GetLastError());

                Assert.Equal(path, session.CurrentFileInfo.FullName);
                Assert.Equal("TGW-4400", session.Model);
                Assert.Equal("GPS Argos", session.ProductFamily);
                Assert.Equal(ProductModelType.Argos | ProductModelType.GpsSob, session.ModelType);
                // Only the CTN from the unit line is listed here, not the Argos ID.
                Assert.Equal(new[] { "654321" }, session.ArgosUnits.ToArray());
                TppSession.ArgosUnitAttributes unit = session.FindArgosUnitAttributes("123456");
                Assert.Equal("654321", unit.Ctn);
                // 123456 in hexadecimal is 1E240, which the expected ID pads with a leading zero
                // to seven characters.
                Assert.Equal("001E240", unit.HexId);
                // The file's parameterTime, given in Unix seconds, is expected back as this
                // DateTime.
                Assert.Equal(new System.DateTime(2023, 11, 14, 22, 13, 20), unit.ParameterTimestamp);
                Assert.Null(session.GetArgosUnitAttributes("111111"));
                string resolution;
                // Both resolution lines come back in file order, each prefixed with
                // resolutionRecord and joined by a newline.
                Assert.True(session.GetArgosResolutionAndRange(out resolution));
                Assert.Equal("resolutionRecord,latitudes,-90,90,0.00001\nresolutionRecord,longitudes,-180,180,0.00001", resolution);
            }
        }

        [Fact]
        public void PackedMessage_DecodesIntoTheRecordLineTheReportReads()
        {
            using (TppSession session = new TppSession())
            {
                Assert.True(session.LoadParameterFile(WriteFile(ParameterFile)));

                string unpacked;
                // The packed record carries a time and the Argos ID in columns 1 and 2 and the
                // payload bytes in column 8; the same ID is also passed as the unit to decode for.
                Assert.True(session.DecodeSingleMessage("packedMessageRecord,1700003700,123456,,A,1,,,16 55 3F F1 06 71 74 C9 3E C6 DF,,,", "123456", out unpacked));

                string[] fields = unpacked.Trim().Split(',');
                // The decoded line has 23 columns, the count given in the layout's message line.
                Assert.Equal(23, fields.Length);
                // The first eight columns are copied from the packed record, except that the
                // record name becomes the layout's name.
                Assert.Equal(new[] { "gpsRecord", "1700003700", "123456", "", "A", "1", "", "" }, fields.Take(8).ToArray());
                // Columns 10, 12, 13 and 14 match the layout's field lines that carry the same
                // numbers.
                Assert.Equal("1", fields[10]);
                Assert.Equal("1700003600", fields[12]);
                Assert.Equal("45.12345", fields[13]);
                Assert.Equal("-75.54321", fields[14]);
            }
        }

        [Fact]
        public void PayloadNoLayoutMatches_BecomesAnUnhandledRecordWithItsBytes()
        {
            using (TppSession session = new TppSession())
            {
                Assert.True(session.LoadParameterFile(WriteFile(ParameterFile)));

                string unpacked;
                // This two-byte payload fits no message layout in the file, yet decoding still
                // reports success.
                Assert.True(session.DecodeSingleMessage("packedMessageRecord,1700003700,123456,,A,1,,,26 55,,,", "123456", out unpacked));

                string[] fields = unpacked.Trim().Split(',');
                Assert.Equal("unhandledMessageRecord", fields[0]);
                // The raw payload bytes are kept in column 9, and column 12 holds text starting
                // with #.
                Assert.Equal("26 55", fields[9]);
                Assert.StartsWith("#", fields[12]);
            }
        }

        [Fact]
        public void MissingOrMalformedParameterFile_FailsWithTheSessionsErrorText()
        {
            using (TppSession session = new TppSession())
            {
                string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".tpf");
                // Nothing was ever written to this path, so the load has to fail.
                Assert.False(session.LoadParameterFile(missing));
                Assert.Contains(missing, session.GetLastError());
                // A failed load leaves the session with no current file.
                Assert.Null(session.CurrentFileInfo);

                Assert.False(session.LoadParameterFile(WriteFile("ZTPF 1\nmodel=TGW-4400\nunit=654321\n")));
                Assert.Equal("Parameter file line 3: bad value for \"unit\".", session.GetLastError());
            }
        }
    }
}
