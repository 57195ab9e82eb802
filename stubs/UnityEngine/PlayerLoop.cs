// Stand-in for Unity's engine: the frame loop that the Player drives, the scene table and scene loading.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		// A level of the build settings: its name, the script on its root object, and the view its root is built
		// from (a prefab's Resources path; null: an empty root).
		sealed class Scene
		{
			public string name;
			public Type root;
			public string view;
		}

		static readonly SortedDictionary<int, Scene> s_Scenes = new SortedDictionary<int, Scene>();
		internal static GameObject s_SceneRoot;
		static int s_PendingLevel = -1;
		static float s_FixedTime;
		static bool s_QuitRequested;

		// Application.Quit has run its course (OnApplicationQuit sent, the scene torn down).
		public static bool HasQuit { get; private set; }

		// One frame: pending Start calls, FixedUpdate steps (with triggers), Update, coroutines, animations, LateUpdate,
		// end-of-frame coroutines, pending destroys, then a level load or quit asked for during the frame.
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			RunPendingStarts();
			if (Time.fixedDeltaTime > 0f)
				while (s_FixedTime + Time.fixedDeltaTime <= Time.time)
				{
					s_FixedTime += Time.fixedDeltaTime;
					Time.inFixedTimeStep = true;
					try { CallAll("FixedUpdate"); RunTriggers(); }
					finally { Time.inFixedTimeStep = false; }
				}
			CallAll("Update");
			RunCoroutines();
			Animation.AdvanceAll(Time.deltaTime);
			CallAll("LateUpdate");
			RunEndOfFrameCoroutines();
			ProcessDestroys();
			if (s_PendingLevel >= 0)
			{
				int level = s_PendingLevel;
				s_PendingLevel = -1;
				LoadLevelNow(level);
			}
			if (s_QuitRequested && !HasQuit)
				Quit();
		}

		static void RunPendingStarts()
		{
			while (s_PendingStart.Count > 0)
			{
				MonoBehaviour[] pending = s_PendingStart.ToArray();
				s_PendingStart.Clear();
				foreach (MonoBehaviour mb in pending)
				{
					mb.m_StartQueued = false;
					if (!mb.IsAlive || mb.m_Started || !mb.enabled || !mb.gameObject.activeInHierarchy)
						continue;
					mb.m_Started = true;
					Messages.Send(mb, "Start", null);
				}
			}
		}

		// The message to every started, enabled script on an active object that has it.
		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && mb.IsAlive && mb.enabled && mb.gameObject.activeInHierarchy && Messages.Has(mb.GetType(), message))
					Messages.Send(mb, message, null);
		}

		// Sends OnApplicationPause(paused) to the scripts, as the device does when the app goes to the background and back.
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.IsAlive && mb.gameObject.activeInHierarchy)
					Messages.Send(mb, "OnApplicationPause", paused);
		}

		internal static void RequestQuit() { s_QuitRequested = true; }

		static void Quit()
		{
			HasQuit = true;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.IsAlive && mb.gameObject.activeInHierarchy)
					Messages.Send(mb, "OnApplicationQuit", null);
			DestroyAll();
		}

		static void DestroyAll()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.IsAlive && (object)go.m_Transform.m_Parent == null)
					DestroyNow(go);
		}

		// ---- scenes ----

		// The Player's scene table: for each level, its name, the component on its root object and the view the
		// root object is built from.
		public static void RegisterScene(int index, string name, Type rootComponent, string view = null)
		{
			s_Scenes[index] = new Scene { name = name, root = rootComponent, view = view };
		}

		public static void LoadFirstScene()
		{
			LoadLevelNow(0);
		}

		internal static int LevelIndex(string name)
		{
			foreach (KeyValuePair<int, Scene> scene in s_Scenes)
				if (scene.Value.name == name)
					return scene.Key;
			return -1;
		}

		// Application.LoadLevel: the level loads at the end of the current frame.
		internal static void RequestLevel(int index)
		{
			if (!s_Scenes.ContainsKey(index))
			{
				Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_PendingLevel = index;
			Application.isLoadingLevel = true;
		}

		// Destroys every object that DontDestroyOnLoad does not keep, then builds the level's root object
		// (named after the level, a copy of the level's view if it has one) with the level's component on it.
		// Unity leaves the order of Start among a level's objects to the project's script execution order, which
		// does not ship: here the root's own scripts start after those of the objects it holds, as the lobby needs
		// (MainLobbyController.Start hides its screens, which by then have run their own Start).
		static void LoadLevelNow(int index)
		{
			Scene scene;
			if (!s_Scenes.TryGetValue(index, out scene))
			{
				Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				Application.isLoadingLevel = false;
				return;
			}
			foreach (GameObject go in s_Objects.ToArray())
				if (go.IsAlive && (object)go.m_Transform.m_Parent == null && !go.m_KeepOnLoad)
					DestroyNow(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = scene.name;
			GameObject view = scene.view == null ? null : Resources.Load(scene.view, typeof(GameObject)) as GameObject;
			s_SceneRoot = view == null ? new GameObject(scene.name) : (GameObject)Cloner.Clone(view, null, Quaternion.identity, false);
			s_SceneRoot.name = scene.name;
			Application.isLoadingLevel = false;
			if ((object)scene.root != null)
			{
				s_BuildingScene = true;
				try
				{
					s_SceneRoot.AddComponent(scene.root);
				}
				finally
				{
					s_BuildingScene = false;
				}
			}
			if ((object)view == null)
				return;
			s_SceneRoot.SetActive(true);
			List<MonoBehaviour> own = s_PendingStart.FindAll(mb => (object)mb.gameObject == s_SceneRoot);
			s_PendingStart.RemoveAll(mb => (object)mb.gameObject == s_SceneRoot);
			s_PendingStart.AddRange(own);
		}

		// For tests: destroys every object and clears the scene, the time, the scene table and the loaded assets.
		public static void Reset()
		{
			DestroyAll();
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_PendingStart.Clear();
			s_PendingDestroy.Clear();
			s_Coroutines.Clear();
			s_Touching.Clear();
			s_Scenes.Clear();
			s_SceneRoot = null;
			s_PendingLevel = -1;
			s_FixedTime = 0f;
			s_QuitRequested = false;
			HasQuit = false;
			Time.Reset();
			Application.Reset();
			Resources.Reset();
			TouchScreenKeyboard.Reset();
		}
	}
}
