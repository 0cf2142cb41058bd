/*
 * Font keys in lower case, each paired with a .shx file name.
 */
namespace SYNEVAN.FenraDex.CADExt.EntityService
{
    /// <summary>
    /// 常用字体：字样名（小写）与字体文件名
    /// </summary>
    public static class GeneralConstDefine
    {
        public const string FONT_HZTXT_KEY = "hztxt";
        public const string FONT_HZTXT_KEY_FILENAME = "hztxt.shx";
        /// <summary>
        /// Both xch and xchs are keys that go with the single file xch.shx.
        /// </summary>
        public const string FONT_XCH_KEY = "xch";
        public const string FONT_XCH_KEY2 = "xchs";
        public const string FONT_XCH_KEY_FILENAME = "xch.shx";
        public const string FONT_DIMM_KEY = "dimm";
        public const string FONT_DIMM_KEY_FILENAME = "dimm.shx";
        public const string FONT_DIMM_KEY_FILENAME2 = "dimm.shx";
    }
}
