/*
 * Holds a built VNML script as a Unity ScriptableObject asset: an ordered list of commands, each a
 * command name with its positional argument strings, plus the script's language, start settings
 * and two music clips. The type has no methods, so other code reads and writes these public fields
 * directly. The defaults describe a Japanese script that starts from a label, with no start scene
 * and a start point ID of -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vnml
{
    /// <summary>
    /// ビルド済みのVNMLスクリプト（設定とコマンド列）
    /// </summary>
    public class VnmlRuntimeScript : ScriptableObject
    {
        #region types

        /// <summary>
        /// スクリプト中の1コマンド
        /// </summary>
        [Serializable]
        public class Command
        {
            /// <summary>コマンド名（登録されたコマンドの GetCommandName()）</summary>
            public string commandName;

            /// <summary>引数の文字列（GetCommandArgs() の順、省略は ""）</summary>
            public string[] args;
        }

        #endregion

        #region publics

        /// <summary>コマンド列</summary>
        public List<Command> commands = new List<Command>();

        /// <summary>スクリプトの言語（"ja" または "en"）</summary>
        public string language = "ja";

        /// <summary>初期スタートの種類</summary>
        public VnmlInitialStartType initialStartType = VnmlInitialStartType.LabelStart;

        /// <summary>初期スタートのシーン名（LoadScene のとき）</summary>
        public string initialStartSceneName = string.Empty;

        /// <summary>初期スタートの開始地点ID（LoadScene のとき）</summary>
        public int initialStartPointId = -1;

        /// <summary>ステージ1〜15の開始シーン名</summary>
        public string startSceneName001 = string.Empty;
        /// <summary>
        /// Stages 2 to 15 each have their own field rather than an array slot, so there is no index
        /// to loop over, and every one starts as an empty string.
        /// </summary>
        public string startSceneName002 = string.Empty;
        public string startSceneName003 = string.Empty;
        public string startSceneName004 = string.Empty;
        public string startSceneName005 = string.Empty;
        public string startSceneName006 = string.Empty;
        public string startSceneName007 = string.Empty;
        public string startSceneName008 = string.Empty;
        public string startSceneName009 = string.Empty;
        public string startSceneName010 = string.Empty;
        public string startSceneName011 = string.Empty;
        public string startSceneName012 = string.Empty;
        public string startSceneName013 = string.Empty;
        public string startSceneName014 = string.Empty;
        public string startSceneName015 = string.Empty;

        /// <summary>タイトルBGM</summary>
        public AudioClip titleBgm;

        /// <summary>回想モードBGM</summary>
        public AudioClip memoryBgm;

        #endregion
    }
}
