/*
 * Moves playback to a label. Invoke calls VnmlPlayer.Jump, which sets the next position, and the
 * player's command loop continues from that Label. A label that matches nothing is reported only
 * at run time and sends playback to the end of the script.
 */
namespace Vnml
{
    /// <summary>
    /// ラベルへ飛ぶ: &lt;Jump Label="..."/&gt;
    /// </summary>
    public class VnmlCmdJump : VnmlCommand
    {
        #region privates

        private VnmlArgTypeString argLabel = new VnmlArgTypeString();
        private VnmlArg[] args;

        #endregion

        #region public methods

        /// <summary>コンストラクタ</summary>
        public VnmlCmdJump()
        {
            args = new VnmlArg[] { new VnmlArg("Label", argLabel, false) };
        }

        public override string GetCommandName() { return "Jump"; }

        public override VnmlArg[] GetCommandArgs() { return args; }

        public override bool Invoke(VnmlPlayer _player)
        {
            _player.Jump(argLabel.value);
            return true;
        }

        #endregion
    }
}
