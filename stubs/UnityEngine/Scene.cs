// Stand-in for Unity's scene: the live objects, activation, lifecycle calls, deferred destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();

		public static void AddRoot(GameObject go) { if (!go.isPrefab) roots.Add(go); }
		public static void RemoveRoot(GameObject go) { roots.Remove(go); }

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children) Collect(child.gameObject, list);
		}

		// Every live object of the scene, parents before children, as the list was at the call.
		public static List<GameObject> Live()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in roots.ToArray()) if (root.activeSelf) Collect(root, all);
			return all.FindAll(g => g.live);
		}

		public static List<MonoBehaviour> LiveScripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in Live())
				foreach (Component c in g.components) if (c is MonoBehaviour && !c.destroyed) list.Add((MonoBehaviour)c);
			return list;
		}

		public static IEnumerable<Object> FindActive(Type type)
		{
			foreach (GameObject g in Live())
			{
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}

		// Runs a change of activation or parent, then calls OnEnable/OnDisable (and Awake) where liveness changed.
		public static void ChangeHierarchy(GameObject go, Action change)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			bool[] before = tree.ConvertAll(g => g.live).ToArray();
			change();
			for (int i = 0; i < tree.Count; i++)
			{
				bool now = tree[i].live;
				if (now && !before[i]) Activate(tree[i]);
				else if (!now && before[i]) Deactivate(tree[i]);
			}
		}

		// Awake and OnEnable through a tree that has just come into the scene, parents first.
		public static void ActivateTree(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(root, tree);
			foreach (GameObject g in tree) if (g.live) Activate(g);
		}

		static void Activate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (!g.live) return;
				Awaken(c);
			}
		}

		// Awake once, then OnEnable if the script is enabled, as when a script comes alive.
		public static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Call(mb, "Awake");
			}
			if (mb.enabled && !mb.isLive && !mb.destroyed && mb.gameObject.live)
			{
				mb.isLive = true;
				Messages.Call(mb, "OnEnable");
			}
		}

		static void Deactivate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				Coroutines.Stop(mb, null);
				Disable(mb);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.isLive) return;
			mb.isLive = false;
			Messages.Call(mb, "OnDisable");
		}

		public static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.awoken || mb.gameObject == null || !mb.gameObject.live) return;
			if (mb.enabled) Awaken(mb);
			else Disable(mb);
		}

		public static void QueueDestroy(Object obj)
		{
			if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		public static void ProcessDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		// OnDisable for the whole tree, then OnDestroy for every script that had Awake; then it is null.
		public static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree) Deactivate(g);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Messages.Call((MonoBehaviour)c, "OnDestroy");
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				roots.Remove(go);
				if (go.isPrefab && prefabs.ContainsKey(go.name) && prefabs[go.name] == (object)go) prefabs.Remove(go.name);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components) c.destroyed = true;
					g.destroyed = true;
				}
			}
			else if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
					return;
				}
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					Coroutines.Stop(mb, null);
					Disable(mb);
					if (mb.awoken) Messages.Call(mb, "OnDestroy");
				}
				if (comp.gameObject != null) comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
			}
			else obj.destroyed = true;
		}

		// Destroys everything at once (reset and quit).
		public static void Clear()
		{
			pendingDestroy.Clear();
			foreach (GameObject root in roots.ToArray()) DestroyNow(root);
			foreach (GameObject prefab in new List<GameObject>(prefabs.Values)) DestroyNow(prefab);
			roots.Clear();
			prefabs.Clear();
			pendingDestroy.Clear();
			Coroutines.Clear();
		}

		public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			if (source == null) return original.CloneShallow();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) Serialization.CopyFields(pair.Key, pair.Value, map);
			copy.isPrefab = false;
			roots.Add(copy);
			ActivateTree(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.hideFlags = source.hideFlags;
			if (!source.activeSelf) copy.SetActive(false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = copy.AddComponentQuietly(c.GetType());
				if (c is Behaviour) ((Behaviour)cc).enabled = ((Behaviour)c).enabled;
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.isPrefab = false;
				cc.transform.AttachQuietly(copy.transform);
			}
			return copy;
		}
	}
}
