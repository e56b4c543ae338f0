/*
 * Reads a byte after trimming, using invariant-culture integer syntax. " 255 " gives 255, while
 * "256", "-1" or "1.5" fail and leave 0.
 */
using System.Globalization;

namespace Vnml
{
    /// <summary>
    /// 0〜255の整数の引数
    /// </summary>
    public class VnmlArgTypeByte : VnmlArgType
    {
        /// <summary>値（省略時は0）</summary>
        public byte value { get; private set; }

        protected override void SetDefault() { value = 0; }

        protected override bool Parse(string _text)
        {
            byte result;
            if ( !byte.TryParse(_text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ) return false;
            value = result;
            return true;
        }
    }
}
