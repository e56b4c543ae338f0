namespace Vnml
{
    /// <summary>
    /// コマンド引数の定義（名前・型・省略可否）
    /// </summary>
    public class VnmlArg
    {
        #region publics

        /// <summary>引数名（VNMLの属性名）</summary>
        public readonly string name;

        /// <summary>引数の型（値の格納先）</summary>
        public readonly VnmlArgType type;

        /// <summary>省略できるならtrue</summary>
        public readonly bool omittable;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_type"></param>
        /// <param name="_omittable"></param>
        public VnmlArg(string _name, VnmlArgType _type, bool _omittable)
        {
            name = _name;
            type = _type;
            omittable = _omittable;
        }

        #endregion
    }
}
