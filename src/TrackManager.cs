/*
 * Keeps the ordered list of track elements and the box around their meshes, and offers one entry
 * point for building, loading, clearing and reversing the track, offline or over uLink. Creation
 * and destruction run only on a server or a disconnected peer, and changes reach other peers
 * through uLink network instantiation and RPCs. A created element joins trackElements only later,
 * through AddElement, and isInstantiating marks that gap so ClearTrack can find it. Loading is a
 * coroutine that creates one element per frame and can be stopped with CancelLoad. Events tell
 * listeners about each create, destroy, clear, direction change and finished load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(uLink.NetworkView))]
public class TrackManager : uLink.MonoBehaviour
{
    public List<CheckpointElement> checkpoints = new List<CheckpointElement>();

    #region Delegates

    public delegate void TrackEvent(TrackElement trackElement);
    public delegate void TrackDirectionEvent(TrackDirection direction);

    #endregion

    #region Prefabs

    public Transform heightTarget;
    public GameObject spawnPointsPrefab;
    public GameObject trackElementPrefab;
    public GameObject pillarPrefab;
    public PhysicMaterial physicalTrackMaterial;
    public Material previewMaterial;
    public Material capMaterial;

    #endregion

    #region Events

    public event TrackEvent OnElementCreate;
    public event TrackEvent OnElementDestroy;
    public event TrackEvent OnLastElementDestroy;
    public event TrackDirectionEvent OnTrackDirectionChange;
    public event System.Action OnClear;

    public event System.Action<Vehicle, TrackElement> OnEnterNewLevelElement;
    public event System.Action OnTrackElementsLoaded;

    #endregion

    #region Properties

    /// <summary>
    /// True from the start of CreateElement until the next AddElement, so it marks an element that
    /// exists in the scene but is not yet in trackElements.
    /// </summary>
    public bool isInstantiating
    {
        get;
        private set;
    }

    /// <summary>
    /// Set by CancelLoad and reset by Load; the load loop checks it before each element, so a
    /// cancel takes effect within one frame.
    /// </summary>
    private bool loadingCanceled;

    public TrackDirection direction
    {
        get;
        private set;
    }

    public bool buttonCreationActive
    {
        get;
        private set;
    }

    public Bounds bounds
    {
        get;
        private set;
    }

    #endregion

    #region Level Element Trigger Sensor

    public void EnterNewLevelElement(Vehicle vehicle, TrackElement trackElement)
    {
        if (this.OnEnterNewLevelElement != null)
            this.OnEnterNewLevelElement(vehicle, trackElement);
    }

    #endregion

    #region Track Elements

    public TrackElement lastElement
    {
        get
        {
            if (this.trackElements.Count > 0)
                return this.trackElements[this.trackElements.Count - 1];
            return null;
        }
    }

    public TrackElement firstElement
    {
        get
        {
            if (this.trackElements.Count > 0)
                return this.trackElements[0];
            return null;
        }
    }

    public int trackElementCount
    {
        get
        {
            return this.trackElements.Count;
        }
    }

    public List<TrackElement> trackElements
    {
        get;
        private set;
    }

    #endregion

    #region Unity Methods

    /// <summary>
    /// trackElements exists only after this runs, so members that read the list must not be used
    /// before Awake.
    /// </summary>
    void Awake()
    {
        this.trackElements = new List<TrackElement>();
        this.direction = TrackDirection.Forward;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void OnDestroy()
    {

    }

    #endregion

    #region Edit

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(this.bounds.center, this.bounds.size);
    }

    #endregion

    #region Network Messages

    void uLink_OnPlayerConnected(uLink.NetworkPlayer player)
    {
        // Button creation is sent with RPCMode.All, which is not buffered, so a player who joins
        // later receives the current value here.
        base.networkView.RPC("SetButtonCreationActive_RPC", player, this.buttonCreationActive);
    }

    #endregion

    #region Load/Save

    public void CancelLoad()
    {
        this.loadingCanceled = true;
    }

    /// <summary>
    /// The flag is reset before the coroutine starts, so a cancel from an earlier load does not
    /// stop this one.
    /// </summary>
    public void Load(List<TrackElementData> trackElementsData, System.Action OnLoaded)
    {
        this.loadingCanceled = false;

        StartCoroutine(LoadElements_Coroutine(trackElementsData, OnLoaded));
    }

    public IEnumerator LoadElements_Coroutine(List<TrackElementData> trackElementsData, System.Action callback)
    {
        // For an empty list the range is 0 to -1, so no element is created but the loaded event
        // and callback still fire.
        yield return StartCoroutine(LoadElements_Coroutine(trackElementsData, 0, trackElementsData.Count - 1));

        if (!loadingCanceled)
            Debug.Log(Console.Format(ConsoleMessageType.Track, "track elements loaded..."));
        else
            Debug.Log(Console.Format(ConsoleMessageType.Track, "loading canceled..."));

        // After a cancel neither OnTrackElementsLoaded nor the callback runs, so listeners only
        // hear about loads that finished.
        if (!loadingCanceled)
        {
            if (OnTrackElementsLoaded != null)
                OnTrackElementsLoaded();

            if (callback != null)
                callback();
        }
    }

    private IEnumerator LoadElements_Coroutine(List<TrackElementData> trackElementsData, int fromElement, int toElement)
    {
        for (int i = fromElement; i <= toElement; i++)
        {
            if (loadingCanceled)
                yield break;

            CreateElement(trackElementsData[i]);
            // Unity treats a yielded float like null and resumes on the next frame, so elements
            // are created one per frame and no 0.1 second wait is involved.
            yield return 0.1f;
        }
    }

    #endregion

    #region Create/Destory Level Elements

    public void AddElement(TrackElement trackElement)
    {
        this.trackElements.Add(trackElement);

        // Growing the box by one element is enough here, because adding an element can only make
        // the box larger.
        ExtendBounds(trackElement);

        this.isInstantiating = false;

        if (this.OnElementCreate != null)
            this.OnElementCreate(trackElement);
    }

    public void RemoveElement(TrackElement trackElement)
    {
        // This is read before the removal, because afterwards lastElement would already point at
        // the element before it.
        bool lastElement = (trackElement == this.lastElement);

        this.trackElements.Remove(trackElement);

        // Removing an element can shrink the box, so the box is rebuilt from every remaining
        // element instead of being adjusted.
        UpdateBounds();

        if (lastElement && this.OnLastElementDestroy != null)
            this.OnLastElementDestroy(trackElement);

        if (this.OnElementDestroy != null)
            this.OnElementDestroy(trackElement);
    }

    /// <summary>
    /// The element is placed at the origin and its data is applied through Init_RPC; this method
    /// does not add it to trackElements.
    /// </summary>
    public void CreateElement(TrackElementData trackData)
    {
        if (uLink.Network.isClient && uLink.Network.status == uLink.NetworkStatus.Connected)
            throw new UnityException("don't call this on client");

        this.isInstantiating = true;

        GameObject elementGo;
        Vector3 position = Vector3.zero;
        Quaternion rotation = Quaternion.identity;

        if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
            elementGo = Instantiate(this.trackElementPrefab, position, rotation) as GameObject;
        else
            elementGo = uLink.Network.Instantiate(this.trackElementPrefab,
                position, rotation, 0) as GameObject;
       
        TrackElement trackElement = elementGo.GetComponent<TrackElement>();

        if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
             trackElement.Init_RPC(trackData);
        else
            trackElement.GetComponent<uLink.NetworkView>().RPC("Init_RPC", uLink.RPCMode.AllBuffered, trackData);
    }

    public void DestroyElement(TrackElement element)
    {
        if (uLink.Network.isClient && uLink.Network.status == uLink.NetworkStatus.Connected)
            throw new UnityException("don't call this on client");

        if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
            Destroy(element.gameObject);
        else
        {
            if (element.GetComponent<uLink.NetworkView>())
            {
                uLink.Network.Destroy(element.gameObject);
                // The view ID is read after Network.Destroy, which still works because Unity
                // destroys objects at the end of the frame.
                uLink.Network.RemoveInstantiate(element.GetComponent<uLink.NetworkView>().viewID);
            }
        }
    }

    public void ClearTrack()
    {
        ClearTrack(null);
    }

    public void ClearTrack(System.Action callback)
    {
        Debug.Log(Console.Format(ConsoleMessageType.Track, "Clearing track..."));

        // Loading is stopped first so the load coroutine cannot create new elements while the
        // track is being cleared.
        CancelLoad();

        for (int i = this.trackElements.Count - 1; i >= 0; i--)
        {
            DestroyElement(this.trackElements[i]);
        }

        // Only one element can be between CreateElement and AddElement at a time, so at most one
        // extra element is searched for.
        if (isInstantiating)
        {
            isInstantiating = false;

            // The element still being set up is not in trackElements, so it is found in the scene
            // instead: the one not yet initialised, as those destroyed above stay until the frame ends.
            TrackElement newElement = System.Array.Find(FindObjectsOfType(typeof(TrackElement)) as TrackElement[], e => !e.initialized);
            if (newElement)
                DestroyElement(newElement);
        }

        if (this.OnClear != null)
            this.OnClear();

        // The callback waits one frame so the destroyed objects are gone from the scene when it
        // runs, while OnClear has already fired.
        StartCoroutine(WaitForOneFrameAndSendEvent(callback));

        Debug.Log(Console.Format(ConsoleMessageType.Track, "Track cleared..."));
    }

    private IEnumerator WaitForOneFrameAndSendEvent(System.Action action)
    {
        yield return 0;

        if (action != null)
            action();
    }

    #endregion

    #region Other

    /// <summary>
    /// Returns null when the track is empty or id is at or past the end, for example id 3 with 3
    /// elements.
    /// </summary>
    public TrackElement GetLevelElementAtPos(int id)
    {
        if (trackElements.Count > 0 &&
            trackElements.Count > id)
            return trackElements[id];

        return null;
    }

    public int GetLevelElementId(TrackElement _element)
    {
        // List.IndexOf returns -1 when the element is not in the track.
        int i = trackElements.IndexOf(_element);
        return i;
    }

    #endregion

    #region Bounds

    private void UpdateBounds()
    {
        // A new Bounds has centre and size zero, so the box always contains the world origin as
        // well as the meshes.
        Bounds bounds = new Bounds();

        foreach (TrackElement element in this.trackElements)
        {
            foreach (MeshFilter m in element.GetComponentsInChildren<MeshFilter>())
            {
                // Meshes tagged DontIncludeInBounds are left out, and each remaining mesh adds the
                // world positions of its local min and max corners.
                if (m.CompareTag("DontIncludeInBounds"))
                    continue;

                bounds.Encapsulate(m.transform.TransformPoint(m.sharedMesh.bounds.max));
                bounds.Encapsulate(m.transform.TransformPoint(m.sharedMesh.bounds.min));
            }
        }

        this.bounds = bounds;
    }

    private void ExtendBounds(TrackElement trackElement)
    {
        Bounds bounds = this.bounds;

        foreach (MeshFilter m in trackElement.GetComponentsInChildren<MeshFilter>())
        {
            if (m.CompareTag("DontIncludeInBounds"))
                continue;

            bounds.Encapsulate(m.transform.TransformPoint(m.sharedMesh.bounds.max));
            bounds.Encapsulate(m.transform.TransformPoint(m.sharedMesh.bounds.min));
        }

        this.bounds = bounds;
    }

    #endregion

    #region Set Track Direction

    public void SwitchTrackDirection()
    {
        // The opposite direction is made by negating the enum's integer value, so the two
        // directions must be stored as opposite numbers.
        SetTrackDirection((TrackDirection)(-(int)this.direction));
    }

    public void SetTrackDirection(TrackDirection dir)
    {
        if (uLink.Network.peerType == uLink.NetworkPeerType.Client)
            throw new UnityException("Client can't change track dir");

        // Returning early here keeps a repeated call from sending an extra buffered RPC.
        if (dir == this.direction)
            return;

        if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
            SetTrackDirection_RPC(dir);
        else
            GetComponent<uLink.NetworkView>().RPC("SetTrackDirection_RPC", uLink.RPCMode.AllBuffered, dir);
    }

    [RPC]
    private void SetTrackDirection_RPC(TrackDirection newDir)
    {
        Debug.Log(Console.Format(ConsoleMessageType.Track, "Set track Direction: " + newDir));

        // Reversing only on a real change keeps the list order in step with direction; after a
        // reversal firstElement and lastElement have swapped.
        if (newDir != this.direction)
            Track.manager.trackElements.Reverse();

        this.direction = newDir;

        if (this.OnTrackDirectionChange != null)
            this.OnTrackDirectionChange(this.direction);
    }

    #endregion

    #region Set Trigger Creator Active

    public void SetAllButtonsActive(bool active)
    {
        if (uLink.Network.peerType == uLink.NetworkPeerType.Client)
            throw new UnityException("Client can't do this");

        Debug.Log(Console.Format(ConsoleMessageType.Track, "Set All Trigger active: " + active));

        // Acts on every TrackButton in the scene on this peer only, and sends no RPC itself.
        TrackButton[] gt = FindObjectsOfType(typeof(TrackButton)) as TrackButton[];
        foreach (TrackButton g in gt)
            g.SetButtonActive(active);
    }

    public void SetButtonCreationActive(bool buttonsEnabled, bool activateAllTriggers = false)
    {
        if (uLink.Network.peerType == uLink.NetworkPeerType.Client)
            throw new UnityException("Client can't do this");

        if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
            SetButtonCreationActive_RPC(buttonsEnabled);
        else
            GetComponent<uLink.NetworkView>().RPC("SetButtonCreationActive_RPC", uLink.RPCMode.All, buttonsEnabled);

        // Buttons are turned on only after the creation flag has been set or sent.
        if (activateAllTriggers)
            SetAllButtonsActive(true);
    }

    [RPC]
    private void SetButtonCreationActive_RPC(bool buttonCreationActive)
    {
        Debug.Log(Console.Format(ConsoleMessageType.Track, "Set Trigger creation enabled: " + buttonCreationActive));

        this.buttonCreationActive = buttonCreationActive;
    }

    #endregion

    /// <summary>
    /// Walks back from the last element over at most elementCountFromEnd elements and returns false
    /// at the first one that is not generated data or whose angle is more than 0.01 in size. With a
    /// count of 3, if the last two are straight and the third has angle 15, the result is false. It
    /// returns true if the walk runs out of elements first, if the track is empty, or if the count
    /// is zero or less.
    /// </summary>
    public bool IsEndOfTrackStraight(int elementCountFromEnd)
    {
        bool output = true;

        TrackElement element = lastElement;
        for (int i = 0; i < elementCountFromEnd; i++)
        {
            if (!element)
                break;

            if (!(element.trackData is TrackElementGeneratedData) ||
                Mathf.Abs((element.trackData as TrackElementGeneratedData).angle) > 0.01f)
            {
                output = false;
                break;
            }

            element = element.PreviousElement;
        }

        return output;
    }

}
