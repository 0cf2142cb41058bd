/*
 * Maps fixed keys to the fixed interface texts of the flow windows.
 */
using System.Collections.Generic;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 流程窗口的界面文字，按键取值；没有的键返回键本身。
    /// </summary>
    public static class FrameUtilLangRes
    {
        private static readonly Dictionary<string, string> s_Texts = new Dictionary<string, string>
        {
            { "label7_text", "输入关键字过滤" },
            { "page1_Params_UseOperate", "办理" },
            { "page1_Message_NoType", "未知的流程类型：" },
            { "Form1_Text", "没有找到符合条件的流程。" },
            { "ColSectionSteelForm_Statement_SureDelete", "确定要撤回选中的流程吗？" },
            { "EZWorkflowBox_ManageFormSteal_Message_CancelFail", "撤回失败：" },
            { "EZWorkflowBox_Message_ReturnFail", "退回失败：" },
        };

        public static string GetLangResValueThis(string key)
        {
            string text;
            // The lookup is case-sensitive, so "Form1_text" misses and comes back unchanged. A
            // null key makes TryGetValue throw instead of being echoed.
            return s_Texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
