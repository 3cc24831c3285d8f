/*
 * Entry points for callers. CreatePictureScanner picks a scanner class by file extension and
 * copies optional settings into it. TryScanImageAsync validates the arguments and paths, then
 * delegates to the scanner.
 */
using Calnelio.PictureScanner.Converters;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calnelio.PictureScanner
{
    /// <summary>
    /// 图片解析器生成工厂
    /// </summary>
    public static class ScannerFactory
    {
        /// <summary>
        /// 尝试解析图片
        /// </summary>
        /// <param name="scanner"></param>
        /// <param name="parameter"></param>
        /// <param name="token"></param>
        /// <param name="logAction"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="FileNotFoundException"></exception>
        /// <exception cref="DirectoryNotFoundException"></exception>
        public static async Task<ImageScanResult> TryScanImageAsync(IPictureScanner scanner, ScannerParameter parameter, 
                                                                    CancellationToken token, Action<Exception> logAction)
        {
            if (scanner == null)
                throw new ArgumentNullException(nameof(scanner));
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));
            // These checks throw, unlike the scanner, which returns FileNotFound or FolderNotFound
            // codes. The messages come from those codes' EnumTag texts.
            if (!File.Exists(parameter.SourcePath))
                throw new FileNotFoundException(ActuatingCode.FileNotFound.GetCustomAttribute<EnumTagAttribute>()?.Description, parameter.SourcePath);
            if (!Directory.Exists(parameter.TargetFolder))
                throw new DirectoryNotFoundException(ActuatingCode.FolderNotFound.GetCustomAttribute<EnumTagAttribute>()?.Description + " : " + parameter.TargetFolder);
            // The scanner repeats the folder and file checks and also checks extension and size.
            return await scanner.ConvertToImagesAsync(parameter, token, logAction);
        }

        /// <summary>
        /// 构建解析器
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <param name="service"></param>
        /// <returns></returns>
        public static IPictureScanner CreatePictureScanner(string fileExtension, ConverterService service = null)
        {
            IPictureScanner scanner = null;
            // Array Contains compares exactly and case-sensitively, so ".PDF" or "pdf" matches no
            // list and null is returned.
            if (ScannerType.Word.Contains(fileExtension))
            {
                scanner = new WordPictureScanner();
            }
            if (ScannerType.Pdf.Contains(fileExtension))
            {
                scanner = new PdfPictureScanner();
            }
            if (ScannerType.Excel.Contains(fileExtension))
            {
                scanner = new ExcelPictureScanner();
            }
            // The four extension lists share no entry, so at most one branch assigns.
            if (ScannerType.Ppt.Contains(fileExtension))
            {
                scanner = new PptPictureScanner();
            }

            // Without a service, the scanner keeps its defaults: width 1920, height int.MaxValue,
            // JPEG, .jpg.
            if (service == null || scanner == null)
            {
                return scanner;
            }

            // The values are copied into the scanner's own Service, so later changes to the passed
            // object do not reach it.
            scanner.Service.Format = service.Format;
            scanner.Service.ImageExtension = service.ImageExtension;
            scanner.Service.MaxWidth = service.MaxWidth;
            scanner.Service.MaxHeight = service.MaxHeight;
            return scanner;
        }
    }
}
