// Stand-in for NetOffice's Word API: only the members that WordPictureScanner calls, over OfficeHost.
using System.IO;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    /// <summary>
    /// Word.
    /// </summary>
    public class Application : OfficeHost
    {
        /// <summary>
        /// Creates the application with its document collection.
        /// </summary>
        public Application()
        {
            Documents = new Documents(this);
        }

        /// <summary>Whether the window shows; the stand-in has none.</summary>
        public bool Visible { get; set; }

        /// <summary>The open documents.</summary>
        public Documents Documents { get; }
    }

    /// <summary>
    /// Word's documents.
    /// </summary>
    public class Documents
    {
        private readonly Application _application;

        internal Documents(Application application)
        {
            _application = application;
        }

        /// <summary>Opens a document.</summary>
        public Document Open(string fileName, MsoTriState confirmConversions, MsoTriState readOnly, MsoTriState addToRecentFiles)
        {
            return new Document { Pdf = _application.ConvertToPdf(fileName) };
        }
    }

    /// <summary>
    /// A Word document.
    /// </summary>
    public class _Document
    {
        internal string Pdf;

        /// <summary>Saves the document as PDF.</summary>
        public void ExportAsFixedFormat(string outputFileName, WdExportFormat exportFormat, bool openAfterExport, WdExportOptimizeFor optimizeFor)
        {
            File.Copy(Pdf, outputFileName, true);
        }

        /// <summary>Closes the document.</summary>
        public void Close(WdSaveOptions saveChanges)
        {
            OfficeHost.Remove(Pdf);
        }

        /// <summary>Releases the document.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A Word document.
    /// </summary>
    public class Document : _Document
    {
    }
}

namespace NetOffice.WordApi.Enums
{
    /// <summary>Export formats.</summary>
    public enum WdExportFormat
    {
        /// <summary>PDF.</summary>
        wdExportFormatPDF = 17
    }

    /// <summary>Export quality.</summary>
    public enum WdExportOptimizeFor
    {
        /// <summary>For print.</summary>
        wdExportOptimizeForPrint = 0
    }

    /// <summary>Save options on close.</summary>
    public enum WdSaveOptions
    {
        /// <summary>Don't save.</summary>
        wdDoNotSaveChanges = 0
    }
}
