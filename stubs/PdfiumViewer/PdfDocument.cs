// Stand-in for PdfiumViewer's PdfDocument, which this machine's NuGet does not serve: only the members that
// the scanners call, rendering through the real PDFium library of the bblanchon.PDFium.Linux package.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace PdfiumViewer
{
    /// <summary>
    /// A PDF document loaded by PDFium.
    /// </summary>
    public class PdfDocument : IDisposable
    {
        // PDFium is not thread-safe: every call into it holds this lock.
        private static readonly object Sync = new object();
        private IntPtr _document;

        static PdfDocument()
        {
            FPDF_InitLibrary();
        }

        private PdfDocument(IntPtr document)
        {
            _document = document;
            PageCount = FPDF_GetPageCount(document);
            var sizes = new List<SizeF>();
            for (var i = 0; i < PageCount; i++)
            {
                FPDF_GetPageSizeByIndex(document, i, out var width, out var height);
                sizes.Add(new SizeF((float)width, (float)height));
            }

            PageSizes = sizes;
        }

        /// <summary>
        /// Number of pages.
        /// </summary>
        public int PageCount { get; }

        /// <summary>
        /// Page sizes in points.
        /// </summary>
        public IList<SizeF> PageSizes { get; }

        /// <summary>
        /// Loads a PDF file; throws when PDFium can't load it.
        /// </summary>
        public static PdfDocument Load(string path)
        {
            lock (Sync)
            {
                var document = FPDF_LoadDocument(Encoding.UTF8.GetBytes(path + "\0"), null);
                if (document == IntPtr.Zero)
                {
                    throw new IOException($"PDFium could not load {path} (error {FPDF_GetLastError()})");
                }

                return new PdfDocument(document);
            }
        }

        /// <summary>
        /// Renders a page on white to an image of width x height pixels.
        /// </summary>
        public Image Render(int page, int width, int height, float dpiX, float dpiY, bool forPrinting)
        {
            var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            image.SetResolution(dpiX, dpiY);
            var data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, image.PixelFormat);
            try
            {
                lock (Sync)
                {
                    var pdfPage = FPDF_LoadPage(_document, page);
                    // Format 4 is FPDFBitmap_BGRA, the memory layout of Format32bppArgb.
                    var bitmap = FPDFBitmap_CreateEx(width, height, 4, data.Scan0, data.Stride);
                    FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
                    // Flags: FPDF_ANNOT (0x1), with FPDF_PRINTING (0x800) for print output.
                    FPDF_RenderPageBitmap(bitmap, pdfPage, 0, 0, width, height, 0, forPrinting ? 0x801 : 0x1);
                    FPDFBitmap_Destroy(bitmap);
                    FPDF_ClosePage(pdfPage);
                }
            }
            finally
            {
                image.UnlockBits(data);
            }

            return image;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            lock (Sync)
            {
                if (_document != IntPtr.Zero)
                {
                    FPDF_CloseDocument(_document);
                    _document = IntPtr.Zero;
                }
            }
        }

        [DllImport("pdfium")] private static extern void FPDF_InitLibrary();
        [DllImport("pdfium")] private static extern IntPtr FPDF_LoadDocument(byte[] path, string password);
        [DllImport("pdfium")] private static extern uint FPDF_GetLastError();
        [DllImport("pdfium")] private static extern int FPDF_GetPageCount(IntPtr document);
        [DllImport("pdfium")] private static extern int FPDF_GetPageSizeByIndex(IntPtr document, int index, out double width, out double height);
        [DllImport("pdfium")] private static extern IntPtr FPDF_LoadPage(IntPtr document, int index);
        [DllImport("pdfium")] private static extern void FPDF_ClosePage(IntPtr page);
        [DllImport("pdfium")] private static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr firstScan, int stride);
        [DllImport("pdfium")] private static extern int FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);
        [DllImport("pdfium")] private static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);
        [DllImport("pdfium")] private static extern void FPDFBitmap_Destroy(IntPtr bitmap);
        [DllImport("pdfium")] private static extern void FPDF_CloseDocument(IntPtr document);
    }
}
