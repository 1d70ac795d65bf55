/*
 * A navigable menu entry that holds links to neighbours in four directions, signals for press,
 * select and deselect, and a pulsing alpha on its selection feedback object. GUIManager.SelectItem
 * calls OnSelect and OnDeselect; OnSelect shows the neighbours marked pressOnSelect and puts an
 * info id on the footer, while OnDeselect hides them and clears the footer. LateUpdate pulses the
 * feedback alpha between half and full of its start value while the item is selected,
 * pressOnSelect or pulsate. In the editor, gizmos draw the links as coloured bent arrows.
 */
using UnityEngine;

public class GUIItem : MonoBehaviour
{
    public tk2dBaseSprite contentSprite;
    public tk2dTextMesh contentText;
    public GUIItem nextItemRight;
    public GUIItem nextItemLeft;
    public GUIItem nextItemUp;
    public GUIItem nextItemDown;
    public GameObject selectionFeedbackObject;
    /// <summary>
    /// Navigating onto such an item presses it instead of selecting it, and it is hidden in Awake
    /// and shown only while a neighbour linking to it is selected.
    /// </summary>
    public bool pressOnSelect = false;
    public bool pulsate = false;
    /// <summary>
    /// Footer string id shown on selection; when it is empty, an id is derived from the content
    /// text's localization id.
    /// </summary>
    public string infoTextId;
    /// <summary>
    /// Its alpha, captured in Awake, is the peak of the pulse.
    /// </summary>
    Color selectionFeedbackObjectStartColor;

    public Signal pressedSignal = new Signal(typeof(GUIItem));
    public Signal selectedSignal = new Signal(typeof(GUIItem));
    public Signal deselectedSignal = new Signal(typeof(GUIItem));
    public bool isSelectable = true;
    /// <summary>
    /// Pulses per second: 2 gives one full cycle every 0.5 seconds.
    /// </summary>
    float pulseSpeed = 2f;

    public bool isSelected { get; private set; }

    /// <summary>
    /// Moves the selection to a usable neighbour, trying up, down, left and right in that order,
    /// and throws when none is selectable and active. Does nothing when this item is not selected.
    /// </summary>
    public void SelectNextBeforeDestroy()
    {
        if (isSelected)
        {
            if (nextItemUp && nextItemUp.isSelectable && nextItemUp.gameObject.activeInHierarchy)
            {
                Display.gui.SelectItem(nextItemUp);
            }
            else if (nextItemDown && nextItemDown.isSelectable && nextItemDown.gameObject.activeInHierarchy)
            {
                Display.gui.SelectItem(nextItemDown);
            }
            else if (nextItemLeft && nextItemLeft.isSelectable && nextItemLeft.gameObject.activeInHierarchy)
            {
                Display.gui.SelectItem(nextItemLeft);
            }
            else if (nextItemRight && nextItemRight.isSelectable && nextItemRight.gameObject.activeInHierarchy)
            {
                Display.gui.SelectItem(nextItemRight);
            }
            else
            {
                throw new UnityException("can't select new item...");
            }
        }
    }

    void OnDrawGizmos()
    {
        if (nextItemDown)
        {
            DrawArrow(transform.position, nextItemDown.transform.position, Color.blue);
        }
        if (nextItemUp)
        {
            DrawArrow(transform.position, nextItemUp.transform.position, Color.red);
        }
        if (nextItemLeft)
        {
            DrawArrow(transform.position, nextItemLeft.transform.position, Color.green);
        }
        if (nextItemRight)
        {
            DrawArrow(transform.position, nextItemRight.transform.position, Color.yellow);
        }
    }

    void DrawArrow(Vector3 p1, Vector3 p2, Color color)
    {
        Gizmos.color = color;

        // The arrow bends at a point offset 0.02 units from the midpoint at right angles in the XY
        // plane; reversing the direction flips that offset, so links A to B and B to A are drawn
        // on opposite sides.
        Vector3 arrowLine = (p2 - p1).normalized;
        Vector3 arrowNormal = Vector3.Cross(arrowLine, Vector3.forward);
        Vector3 p3 = p1 + (p2 - p1) / 2f + arrowNormal * 2f / 100f;
        Vector3 line2 = (p2 - p3).normalized;
        Vector3 normal2 = Vector3.Cross(line2, Vector3.forward);
        float arrowWidth = 2f / 100f;

        Gizmos.DrawLine(p1, p3);
        Gizmos.DrawLine(p3, p2);

        // The two head strokes start at p2 and point back along the second segment, splayed by its
        // normal, each scaled by 0.02.
        Gizmos.DrawLine(p2, p2 + (normal2 - line2) * arrowWidth);
        Gizmos.DrawLine(p2, p2 - (normal2 + line2) * arrowWidth);
    }

