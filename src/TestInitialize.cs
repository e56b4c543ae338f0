/*
 * Runs automatically at startup, after the first scene loads, and sets a windowed 1280×720
 * resolution.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class TestInitialize
{
    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeMethodLoad()
    {
        Debug.Log("After Scene is loaded and game is running");
        //解像度設定(横サイズ, 縦サイズ, 画面モード)
        //解像度1280×720(16：9)
        Screen.SetResolution(1280, 720, false);
    }
}
