/*
 * String constants rather than an enum, each valued as its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class FlowOperateTypeEnum
    {
        public const string Broadcast = "Broadcast";
        public const string TransactFinal = "TransactFinal";
    }
}
