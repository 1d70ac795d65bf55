/*
 * Saves screenshots to a dated folder in one of two ways: through Unity's built-in screen capture,
 * or by rendering every eligible ScreenshotCamera into an offscreen texture and encoding the
 * result as JPEG. Capture starts a coroutine that raises the quality level and disables the listed
 * image effects. It then waits for the end of the frame, takes the shot and restores both. The
 * texture path sizes its output from shotWidth and the main camera's aspect, reuses its textures
 * while that size still matches, and writes the file asynchronously. GetNextFileName builds and
 * caches the folder on first use, then picks the first unused numbered file name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Captures screenshots, either through Unity's regular capture or by rendering all screenshot cameras to a texture.
/// </summary>
public class Screenshot : MonoBehaviour {
    public enum SaveLocation
    {
        SameAsApplication,
        Desktop,
        Documents,
        Pictures,
        HomeFolder
    }

    public enum ScreenShotType
    {
        Regular,
        RenderToTexture
    }

    /// <summary>
    /// Chooses the path taken in WaitAndCapture; shotWidth only matters for the RenderToTexture
    /// path.
    /// </summary>
    public ScreenShotType shotType = ScreenShotType.RenderToTexture;
    public int shotWidth = 4096;
    /// <summary>
    /// Recomputed from shotWidth and the main camera's aspect before each texture shot, so this
    /// starting value is not used there.
    /// </summary>
    private int shotHeight = 4096;
    /// <summary>
    /// Passed to Unity's screen capture as its supersize factor; only the Regular path uses it.
    /// </summary>
    public int sizeMultiplier = 1;

    // Image effects that are turned off while a screenshot is taken
    private List<System.Type> disabledEffectsForScreenshot = new List<System.Type>() { typeof(NoiseEffect), typeof(AmplifyColorEffect) };

    public SaveLocation shotDestination;

    /// <summary>
    /// Next number tried for a file name; it only grows while a file with the current number
    /// already exists.
    /// </summary>
    private int shotNumber = 1;
    private string shotPath;

    private RenderTexture cameraTexture;
    private Texture2D shotTexture;

    void Awake() {
    }

    private void CreateRenderTexture() {
        cameraTexture = new RenderTexture(shotWidth, shotHeight, 8, RenderTextureFormat.Default);
        shotTexture = new Texture2D(shotWidth, shotHeight, TextureFormat.RGB24, false);
    }

    public void Capture() {
        StartCoroutine(WaitAndCapture());
    }

    private IEnumerator WaitAndCapture() {
        // Use the highest quality level while capturing
        int oldQualityLevel = QualitySettings.GetQualityLevel();
        // The last entry in QualitySettings.names is the index of the highest level.
        QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);

        List<MonoBehaviour> allEffects = new List<MonoBehaviour>();
        Dictionary<MonoBehaviour, bool> effectActive = new Dictionary<MonoBehaviour, bool>();

        // Each found effect's enabled state is recorded so it can be put back exactly, including
        // effects that were already off.
        foreach (System.Type effect in disabledEffectsForScreenshot) {
            foreach (Object obj in Object.FindObjectsOfType(effect)) {
                MonoBehaviour monob = obj as MonoBehaviour;
                allEffects.Add(monob);
                effectActive.Add(monob, monob.enabled);
            }
        }

        foreach (MonoBehaviour effect in allEffects)
            effect.enabled = false;

        // Waits until the frame has finished rendering, so the disabled effects and new quality
        // level are in place before capturing.
        yield return new WaitForEndOfFrame();

        if (shotType == ScreenShotType.RenderToTexture) {
            // StartCoroutine runs the texture shot up to its first yield at once, so rendering and
            // ReadPixels finish before the effects are restored below; encoding and writing
            // continue in later frames.
            StartCoroutine(TakeTextureScreenshot());
        } else {
            TakeRegularScreenshot();
            // Waits one frame before the effects and quality level are restored.
            yield return 0;
        }

        // Restore effects and quality level
        foreach (MonoBehaviour effect in allEffects)
            effect.enabled = effectActive[effect];

        QualitySettings.SetQualityLevel(oldQualityLevel);
    }

    private void TakeRegularScreenshot() {
        Application.CaptureScreenshot(GetNextFileName(".png"), sizeMultiplier);
    }

    private IEnumerator TakeTextureScreenshot() {
        // Example: a width of 4096 with a 16:9 aspect gives 4096 / 1.778, floored to 2304.
        shotHeight = Mathf.FloorToInt(shotWidth / Camera.main.aspect);

        // The textures are reused while their size fits; a change of width or aspect makes new ones.
        if (cameraTexture && (cameraTexture.width != shotWidth || cameraTexture.height != shotHeight)) {
            Destroy(cameraTexture);
            Destroy(shotTexture);
            cameraTexture = null;
        }
        if (!cameraTexture)
            CreateRenderTexture();

        // ReadPixels below reads from the active render texture, so it is set here and cleared
        // once the pixels are read.
        RenderTexture.active = cameraTexture;

        // Render cameras in depth order
        List<ScreenshotCamera> cameras = new List<ScreenshotCamera>(Object.FindObjectsOfType<ScreenshotCamera>());
        // Lower depth renders first, matching the order Unity uses for on-screen cameras.
        cameras.Sort((x, y) => x.camera.depth.CompareTo(y.camera.depth));

        foreach (ScreenshotCamera cam in cameras) {
            if (!cam.camera.enabled || !cam.gameObject.activeInHierarchy || !cam.includeInScreenshot)
                continue;

            RenderTexture previousTex = cam.camera.targetTexture;
            // Each camera's own target texture and culling mask are swapped only for its Render
            // call and restored right after.
            cam.camera.targetTexture = cameraTexture;

            LayerMask previousLayers = cam.camera.cullingMask;

            if (cam.useOverrideLayers)
                cam.camera.cullingMask = cam.overrideLayers;

            cam.camera.Render();

            cam.camera.targetTexture = previousTex;
            cam.camera.cullingMask = previousLayers;
        }

        shotTexture.ReadPixels(new Rect(0f, 0f, shotWidth, shotHeight), 0, 0, false);
        RenderTexture.active = null;

        JPGEncoder encoder = new JPGEncoder(shotTexture, 90f);

        // Polls once per frame until the encoder reports completion.
        while (!encoder.isDone)
            yield return 0;

        byte[] bytes = encoder.GetBytes();

        // Opened for asynchronous writes; the loop below yields each frame until the write
        // completes, then the stream is ended, flushed and closed.
        FileStream stream = new FileStream(GetNextFileName(".jpg"), FileMode.Create, FileAccess.Write, FileShare.None, 2048, true);
        System.IAsyncResult writeResult = stream.BeginWrite(bytes, 0, bytes.Length, null, null);

        while (!writeResult.IsCompleted)
            yield return 0;

        stream.EndWrite(writeResult);
        stream.Flush();
        stream.Close();
    }

    private string GetNextFileName(string extension) {
        // The folder is resolved, created and cached on the first call, so the date subfolder is
        // fixed from then on; HomeFolder falls to the default case and uses the personal folder.
        if (shotPath == null) {
            switch (shotDestination) {
            case SaveLocation.SameAsApplication:
                shotPath = ".";
                break;
            case SaveLocation.Desktop:
                shotPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                break;
            case SaveLocation.Documents:
                shotPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                break;
            case SaveLocation.Pictures:
                shotPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                break;
            default:
                shotPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                break;
            }

            shotPath += "/Screenshots";

            if (!Directory.Exists(shotPath))
                Directory.CreateDirectory(shotPath);

            shotPath = shotPath + "/" + System.DateTime.Now.ToString("yyyy-MM-dd");

            if (!Directory.Exists(shotPath))
                Directory.CreateDirectory(shotPath);
        }

        string fileName = shotPath + "/Screenshot_" + shotNumber.ToString("0000") + extension;

        // Example: if Screenshot_0001.jpg exists, the number rises to 0002 and on until an unused
        // name is found, and that number carries over to later calls.
        while (File.Exists(fileName)) {
            shotNumber++;
            fileName = shotPath + "/Screenshot_" + shotNumber.ToString("0000") + extension;
        }

        return fileName;
    }
}
