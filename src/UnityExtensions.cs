using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System;
using UnityEngine;

/// <summary>
/// Different extensions to the Unity API
/// </summary>
public static class UnityExtensions {

    /// <summary>
    /// Wrapper around Unity's Instantiate() to remove the '(Clone)' text appended to new instances
    /// </summary>
    public static T Instantiate<T>(T original) where T : UnityEngine.Object {
        // The cast yields null if the copy is not a T, and the name check below then throws.
        T obj = UnityEngine.Object.Instantiate(original) as T;
        // Only a single trailing "(Clone)" is removed, so a copy of a copy still keeps the inner
        // one.
        if(obj.name.EndsWith("(Clone)")) {
            // "(Clone)" is 7 characters, so "Car(Clone)" becomes "Car".
            int cloneLength = "(Clone)".Length;
            obj.name = obj.name.Remove(obj.name.Length - cloneLength, cloneLength);
        }
        return obj;
    }

    /// <summary>
    /// Same as above, but places the copy at the given position and rotation.
    /// </summary>
    public static T Instantiate<T>(T original, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation) where T : UnityEngine.Object {
        T obj = UnityEngine.Object.Instantiate(original, position, rotation) as T;
        if(obj.name.EndsWith("(Clone)")) {
            int cloneLength = "(Clone)".Length;
            obj.name = obj.name.Remove(obj.name.Length - cloneLength, cloneLength);
        }
        return obj;
    }

    /// <summary>
    /// Creates a layermask including all layers a specific layer collides with
    /// </summary>
    /// <param name="layer">the layer</param>
    /// <returns>layermask including all layers the layer collides with</returns>
    public static LayerMask DefaultLayerMask(int layer) {
        // Bit n of the mask is set when the layer is not set to ignore collisions with layer n.
        int resultMask = 0;
        // Unity has 32 layers, so every bit of an int is checked.
        for(int mask = 0; mask < 32; mask++)
            if(!UnityEngine.Physics.GetIgnoreLayerCollision(layer, mask))
                resultMask |= (1 << mask);
        return resultMask;
    }

    /// <summary>
    /// Creates a layermask including all layers the obj collides with
    /// </summary>
    /// <param name="go">the object</param>
    /// <returns>layermask including all layers the object collides with</returns>
    public static LayerMask DefaultLayerMask(this GameObject go) {
        return DefaultLayerMask(go.layer);
    }

    /// <summary>
    /// Sets the layer of the object and all of its children. If fromLayer is set to any value higher than -1 it only changes the layer if the original layer is the same as fromLayer
    /// </summary>
    /// <param name="go">the object</param>
    /// <param name="layer">the layer to set</param>
    /// <param name="fromLayer">the layer that needs to match to be changed</param>
    public static void SetLayerRecursively(this GameObject go, int layer, int fromLayer = -1) {
        // A negative fromLayer changes every object; otherwise only objects already on fromLayer
        // are moved, but children are always visited.
        if(fromLayer < 0 || go.layer == fromLayer)
            go.layer = layer;
        foreach(Transform child in go.transform)
            SetLayerRecursively(child.gameObject, layer, fromLayer);
    }

    /// <summary>
    /// Get the first child of a transform, nice for if the child count is always 1 and you need a reference to the child.
    /// </summary>
    /// <param name="tf">transform</param>
    /// <returns>first child of the transform</returns>
    public static Transform FirstChild(this Transform tf) {
        // Returns on the first pass, so this is the child at index 0, or null when there are no
        // children.
        foreach(Transform child in tf) {
            return child;
        }
        return null;
    }

    /// <summary>
    /// Wrapper around AudioSource that plays a file like a One-shot sound
    /// </summary>
    /// <param name="parent">Object to parent audio to</param>
    /// <param name="clip">Audio Clip</param>
    /// <returns>AudioSource found on new object</returns>
    public static AudioSource PlayClip(this GameObject parent, AudioClip clip, float volume = 1, float pitch = 1, bool loop = false, bool asChild = true, float panLevel = 1, float minDistance = 1, int priority = 128) {
        // The clip name is read here, so a null clip throws before anything is created.
        GameObject audioObj = new GameObject(String.Format("Temp Audio ({0})", clip.name));
        audioObj.transform.position = parent.transform.position;
        if(asChild)
            audioObj.transform.parent = parent.transform;
        audioObj.AddComponent<AudioSource>();
        audioObj.audio.clip = clip;
        audioObj.audio.panLevel = panLevel;
        // Doppler is turned off so the pitch set below is not shifted by relative motion.
        audioObj.audio.dopplerLevel = 0;
        audioObj.audio.pitch = pitch;
        audioObj.audio.volume = volume;
        audioObj.audio.priority = priority;
        audioObj.audio.loop = loop;
        audioObj.audio.minDistance = minDistance;
        audioObj.audio.playOnAwake = false;
        audioObj.audio.Play();
        // Looping sources are never destroyed here; the caller owns the returned source and must
        // remove it. The pitch sets the playing speed, so a pitch of 0.5 plays twice the clip's length.
        if(!loop)
            audioObj.AddComponent<DestroyTimed>().time = clip.length / pitch;
        // Kept across scene loads so a sound started just before a load can finish.
        UnityEngine.Object.DontDestroyOnLoad(audioObj);
        return audioObj.audio;
    }

