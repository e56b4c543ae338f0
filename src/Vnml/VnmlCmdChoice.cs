/*
 * Each element queues one choice. Invoke only hands the caption and label to the player, which
 * shows all consecutive Choice commands together once a non-Choice command follows. Both arguments
 * are required, and the label is looked up only when its choice is picked.
 */
namespace Vnml
{
    /// <summary>
    /// 選択肢: &lt;Choice Caption="..." Label="..."/&gt;（続けて書いた選択肢はまとめて表示し、選ばれたラベルへ飛ぶ）
    /// </summary>
    public class VnmlCmdChoice : VnmlCommand
    {
        #region privates

        private VnmlArgTypeString argCaption = new VnmlArgTypeString();
        private VnmlArgTypeString argLabel = new VnmlArgTypeString();
        private VnmlArg[] args;

        #endregion

        #region public methods

        /// <summary>コンストラクタ</summary>
        public VnmlCmdChoice()
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Caption", argCaption, false),
                new VnmlArg("Label", argLabel, false)
            };
        }

        public override string GetCommandName() { return "Choice"; }

        public override VnmlArg[] GetCommandArgs() { return args; }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Nothing is shown here; the player's command loop decides when the queued choices are
            // presented.
            _player.AddChoice(argCaption.value, argLabel.value);
            return true;
        }

        #endregion
    }
}
