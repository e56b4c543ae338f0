/*
 * Plays the engine's runtime script one frame at a time. Update runs tasks, counts down the wait,
 * advances typing or the auto/skip wait, and then runs commands until one puts the player into a
 * waiting state. Text commands move through ShowMessage into Typing and then WaitRead; ReadNext,
 * auto or skip calls PassPage and returns to None. Consecutive Choice commands are queued and
 * shown together, and Select jumps to the chosen label. The UI is driven only through the on*
 * callbacks. Setup must come first, and LoadSaveData must be followed by Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Vnml
{
    /// <summary>
    /// VNMLプレイヤー（実行スクリプトの再生・メッセージ表示・選択肢・セーブデータ）
    /// </summary>
    public class VnmlPlayer
    {
        #region types

        /// <summary>
        /// テキストログの1項目
        /// </summary>
        public class TextLog
        {
            /// <summary>語り手</summary>
            public string teller;

            /// <summary>本文</summary>
            public string text;
        }

        /// <summary>メッセージ・選択肢の状態</summary>
        private enum State
        {
            /// <summary>コマンドを実行する</summary>
            None,
            /// <summary>1文字ずつ表示中</summary>
            Typing,
            /// <summary>全文を表示して読み進めを待つ</summary>
            WaitRead,
            /// <summary>選択を待つ</summary>
            Choosing,
        }

        /// <summary>選択肢</summary>
        private class Choice
        {
            /// <summary>
            /// Text passed to onCreateChoice.
            /// </summary>
            public string caption;
            /// <summary>
            /// Label name handed to Jump when this choice is picked.
            /// </summary>
            public string label;
        }

        #endregion

        #region publics

        /// <summary>テキストの更新（テキスト, 既読ならtrue）</summary>
        public Action<string, bool> onUpdateText;

        /// <summary>語り手の更新（空文字列は語り手なし）</summary>
        public Action<string> onUpdateTeller;

        /// <summary>選択肢の作成（見出し, 選ばれた時に呼ぶ処理）</summary>
        public Action<string, Action> onCreateChoice;

        /// <summary>選択肢の削除</summary>
        public Action onClearChoices;

        /// <summary>再生中ならtrue（Start または LoadSaveData から End・スクリプトの終わりまで）</summary>
        public bool isPlaying { get; private set; }

        /// <summary>リソースの読み込み中ならtrue</summary>
        public bool isLoading { get { return loadingCount > 0; } }

        /// <summary>オートモード（読み進めを待たずに一定時間で進む）</summary>
        public bool isAutoMode;

        /// <summary>スキップモード（メッセージとウェイトをすぐに進める）</summary>
        public bool isSkipMode;

        /// <summary>Ctrlスキップ中（毎フレーム設定される。スキップモードと同じ働き）</summary>
        public bool isCtrlSkip;

        /// <summary>ボイス待ち（設定中はオートモードで先へ進まない）</summary>
        public bool isVoiceWait;

        /// <summary>1文字あたりの表示秒数（0以下で全文を一度に表示）</summary>
        public float textOneCharWait = 0.05f;

        /// <summary>オートモードの待ち時間の倍率</summary>
        public float autoPageWaitScale = 1f;

        /// <summary>未読メッセージでオートモードを止めるならtrue</summary>
        public bool unreadAutoStop;

        /// <summary>未読メッセージでスキップを止めるならtrue</summary>
        public bool unreadSkipStop;

        /// <summary>ウェイトの残り秒数</summary>
        public float waitTime { get; private set; }

        /// <summary>実行中（最後に実行した）コマンド</summary>
        public VnmlRuntimeScript.Command currentCommand { get; private set; }

        /// <summary>表示したメッセージのログ</summary>
        public List<TextLog> textLogs { get; private set; } = new List<TextLog>();

        #endregion

        #region public methods

        /// <summary>
        /// エンジンの設定（実行スクリプトはエンジンに設定されたもの）
        /// </summary>
        /// <param name="_engine"></param>
        public void Setup(VnmlEngine _engine)
        {
            // The script is read through the engine on each access, so a later SetRuntimeScript
            // takes effect without calling Setup again.
            engine = _engine;
        }

        /// <summary>
        /// 再生の開始（今の位置から。ロード後は表示中だったページ・選択肢を表示し直す）
        /// </summary>
        public void Start()
        {
            // With no script set, Start leaves playback stopped.
            if ( script == null )
            {
                isPlaying = false;
                return;
            }
            isPlaying = true;
            // isStarted gates Update and RunCommands. LoadSaveData sets isPlaying but not
            // isStarted, so the restored state stays frozen until this call.
            isStarted = true;

            // A restored or half-typed page is redrawn whole instead of being typed again.
            if ( state == State.Typing || state == State.WaitRead )
            {
                // Clearing goes through SetText so that isTextEmpty and the read flag sent to the
                // UI stay in step.
                if ( !isTextEmpty ) SetText(string.Empty, messageIsRead);
                if ( onUpdateTeller != null ) onUpdateTeller(messageTeller);
                ShowWholeMessage();
            }
            else if ( state == State.Choosing )
            {
                // Shows the restored choices again; the Choosing state lasts until Select.
                PresentChoices();
            }
        }

        /// <summary>
        /// 初期化（再生を止めて先頭へ、画面のテキスト・選択肢・タスクを消し、各コマンドの Reset）
        /// </summary>
        public void Reset()
        {
            // Returns to the start of the script but keeps flags, logs and read marks; Clear is
            // the method that removes those.
            isPlaying = false;
            isStarted = false;
            position = 0;
            waitTime = 0f;
            currentCommand = null;
            // Also sets state to None and drops queued choices.
            ClearScreen();
            KillTasks();
            // Without an engine there are no commands to reset.
            if ( engine == null ) return;
            foreach ( var command in engine.commands ) command.Reset(this);
        }

        /// <summary>
        /// テキスト・ログ・選択肢・フラグの消去
        /// </summary>
        public void Clear()
        {
            // Does not change position or playback. Flags live in the registered VnmlCmdFlag
            // instance, so they are cleared through it, and read marks are kept.
            ClearScreen();
            textLogs.Clear();
            engine.GetCommand<VnmlCmdFlag>().ClearValues();
        }

        /// <summary>
        /// ラベルの位置へ移動（なければエラーを出してスクリプトの終わりへ）
        /// </summary>
        /// <param name="_labelName"></param>
        public void Jump(string _labelName)
        {
            // Labels are found by comparing each Label command's raw Name string exactly, and the
            // first match wins.
            int index = -1;
            if ( script != null )
            {
                index = script.commands.FindIndex(c =>
                {
                    VnmlCommand command = engine.FindCommand(c.commandName);
                    return command is VnmlCmdLabel && command.GetArgText(c, "Name") == _labelName;
                });
            }
            // An unknown label gives index -1, which MoveTo turns into the end of the script, so
            // the next loop step ends playback.
            if ( index < 0 ) VnmlLocale.LogError("VnmlErrorUnknownLabel", _labelName);
            MoveTo(index);
        }

        /// <summary>
        /// コマンドの位置へ移動（次にそのコマンドを実行する）
        /// </summary>
        /// <param name="_command"></param>
        public void Jump(VnmlRuntimeScript.Command _command)
        {
            // The command must be found in the current script's list; otherwise the error is
            // logged and playback moves to the end.
            int index = script == null ? -1 : script.commands.IndexOf(_command);
            if ( index < 0 ) VnmlLocale.LogError("VnmlErrorUnknownCommand", _command == null ? "null" : _command.commandName);
            MoveTo(index);
        }

        /// <summary>
        /// 一時停止（停止中はコマンドの実行も文字送りもしない。タスクは動く）
        /// </summary>
        /// <param name="_isPause"></param>
        public void Pause(bool _isPause)
        {
            // Update still runs tasks while paused, because it runs them before checking isPaused.
            isPaused = _isPause;
        }

        /// <summary>
        /// 再生の終了
        /// </summary>
        public void End()
        {
            // isStarted is also cleared, so only a new Start resumes execution.
            isPlaying = false;
            isStarted = false;
            waitTime = 0f;
            // The choices UI is cleared only if it was being shown, and the message text stays on
            // screen.
            if ( state == State.Choosing && onClearChoices != null ) onClearChoices();
            choices.Clear();
            state = State.None;
        }

        /// <summary>
        /// 更新（タスク、ウェイト、文字送り、オート・スキップ、コマンドの実行）
        /// </summary>
        /// <param name="_deltaTime"></param>
        public void Update(float _deltaTime)
        {
            // Tasks run first, even when playback is stopped or paused.
            RunTasks(_deltaTime);
            if ( !isPlaying || !isStarted || isPaused ) return;

            if ( waitTime > 0f )
            {
                // Skipping clears the wait at once. Otherwise, with waitTime 0.3 and delta 0.5,
                // the wait becomes max(0, -0.2) = 0 and commands run in this same frame, with the
                // extra 0.2 dropped.
                waitTime = IsSkipping() ? 0f : Math.Max(0f, waitTime - _deltaTime);
                if ( waitTime > 0f ) return;
            }

            // Typing can finish into WaitRead this frame, but the else-if means the auto/skip
            // check waits until the next frame.
            if ( state == State.Typing ) UpdateTyping(_deltaTime);
            else if ( state == State.WaitRead ) UpdateWaitRead(_deltaTime);
            // Commands run only when no page or choice is waiting.
            if ( state != State.None ) return;

            // After a skipped or auto-passed page, commands resume in the same frame, so skipping
            // advances about one page per frame.
            RunCommands();
        }

        /// <summary>
        /// 読み進め（文字送り中は全文を表示、全文表示中は次のページへ）
        /// </summary>
        public void ReadNext()
        {
            if ( !isPlaying || !isStarted || isPaused ) return;
            // The first press finishes typing and the second passes the page. While choosing it
            // does nothing, because choices are answered through Select.
            if ( state == State.Typing ) ShowWholeMessage();
            else if ( state == State.WaitRead ) PassPage();
        }

        /// <summary>
        /// ウェイト（waitTime が尽きるまでコマンドを実行しない。スキップでは即終了）
        /// </summary>
        /// <param name="_seconds"></param>
        public void Wait(float _seconds)
        {
            // Negative values clamp to 0. RunCommands checks waitTime after each command, so a
            // wait set from Invoke stops the loop.
            waitTime = Math.Max(0f, _seconds);
        }

        /// <summary>
        /// タスクの作成（Kill されるまで Update ごとに (タスク, 経過秒) で呼ばれる）
        /// </summary>
        /// <param name="_onUpdate"></param>
        /// <returns></returns>
        public VnmlTask CreateTask(Action<VnmlTask, float> _onUpdate)
        {
            // The new task first runs on the next Update, because RunTasks iterates over a
            // snapshot.
            var task = new VnmlTask(_onUpdate);
            tasks.Add(task);
            return task;
        }

        /// <summary>
        /// リソースの読み込み（Resources.Load。読み込めなければエラーを出して null を渡す）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_path"></param>
        /// <param name="_onLoaded"></param>
        public void ResourceLoad<T>(string _path, Action<T> _onLoaded) where T : UnityEngine.Object
        {
            T asset;
            // Loading is synchronous, so isLoading is true only during the Resources.Load call;
            // finally keeps the count balanced if Load throws.
            loadingCount++;
            try { asset = Resources.Load<T>(_path); }
            finally { loadingCount--; }

            if ( asset == null ) VnmlLocale.LogError("VnmlErrorResourceNotFound", _path);
            // The callback runs before this method returns and receives null when the asset was
            // not found.
            if ( _onLoaded != null ) _onLoaded(asset);
        }

        /// <summary>
        /// ローカルセーブデータの作成
        /// （版, 位置, フラグ, 表示中のメッセージ, 選択肢, 各コマンドの Save）
        /// </summary>
        /// <returns></returns>
        public byte[] CreateSaveData()
        {
            using ( var stream = new MemoryStream() )
            using ( var writer = new BinaryWriter(stream) )
            {
                // Field order here must match LoadSaveData exactly.
                writer.Write(SaveDataVersion);
                // position already points past the command being shown, because RunCommands
                // advances it before Invoke, so a loaded game resumes after the saved page.
                writer.Write(position);
                engine.GetCommand<VnmlCmdFlag>().WriteValues(writer);

                // A page that is still typing is saved like a finished one, and LoadSaveData
                // restores it as WaitRead.
                bool hasMessage = state == State.Typing || state == State.WaitRead;
                writer.Write(hasMessage);
                if ( hasMessage )
                {
                    writer.Write(messageTeller);
                    writer.Write(messageText);
                }
                // Queued choices are saved with their labels so that Select can jump after
                // loading.
                writer.Write(choices.Count);
                foreach ( var choice in choices )
                {
                    writer.Write(choice.caption);
                    writer.Write(choice.label);
                }

                // Each command's data goes into its own length-prefixed block.
                WriteBlocks(writer, (_command, _writer) => _command.Save(this, _writer));
                // Flushes the writer so that all buffered bytes are in the stream before ToArray.
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// ローカルセーブデータの読み込み（この後の Start で続きから再生）
        /// </summary>
        /// <param name="_data"></param>
        public void LoadSaveData(byte[] _data)
        {
            // End, ClearScreen and KillTasks together leave no state from the current game behind.
            End();
            ClearScreen();
            KillTasks();
            textLogs.Clear();
            skipBlocked = false;

            using ( var reader = new BinaryReader(new MemoryStream(_data)) )
            {
                // The version is only passed to the commands' Load; the player reads its own
                // fields the same way for every version.
                int version = reader.ReadInt32();
                position = reader.ReadInt32();
                engine.GetCommand<VnmlCmdFlag>().ReadValues(reader);

                if ( reader.ReadBoolean() )
                {
                    messageTeller = reader.ReadString();
                    messageText = reader.ReadString();
                    // A restored page counts as read, and it becomes the only log entry because
                    // the log was just cleared.
                    messageIsRead = true;
                    state = State.WaitRead;
                    textLogs.Add(new TextLog() { teller = messageTeller, text = messageText });
                }
                int count = reader.ReadInt32();
                for ( int i = 0; i < count; i++ ) choices.Add(new Choice() { caption = reader.ReadString(), label = reader.ReadString() });
                // Saved choices take precedence, so the state becomes Choosing even if a page was
                // also restored.
                if ( count > 0 ) state = State.Choosing;

                // Blocks are matched to commands by name, so registration order may differ from
                // the order when saving.
                ReadBlocks(reader, (_command, _reader) => _command.Load(this, _reader, version));
            }
            // isPlaying is set but isStarted stays false after End, so nothing runs until Start.
            isPlaying = true;
        }

        /// <summary>
        /// グローバルセーブデータの作成
        /// （版, 文字送り・オートの設定, 既読, 各コマンドの SaveGlobal, 最後に _writeMore）
        /// </summary>
        /// <param name="_writeMore"></param>
        /// <returns></returns>
        public byte[] CreateGlobalSaveData(Action<BinaryWriter> _writeMore)
        {
            using ( var stream = new MemoryStream() )
            using ( var writer = new BinaryWriter(stream) )
            {
                writer.Write(SaveDataVersion);
                // These four settings must be read back in this order by LoadGlobalSaveData.
                writer.Write(textOneCharWait);
                writer.Write(autoPageWaitScale);
                writer.Write(unreadAutoStop);
                writer.Write(unreadSkipStop);

                writer.Write(readMarks.Count);
                // Read marks are written in sorted order, so the same set always gives the same
                // bytes.
                foreach ( var index in readMarks.OrderBy(i => i) ) writer.Write(index);

                WriteBlocks(writer, (_command, _writer) => _command.SaveGlobal(this, _writer));
                // Extra caller data comes after the command blocks, so _readMore must read at that
                // same point.
                if ( _writeMore != null ) _writeMore(writer);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// グローバルセーブデータの読み込み（最後に _readMore(reader, 版)）
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_readMore"></param>
        public void LoadGlobalSaveData(byte[] _data, Action<BinaryReader, int> _readMore)
        {
            using ( var reader = new BinaryReader(new MemoryStream(_data)) )
            {
                int version = reader.ReadInt32();
                textOneCharWait = reader.ReadSingle();
                autoPageWaitScale = reader.ReadSingle();
                unreadAutoStop = reader.ReadBoolean();
                unreadSkipStop = reader.ReadBoolean();

                // Loaded read marks replace the current set instead of merging with it.
                readMarks.Clear();
                int count = reader.ReadInt32();
                for ( int i = 0; i < count; i++ ) readMarks.Add(reader.ReadInt32());

                ReadBlocks(reader, (_command, _reader) => _command.LoadGlobal(this, _reader, version));
                // Receives the reader positioned right after the command blocks, together with the
                // saved version.
                if ( _readMore != null ) _readMore(reader, version);
            }
        }

        #endregion

        #region internals

        /// <summary>
        /// メッセージの表示開始（VnmlCmdText から）
        /// </summary>
        internal void ShowMessage(string _teller, string _text)
        {
            // Null becomes "", so saved and logged text is never null.
            messageTeller = _teller ?? string.Empty;
            messageText = _text ?? string.Empty;
            // Read marks are command indices in the script, so adding or removing commands before
            // a page changes which pages count as read.
            messageIsRead = readMarks.Contains(currentIndex);
            readMarks.Add(currentIndex);
            // Only an unread page turns off skip or auto mode, and only if the matching setting is
            // on.
            if ( !messageIsRead )
            {
                if ( unreadSkipStop ) isSkipMode = false;
                if ( unreadAutoStop ) isAutoMode = false;
            }
            // Blocks Ctrl skip on this unread page; skip mode itself was already turned off above.
            // PassPage clears the block.
            skipBlocked = !messageIsRead && unreadSkipStop;
            textLogs.Add(new TextLog() { teller = messageTeller, text = messageText });

            // 改ページ（前のページが消えていなければ消す）
            if ( !isTextEmpty ) SetText(string.Empty, messageIsRead);
            if ( onUpdateTeller != null ) onUpdateTeller(messageTeller);

            state = State.Typing;
            shownLength = 0;
            typeTimer = 0f;
            // The page is shown whole at once when skipping, when there is no per-character delay,
            // or when the text is empty; it still waits in WaitRead.
            if ( IsSkipping() || textOneCharWait <= 0f || messageText.Length == 0 ) ShowWholeMessage();
        }

        /// <summary>
        /// 選択肢の追加（VnmlCmdChoice から。続く選択肢をまとめて表示する）
        /// </summary>
        internal void AddChoice(string _caption, string _label)
        {
            // Only queues the choice; RunCommands presents the queue once the next command is not
            // a Choice.
            choices.Add(new Choice() { caption = _caption, label = _label });
        }

        #endregion

        #region privates

        /// <summary>セーブデータの版（2 から EventCG がレイヤーも持つ）</summary>
        private const int SaveDataVersion = 2;

        /// <summary>オートモードの待ち時間（秒、autoPageWaitScale 倍）</summary>
        private const float AutoPageWaitBase = 1f;

        /// <summary>オートモードの1文字あたりの追加待ち時間（秒、autoPageWaitScale 倍）</summary>
        private const float AutoPageWaitPerChar = 0.05f;

        /// <summary>VNMLエンジン</summary>
        private VnmlEngine engine;

        /// <summary>実行スクリプト</summary>
        private VnmlRuntimeScript script { get { return engine == null ? null : engine.runtimeScript; } }

        /// <summary>次に実行するコマンドの位置</summary>
        private int position;

        /// <summary>実行中のコマンドの位置</summary>
        private int currentIndex;

        /// <summary>Start済み（LoadSaveData の後は Start までコマンドを実行しない）</summary>
        private bool isStarted;

        /// <summary>一時停止中ならtrue</summary>
        private bool isPaused;

        /// <summary>メッセージ・選択肢の状態</summary>
        private State state = State.None;

        /// <summary>表示中のメッセージ</summary>
        private string messageTeller = string.Empty;
        /// <summary>
        /// This text and messageTeller are what CreateSaveData stores for the page on screen.
        /// </summary>
        private string messageText = string.Empty;
        /// <summary>
        /// Sent with every SetText for this page so that the UI can show read text differently.
        /// </summary>
        private bool messageIsRead;

        /// <summary>表示した文字数と文字送りの経過秒</summary>
        private int shownLength;
        /// <summary>
        /// Carries the leftover time after each whole character, so the pace does not drift.
        /// </summary>
        private float typeTimer;

        /// <summary>オートモードの経過秒</summary>
        private float autoTimer;

        /// <summary>未読メッセージのためCtrlスキップしないならtrue</summary>
        private bool skipBlocked;

        /// <summary>画面のテキストが空ならtrue</summary>
        private bool isTextEmpty;

        /// <summary>表示を待つ・表示中の選択肢</summary>
        private List<Choice> choices = new List<Choice>();

        /// <summary>既読のメッセージの位置（グローバル）</summary>
        private HashSet<int> readMarks = new HashSet<int>();

        /// <summary>タスク</summary>
        private List<VnmlTask> tasks = new List<VnmlTask>();

        /// <summary>読み込み中の数</summary>
        private int loadingCount;

        /// <summary>スキップ中ならtrue</summary>
        private bool IsSkipping()
        {
            // Skip mode always skips. Ctrl skip stops on an unread page when unreadSkipStop has
            // set skipBlocked.
            return isSkipMode || (isCtrlSkip && !skipBlocked);
        }

        /// <summary>位置の移動（負ならスクリプトの終わりへ）</summary>
        private void MoveTo(int _index)
        {
            // A negative index becomes the command count, which RunCommands treats as the end;
            // with no script the position is 0.
            position = _index >= 0 ? _index : (script == null ? 0 : script.commands.Count);
        }

        /// <summary>テキストの更新</summary>
        private void SetText(string _text, bool _isRead)
        {
            // isTextEmpty lets ShowMessage and Start skip an extra clear.
            isTextEmpty = string.IsNullOrEmpty(_text);
            if ( onUpdateText != null ) onUpdateText(_text, _isRead);
        }

        /// <summary>画面のテキスト・語り手・選択肢を消す</summary>
        private void ClearScreen()
        {
            // Unlike End, this leaves isPlaying and position unchanged and always calls
            // onClearChoices.
            state = State.None;
            choices.Clear();
            skipBlocked = false;
            if ( onClearChoices != null ) onClearChoices();
            SetText(string.Empty, false);
            if ( onUpdateTeller != null ) onUpdateTeller(string.Empty);
        }

        /// <summary>全タスクの終了</summary>
        private void KillTasks()
        {
            // Each task is killed before the list is dropped.
            foreach ( var task in tasks ) task.Kill();
            tasks.Clear();
        }

        /// <summary>タスクの実行</summary>
        private void RunTasks(float _deltaTime)
        {
            // Iterating a copy lets onUpdate create or kill tasks. A task killed earlier in the
            // same pass is skipped by the isKilled check.
            foreach ( var task in tasks.ToArray() )
            {
                if ( !task.isKilled && task.onUpdate != null ) task.onUpdate(task, _deltaTime);
            }
            // Killed tasks, including any killed during this pass, are removed after all updates.
            tasks.RemoveAll(t => t.isKilled);
        }

        /// <summary>文字送り</summary>
        private void UpdateTyping(float _deltaTime)
        {
            // Skipping or a zero per-character delay finishes the page at once.
            if ( IsSkipping() || textOneCharWait <= 0f )
            {
                ShowWholeMessage();
                return;
            }

            // Several characters can appear in one frame. With a delay of 0.05 and a delta of
            // 0.12, two characters appear and 0.02 carries over.
            typeTimer += _deltaTime;
            // The 0.0001 tolerance absorbs float rounding in the accumulated time.
            while ( shownLength < messageText.Length && typeTimer + 0.0001f >= textOneCharWait )
            {
                typeTimer -= textOneCharWait;
                shownLength++;
                SetText(messageText.Substring(0, shownLength), messageIsRead);
            }
            // autoTimer restarts here, so the auto wait counts from the end of typing.
            if ( shownLength >= messageText.Length )
            {
                state = State.WaitRead;
                autoTimer = 0f;
            }
        }

        /// <summary>全文の表示</summary>
        private void ShowWholeMessage()
        {
            // Also used by Start and ReadNext to finish typing early.
            shownLength = messageText.Length;
            SetText(messageText, messageIsRead);
            state = State.WaitRead;
            autoTimer = 0f;
        }

        /// <summary>読み進め待ち（スキップ・オート）</summary>
        private void UpdateWaitRead(float _deltaTime)
        {
            // Skipping passes the page at once instead of waiting.
            if ( IsSkipping() )
            {
                PassPage();
                return;
            }
            // While isVoiceWait is set, autoTimer does not advance, so the auto wait effectively
            // starts after the voice wait ends.
            if ( !isAutoMode || isVoiceWait ) return;

            autoTimer += _deltaTime;
            // The wait grows with text length. With scale 1 and 20 characters, it is 1 × (1 + 0.05
            // × 20) = 2 seconds.
            if ( autoTimer >= autoPageWaitScale * (AutoPageWaitBase + AutoPageWaitPerChar * messageText.Length) ) PassPage();
        }

        /// <summary>次のページへ（テキストと語り手を消す）</summary>
        private void PassPage()
        {
            // Returning to None lets RunCommands continue. The Ctrl skip block is lifted so the
            // next page decides again.
            state = State.None;
            skipBlocked = false;
            SetText(string.Empty, false);
            if ( onUpdateTeller != null ) onUpdateTeller(string.Empty);
        }

        /// <summary>待ち状態になるまでコマンドを実行</summary>
        private void RunCommands()
        {
            while ( true )
            {
                // Checked on each iteration because the command just run may have ended playback,
                // set a wait, shown a page or paused.
                if ( !isPlaying || !isStarted || isPaused || waitTime > 0f || state != State.None ) return;

                // With no script, the list is empty and the next step ends playback.
                List<VnmlRuntimeScript.Command> commands = script == null ? new List<VnmlRuntimeScript.Command>() : script.commands;
                // One-command lookahead: for Choice, Choice, Text, both choices are shown when the
                // Text comes next, before it runs.
                bool nextIsChoice = position < commands.Count && engine.FindCommand(commands[position].commandName) is VnmlCmdChoice;
                if ( choices.Count > 0 && !nextIsChoice )
                {
                    PresentChoices();
                    return;
                }
                // Queued choices are shown before the end check, so choices at the end of the
                // script are still presented.
                if ( position >= commands.Count )
                {
                    End();
                    return;
                }

                // currentIndex is saved before the increment because ShowMessage uses it for the
                // read mark.
                currentIndex = position;
                // The position is advanced before Invoke, so a Jump inside Invoke overrides it.
                currentCommand = commands[position++];
                VnmlCommand command = engine.FindCommand(currentCommand.commandName);
                // A name with no registered command is logged and skipped, and the loop goes on.
                if ( command == null )
                {
                    VnmlLocale.LogError("VnmlErrorUnknownCommand", currentCommand.commandName);
                    continue;
                }
                // Command instances are shared by every occurrence, so this occurrence's stored
                // strings must be loaded before each Invoke.
                command.SetArgs(currentCommand.args);
                // A failed command is logged and playback continues.
                if ( !command.Invoke(this) ) VnmlLocale.LogError("VnmlErrorCommandFailed", currentCommand.commandName);
            }
        }

        /// <summary>選択肢をまとめて表示して選択を待つ</summary>
        private void PresentChoices()
        {
            // Clearing first means that showing the choices again after Start does not duplicate
            // buttons.
            state = State.Choosing;
            if ( onClearChoices != null ) onClearChoices();
            foreach ( var choice in choices )
            {
                // Each callback captures its own choice for Select.
                Choice chosen = choice;
                if ( onCreateChoice != null ) onCreateChoice(chosen.caption, () => Select(chosen));
            }
        }

        /// <summary>選択肢が選ばれた</summary>
        private void Select(Choice _choice)
        {
            // Callbacks from choices already answered or replaced are ignored, so a second click
            // does nothing.
            if ( state != State.Choosing || !choices.Contains(_choice) ) return;
            choices.Clear();
            state = State.None;
            if ( onClearChoices != null ) onClearChoices();
            // The state is already None, so the next Update runs commands from the label.
            Jump(_choice.label);
        }

        /// <summary>
        /// 各コマンドのデータを書き込む（数, 名前・長さ・データ… 登録順）
        /// </summary>
        private void WriteBlocks(BinaryWriter _writer, Func<VnmlCommand, BinaryWriter, bool> _save)
        {
            // Layout: an int32 count, then for each command its name, an int32 byte length and the
            // bytes, in registration order.
            _writer.Write(engine.commands.Count);
            foreach ( var command in engine.commands )
            {
                using ( var block = new MemoryStream() )
                using ( var blockWriter = new BinaryWriter(block) )
                {
                    // Each command writes into its own buffer, so a reader can skip blocks by
                    // their length. The hook's return value is ignored.
                    _save(command, blockWriter);
                    blockWriter.Flush();
                    byte[] bytes = block.ToArray();
                    _writer.Write(command.GetCommandName());
                    _writer.Write(bytes.Length);
                    _writer.Write(bytes);
                }
            }
        }

        /// <summary>
        /// 各コマンドのデータを読み、同じ名前のコマンドに渡す（ないコマンドのデータは飛ばす）
        /// </summary>
        private void ReadBlocks(BinaryReader _reader, Func<VnmlCommand, BinaryReader, bool> _load)
        {
            int count = _reader.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                string name = _reader.ReadString();
                // The whole block is read by its length even if no command takes it, so the next
                // block starts in the right place.
                byte[] bytes = _reader.ReadBytes(_reader.ReadInt32());
                VnmlCommand command = engine.FindCommand(name);
                // A block named after an unregistered command is skipped.
                if ( command == null ) continue;
                // Each command reads from its own block only, so reading too little or too much
                // cannot shift the later blocks.
                using ( var blockReader = new BinaryReader(new MemoryStream(bytes)) ) _load(command, blockReader);
            }
        }

        #endregion
    }
}
