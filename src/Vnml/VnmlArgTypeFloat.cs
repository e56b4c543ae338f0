/*
 * Reads a float with invariant culture, so the decimal separator is always a dot. "1.5" and "2e3"
 * parse, while "1,5" fails and leaves 0.
 */
using System.Globalization;

namespace Vnml
{
    /// <summary>
    /// 実数の引数
    /// </summary>
    public class VnmlArgTypeFloat : VnmlArgType
    {
        /// <summary>値（省略時は0）</summary>
        public float value { get; private set; }

        protected override void SetDefault() { value = 0f; }

        protected override bool Parse(string _text)
        {
            float result;
            if ( !float.TryParse(_text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ) return false;
            value = result;
            return true;
        }
    }
}
