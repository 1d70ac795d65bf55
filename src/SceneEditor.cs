/*
 * Holds the static editor state shared by the editor GUI: the selected track element, the build
 * parameters and whether hit checks are skipped. Setting the selection highlights the new element
 * and clears the highlight on the previous one. GetCurrentBuildRequest turns the current curve,
 * slope, torque and length into track requests.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneEditor : MonoBehaviour 
{
    public static bool editorActive = false;
	/// <summary>
	/// The editor sets this to null when it opens.
	/// </summary>
	public static string trackName = "fly";
	public static int trackLength = 2;

	static TrackElement _prevSelectedElement = null;
	static TrackElement _selectedElement = null;
    public static TrackElement selectedElement
    {
        set
        {
            // Compared with the last selection, so assigning the same element again changes
            // nothing.
            if (value == _prevSelectedElement)
                return;

            _selectedElement = value;

            if (_selectedElement)
            {
                MeshRenderer[] mRenders = _selectedElement.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer mRender in mRenders)
                {
                    if (!mRender)
                        continue;

                    if (mRender.material.HasProperty("_Boost"))
                    {
                        // Reading .material gives each renderer its own material instance; the new
                        // selection gets _Boost 0.5 and the previous one is reset to 0.
                        mRender.material.SetFloat("_Boost", Mathf.Clamp01(0.5f));
                    }
                }
            }
            
            if (_prevSelectedElement)
            {
                MeshRenderer[] mRenders = _prevSelectedElement.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer mRender in mRenders)
                {
                    if (!mRender)
                        continue;

                    if (mRender.material.HasProperty("_Boost"))
                    {
                        mRender.material.SetFloat("_Boost", Mathf.Clamp01(0.0f));
                    }
                }
            }

            // Recorded after both passes, so the next assignment knows which element to
            // un-highlight.
            _prevSelectedElement = _selectedElement;

        }

        get
        {
            return _selectedElement;
        } 
    }

	public static int trackCurve;
	public static int trackSlope;
	public static int trackTorque;

    public static bool ignoreHits = false;

    public static List<TrackRequest> GetCurrentBuildRequest()
    {
        // Skipping checks builds a single request straight from the parameters; isChecked receives
        // ignoreHits, which is true here, and no attachments are set.
        if (ignoreHits)
        {
            GeneratedTrackRequest request = new GeneratedTrackRequest();
            request.angle = TrackConst.GetCurve(trackCurve);
            request.slope = TrackConst.GetSlope(trackSlope);
            request.torque = TrackConst.GetTorque(trackTorque);
            request.length = TrackConst.GetLength(trackLength);
            request.shape = Track.queue.currentRequestShape;
            request.attachments = null;
            request.isChecked = ignoreHits;

            List<TrackRequest> reqs = new List<TrackRequest>();

            reqs.Add(request);

            return reqs;
        }
        else if (Track.manager.lastElement)
        {
            // Otherwise the piece is checked from the last element's end point and end shape, and
            // whatever requests the check returns are passed on.
            return Track.check.CheckGenerated(Track.manager.lastElement.endPoint.position,
                                   Track.manager.lastElement.endPoint.rotation,
                                   TrackConst.GetCurve(trackCurve),
                                   TrackConst.GetSlope(trackSlope),
                                   TrackConst.GetTorque(trackTorque),
                                   TrackConst.GetLength(trackLength),
                                   Track.manager.lastElement.trackData.endShape);

        }
        else
        {
            // With no track and checks on, nothing can be built, so an empty list is returned.
            return new List<TrackRequest>();

        }


    }
}