    /// <summary>
    /// Finds first child with same name. 
    /// </summary>
    /// <param name="name">the name to search for</param>
    /// <returns>Transform or null if not found</returns>
    public static Transform FindInChildren(this Transform tf, string name) {
        return FindInChildren(tf, name, null);
    }

    /// <summary>
    /// Finds all childs with same name.
    /// </summary>
    /// <param name="name">the name to search for</param>
    /// <returns>Transform array can be empty</returns>
    public static Transform[] FindAllInChildren(this Transform tf, string name) {
        List<Transform> result = new List<Transform>();
        FindInChildren(tf, name, result);
        return result.ToArray();
    }

    /// <summary>
    /// Finds first child with same name via Regex. 
    /// </summary>
    /// <param name="regex">the name to search for</param>
    /// <returns>Transform or null if not found</returns>
    public static Transform FindInChildren(this Transform tf, Regex regex) {
        return FindInChildren(tf, regex, null);
    }

    /// <summary>
    /// Finds all childs with same name via Regex.
    /// </summary>
    /// <param name="regex">the name to search for</param>
    /// <returns>Transform array can be empty</returns>
    public static Transform[] FindAllInChildren(this Transform tf, Regex regex) {
        List<Transform> result = new List<Transform>();
        FindInChildren(tf, regex, result);
        return result.ToArray();
    }

    /// <summary>
    /// Depth-first search. With a null result list it returns the first match; with a list it
    /// collects every match and always returns null.
    /// </summary>
    private static Transform FindInChildren(Transform tf, object pattern, List<Transform> result) {
        foreach(Transform t in tf) {
            // The pattern must be a string or a Regex; any other object matches nothing.
            if(pattern is string && t.name == (string)pattern || pattern is Regex && (pattern as Regex).IsMatch(t.name)) {
                if(result != null)
                    result.Add(t);
                else
                    return t;
            }
            // A match's own children are still searched, so nested matches are also collected.
            Transform found = FindInChildren(t, pattern, result);
            if(found != null)
                return found;
        }
        return null;
    }
    /// <summary>
    /// Gets a "path" of the transforms to get to the final transform. The path syntax will be different from Unity's default "path" function unfortunately.
    /// </summary>
    public static string Path(this Transform tf) {
        // Walks up to the root and reverses, so a child "Wheel" under "Car" gives "Car/Wheel".
        List<string> reverseHeritage = new List<string>();
        Transform tf2 = tf;
        do {
            reverseHeritage.Add(tf2.name);
            tf2 = tf2.parent;
        } while(tf2 != null);
        reverseHeritage.Reverse();
        return string.Join("/", reverseHeritage.ToArray());
    }

    /// <summary>
    /// Returns all children of a transform
    /// </summary>
    /// <param name="tf">parent to get children of</param>
    /// <returns>a transform array, can be empty</returns>
    public static Transform[] Children(this Transform tf) {
        Transform[] result = new Transform[tf.childCount];
        int index = 0;
        foreach(Transform child in tf) {
            result[index++] = child;
        }
        return result;
    }

