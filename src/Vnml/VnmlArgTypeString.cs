/*
 * Stores the text exactly as given, without trimming. Parse never fails, and omitted text gives
 * the empty string.
 */
namespace Vnml
{
    /// <summary>
    /// 文字列の引数
    /// </summary>
    public class VnmlArgTypeString : VnmlArgType
    {
        /// <summary>値（省略時は空文字列）</summary>
        public string value { get; private set; } = string.Empty;

        protected override void SetDefault() { value = string.Empty; }

        protected override bool Parse(string _text)
        {
            value = _text;
            return true;
        }
    }
}
