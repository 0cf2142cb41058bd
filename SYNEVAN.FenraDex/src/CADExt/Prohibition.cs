namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// 禁止写入图纸的登记：系统配置 Prohibition 为 1 时，插件不在图纸中生成文字
    /// </summary>
    public static class Prohibition
    {
        public static bool Register()
        {
            return BIMConfig.GetBIMValue("Prohibition") == "1";
        }
    }
}
