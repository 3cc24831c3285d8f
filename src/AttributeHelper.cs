/*
 * Reads the attribute of exact type TResult from the field that defines an enum value. This is how
 * ActuatingCode values yield their EnumTag texts.
 */
using System;
using System.Linq;

namespace Calnelio.PictureScanner
{
    /// <summary>
    /// 自定义属性辅助类
    /// </summary>
    internal static class AttributeHelper
    {
        /// <summary>
        /// 获取自定义属性
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static TResult GetCustomAttribute<TResult>(this Enum enumValue) where TResult : Attribute
        {
            var type = enumValue.GetType();
            // An undefined value, such as a cast integer, has no name, so the empty-string lookup
            // finds no field and the method returns null.
            var enumName = Enum.GetName(type, enumValue);
            var objAttributes = type.GetField(enumName ?? string.Empty)?.GetCustomAttributes(false);
            var attribute = objAttributes?.FirstOrDefault(p => p.GetType() == typeof(TResult));
            return attribute as TResult;
        }
    }
}
