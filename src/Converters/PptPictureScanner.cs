/*
 * Renders a PowerPoint presentation to one image per slide, with no intermediate PDF. It opens the
 * file read-only in PowerPoint through NetOffice and exports each slide directly. ConvertToImages
 * runs inside the base class's timeout wrapper and maps COM and cast failures to ActuatingCode
 * values. Its finally block releases the presentation and PowerPoint through DisposeOffice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi;
using App = NetOffice.PowerPointApi.Application;

namespace Calnelio.PictureScanner.Converters
{
    /// <summary>
    /// Ppt扫描解析器
    /// </summary>
    public class PptPictureScanner : PictureScanner
    {
        /// <inheritdoc />
        protected override string[] FileTypes { get; } = ScannerType.Ppt;

        /// <inheritdoc />
        protected override ImageScanResult ConvertToImages(ScannerParameter parameter, CancellationToken token, Action<Exception> logAction)
        {
            var images = new List<ImageInfo>();
            App application = null;
            Presentation presentation = null;
            try
            {
                // Checked before PowerPoint is started, so a cancelled request never launches it.
                token.ThrowIfCancellationRequested();
                application = new App();
                // The path is passed with CustomTexts.PasswordMark appended. The tri-state
                // arguments open the file read-only, not untitled, and without a window.
                presentation = application.Presentations.Open(parameter.SourcePath + CustomTexts.PasswordMark, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                // A null presentation gives OpenPptFailed with no images, and the finally block
                // still quits PowerPoint.
                if (presentation == null)
                {
                    return new ImageScanResult(ActuatingCode.OpenPptFailed, images);
                }

                token.ThrowIfCancellationRequested();
                images = GetImages(presentation, parameter, token);
                return new ImageScanResult(ActuatingCode.Success, images);
            }
            catch (COMException ex)
            {
                // Encryption is detected from the message text of this exception or any inner
                // exception. Otherwise ErrorCode -2147417846 maps to ApplicationError and other
                // COM errors to ComException. None is logged.
                var code = IsEncryptedFileException(ex)
                    ? ActuatingCode.EncryptedFile
                    : ex.ErrorCode == -2147417846
                        ? ActuatingCode.ApplicationError
                        : ActuatingCode.ComException;
                return new ImageScanResult(code, images, $"{ex.Message}:{ex.ErrorCode}_{ex.InnerException?.Message}");
            }
            catch (InvalidCastException ex)
            {
                // HResult -2147467262 maps to ComLoadFailed and other cast failures to
                // InvalidCast; neither is logged.
                var code = ex.HResult == -2147467262 ? ActuatingCode.ComLoadFailed : ActuatingCode.InvalidCast;
                return new ImageScanResult(code, images, ex.Message + ".");
            }
            catch (Exception ex)
            {
                // Only other exceptions are logged, including an OperationCanceledException from
                // the token checks, which is reported as KnownException.
                logAction?.Invoke(ex);
                return new ImageScanResult(ActuatingCode.KnownException, images, ex.Message);
            }
            finally
            {
                // Runs on every path, so PowerPoint quits even when the open failed.
                DisposeOffice(application, presentation, logAction);
            }
        }

        private List<ImageInfo> GetImages(Presentation presentation, ScannerParameter parameter, CancellationToken token)
        {
            var images = new List<ImageInfo>();
            // 获幻灯片大小
            var slideWidth = presentation.PageSetup.SlideWidth / 72 * 96;
            var slideHeight = presentation.PageSetup.SlideHeight / 72 * 96;
            // Slide size is converted from points, 72 per inch, to 96-DPI pixels and truncated: a
            // 720 by 540 slide becomes 960 by 720 and stays within the default limits.
            var imageSize = new Size((int)slideWidth, (int)slideHeight);
            // Every slide gets this one fitted size.
            imageSize = imageSize.GetFitSize(Service.MaxWidth, Service.MaxHeight);
            var slides = presentation.Slides;
            var count = slides.Count;
            // Slides are indexed from 1, so the image files are numbered from 1, unlike the
            // zero-based PDF, Word and Excel output.
            for (var slideIndex = 1; slideIndex <= count; slideIndex++)
            {
                // Checked before each slide, so a timeout takes effect between exports.
                token.ThrowIfCancellationRequested();
                var slide = slides[slideIndex];
                var imagePath = Path.Combine(parameter.TargetFolder, $"{parameter.TargetFilePrefix}{slideIndex}{Service.ImageExtension}");
                // The export type follows the extension passed as the filter name; this scanner
                // does not use Service.Format.
                slide.Export(imagePath, Service.ImageExtension, imageSize.Width, imageSize.Height);
                if (File.Exists(imagePath))
                {
                    images.Add(new ImageInfo(imagePath, imageSize.Width, imageSize.Height));
                }
            }

            return images;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="application"></param>
        /// <param name="presentation"></param>
        /// <param name="logAction"></param>
        protected void DisposeOffice(App application, Presentation presentation, Action<Exception> logAction)
        {
            try
            {
                if (presentation != null)
                {
                    // The presentation is closed, disposed and released before the application
                    // quits.
                    presentation.Close();
                    presentation.Dispose();
                    if (Marshal.IsComObject(presentation))
                    {
                        Marshal.ReleaseComObject(presentation);
                    }
                }

                if (application != null)
                {
                    application.Quit();
                    application.Dispose();
                    if (Marshal.IsComObject(application))
                    {
                        Marshal.ReleaseComObject(application);
                    }
                }
            }

            // ReSharper disable once CatchAllClause
            catch (Exception e)
            {
                // A failure at any release step is logged and the remaining steps are skipped.
                logAction?.Invoke(e);
            }

            // Runs even after a failed release, so finalizers of leftover COM wrappers can run.
            GarbageCollection();
        }
    }
}
