/*
 * Drives a story-only scene. It starts labelName on Awake, then polls each frame and returns to
 * the title once playback stops. In Stage8 it first sets and saves that stage's clear flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using RAT;

public class NovelManager : MonoBehaviour
{
    public string labelName = string.Empty;

    private RatPlayer ratPlayer;
    private void Awake()
    {
        ratPlayer = RatAppManager.GetPlayer();
        //起動時
        RatAppManager.LabelStart(labelName, null);
    }

    // Update is called once per frame
    void Update()
    {
        //演出再生が終わったらタイトルへ戻る
        if (!RatAppManager.IsPlaying())
        {
            if (SceneManager.GetActiveScene().name == "Stage8")
            {
                ratPlayer.stageClear008FlagOn();
                ratPlayer.WriteGlobalSaveData();
            }
            RatAppManager.instance.ReturnToTitleMenu();
        }

    }
}
