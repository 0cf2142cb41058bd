/*
 * Spells a number string in Chinese numerals, either in plain lowercase form with 负 for negatives
 * and 点 before the fraction digits, or in uppercase currency form with 圆, 角, 分 and 整. Convert
 * first validates the value, then strips one sign or dollar marker, then spells the integer and
 * fraction parts separately into one StringBuilder. The integer speller writes every digit with
 * its positional unit and then collapses zero runs, using the tables filled in by the static
 * constructor.
 */
using System;
using SYNEVAN;

namespace SYNEVAN.FenraDex
{
    public static class DigitHelper
    {
        private static char[] gs_numberCHSList1;
        private static char[] gs_unitCHSList1;
        private static char[] gs_numberCHSList2;
        private static char[] gs_unitCHSList2;
        private static char[] gs_subUnitCHSList;

        /// <summary>
        /// On a failed check a message box has already been shown and the result is an empty
        /// string; the head step must run before the digit step so the sign is gone when the parts
        /// are split.
        /// </summary>
        public static string Convert(string strDigit, bool bToRMB)
        {
            if (_checkNumberData(ref strDigit, bToRMB))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                _beginForHead(ref sb, ref strDigit, bToRMB);
                _beginForDigit(ref sb, ref strDigit, bToRMB);
                return sb.ToString();
            }
            else
            {
                return "";
            }
        }

        private static void _beginForDigit(ref System.Text.StringBuilder sb, ref string strDigit, bool bToRMB)
        {
            int pointIndex;
            // Without a point the currency form ends in 圆整, so "12" gives 壹拾贰圆整.
            if (-1 == (pointIndex = strDigit.IndexOf('.')))
            {
                sb.Append(_convertInt(strDigit, bToRMB));
                if (bToRMB)
                {
                    sb.Append("圆整");
                }
            }
            else
            {
                // For ".5" the plain form writes 零 for the missing integer part (零点五), while the
                // currency form writes nothing and yields 伍角.
                if (0 == pointIndex)
                {
                    if (!bToRMB)
                    {
                        sb.Append('零');
                    }
                }
                else
                {
                    sb.Append(_convertInt(strDigit.Substring(0, pointIndex), bToRMB));
                }
                // When the point is the last character, as in "12.", there are no fraction digits
                // and only the currency form adds 整.
                if ((strDigit.Length - 1) != pointIndex)
                {
                    if (bToRMB)
                    {
                        if (0 != pointIndex)
                        {
                            if (1 == sb.Length && "¥" == sb.ToString())
                            {
                                sb.Remove(0, 1);
                            }
                            else
                            {
                                sb.Append('圆');
                            }
                        }
                    }
                    else
                    {
                        sb.Append('点');
                    }
                    string s = (_convertDecimal(strDigit.Substring(pointIndex + 1), bToRMB));
                    if (s.Length != 0)
                    {
                        if (bToRMB && 0 == sb.Length && "压" == s.Substring(0, 1))
                        {
                            sb.Append(s.Substring(1));
                        }
                        else
                        {
                            sb.Append(s);
                        }
                    }
                    // An all-zero amount such as ".00" leaves sb empty and becomes 零圆整; one whose
                    // fraction vanished, as in "5.00" giving 伍圆, gets 整 after the 圆.
                    if (bToRMB)
                    {
                        if (0 == sb.Length)
                        {
                            sb.Append("零圆整");
                        }
                        else if ("圆" == sb.ToString().Substring(sb.Length - 1, 1))
                        {
                            sb.Append('整');
                        }
                    }
                }
                else if (bToRMB)
                {
                    sb.Append("整");
                }
            }
        }

