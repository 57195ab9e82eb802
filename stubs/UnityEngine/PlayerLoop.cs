// Stand-in for Unity's engine: the frame loop that the Player drives, Invoke timers, the scene table and scene loading.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float repeat;
			public int frame;
		}

		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly SortedDictionary<int, KeyValuePair<string, Type>> s_Scenes = new SortedDictionary<int, KeyValuePair<string, Type>>();
		internal static GameObject s_SceneRoot;
		static int s_PendingLevel = -1;
		static float s_FixedTime;
		static bool s_QuitRequested;

		// Application.Quit has run its course (OnApplicationQuit sent, the scene torn down).
		public static bool HasQuit { get; private set; }

		// One frame: pending Start calls, FixedUpdate steps (with triggers), Update, invokes and coroutines, animations, LateUpdate,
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
			RunInvokes();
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

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat, frame = Time.frameCount });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(i) || i.frame >= Time.frameCount || Time.time < i.at)
					continue;
				if (i.repeat > 0f)
					i.at += i.repeat;
				else
					s_Invokes.Remove(i);
				if (i.owner.IsAlive)
					Messages.Call(i.owner, i.method, null);
			}
		}

		// ---- scenes ----

		// The Player's scene table: for each level, its name and the component on its root object.
		public static void RegisterScene(int index, string name, Type rootComponent)
		{
			s_Scenes[index] = new KeyValuePair<string, Type>(name, rootComponent);
		}

		public static void LoadFirstScene()
		{
			LoadLevelNow(0);
		}

		internal static int LevelIndex(string name)
		{
			foreach (KeyValuePair<int, KeyValuePair<string, Type>> scene in s_Scenes)
				if (scene.Value.Key == name)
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
		// (named after the level) with the level's component on it.
		static void LoadLevelNow(int index)
		{
			KeyValuePair<string, Type> scene;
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
			Application.loadedLevelName = scene.Key;
			s_SceneRoot = new GameObject(scene.Key);
			Application.isLoadingLevel = false;
			if ((object)scene.Value != null)
			{
				s_BuildingScene = true;
				try
				{
					s_SceneRoot.AddComponent(scene.Value);
				}
				finally
				{
					s_BuildingScene = false;
				}
			}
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
			s_Invokes.Clear();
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
		}
	}
}
