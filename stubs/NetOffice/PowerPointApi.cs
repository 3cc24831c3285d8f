// Stand-in for NetOffice's PowerPoint API: only the members that PptPictureScanner calls, over OfficeHost; the
// slides are the pages of the PDF that LibreOffice makes, rendered by stubs/PdfiumViewer.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using NetOffice.OfficeApi.Enums;
using PdfiumViewer;

namespace NetOffice.PowerPointApi
{
    /// <summary>
    /// PowerPoint.
    /// </summary>
    public class Application : OfficeHost
    {
        /// <summary>
        /// Creates the application with its presentation collection.
        /// </summary>
        public Application()
        {
            Presentations = new Presentations(this);
        }

        /// <summary>The open presentations.</summary>
        public Presentations Presentations { get; }
    }

    /// <summary>
    /// PowerPoint's presentations.
    /// </summary>
    public class Presentations
    {
        private readonly Application _application;

        internal Presentations(Application application)
        {
            _application = application;
        }

        /// <summary>
        /// Opens a presentation; a trailing "::password::" is Office's open-password syntax and names no file.
        /// </summary>
        public Presentation Open(string fileName, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
        {
            var mark = fileName.EndsWith("::") ? fileName.LastIndexOf("::", fileName.Length - 3, StringComparison.Ordinal) : -1;
            return new Presentation(_application.ConvertToPdf(mark < 0 ? fileName : fileName.Substring(0, mark)));
        }
    }

    /// <summary>
    /// A presentation.
    /// </summary>
    public class Presentation
    {
        private readonly string _pdf;
        private readonly PdfDocument _document;

        internal Presentation(string pdf)
        {
            _pdf = pdf;
            _document = PdfDocument.Load(pdf);
            PageSetup = new PageSetup { SlideWidth = _document.PageSizes[0].Width, SlideHeight = _document.PageSizes[0].Height };
            Slides = new Slides(_document);
        }

        /// <summary>The slide size.</summary>
        public PageSetup PageSetup { get; }

        /// <summary>The slides.</summary>
        public Slides Slides { get; }

        /// <summary>Closes the presentation.</summary>
        public void Close()
        {
            _document.Dispose();
            OfficeHost.Remove(_pdf);
        }

        /// <summary>Releases the presentation.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A presentation's page setup.
    /// </summary>
    public class PageSetup
    {
        /// <summary>Slide width in points.</summary>
        public float SlideWidth { get; set; }

        /// <summary>Slide height in points.</summary>
        public float SlideHeight { get; set; }
    }

    /// <summary>
    /// A presentation's slides.
    /// </summary>
    public class Slides
    {
        private readonly PdfDocument _document;

        internal Slides(PdfDocument document)
        {
            _document = document;
        }

        /// <summary>Number of slides.</summary>
        public int Count => _document.PageCount;

        /// <summary>A slide, counted from 1.</summary>
        public Slide this[int index] => new Slide(_document, index - 1);
    }

    /// <summary>
    /// A slide.
    /// </summary>
    public class Slide
    {
        private static readonly Dictionary<string, ImageFormat> Filters = new Dictionary<string, ImageFormat>(StringComparer.OrdinalIgnoreCase)
        {
            ["jpg"] = ImageFormat.Jpeg, ["png"] = ImageFormat.Png, ["gif"] = ImageFormat.Gif, ["bmp"] = ImageFormat.Bmp, ["tif"] = ImageFormat.Tiff
        };

        private readonly PdfDocument _document;
        private readonly int _page;

        internal Slide(PdfDocument document, int page)
        {
            _document = document;
            _page = page;
        }

        /// <summary>Saves the slide as an image of the format that the filter names, at the size given.</summary>
        public void Export(string fileName, string filterName, int scaleWidth, int scaleHeight)
        {
            using var image = _document.Render(_page, scaleWidth, scaleHeight, 96, 96, false);
            image.Save(fileName, Filters[filterName.TrimStart('.')]);
        }
    }
}
