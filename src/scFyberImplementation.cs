using UnityEngine;
using Fyber;

/// <summary>
/// Plays rewarded video ads through the ad service and tells the caller once a video has been
/// watched to its end.
/// </summary>
public class scFyberImplementation : MonoBehaviour
{
    public delegate void AdFinishedCallBack();

    public void PlayVideoAd(AdFinishedCallBack onFinished, string placement)
    {
        RewardedVideo.Show(placement, (playedToEnd) =>
        {
            if (playedToEnd)
            {
                onFinished();
            }
        });
    }
}
