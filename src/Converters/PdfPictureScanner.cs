/*
 * Renders each page of a PDF with PdfiumViewer to an image file in the target folder and returns
 * the paths and sizes. ConvertToImages turns any load, render or save failure into a
 * PdfComException result. The Word and Excel scanners call this scanner for their temporary PDFs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using PdfiumViewer;

namespace Calnelio.PictureScanner.Converters
{
    /// <summary>
    /// Pdf扫描解析器
    /// </summary>
    public class PdfPictureScanner : PictureScanner
    {
        /// <inheritdoc />
        protected override string[] FileTypes { get; } = ScannerType.Pdf;

        /// <inheritdoc />
        protected override ImageScanResult ConvertToImages(ScannerParameter parameter, CancellationToken token, Action<Exception> logAction)
        {
            IList<ImageInfo> images = new List<ImageInfo>();
            try
            {
                // A file that can't be loaded, or a page that can't be rendered or saved, fails
                // here.
                images = GetImages(parameter);
            }
            catch (Exception ex)
            {
                // images is still the empty list, since the assignment never completed, so pages
                // already saved are not reported.
                logAction?.Invoke(ex);
                return new ImageScanResult(ActuatingCode.PdfComException, images, ex.Message);
            }

            return new ImageScanResult(ActuatingCode.Success, images);
        }

        private IList<ImageInfo> GetImages(ScannerParameter parameter, float dpiX = 96, float dpiY = 96)
        {
            var imageInfos = new List<ImageInfo>();
            using var document = PdfDocument.Load(parameter.SourcePath);
            var preSize = new SizeF();
            var pageSizes = document.PageSizes;
            for (var i = 0; i < document.PageCount; i++)
            {
                // Pages are numbered from 0: prefix "doc_" with the default extension gives
                // doc_0.jpg, doc_1.jpg.
                var imagePath = Path.Combine(parameter.TargetFolder, $"{parameter.TargetFilePrefix}{i}{Service.ImageExtension}");
                if (i < pageSizes.Count)
                {
                    // The cast comes before the multiplication, so point sizes are truncated and
                    // then scaled by 100. An A4 page of 595.28 by 841.89 becomes 59500 by 84100,
                    // which fits to 1920 by 2713 under the default limits.
                    var imageSize = new Size((int)pageSizes[i].Width * 100, (int)pageSizes[i].Height * 100)
                        .GetFitSize(Service.MaxWidth, Service.MaxHeight);
                    // Kept across iterations, so a page beyond the PageSizes count reuses the
                    // previous size.
                    preSize = new SizeF(imageSize.Width, imageSize.Height);
                }

                using var image = document.Render(i, (int)preSize.Width, (int)preSize.Height, dpiX, dpiY, true);
                image.RightSizeSave(imagePath, Service.Format, Service.MaxWidth, Service.MaxHeight);
                // The fitted size is recorded, not the value RightSizeSave returns.
                if (File.Exists(imagePath))
                {
                    imageInfos.Add(new ImageInfo(imagePath, preSize.Width, preSize.Height));
                }
            }

            return imageInfos;
        }
    }
}
