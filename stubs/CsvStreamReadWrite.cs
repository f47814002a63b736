// Stand-in for the testbase's CSV read/write library, which can't be had here: only the members
// this project calls. Cells are comma-separated and parsed by the framework's TextFieldParser.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace Agilent.NPITestbase.CSVreadwrite
{
    public class CsvStreamReader
    {
        private List<string[]> rows = new List<string[]>();
        private string fileName;

        /// <summary>
        /// Setting the file name loads the file; blank lines are no rows
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                rows.Clear();
                using (TextFieldParser parser = new TextFieldParser(fileName))
                {
                    parser.SetDelimiters(",");
                    while (!parser.EndOfData)
                    {
                        rows.Add(parser.ReadFields());
                    }
                }
            }
        }

        public int RowCount
        {
            get { return rows.Count; }
        }

        public int ColCount
        {
            get
            {
                int count = 0;
                foreach (string[] row in rows)
                {
                    count = Math.Max(count, row.Length);
                }
                return count;
            }
        }

        /// <summary>
        /// Row and column are counted from 1; a cell past the end of its row is empty
        /// </summary>
        public string this[int row, int col]
        {
            get
            {
                string[] cells = rows[row - 1];
                return col <= cells.Length ? cells[col - 1] : "";
            }
        }
    }

    public class CsvStreamWriter
    {
        private List<string[]> rows = new List<string[]>();

        public string FileName { get; set; }

        /// <summary>
        /// Places the table's rows, not its column names, from startRow on, counted from 1
        /// </summary>
        public void AddData(DataTable table, int startRow)
        {
            while (rows.Count < startRow - 1 + table.Rows.Count)
            {
                rows.Add(new string[0]);
            }
            for (int i = 0; i < table.Rows.Count; i++)
            {
                rows[startRow - 1 + i] = Array.ConvertAll(table.Rows[i].ItemArray, Convert.ToString);
            }
        }

        public void Save()
        {
            using (StreamWriter writer = new StreamWriter(FileName))
            {
                foreach (string[] row in rows)
                {
                    writer.WriteLine(string.Join(",", row));
                }
            }
        }
    }
}
