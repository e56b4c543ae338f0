/*
 * Builds the VNML engine used for scenario playback and registers its commands in stages. The
 * constructor adds the commands that need no scene objects. The Register methods then add commands
 * bound to specific Images, AudioSources, GameObjects and the tutorial guide, and
 * RatPlayer.Initialize calls each of them once on a fresh instance. CreateForBuild instead
 * registers every scene-bound command type with null references, which gives an engine that knows
 * all command types without any scene present.
 */
using UnityEngine;
using UnityEngine.UI;
using Vnml;

namespace RAT
{
    /// <summary>
    /// RAT始動クラス
    /// </summary>
    public class RatEngine
    {
        /// <summary>VNMLエンジン</summary>
        public VnmlEngine vnmlEngine { get; protected set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RatEngine()
        {
            // Every RatEngine owns its own VnmlEngine. The commands registered here are the same
            // for runtime and for CreateForBuild, so only the scene-bound commands differ between
            // the two paths.
            vnmlEngine = new VnmlEngine();
            vnmlEngine.RegisterCommand(new RatCommandMemory());
            vnmlEngine.RegisterCommand(new RatCommandLoadScene());
            vnmlEngine.RegisterCommand(new RatCommandSendMessage());
            vnmlEngine.RegisterCommand(new RatCommandAnimation());
            vnmlEngine.RegisterCommand(new RatCommandTutorial());
            vnmlEngine.RegisterCommand(new RatCommandMovie());
            vnmlEngine.RegisterCommand(new RatCommandSprite());
        }

        /// <summary>
        /// 背景描画オブジェクトの登録
        /// </summary>
        /// <param name="_bgImage"></param>
        /// <param name="_eventImage"></param>
        /// <param name="_eventImage2"></param>
        /// <param name="_eventImage3"></param>
        /// <param name="_eventImage4"></param>
        public void RegisterBG(Image _bgImage, Image _eventImage, Image _eventImage2, Image _eventImage3, Image _eventImage4)
        {
            // The background and the four event-CG Images go to two separate commands, and the
            // event-CG command receives all four slots in argument order.
            vnmlEngine.RegisterCommand(new RatCommandBg(_bgImage));
            vnmlEngine.RegisterCommand(new RatCommandEventCG(_eventImage, _eventImage2, _eventImage3, _eventImage4));
        }

        /// <summary>
        /// テキストウインドウ描画オブジェクトの登録
        /// </summary>
        /// <param name="_textLayer"></param>
        /// <param name="_text"></param>
        public void RegisterTextWindow(GameObject _textLayer, Text _text)
        {
            vnmlEngine.RegisterCommand(new RatCommandTextWindow(_textLayer, _text));
        }

        /// <summary>
        /// キャラクター描画オブジェクトの登録
        /// </summary>
        /// <param name="_parent"></param>
        /// <param name="_originalObj"></param>
        public void RegisterChara(GameObject _parent, GameObject _originalObj)
        {
            // The command takes the prefab original first and the parent's Transform second, the
            // reverse of this method's order. _parent is dereferenced here, so it must not be
            // null.
            vnmlEngine.RegisterCommand(new RatCommandChara(_originalObj, _parent.transform));
        }

        /// <summary>
        /// スクリーンエフェクト描画オブジェクトの登録
        /// </summary>
        /// <param name="_screenImage"></param>
        public void RegisterScreen(Image _screenImage)
        {
            vnmlEngine.RegisterCommand(new RatCommandFade(_screenImage));
        }

        /// <summary>
        /// オーディオオブジェクトの登録
        /// </summary>
        /// <param name="_bgm"></param>
        /// <param name="_se"></param>
        /// <param name="_loopSe"></param>
        /// <param name="_voice"></param>
        public void RegisterAudio(AudioSource _bgm, AudioSource _se, AudioSource _loopSe, AudioSource _voice)
        {
            vnmlEngine.RegisterCommand(new RatCommandBgm(_bgm));
            // The one-shot SE source and the looping SE source share a single command.
            vnmlEngine.RegisterCommand(new RatCommandSe(_se, _loopSe));
            vnmlEngine.RegisterCommand(new RatCommandVoice(_voice));
        }

        /// <summary>
        /// ヒント演出オブジェクトの登録
        /// </summary>
        /// <param name="_tutorialGuide"></param>
        public void RegisterTutorial(RatTutorialGuide _tutorialGuide)
        {
            vnmlEngine.RegisterCommand(new RatCommandFocus(_tutorialGuide));
        }

        /// <summary>
        /// 実行スクリプトの設定
        /// </summary>
        /// <param name="_script"></param>
        public void SetRuntimeScript(VnmlRuntimeScript _script)
        {
            vnmlEngine.SetRuntimeScript(_script);
        }

        /// <summary>
        /// ビルド時実行用オブジェクトの生成
        /// </summary>
        /// <returns></returns>
        public static RatEngine CreateForBuild()
        {
            // Starts from the constructor's commands and adds each scene-bound command with null
            // in every slot, so none of them has an object to draw or play on.
            RatEngine rat = new RatEngine();
            rat.vnmlEngine.RegisterCommand(new RatCommandBg(null));
            rat.vnmlEngine.RegisterCommand(new RatCommandEventCG(null, null, null, null));
            rat.vnmlEngine.RegisterCommand(new RatCommandChara(null, null));
            rat.vnmlEngine.RegisterCommand(new RatCommandFade(null));
            rat.vnmlEngine.RegisterCommand(new RatCommandBgm(null));
            rat.vnmlEngine.RegisterCommand(new RatCommandSe(null, null));
            rat.vnmlEngine.RegisterCommand(new RatCommandVoice(null));
            rat.vnmlEngine.RegisterCommand(new RatCommandFocus(null));
            rat.vnmlEngine.RegisterCommand(new RatCommandTextWindow(null, null));
            rat.vnmlEngine.RegisterCommand(new RatCommandMovie());
            rat.vnmlEngine.RegisterCommand(new RatCommandSprite());
            return rat;
        }
    }
}
