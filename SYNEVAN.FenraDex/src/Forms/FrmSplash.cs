using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 启动画面；设计栏模块ID由此给出
    /// </summary>
    public class FrmSplash : BaseForm
    {
        /// <summary>
        /// 设计栏模块ID（未设置时项目初始化信息为空）
        /// </summary>
        public static string s_ModuleID_DesignBar;
    }
}
