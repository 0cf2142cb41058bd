/*
 * Project roles with Chinese member names; their values run 0 upward in declaration order.
 */
namespace SYNEVAN.FenraDex
{
    public enum BIMRole
    {
        专业设计协助,
        专业设计总负责,
        专业设计负责,
        子项设计总负责,
        子项设计负责,
        审核人员,
        工种设计负责,
        校核人员,
        流程成员,
        流程负责,
        设计人员
    }
}
