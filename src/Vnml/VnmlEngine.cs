/*
 * Holds the registered commands. The six built-in commands are added in the constructor, and
 * others can be added or replaced by name. Build turns VNML text into a runtime script through a
 * fresh VnmlParser, but it does not install the script; the caller passes the result to
 * SetRuntimeScript, which the player later reads through runtimeScript. Command instances are
 * shared by the parser and the player, and all name lookups ignore case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vnml
{
    /// <summary>
    /// VNMLエンジン（コマンドの登録・実行スクリプトの設定・ビルド）
    /// </summary>
    public class VnmlEngine
    {
        #region public methods

        /// <summary>
        /// コンストラクタ（組み込みコマンドの登録）
        /// </summary>
        public VnmlEngine()
        {
            RegisterCommand(new VnmlCmdLabel());
            RegisterCommand(new VnmlCmdJump());
            RegisterCommand(new VnmlCmdText());
            RegisterCommand(new VnmlCmdChoice());
            RegisterCommand(new VnmlCmdFlag());
            RegisterCommand(new VnmlCmdEnd());
        }

        /// <summary>
        /// コマンドの登録（同じ名前のコマンドは、大文字小文字を区別せず、同じ位置で置き換え）
        /// </summary>
        /// <param name="_command"></param>
        public void RegisterCommand(VnmlCommand _command)
        {
            // Replacing in place keeps registration order, which WriteBlocks and GetCommand
            // follow. For example, registering a command named "text" takes VnmlCmdText's slot at
            // index 2.
            int index = commands.FindIndex(c => string.Equals(c.GetCommandName(), _command.GetCommandName(), StringComparison.OrdinalIgnoreCase));
            if ( index >= 0 ) commands[index] = _command; else commands.Add(_command);
        }

        /// <summary>
        /// 型でコマンドを取得（なければnull）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetCommand<T>() where T : VnmlCommand
        {
            // Returns the first match in registration order, and an instance of a derived type
            // also matches T.
            foreach ( var command in commands ) { if ( command is T ) return (T)command; }
            return null;
        }

        /// <summary>
        /// 実行スクリプトの設定（各コマンドの LoadRuntimeScript を呼ぶ）
        /// </summary>
        /// <param name="_script"></param>
        public void SetRuntimeScript(VnmlRuntimeScript _script)
        {
            runtimeScript = _script;
            // A null script is stored without notifying the commands.
            if ( runtimeScript == null ) return;
            // The return values of LoadRuntimeScript are ignored.
            foreach ( var command in commands ) command.LoadRuntimeScript(runtimeScript);
        }

        /// <summary>
        /// VNMLテキストのビルド
        /// </summary>
        /// <param name="_vnmlText"></param>
        /// <returns>実行スクリプト（エラーがあればエラーを出力してnull）</returns>
        public VnmlRuntimeScript Build(string _vnmlText)
        {
            var parser = new VnmlParser(this);
            var script = parser.Parse(_vnmlText);
            // The parser collects errors instead of throwing, so success is judged by the error
            // count alone.
            if ( parser.errors.Count == 0 ) return script;

            // Each line-numbered error is logged first, then a summary with the count. The partial
            // script is discarded.
            foreach ( var error in parser.errors ) Debug.LogError(error);
            VnmlLocale.LogError("VnmlErrorBuildFailed", parser.errors.Count);
            return null;
        }

        #endregion

        #region internals

        /// <summary>登録されたコマンド（登録順）</summary>
        internal readonly List<VnmlCommand> commands = new List<VnmlCommand>();

        /// <summary>設定された実行スクリプト</summary>
        internal VnmlRuntimeScript runtimeScript { get; private set; }

        /// <summary>
        /// 名前でコマンドを取得（大文字小文字を区別しない、なければnull）
        /// </summary>
        internal VnmlCommand FindCommand(string _name)
        {
            // Returns the first registered command whose name matches in any case, or null.
            return commands.Find(c => string.Equals(c.GetCommandName(), _name, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
