using System.Collections.Generic;
using UnityEngine;

namespace Vnml
{
    /// <summary>
    /// VNMLのメッセージ表（日本語 "ja" と英語 "en"）
    /// </summary>
    public static class VnmlLocale
    {
        #region publics

        /// <summary>現在の言語（"ja" または "en"）</summary>
        public static string currentLanguage = "ja";

        #endregion

        #region public methods

        /// <summary>
        /// 現在の言語のテキストの取得（表にないキーはキーそのもの）
        /// </summary>
        /// <param name="_key"></param>
        /// <returns></returns>
        public static string GetText(string _key)
        {
            // The result is used as a format string, so a key returned unchanged has no
            // placeholders and ignores any values.
            string[] texts;
            // A null or unknown key comes back as is, so the key itself shows instead of a
            // message.
            if ( _key == null || !table.TryGetValue(_key, out texts) ) return _key;
            // Only the exact string "en" selects English; "ja" and any other value use Japanese.
            return currentLanguage == "en" ? texts[1] : texts[0];
        }

        /// <summary>
        /// エラーメッセージの出力（Debug.LogError）
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_args">メッセージの {0}, {1} … に入る値</param>
        public static void LogError(string _key, params object[] _args)
        {
            // Callers must pass at least as many values as the message's highest placeholder index
            // plus one, or string.Format throws FormatException.
            Debug.LogError(Format(_key, _args));
        }

        /// <summary>
        /// キーのテキストに値を入れた文字列
        /// </summary>
        internal static string Format(string _key, params object[] _args)
        {
            // Looks the key up first, so formatting always uses the current language.
            string text = GetText(_key);
            // With no values the text is returned unformatted, so braces such as "{0}" stay
            // literal.
            return _args == null || _args.Length == 0 ? text : string.Format(text, _args);
        }

        #endregion

        #region privates

        /// <summary>メッセージ表（キー → { 日本語, 英語 }）</summary>
        private static readonly Dictionary<string, string[]> table = new Dictionary<string, string[]>()
        {
            { "RatAppErrorClassIsSingleton", new string[] { "RatAppManager は1つしか置けません。後から作られたものを破棄します。", "RatAppManager is a singleton; the later one is destroyed." } },
            { "RatCommandErrorObjectNotFound", new string[] { "オブジェクトが見つかりません: {0}", "Object not found: {0}" } },
            { "RatAppSysMsgConfirmOverwrite", new string[] { "上書きしてもよろしいですか？", "Overwrite this save data?" } },
            { "RatCommandErrorMemoryNoCanNotOmitted", new string[] { "Memory の No は省略できません。", "The No of Memory cannot be omitted." } },
            { "RatCommandErrorDuplicateMemoryNo", new string[] { "Memory の No が重複しています: {0}", "The No of Memory is used twice: {0}" } },
            { "VnmlErrorLine", new string[] { "{0}行目: {1}", "Line {0}: {1}" } },
            { "VnmlErrorBadXml", new string[] { "VNMLのXMLが正しくありません: {0}", "The VNML is not well-formed XML: {0}" } },
            { "VnmlErrorUnknownCommand", new string[] { "不明なコマンドです: {0}", "Unknown command: {0}" } },
            { "VnmlErrorMissingArg", new string[] { "{0} の引数 {1} は省略できません。", "The arg {1} of {0} cannot be omitted." } },
            { "VnmlErrorBadArgValue", new string[] { "{0} の引数 {1} の値が正しくありません: \"{2}\"", "The arg {1} of {0} has a bad value: \"{2}\"" } },
            { "VnmlErrorUnknownLabel", new string[] { "不明なラベルです: {0}", "Unknown label: {0}" } },
            { "VnmlErrorResourceNotFound", new string[] { "リソースが見つかりません: {0}", "Resource not found: {0}" } },
            { "VnmlErrorBuildFailed", new string[] { "VNMLのビルドに失敗しました（エラー {0} 件）。", "The VNML build failed ({0} errors)." } },
            { "VnmlErrorCommandFailed", new string[] { "コマンドの実行に失敗しました: {0}", "The command failed: {0}" } },
        };

        #endregion
    }
}
