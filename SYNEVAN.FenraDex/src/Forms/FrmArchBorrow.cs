using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 档案借阅申请单（借阅模式1，与模式2使用同一窗口）
    /// </summary>
    public class FrmArchBorrow : FrmArchBorrow2
    {
    }
}
