// Plain stand-in for the mobile ad SDK's rewarded video, which is not here: it shows nothing and
// at once reports the video watched, then closed, to its listener.
using System;

namespace Ads
{
    public static class RewardedVideo
    {
        /// <summary>
        /// Plays a rewarded video: finished hears the reward (amount and name) of a video watched
        /// to its end, closed that it has gone.
        /// </summary>
        public static void Show(Action<int, string> finished, Action closed)
        {
            finished(1, "rewarded");
            closed();
        }
    }
}
