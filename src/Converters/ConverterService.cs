using System.Drawing.Imaging;

namespace Calnelio.PictureScanner.Converters
{
    /// <summary>
    /// 解析服务配置
    /// </summary>
    public class ConverterService
    {
        /// <summary>
        /// 最大宽度
        /// </summary>
        public int MaxWidth { get; set; } = 1920;

        /// <summary>
        /// 最大值高度
        /// </summary>
        public int MaxHeight { get; set; } = int.MaxValue;

        /// <summary>
        /// Image format
        /// </summary>
        public ImageFormat Format { get; set; } = ImageFormat.Jpeg;

        /// <summary>
        /// 后缀，.jpg
        /// </summary>
        public string ImageExtension { get; set; } = ".jpg";
    }
}
