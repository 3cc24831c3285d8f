namespace Calnelio.PictureScanner
{
    /// <summary>
    /// 扫描参数
    /// </summary>
    public class ScannerParameter
    {
        /// <summary>
        /// 原始文件
        /// </summary>
        public string SourcePath { get; set; }

        /// <summary>
        /// 目标文件夹
        /// </summary>
        public string TargetFolder { get; set; }

        /// <summary>
        /// 目标文件名前缀
        /// </summary>
        public string TargetFilePrefix { get; set; }
    }
}
