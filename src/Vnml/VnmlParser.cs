/*
 * Turns VNML XML into a runtime script. Root attributes set script fields of the same name through
 * reflection. Each child element is looked up as a registered command, and its attributes (matched
 * to argument names in any case) and trimmed text content become raw strings in definition order.
 * Those strings are checked by passing them through the command's argument types. Errors are
 * collected with line numbers instead of being thrown, and errors accumulate per instance, so the
 * engine makes a new parser for each build.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace Vnml
{
    /// <summary>
    /// VNMLテキストの解析（XML → 実行スクリプト）
    /// ルート要素 &lt;Vnml&gt; の属性が実行スクリプトの設定、子要素1つが1コマンド、
    /// 属性が引数（引数名で指定）、要素の内容が引数 Text の値。
    /// </summary>
    public class VnmlParser
    {
        #region public methods

        /// <summary>
        /// 解析中の要素の行番号つきでエラーを記録（エラーがあればビルドは失敗）
        /// </summary>
        /// <param name="_key">VnmlLocale のキー</param>
        /// <param name="_args">メッセージの {0}, {1} … に入る値</param>
        public void LogError(string _key, params object[] _args)
        {
            errors.Add(VnmlLocale.Format("VnmlErrorLine", currentLine, VnmlLocale.Format(_key, _args)));
        }

        #endregion

        #region internals

        /// <summary>記録されたエラー</summary>
        internal readonly List<string> errors = new List<string>();

        /// <summary>コンストラクタ</summary>
        internal VnmlParser(VnmlEngine _engine)
        {
            engine = _engine;
        }

        /// <summary>
        /// VNMLテキストの解析
        /// </summary>
        /// <param name="_text"></param>
        /// <returns>実行スクリプト（エラーがあっても返す。errors を見ること）</returns>
        internal VnmlRuntimeScript Parse(string _text)
        {
            // The script is created before parsing so that a script is returned even after a
            // failure.
            var script = ScriptableObject.CreateInstance<VnmlRuntimeScript>();
            // Runs before any element so that each command can prepare for this build.
            foreach ( var command in engine.commands ) command.ParseInitialize(this);

            XDocument doc;
            try
            {
                // SetLineInfo is what lets LineOf cast elements to IXmlLineInfo. Null text is
                // parsed as "", which XDocument.Parse rejects with an XmlException.
                doc = XDocument.Parse(_text ?? string.Empty, LoadOptions.SetLineInfo);
            }
            catch ( XmlException e )
            {
                // The exception's own line is used because no element has been read yet.
                currentLine = e.LineNumber;
                LogError("VnmlErrorBadXml", e.Message);
                return script;
            }

            XElement root = doc.Root;
            // xmlns declarations are skipped so that they are not treated as script settings.
            foreach ( var attr in root.Attributes() ) { if ( !attr.IsNamespaceDeclaration ) SetSetting(script, attr); }

            foreach ( var element in root.Elements() )
            {
                // Set before any error for this element, including errors logged from
                // command.Parse, so they carry the element's line.
                currentLine = LineOf(element);
                // Only the local name is used, and matching ignores case.
                VnmlCommand command = engine.FindCommand(element.Name.LocalName);
                if ( command == null )
                {
                    // Unknown elements are left out of the script entirely.
                    LogError("VnmlErrorUnknownCommand", element.Name.LocalName);
                    continue;
                }

                string[] args;
                // command.Parse runs only when all arguments are valid, and it sees the argument
                // values ReadArgs has just set.
                if ( ReadArgs(command, element, out args) ) command.Parse(this);
                // Elements with invalid arguments are still added, and the stored name uses the
                // registered command's casing.
                script.commands.Add(new VnmlRuntimeScript.Command() { commandName = command.GetCommandName(), args = args });
            }
            return script;
        }

        #endregion

        #region privates

        /// <summary>VNMLエンジン</summary>
        private VnmlEngine engine;

        /// <summary>解析中の要素の行番号</summary>
        private int currentLine;

        /// <summary>要素の行番号</summary>
        private static int LineOf(XObject _obj)
        {
            // The cast works only because the document was loaded with LoadOptions.SetLineInfo.
            return ((IXmlLineInfo)_obj).LineNumber;
        }

        /// <summary>
        /// ルート要素の属性を実行スクリプトの同名のフィールドへ設定
        /// </summary>
        private void SetSetting(VnmlRuntimeScript _script, XAttribute _attr)
        {
            string name = _attr.Name.LocalName;
            string text = _attr.Value;
            // The lookup covers public instance fields in any case. If no field matches, type is
            // null, no branch runs, and the attribute is ignored silently.
            FieldInfo field = typeof(VnmlRuntimeScript).GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            Type type = field == null ? null : field.FieldType;

            if ( type == typeof(string) )
            {
                field.SetValue(_script, text);
            }
            else if ( type == typeof(int) )
            {
                int value;
                // A bad integer is reported with "Vnml" as the command name.
                if ( int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ) field.SetValue(_script, value);
                else LogError("VnmlErrorBadArgValue", "Vnml", name, text);
            }
            else if ( type == typeof(VnmlInitialStartType) )
            {
                VnmlInitialStartType value;
                // Enum.TryParse also accepts numbers, so IsDefined is needed to reject a value
                // such as "99" that names no member.
                if ( Enum.TryParse(text, true, out value) && Enum.IsDefined(typeof(VnmlInitialStartType), value) ) field.SetValue(_script, value);
                else LogError("VnmlErrorBadArgValue", "Vnml", name, text);
            }
            else if ( type == typeof(AudioClip) )
            {
                // An empty value leaves the field unchanged. A path that Resources.Load cannot
                // find stores null without an error.
                if ( string.IsNullOrEmpty(text) ) return;
                field.SetValue(_script, Resources.Load<AudioClip>(text));
            }
        }

        /// <summary>
        /// 要素の属性と内容から引数の文字列を読み、コマンドの引数に設定
        /// </summary>
        /// <returns>エラーがなければtrue</returns>
        private bool ReadArgs(VnmlCommand _command, XElement _element, out string[] _args)
        {
            string name = _command.GetCommandName();
            VnmlArg[] defs = _command.GetCommandArgs() ?? new VnmlArg[0];
            // Every slot starts as "", so an argument with no attribute counts as omitted.
            _args = Enumerable.Repeat(string.Empty, defs.Length).ToArray();
            bool ok = true;

            foreach ( var attr in _element.Attributes() )
            {
                if ( attr.IsNamespaceDeclaration ) continue;
                int index = IndexOfArg(defs, attr.Name.LocalName);
                // Attributes that match no argument are ignored; of several that match in
                // different case, the last one wins.
                if ( index < 0 ) continue;
                // Keyword values are normalized so that an attribute written bare or as "" turns
                // the keyword on.
                _args[index] = defs[index].type is VnmlArgTypeKeyword ? KeywordText(attr.Value) : attr.Value;
            }

            // 要素の内容は引数 Text（各行の前後の空白を除く）
            int textIndex = IndexOfArg(defs, "Text");
            // All descendant text has its \r removed, each line trimmed, and the whole trimmed
            // again. For example "\n  Hello\n  world  \n" becomes "Hello\nworld".
            string content = string.Join("\n", _element.Value.Replace("\r", string.Empty).Split('\n').Select(l => l.Trim())).Trim();
            // Non-empty content takes precedence over a Text attribute; commands with no Text
            // argument ignore content.
            if ( textIndex >= 0 && content.Length > 0 ) _args[textIndex] = content;

            for ( int i = 0; i < defs.Length; i++ )
            {
                // The required check comes before type parsing. Every other argument is Set, so
                // the command's argument objects hold this element's values, and omitted ones hold
                // defaults.
                if ( _args[i].Length == 0 && !defs[i].omittable )
                {
                    LogError("VnmlErrorMissingArg", name, defs[i].name);
                    ok = false;
                }
                else if ( !defs[i].type.Set(_args[i]) )
                {
                    LogError("VnmlErrorBadArgValue", name, defs[i].name, _args[i]);
                    ok = false;
                }
            }
            return ok;
        }

        /// <summary>引数名の位置（大文字小文字を区別しない、なければ-1）</summary>
        private static int IndexOfArg(VnmlArg[] _defs, string _name)
        {
            // Names are compared in any case; returns -1 if nothing matches.
            return Array.FindIndex(_defs, d => string.Equals(d.name, _name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>キーワード引数の属性値（"" や "true" は "true"、"false" は省略）</summary>
        private static string KeywordText(string _value)
        {
            // Skip="" gives "true", "False" gives "" (omitted, so false), and "yes" is kept as is
            // and then rejected by keyword Parse as a bad value.
            string value = _value.Trim();
            if ( value.Length == 0 ) return "true";
            return value.ToLowerInvariant() == "false" ? string.Empty : value;
        }

        #endregion
    }
}
