/*
 * Keeps named integer flags in a dictionary owned by the registered instance. Each Flag element
 * sets one value when run, and other code reads or writes flags through GetValue and SetValue. The
 * player clears the flags and serializes them itself inside local save data, as a count followed
 * by name and value pairs, rather than through the Save hook.
 */
using System.Collections.Generic;
using System.IO;

namespace Vnml
{
    /// <summary>
    /// 名前つきの整数値（フラグ）の設定: &lt;Flag Name="..." Value="1"/&gt;
    /// 値はローカルセーブデータに入る。
    /// </summary>
    public class VnmlCmdFlag : VnmlCommand
    {
        #region privates

        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArgTypeInt argValue = new VnmlArgTypeInt();
        private VnmlArg[] args;

        /// <summary>フラグの値</summary>
        private Dictionary<string, int> values = new Dictionary<string, int>();

        #endregion

        #region public methods

        /// <summary>コンストラクタ</summary>
        public VnmlCmdFlag()
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Name", argName, false),
                new VnmlArg("Value", argValue, false)
            };
        }

        public override string GetCommandName() { return "Flag"; }

        public override VnmlArg[] GetCommandArgs() { return args; }

        public override bool Invoke(VnmlPlayer _player)
        {
            SetValue(argName.value, argValue.value);
            return true;
        }

        /// <summary>
        /// フラグの値の取得（未設定は0）
        /// </summary>
        /// <param name="_name"></param>
        /// <returns></returns>
        public int GetValue(string _name)
        {
            int value;
            // Names are compared case-sensitively, so "flag" and "Flag" are separate. A null or
            // never-set name reads as 0.
            return _name != null && values.TryGetValue(_name, out value) ? value : 0;
        }

        /// <summary>
        /// フラグの値の設定
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_value"></param>
        public void SetValue(string _name, int _value)
        {
            // Overwrites an existing value; a new name adds an entry.
            values[_name] = _value;
        }

        #endregion

        #region internals

        /// <summary>全フラグの消去</summary>
        internal void ClearValues()
        {
            values.Clear();
        }

        /// <summary>全フラグの書き込み（数, 名前と値…）</summary>
        internal void WriteValues(BinaryWriter _writer)
        {
            // Layout: an int32 count, then each pair as a length-prefixed string and an int32.
            // ReadValues must read back in exactly this order.
            _writer.Write(values.Count);
            foreach ( var pair in values )
            {
                _writer.Write(pair.Key);
                _writer.Write(pair.Value);
            }
        }

        /// <summary>全フラグの読み込み（今の値は消える）</summary>
        internal void ReadValues(BinaryReader _reader)
        {
            // Loaded flags replace the current set entirely instead of merging with it.
            values.Clear();
            int count = _reader.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                string name = _reader.ReadString();
                // If a name repeats in the data, the later value wins.
                values[name] = _reader.ReadInt32();
            }
        }

        #endregion
    }
}
