/*
 * Replaces the global parameters @userid, @orguid and @prjguid with quoted SQL literals taken from
 * the current session, so the statement needs no bound parameters. Each value passes through
 * Quote, which builds a literal that also works as a Regex replacement.
 */
using System.Text.RegularExpressions;

namespace SYNEVAN.FenraDex.Forms
{
    public static class SqlExecutor
    {
        /// <summary>
        /// 把语句中的全局参数 @userid、@orguid、@prjguid 换成当前用户、组织、项目的值（文字形式）
        /// </summary>
        public static string FillParams(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            // \b stops matches inside longer names such as @useridx. Matching ignores case, so
            // @UserID is replaced too.
            sql = Regex.Replace(sql, @"@userid\b", Quote(WebService.s_UserID), RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"@orguid\b", Quote(WebService.s_Orguid), RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"@prjguid\b", Quote(ProjectMenu.CurrentNavGuid), RegexOptions.IgnoreCase);
            return sql;
        }

        private static string Quote(string value)
        {
            // Null becomes a bare null. Otherwise single quotes are doubled for SQL, and $ is
            // doubled because Regex.Replace reads $ as a substitution marker, e.g. O'Hare$ is
            // built as 'O''Hare$$' and inserted as 'O''Hare$'.
            return value == null ? "null" : "'" + value.Replace("'", "''").Replace("$", "$$") + "'";
        }
    }
}
