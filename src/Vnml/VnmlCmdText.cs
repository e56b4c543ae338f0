/*
 * Shows one page. Teller comes from the attribute, and Text usually comes from the element's
 * content after the parser trims each line. Both are optional, so an empty element shows a blank
 * page with no teller, and that page still waits to be read.
 */
namespace Vnml
{
    /// <summary>
    /// メッセージ（1ページ）: &lt;Text Teller="語り手"&gt;本文&lt;/Text&gt;
    /// </summary>
    public class VnmlCmdText : VnmlCommand
    {
        #region privates

        private VnmlArgTypeString argTeller = new VnmlArgTypeString();
        private VnmlArgTypeString argText = new VnmlArgTypeString();
        private VnmlArg[] args;

        #endregion

        #region public methods

        /// <summary>コンストラクタ</summary>
        public VnmlCmdText()
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Teller", argTeller, true),
                new VnmlArg("Text", argText, true)
            };
        }

        public override string GetCommandName() { return "Text"; }

        public override VnmlArg[] GetCommandArgs() { return args; }

        public override bool Invoke(VnmlPlayer _player)
        {
            // ShowMessage moves the player out of the None state, which stops the command loop
            // until the page is passed.
            _player.ShowMessage(argTeller.value, argText.value);
            return true;
        }

        #endregion
    }
}
