/*
 * Marks a jump target and does nothing when run, because Invoke keeps the base no-op. The player
 * finds a label by scanning the stored Name arguments for an exact case-sensitive match, and the
 * first match wins.
 */
namespace Vnml
{
    /// <summary>
    /// ラベル（Jump・Choice の飛び先）: &lt;Label Name="..."/&gt;
    /// </summary>
    public class VnmlCmdLabel : VnmlCommand
    {
        #region privates

        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArg[] args;

        #endregion

        #region public methods

        /// <summary>コンストラクタ</summary>
        public VnmlCmdLabel()
        {
            args = new VnmlArg[] { new VnmlArg("Name", argName, false) };
        }

        public override string GetCommandName() { return "Label"; }

        public override VnmlArg[] GetCommandArgs() { return args; }

        #endregion
    }
}
