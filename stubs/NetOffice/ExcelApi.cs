// Stand-in for NetOffice's Excel API: only the members that ExcelPictureScanner calls, over OfficeHost.
using System.IO;
using NetOffice.ExcelApi.Enums;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.ExcelApi
{
    /// <summary>
    /// Excel.
    /// </summary>
    public class Application : OfficeHost
    {
        /// <summary>
        /// Creates the application with its workbook collection.
        /// </summary>
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        /// <summary>Whether the window shows; the stand-in has none.</summary>
        public bool Visible { get; set; }

        /// <summary>Whether tool tips show; the stand-in has none.</summary>
        public bool ShowToolTips { get; set; }

        /// <summary>The open workbooks.</summary>
        public Workbooks Workbooks { get; }
    }

    /// <summary>
    /// Excel's workbooks.
    /// </summary>
    public class Workbooks
    {
        private readonly Application _application;

        internal Workbooks(Application application)
        {
            _application = application;
        }

        /// <summary>Opens a workbook.</summary>
        public Workbook Open(string fileName)
        {
            return new Workbook { Pdf = _application.ConvertToPdf(fileName) };
        }
    }

    /// <summary>
    /// An Excel workbook.
    /// </summary>
    public class _Workbook
    {
        internal string Pdf;

        /// <summary>Saves the workbook as PDF.</summary>
        public void ExportAsFixedFormat(XlFixedFormatType type, string filename, XlFixedFormatQuality quality, MsoTriState includeDocProperties, MsoTriState ignorePrintAreas)
        {
            File.Copy(Pdf, filename, true);
        }

        /// <summary>Closes the workbook.</summary>
        public void Close(MsoTriState saveChanges)
        {
            OfficeHost.Remove(Pdf);
        }

        /// <summary>Releases the workbook.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// An Excel workbook.
    /// </summary>
    public class Workbook : _Workbook
    {
    }
}

namespace NetOffice.ExcelApi.Enums
{
    /// <summary>Export formats.</summary>
    public enum XlFixedFormatType
    {
        /// <summary>PDF.</summary>
        xlTypePDF = 0
    }

    /// <summary>Export quality.</summary>
    public enum XlFixedFormatQuality
    {
        /// <summary>Standard.</summary>
        xlQualityStandard = 0
    }
}
