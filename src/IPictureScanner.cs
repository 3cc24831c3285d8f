using Calnelio.PictureScanner.Converters;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calnelio.PictureScanner
{
    /// <summary>
    /// 图片扫描器
    /// </summary>
    public interface IPictureScanner
    {
        /// <summary>
        /// 解析服务
        /// </summary>
        ConverterService Service { get; }

        /// <summary>
        /// 转换为图片
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="token"></param>
        /// <param name="logAction"></param>
        /// <returns></returns>
        Task<ImageScanResult> ConvertToImagesAsync(ScannerParameter parameter, CancellationToken token, Action<Exception> logAction);
    }
}
