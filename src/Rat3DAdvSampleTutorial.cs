/*
 * Polls every frame until the app is initialized and the start tutorial is unread, then plays it
 * once for this component.
 */
using UnityEngine;
using RAT;

public class Rat3DAdvSampleTutorial : MonoBehaviour
{
    bool isShow;

    void Update()
    {
        if (!isShow)
        {
            if (RatAppManager.IsInitialized() && RatAppManager.IsUnreadTutorial("TutorialGameStart"))
            {
                RatAppManager.PlayTutorial("TutorialGameStart", null);
                isShow = true;
            }
        }
    }
}
