/*
 * Common base of the four scanners. ConvertToImagesAsync checks the target folder and source file,
 * then runs the subclass's synchronous ConvertToImages on the thread pool against a delay of
 * AnalyzeTimeout seconds. It returns the subclass's result, or a FolderNotFound, file-check,
 * TimeOut, TaskCanceled or KnownException result, and does not throw. Subclasses call
 * GarbageCollection after releasing Office objects and use IsEncryptedFileException to classify
 * COM errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calnelio.PictureScanner.Converters
{
    /// <summary>
    /// 图片扫描解析器
    /// </summary>
    public abstract class PictureScanner : IPictureScanner
    {
        /// <summary>
        /// 文件类型
        /// </summary>
        protected abstract string[] FileTypes { get; }

        /// <summary>
        /// 解析耗时超时时间
        /// </summary>
        protected virtual int AnalyzeTimeout { get; } = 180;

        /// <summary>
        /// 解析服务
        /// </summary>
        public virtual ConverterService Service { get; } = new ConverterService();

        /// <summary>
        ///  转换方法
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="token"></param>
        /// <param name="logAction"></param>
        /// <returns></returns>
        protected abstract ImageScanResult ConvertToImages(ScannerParameter parameter, CancellationToken token, Action<Exception> logAction);

        /// <inheritdoc />
        public async Task<ImageScanResult> ConvertToImagesAsync(ScannerParameter parameter, CancellationToken token, Action<Exception> logAction)
        {
            // The folder is checked before the file, so when both are missing the result is
            // FolderNotFound.
            if (!Directory.Exists(parameter.TargetFolder))
            {
                return new ImageScanResult(ActuatingCode.FolderNotFound);
            }

            // CheckFile returns FileNotFound, FileTypeError, InvalidFile or Success; any failure
            // comes back with an empty image list.
            var code = CheckFile(parameter.SourcePath);
            if (code != ActuatingCode.Success)
            {
                return new ImageScanResult(code);
            }

            try
            {
                token.ThrowIfCancellationRequested();
                // The caller's token cancels this source through the registration, which is
                // disposed when the method returns.
                var tokenSource = new CancellationTokenSource();
                using var cancellationRegister = token.Register(() => { tokenSource.Cancel(); });
                // ConvertToImages receives tokenSource.Token too, so cancelling it on timeout stops
                // work already running at its next cancellation check.
                var openTask = Task.Run(() => ConvertToImages(parameter, tokenSource.Token, logAction), tokenSource.Token);
                // The delay is bound to the caller's token, and cancelling it ends the delay
                // early; an unfinished conversion then reports TaskCanceled, not TimeOut.
                var delayTask = Task.Delay(TimeSpan.FromSeconds(AnalyzeTimeout), token);
                // WhenAny does not throw here, even when the delay is cancelled or the conversion
                // faults.
                await Task.WhenAny(openTask, delayTask);
                if (openTask.IsCompleted)
                {
                    // Awaiting rethrows a fault, which becomes KnownException below, or a
                    // cancellation, which becomes TaskCanceled.
                    return await openTask;
                }

                openTask.ContinueWith(task =>
                {
                    task.Exception?.Handle(exception => exception is TaskCanceledException);
                }, TaskContinuationOptions.OnlyOnCanceled);
                // The abandoned conversion keeps running until its next cancellation check, and
                // its result is discarded.
                tokenSource.Cancel();
                // If the caller cancelled, this throws and the result is TaskCanceled; otherwise
                // the timeout, 180 seconds by default, has elapsed.
                token.ThrowIfCancellationRequested();
                return new ImageScanResult(ActuatingCode.TimeOut);
            }
            catch (OperationCanceledException ex)
            {
                logAction?.Invoke(ex);
                return new ImageScanResult(ActuatingCode.TaskCanceled, ex.Message);
            }
            catch (Exception ex)
            {
                logAction?.Invoke(ex);
                return new ImageScanResult(ActuatingCode.KnownException, ex.Message);
            }
        }

        /// <summary>
        /// 垃圾回收
        /// </summary>
        protected void GarbageCollection()
        {
            // Two rounds: objects whose finalizers ran in the first round are reclaimed in the
            // second.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private ActuatingCode CheckFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return ActuatingCode.FileNotFound;
            }

            // "Report.PDF" matches ".pdf" here. A name without an extension gives an empty string
            // and FileTypeError.
            var fileExtension = Path.GetExtension(filePath)?.ToLowerInvariant();
            var isInvalid = string.IsNullOrEmpty(fileExtension) ||
                            FileTypes.All(x => !string.Equals(x, fileExtension, StringComparison.CurrentCultureIgnoreCase));
            if (isInvalid)
            {
                return ActuatingCode.FileTypeError;
            }

            var fileSize = new FileInfo(filePath).Length;
            // A zero-byte file is InvalidFile even when its extension is accepted.
            return fileSize < 1 ? ActuatingCode.InvalidFile : ActuatingCode.Success;
        }

        /// <summary>
        /// 文件加密判定方法
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        protected bool IsEncryptedFileException(Exception ex)
        {
            if (ex == null)
            {
                return false;
            }

            // string.Contains is ordinal and case-sensitive, so only these exact substrings match.
            if (ex.Message.Contains("密码") || ex.Message.Contains("password"))
            {
                return true;
            }

            // Walks the inner-exception chain until a match is found or the chain ends in null.
            return IsEncryptedFileException(ex.InnerException);
        }
    }
}
