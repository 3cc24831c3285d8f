/*
 * End-to-end tests that run each scanner the way a caller does and check the images it writes. For
 * each image they check the name, the encoded format and that the decoded size matches the
 * reported size, and that nothing but the images is left in the folder. PDF, Word and Excel pages
 * are numbered from 0 and PowerPoint slides from 1. A ConverterService passed to the factory
 * replaces the default JPEG output and its size limits.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Calnelio.PictureScanner.Converters;
using Xunit;

namespace Calnelio.PictureScanner.Tests
{
    /// <summary>
    /// The jobs, run as a caller runs them: ScannerFactory creates the scanner and TryScanImageAsync runs it.
    /// </summary>
    public class JobTests : TestFolders
    {
        /// <summary>
        /// The prefix "p" is why every expected name below is p followed by a page or slide number.
        /// A null service gives the defaults that the first tests expect.
        /// </summary>
        private async Task<ImageScanResult> ScanAsync(string fixture, string folder, ConverterService service = null)
        {
            var scanner = ScannerFactory.CreatePictureScanner(Path.GetExtension(fixture), service);
            var parameter = new ScannerParameter { SourcePath = Fixture(fixture), TargetFolder = folder, TargetFilePrefix = "p" };
            return await ScannerFactory.TryScanImageAsync(scanner, parameter, CancellationToken.None, null);
        }

        /// <summary>
        /// Paths are compared in sequence, so the scanner must return images in page order.
        /// RawFormat checks the encoded bytes rather than the extension, and the reported sizes,
        /// cast to int, must equal the decoded pixel size.
        /// </summary>
        private static void AssertImages(ImageScanResult result, string folder, ImageFormat format, params string[] names)
        {
            Assert.Equal(ActuatingCode.Success, result.Code);
            Assert.Equal(names.Select(name => Path.Combine(folder, name)), result.Images.Select(image => image.FilePath));
            foreach (var info in result.Images)
            {
                // Image.FromFile keeps the file open until the image is disposed, and the folder
                // can be deleted only after that.
                using var image = Image.FromFile(info.FilePath);
                Assert.Equal(format, image.RawFormat);
                Assert.Equal(new Size((int)info.Width, (int)info.Height), image.Size);
            }

            // Only the images are left: the temporary PDF of Word and Excel is gone.
            Assert.Equal(names.Length, Directory.GetFiles(folder).Length);
        }

        [Fact]
        public async Task Pdf_GivesOneImagePerPageFittedToTheDefaultWidth()
        {
            var folder = NewFolder();
            var result = await ScanAsync("two-pages.pdf", folder);
            AssertImages(result, folder, ImageFormat.Jpeg, "p0.jpg", "p1.jpg");
            // A4 portrait, then A4 landscape, each fitted to 1920 wide.
            Assert.Equal(new[] { 2713.0, 1358.0 }, result.Images.Select(image => image.Height));
            Assert.All(result.Images, image => Assert.Equal(1920, image.Width));
        }

        [Fact]
        public async Task Word_RendersEachPageThroughATemporaryPdf()
        {
            var folder = NewFolder();
            AssertImages(await ScanAsync("two-pages.docx", folder), folder, ImageFormat.Jpeg, "p0.jpg", "p1.jpg");
        }

        [Fact]
        public async Task Excel_RendersEachPageThroughATemporaryPdf()
        {
            var folder = NewFolder();
            AssertImages(await ScanAsync("two-sheets.xlsx", folder), folder, ImageFormat.Jpeg, "p0.jpg", "p1.jpg");
        }

        [Fact]
        public async Task PowerPoint_ExportsEachSlideNamedFromOneAtTheSlideSize()
        {
            var folder = NewFolder();
            var result = await ScanAsync("three-slides.pptx", folder);
            // Slides are named by their 1-based number. At 96 pixels per 72 points, 793.76 gives
            // 1058.35 and 446.51 gives 595.35, hence 1058 by 595.
            AssertImages(result, folder, ImageFormat.Jpeg, "p1.jpg", "p2.jpg", "p3.jpg");
            // 793.76 x 446.51 points at 96 DPI.
            Assert.All(result.Images, image => Assert.Equal((1058.0, 595.0), (image.Width, image.Height)));
        }

        [Theory]
        [InlineData("two-pages.pdf", "p0.png", "p1.png")]
        [InlineData("two-pages.docx", "p0.png", "p1.png")]
        [InlineData("three-slides.pptx", "p1.png", "p2.png", "p3.png")]
        public async Task Service_SetsFormatExtensionAndSizeOfEveryScanner(string fixture, params string[] names)
        {
            var folder = NewFolder();
            // The same 300 × 300 limit goes to the PDF, Word and PowerPoint scanners, so each one
            // must take the format, the extension and both maxima from the service.
            var service = new ConverterService { Format = ImageFormat.Png, ImageExtension = ".png", MaxWidth = 300, MaxHeight = 300 };
            var result = await ScanAsync(fixture, folder, service);
            AssertImages(result, folder, ImageFormat.Png, names);
            Assert.All(result.Images, image => Assert.True(image.Width <= 300 && image.Height <= 300));
        }

        [Fact]
        public async Task Pdf_FitsAWiderPageByWidthAndATallerPageByHeight()
        {
            var folder = NewFolder();
            var result = await ScanAsync("two-pages.pdf", folder, new ConverterService { MaxWidth = 500, MaxHeight = 500 });
            // Each side is capped at 500. The A4 portrait page is held by its height, so its width
            // is 500 × 595 / 842 ≈ 353. The landscape page is held by its width, which gives the
            // same 353 as its height.
            Assert.Equal(new[] { (353.0, 500.0), (500.0, 353.0) }, result.Images.Select(image => (image.Width, image.Height)));
        }
    }
}
