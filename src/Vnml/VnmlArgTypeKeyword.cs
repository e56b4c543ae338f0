/*
 * Only the text "true", checked after trimming and lowercasing, sets value. Omitted text leaves
 * false, and any other text is a parse failure.
 */
namespace Vnml
{
    /// <summary>
    /// キーワードの引数（書かれていれば有効。VNMLでは属性があれば "true" として格納）
    /// </summary>
    public class VnmlArgTypeKeyword : VnmlArgType
    {
        /// <summary>書かれていればtrue</summary>
        public bool value { get; private set; }

        protected override void SetDefault() { value = false; }

        protected override bool Parse(string _text)
        {
            if ( _text.Trim().ToLowerInvariant() != "true" ) return false;
            value = true;
            return true;
        }
    }
}
