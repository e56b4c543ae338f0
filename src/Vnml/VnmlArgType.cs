/*
 * Base for argument types. Set takes the raw attribute text and treats null or empty as omitted.
 * Any other text goes to the subclass Parse, and the subclass keeps the parsed value in its own
 * property.
 */
namespace Vnml
{
    /// <summary>
    /// コマンド引数の型の基底（文字列から値を読む）
    /// </summary>
    public abstract class VnmlArgType
    {
        #region publics

        /// <summary>省略されていればtrue（値は型の既定値）</summary>
        public bool isOmit { get; private set; } = true;

        #endregion

        #region internals

        /// <summary>
        /// 文字列から値を設定（"" は省略）
        /// </summary>
        /// <param name="_text"></param>
        /// <returns>読めなければfalse（値は既定値）</returns>
        internal bool Set(string _text)
        {
            isOmit = string.IsNullOrEmpty(_text);
            // The default is applied first, so an omitted or failed value never keeps the value
            // from an earlier element.
            SetDefault();
            if ( isOmit ) return true;
            if ( Parse(_text) ) return true;
            // Parse may have assigned a value before failing, so the default is applied again.
            SetDefault();
            return false;
        }

        /// <summary>既定値の設定</summary>
        protected abstract void SetDefault();

        /// <summary>文字列から値を読む</summary>
        protected abstract bool Parse(string _text);

        #endregion
    }
}
