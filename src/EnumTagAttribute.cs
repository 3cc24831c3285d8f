/*
 * Attaches a text to an enum field or property; ImageScanResult uses it as the default message.
 */
using System;

namespace Calnelio.PictureScanner
{
    /// <inheritdoc />
    /// <summary>
    /// 枚举标签属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EnumTagAttribute : Attribute
    {
        /// <inheritdoc />
        public EnumTagAttribute()
        {
        }

        /// <inheritdoc />
        public EnumTagAttribute(string description)
        {
            // A null text is stored as empty, but the parameterless constructor leaves Description
            // null.
            Description = description ?? string.Empty;
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
    }
}
