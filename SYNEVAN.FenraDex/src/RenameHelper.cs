/*
 * Builds a new file name from a rename rule kept as a JSON-serialized DataTable whose rows are
 * read in order. CreateNewName finds the rule's JSON by rule number and hands it, with the name,
 * to GetRenameFile. GetRenameFile locates literal pieces in the name, sizes cut-marker rows from
 * their neighbours, rewrites value rows and joins the spans by start position. A lookup miss or an
 * unmatched piece returns the input name unchanged. ConvertRenameRuleItems prepares a rule table
 * with the same three integer working columns.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex
{
    public static class RenameHelper
    {
        /// <summary>
        /// 把重命名规则表数据，转成DataTable/重命名规则表表头，重新命名规则索引列，重命名后名称列
        /// </summary>
        /// <param name="ruleJSON">切分字符串规则数据</param>
        /// <returns>切分字符串规则数据表</returns>
        internal static DataTable ConvertRenameRuleItems(string ruleJSON)
        {
            DataTable renameRule = null;

            #region 重置重命名规则表数据，添加规则编号
            // Empty text or the literal null gives a fresh table holding only the three working
            // columns added below.
            if (string.IsNullOrEmpty(ruleJSON) || ruleJSON == "null")
            {
                renameRule = new DataTable();
            }
            else
            {
                renameRule = JsonUtil.DeserializeObject<DataTable>(ruleJSON);
            }

            // Columns are added only when absent, so values already in the JSON are kept.
            if (!renameRule.Columns.Contains("切取起始位置"))
            {
                renameRule.Columns.Add("切取起始位置", typeof(int));
            }
            if (!renameRule.Columns.Contains("是否已被切取"))
            {
                renameRule.Columns.Add("是否已被切取", typeof(int));
            }
            if (!renameRule.Columns.Contains("切取长度"))
            {
                renameRule.Columns.Add("切取长度", typeof(int));
            }
            #endregion
            return renameRule;
        }
        /// <summary>
        /// 创建新名称
        /// </summary>
        /// <param name="dsRules">重命名规则数据表</param>
        /// <param name="ruleid">规则ID</param>
        /// <param name="fileName">文件名称</param>
        /// <returns></returns>
        internal static string CreateNewName(DataSet dsRules, int ruleid, string fileName)
        {
            if (ruleid < 0 || dsRules == null)
                return fileName;

            // Only the first table is searched, and the first row matching the id supplies the
            // rule JSON.
            DataRow[] arrdr = dsRules.Tables[0].Select("规则编号=" + ruleid.ToString());
            if (arrdr.Length == 0)
                return fileName;

            return GetRenameFile(arrdr[0]["规则json"].ToString(), fileName);
        }
        /// <summary>
        /// 获取重命名字符
        /// </summary>
        /// <param name="ruleJSON">重命名规则JSON</param>
        /// <param name="fileName">文件名称</param>
        /// <returns></returns>
        internal static string GetRenameFile(string ruleJSON, string fileName)
        {
            if (string.IsNullOrEmpty(ruleJSON) || ruleJSON == "null")
                return fileName;

            var renameRule = JsonUtil.DeserializeObject<DataTable>(ruleJSON);
            if (renameRule == null || renameRule.Rows.Count == 0)
                return fileName;

            // Only the bare name is rewritten. The extension with its dot is appended again, and a
            // directory in the input is dropped.
            string sExt = Path.GetExtension(fileName);//获取文件扩展名（含小点）
            // 需要更改名称的部分
            string workName = Path.GetFileNameWithoutExtension(fileName);

            #region 获取切取原名称的起始位置，并修改切取符后边的起始位置
            if (!renameRule.Columns.Contains("切取起始位置")) renameRule.Columns.Add("切取起始位置", typeof(int));
            if (!renameRule.Columns.Contains("是否已被切取")) renameRule.Columns.Add("是否已被切取", typeof(int));
            if (!renameRule.Columns.Contains("切取长度")) renameRule.Columns.Add("切取长度", typeof(int));

            // intIndex is the search cursor, so each piece must occur after the previous one and
            // pieces match left to right.
            var intIndex = 0;
            foreach (DataRow row in renameRule.Rows)
            {
                var srule = row["名称规则"].ToString().Trim();
                if (srule == "命令设置" || srule == "切取符")
                    continue;

                // A 剩余字符 row records the cursor as its start but no length, so the later output
                // loops skip it.
                if (srule == "剩余字符")
                {
                    if (intIndex >= workName.Length)
                        break;

                    row["切取起始位置"] = intIndex;
                    row["是否已被切取"] = 1;
                    continue;
                }

                // Other rule text is matched literally, ignoring case. Example: in AB-123-CD with
                // pieces AB and CD, AB is found at 0 with length 2 and CD at 7, and the cursor
                // reaching 9, the name length, ends the loop.
                int intexIndex = workName.ToLower().IndexOf(srule.ToLower(), intIndex); //查找符合的
                if (intexIndex >= 0)//判断是否找到
                {
                    row["切取起始位置"] = intexIndex;
                    row["切取长度"] = srule.Length;
                    intIndex = intexIndex + srule.Length; //重置位置

                    if (intIndex >= workName.Length)
                        break;

                    continue;
                }

                // One unmatched piece cancels the whole rename.
                return fileName;
            }

            //补全切取符切取的起始位置
            foreach (DataRow row in renameRule.Rows)
            {
                var RowIndex = renameRule.Rows.IndexOf(row);
                var srule = row["名称规则"].ToString().Trim();
                if (srule != "切取符")
                    continue;
                //处于第一行时，无法求出头一个的起始位置，只能通过第二个行的起始位置-切取符长度得出
                if (RowIndex == 0)
                {
                    // A first-row marker spans from 0 to the next row's start; when it is the only
                    // row it cannot be sized.
                    if ((RowIndex + 1) < renameRule.Rows.Count)
                    {
                        var row2 = renameRule.Rows[RowIndex + 1];
                        row["切取起始位置"] = 0;
                        row["切取长度"] = Convert.ToInt32(row2["切取起始位置"]);
                        continue;
                    }

                    return fileName;
                }

                //处于结尾行且没被处理，依据找到的切取位置和工作文件名求起始位置
                if (RowIndex == renameRule.Rows.Count - 1)
                {
                    // A last-row marker runs from the end of the previous row's span to the end of
                    // the name.
                    if ((RowIndex - 1) >= 0)
                    {
                        var row1 = renameRule.Rows[RowIndex - 1];

                        row["切取起始位置"] = Convert.ToInt32(row1["切取起始位置"]) + Convert.ToInt32(row1["切取长度"]);
                        row["切取长度"] = workName.Length - Convert.ToInt32(row["切取起始位置"]);
                        continue;
                    }

                    return fileName;
                }

                //如果上一行处理完成，当前行依据上一行处理，无则根据下一行处理
                var preRow = renameRule.Rows[RowIndex - 1];
                var nextRow = renameRule.Rows[RowIndex + 1];

                // A middle marker fills the gap between spans: with rules AB, cut marker, CD it
                // starts at 0+2=2 with length 7-2=5, covering -123-.
                row["切取起始位置"] = Convert.ToInt32(preRow["切取起始位置"]) + Convert.ToInt32(preRow["切取长度"]);
                row["切取长度"] = Convert.ToInt32(nextRow["切取起始位置"]) - Convert.ToInt32(row["切取起始位置"]);
            }

            //处理叠加字符
            intIndex = -1;
            // intIndex becomes the first span's start and lastIndex the furthest span end. Text
            // before and after them is kept as prefix and suffix.
            int lastIndex = -1;
            string preStr = string.Empty;
            string nextStr = string.Empty;
            foreach (DataRow row in renameRule.Rows)
            {
                if (row["切取起始位置"] == DBNull.Value)
                    continue;

                //计算出每一行要切取原名称的实际长度，补充对切取符添加的切取长度只切取切取符的情况
                int curIndex = Convert.ToInt32(row["切取起始位置"]);
                int curLng = row["切取长度"] == DBNull.Value ? 0 : Convert.ToInt32(row["切取长度"]);
                // Rows without a length add nothing to the range or the output.
                if (curLng == 0)
                    continue;

                if (intIndex == -1)
                {
                    intIndex = curIndex;
                }
                lastIndex = Math.Max(lastIndex, curIndex + curLng);

                // 当规则是取值的时候，根据工作文件名应用规则
                var sRule = row["名称规则"].ToString().Trim();
                // A 取值 row is replaced by the slice it covers. Numeric slices are parsed first, so
                // 007 reaches DigitHelper.Convert as 7.
                if (sRule == "取值")
                {
                    long value = 0;
                    var sCutStr = workName.Substring(curIndex, curLng);
                    if (long.TryParse(sCutStr, out value))//如果是数字
                    {
                        row["名称规则"] = DigitHelper.Convert(value.ToString(), false);//如果是数字，就进行数字转换
                    }
                    else
                    {
                        row["名称规则"] = sCutStr;//如果是字符，正常输出
                    }
                }
                else
                {
                    row["名称规则"] = sRule;
                }
            }

            // 如果有切取出来的字符，就进行截取并输出到结果字符串中
            if (intIndex > 0)
            {
                preStr = workName.Substring(0, intIndex);
            }

            // 如果有留下的字符，就输出来
            if (lastIndex > 0 && lastIndex < workName.Length)
            {
                nextStr = workName.Substring(lastIndex);
            }

            // 排序切出来的字符
            var strBuilder = new StringBuilder();
            // Sorting by start puts the emitted pieces back in name order whatever the rule's row
            // order.
            renameRule.DefaultView.Sort = "切取起始位置 asc";
            foreach (DataRowView row in renameRule.DefaultView)
            {
                if (row["切取起始位置"] == DBNull.Value || row["切取长度"] == DBNull.Value || Convert.ToInt32(row["切取长度"]) == 0)
                    continue;
                strBuilder.Append(row["名称规则"].ToString());
            }
            #endregion

            // 返回结果
            return preStr + strBuilder.ToString() + nextStr + sExt;
        }
    }
}
