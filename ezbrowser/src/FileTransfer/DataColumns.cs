namespace FileTransfer
{
    /// <summary>
    /// 上传失败文件表(FrmUpErrorFiles)的列名
    /// </summary>
    public static class DataColumns
    {
        /// <summary>
        /// 本地文件路径
        /// </summary>
        public const string filepath = "filepath";
        /// <summary>
        /// 上传参数
        /// </summary>
        public const string upload_ps = "upload_ps";
        /// <summary>
        /// 重新上传成功后的上传结果(ezbrowser_upload_files 按 "file_uploadinfo" 读取)
        /// </summary>
        public const string new_upload_ps = "file_uploadinfo";
    }
}
