namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 任务的办理方向，值同 FlowService 的方向代码
    /// </summary>
    public enum TaskType
    {
        Dispatch = FlowService.c_direction_next,
        Return = FlowService.c_direction_previous
    }
}
