namespace Calnelio.PictureScanner
{
    /// <summary>
    /// CustomTexts
    /// </summary>
    internal static class CustomTexts
    {
        /// <summary>
        /// 密码标识
        /// </summary>
        public const string PasswordMark = "::PASSWORD::";

        /// <summary>
        /// PDF后缀
        /// </summary>
        public const string PdfExtension = ".pdf";
    }
}
