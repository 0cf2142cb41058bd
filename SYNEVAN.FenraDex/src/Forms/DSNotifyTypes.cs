/*
 * Lists notification states in declared order, from NotSent (0) to Approved (3).
 */
namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 数据通知的状态
    /// </summary>
    public enum DSNotifyTypes
    {
        NotSent,
        Sent,
        Approving,
        Approved
    }
}
