/*
 * Runs a visual-novel scenario inside a Unity scene. Initialize builds a RatEngine bound to the
 * inspector-assigned images, audio sources and text objects, and creates a VnmlPlayer wired to the
 * text, speaker and choice callbacks. It then reads the global save blob, which carries the
 * engine's data followed by this component's progress flags and settings, and applies those
 * settings. One of the start methods then begins playback. Update advances the player each frame,
 * keeps voice-wait in step with the voice AudioSource, and fires the stored end callback once
 * playback stops. Save blobs go through the read/write delegates when set, otherwise to files
 * under GetSavePath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Vnml;

namespace RAT
{
    public class RatPlayer : MonoBehaviour
    {
        #region publics

        /// <summary>RATエンジン</summary>
        public RatEngine ratEngine { get; protected set; }

        /// <summary>VNMLエンジン</summary>
        public VnmlEngine vnmlEngine { get; protected set; }

        /// <summary>VNMLプレイヤー</summary>
        public VnmlPlayer player { get; protected set; }

        /// <summary>未読時のテキスト色</summary>
        public Color unReadTextColor = Color.white;

        /// <summary>既読時のテキスト色</summary>
        public Color alreadyReadTextColor = Color.gray;

        /// <summary>難易度初期ボリューム</summary>
        [Range(0f, 1f)] public float difficultyVolume = 0.3f;

        /// <summary>テキスト枠背景の不透明度</summary>
        [Range(0f, 1f)] public float windowFrameAlpha = 1f;

        /// <summary>画面演出の再生速度スケール</summary>
        [Range(0f, 1f)] public float screenEffectSpeedScale = 1f;

        /// <summary>BGM音量</summary>
        [Range(0f, 1f)] public float bgmVolume = 0.8f;

        /// <summary>SE音量</summary>
        [Range(0f, 1f)] public float seVolume = 0.8f;

        /// <summary>ボイス音量</summary>
        [Range(0f, 1f)] public float voiceVolume = 1f;

        /// <summary>先へ進むボタン名</summary>
        public string readNextButtonName = "Submit";

        /// <summary>テキストウインドウを消すボタン名</summary>
        public string windowHideButtonName = "Cancel";

        /// <summary>ボイス再生中は先へ進まないならばtrue</summary>
        [HideInInspector] public bool isVoiceWait = true;

        /// <summary>改ページ時にボイス演出を停止するならばtrue</summary>
        [HideInInspector] public bool isPageBreakStopVoice = true;

        /// <summary>メモリー再生中ならばtrue</summary>
        public bool isMemoryPlaying { get; protected set; }

        /// <summary>ロード中ならばtrue</summary>
        public bool isLoading { get { return player.isLoading; } }

        #endregion

        #region Inspectors

        /// <summary>スクリプトデータの参照</summary>
        public VnmlRuntimeScript runtimeScript;

        /// <summary>テキストオブジェクトの参照</summary>
        public GameObject textLayer;

        /// <summary>テキストウインドウオブジェクトの参照</summary>
        public CanvasGroup windowFrame;

        /// <summary>テキストウインドウ描画テキスト参照</summary>
        public Text windowText;

        /// <summary>語り手ウインドウオブジェクトの参照</summary>
        public GameObject tellerWindow;

        /// <summary>語り手ウインドウ描画テキスト参照</summary>
        public Text tellerText;

        /// <summary>メニューのルートオブジェクトの参照（フィールド再開時の有効化に作用）</summary>
        public GameObject novelMenuRoot;

        /// <summary>BG画像表示イメージ</summary>
        public Image backGround;

        /// <summary>CG画像表示イメージ</summary>
        public Image eventCg;

        /// <summary>CG画像表示イメージ</summary>
        public Image eventCg2;

        /// <summary>CG画像表示イメージ</summary>
        public Image eventCg3;

        /// <summary>CG画像表示イメージ</summary>
        public Image eventCg4;

        /// <summary>キャラクターのプレハブの親の参照</summary>
        public GameObject charaParent;

        /// <summary>キャラクターのプレハブのオリジナルの参照</summary>
        public GameObject charaObj;

        /// <summary>スクリーン効果用イメージ</summary>
        public Image screenImage;

        /// <summary>選択肢項目の参照</summary>
        public GameObject originalChoiceItem;

        /// <summary>BGM再生コンポーネントの参照</summary>
        public AudioSource audioBgm;

        /// <summary>SE再生コンポーネントの参照</summary>
        public AudioSource audioSe;

        /// <summary>SE再生コンポーネントの参照</summary>
        public AudioSource audioLoopSe;

        /// <summary>ボイス再生コンポーネントの参照</summary>
        public AudioSource audioVoice;

        /// <summary>ルートオブジェクトの参照</summary>
        public GameObject novelRoot;

        /// <summary>確認ダイアログの参照</summary>
        public RatConfirmDialog confirmDialog;

        /// <summary>ヒント演出コンポーネントの参照</summary>
        public RatTutorialGuide tutorialGuide;

        /// <summary>背面立ち絵立ち絵レイヤーゲームオブジェクトの参照</summary>
        public GameObject backSpriteLayer;

        /// <summary>前面立ち絵レイヤーゲームオブジェクトの参照</summary>
        public GameObject frontSpriteLayer;

        /// <summary>動画プレイヤーの参照</summary>
        public RatMovieView movieView;

        /// <summary>立ち絵描画の参照</summary>
        public RatSpriteView spriteView;

        /// <summary>選択時SEの参照</summary>
        public AudioClip selectSe;

        /// <summary>キャンセル時SEの参照</summary>
        public AudioClip cancelSe;

        /// <summary>ページ送りSEの参照</summary>
        public AudioClip pageSe;

        /// <summary>既読テキストを既読色で表示するならtrue</summary>
        [HideInInspector] public bool alreadyReadTextColorChange;

        #region additional save data

        /// <summary>ステージクリアフラグ</summary>
        [NonSerialized][HideInInspector] public bool stageClear001 = false;
        /// <summary>
        /// These flags are NonSerialized, so Unity never stores them in the scene or prefab. Their
        /// values come only from the field initializers, the flag setters and the global save data
        /// read in Initialize.
        /// </summary>
        [NonSerialized][HideInInspector] public bool stageClear002 = false;
        [NonSerialized][HideInInspector] public bool stageClear003 = false;
        [NonSerialized][HideInInspector] public bool stageClear004 = false;
        [NonSerialized][HideInInspector] public bool stageClear005 = false;
        [NonSerialized][HideInInspector] public bool stageClear006 = false;
        [NonSerialized][HideInInspector] public bool stageClear007 = false;
        [NonSerialized][HideInInspector] public bool stageClear008 = false;
        [NonSerialized][HideInInspector] public bool stageClear009 = false;
        [NonSerialized][HideInInspector] public bool stageClear010 = false;
        [NonSerialized][HideInInspector] public bool stageClear011 = false;
        [NonSerialized][HideInInspector] public bool stageClear012 = false;
        
        /// <summary>アリシア攻略フラグ</summary>
        [NonSerialized][HideInInspector] public bool orduArisia = false;

        /// <summary>シビラ攻略フラグ</summary>
        [NonSerialized][HideInInspector] public bool orduSibira = false;

        /// <summary>トトノ攻略フラグ</summary>
        [NonSerialized][HideInInspector] public bool orduTotono = false;

        /// <summary>シビラ所持フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberGetSibira = false;

        /// <summary>シビラ使用フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberSibira = false;

        /// <summary>セテラ所持フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberGetSutera = false;

        /// <summary>セテラ使用フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberSutera = false;

        /// <summary>トトノ所持フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberGetTotono = false;

        /// <summary>トトノ使用フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberTotono = false;

        /// <summary>シンデリ所持フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberGetSindeli = false;

        /// <summary>シンデリ使用フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberSindeli = false;

        /// <summary>ポミエ所持フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberGetPomie = false;

        /// <summary>ポミエ使用フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberPomie = false;

        /// <summary>アビ所持フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberGetAbi = false;

        /// <summary>アビ使用フラグ</summary>
        [NonSerialized][HideInInspector] public bool memberAbi = false;

        #endregion

        #endregion

        #region privates

        /// <summary>セーブファイル名</summary>
        private const string GlobalSaveFileName = "global.dat";

        /// <summary>グローバルセーブデータ記録時のコールバック</summary>
        public Action<byte[], string> onWriteGlobalSaveData;

        /// <summary>ローカルセーブデータ記録時のコールバック</summary>
        public Action<byte[], string> onWriteLocalSaveData;

        /// <summary>グローバルセーブデータ読み込み時のコールバック</summary>
        public Func<string, byte[]> onReadGlobalSaveData;

        /// <summary>ローカルセーブデータ読み込み時のコールバック</summary>
        public Func<string, byte[]> onReadLocalSaveData;

        /// <summary>再生が完了したら呼び出し</summary>
        private Action onPlayEnd;

        #endregion

        #region public methods

        /// <summary>VNMLコマンドの取得</summary>
        public T GetCommand<T>() where T : VnmlCommand { return ratEngine.vnmlEngine.GetCommand<T>(); }

        /// <summary>セーブファイルの保存先ディレクトリの取得</summary>
        public string GetSavePath()
        {
            // The first plugin that returns a non-empty path decides the save directory. With no
            // plugins, or none answering, the platform's persistentDataPath is used.
            if ( RatAppManager.GetPlugins() != null )
            {
                foreach ( var plugin in RatAppManager.GetPlugins() )
                {
                    string path = plugin.OnGetSavePath();
                    if ( !string.IsNullOrEmpty(path) ) return path;
                }
            }
            return Application.persistentDataPath;
        }

        /// <summary>
        /// ローカルセーブデータの記録
        /// </summary>
        /// <param name="_fileName"></param>
        public void WriteLocalSaveData(string _fileName)
        {
            // The blob is built before the delegate is checked. When onWriteLocalSaveData is set
            // it receives the blob and the file name, and no file is written here.
            var data = player.CreateSaveData();
            if ( onWriteLocalSaveData != null ) { onWriteLocalSaveData(data, _fileName); return; }

            string path = Path.Combine(GetSavePath(), _fileName);
            if ( File.Exists(path) ) File.Delete(path);
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// ローカルセーブデータの読み込み
        /// </summary>
        /// <param name="_fileName"></param>
        /// <returns></returns>
        public byte[] ReadLocalSaveData(string _fileName)
        {
            // A set read delegate fully replaces the file lookup, and its result is returned
            // unchanged. Otherwise a missing file yields null rather than an exception.
            if ( onReadLocalSaveData != null ) return onReadLocalSaveData(_fileName);

            string path = Path.Combine(GetSavePath(), _fileName);
            if ( !File.Exists(path) ) return null;
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// グローバルセーブデータの記録
        /// </summary>
        public void WriteGlobalSaveData()
        {
            // WriteAdditionalGlobalSaveData is passed to the player as the callback that writes
            // this component's fields into the global blob. The file is always global.dat, and
            // File.WriteAllBytes replaces any existing one.
            var data = player.CreateGlobalSaveData(WriteAdditionalGlobalSaveData);
            if ( onWriteGlobalSaveData != null ) { onWriteGlobalSaveData(data, GlobalSaveFileName); return; }

            File.WriteAllBytes(Path.Combine(GetSavePath(),GlobalSaveFileName), data);
            return;
        }

        /// <summary>追加のグローバルセーブデータ記録処理</summary>
        private void WriteAdditionalGlobalSaveData(BinaryWriter _bw)
        {
            // ステージクリアフラグ
            _bw.Write(stageClear001);
            // The order here is the file format, and ReadAdditionalGlobalSaveData must read the
            // same fields in the same order. From stageClear001 on, the block holds 30 booleans at
            // one byte each and 6 floats at four bytes each, 54 bytes in all. A new field has to
            // go in at the same spot in both methods.
            _bw.Write(stageClear002);
            _bw.Write(stageClear003);
            _bw.Write(stageClear004);
            _bw.Write(stageClear005);
            _bw.Write(stageClear006);
            _bw.Write(stageClear007);
            _bw.Write(stageClear008);
            _bw.Write(stageClear009);
            _bw.Write(stageClear010);
            _bw.Write(stageClear011);
            _bw.Write(stageClear012);
            
            // キャラクター攻略フラグ
            _bw.Write(orduArisia);
            _bw.Write(orduSibira);
            _bw.Write(orduTotono);

            // 難易度
            _bw.Write(difficultyVolume);

            // キャラクター所持フラグ
            _bw.Write(memberGetSibira);
            // Each character has an owned flag followed by its in-use flag, six pairs in all.
            _bw.Write(memberSibira);
            _bw.Write(memberGetSutera);
            _bw.Write(memberSutera);
            _bw.Write(memberGetTotono);
            _bw.Write(memberTotono);
            _bw.Write(memberGetSindeli);
            _bw.Write(memberSindeli);
            _bw.Write(memberGetPomie);
            _bw.Write(memberPomie);
            _bw.Write(memberGetAbi);
            _bw.Write(memberAbi);

            // Display and audio settings follow, and the three volumes form the last 12 bytes.
            _bw.Write(alreadyReadTextColorChange);
            _bw.Write(windowFrameAlpha);
            _bw.Write(screenEffectSpeedScale);
            _bw.Write(isVoiceWait);
            _bw.Write(isPageBreakStopVoice);
            _bw.Write(bgmVolume);
            _bw.Write(seVolume);
            _bw.Write(voiceVolume);
        }

        /// <summary>追加のグローバルセーブデータ読み込み処理</summary>
        private void ReadAdditionalGlobalSaveData(BinaryReader _br, int _version)
        {
            // A stream already at its end means the blob has no additional block, so every field
            // keeps its current value, such as the 0.2 difficulty set in Initialize. Once reading
            // starts, a block shorter than 54 bytes makes BinaryReader throw EndOfStreamException.
            if ( _br.BaseStream.Position >= _br.BaseStream.Length ) return;

            // ステージクリアフラグ
            stageClear001 = _br.ReadBoolean();
            stageClear002 = _br.ReadBoolean();
            stageClear003 = _br.ReadBoolean();
            stageClear004 = _br.ReadBoolean();
            stageClear005 = _br.ReadBoolean();
            stageClear006 = _br.ReadBoolean();
            stageClear007 = _br.ReadBoolean();
            stageClear008 = _br.ReadBoolean();
            stageClear009 = _br.ReadBoolean();
            stageClear010 = _br.ReadBoolean();
            stageClear011 = _br.ReadBoolean();
            stageClear012 = _br.ReadBoolean();
            
            // キャラクター攻略フラグ
            orduArisia = _br.ReadBoolean();
            orduSibira = _br.ReadBoolean();
            orduTotono = _br.ReadBoolean();

            // 難易度
            difficultyVolume = _br.ReadSingle();

            // キャラクター所持フラグ
            memberGetSibira = _br.ReadBoolean();
            memberSibira = _br.ReadBoolean();
            memberGetSutera = _br.ReadBoolean();
            memberSutera = _br.ReadBoolean();
            memberGetTotono = _br.ReadBoolean();
            memberTotono = _br.ReadBoolean();
            memberGetSindeli = _br.ReadBoolean();
            memberSindeli = _br.ReadBoolean();
            memberGetPomie = _br.ReadBoolean();
            memberPomie = _br.ReadBoolean();
            memberGetAbi = _br.ReadBoolean();
            memberAbi = _br.ReadBoolean();

            alreadyReadTextColorChange = _br.ReadBoolean();
            windowFrameAlpha = _br.ReadSingle();
            screenEffectSpeedScale = _br.ReadSingle();
            isVoiceWait = _br.ReadBoolean();
            isPageBreakStopVoice = _br.ReadBoolean();
            // The three volumes go through their setters so the BGM, SE and voice AudioSources
            // change at once. This requires those sources to be assigned.
            SetBgmVolume(_br.ReadSingle());
            SetSeVolume(_br.ReadSingle());
            SetVoiceVolume(_br.ReadSingle());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // A new RatEngine and VnmlPlayer are built on every call. Calling Initialize again, as
            // LoadWait does, therefore replaces all registered commands and all player state.
            ratEngine = new RatEngine();
            ratEngine.RegisterBG(backGround, eventCg, eventCg2, eventCg3, eventCg4);
            ratEngine.RegisterChara(charaParent, charaObj);
            ratEngine.RegisterScreen(screenImage);
            ratEngine.RegisterAudio(audioBgm, audioSe, audioLoopSe, audioVoice);
            ratEngine.RegisterTutorial(tutorialGuide);
            ratEngine.RegisterTextWindow(textLayer, windowText);

            if ( RatAppManager.GetPlugins() != null )
            {
                // Plugins add their commands after the built-in ones and before the script is
                // handed to the engine.
                foreach ( var plugin in RatAppManager.GetPlugins() ) plugin.OnRegisterCommandOnRuntime(ratEngine.vnmlEngine);
            }

            // 実行スクリプトの設定
            if ( runtimeScript != null )
            {
                // The locale language is taken from the script itself and switched before the
                // script is set on the engine.
                VnmlLocale.currentLanguage = runtimeScript.language;
                ratEngine.SetRuntimeScript(runtimeScript);
            }

            // プレイヤーの生成
            player = new VnmlPlayer();
            // The four callbacks are attached before Setup is called with the engine.
            player.onUpdateText = OnUpdateText;
            player.onUpdateTeller = OnUpdateTeller;
            player.onCreateChoice = OnCreateChoice;
            player.onClearChoices = OnClearChoices;
            
            // プレイヤーの設定
            player.Setup(ratEngine.vnmlEngine);

            // シナリオが設定されていない場合は以下を実行しない
            if ( runtimeScript == null ) return;

            // 初期の難易度
            difficultyVolume = 0.2f;

            // 初期値
            bgmVolume = 0.8f;
            seVolume = 0.8f;

            // グローバルデータの読み込み
            byte[] data = null;
            // The defaults just set (difficulty 0.2, BGM and SE 0.8) survive only when no global
            // data is found, or when the data has no additional block. A set read delegate is
            // asked first, and a null from it counts as no data. Otherwise global.dat is read from
            // the save directory if it exists.
            if ( onReadGlobalSaveData != null ) { data = onReadGlobalSaveData(GlobalSaveFileName); }
            else if ( File.Exists(Path.Combine(GetSavePath(), GlobalSaveFileName)) ) {
                data = File.ReadAllBytes(Path.Combine(GetSavePath(), GlobalSaveFileName));
                Debug.Log(Path.Combine(GetSavePath()));
            }

            // LoadGlobalSaveData receives ReadAdditionalGlobalSaveData as the callback for this
            // component's own fields.
            if ( data != null ) player.LoadGlobalSaveData(data, ReadAdditionalGlobalSaveData);

            // 音回りの設定
            SetDifficultyVolume(difficultyVolume);
            // The setters push the final values to the AudioSources, the window CanvasGroup and
            // the fade command. So audioBgm, audioSe, audioVoice and windowFrame must be assigned
            // whenever a script is set.
            SetBgmVolume(bgmVolume);
            SetSeVolume(seVolume);
            SetVoiceVolume(voiceVolume);
            SetWindowFrameAlpha(windowFrameAlpha);
            SetScreenEffectSpeedScale(screenEffectSpeedScale);
        }

        /// <summary>
        /// 初期から始める
        /// </summary>
        /// <param name="_onEnd"></param>
        public void InitialStart(Action _onEnd)
        {
            // The end callback is stored before playback starts, and Update calls it once the
            // player stops playing. Clear and Reset both run before Start here, unlike in
            // LoadStart and LabelStart.
            onPlayEnd = _onEnd;
            player.Clear();
            player.Reset();
            player.Start();
        }

        /// <summary>
        /// データをロードして始める
        /// </summary>
        /// <param name="_saveData"></param>
        /// <param name="_onEnd"></param>
        public void LoadStart(byte[] _saveData, Action _onEnd)
        {
            onPlayEnd = _onEnd;
            // Loading can leave the player in its loading state, so starting is deferred to
            // LoadWaitStart instead of calling Start here.
            player.LoadSaveData(_saveData);
            StartCoroutine(LoadWaitStart());
        }

        /// <summary>
        /// Waits each frame until isLoading clears, then restacks both sprite layers by z so
        /// restored sprites draw in order. Only then does it start the player.
        /// </summary>
        private IEnumerator LoadWaitStart()
        {
            yield return new WaitWhile(() => player.isLoading);
            UpdateOrder(backSpriteLayer);
            UpdateOrder(frontSpriteLayer);
            player.Start();
        }

        /// <summary>
        /// ラベルを指定して始める
        /// </summary>
        /// <param name="_labelName"></param>
        public void LabelStart(string _labelName)
        {
            // Keeps whatever onPlayEnd was stored earlier and does not call Clear. It resets,
            // jumps to the named label and starts.
            player.Reset();
            player.Jump(_labelName);
            player.Start();
        }

        /// <summary>
        /// 中断
        /// </summary>
        public void Suspend()
        {
            // Pauses the looping SE, hides the whole novel root and pauses the player. Resume
            // reverses these steps and also unpauses the BGM source.
            if ( audioLoopSe != null ) audioLoopSe.Pause();
            novelRoot.SetActive(false);
            player.Pause(true);
        }


        /// <summary>
        /// 再開
        /// </summary>
        public void Resume()
        {
            if ( audioBgm != null ) audioBgm.UnPause();
            if ( audioLoopSe != null ) audioLoopSe.UnPause();
            novelRoot.SetActive(true);
            player.Pause(false);
        }

        /// <summary>
        /// 実行スクリプトの読み込み
        /// </summary>
        /// <param name="_runtimeScriptFileName"></param>
        /// <param name="_onComplete"></param>
        public void LoadRuntimeScript(string _runtimeScriptFileName, Action _onComplete)
        {
            // The file name is appended to streamingAssetsPath with no separator, so it must begin
            // with one.
            var web_req = UnityWebRequest.Get(Application.streamingAssetsPath + _runtimeScriptFileName);
            web_req.SendWebRequest();
            StartCoroutine(LoadWait(web_req, _onComplete));
        }

        private IEnumerator LoadWait(UnityWebRequest _web_req, Action _onComplete)
        {
            // isDone turns true on success and on failure alike. The request is then disposed, and
            // Initialize runs before _onComplete, so the callback can already use player.
            yield return new WaitWhile(() => { return !_web_req.isDone; });
            _web_req.Dispose();

            Initialize();

            if ( _onComplete != null ) _onComplete();
        }

        /// <summary>
        /// 回想コマンド再生
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_onEnd"></param>
        public void PlayMemory(RatCommandMemory.MemoryData _data, Action _onEnd)
        {
            // isMemoryPlaying stays true until the memory command fires onEndMemory. That handler
            // removes itself first so it runs only once, then clears the flag and calls _onEnd.
            isMemoryPlaying = true;
            var cmd_memory = GetCommand<RatCommandMemory>();
            cmd_memory.onEndMemory = ()=>
            {
                cmd_memory.onEndMemory = null;
                isMemoryPlaying = false;
                if ( _onEnd != null ) _onEnd();
            };

            // _data.command is used as the jump target after Reset, and onPlayEnd is left as it
            // was.
            player.Reset();
            player.Jump(_data.command);
            player.Start();
        }

        /// <summary>
        /// チュートリアルコマンド再生
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_onEnd"></param>
        public void PlayTutorial(RatCommandTutorial.TutorialData _data, Action _onEnd)
        {
            // The menu root is hidden for the tutorial and shown again by the one-shot
            // onEndTutorial handler. That handler also removes itself before calling _onEnd.
            if ( novelMenuRoot != null ) novelMenuRoot.SetActive(false);

            var cmd_tutorial = GetCommand<RatCommandTutorial>();
            cmd_tutorial.onEndTutorial = ()=>
            {
                if ( novelMenuRoot != null ) novelMenuRoot.SetActive(true);
                cmd_tutorial.onEndTutorial = null;
                if ( _onEnd != null ) _onEnd();
            };

            player.Reset();
            player.Jump(_data.command);
            player.Start();
        }

        //------------------------------------------------------------------
        //　ステージクリアフラグ関連
        //------------------------------------------------------------------
        public void stageClear001FlagOn()
        {
            // Each of these methods only sets its flag to true. Apart from loading global data,
            // nothing here sets a flag back, and the change reaches storage only when
            // WriteGlobalSaveData runs.
            stageClear001 = true;
        }
        
        public void stageClear002FlagOn()
        {
            stageClear002 = true;
        }
        
        public void stageClear003FlagOn()
        {
            stageClear003 = true;
        }
        
        public void stageClear004FlagOn()
        {
            stageClear004 = true;
        }
        
        public void stageClear005FlagOn()
        {
            stageClear005 = true;
        }
        
        public void stageClear006FlagOn()
        {
            stageClear006 = true;
        }
        
        public void stageClear007FlagOn()
        {
            stageClear007 = true;
        }
        
        public void stageClear008FlagOn()
        {
            stageClear008 = true;
        }
        
        public void stageClear009FlagOn()
        {
            stageClear009 = true;
        }
        
        public void stageClear010FlagOn()
        {
            stageClear010 = true;
        }
        
        public void stageClear011FlagOn()
        {
            stageClear011 = true;
        }
        
        public void stageClear012FlagOn()
        {
            stageClear012 = true;
        }

        //------------------------------------------------------------------
        //　キャラクター攻略フラグ関連
        //------------------------------------------------------------------
        public void orduArisiaFlagOn()
        {
            orduArisia = true;
        }
        
        public void orduSibiraFlagOn()
        {
            orduSibira = true;
        }
        
        public void orduTotonoFlagOn()
        {
            orduTotono = true;
        }

        //------------------------------------------------------------------
        //　キャラクター所持フラグ関連
        //------------------------------------------------------------------
        /// <summary>シビラ所持フラグON</summary>
        public void SetMemberGetSibira()
        {
            memberGetSibira = true;
        }
        
        /// <summary>シビラ使用フラグON</summary>
        public void SetMemberSibira()
        {
            memberSibira = true;
        }
   
        /// <summary>セテラ所持フラグON</summary>
        public void SetMemberGetSutera()
        {
            memberGetSutera = true;
        }
        
        /// <summary>セテラ使用フラグON</summary>
        public void SetMemberSutera()
        {
            memberSutera = true;
        }
        
        /// <summary>トトノ所持フラグON</summary>
        public void SetMemberGetTotono()
        {
            memberGetTotono = true;
        }
        
        /// <summary>トトノ使用フラグON</summary>
        public void SetMemberTotono()
        {
            memberTotono = true;
        }
        
        /// <summary>シンデリ所持フラグON</summary>
        public void SetMemberGetSindeli()
        {
            memberGetSindeli = true;
        }
        
        /// <summary>シンデリ使用フラグON</summary>
        public void SetMemberSindeli()
        {
            memberSindeli = true;
        }
        
        /// <summary>ポミエ所持フラグON</summary>
        public void SetMemberGetPomie()
        {
            memberGetPomie = true;
        }
        
        /// <summary>ポミエ使用フラグON</summary>
        public void SetMemberPomie()
        {
            memberPomie = true;
        }
        
        /// <summary>アビ所持フラグON</summary>
        public void SetMemberGetAbi()
        {
            memberGetAbi = true;
        }
        
        /// <summary>アビ使用フラグON</summary>
        public void SetMemberAbi()
        {
            memberAbi = true;
        }

        /// <summary>BGM音量の設定</summary>
        public void SetBgmVolume(float _volume)
        {
            // Each setter stores the value and applies it straight to its component, which must be
            // assigned. No clamping happens, so the 0 to 1 Range limits values only in the
            // Inspector.
            bgmVolume = _volume;
            audioBgm.volume = bgmVolume;
        }

        /// <summary>BGM音量の取得</summary>
        public float GetBgmVolume() { return bgmVolume; }

        /// <summary>SE音量の設定</summary>
        public void SetSeVolume(float _volume)
        {
            seVolume = _volume;
            audioSe.volume = seVolume;
        }

        /// <summary>SE音量の取得</summary>
        public float GetSeVolume() { return seVolume; }

        /// <summary>ボイス音量の設定</summary>
        public void SetVoiceVolume(float _volume)
        {
            voiceVolume = _volume;
            audioVoice.volume = voiceVolume;
        }

        /// <summary>ボイス音量の取得</summary>
        public float GetVoiceVolume() { return voiceVolume; }

        /// <summary>テキスト枠背景の不透明度の設定</summary>
        public void SetWindowFrameAlpha(float _alpha)
        {
            windowFrameAlpha = _alpha;
            // The CanvasGroup alpha also scales every child under the frame.
            windowFrame.alpha = windowFrameAlpha;
        }

        /// <summary>テキスト枠背景の不透明度の取得</summary>
        public float GetWindowFrameAlpha() { return windowFrameAlpha; }

        /// <summary>難易度の設定</summary>
        public void SetDifficultyVolume(float _diff)
        {
            difficultyVolume = _diff;
        }

        /// <summary>難易度の取得</summary>
        public float GetDifficultyVolume() { return difficultyVolume; }

        /// <summary>画面演出の再生速度スケールの設定</summary>
        public void SetScreenEffectSpeedScale(float _scale)
        {
            // Without a registered fade command the method returns before storing, so
            // screenEffectSpeedScale also stays unchanged.
            var fade = GetCommand<RatCommandFade>();
            if ( fade == null ) return;

            screenEffectSpeedScale = _scale;
            fade.effectSpeedScale = screenEffectSpeedScale;
        }

        /// <summary>画面演出の再生速度スケールの取得</summary>
        public float GetScreenEffectSpeedScale() { return screenEffectSpeedScale; }

        /// <summary>選択が決まった時のSE再生</summary>
        public void PlaySelectSE()
        {
            // PlayOneShot lets these clips overlap on the SE source without replacing its assigned
            // clip. A missing source or clip skips playback.
            if ( audioSe == null || selectSe == null ) return;
            audioSe.PlayOneShot(selectSe);
        }

        /// <summary>キャンセルが決まった時のSE再生</summary>
        public void PlayCancelSE()
        {
            if ( audioSe == null || cancelSe == null ) return;
            audioSe.PlayOneShot(cancelSe);
        }

        /// <summary>改ページ時のSE再生</summary>
        public void PlayPageSE()
        {
            if ( audioSe == null || pageSe == null ) return;
            audioSe.PlayOneShot(pageSe);
        }

        /// <summary>レイヤーのオーダー整列</summary>
        public void UpdateOrder(GameObject _layer)
        {
            // Children are sorted by local z in ascending order, and each is moved to the end in
            // turn, so sibling order ends up matching z. For z values 5, -1 and 2 the order
            // becomes -1, 2, 5. In a Canvas later siblings draw on top, so the z 5 child is
            // front-most.
            var list = new List<Transform>();
            for ( int i = 0; i < _layer.transform.childCount; i++ ) { list.Add(_layer.transform.GetChild(i)); }
            list.Sort((t1, t2) => t1.localPosition.z < t2.localPosition.z ? -1 : 1);
            foreach ( var t in list ) { t.SetAsLastSibling(); }
        }

        #endregion

        #region privates

        /// <summary>
        /// Does nothing until Initialize has created the player.
        /// </summary>
        void Update()
        {
            if ( player == null ) return;

            // ボイス待ちが有効な場合、ボイス演出の終了を待つ
            if ( isVoiceWait )
            {
                // With voice wait on, the player's flag mirrors whether the voice source is
                // playing and is written only when it differs. With no voice source the flag is
                // left as it is, and with voice wait off it is forced to false.
                if ( audioVoice != null )
                {
                    if ( audioVoice.isPlaying )
                    {
                        if ( !player.isVoiceWait ) player.isVoiceWait = true;
                    }
                    else
                    {
                        if ( player.isVoiceWait ) player.isVoiceWait = false;
                    }
                }
            }
            else
            {
                if ( player.isVoiceWait ) player.isVoiceWait = false;
            }

            // 読み進めボタン
            if ( Input.GetButtonDown(readNextButtonName) ) OnReadNext();

            // プレイヤーの更新
            RatAppManager.GetPlayer().player.isCtrlSkip = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            // Skip is read from either Control key and set on the player RatAppManager returns,
            // just before this player advances by the frame's deltaTime.
            player.Update(Time.deltaTime);

            // 終わっていたらコールバック処理
            if ( !player.isPlaying && onPlayEnd != null )
            {
                // The callback is copied and cleared before it runs, so it fires once per stop. It
                // can also store a new callback, for example through InitialStart, without that
                // one being lost.
                var onEnd = onPlayEnd;
                onPlayEnd = null;
                onEnd();
            }
        }

        /// <summary>テキストの更新コールバック</summary>
        private void OnUpdateText(string _text, bool _isRead)
        {
            // Read text takes alreadyReadTextColor only when alreadyReadTextColorChange is on, and
            // every other line uses unReadTextColor. Empty text stops a playing voice when
            // isPageBreakStopVoice is set, and then the text is assigned.
            if ( windowText == null ) return;

            // 既読・未読による文字色の変更
            if ( alreadyReadTextColorChange & _isRead ) { windowText.color = alreadyReadTextColor; } else { windowText.color = unReadTextColor; }

            // テキストを空にしたら音声の再生を止める
            if ( isPageBreakStopVoice && string.IsNullOrEmpty(_text) && audioVoice != null && audioVoice.isPlaying ) audioVoice.Stop();

            // テキストのセット
            windowText.text = _text;
        }

        private void OnUpdateTeller(string _text)
        {
            // An empty or null speaker name hides both the speaker window and its text. Any other
            // name is written first, and then both are shown.
            if ( tellerWindow == null ) return;

            // テキストの有無でアクティブの切り替え
            if ( string.IsNullOrEmpty(_text) )
            {
                tellerWindow.SetActive(false);
                tellerText.gameObject.SetActive(false);
            }
            else
            {
                tellerText.text = _text;
                tellerWindow.SetActive(true);
                tellerText.gameObject.SetActive(true);
            }
        }

        /// <summary>選択肢の作成コールバック</summary>
        private void OnCreateChoice(string _caption, Action _onSelect)
        {
            // Each choice is a clone of originalChoiceItem placed under the same parent and
            // recorded in choiceItems so OnClearChoices can destroy it. The template itself is not
            // recorded and survives. The clone's first Text, inactive ones included, gets the
            // caption, and its Button's listeners are replaced by one that calls _onSelect.
            var obj = Instantiate(originalChoiceItem, originalChoiceItem.transform.parent);
            choiceItems.Add(obj);
            obj.GetComponentInChildren<Text>(true).text = _caption;
            var button = obj.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { if ( _onSelect != null ) _onSelect(); });
            obj.SetActive(true);
        }

        /// <summary>選択肢の削除コールバック</summary>
        private void OnClearChoices()
        {
            // Destroys only the clones made by OnCreateChoice, then empties the list so the next
            // set of choices starts from zero.
            foreach ( var item in choiceItems ) Destroy(item);
            choiceItems.Clear();
        }

        /// <summary>読み進めボタン</summary>
        public void OnReadNext()
        {
            // Update also calls this for readNextButtonName; before Initialize it does nothing.
            if ( player != null ) player.ReadNext();
        }

        /// <summary>セーブメニューを開く</summary>
        public void OnOpenSaveMenu()
        {
            // These three handlers only forward to the RatAppManager instance.
            RatAppManager.instance.OpenSaveMenu();
        }

        /// <summary>ロードメニューを開く</summary>
        public void OnOpenLoadMenu()
        {
            RatAppManager.instance.OpenLoadMenu();
        }

        /// <summary>オプションメニューを開く</summary>
        public void OnOpenOptionMenu()
        {
            RatAppManager.instance.OpenOptionMenu();
        }

        #endregion

        #region types

        /// <summary>選択肢の項目リスト</summary>
        private List<GameObject> choiceItems = new List<GameObject>();

        #endregion
    }
}
