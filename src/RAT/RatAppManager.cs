/*
 * Runs one scene-persistent controller that decides which screen is active (title, novel playback,
 * save, load, album, memory, options) and switches between them. Apart from the first title screen
 * opened by WaitTitleStart, menu switches go through Transition: it fades out, runs the switch
 * while the screen is covered, then fades in. StartNextMenu is where one menu is ended and the
 * next started, and it keeps currentMenu and prevMenu in step so that a Back request returns one
 * level. Scene-based starts go through LoadScene, whose coroutine places the player character at a
 * numbered start point once the new scene is loaded. The static getters return a default value
 * when no instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vnml;

namespace RAT
{
	#region RatAppManager
	/// <summary>
	/// rat application manager class.
	/// </summary>
	public class RatAppManager : MonoBehaviour
	{
		/// <summary>menu type</summary>
		/// アプリ全体のメニュー制御
		public enum MenuType
		{
			/// <summary>
			/// No menu or novel is active; ReturnToBackMenu does nothing in this state, and
			/// IsPlaying then depends only on the transition and the player.
			/// </summary>
			None,
			/// <summary>
			/// Back is a request, not a screen: passed to StartNextMenu it means return to
			/// prevMenu. Held in currentMenu it is the interim value between ending one menu and
			/// starting the next. Held in prevMenu it means there is nowhere to go back to.
			/// </summary>
			Back,
			Title,
			Novel,
			Save,
			Load,
			Album,
			Memory,
			Option
		}

		/// <summary>transition system</summary>
		public RatTransition ratTransition;

		/// <summary>player system</summary>
		public RatPlayer ratPlayer;

		/// <summary>title system</summary>
		public RatTitleMenu ratTitleMenu = null;

		/// <summary>album system</summary>
		public RatAlbumMode ratAlbumMode = null;

		/// <summary>memory system</summary>
		public RatMemoryMode ratMemoryMode = null;

		/// <summary>option menu system</summary>
		public RatOptionMenu ratOptionMenu = null;

		/// <summary>saveload menu system</summary>
		public RatSaveLoadMenu ratSaveLoadMenu = null;

		/// <summary>confirm dialog system</summary>
		public RatConfirmDialog ratConfirmDialog = null;

		/// <summary>rat plugin list</summary>
		public List<RatPlugin> plugins;

		/// <summary>singleton accessor</summary>
		public static RatAppManager instance { get { return _instance; } set { _instance = value; } }
		/// <summary>
		/// Set by the first Awake and cleared in OnDestroy; any later RatAppManager destroys itself
		/// in Awake.
		/// </summary>
		private static RatAppManager _instance = null;

		/// <summary>check initialized</summary>
		public bool isInitialized { get; protected set; }
		/// <summary>
		/// Written by StartNextMenu, EndCurrentMenu and the first title start in WaitTitleStart.
		/// </summary>
		private MenuType currentMenu = MenuType.None;
		/// <summary>
		/// Set by EndCurrentMenu and reset to Back after a Back, so a second Back in a row is
		/// ignored instead of returning to the screen just left.
		/// </summary>
		private MenuType prevMenu = MenuType.None;
		/// <summary>
		/// Raised by LabelStart and lowered only after the closing fade-in that follows the label;
		/// the static IsPlaying does not read it.
		/// </summary>
		protected bool isPlaying = false;

		//---------------------------------------------------------------------------

		/// <summary>
		/// check rat initialized.
		/// </summary>
		public static bool IsInitialized()
		{
			if (instance == null)
				return false;

			return instance.isInitialized;
		}

		/// <summary>
		/// get player.
		/// </summary>
		public static RatPlayer GetPlayer()
		{
			if (instance == null)
				return null;

			return instance.ratPlayer;
		}

		/// <summary>
		/// get current menu.
		/// </summary>
		public static MenuType GetCurrentMenu()
		{
			if (instance == null)
				return MenuType.None;

			return instance.currentMenu;
		}

		/// <summary>
		/// check play now.
		/// </summary>
		public static bool IsPlaying()
		{
			if (instance == null)
				return false;

			// True while a fade runs, while any menu other than None is open (the title included),
			// or while the script player runs; ratTransition and ratPlayer must both be assigned
			// here.
			return instance.ratTransition.isProcess || instance.currentMenu != MenuType.None || instance.ratPlayer.player.isPlaying;
		}

		/// <summary>
		/// get confirm dialog
		/// </summary>
		public static RatConfirmDialog GetDialog()
		{
			if (instance == null)
				return null;

			return instance.ratConfirmDialog;
		}

		/// <summary>
		/// get rat plugins
		/// </summary>
		public static List<RatPlugin> GetPlugins()
		{
			if (instance == null)
				return new List<RatPlugin>();

			// With no instance a fresh empty list is returned, so callers can iterate without a
			// null check; otherwise the manager's own list is returned, so changes to it affect
			// the manager.
			return instance.plugins;
		}

		/// <summary>
		/// jump label start.
		/// </summary>
		/// <param name="_labelName">label name</param>
		/// <param name="_onEnd">on end player play callback function</param>
		// 「ラベルから開始する」
		public static void LabelStart(string _labelName, System.Action _onEnd = null)
		{
			instance.isPlaying = true;
			// The label starts only after the fade-out; StartNextMenu(Novel) then resumes the
			// player and WaitForPlayEnd watches for the end of playback.
			instance.Transition(
				_onOutEnd: () =>
				{
					instance.ratPlayer.LabelStart(_labelName);
					instance.StartNextMenu(MenuType.Novel);
					instance.StartCoroutine(instance.WaitForPlayEnd(_onEnd));
				});
		}

		/// <summary>
		/// Polls the player once per frame. When it stops, fades out and switches to None, which
		/// ends the current menu (suspending the player if it is Novel), and calls _onEnd only
		/// after the fade-in has finished.
		/// </summary>
		private IEnumerator WaitForPlayEnd(System.Action _onEnd)
		{
			while (ratPlayer.player.isPlaying)
				yield return 0;

			instance.Transition(
				_onOutEnd: () =>
				{
					StartNextMenu(MenuType.None);
				},
				_onInEnd: () =>
				{
					isPlaying = false;
					if (_onEnd != null) _onEnd();
				});
		}

		/// <summary>
		/// jump scene.
		/// </summary>
		/// <param name="_sceneIndex">scene build index</param>
		/// <param name="_startPointId">start point id</param>
		// シーンを指定して開始する
		public static void LoadScene(int _sceneIndex, int _startPointId = -1)
		{
			// SceneManager.LoadScene does not complete within this call, so the setup runs as a
			// coroutine on this manager, which survives the scene change through
			// DontDestroyOnLoad.
			SceneManager.LoadScene(_sceneIndex);
			instance.StartCoroutine(LoadSceneInitialize(_startPointId));
		}

		/// <summary>
		/// jump scene.
		/// </summary>
		/// <param name="_sceneName">scene name</param>
		/// <param name="_startPointId">start point id</param>
		// シーンを指定して開始する
		public static void LoadScene(string _sceneName, int _startPointId = -1)
		{
			SceneManager.LoadScene(_sceneName);
			instance.StartCoroutine(LoadSceneInitialize(_startPointId));
		}

		/// <summary>
		/// The default -1 matches only start points whose id is -1; if no start point matches, the
		/// character keeps its current position and rotation.
		/// </summary>
		private static IEnumerator LoadSceneInitialize(int _startPointId = -1)
		{
			// 1frame経たないと読み込まれない
			yield return 0;

			GameObject character = RatSceneSetting.Get().playerCharacter;
			// A character that belongs to no loaded scene, such as a prefab asset, is
			// instantiated; one already placed in the scene is reused.
			if (!character.scene.IsValid())
				character = Instantiate(character);

			// The character is deactivated and its trigger source switched off while it is moved;
			// triggers are switched back on only one frame after it is reactivated.
			character.SetActive(false);
			RatTriggerSource trigger_source = character.GetComponentInChildren<RatTriggerSource>(true);
			if (trigger_source != null)
				trigger_source.isTriggerActive = false;

			// FindObjectsOfTypeAll also returns inactive objects, so disabled start points can
			// match; the first one whose id equals _startPointId is used.
			RatStartPoint[] start_points = Resources.FindObjectsOfTypeAll<RatStartPoint>();
			for (int i = 0; i < start_points.Length; ++i)
			{
				RatStartPoint item = start_points[i];
				if (item == null)
					continue;
				if (item.startPointId != _startPointId)
					continue;

				character.transform.position = item.transform.position;
				character.transform.rotation = item.transform.rotation;
				break;
			}
			character.SetActive(true);

			// The camera is reset only after the character has been placed and reactivated.
			RatCameraBase ratCamera = RatSceneSetting.Get().playerCamera;
			if (ratCamera != null)
				ratCamera.Reset(1f);

			// 1frame経たないとTriggerが正常に動作しない
			yield return 0;

			if (trigger_source != null)
				trigger_source.isTriggerActive = true;
		}

		//---------------------------------------------------------------------------

		void Awake()
		{
			// A second manager, for example from reloading the scene that holds one, logs an error
			// and destroys itself, leaving the first in place.
			if (instance != null)
			{
				VnmlLocale.LogError("RatAppErrorClassIsSingleton");
				Destroy(gameObject);
				return;
			}
			instance = this;
			isInitialized = false;
			isPlaying = false;

			// Keeps this GameObject across scene loads; the Title branch of StartNextMenu moves it
			// back into a scene so that it is unloaded.
			DontDestroyOnLoad(gameObject);
		}

		void Start()
		{
			// The player is initialised and suspended at once; it stays suspended until Resume,
			// which the Novel menu and PlayTutorial call.
			ratPlayer.Initialize();
			ratPlayer.Suspend();
			isInitialized = true;
			StartCoroutine(WaitTitleStart());
		}

		IEnumerator WaitTitleStart()
		{
			// Waits one frame, then sets currentMenu directly with no fade, leaving prevMenu at
			// None. Without a title menu the app stays at None.
			yield return 0;
			if (ratTitleMenu != null)
			{
				currentMenu = MenuType.Title;
				ratTitleMenu.StartTitleMenu();
			}
		}

		void OnDestroy()
		{
			// Only the registered instance clears the singleton, so a duplicate destroyed in Awake
			// leaves the first manager registered.
			if (instance == this)
				instance = null;
		}

		/// <summary>
		/// initial start.
		/// </summary>
		public void InitialStart()
		{
			// After the fade-out, a LabelStart script starts the player through InitialStart,
			// returning to Title when it ends, and the Novel menu resumes it. A LoadScene script
			// ends the current menu and loads the configured scene at the configured start point.
			// Any other start type only fades.
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.initialStartSceneName, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}

		/// <summary>
		/// initial start.
		/// </summary>
		public void Start001()
		{
			// Start001 to Start015 differ from InitialStart only in the scene field read on the
			// LoadScene path; all share initialStartPointId, and the LabelStart path is identical
			// to InitialStart's.
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName001, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start002()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName002, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start003()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName003, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start004()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName004, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start005()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName005, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start006()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName006, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start007()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName007, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start008()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName008, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start009()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName009, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start010()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName010, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start011()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName011, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start012()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName012, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start013()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName013, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start014()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName014, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}
		public void Start015()
		{
			Transition(
				_onOutEnd: () =>
				{
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.InitialStart(_onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						StartNextMenu(MenuType.None);
						RatAppManager.LoadScene(ratPlayer.runtimeScript.startSceneName015, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}

		/// <summary>
		/// load and start.
		/// </summary>
		public void LoadStart(byte[] _saveData)
		{
			Transition(
				_onOutEnd: () =>
				{
					// A LabelStart script restores the save through the player and returns to
					// Title when playback ends. A LoadScene script loads the data into the player,
					// calls RatSavePoint.LoadSaveScene, ends the player and switches to None; when
					// LoadSaveScene returns false, the initial scene and start point are loaded
					// instead.
					if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
					{
						ratPlayer.LoadStart(_saveData, _onEnd:
							() =>
							{
								ChangeMenu(MenuType.Title);
							});
						StartNextMenu(MenuType.Novel);
					}
					else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
					{
						ratPlayer.player.LoadSaveData(_saveData);
						bool save_scene = RatSavePoint.LoadSaveScene();
						ratPlayer.player.End();

						StartNextMenu(MenuType.None);
						if (!save_scene)
							RatAppManager.LoadScene(ratPlayer.runtimeScript.initialStartSceneName, ratPlayer.runtimeScript.initialStartPointId);
					}
				});
		}

		void ChangeMenu(MenuType _nextMenu)
		{
			// StartNextMenu runs once the fade-out has finished, so the old menu ends and the new
			// one starts while the screen is covered.
			Transition(
				_onOutEnd: () =>
				{
					StartNextMenu(_nextMenu);
				});
		}

		/// <summary>
		/// open save menu.
		/// </summary>
		public void OpenSaveMenu()
		{
			if (ratSaveLoadMenu == null)
				return;
			// Save and Load cannot be opened during memory playback.
			if (ratPlayer.isMemoryPlaying)
				return;

			// The thumbnail is requested before ChangeMenu starts the fade, while the current
			// screen is still shown.
			RatSaveLoadMenu.CreateSaveThumbnailScreenShot();
			ChangeMenu(MenuType.Save);
		}

		/// <summary>
		/// open load menu.
		/// </summary>
		public void OpenLoadMenu()
		{
			if (ratSaveLoadMenu == null)
				return;
			if (ratPlayer.isMemoryPlaying)
				return;

			ChangeMenu(MenuType.Load);
		}

		/// <summary>
		/// open option menu.
		/// </summary>
		public void OpenOptionMenu()
		{
			if (ratOptionMenu == null)
				return;

			ChangeMenu(MenuType.Option);
		}

		/// <summary>
		/// open album menu.
		/// </summary>
		public void OpenAlbumMenu()
		{
			if (ratAlbumMode == null)
				return;

			ChangeMenu(MenuType.Album);
		}

		/// <summary>
		/// open memory menu.
		/// </summary>
		public void OpenMemoryMenu()
		{
			if (ratMemoryMode == null)
				return;

			ChangeMenu(MenuType.Memory);
		}

		/// <summary>
		/// return to title menu.
		/// </summary>
		public void ReturnToTitleMenu()
		{
			if (ratTitleMenu == null)
				return;

			ChangeMenu(MenuType.Title);
		}

		/// <summary>
		/// return to back menu.
		/// </summary>
		public void ReturnToBackMenu()
		{
			if (currentMenu == MenuType.None)
				return;

			// ChangeMenu still fades even when StartNextMenu then ignores the request because
			// prevMenu is Back.
			ChangeMenu(MenuType.Back);
		}

		/// <summary>
		/// play memory.
		/// </summary>
		public void PlayMemory(RatCommandMemory.MemoryData _data)
		{
			if (ratPlayer == null)
				return;

			Transition(
				_onOutEnd: () =>
				{
					// Example: from the Memory menu, StartNextMenu(Novel) sets prevMenu to Memory;
					// when the memory ends, Back ends Novel, returns to Memory and resets prevMenu
					// to Back.
					StartNextMenu(MenuType.Novel);
					ratPlayer.PlayMemory(_data, () =>
					{
						Transition(
							_onOutEnd: () =>
							{
								StartNextMenu(MenuType.Back);
							});
					});
				});
		}

		/// <summary>
		/// check unread tutorial.
		/// </summary>
		public static bool IsUnreadTutorial(string _tutorialId)
		{
			RatCommandTutorial tutorial = instance.ratPlayer.GetCommand<RatCommandTutorial>();
			if (tutorial == null)
				return false;

			// Find returns the first entry with the id. The result is true only for an existing,
			// unread tutorial; a missing tutorial command or an unknown id gives false.
			RatCommandTutorial.TutorialData data = tutorial.GetTutorialList().Find((RatCommandTutorial.TutorialData a) => { return a.id == _tutorialId; });
			if (data == null)
				return false;

			return !data.isRead;
		}

		/// <summary>
		/// play tutorial.
		/// </summary>
		public static void PlayTutorial(string _tutorialId, System.Action _onEnd = null)
		{
			// When the player, the tutorial command or the id is missing, nothing is played and
			// _onEnd is never called.
			if (instance.ratPlayer == null)
				return;

			RatCommandTutorial tutorial = instance.ratPlayer.GetCommand<RatCommandTutorial>();
			if (tutorial == null)
				return;

			RatCommandTutorial.TutorialData data = tutorial.GetTutorialList().Find((RatCommandTutorial.TutorialData a) => { return a.id == _tutorialId; });
			if (data == null)
				return;

			// The player is resumed only for the tutorial and suspended again when it ends, after
			// global save data is written; currentMenu does not change and no fade is played.
			instance.ratPlayer.Resume();
			instance.ratPlayer.PlayTutorial(data, () =>
			{
				instance.ratPlayer.WriteGlobalSaveData();
				instance.ratPlayer.Suspend();
				if (_onEnd != null) _onEnd();
			});
		}

		/// <summary>
		/// transition to start.
		/// </summary>
		public void Transition(System.Action _onOutEnd, System.Action _onInEnd = null)
		{
			// The "Fade" transition is used every time. The caller's _onOutEnd runs first, then
			// _onComplete hands control back to ratTransition; _onInEnd runs when the fade-in
			// ends.
			ratTransition.TransitionStart("Fade",
				_onOutEnd: (System.Action _onComplete) =>
				{
					if (_onOutEnd != null) _onOutEnd();
					_onComplete();
				},
				_onInEnd: () =>
				{
					if (_onInEnd != null) _onInEnd();
				});
		}

		private void EndCurrentMenu()
		{
			// None and Back have nothing to end. currentMenu becomes Back here as an interim
			// value, which StartNextMenu overwrites straight after.
			switch (currentMenu)
			{
			case MenuType.Title:	ratTitleMenu.EndTitleMenu();		break;
			case MenuType.Novel:	ratPlayer.Suspend();				break;
			case MenuType.Save:		ratSaveLoadMenu.EndSaveLoadMenu();	break;
			case MenuType.Load:		ratSaveLoadMenu.EndSaveLoadMenu();	break;
			case MenuType.Album:	ratAlbumMode.EndAlbumMode();		break;
			case MenuType.Memory:	ratMemoryMode.EndMemoryMode();		break;
			case MenuType.Option:	ratOptionMenu.EndOptionMenu();		break;
			}
			prevMenu = currentMenu;
			currentMenu = MenuType.Back;
		}

		private void StartNextMenu(MenuType _nextMenu)
		{
			// Example: in Novel, opening Option suspends Novel and sets prevMenu to Novel. A Back
			// then resolves to Novel, ends Option (prevMenu becomes Option), resets prevMenu to
			// Back and resumes Novel; a further Back finds prevMenu is Back and returns without
			// change.
			bool is_back = (_nextMenu == MenuType.Back);
			if (is_back)
			{
				if (prevMenu == MenuType.Back)
					return;
				_nextMenu = prevMenu;
			}

			EndCurrentMenu();
			if (is_back)
				prevMenu = MenuType.Back;
			currentMenu = _nextMenu;
			switch (currentMenu)
			{
			case MenuType.Title:
				if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LabelStart)
				{
					ratTitleMenu.StartTitleMenu();
				}
				else if (ratPlayer.runtimeScript.initialStartType == VnmlInitialStartType.LoadScene)
				{
					// In LoadScene mode, going to Title reloads build index 0: the manager is
					// moved out of the DontDestroyOnLoad scene into the active scene so it is
					// destroyed along with it, and OnDestroy clears the singleton.
					SceneManager.MoveGameObjectToScene(gameObject, SceneManager.GetActiveScene());
					SceneManager.LoadScene(0);
				}
				break;
			case MenuType.Novel:	ratPlayer.Resume();				break;
			case MenuType.Save:		ratSaveLoadMenu.StartSaveMenu();	break;
			case MenuType.Load:		ratSaveLoadMenu.StartLoadMenu();	break;
			case MenuType.Album:	ratAlbumMode.StartAlbumMode();		break;
			case MenuType.Memory:	ratMemoryMode.StartMemoryMode();	break;
			case MenuType.Option:	ratOptionMenu.StartOptionMenu();	break;
			}
		}
	}
	#endregion RatAppManager
}
