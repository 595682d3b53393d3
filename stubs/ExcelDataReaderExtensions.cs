// Stand-in for the AsDataSet extension of ExcelDataReader.DataSet, which is not served here: the
// members this library calls, reading every sheet of an IExcelDataReader into a DataTable.
using System;
using System.Data;

namespace ExcelDataReader
{
    public class ExcelDataSetConfiguration
    {
        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    public class ExcelDataTableConfiguration
    {
        /// <summary>When set, the first row of a sheet names its columns instead of holding data.</summary>
        public bool UseHeaderRow { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        /// <summary>
        /// One DataTable per sheet, cell values as the reader gives them and empty cells DBNull.
        /// </summary>
        public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration configuration)
        {
            var dataSet = new DataSet();
            reader.Reset();
            do
            {
                var tableConfiguration = configuration.ConfigureDataTable?.Invoke(reader) ?? new ExcelDataTableConfiguration();
                var table = new DataTable(reader.Name);
                var headerPending = tableConfiguration.UseHeaderRow;

                while (reader.Read())
                {
                    while (table.Columns.Count < reader.FieldCount)
                    {
                        var header = headerPending ? Convert.ToString(reader.GetValue(table.Columns.Count)) : null;
                        table.Columns.Add(string.IsNullOrEmpty(header) ? "Column" + table.Columns.Count : header, typeof(object));
                    }

                    if (headerPending)
                    {
                        headerPending = false;
                        continue;
                    }

                    var values = new object[table.Columns.Count];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = reader.GetValue(i) ?? DBNull.Value;
                    }
                    table.Rows.Add(values);
                }

                dataSet.Tables.Add(table);
            }
            while (reader.NextResult());

            return dataSet;
        }
    }
}
