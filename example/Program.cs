/*
 * Command-line entry that converts one source file into images in a target folder, then prints the
 * result code, the message and each image's path and pixel size. The exit code is 2 for too few
 * arguments, 0 for Success and 1 for any other result code.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Calnelio.PictureScanner.Example
{
    /// <summary>
    /// Turns a file into one image per page or slide: Program source-file target-folder [prefix]
    /// </summary>
    internal static class Program
    {
        private static async Task<int> Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: <source file> <target folder> [prefix]");
                return 2;
            }

            var scanner = ScannerFactory.CreatePictureScanner(Path.GetExtension(args[0]));
            var parameter = new ScannerParameter
            {
                SourcePath = args[0],
                TargetFolder = args[1],
                TargetFilePrefix = args.Length > 2 ? args[2] : string.Empty
            };
            // Nothing catches here, so an exception from the input checks of TryScanImageAsync
            // ends the program: an unknown extension, a missing source file or a missing target
            // folder.
            var result = await ScannerFactory.TryScanImageAsync(scanner, parameter, CancellationToken.None,
                ex => Console.WriteLine($"log: {ex.GetType().Name}: {ex.Message}"));
            Console.WriteLine($"{result.Code}: {result.Message}");
            foreach (var image in result.Images)
            {
                Console.WriteLine($"{image.FilePath} {image.Width}x{image.Height}");
            }

            return result.Code == ActuatingCode.Success ? 0 : 1;
        }
    }
}
