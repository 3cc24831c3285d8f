/*
 * Renders a Word document to images. It opens the document read-only in a hidden Word instance
 * through NetOffice, exports it to a temporary PDF and hands that PDF to a PdfPictureScanner with
 * this scanner's settings. ConvertToImages runs inside the base class's timeout wrapper and maps
 * COM and cast failures to ActuatingCode values. Its finally block releases the document and Word
 * through DisposeOffice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using App = NetOffice.WordApi.Application;

namespace Calnelio.PictureScanner.Converters
{
    /// <summary>
    /// Word扫描解析器
    /// </summary>
    public class WordPictureScanner : PictureScanner
    {
        /// <inheritdoc />
        protected override string[] FileTypes { get; } = ScannerType.Word;

        /// <inheritdoc />
        protected override ImageScanResult ConvertToImages(ScannerParameter parameter, CancellationToken token, Action<Exception> logAction)
        {
            var images = new List<ImageInfo>();
            App application = null;
            Document document = null;
            try
            {
                // Checked before Word is started, so a cancelled request never launches it.
                token.ThrowIfCancellationRequested();
                application = new App { Visible = false };
                // Opened without a conversion prompt, read-only, and without adding to the
                // recent-files list.
                document = application.Documents.Open(parameter.SourcePath, MsoTriState.msoFalse, MsoTriState.msoTrue, MsoTriState.msoFalse);
                // A null document gives OpenWordFailed with no images, and the finally block still
                // quits Word.
                if (document == null)
                {
                    return new ImageScanResult(ActuatingCode.OpenWordFailed, images);
                }

                // Checked again after the open, which can be slow; the token also flows into the
                // nested PDF scan.
                token.ThrowIfCancellationRequested();
                return GetImages(document, parameter, token, logAction);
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
                // Runs on every path, so Word quits even when the open failed.
                DisposeOffice(application, document, logAction);
            }
        }

        /// <summary>
        /// The document goes through a temporary PDF rendered with the same format, file extension
        /// and size limits.
        /// </summary>
        private ImageScanResult GetImages(_Document document, ScannerParameter parameter, CancellationToken token, Action<Exception> logAction)
        {
            // A new PdfPictureScanner starts with default settings, so all four are copied across.
            var pdfScanner = new PdfPictureScanner();
            pdfScanner.Service.Format = Service.Format;
            pdfScanner.Service.ImageExtension = Service.ImageExtension;
            pdfScanner.Service.MaxWidth = Service.MaxWidth;
            pdfScanner.Service.MaxHeight = Service.MaxHeight;
            // Each conversion has its own temporary file in the target folder, so conversions into
            // one folder don't overwrite each other's.
            var tempPdf = Path.Combine(parameter.TargetFolder, $"temp-{Guid.NewGuid():N}{CustomTexts.PdfExtension}");
            // Exports as PDF optimized for print, without opening the file afterwards.
            document.ExportAsFixedFormat(tempPdf, WdExportFormat.wdExportFormatPDF, false, WdExportOptimizeFor.wdExportOptimizeForPrint);
            // Blocks on the nested scan, which repeats the base class's checks and timeout. Its
            // image files use TargetFilePrefix plus a zero-based page index.
            var scanResult = pdfScanner.ConvertToImagesAsync(new ScannerParameter
            {
                TargetFolder = parameter.TargetFolder,
                SourcePath = tempPdf,
                TargetFilePrefix = parameter.TargetFilePrefix
            }, token, logAction).Result;
            // Reached only after the nested scan returns; the images stay in the target folder.
            File.Delete(tempPdf);
            return scanResult;
        }

        /// <summary>
        /// 释放资料
        /// </summary>
        /// <param name="application"></param>
        /// <param name="document"></param>
        /// <param name="logAction"></param>
        protected void DisposeOffice(App application, Document document, Action<Exception> logAction)
        {
            try
            {
                if (document != null)
                {
                    // Closed without saving changes; then the wrapper is disposed and the COM
                    // object released before Word quits.
                    document.Close(WdSaveOptions.wdDoNotSaveChanges);
                    document.Dispose();
                    if (Marshal.IsComObject(document))
                    {
                        Marshal.ReleaseComObject(document);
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
