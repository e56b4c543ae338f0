/*
 * Base for commands. A subclass supplies its element name and argument definitions, and the
 * VnmlArgType objects in those definitions hold the current argument values. The engine, parser
 * and player call the virtual hooks at fixed points: ParseInitialize once per build, Parse for
 * each element, LoadRuntimeScript when a script is set, and Invoke for each run after SetArgs has
 * loaded that occurrence's strings. A single command instance serves every occurrence, so argument
 * values are valid only right after SetArgs or ReadArgs.
 */
using System.IO;

namespace Vnml
{
    /// <summary>
    /// VNMLコマンドの基底（仮想メソッドの既定は何もせず成功）
    /// </summary>
    public abstract class VnmlCommand
    {
        #region public methods

        /// <summary>コマンド名（VNMLの要素名、大文字小文字は区別しない）</summary>
        public abstract string GetCommandName();

        /// <summary>引数の定義（実行前・解析前に値が入る）</summary>
        public abstract VnmlArg[] GetCommandArgs();

        /// <summary>実行（失敗したらfalse：プレイヤーはエラーを出して先へ進む）</summary>
        public virtual bool Invoke(VnmlPlayer _player) { return true; }

        /// <summary>表示状態などの初期化</summary>
        public virtual void Reset(VnmlPlayer _player) { }

        /// <summary>実行スクリプトが設定された時の処理</summary>
        public virtual bool LoadRuntimeScript(VnmlRuntimeScript _script) { return true; }

        /// <summary>ローカルセーブデータの書き込み</summary>
        public virtual bool Save(VnmlPlayer _player, BinaryWriter _writer) { return true; }

        /// <summary>ローカルセーブデータの読み込み</summary>
        public virtual bool Load(VnmlPlayer _player, BinaryReader _reader, int _version) { return true; }

        /// <summary>グローバルセーブデータの書き込み</summary>
        public virtual bool SaveGlobal(VnmlPlayer _player, BinaryWriter _writer) { return true; }

        /// <summary>グローバルセーブデータの読み込み</summary>
        public virtual bool LoadGlobal(VnmlPlayer _player, BinaryReader _reader, int _version) { return true; }

        /// <summary>ビルド開始時に1度だけ呼ばれる</summary>
        public virtual bool ParseInitialize(VnmlParser _parser) { return true; }

        /// <summary>ビルド時、このコマンドの要素ごとに呼ばれる（エラーは _parser.LogError）</summary>
        public virtual bool Parse(VnmlParser _parser) { return true; }

        #endregion

        #region internals

        /// <summary>
        /// 引数の文字列を引数に設定
        /// </summary>
        /// <param name="_args"></param>
        internal void SetArgs(string[] _args)
        {
            // Definitions are matched to the strings by position, so the stored array must follow
            // the order that GetCommandArgs returns.
            VnmlArg[] defs = GetCommandArgs();
            if ( defs == null ) return;
            for ( int i = 0; i < defs.Length; i++ )
            {
                // A missing or short array gives "" for the remaining arguments, which marks them
                // omitted with default values. The result of Set is not checked here.
                defs[i].type.Set(_args != null && i < _args.Length ? _args[i] : string.Empty);
            }
        }

        /// <summary>
        /// スクリプト中のコマンドの、名前で指定した引数の文字列（なければ ""）
        /// </summary>
        internal string GetArgText(VnmlRuntimeScript.Command _data, string _argName)
        {
            // Reads the raw string from stored script data without touching the argument objects.
            // A label search, for example, does not disturb the values of the command being run.
            VnmlArg[] defs = GetCommandArgs();
            int index = defs == null ? -1 : System.Array.FindIndex(defs, d => string.Equals(d.name, _argName, System.StringComparison.OrdinalIgnoreCase));
            // An unknown argument name, a missing array or an out-of-range index each give "".
            if ( index < 0 || _data.args == null || index >= _data.args.Length ) return string.Empty;
            return _data.args[index] ?? string.Empty;
        }

        #endregion
    }
}
