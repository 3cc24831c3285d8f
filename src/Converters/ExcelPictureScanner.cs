/*
 * Renders an Excel workbook to images. It opens the workbook in a hidden Excel instance through
 * NetOffice, exports it to a temporary PDF and hands that PDF to a PdfPictureScanner with this
 * scanner's settings. ConvertToImages runs inside the base class's timeout wrapper and maps COM
 * and cast failures to ActuatingCode values. Its finally block releases the workbook and Excel
 * through DisposeOffice.
 */
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using NetOffice.OfficeApi.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using App = NetOffice.ExcelApi.Application;

namespace Calnelio.PictureScanner.Converters
{
    /// <summary>
    /// Excel解析器
    /// </summary>
    public class ExcelPictureScanner : PictureScanner
    {
        /// <inheritdoc />
        protected override string[] FileTypes { get; } = ScannerType.Excel;

        /// <inheritdoc />
        protected override ImageScanResult ConvertToImages(ScannerParameter parameter, CancellationToken token, Action<Exception> logAction)
        {
            var images = new List<ImageInfo>();
            App application = null;
            Workbook workbook = null;
            try
            {
                // Checked before Excel is started, so a cancelled request never launches it.
                token.ThrowIfCancellationRequested();
                application = new App { Visible = false, ShowToolTips = false };
                workbook = application.Workbooks.Open(parameter.SourcePath);
                // A null workbook gives OpenExcelFailed with no images, and the finally block
                // still quits Excel.
                if (workbook == null)
                {
                    return new ImageScanResult(ActuatingCode.OpenExcelFailed, images);
                }

                // Checked again after the open, which can be slow; the token is also passed on to
                // the nested PDF scan.
                token.ThrowIfCancellationRequested();
                return GetImages(workbook, parameter, token, logAction);
            }
            catch (COMException ex)
            {
                // Encryption is detected from the message text of this exception or any inner
                // exception. Otherwise ErrorCode -2147417846 maps to ApplicationError and every
                // other COM error to ComException. None of these is logged.
                var code = IsEncryptedFileException(ex)
                    ? ActuatingCode.EncryptedFile
                    : ex.ErrorCode == -2147417846
                        ? ActuatingCode.ApplicationError
                        : ActuatingCode.ComException;
                return new ImageScanResult(code, images, $"{ex.Message}:{ex.ErrorCode}_{ex.InnerException?.Message}");
            }
            catch (InvalidCastException ex)
            {
                // HResult -2147467262 maps to ComLoadFailed, and any other cast failure maps to
                // InvalidCast; neither is logged.
                var code = ex.HResult == -2147467262 ? ActuatingCode.ComLoadFailed : ActuatingCode.InvalidCast;
                return new ImageScanResult(code, images, ex.Message + ".");
            }
            catch (Exception ex)
            {
                // Only other exceptions are logged here. An OperationCanceledException from the
                // token checks also lands here and is reported as KnownException.
                logAction?.Invoke(ex);
                return new ImageScanResult(ActuatingCode.KnownException, images, ex.Message);
            }
            finally
            {
                // Runs on every path, including the early return, so Excel quits even when the
                // workbook never opened.
                DisposeOffice(application, workbook, logAction);
            }
        }

        /// <summary>
        /// The workbook is exported to PDF and rendered by a PdfPictureScanner with the same format,
        /// file extension and size limits.
        /// </summary>
        private ImageScanResult GetImages(_Workbook workbook, ScannerParameter parameter, CancellationToken token, Action<Exception> logAction)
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
            // Exports in standard quality, without document properties and ignoring print areas.
            workbook.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, tempPdf, XlFixedFormatQuality.xlQualityStandard, MsoTriState.msoFalse, MsoTriState.msoTrue);
            // Blocks on the nested scan, which repeats the base class's folder, file and timeout
            // handling. Its image files use TargetFilePrefix plus a zero-based page index.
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
        /// <param name="workbook"></param>
        /// <param name="logAction"></param>
        protected void DisposeOffice(App application, Workbook workbook, Action<Exception> logAction)
        {
            try
            {
                if (workbook != null)
                {
                    // Closed without saving; then the wrapper is disposed and the COM object
                    // released.
                    workbook.Close(MsoTriState.msoFalse);
                    workbook.Dispose();
                    if (Marshal.IsComObject(workbook))
                    {
                        Marshal.ReleaseComObject(workbook);
                    }
                }

                if (application != null)
                {
                    // Excel quits only after the workbook is released. A failure at any step here
                    // is logged and the remaining steps are skipped.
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
                logAction?.Invoke(e);
            }

            // Runs even after a failed release, so finalizers of leftover COM wrappers can run.
            GarbageCollection();
        }
    }
}
