/*
 * Puts a button on a track element that either triggers the element's boost effect or gives a
 * small boost. Init runs on every peer, directly when offline or through the buffered Init_RPC. It
 * places the button in its lane, spawns its icon and direction arrows, sizes its trigger and
 * models from the shape definition, and then activates it after a delay. A vehicle chassis passing
 * an active button makes the server or offline game apply the effect and switch the button off for
 * all peers; passing an inactive one boosts that vehicle's physics directly. Update pulses the
 * button's color while it is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrackButton : uLink.MonoBehaviour
{
    public TrackButtonType type;
    
    public Transform pivot;
    public Transform iconTarget;

    public GameObject triggerObj;
    public GameObject ArrowPrefab;
    public AudioClip triggerSound;

    public TrackElement trackElement;

    public GameObject schalterAnfang;
    public GameObject schalterEnde;
    public GameObject schalterMitte;
    public GameObject knopfMitte;
    public GameObject knopfAnfang;
    public GameObject knopfEnde;
    public GameObject nahtAnfang;
    public GameObject nahtEnde;

    private Vector3 knopfMitteStartposition;
    
    public Color triggerInactiveColor;

    public BoxCollider triggerCollider;
    
    private TrackButtonPosition position;

    private GameObject iconObj;

    private List<GameObject> arrows;

    private float normalizedPos;
    
    private int numberOfArrows = 3;
    private float arrowGap = 8f;

    private bool buttonActive = false;

    private void uLink_OnPlayerConnected(uLink.NetworkPlayer player)
    {
        // A joining player receives the current active state directly.
        networkView.RPC("SetButtonActive_RPC", player, buttonActive);
    }

    private void Awake()
    {
        // Reading .material gives knopfMitte its own material instance; Init later shares that
        // instance with knopfAnfang and knopfEnde, so Update's sharedMaterial color reaches all
        // three.
        triggerInactiveColor = knopfMitte.renderer.material.color;
    }

    private void Start()
    {
        Track.manager.OnTrackDirectionChange += OnTrackDirectionChange;
    }
    
    private void OnDestroy()
    {
        Track.manager.OnTrackDirectionChange -= OnTrackDirectionChange;
    }

    private void Update()
    {
        Color color;
        if (buttonActive)
        {
            color = ColorUtils.GetDiscoColor(Track.gate.colors, 0f, 0.3f);
        }
        else
        {
            color = triggerInactiveColor;
        }

        knopfMitte.renderer.sharedMaterial.color = color;
        if (iconObj)
        {
            iconObj.GetComponentInChildren<Renderer>().material.SetColor("_TintColor", color);
        }
    }

    private void OnTrackDirectionChange(TrackDirection direction)
    {
        SetArrowDirection(direction);
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Only colliders tagged VehicleChassis that have a parent count.
        if (!collider.transform.parent || !collider.CompareTag("VehicleChassis"))
            return;

        // The sound plays on every peer where the trigger fires, whether the button is active or
        // not.
        gameObject.PlayClip(triggerSound, 1f, 1f, false, true, 1f, 1f, 128);
        
        if (buttonActive)
        {
            // Only the server or offline game applies the effect and turns the button off.
            if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected || uLink.Network.isServer)
            {
                trackElement.BoostEffectServer(type, position);
                trackElement.ShowBoostVisual();
                SetButtonActive(false);
            }
        }
        else
        {
            // An inactive button still gives a small boost, applied locally.
            Vehicle vehicle = collider.PhysicsRoot().GetComponent<Vehicle>();

            if (vehicle.GetComponent<VehiclePhysics>())
            {
                vehicle.GetComponent<VehiclePhysics>().AddBoost(1f, 1f);
            }
        }
    }

	#region Init_RPC
	
	[RPC]
	private void Init_RPC(uLink.NetworkViewID trackElementViewId, TrackButtonType type, TrackButtonPosition position)
	{
		Init(uLink.NetworkView.Find(trackElementViewId).GetComponent<TrackElement>(), type, position);
	}

	public void Init(TrackElement trackElement, TrackButtonType type, TrackButtonPosition position)
	{
		transform.parent = trackElement.transform;
        this.trackElement = trackElement;
		this.position = position;
        this.type = type;
		// Fraction along the element, used by SetArrowDirection to place the arrows.
		normalizedPos = TrackUtils.GetNormalizedPositionOnTrackElement(transform.position, trackElement);
		
        TrackButtonDefinition definition = Track.definitions.GetTrigger(type);
        iconObj = Instantiate(definition.iconPrefab, iconTarget.position, iconTarget.rotation) as GameObject;
		iconObj.transform.parent = iconTarget;
		// The icon starts invisible and grows when SetButtonActive_RPC activates the button.
		iconObj.transform.localScale = Vector3.zero;
		
		TrackShapeDefinition shapeDef = Track.definitions.GetShape(trackElement.trackData.startShape);
		// The position value scales the lane offset: with normalCurveDist 10 and sharpCurveDist
		// 20, the pivot moves 15 units sideways per unit of that value, and a value of 0 stays
		// centred.
		pivot.localPosition = new Vector3((int)position * (shapeDef.normalCurveDist + (shapeDef.sharpCurveDist - shapeDef.normalCurveDist) / 2f), 
										  shapeDef.planeHeight, 0f);

        arrows = new List<GameObject>();
        for (int i = 0; i < numberOfArrows; i++)
        {
            GameObject arrow = (GameObject)Instantiate((UnityEngine.Object)ArrowPrefab, Vector3.zero, transform.rotation);
			arrow.transform.parent = transform;
			
			arrows.Add(arrow);
        }

        SetArrowDirection(Track.manager.direction);

		Material mittelMaterial = knopfMitte.renderer.material;
		knopfAnfang.renderer.sharedMaterial = mittelMaterial;
		knopfEnde.renderer.sharedMaterial = mittelMaterial;
		
		// Trigger width is the lane width between the two curve distances, 10 in the example
		// above, or twice normalCurveDist, 20, for position value 0.
		float triggerSize = shapeDef.sharpCurveDist - shapeDef.normalCurveDist;
		if ((int)position == 0)
			triggerSize = shapeDef.normalCurveDist * 2f;

		
		// Captured as the raised position; SetButtonActive_RPC lowers the button 0.2 units from it
		// when inactive.
		knopfMitteStartposition = knopfMitte.transform.localPosition;
		
		// The middle piece's x scale is (width - 2) / 2, so a width of 10 scales it by 4; the end
		// pieces are then moved to the naht points.
		float scaleSchalter = triggerSize;
		scaleSchalter -= 2f;
		scaleSchalter /= 2f;
		
		triggerCollider.size = new Vector3(triggerSize, triggerCollider.size.y, triggerCollider.size.z);
		schalterMitte.transform.localScale = new Vector3(schalterMitte.transform.localScale.x * scaleSchalter, schalterMitte.transform.localScale.y, schalterMitte.transform.localScale.z);
		schalterAnfang.transform.position = nahtAnfang.transform.position;
		schalterEnde.transform.position = nahtEnde.transform.position;
		
		// Parenting the side pieces to knopfMitte makes them follow its tween.
		knopfAnfang.transform.parent = knopfMitte.transform;
		knopfEnde.transform.parent = knopfMitte.transform;
		
		StartCoroutine(SetButtonActiveDelayed());
	}
	
    private void SetArrowDirection(TrackDirection direction)
    {
        // The manager's direction value multiplied by the element's direction value; its sign sets
        // which way along the element the arrows step and face.
        TrackDirection finalDir = (TrackDirection)((int)direction * (int)trackElement.trackData.direction);

        TrackShapeDefinition shapeDef = Track.definitions.GetShape(trackElement.trackData.startShape);

        for (int i = 0; i < arrows.Count; i++)
        {
            GameObject arrow = arrows[i];

            // Each arrow steps a further arrowGap units from the button: with sectionsLineLength
            // 200 and normalizedPos 0.5, a direction value of 1 puts them at 0.46, 0.42 and 0.38.
            Matrix4x4 arrowMat = MatrixUtils.GetInterpolatedSection(trackElement.sections, normalizedPos - ((int)finalDir * ((i + 1) * (arrowGap / trackElement.sectionsLineLength))));

            MatrixUtils.TransformByMatrix(trackElement.transform.localToWorldMatrix * arrowMat, arrow.transform);

            // Adds a lane offset of 1.5 times normalCurveDist per unit of position value and
            // raises the arrow to the plane height.
            arrow.transform.localPosition += new Vector3((int)position * (shapeDef.normalCurveDist + (shapeDef.normalCurveDist / 2f)), shapeDef.planeHeight, 0f);

			Transform modelTransform = arrow.transform.Find("ArrowModel");
            modelTransform.localEulerAngles = new Vector3(modelTransform.localEulerAngles.x, 180 + (int)finalDir * 90, modelTransform.localEulerAngles.z);
        }
    }
	
	#endregion

    private IEnumerator SetButtonActiveDelayed()
    {
        // These types wait until a newer element has been added before they can activate.
        if (type == TrackButtonType.ObstacleLoop || type == TrackButtonType.ObstacleNarrow
            || type == TrackButtonType.ObstacleVent || type == TrackButtonType.ShapeChange)
        {
            while (trackElement == Track.manager.lastElement)
            {
                yield return 0;
            }
        }

        // Runs on every peer through Init, so each peer activates its own copy locally when button
        // creation is on.
        if (Track.manager.buttonCreationActive)
        {
            SetButtonActive_RPC(true);
        }
    }

    public void SetButtonActive(bool active)
    {
        // Only the server or offline game may change the state; offline the handler runs directly,
        // while a server sends it to all peers.
        if (uLink.Network.isClient)
        {
            throw new UnityException("Client can't do this");
        }

        if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
        {
            SetButtonActive_RPC(active);
        }
        else if (uLink.Network.isServer)
        {
            networkView.RPC("SetButtonActive_RPC", uLink.RPCMode.All, active);
        }
    }

    [RPC]
    private void SetButtonActive_RPC(bool newActive)
    {
		buttonActive = newActive;

        if (iconObj)
        {
            // Running tweens are stopped first so quick toggles do not fight; the icon scales to 1
            // or 0 and the button moves over 0.4 s.
            iTween.Stop(iconObj.gameObject);
            iTween.ScaleTo(iconObj.gameObject, buttonActive ? Vector3.one : Vector3.zero, 0.4f);
        }

		iTween.Stop(knopfMitte);
		iTween.MoveTo(knopfMitte, iTween.Hash("position", buttonActive ? knopfMitteStartposition : (knopfMitteStartposition + new Vector3(0f, -0.2f, 0f)), "islocal", true, "time", 0.4f));
    }

    [ContextMenu("SetActive")]
    private void Editor_SetActive()
    {
        SetButtonActive(true);
    }
}
