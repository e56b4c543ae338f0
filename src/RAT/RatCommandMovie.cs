/*
 * Plays a named movie through the movie view of the current RatPlayer and pauses the script player
 * while it runs. The callback handed to Play unpauses the player.
 */
using Vnml;

namespace RAT
{
    #region RatCommandMovie
    /// <summary>
    /// "Movie" command: plays a movie on RatPlayer.movieView and holds the player until it ends.
    /// </summary>
    public class RatCommandMovie : VnmlCommand
    {
        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArg[] args;

        public RatCommandMovie()
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Name", argName, false)
            };
        }

        public override string GetCommandName()
        {
            return "Movie";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            RatMovieView view = GetView();
            if (view == null)
            {
                VnmlLocale.LogError("RatCommandErrorObjectNotFound", "movieView");
                return false;
            }

            // The pause comes before Play and is undone at once when Play returns false, so a
            // movie that cannot start does not leave the script paused.
            _player.Pause(true);
            if (!view.Play(argName.value, () => { _player.Pause(false); }))
            {
                _player.Pause(false);
                VnmlLocale.LogError("RatCommandErrorObjectNotFound", "Movie/" + argName.value);
                return false;
            }
            return true;
        }

        public override void Reset(VnmlPlayer _player)
        {
            // GetView returns null when there is no RatPlayer, so Reset does nothing then.
            RatMovieView view = GetView();
            if (view != null)
                view.Stop();
        }

        private static RatMovieView GetView()
        {
            RatPlayer ratPlayer = RatAppManager.GetPlayer();
            if (ratPlayer == null)
                return null;

            return ratPlayer.movieView;
        }
    }
    #endregion RatCommandMovie
}
