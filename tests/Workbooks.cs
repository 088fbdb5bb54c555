/*
 * Writes test rows to a new workbook file in the temp folder and returns its path, for cards that
 * take a workbook path as input.
 */
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Tests
{
    static class Workbooks
    {
        /// <summary>Writes the rows (numbers and texts) to a new file of that extension: an .xls workbook for .xls, else .xlsx.</summary>
        public static string Write(string extension, params object[][] rows)
        {
            // Only .xls gets the older binary format; any other extension, .csv included, gets
            // .xlsx content under that extension.
            IWorkbook workbook = extension == ".xls" ? new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Restraint Summary");
            for (int i = 0; i < rows.Length; i++)
            {
                IRow row = sheet.CreateRow(i);
                for (int j = 0; j < rows[i].Length; j++)
                {
                    if (rows[i][j] is string text)
                        row.CreateCell(j).SetCellValue(text);
                    else
                        row.CreateCell(j).SetCellValue(Convert.ToDouble(rows[i][j]));
                }
            }
            // A new GUID name keeps the files of separate tests apart.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            using (var stream = File.Create(path))
                workbook.Write(stream);
            return path;
        }
    }
}
