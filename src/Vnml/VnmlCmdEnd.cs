/*
 * Stops playback through VnmlPlayer.End. That clears isPlaying, which makes the player's command
 * loop return. Takes no arguments.
 */
namespace Vnml
{
    /// <summary>
    /// 再生の終了: &lt;End/&gt;
    /// </summary>
    public class VnmlCmdEnd : VnmlCommand
    {
        public override string GetCommandName() { return "End"; }

        public override VnmlArg[] GetCommandArgs() { return new VnmlArg[0]; }

        public override bool Invoke(VnmlPlayer _player)
        {
            _player.End();
            return true;
        }
    }
}
