/*
 * Checks the calibration tables that AttenuationCompensation and Source_LO_CSV_RW read from CSV
 * files: lookups at and between frequency points, range errors, empty files, the test-setting row
 * and a write-then-read round trip. Each test writes its own temporary file and leaves the parsing
 * to the classes under test.
 */
using System;
using System.IO;
using Agilent.NPIM943X.Modulator_and_Source;
using Xunit;

namespace Modulator_and_Source.Tests
{
    /// <summary>
    /// The CSV calibration tables, read and written through the CSV stand-in in files each test writes
    /// </summary>
    public class CalibrationFileTests : IDisposable
    {
        /// <summary>
        /// Path.GetTempFileName creates an empty file when the field is set; xUnit builds a new
        /// instance for each test and calls Dispose after it, so every test has its own file and it
        /// is removed afterwards.
        /// </summary>
        private string file = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void AttenuationCompensationTakesThePointAtOrAbove()
        {
            // Header row, three points and a trailing blank line, which yields no row; 500 MHz
            // lies between the 100 and 1000 rows and must take the 1000 row's values, while 100
            // MHz matches its own row exactly.
            File.WriteAllText(file, "Freq,AT31,AT38\n100,10,20\n1000,11,21\n6000,12,22\n\n");
            AttenuationCompensation compensation = new AttenuationCompensation();
            compensation.filename = file;
            compensation.input_freq = 500;
            Assert.Equal(new[] { 11.0, 21.0 }, new[] { compensation.att_31, compensation.att_38 });
            compensation.input_freq = 100;
            Assert.Equal(new[] { 10.0, 20.0 }, new[] { compensation.att_31, compensation.att_38 });
        }

        [Theory]
        [InlineData(9.9)]
        [InlineData(6000.1)]
        public void AttenuationCompensationRefusesFrequencyOutside10To6000(double frequency)
        {
            File.WriteAllText(file, "Freq,AT31,AT38\n100,10,20\n");
            AttenuationCompensation compensation = new AttenuationCompensation();
            compensation.filename = file;
            Exception error = Assert.Throws<Exception>(() => compensation.input_freq = frequency);
            Assert.Equal("补偿数据的输入频率出错，需要在10-6000MHz", error.Message);
        }

        [Fact]
        public void EmptyFileIsRefused()
        {
            File.WriteAllText(file, "");
            // Both readers must refuse a file with no rows, using the same message.
            Exception error = Assert.Throws<Exception>(() => new AttenuationCompensation().filename = file);
            Assert.Equal("CSV文件无数据", error.Message);
            error = Assert.Throws<Exception>(() => new Source_LO_CSV_RW().readcaldata(file));
            Assert.Equal("CSV文件无数据", error.Message);
        }

        [Fact]
        public void TestSettingIsRowTwo()
        {
            // Row 1 is a header; the three settings come from row 2 in start, end, step order.
            File.WriteAllText(file, "Start,End,Step\n1500,3000,100\n");
            Source_LO_CSV_RW lo = new Source_LO_CSV_RW();
            lo.readtestsetting(file);
            Assert.Equal(new[] { 1500.0, 3000.0, 100.0 }, new[] { lo.startfreq, lo.endfreq, lo.freqstep });
        }

        [Fact]
        public void WrittenTableReadsBackWholeAndLooksUpTheNearestPoint()
        {
            Source_LO_CSV_RW written = new Source_LO_CSV_RW();
            written.outputfreq = new[] { 1500, 1600, 1700 };
            written.freq_comp = new[] { 7, 8, 9 };
            written.writedata(file);
            Source_LO_CSV_RW lo = new Source_LO_CSV_RW();
            lo.readcaldata(file);
            Assert.Equal(written.outputfreq, lo.outputfreq);
            Assert.Equal(written.freq_comp, lo.freq_comp);
            // 1549 is nearer 1500 and gives 7; 1550 is 50 MHz from both 1500 and 1600 and gives 8,
            // so the midpoint goes to the upper point.
            Assert.Equal(7, lo.compensation(1549));
            Assert.Equal(8, lo.compensation(1550));
            // 1800 lies inside the 1500–3000 MHz range yet above the table's last point 1700,
            // which is a data error; 1499 falls below the range itself.
            Assert.Equal("CSV文件LO补偿数据出错", Assert.Throws<Exception>(() => lo.compensation(1800)).Message);
            Assert.Equal("补偿数据的输入频率出错，需要在1500-3000MHz", Assert.Throws<Exception>(() => lo.compensation(1499)).Message);
        }

        [Fact]
        public void OnePointTableIsRefused()
        {
            // A single row with no header loads without error, but a lookup needs at least two
            // points.
            File.WriteAllText(file, "1500,7\n");
            Source_LO_CSV_RW lo = new Source_LO_CSV_RW();
            lo.readcaldata(file);
            Exception error = Assert.Throws<Exception>(() => lo.compensation(1500));
            Assert.Equal("补偿数据的出错，无数据或着只有1个频点数据", error.Message);
        }
    }
}