        /// <summary>
        /// Only FormatException is caught, so a null string throws ArgumentNullException out of
        /// Convert. Both forms accept magnitudes below 10^16, which caps the integer part at 16
        /// digits and keeps _convertInt within its unit cases; the currency form also rejects
        /// negatives.
        /// </summary>
        private static bool _checkNumberData(ref string strDigit, bool bToRMB)
        {
            bool bSuccess = false;
            decimal dec = new decimal(0);
            try
            {
                dec = decimal.Parse(strDigit);
                bSuccess = true;
            }
            catch (System.FormatException)
            {
                System.Windows.Forms.MessageBox.Show("请输入数字", "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                bSuccess = false;
                return bSuccess;
            }
            if (bToRMB)
            {
                if (dec >= (decimal)10000000000000000)
                {
                    System.Windows.Forms.MessageBox.Show("请输入001%999万亿间的数！", "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    bSuccess = false;
                }
                else if (dec < 0)
                {
                    System.Windows.Forms.MessageBox.Show("不能转换负数！", "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    bSuccess = false;
                }
            }
            else
            {
                if (dec <= (decimal)-10000000000000000 || dec >= (decimal)10000000000000000)
                {
                    System.Windows.Forms.MessageBox.Show("请输入001%999万亿间的数！", "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    bSuccess = false;
                }
                else
                {
                    bSuccess = true;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// At most one marker is removed, tested as leading $, leading -, trailing $, trailing -; a
        /// minus adds 负 only in the plain form.
        /// </summary>
        private static void _beginForHead(ref System.Text.StringBuilder sb, ref string strDigit, bool bToRMB)
        {
            if ("$" == strDigit.Substring(0, 1))
            {
                strDigit = strDigit.Substring(1);
            }
            else if ("-" == strDigit.Substring(0, 1))
            {
                if (!bToRMB)
                {
                    sb.Append('负');
                }
                strDigit = strDigit.Substring(1);
            }
            else if ("$" == strDigit.Substring(strDigit.Length - 1, 1))
            {
                strDigit = strDigit.Substring(0, strDigit.Length - 1);
            }
            else if ("-" == strDigit.Substring(strDigit.Length - 1, 1))
            {
                if (!bToRMB)
                {
                    sb.Append('负');
                }
                strDigit = strDigit.Substring(0, strDigit.Length - 1);
            }
        }

        /// <summary>
        /// NumberStyles.Number lets Int64.Parse drop group separators and leading zeros, so "007"
        /// is spelled as 7.
        /// </summary>
        private static string _convertInt(string sourceDigit, bool bCHS)
        {
            char[] chars = System.Int64.Parse(sourceDigit, System.Globalization.NumberStyles.Number).ToString().ToCharArray();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int len = chars.Length - 1;
            char[] number = (bCHS ? gs_numberCHSList2 : gs_numberCHSList1);
            char[] unit = (bCHS ? gs_unitCHSList2 : gs_unitCHSList1);
            int i = 0;
            // Each digit but the last gets the unit for len, the number of digits after it: len %
            // 4 of 1 to 3 gives 十, 百, 千; len 4 or 12 gives 万 and len 8 gives 亿. For "1005" this
            // builds 一千零百零十.
            for (i = 0; i < (chars.Length - 1); i++)
            {
                sb.Append(number[chars[i] - 48]);
                if (0 == (len % 4))
                {
                    if (4 == len || 12 == len)
                    {
                        sb.Append(unit[3]);
                    }
                    else if (8 == len)
                    {
                        sb.Append(unit[4]);
                    }
                }
                else
                {
                    sb.Append(unit[(len % 4) - 1]);
                }
                len--;
            }
            // A zero last digit is left out unless it is the only digit, so "0" still gives 零 and
            // "1005" adds 五.
            if ('0' != chars[chars.Length - 1] || 1 == chars.Length)
            {
                sb.Append(number[chars[i] - 48]);
            }
            // Steps over digit-unit pairs: a run of 零 pairs becomes one 零 if text follows and
            // disappears at the end, while a 零 on 万 or 亿 loses only the digit. So 一千零百零十五 becomes
            // 一千零五 and 一十零万零千零百零十 (100000) becomes 一十万.
            for (i = 0; i < sb.Length; )
            {
                int j = 0;
                bool bHaveDigit = false;
                for (j = i; j < (sb.Length - 1) && ("零" == sb.ToString().Substring(j, 1)); j = j + 2)
                {
                    string unitname = sb.ToString().Substring(j + 1, 1);
                    if (unit[3].ToString() == unitname || unit[4].ToString() == unitname)
                    {
                        bHaveDigit = true;
                        break;
                    }
                }
                if (j != i)
                {
                    sb = sb.Remove(i, j - i);
                    if (i <= sb.Length - 1 && !bHaveDigit)
                    {
                        sb = sb.Insert(i, '零');
                        i++;
                    }
                }
                if (bHaveDigit)
                {
                    sb = sb.Remove(i, 1);
                    i = i + 1;
                }
                else
                    i = i + 2;
            }
            // An all-zero 万 group leaves 亿万 side by side; it shrinks to 亿, with 零 inserted before
            // a following non-zero digit, e.g. 100001000 gives 一亿零一千.
            string unitMutrilLanguage = unit[4].ToString() + unit[3].ToString();
            int iPos = sb.ToString().IndexOf(unitMutrilLanguage);
            if (-1 != iPos)
            {
                if ((sb.Length - 2) != iPos && (((iPos + 2) < sb.Length)) && ("零" != sb.ToString().Substring(iPos + 2, 1)))
                {
                    sb = sb.Replace(unitMutrilLanguage, unit[4].ToString(), iPos, 2);
                    sb = sb.Insert(iPos + 1, "零");
                }
                else
                {
                    sb = sb.Replace(unitMutrilLanguage, unit[4].ToString(), iPos, 2);
                }
            }
            // In the plain form a leading 一十 becomes 十, so 12 reads 十二.
            if (!bCHS)
            {
                if (sb.Length > 1 && "一十" == sb.ToString().Substring(0, 2))
                {
                    sb = sb.Remove(0, 1);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The currency form reads only the first two fraction digits, as 角 and 分, truncating the
        /// rest, and drops zeros: "50" gives 伍角, "05" gives 零伍分, "00" gives an empty string. The
        /// plain form maps each digit with no units.
        /// </summary>
        private static string _convertDecimal(string sourceDigit, bool bCHS)
        {
            char[] chars = sourceDigit.ToCharArray();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (bCHS)
            {
                int iChars = 0;
                for (iChars = 0; iChars < System.Math.Min(2, chars.Length); iChars++)
                {
                    sb.Append(gs_numberCHSList2[(chars[iChars] - 48)]);
                    sb.Append((gs_subUnitCHSList[iChars]));
                }
                if ("零" == sb.ToString().Substring(sb.Length - 2, 1))
                {
                    sb.Remove(sb.Length - 2, 2);
                }
                if (sb.Length > 0 && "零" == sb.ToString().Substring(0, 1))
                {
                    if (2 == sb.Length)
                    {
                        sb.Remove(0, 2);
                    }
                    else
                    {
                        sb.Remove(1, 1);
                    }
                }
            }
            else
            {
                for (int iChars = 0; iChars < chars.Length; iChars++)
                {
                    sb.Append((gs_numberCHSList1[(chars[iChars] - 48)]));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Index i of each digit table is the numeral for i, and _convertInt relies on 万 at unit
        /// index 3 and 亿 at index 4.
        /// </summary>
        static DigitHelper()
        {
            //数字转换
            gs_numberCHSList1 = new char[] { '零', '一', '二', '三', '四', '五', '六', '七', '八', '九' };
            gs_unitCHSList1 = new char[] { '十', '百', '千', '万', '亿' };
            //数字转换
            gs_numberCHSList2 = new char[] { '零', '壹', '贰', '叁', '肆', '伍', '陆', '柒', '捌', '玖' };
            gs_unitCHSList2 = new char[] { '拾', '佰', '仟', '萬', '億' };
            gs_subUnitCHSList = new char[] { '角', '分' };
        }
    }
}
