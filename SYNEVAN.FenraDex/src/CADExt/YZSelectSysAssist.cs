/*
 * A fixed two-entry table backs GetDynamicStr, so only Jig_Prompt_belt and
 * close_continuous_selPointInsert yield prompt texts.
 */
using System.Collections.Generic;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// 插入图块时命令行的提示文字，按键取值；没有的键返回键本身。
    /// </summary>
    public static class YZSelectSysAssist
    {
        private static readonly Dictionary<string, string> s_Texts = new Dictionary<string, string>
        {
            { "Jig_Prompt_belt", "\n指定插入点:" },
            { "close_continuous_selPointInsert", "[按 ESC 结束连续插入]" },
        };

        public static string GetDynamicStr(string key)
        {
            string text;
            // A key not in the table, such as "Foo", comes back as "Foo"; a null key throws from
            // TryGetValue.
            return s_Texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
