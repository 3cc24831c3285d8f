/*
 * Scan outcome: a status code, the images produced, and a message that defaults to the code's
 * EnumTag text.
 */
using System.Collections.Generic;

namespace Calnelio.PictureScanner
{
    /// <summary>
    /// 扫描结果
    /// </summary>
    public class ImageScanResult
    {
        /// <inheritdoc />
        public ImageScanResult(ActuatingCode code, string message = null)
        {
            Images = new List<ImageInfo>();
            Code = code;
            // Only a null message falls back to the tag text; an empty string is kept, and a code
            // with no tag gives null.
            Message = message ?? code.GetCustomAttribute<EnumTagAttribute>()?.Description;
        }

        /// <inheritdoc />
        public ImageScanResult(ActuatingCode code, IList<ImageInfo> images, string message = null)
        {
            // A null list becomes empty; a given list is stored as it is, not copied.
            Images = images ?? new List<ImageInfo>();
            Code = code;
            Message = message ?? code.GetCustomAttribute<EnumTagAttribute>()?.Description;
        }

        /// <summary>
        /// 图片列表
        /// </summary>
        public IList<ImageInfo> Images { get; }

        /// <summary>
        /// 状态码
        /// </summary>
        public ActuatingCode Code { get; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; }
    }
}