    /// <summary>
    /// Editor reset: signals target the parent when there is one, otherwise this object, and a
    /// child named "Background" becomes the feedback object.
    /// </summary>
    void Reset()
    {
        if (transform.parent)
        {
            pressedSignal.target = transform.parent.gameObject;
            selectedSignal.target = transform.parent.gameObject;
            deselectedSignal.target = transform.parent.gameObject;
        }
        else
        {
            pressedSignal.target = gameObject;
            selectedSignal.target = gameObject;
            deselectedSignal.target = gameObject;
        }

        Transform background = transform.Find("Background");
        if (background)
        {
            selectionFeedbackObject = background.gameObject;
        }
    }

    void Awake()
    {
        // pressOnSelect neighbours stay hidden until this item is selected.
        SetAllNextPressOnSelectItemsActive(false);

        if (!contentSprite)
        {
            // Picks the first sprite in the hierarchy, which includes this object itself, that is
            // not the feedback object.
            tk2dBaseSprite[] sprites = GetComponentsInChildren<tk2dBaseSprite>();
            foreach (var item in sprites)
            {
                if (item.gameObject != selectionFeedbackObject)
                {
                    contentSprite = item;
                    break;
                }
            }
        }
        if (!contentText)
        {
            contentText = GetComponentInChildren<tk2dTextMesh>();
        }

        if (selectionFeedbackObject)
        {
            tk2dBaseSprite sprite = selectionFeedbackObject.GetComponent<tk2dBaseSprite>();
            tk2dTextMesh text = selectionFeedbackObject.GetComponent<tk2dTextMesh>();
            if (sprite)
            {
                selectionFeedbackObjectStartColor = sprite.color;
            } 
            else if (text)
            {
                selectionFeedbackObjectStartColor = text.color;
            }

            // A feedback object named "Background" peaks at alpha 0.65 whatever its own starting
            // alpha is.
            if (selectionFeedbackObject.name == "Background")
                selectionFeedbackObjectStartColor.a = 0.65f;
        }
    }

    // Do this last, so the tween color can take its seat.
    void LateUpdate()
    {
        if (selectionFeedbackObject)
        {
            tk2dBaseSprite sprite = selectionFeedbackObject.GetComponent<tk2dBaseSprite>();
            tk2dTextMesh text = selectionFeedbackObject.GetComponent<tk2dTextMesh>();
            
            // The colour is read back each frame and only its alpha is replaced, so RGB changes
            // from other components are kept.
            if (sprite || text)
            {
                Color color;
                if (sprite)
                {
                    color = sprite.color;
                }
                else
                {
                    color = text.color;
                }

                if (isSelected || pressOnSelect || pulsate)
                {
                    // The sine is mapped from -1..1 onto 0..1; with a start alpha of 0.65, the
                    // alpha swings between 0.325 and 0.65.
                    color.a = Mathf.Lerp(selectionFeedbackObjectStartColor.a * 0.5f, selectionFeedbackObjectStartColor.a, Mathf.InverseLerp(-1, 1, Mathf.Sin(Time.time * Mathf.PI * 2 * pulseSpeed)));
                }
                else
                {
                    color.a = selectionFeedbackObjectStartColor.a;
                }

                if (sprite)
                {
                    sprite.color = color;
                }
                else
                {
                    text.color = color;
                }
            }
        }
    }

    public void Press()
    {
        pressedSignal.Invoke(this);
    }

    public void OnSelect()
    {
        isSelected = true;
        SetAllNextPressOnSelectItemsActive(true);

        // An explicit infoTextId wins. Otherwise the content's stringId up to the first '?' gets
        // "_info" added, so "menu/play?x" gives "menu/play_info", which is used only if
        // Localization has it.
        if (infoTextId.Length > 0)
        {
            Display.gui.footerText.stringId = infoTextId;
        }
        else if (contentText != null)
        {
            LocalizedText loc = contentText.GetComponent<LocalizedText>();
            if (loc && loc.stringId.Length > 0)
            {
                string[] idSplit = loc.stringId.Split(new char[1] { '?' });
                string infoId = idSplit[0]+"_info";

                if (Localization.Exists(infoId))
                {
                    Display.gui.footerText.stringId = infoId;
                }
            }
        }

        selectedSignal.Invoke(this);
    }

    public void OnDeselect()
    {
        isSelected = false;
        Display.gui.footerText.stringId = string.Empty;
        SetAllNextPressOnSelectItemsActive(false);
        deselectedSignal.Invoke(this);
    }


    /// <summary>
    /// Only neighbours flagged pressOnSelect are toggled; other linked items keep their active
    /// state.
    /// </summary>
    void SetAllNextPressOnSelectItemsActive(bool active)
    {
        if (nextItemRight && nextItemRight.pressOnSelect)
        {
            nextItemRight.gameObject.SetActive(active);
        }
        if (nextItemLeft && nextItemLeft.pressOnSelect)
        {
            nextItemLeft.gameObject.SetActive(active);
        }
        if (nextItemUp && nextItemUp.pressOnSelect)
        {
            nextItemUp.gameObject.SetActive(active);
        }
        if (nextItemDown && nextItemDown.pressOnSelect)
        {
            nextItemDown.gameObject.SetActive(active);
        }
    }
}
