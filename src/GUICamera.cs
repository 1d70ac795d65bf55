/*
 * Converts points and sizes between a GUI space, the viewport, a fixed 1280x800 pixel layout and
 * the world, and each frame raycasts the mouse against the GUI layer to record the tk2dUIItem
 * under it. GUI space has y from -1 to 1 and x from -screenRatio to screenRatio, both scaled by
 * this camera's orthographicSize. Update recomputes the shared static ratios, scale and guiRect
 * only when the screen size or smallScreenZoomOut changes, then raises OnResolutionChanged. Awake
 * and Start each run Update once, so the statics hold values from the first frame onward.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class GUICamera : MonoBehaviour {

    /// <summary>
    /// A change to this flag is picked up by the next Update, which compares it with
    /// lastSmallScreenZoomOut and then recomputes the layout values.
    /// </summary>
    public static bool smallScreenZoomOut;
    private bool lastSmallScreenZoomOut;

    /// <summary>
    /// Pixel conversions measure against layoutHeight only, so 800 layout pixels span 2 GUI units
    /// whatever the real screen size is.
    /// </summary>
    public static float layoutHeight = 800;
    public static float layoutWidth = 1280;
    /// <summary>
    /// Layout-to-screen factor, taken from whichever screen side is the tighter fit for the layout.
    /// </summary>
    public static float scale;
    static float layoutRatio;
    public static float screenRatio;

    public static Rect guiRect;
    /// <summary>
    /// Both are cleared at the start of each Update and set again only when the GUI raycast hits
    /// something.
    /// </summary>
    public static bool isGUIHit;
    public static tk2dUIItem activeGuiButton;

    float lastWidth;
    float lastHeight;

    public static event System.Action OnResolutionChanged;

    #region Singleton GUICamera

    static GUICamera _instance;

    public static GUICamera instance
    {
        get
        {
            if (!_instance)
            {
                // The Unity null check also treats a destroyed instance as missing, so a new
                // search runs after it is gone.
                _instance = FindObjectOfType(typeof(GUICamera)) as GUICamera;
            }
            return _instance;
        }
    }  

    #endregion Singleton GUICamera

    #region Conversion Methods

    public static Vector3 WorldPointToGUI(Vector3 pos)
    {
        // The viewport y is flipped so that 0 is the top edge, which ViewportPointToGUI expects; z
        // is replaced with the world z, so depth passes through unchanged. A point at the screen
        // center maps to GUI (0,0).
        Vector3 viewportPos = Camera.main.WorldToViewportPoint(pos);
        viewportPos.y = 1f - viewportPos.y;
        viewportPos.z = pos.z;

        viewportPos = ViewportPointToGUI(viewportPos);

        return viewportPos;
    }

    /// <summary>
    /// Inverse of ViewportPointToGUI: the divisions by orthographicSize come before the offset.
    /// </summary>
    public static Vector3 GUIToViewportPoint(Vector3 pos)
    {
        // With screenRatio 1.6 and orthographicSize 1, GUI x 1.6 gives (1.6 + 1.6) / 1.6 / 2 = 1,
        // the right edge of the viewport.
        pos.x = (screenRatio + pos.x / instance.camera.orthographicSize) / screenRatio / 2;
        pos.y = (1f - pos.y / instance.camera.orthographicSize) / 2;
        return pos;
    }

    public static Vector3 ViewportPointToGUI(Vector3 pos)
    {
        // Viewport y runs downward here: with screenRatio 1.6 and orthographicSize 1, viewport
        // (0,0) becomes GUI (-1.6, 1), the top-left corner.
        pos.x = (pos.x * 2f - 1f) * screenRatio * instance.camera.orthographicSize;
        pos.y = (1f - pos.y * 2f) * instance.camera.orthographicSize;
        return pos;
    }

    public static Vector3 GUIToViewportVector(Vector3 pos)
    {
        // Vectors drop the center offset and, unlike the point forms, keep the sign of y.
        pos.x = pos.x / 2f / screenRatio / instance.camera.orthographicSize;
        pos.y = pos.y / 2f / instance.camera.orthographicSize;
        return pos;
    }

    public static Vector3 ViewportVectorToGUI(Vector3 pos)
    {
        pos.x = (pos.x * 2f) * screenRatio * instance.camera.orthographicSize;
        pos.y = (pos.y * 2f) * instance.camera.orthographicSize;
        return pos;
    }

    public static Vector3 PixelPointToGUI(Vector3 pos)
    {
        // Pixel origin is the top-left of the layout: pixel (640,400) gives x = 640/800*2 - 1.6 =
        // 0 and y = -400/800*2 + 1 = 0, the center.
        pos.x = pos.x / layoutHeight * 2f - layoutRatio;
        pos.y = -pos.y / layoutHeight * 2f + 1f;
        return pos;
    }

    public static Vector3 GUIToPixelPoint(Vector3 pos)
    {
        pos.x = (pos.x + layoutRatio) * layoutHeight / 2;
        pos.y = (-pos.y + 1f) * layoutHeight / 2;
        return pos;
    }

    public static float PixelsToGUI(float pixels)
    {
        // For example, 100 layout pixels become 100 / 800 * 2 = 0.25 GUI units.
        return pixels / layoutHeight * 2;
    }

    public static float GUIToPixels(float guiPos)
    {
        return guiPos * layoutHeight / 2;
    }

    public static Vector3 PixelVectorToGUI(Vector3 pos)
    {
        pos.x = pos.x / layoutHeight * 2f;
        // y is negated because pixel y grows downward while GUI y grows upward.
        pos.y = -pos.y / layoutHeight * 2f;
        return pos;
    }

    public static Vector3 GUIToPixelVector(Vector3 pos)
    {
        pos.x = pos.x * layoutHeight / 2f;
        pos.y = -pos.y * layoutHeight / 2f;
        return pos;
    }

    public static float guiHeightInWorldUnits
    {
        get
        {
            // Equals 2 * orthographicSize; the width below equals 2 * screenRatio *
            // orthographicSize.
            return ViewportVectorToGUI(Vector3.up).y;
        }
    }

    public static float guiWidthInWorldUnits
    {
        get
        {
            return ViewportVectorToGUI(Vector3.right).x;
        }
    }

    #endregion Conversion Methods

    void Awake()
    {
        this.Update();
    }

    void Start()
    {
        this.Update();
    }

    void Update()
    {
        activeGuiButton = null;
        // Only colliders on the layer named "GUI" are tested, at unlimited distance.
        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        isGUIHit = Physics.Raycast(ray, out hit, float.MaxValue, 1 << LayerMask.NameToLayer("GUI"));
        if (isGUIHit)
        {
            activeGuiButton = IsGuiButtonOrChildOf(hit.collider.gameObject);
        }

        if (Screen.width != lastWidth || Screen.height != lastHeight || smallScreenZoomOut != lastSmallScreenZoomOut)
        {
            lastWidth = Screen.width;
            lastHeight = Screen.height;
            lastSmallScreenZoomOut = smallScreenZoomOut;

            layoutRatio = layoutWidth / layoutHeight;
            screenRatio = (float)Screen.width / (float)Screen.height;

            // A wider layout than screen is limited by width: a 1024x768 screen (ratio 1.33 < 1.6)
            // gives scale = 1024 / 1280 = 0.8.
            if (layoutRatio > screenRatio)
            {
                scale = Screen.width / layoutWidth;
            }
            else
            {
                scale = Screen.height / layoutHeight;
            }
            guiRect = new Rect(-screenRatio, -1f, 2f * screenRatio, 2f);

            if (OnResolutionChanged != null)
            {
                OnResolutionChanged();
            }
        }

        // Sets a vertical field of view whose half-angle has tangent orthographicSize over the
        // camera's distance to z = 0, so a perspective view spans the same height there; at z =
        // -10 and size 1 this is about 11.4 degrees.
        camera.fieldOfView = Mathf.Atan(camera.orthographicSize / -transform.position.z) * Mathf.Rad2Deg * 2;
    }

    /// <summary>
    /// Climbs parent by parent until a tk2dUIItem is found; a disabled one ends the search with
    /// null instead of climbing further, and reaching the root without one also returns null.
    /// </summary>
    tk2dUIItem IsGuiButtonOrChildOf(GameObject obj)
    {
        tk2dUIItem res = obj.GetComponent<tk2dUIItem>();
        if (res && !res.enabled)
        {
            return null;
        }
        if (res == null && obj.transform.parent)
        {
            return IsGuiButtonOrChildOf(obj.transform.parent.gameObject);
        }
        return res;
    }

    public static Vector3 AnimationPixelsToWorld(Vector2 vector)
    {
        vector.x = AnimationPixelsToWorld(vector.x);
        vector.y = AnimationPixelsToWorld(vector.y);
        return vector;
    }

    public static float AnimationPixelsToWorld(float pixels)
    {
        // 640 animation pixels make 2 world units, so 320 become 1.
        return pixels / 640 * 2f;
    }

    public static float WorldToAnimationPixels(float worldUnits)
    {
        return worldUnits * 640f / 2f;
    }
}
