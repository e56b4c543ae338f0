/*
 * Wraps a callback run once per player update. The callback receives the task itself and the
 * elapsed seconds, so it can end itself by calling Kill.
 */
using System;

namespace Vnml
{
    /// <summary>
    /// プレイヤーの更新ごとに呼ばれる処理（Kill されるまで続く）
    /// </summary>
    public class VnmlTask
    {
        #region publics

        /// <summary>
        /// タスクの終了（次の更新からは呼ばれない）
        /// </summary>
        public void Kill()
        {
            // This only sets a flag.
            isKilled = true;
        }

        #endregion

        #region internals

        /// <summary>終了していればtrue</summary>
        internal bool isKilled { get; private set; }

        /// <summary>更新処理（タスク, 経過秒）</summary>
        internal Action<VnmlTask, float> onUpdate;

        /// <summary>コンストラクタ</summary>
        internal VnmlTask(Action<VnmlTask, float> _onUpdate)
        {
            // The callback is stored as given, without a null check.
            onUpdate = _onUpdate;
        }

        #endregion
    }
}
