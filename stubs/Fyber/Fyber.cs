// Stand-in for the Fyber rewarded-video ad service (namespaces Fyber and FyberPlugin). No ad is shown:
// every rewarded video requested plays to its end at once and reports so through the callback.
using System;

namespace Fyber
{
    public static class RewardedVideo
    {
        //-- Shows the rewarded video for the placement; onClosed gets true when it was watched to its end.
        public static void Show(string placementId, Action<bool> onClosed)
        {
            UnityEngine.Debug.Log("Rewarded video " + placementId + " played to its end");
            onClosed(true);
        }
    }
}

//-- Imported by the game's files, nothing in it is used.
namespace FyberPlugin
{
    // C# knows a namespace only through a type in it.
    internal static class Marker { }
}
