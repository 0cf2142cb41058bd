/*
 * Plain holder of three flags, each false until a caller sets it.
 */
namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 数据权限：可否新增、修改、删除
    /// </summary>
    public class PermissionInfo
    {
        public bool AddEnabled { get; set; }
        public bool ModifyEnabled { get; set; }
        public bool DeleteEnabled { get; set; }
    }
}
