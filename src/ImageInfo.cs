namespace Calnelio.PictureScanner
{
    /// <summary>
    /// 图片参数信息
    /// </summary>
    public class ImageInfo
    {
        /// <inheritdoc />
        public ImageInfo(string filePath, double width, double height)
        {
            // Width and Height are the requested render or export size, not read back from the
            // saved file, so they can differ from its pixels.
            Width = width;
            Height = height;
            FilePath = filePath;
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// 图片宽
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// 图片高
        /// </summary>
        public double Height { get; }
    }
}
