namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 参数的方向（同 EZBlobService 的 Core.Direction）。Input 为 0，未设置的参数即为输入参数。
    /// </summary>
    public enum Direction
    {
        Input,
        Output
    }
}
