// Stand-in only: what Unity's player and editor do outside the scripts. None of this is Unity API.
//   Run()                       runs frames until Application.Quit, paced at Application.targetFrameRate (60 when unset),
//                               reading input lines from standard input; Ctrl+C closes the window (Application.Quit).
//   Frame(deltaTime)            runs exactly one frame of that length (tests); false once the application has quit.
//   Reset()                     an empty scene (tests): destroys every object, clears time, input, prefabs and quit,
//                               and restarts Random's sequence from a fixed seed.
//   MakePrefab(name)            a GameObject kept out of the scene: none of its scripts run, FindObjectOfType does not
//                               see it; parent new objects under it before adding their components. Instantiate gives
//                               a live copy. Registered under its name for FindPrefab and Resources.Load.
//   FindPrefab(name)            the registered prefab of that name, or null.
//   AddToScene(roots)           moves prefab-made roots into the scene (as a scene load: all are placed, then Awake and
//                               OnEnable run through each); they keep their names and leave the prefab registry.
//   FeedInput(text)             queues input lines as if typed on standard input (the language: see Input.cs).
//   persistentDataPath          points Application.persistentDataPath (and PlayerPrefs) at another folder.
//   editor                      Application.isEditor: the Unity editor's play mode (true when started with -editor).
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class EngineStandIn
	{
		public static string persistentDataPath
		{
			get { return Application.persistentDataPath; }
			set { Application.persistentDataPath = value; }
		}

		public static bool editor
		{
			get { return Application.isEditor; }
			set { Application.isEditor = value; }
		}

		public static void Run()
		{
			Input.StartReader();
			System.Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0, next = 0;
			float dt = 1f / 60f;
			while (Frame(dt))
			{
				int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
				next += 1.0 / rate;
				double now = clock.Elapsed.TotalSeconds;
				if (next > now) Thread.Sleep((int)((next - now) * 1000));
				else next = now;
				now = clock.Elapsed.TotalSeconds;
				dt = Mathf.Min((float)(now - last), Time.maximumDeltaTime);
				last = now;
			}
		}

		// Fixed steps and FixedUpdate, Start, Update, coroutines, LateUpdate, OnGUI, deferred destroys, end-of-frame coroutines.
		public static bool Frame(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.BeginFrame();
			Time.StartFrame();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				RunStarts();
				Call("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Coroutines.ResumeFixed();
			}
			Time.deltaTime = deltaTime;
			RunStarts();
			Call("Update");
			Coroutines.ResumeFrame();
			Call("LateUpdate");
			OnGUI();
			Scene.ProcessDestroys();
			Coroutines.ResumeEndOfFrame();
			Scene.ProcessDestroys();
			return !Quitting();
		}

		static void RunStarts()
		{
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour mb in Scene.LiveScripts())
					if (mb.isLive && !mb.started && !mb.destroyed)
					{
						mb.started = true;
						any = true;
						Messages.Call(mb, "Start");
					}
			}
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in Scene.LiveScripts())
				if (mb.isLive && mb.started && !mb.destroyed) Messages.Call(mb, message);
		}

		// OnGUI with Event.current: once for this frame's wheel turn, then for Repaint.
		static void OnGUI()
		{
			if (Input.wheel != 0f)
			{
				Event.current = new Event(EventType.ScrollWheel, new Vector2(0f, Input.wheel));
				Call("OnGUI");
			}
			Event.current = new Event(EventType.Repaint, Vector2.zero);
			Call("OnGUI");
		}

		// OnApplicationQuit to every script; unless one cancelled, every object is destroyed and the loop ends.
		static bool Quitting()
		{
			if (!Application.quitRequested) return false;
			Application.quitRequested = false;
			Application.quitCancelled = false;
			foreach (MonoBehaviour mb in Scene.LiveScripts()) Messages.Call(mb, "OnApplicationQuit");
			if (Application.quitCancelled) return false;
			Scene.Clear();
			return true;
		}

		public static void Reset()
		{
			Scene.Clear();
			Time.Reset();
			Input.Reset();
			Random.Reset();
			Application.quitRequested = false;
			Application.quitCancelled = false;
		}

		public static GameObject MakePrefab(string name)
		{
			GameObject prefab = new GameObject(name, true);
			Scene.prefabs[name] = prefab;
			return prefab;
		}

		public static GameObject FindPrefab(string name)
		{
			GameObject prefab;
			return Scene.prefabs.TryGetValue(name, out prefab) ? prefab : null;
		}

		public static void AddToScene(params GameObject[] roots)
		{
			foreach (GameObject root in roots)
			{
				if (Scene.prefabs.ContainsKey(root.name) && Scene.prefabs[root.name] == (object)root) Scene.prefabs.Remove(root.name);
				root.isPrefab = false;
				Scene.roots.Add(root);
			}
			foreach (GameObject root in roots) Scene.ActivateTree(root);
		}

		public static void FeedInput(string text)
		{
			foreach (string line in text.Split('\n')) Input.lines.Enqueue(line);
		}
	}
}
