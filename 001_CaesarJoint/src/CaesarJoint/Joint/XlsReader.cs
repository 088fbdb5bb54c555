/*
 * Fills CaesarJoint objects with forces read from an .xls or .xlsx workbook through NPOI.
 * ReadLoadsExcel opens the workbook, then scans every sheet with more than one row once for each
 * joint. On each sheet it looks for the row whose first cell parses to the joint's ID. It then
 * reads the following rows as a case label plus three force cells, stopping at a label containing
 * "MAX" or at the sheet end. The forces are negated, divided by 1000 and reordered before being
 * stored in the joint's dictionary keyed by case number. A case met again, on the same or a later
 * sheet, replaces the earlier value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NSFramework.NSElement;
using NSGeo.Geometry;
namespace CaesarExcelReader
{
    public class CaesarJoint
    {
        int id;
        Point3d location;
        /// <summary>
        /// Maps a load-case number to its load; it is internal so the reader and the cards in this
        /// assembly can use it directly.
        /// </summary>
        internal Dictionary<int, NSJointLoad> loads;
        public CaesarJoint(int id, Point3d point)
        {
            this.id = id;
            this.location = point;
            this.loads = new Dictionary<int, NSJointLoad>();
        }
        public int ID { get { return this.id; } }
        public Point3d Location { get { return this.location; } }
        public Dictionary<int, NSJointLoad> Loads { get { return this.loads; } }
        /// <summary>
        /// Overwriting instead of calling Add means a repeated case number keeps the last value
        /// read rather than throwing.
        /// </summary>
        internal void RecordLoad(int caseId, NSJointLoad load)
        {
            if (loads.ContainsKey(caseId))
            {
                loads[caseId] = load;
            }
            else
            {
                loads.Add(caseId, load);
            }
        }

    }
    public class XlsReader
    {
        List<CaesarJoint> joints;
        /// <summary>
        /// Set only by the list constructor with a non-empty list; otherwise ReadLoadsExcel does
        /// nothing.
        /// </summary>
        bool getId = false;
        public XlsReader()
        {
            joints = new List<CaesarJoint>();
        }
        public XlsReader(List<CaesarJoint> joints)
        {
            // A null argument leaves joints null and getId false, so Joints returns null.
            if (joints != null)
            {
                this.joints = joints;
                if (joints.Count > 0)
                    getId = true;
            }
        }

        public List<CaesarJoint> Joints
        {
            get { return joints; }
        }

        public void ReadLoadsExcel(string filePath)
        {
            if (!getId)
                return;
            IWorkbook wb = ExcelToWorkBook(filePath);
            if (wb == null)
                return;
            for (int i = 0; i < wb.NumberOfSheets; i++)
            {
                ISheet sheetitem = wb.GetSheetAt(i);
                // A LastRowNum of 0 means the sheet has at most one row, which cannot hold both an
                // ID row and a load row.
                if (sheetitem.LastRowNum == 0)
                    continue;
                //获取节点对应的荷载
                foreach (CaesarJoint joint in this.joints)
                {
                    ReadSheetData_Load(joint, sheetitem);
                }
            }
        }
        IWorkbook ExcelToWorkBook(string filePath)
        {
            // The extension check ignores case. Any other extension gives null, but the file is
            // still opened first, so a missing path throws whatever the extension.
            string ext = Path.GetExtension(filePath).ToLower();
            IWorkbook wb;
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                if (ext == (".xlsx"))
                {
                    wb = new XSSFWorkbook(fs);
                }
                else if (ext == (".xls"))
                {
                    wb = new HSSFWorkbook(fs);
                }
                else
                {
                    wb = null;
                }
            }
            return wb;
        }

        /// <summary>
        /// Numeric cells arrive as doubles: 12.0 prints as "12" and parses, while 12.5 fails and
        /// gives -1, as does null.
        /// </summary>
        int HandleIDStr(object str)
        {
            if (str == null)
                return -1;
            int result;
            if (int.TryParse(str.ToString(), out result))
            {
                return result;
            }
            return -1;

        }

        /// <summary>
        /// Splits on an ASCII or full-width comma and needs exactly three parts. Only the first two
        /// are parsed: x and y are scaled by factor, and stdLevel becomes Z. For example, "1.5,2,9"
        /// with factor 1000 and stdLevel 3 gives (1500, 2000, 3).
        /// </summary>
        Point3d HandlePointStr(object str, int factor, int stdLevel)//将excel中的位置信息字符串转换为Point3d
        {
            string[] temp = str.ToString().Split(new char[] { ',', '，' });
            if (temp.Length != 3)
                return Point3d.Unset;
            double x;
            if (!double.TryParse(temp[0], out x))
                return Point3d.Unset;
            double y;
            if (!double.TryParse(temp[1], out y))
                return Point3d.Unset;
            return new Point3d(factor * x, factor * y, stdLevel);
        }
        void ReadSheetData_Load(CaesarJoint joint, ISheet sheetitem)
        {
            int dataStart = -1;
            // The first row whose first cell equals the joint ID marks the start of that joint's
            // block; later duplicates are ignored.
            for (int i = sheetitem.FirstRowNum; i < sheetitem.LastRowNum; i++)
            {
                IRow row = sheetitem.GetRow(i);
                if (row == null)
                    continue;
                object cell = GetValueType(row.GetCell(row.FirstCellNum));
                if (cell == null)
                    continue;
                if (joint.ID == HandleIDStr(cell))
                {
                    dataStart = i;
                    break;
                }
            }
            if (dataStart != -1)
            {
                for (int i = dataStart + 1; i < sheetitem.LastRowNum; i++)
                {
                    IRow row = sheetitem.GetRow(i);
                    if (row == null)
                        continue;
                    int currJ = row.FirstCellNum;
                    object cell = GetValueType(row.GetCell(currJ));
                    if (cell == null)
                        continue;
                    // A label such as "3(OPE)" splits on the parentheses into "3", "OPE" and an
                    // empty string, so temp[0] holds the case number.
                    string[] temp = cell.ToString().Split(new char[] { '(', ')' });
                    int num;
                    // A non-integer label ends the block only if it contains "MAX". Any other such
                    // label leaves num at 0, and the row is still read if its forces parse.
                    if (!int.TryParse(temp[0], out num))
                    {
                        if (temp[0].Contains("MAX"))
                            break;
                    }
                    double? fx, fy, fz;
                    NSJointLoad load;
                    // Negating a null double? stays null, so an empty or non-numeric force cell
                    // skips the whole row.
                    fx = -HandleForce(GetValueType(row.GetCell(currJ + 1)));
                    if (fx == null)
                        continue;
                    fy = -HandleForce(GetValueType(row.GetCell(currJ + 2)));
                    if (fy == null)
                        continue;
                    fz = -HandleForce(GetValueType(row.GetCell(currJ + 3)));
                    if (fz == null)
                        continue;
                    // The axes are reordered. Cells of 1000, 2000 and 3000 give fx=-1, fy=-2 and
                    // fz=-3, which are stored as Fx=-3, Fy=-1 and Fz=-2.
                    load = new NSJointLoad() { Fx = fz.Value, Fy = fx.Value, Fz = fy.Value };
                    joint.RecordLoad(num, load);
                }
            }
        }
        /// <summary>
        /// Divides the parsed value by 1000, so 2500 becomes 2.5; null or unparseable input gives
        /// null.
        /// </summary>
        double? HandleForce(object str)
        {
            if (str == null)
                return null;
            double result;
            if (double.TryParse(str.ToString(), out result))
                return result / 1000;
            else
                return null;
        }
        /// <summary>
        /// Blank cells map to null, so callers treat them like missing cells. Formula cells return
        /// their numeric value, and any type not listed returns "=" followed by the formula text.
        /// </summary>
        static object GetValueType(ICell cell)
        {
            if (cell == null)
                return null;
            switch (cell.CellType)
            {
                case CellType.Blank:
                    return null;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Error: return cell.ErrorCellValue;
                case CellType.Formula: return cell.NumericCellValue;
                default: return "=" + cell.CellFormula;
            }
        }
    }
}
