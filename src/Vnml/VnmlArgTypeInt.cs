/*
 * Reads an int after trimming, with invariant culture. "-12" parses, while "1,000", "0x10" and
 * values beyond the int range fail and leave 0.
 */
using System.Globalization;

namespace Vnml
{
    /// <summary>
    /// 整数の引数
    /// </summary>
    public class VnmlArgTypeInt : VnmlArgType
    {
        /// <summary>値（省略時は0）</summary>
        public int value { get; private set; }

        protected override void SetDefault() { value = 0; }

        protected override bool Parse(string _text)
        {
            int result;
            if ( !int.TryParse(_text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ) return false;
            value = result;
            return true;
        }
    }
}