    /// <summary>
    /// Returns all components of a type that can be assigned from the argument 'type'. This includes base classes and interfaces the argument implements
    /// </summary>
    /// <param name="go">GameObject to get components from</param>
    /// <param name="type">Type to get</param>
    /// <returns>array of components, can be empty</returns>
    public static Component[] GetComponentsImplementing(this GameObject go, Type type) {
        // For class types Unity's own lookup already includes derived types; only interfaces need
        // the manual check.
        if(!type.IsInterface)
            return go.GetComponents(type);
        Component[] components = go.GetComponents<Component>();
        List<Component> result = new List<Component>();
        foreach(Component comp in components) {
            if(type.IsAssignableFrom(comp.GetType()))
                result.Add(comp);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Returns all components of type T where the type can be derived from T. This is particurly usefull with interfaces to get all MonoBehaviours implementing an interface.
    /// </summary>
    /// <typeparam name="T">type or base class of type to get</typeparam>
    /// <param name="go">GameObject to get components from</param>
    /// <returns>array of components, can be empty</returns>
    public static T[] GetComponentsImplementing<T>(this GameObject go) where T : class {
        // For class types the array from GetComponents is cast to T[]; if that cast fails the
        // result is null, not empty.
        if(!typeof(T).IsInterface)
            return go.GetComponents(typeof(T)) as T[];
        Component[] components = go.GetComponents<Component>();
        List<T> result = new List<T>();
        foreach(Component comp in components) {
            if(comp is T)
                result.Add(comp as T);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Returns all components of type T where the type can be derived from T including children, children of children and so forth. This is particularly useful for getting all MonoBehaviours implementing an interface in a GameObject's children.
    /// </summary>
    /// <typeparam name="T">type or type implementing to get</typeparam>
    /// <param name="go">GameObject to get components from</param>
    /// <returns>array of components, can be empty</returns>
    public static T[] GetComponentsInChildrenImplementing<T>(this GameObject go) where T : class{
        // Same split as above: class types use Unity's search, interfaces use the recursive walk
        // below.
        if(!typeof(T).IsInterface)
            return go.GetComponentsInChildren(typeof(T)) as T[];
        List<T> result = new List<T>();
        GetComponentsInChildrenImplementing<T>(go.transform, result);
        return result.ToArray();
    }

    /// <summary>
    /// Visits the object itself before its children, so results are in depth-first order.
    /// </summary>
    private static void GetComponentsInChildrenImplementing<T>(Transform tf, List<T> comps) where T : class {
        T[] newcomps = tf.gameObject.GetComponentsImplementing<T>();
        if(newcomps.Length > 0)
            comps.AddRange(newcomps);
        foreach(Transform child in tf)
            GetComponentsInChildrenImplementing<T>(child, comps);
    }

    /// <summary>
    /// Searches for component of a specific type in object and all its parents' hierachy
    /// </summary>
    /// <param name="type">Type to get</param>
    /// <param name="searchSelf">if search should include this object</param>
    /// <returns>component if found else null</returns>
    public static Component GetComponentInParents(this GameObject go, Type type, bool searchSelf = true) {
        Transform tf = go.transform;
        // Without searchSelf a root object has no parent and gets null straight away.
        if(!searchSelf)
            tf = tf.parent;
        if(tf == null)
            return null;
        Component comp;
        Transform parent;
        do {
            comp = tf.GetComponent(type);
            if(comp != null)
                return comp;
            parent = tf.parent;
            tf = parent;
        } while(parent != null);
        return null;
    }

    /// <summary>
    /// Searches for component of a specific type in object and all its parents' hierachy
    /// </summary>
    /// <param name="searchSelf">if search should include this object</param>
    /// <returns>component if found else null</returns>
    public static CType GetComponentInParents<CType>(this GameObject go, bool searchSelf = true) where CType : class {
        // The cast gives null both when nothing is found and when the component is not a CType.
        return go.GetComponentInParents(typeof(CType), searchSelf) as CType;
    }

    /// <summary>
    /// Returns the index of a child. Index is the same as what GetComponents returns
    /// </summary>
    /// <param name="comp">the component</param>
    /// <returns>the index otherwise -1 if not child of this GameObject</returns>
    public static int Index(this Component comp) {
        // The position is counted among all components on the object, matching the GetComponents
        // order.
        Component[] components = comp.GetComponents<Component>();
        int index = 0;
        foreach(Component component in components) {
            if(component == comp)
                return index;
            index++;
        }
        return -1;
    }

    /// <summary>
    /// Get the root GameObject of a Physics object.
    /// </summary>
    /// <returns>The rigidbody GameObject if one exists otherwise the collider's GameObject</returns>
    public static GameObject PhysicsRoot(this Collider collider) {
        if(collider.attachedRigidbody != null)
            return collider.attachedRigidbody.gameObject;
        else
            return collider.gameObject;
    }

    /// <summary>
    /// Returns all attached colliders of a Rigidbody
    /// </summary>
    /// <returns>The attached colliders</returns>
    public static Collider[] AttachedColliders(this Rigidbody rb) {
        Collider[] colliders = rb.GetComponentsInChildren<Collider>();
        // A child collider can belong to a nested rigidbody, so only those attached to this body
        // are kept.
        return Array.FindAll(colliders, (obj) => obj.attachedRigidbody == rb);
    }

    /// <summary>
    /// Averages the contact points of the collision
    /// </summary>
    /// <returns>Average contact point</returns>
    public static Vector3 AverageContactPoint(this Collision col) {
        Vector3 avgPoint = Vector3.zero;
        foreach(ContactPoint point in col.contacts)
            avgPoint += point.point;
        // With no contacts this divides by zero and gives NaN components.
        return avgPoint / col.contacts.Length;
    }

    /// <summary>
    /// Detects if an object is visible from the given camera. It works by converting the object relative to the camera, so it can return false even if the object is considered inside the camera.
    /// </summary>
    /// <param name="cam">Camera to check against</param>
    /// <param name="tf">Object's transform</param>
    /// <returns>If the transform is visible from the camera or not</returns>
    public static bool IsVisible(this Camera cam, Transform tf) {
        // Only x and y are checked, so a point behind the camera can also pass when it falls
        // inside the 0..1 range.
        Vector3 pos = cam.WorldToViewportPoint(tf.position);
        // A value equal to its own clamp lies inside 0..1, the viewport range.
        return pos.x == Mathf.Clamp01(pos.x) && pos.y == Mathf.Clamp01(pos.y);
    }

    /// <summary>
    /// Switches from one state to another after a delay. If the old state remains (switch back) during the duration of switching it counts as a reset and the switching is cancelled. Switching is also not cast until the state remains in the same state for the full duration, however time isn't reset until a state switch actually goes through.
    /// </summary>
    /// <param name="oldState">the old state</param>
    /// <param name="newState">the new state</param>
    /// <param name="switchDelay">The time it takes to switch from old to new state</param>
    /// <param name="switchStart">The time recording of the delay. Needs to be initialized at 0 and won't be cast until old state has remained for the full switchDelay</param>
    public static bool DelayedState(this bool oldState, bool newState, float switchDelay, ref float switchStart) {
        // Call every frame: a differing state starts the timer, and the switch goes through only
        // after switchDelay seconds have passed.
        if(newState != oldState) {
            // A zero delay switches at once without touching the timer.
            if(switchDelay == 0)
                return newState;
            // Zero means "not timing", so a start at exactly Time.time 0 would be read as not
            // started.
            if(switchStart == 0) {
                switchStart = Time.time;
            } else if(switchStart + switchDelay < Time.time) {
                switchStart = 0;
                return newState;
            }
        } else if(switchStart != 0) {
            switchStart = 0;
        }
        return oldState;
    }

    /// <summary>
    /// Alternative to yields. This coroutine can start inside uLink.MonoBehaviour
    /// </summary>
    /// <returns>the coroutine</returns>
    public static Coroutine WaitForRealSeconds(this uLink.MonoBehaviour script, float seconds) {
        return script.StartCoroutine(WaitForRealSecondsCoroutine(seconds));
    }

    /// <summary>
    /// Uses real time, so the wait is not affected by Time.timeScale, including a pause at 0.
    /// </summary>
    private static IEnumerator WaitForRealSecondsCoroutine(float seconds) {
        float startTime = Time.realtimeSinceStartup;
        while(startTime + seconds > Time.realtimeSinceStartup)
            yield return null;
    }

    public static string ResolutionString(this Resolution res, string separator = "x") {
        // For example 1920 by 1080 with the default separator gives "1920x1080".
        return String.Format("{0}{1}{2}", res.width, separator, res.height);
    }

    /// <summary>
    /// Gets the first component on the object implementing the type T
    /// </summary>
    /// <typeparam name="T">type to implement</typeparam>
    public static T GetComponentByInterface<T>(this GameObject obj) where T : class {
        // Only MonoBehaviours are checked, so built-in components never match.
        foreach(MonoBehaviour mono in obj.GetComponents<MonoBehaviour>()){
            if(mono is T)
                return mono as T;
        }
        return null;
    }

    /// <summary>
    /// Does coroutine for an action and runs it at the end of a frame
    /// </summary>
    public static void DoActionAtEndOfFrame(this MonoBehaviour obj, Action action) {
        obj.StartCoroutine(DoActionAtEndOfFrame_Coroutine(obj, action));
    }

    private static IEnumerator DoActionAtEndOfFrame_Coroutine(this MonoBehaviour obj, Action action) {
        // Runs after all cameras and the GUI have rendered this frame.
        yield return new WaitForEndOfFrame();
        action();
    }

    /// <summary>
    /// Does a check and only sets active if the state was different. This causes less overhead if does this continously.
    /// </summary>
    public static void SetActiveWithCheck(this GameObject obj, bool active) {
        // Reads activeSelf, so an object that is inactive only because of a parent still counts as
        // active here.
        if(obj.activeSelf != active) {
            obj.SetActive(active);
        }
    }

}
