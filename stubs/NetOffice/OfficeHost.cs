// Stand-in for the Microsoft Office host program that NetOffice drives, which these machines lack: each file
// is handed to LibreOffice headless, which converts it to PDF for real.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace NetOffice
{
    /// <summary>
    /// An Office application: converts the files it opens to PDF in a temporary folder of its own, which Quit
    /// removes.
    /// </summary>
    public abstract class OfficeHost : IDisposable
    {
        private string _folder;

        /// <summary>
        /// Converts a file to PDF with LibreOffice and returns the PDF's path; throws COMException with
        /// LibreOffice's message when it can't.
        /// </summary>
        internal string ConvertToPdf(string sourcePath)
        {
            _folder = _folder ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "officehost-" + Guid.NewGuid().ToString("N"))).FullName;
            var outDir = Path.Combine(_folder, Guid.NewGuid().ToString("N"));
            // A profile of its own lets several hosts convert at once.
            var profile = new Uri(Path.Combine(_folder, "profile")).AbsoluteUri;
            var startInfo = new ProcessStartInfo("soffice", $"-env:UserInstallation={profile} --headless --norestore --convert-to pdf --outdir \"{outDir}\" \"{sourcePath}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using var process = Process.Start(startInfo);
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            var pdf = Path.Combine(outDir, Path.GetFileNameWithoutExtension(sourcePath) + ".pdf");
            if (!File.Exists(pdf))
            {
                // E_FAIL, as Office answers a file it can't open.
                throw new COMException($"LibreOffice could not convert {sourcePath}: {error.Result} {output}".Trim(), unchecked((int)0x80004005));
            }

            return pdf;
        }

        /// <summary>
        /// Removes the folder of a converted PDF.
        /// </summary>
        internal static void Remove(string pdf)
        {
            Directory.Delete(Path.GetDirectoryName(pdf), true);
        }

        /// <summary>
        /// Quits the application, removing its temporary folder.
        /// </summary>
        public void Quit()
        {
            if (_folder != null)
            {
                Directory.Delete(_folder, true);
                _folder = null;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }
    }
}
