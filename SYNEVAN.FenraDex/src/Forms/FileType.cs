/*
 * File-type constants: the .xls extension, two OLE DB connection templates whose {0} takes the
 * workbook path through string.Format, and two open-dialog filters in display|pattern form.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class FileType
    {
        public const string EXT_XLS = ".xls";
        public const string ExcelConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties='Excel 8.0;HDR=Yes;IMEX=1'";
        public const string ExcelConnection2007 = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='Excel 12.0;HDR=Yes;IMEX=1'";
        public const string FILTER_DWG_XLS = "图纸或Excel文件(*.dwg;*.xls;*.xlsx)|*.dwg;*.xls;*.xlsx";
        public const string FILTER_XLS = "Excel文件(*.xls;*.xlsx)|*.xls;*.xlsx";
    }
}
