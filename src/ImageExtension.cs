/*
 * Helpers for image sizing. GetFitSize scales a size to fit within a maximum width and height
 * while keeping its aspect ratio. RightSizeSave saves an image, first resizing it through
 * GetFitSize when it exceeds either limit.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Calnelio.PictureScanner
{
    /// <summary>
    /// 图片扩展类
    /// </summary>
    internal static class ImageExtension
    {
        /// <summary>
        /// 修正大小
        /// </summary>
        /// <param name="image"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static Image ResizeImage(this Image image, Size size)
        {
            // Returns a new scaled bitmap that the caller must dispose.
            return new Bitmap(image, size);
        }

        /// <summary>
        /// 是否图片大小超出最大值
        /// </summary>
        /// <param name="image"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <returns></returns>
        public static bool IsExceedMaxSize(this Image image, int maxWidth, int maxHeight)
        {
            // Exceeding either limit counts; a size equal to a limit does not.
            return image.Width > maxWidth || image.Height > maxHeight;
        }

        /// <summary>
        /// 获取符合范围的图片的大小
        /// </summary>
        /// <param name="size"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <returns></returns>
        public static Size GetFitSize(this Size size, int maxWidth, int maxHeight)
        {
            // Sizes already within both limits are returned unchanged and never enlarged.
            if (size.Width <= maxWidth && size.Height <= maxHeight)
            {
                return size;
            }

            // The aspect ratio of the limits decides which side is pinned. With the default height
            // limit of int.MaxValue the ratio is near zero, so the width branch is taken.
            var maxRatio = (double)maxWidth / maxHeight;
            // 比例偏横行图片
            if ((double)size.Width / size.Height > maxRatio)
            {
                // Example: 3840 by 2000 with limits 1920 by 1080 has a ratio of 1.92, above 1.78,
                // so multiple is 2 and the result is 1920 by 1000.
                var multiple = (double)size.Width / maxWidth;
                size.Width = maxWidth;
                // The cast truncates, so the scaled side rounds down.
                size.Height = (int)(size.Height / multiple);
            }
            // 纵向图片 或 比例在范围内
            else
            {
                var multiple = (double)size.Height / maxHeight;
                size.Width = (int)(size.Width / multiple);
                size.Height = maxHeight;
            }

            return size;
        }

        /// <summary>
        /// 保存剪切后的图片
        /// </summary>
        /// <param name="image"></param>
        /// <param name="filePath"></param>
        /// <param name="format"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <returns></returns>
        public static Size RightSizeSave(this Image image, string filePath, ImageFormat format, int maxWidth, int maxHeight)
        {
            // Returns the saved size; an image within the limits is saved as it is.
            if (!IsExceedMaxSize(image, maxWidth, maxHeight))
            {
                image.Save(filePath, format);
                return image.Size;
            }

            var newSize = GetFitSize(image.Size, maxWidth, maxHeight);
            using var resizeImage = ResizeImage(image, newSize);
            resizeImage.Save(filePath, format);
            return newSize;
        }
    }
}
