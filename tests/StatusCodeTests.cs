/*
 * Tests the two layers of checking. ScannerFactory.TryScanImageAsync throws for a missing scanner,
 * source file or target folder. A scanner's own ConvertToImagesAsync instead reports failures as
 * an ActuatingCode with a message: failed input checks, cancellation, timeout, a PDF it can't load
 * or save, and a document that can't be opened. In the cancelled and PDF cases the log callback
 * receives exactly one exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Calnelio.PictureScanner.Converters;
using Xunit;

namespace Calnelio.PictureScanner.Tests
{
    /// <summary>
    /// The input checks of TryScanImageAsync and the status codes of ConvertToImagesAsync.
    /// </summary>
    public class StatusCodeTests : TestFolders
    {
        /// <summary>A PDF scanner whose time runs out before any conversion ends.</summary>
        private class NoTimePdfScanner : PdfPictureScanner
        {
            /// <summary>
            /// A timeout of zero has already run out when a conversion starts, so even a valid
            /// fixture must end as TimeOut.
            /// </summary>
            protected override int AnalyzeTimeout => 0;
        }

        /// <summary>
        /// Calls the scanner directly, bypassing TryScanImageAsync, so that failed checks come back
        /// as result codes rather than exceptions. The default token is never cancelled.
        /// </summary>
        private static Task<ImageScanResult> ConvertAsync(IPictureScanner scanner, string source, string folder,
            CancellationToken token = default, Action<Exception> logAction = null)
        {
            return scanner.ConvertToImagesAsync(new ScannerParameter { SourcePath = source, TargetFolder = folder, TargetFilePrefix = "p" }, token, logAction);
        }

        [Fact]
        public async Task TryScanImageAsync_ThrowsForNoScannerMissingFileOrMissingFolder()
        {
            var folder = NewFolder();
            var pdf = Fixture("two-pages.pdf");
            var scanner = ScannerFactory.CreatePictureScanner(".pdf");
            // No scanner serves ".txt".
            await Assert.ThrowsAsync<ArgumentNullException>(() => ScannerFactory.TryScanImageAsync(ScannerFactory.CreatePictureScanner(".txt"),
                new ScannerParameter { SourcePath = pdf, TargetFolder = folder }, CancellationToken.None, null));
            // These checks throw before any scanner runs. The same missing file and folder give
            // result codes in the next test only because that test calls the scanner directly.
            await Assert.ThrowsAsync<FileNotFoundException>(() => ScannerFactory.TryScanImageAsync(scanner,
                new ScannerParameter { SourcePath = Path.Combine(folder, "none.pdf"), TargetFolder = folder }, CancellationToken.None, null));
            await Assert.ThrowsAsync<DirectoryNotFoundException>(() => ScannerFactory.TryScanImageAsync(scanner,
                new ScannerParameter { SourcePath = pdf, TargetFolder = Path.Combine(folder, "none") }, CancellationToken.None, null));
        }

        [Theory]
        [InlineData("no folder", ActuatingCode.FolderNotFound, "文件夹未找到")]
        [InlineData("no file", ActuatingCode.FileNotFound, "文件未找到")]
        [InlineData("docx", ActuatingCode.FileTypeError, "文件类型错误")]
        [InlineData("empty", ActuatingCode.InvalidFile, "无效的文件")]
        public async Task ConvertToImagesAsync_ReportsFailedInputChecksWithTheirTags(string input, ActuatingCode code, string message)
        {
            var folder = NewFolder();
            // A zero-byte file exists, so it passes the existence check and must fail as
            // InvalidFile. The docx fixture is a real file that the PDF scanner rejects as
            // FileTypeError.
            var empty = Path.Combine(folder, "empty.pdf");
            File.WriteAllBytes(empty, new byte[0]);
            var cases = new Dictionary<string, (string Source, string Folder)>
            {
                ["no folder"] = (Fixture("two-pages.pdf"), Path.Combine(folder, "none")),
                ["no file"] = (Path.Combine(folder, "none.pdf"), folder),
                ["docx"] = (Fixture("two-pages.docx"), folder),
                ["empty"] = (empty, folder)
            };
            // Every case uses the PDF scanner. Code and message are compared as one tuple, and no
            // image may be returned.
            var result = await ConvertAsync(ScannerFactory.CreatePictureScanner(".pdf"), cases[input].Source, cases[input].Folder);
            Assert.Equal((code, message), (result.Code, result.Message));
            Assert.Empty(result.Images);
        }

        [Fact]
        public async Task ConvertToImagesAsync_ReportsACancelledTokenAsTaskCanceled()
        {
            // This token is cancelled from the start. The expected message is
            // OperationCanceledException's default text, which shows that the result carries the
            // exception's own message. IsAssignableFrom also accepts derived types such as
            // TaskCanceledException.
            var token = new CancellationToken(true);
            var logged = new List<Exception>();
            var result = await ConvertAsync(ScannerFactory.CreatePictureScanner(".pdf"), Fixture("two-pages.pdf"), NewFolder(), token, logged.Add);
            Assert.Equal(ActuatingCode.TaskCanceled, result.Code);
            Assert.Equal(new OperationCanceledException().Message, result.Message);
            Assert.IsAssignableFrom<OperationCanceledException>(Assert.Single(logged));
        }

        [Fact]
        public async Task ConvertToImagesAsync_ReportsAConversionPastItsTimeAsTimeOut()
        {
            var result = await ConvertAsync(new NoTimePdfScanner(), Fixture("two-pages.pdf"), NewFolder());
            Assert.Equal((ActuatingCode.TimeOut, "任务超时"), (result.Code, result.Message));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ConvertToImagesAsync_ReportsAPdfThatCannotBeLoadedOrSavedAsPdfComException(bool loads)
        {
            // Both paths must end as PdfComException. A text file fails to load as a PDF, while a
            // directory named p1.jpg makes saving the second page fail after the first is written.
            var folder = NewFolder();
            var source = Path.Combine(folder, "text.pdf");
            if (loads)
            {
                // The first page is saved, but a folder takes the second page's name.
                source = Fixture("two-pages.pdf");
                Directory.CreateDirectory(Path.Combine(folder, "p1.jpg"));
            }
            else
            {
                File.WriteAllText(source, "not a PDF");
            }

            var logged = new List<Exception>();
            var result = await ConvertAsync(ScannerFactory.CreatePictureScanner(".pdf"), source, folder, logAction: logged.Add);
            Assert.Equal(ActuatingCode.PdfComException, result.Code);
            // The result's message must be the message of the single logged exception.
            Assert.Equal(Assert.Single(logged).Message, result.Message);
        }

        [Fact]
        public async Task ConvertToImagesAsync_ReportsADocumentThatOfficeCannotOpenAsComException()
        {
            var folder = NewFolder();
            // A docx that can't be opened must give ComException, with a message naming the file.
            // The empty folder shows that no image or intermediate PDF file is left behind.
            var result = await ConvertAsync(ScannerFactory.CreatePictureScanner(".docx"), Fixture("broken.docx"), folder);
            Assert.Equal(ActuatingCode.ComException, result.Code);
            Assert.Contains("broken.docx", result.Message);
            Assert.Empty(Directory.GetFiles(folder));
        }
    }
}
