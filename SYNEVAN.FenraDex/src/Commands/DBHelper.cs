/*
 * Checks whether the database can be reached by deferring to the CAD login check and passing true
 * as its argument.
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class DBHelper
    {
        /// <summary>
        /// 数据库经文档服务器访问：已登录服务器即可连接，未登录时提示
        /// </summary>
        public static bool CheckDatabaseConnection()
        {
            return SYNEVAN.FenraDex.CADExt.CadApp.CheckIsLogined(true);
        }
    }
}
