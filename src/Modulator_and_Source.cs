/*
 * Turns CSV calibration tables into values for a given frequency. AttenuationCompensation loads a
 * table of frequencies and two attenuation columns when filename is set, then looks up both
 * attenuations each time input_freq is set and exposes them through read-only att_31 and att_38.
 * Because of this, filename must be set before input_freq, or the arrays are still null.
 * Source_LO_CSV_RW reads sweep limits from a settings CSV, reads or writes a
 * frequency-to-compensation table, and maps a frequency to its nearest table entry. All failures
 * are reported by throwing Exception.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Agilent.NPITestbase.CSVreadwrite;


namespace Agilent.NPIM943X.Modulator_and_Source
{
    public class AttenuationCompensation
    {
        double vco_freq;
        string csv_filename;
        public string filename
        {
            get { return csv_filename; }
            // The table is reloaded at once, so a missing or empty file throws here rather than at
            // lookup.
            set { csv_filename = value; readcaldata(); }
        }
        public double input_freq
        {
            get { return vco_freq; }
            // The field is stored before the lookup runs. If the lookup throws, input_freq reports
            // the rejected value while att_31 and att_38 keep their previous results.
            set { vco_freq = value; compensation(); }
        }
        int[] outputfreq;
        int[] attenuation_31;
        int[] attenuation_38;

        int attenuation_31_current;
        public double att_31
        {
            get { return attenuation_31_current; }
            set { throw new Exception("This value is read only"); }
        }
        int attenuation_38_current;
        public double att_38
        {
            get { return attenuation_38_current; }
            set { throw new Exception("This value is read only"); }
        }




        /// <summary>
        /// Both attenuations read 30 until the first successful lookup.
        /// </summary>
        public AttenuationCompensation()
        {
            vco_freq = 1000.0;//频率值
            attenuation_31_current = 30;
            attenuation_38_current = 30;
        }

        void readcaldata()
        {
            CsvStreamReader csvreader = new CsvStreamReader();
            csvreader.FileName = csv_filename;
            if (csvreader.RowCount == 0 || csvreader.ColCount == 0)
                throw new Exception("CSV文件无数据");
            // Rows are read from index 2 on, in columns 1 to 3, so the first row is skipped. For
            // example, RowCount 5 gives 4 entries, taken from rows 2 to 5.
            outputfreq = new int[csvreader.RowCount - 1];
            attenuation_31 = new int[csvreader.RowCount - 1];
            attenuation_38 = new int[csvreader.RowCount - 1];
            for (int i = 0; i < csvreader.RowCount - 1; i++)
            {
                outputfreq[i] = Convert.ToInt32(csvreader[i + 2, 1]);
                attenuation_31[i] = Convert.ToInt32(csvreader[i + 2, 2]);
                attenuation_38[i] = Convert.ToInt32(csvreader[i + 2, 3]);
            }
        }

        void compensation()
        {
            int i = 0;
            if (vco_freq > 6000.0 || vco_freq < 10.0)
            {
                throw new Exception("补偿数据的输入频率出错，需要在10-6000MHz");
            }
            // Picks the first point at or above vco_freq, so a frequency between points uses the
            // higher one. Above the last point there is none, and the frequency is refused.
            for (i = 0; i < outputfreq.Length; i++)
            {
                // The table is scanned in file order. For points 100, 200 and 300, a frequency of
                // 150 selects index 1, the point at 200.
                if (outputfreq[i] >= vco_freq)
                    break;
            }
            if (i == outputfreq.Length)
                throw new Exception("补偿数据的输入频率高于CSV文件的最高频点");
            attenuation_31_current = attenuation_31[i];
            attenuation_38_current = attenuation_38[i];
        }
    }

    public class Source_LO_CSV_RW
    {
        public int[] outputfreq;
        public int[] freq_comp;
        public double startfreq = 0;//设置起止频率值
        public double endfreq = 1;
        public double freqstep = 1;
        public Source_LO_CSV_RW() { }

        public void readtestsetting(string filename)
        {
            CsvStreamReader csvreader = new CsvStreamReader();
            csvreader.FileName = filename;
            if (csvreader.RowCount == 0 || csvreader.ColCount == 0)
                throw new Exception("CSV文件无数据");
            // Only row 2 is used, with columns 1 to 3 holding start, end and step.
            startfreq = Convert.ToDouble(csvreader[2, 1]);
            endfreq = Convert.ToDouble(csvreader[2, 2]);
            freqstep = Convert.ToDouble(csvreader[2, 3]);
        }

        public void readcaldata(string filename)
        {
            CsvStreamReader csvreader = new CsvStreamReader();
            csvreader.FileName = filename;
            if (csvreader.RowCount == 0 || csvreader.ColCount == 0)
                throw new Exception("CSV文件无数据");
            // Unlike AttenuationCompensation, every row from index 1 is read as data, and no
            // header row is skipped.
            outputfreq = new int[csvreader.RowCount];
            freq_comp = new int[csvreader.RowCount];

            for (int i = 0; i < csvreader.RowCount; i++)
            {
                outputfreq[i] = Convert.ToInt32(csvreader[i + 1, 1]);
                freq_comp[i] = Convert.ToInt32(csvreader[i + 1, 2]);
            }
        }

        public void writedata(string filename)
        {
            CsvStreamWriter csvwriter = new CsvStreamWriter();
            csvwriter.FileName = filename;
            DataTable table2 = new DataTable();
            table2.Columns.Add("Central Freq");
            table2.Columns.Add("Compensation data");

            for (int i = 0; i < outputfreq.Length; i++)
            {
                // Each empty row is filled by position i. freq_comp must be at least as long as
                // outputfreq.
                table2.Rows.Add(new object[] { });
                table2.Rows[i][0] = outputfreq[i];
                table2.Rows[i][1] = freq_comp[i];
            }
            csvwriter.AddData(table2, 1);
            csvwriter.Save();
        }

        public int compensation(double freq)
        {
            int index = 0;
            double freq_diff = 0;

            if (freq > 3000.0 || freq < 1500.0)
            {
                throw new Exception("补偿数据的输入频率出错，需要在1500-3000MHz");
            }


            // This average step is only right for an evenly spaced table. With one point it is
            // 0/0, NaN, which the check below catches as well as 0.
            freq_diff = (double)(outputfreq[outputfreq.Length - 1] - outputfreq[0]) / (outputfreq.Length - 1);
            if (freq_diff == 0 || double.IsNaN(freq_diff))
                throw new Exception("补偿数据的出错，无数据或着只有1个频点数据");
            // Adding 0.5 and then truncating rounds to the nearest point. For points 1500 to 3000
            // every 100 (16 points), 1649 gives 1.99, which becomes index 1, and 1650 gives index
            // 2.
            double tmpi = ((freq - outputfreq[0]) / freq_diff) + 0.5;
            index = (int)tmpi;
            // The cast truncates toward zero, so index 0 also covers frequencies up to 1.5 steps
            // below the first point. A frequency beyond the last point plus half a step is
            // rejected.
            if (index >= outputfreq.Length || index<0)
                throw new Exception("CSV文件LO补偿数据出错");
            return freq_comp[index];
        }
    }


}
