namespace Calnelio.PictureScanner
{
    /// <summary>
    /// 扫描类型
    /// </summary>
    internal static class ScannerType
    {
        /// <summary>
        /// PDF类型
        /// </summary>
        public static string[] Pdf { get; } = { ".pdf" };

        /// <summary>
        /// Excel类型
        /// </summary>
        public static string[] Excel { get; } = { ".xlsx", ".xls" };

        /// <summary>
        /// Ppt类型
        /// </summary>
        public static string[] Ppt { get; } = { ".ppt", ".pptx" };

        /// <summary>
        /// Word类型
        /// </summary>
        public static string[] Word { get; } = { ".docx", ".doc" };
    }
}
