namespace Calnelio.PictureScanner
{
    /// <summary>
    /// 执行状态码
    /// </summary>
    public enum ActuatingCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        [EnumTag("成功")] Success = 0,
        /// <summary>
        /// 文件未找到
        /// </summary>
        [EnumTag("文件未找到")] FileNotFound = 1,
        /// <summary>
        /// 文件夹未找到
        /// </summary>
        [EnumTag("文件夹未找到")] FolderNotFound = 2,
        /// <summary>
        /// 文件类型错误
        /// </summary>
        [EnumTag("文件类型错误")] FileTypeError,
        /// <summary>
        /// 无效的文件
        /// </summary>
        [EnumTag("无效的文件")] InvalidFile,
        /// <summary>
        /// 未知异常
        /// </summary>
        [EnumTag("未知异常")] KnownException,
        /// <summary>
        /// 任务被取消
        /// </summary>
        [EnumTag("任务被取消")] TaskCanceled,
        /// <summary>
        /// 任务超时
        /// </summary>
        [EnumTag("任务超时")] TimeOut,
        /// <summary>
        /// 打开Ppt文件失败
        /// </summary>
        [EnumTag("打开Ppt文件失败")] OpenPptFailed = 100,
        /// <summary>
        /// 打开Word文件失败
        /// </summary>
        [EnumTag("打开Word文件失败")] OpenWordFailed,
        /// <summary>
        /// 打开Excel文件失败
        /// </summary>
        [EnumTag("打开Excel文件失败")] OpenExcelFailed,
        /// <summary>
        /// ApplicationError
        /// </summary>
        [EnumTag("构造Application异常")] ApplicationError = 200,
        /// <summary>
        /// 文件加密错误
        /// </summary>
        [EnumTag("此错误码可能是密码错误")] EncryptedFile,
        /// <summary>
        /// COM组件异常
        /// </summary>
        [EnumTag("其他COM组件异常")] ComException,
        /// <summary>
        /// 组件加载异常
        /// </summary>
        [EnumTag("COM 组件中类型转换失败，没有安装 Office 或相关组件损坏，未COM注册所致")] ComLoadFailed,
        /// <summary>
        /// 无法转换画图异常
        /// </summary>
        [EnumTag("当执行了无效的强制转换或显式转换时引发的异常")] InvalidCast,
        /// <summary>
        /// PDF转换失败
        /// </summary>
        [EnumTag("PDF转换组件异常")] PdfComException = 300,
    }
}
