/*
 * Lists server database kinds: SQLSERVER is 0, and Oracle is an alias equal to ORACLE, which is 1.
 */
namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 服务器数据库的种类
    /// </summary>
    public enum DatabaseType
    {
        SQLSERVER,
        ORACLE,
        Oracle = ORACLE
    }
}
