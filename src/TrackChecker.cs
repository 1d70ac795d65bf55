/*
 * Decides which track requests to emit for the next piece by probing the physics scene around the
 * track end. CheckPrefab sizes a reused box collider to a prefab's bounds, places it at Track.end
 * and sweeps it; if the sweep is blocked, it puts the requests from a 100-long straight
 * CheckGenerated check ahead of the prefab request. CheckGenerated casts six rays from a frame
 * near the start toward matching points at the end of the proposed curve. If any ray hits, it
 * replaces the piece with a gap start, a stretched straight gap, a gap end and a short straight.
 * All probes share collisionLayers, and results come back as ordered TrackRequest lists.
 */
using Jboy;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class TrackChecker : uLink.MonoBehaviour 
{
    #region member

    /// <summary>
    /// Reused probe for CheckPrefab: it needs a BoxCollider and a rigidbody, stays a trigger
    /// between checks, and is resized and moved on each call.
    /// </summary>
    public GameObject boxCheckObj;

    /// <summary>
    /// Layers counted as obstacles by the box sweep, the six ray checks and the gap clearance
    /// sphere alike.
    /// </summary>
    public LayerMask collisionLayers;
    public LayerMask noGapLayers;

    /// <summary>
    /// Outcome of one CheckRay probe between two points; rayHit only holds data when isHit is true,
    /// and startPos may have been moved forward if the sphere-cast fallback ran.
    /// </summary>
    private class TrackRayData 
    {
        public Vector3 startPos;
        public Vector3 endPos;

        public bool isHit;
        public RaycastHit rayHit;

        /// <summary>
        /// Segment length plus the caller's extra reach; it is both the cast distance and the
        /// length of the drawn debug line.
        /// </summary>
        public float checkDistance;
    };
    /// <summary>
    /// Clearance radius required around the point where a gap may land; the same value is
    /// subtracted from the reached distance when the gap length is sized.
    /// </summary>
    private float sphereCheckRadius = 40.0f;

    #endregion //member

    /// <summary>
    /// Prüft ob der ausgewählte Prefab abgelegt werden kann
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="rot"></param>
    /// <param name="type"></param>
    /// <param name="attachments"></param>
    public List<TrackRequest> CheckPrefab(Vector3 pos, Quaternion rot, TrackPrefabType type, List<TrackAttachmentType> attachments, TrackShapeType startShape) {

        // GetPrefab throws when the type has no definition, so an unknown type ends the check
        // before any physics work.
        TrackPrefabDefinition def = Track.definitions.GetPrefab(type);
        Bounds bounds = def.GetBounds();

        //Hole boxcol von boxcheckobj, daher muss nicht immer neue erzeugt werden
        BoxCollider boxCollider = boxCheckObj.GetComponent<BoxCollider>();
        boxCollider.center = bounds.center;
        boxCollider.size = bounds.size;

        //boxCheckObj muss auf dem Elementestart sitzen
        boxCheckObj.transform.position = Track.end.transform.position;
        // Posing the probe with Track.end's transform makes bounds.center and size apply in the
        // track end's local frame.
        boxCheckObj.transform.rotation = Track.end.transform.rotation; 

        // Editor aid only: eight lines from the probe origin toward points at plus or minus the
        // full collider size on each axis; they feed no result.
        Debug.DrawLine(boxCheckObj.transform.position, boxCheckObj.transform.TransformPoint(new Vector3(1 * boxCollider.size.x, 1 * boxCollider.size.y, 1 * boxCollider.size.z)));
        Debug.DrawLine(boxCheckObj.transform.position, boxCheckObj.transform.TransformPoint(new Vector3(-1 * boxCollider.size.x, 1 * boxCollider.size.y, 1 * boxCollider.size.z)));
        Debug.DrawLine(boxCheckObj.transform.position, boxCheckObj.transform.TransformPoint(new Vector3(1 * boxCollider.size.x, -1 * boxCollider.size.y, 1 * boxCollider.size.z)));
        Debug.DrawLine(boxCheckObj.transform.position, boxCheckObj.transform.TransformPoint(new Vector3(1 * boxCollider.size.x, 1 * boxCollider.size.y, -1 * boxCollider.size.z)));
        Debug.DrawLine(boxCheckObj.transform.position, boxCheckObj.transform.TransformPoint(new Vector3(1 * boxCollider.size.x, -1 * boxCollider.size.y, -1 * boxCollider.size.z)));
        Debug.DrawLine(boxCheckObj.transform.position, boxCheckObj.transform.TransformPoint(new Vector3(-1 * boxCollider.size.x, 1 * boxCollider.size.y, -1 * boxCollider.size.z)));
        Debug.DrawLine(boxCheckObj.transform.position, boxCheckObj.transform.TransformPoint(new Vector3(-1 * boxCollider.size.x, -1 * boxCollider.size.y, 1 * boxCollider.size.z)));
        Debug.DrawLine(boxCheckObj.transform.position, boxCheckObj.transform.TransformPoint(new Vector3(-1 * boxCollider.size.x, -1 * boxCollider.size.y, -1 * boxCollider.size.z)));
        
        // SweepTestAll needs a solid collider, so the trigger flag is cleared just for the sweep
        // and set again right after, keeping the probe a trigger between checks.
        boxCollider.isTrigger = false;

        // Sweeps the box one unit along Vector3.forward and gathers every hit, not only the first
        // one.
        RaycastHit[] hits = boxCheckObj.rigidbody.SweepTestAll(Vector3.forward, 1f);
        
        boxCollider.isTrigger = true;
        
        //Prüfen ob flippen vom normalen Wall notwendig ist
        bool flip = false;
        foreach (RaycastHit hit in hits)
        {
            // A hit blocks only if its layer bit is set in collisionLayers and its root is not the
            // last track element, the one before it or the Track instance; indexing
            // trackElementCount - 2 needs at least two elements.
            if ((1 << hit.collider.gameObject.layer & collisionLayers) != 0
                && hit.collider.transform.root != Track.manager.lastElement.transform
                && hit.collider.transform.root != Track.manager.trackElements[Track.manager.trackElementCount - 2].transform
                && hit.collider.transform.root != Track.instance.transform)
            {
                flip = true;
                break;
            }
        }

        List<TrackRequest> result = new List<TrackRequest>();

        PrefabTrackRequest prefabRequestData = new PrefabTrackRequest();
        prefabRequestData.type = type;

        prefabRequestData.attachments = attachments;

        // When blocked, the requests from a 100-long straight generated check at the track end
        // come first and the prefab request is marked unchecked; otherwise the list holds only the
        // checked prefab request.
        if (flip)
        {
            result.AddRange(CheckGenerated(Track.end.transform.position, Track.end.transform.rotation, 0, 0, 0, 100, startShape));
            prefabRequestData.isChecked = false;
        } else {
            prefabRequestData.isChecked = true;
        }

        result.Add(prefabRequestData);
        return result;
    }

    /// <summary>
    /// Vorschlagsfunktion
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="rot"></param>
    /// <param name="angle"></param>
    /// <param name="slope"></param>
    /// <param name="torque"></param>
    /// <param name="length"></param>
    /// <param name="shape"></param>
    public List<TrackRequest> CheckGenerated(Vector3 pos, Quaternion rot, float angle, float slope, float torque, float length, TrackShapeType shape) {
        return CheckGenerated(pos, rot, angle, slope, torque, length, shape, new List<TrackAttachmentType>());
    }

    public List<TrackRequest> CheckGenerated(Vector3 pos, Quaternion rot, float angle, float slope, float torque, float length, TrackShapeType shape, List<TrackAttachmentType> attachments) {

        int hitCount;
        return CheckGenerated(pos, rot, angle, slope, torque, length, shape, attachments, out hitCount);
    }

    /// <summary>
    /// Returns one request when all six rays are clear, or four gap-bridging requests when any ray
    /// hits; hitCount reports how many rays hit, from 0 to 6.
    /// </summary>
    public List<TrackRequest> CheckGenerated(Vector3 pos, Quaternion rot, float angle, float slope, float torque, float length, TrackShapeType shape, List<TrackAttachmentType> attachments, out int hitCount) {
        
        List<TrackRequest> result;
        Matrix4x4 mBase = Matrix4x4.TRS(pos, rot, Vector3.one);
        // Twenty section matrices along the proposed curve; index 19 is the last, and mBase *
        // sections[19] treats it as relative to the start frame.
        Matrix4x4[] sections = TrackModelGenerator.GetSections(pos, rot, angle, slope, torque, length, 20);

        TrackRayData leftBottomHitData, leftCenterHitData, leftTopHitData, rightBottomHitData, rightCenterHitData, rightTopHitData;

        // Offset and scale put the ray start points 30 units left and right at heights -17.5, 7.5
        // and 32.5, since (y + 0.3) * 25 gives those for y = -1, 0 and 1; each ray gets 15 units
        // of extra reach.
        GetCrossingHits(mBase, mBase * sections[19], new Vector3(0f, 0.3f, 0f), new Vector3(30f, 25f, 1f), 15f,
            out leftBottomHitData, out leftCenterHitData, out leftTopHitData, out rightBottomHitData, out rightCenterHitData, out rightTopHitData, out hitCount);

        //keine Kollision in hit box
        if (hitCount == 0)
        {
            // Clear path: the requested piece passes through unchanged with its attachments,
            // checked and not corrected.
            GeneratedTrackRequest generatedRequest = new GeneratedTrackRequest();
            generatedRequest.angle = angle;
            generatedRequest.slope = slope;
            generatedRequest.torque = torque;
            generatedRequest.length = length;
            generatedRequest.shape = shape;
            generatedRequest.attachments = attachments;

            generatedRequest.isChecked = true;
            generatedRequest.isCorrected = false;

            List<TrackRequest> trackRequest = new List<TrackRequest>();
            trackRequest.Add(generatedRequest);
            return trackRequest;
        } 

        //es wurden kollisionen detected (hit count > 0)
        if (hitCount > 0)
        {
            result = new List<TrackRequest>();

            Vector3 newPos = pos;
            Quaternion newRot = rot;

            // Blocked path: the sequence opens with a GapStart prefab, marked checked and
            // corrected.
            PrefabTrackRequest tubeRequestData = new PrefabTrackRequest();
            tubeRequestData.type = TrackPrefabType.GapStart;
            tubeRequestData.isChecked = true;

            tubeRequestData.isCorrected = true;

            result.Add(tubeRequestData);

            // The gap is probed as a straight of length 60 with no angle, slope or torque,
            // starting from the original pos and rot.
            angle = 0;
            slope = 0;
            torque = 0;
            length = 60;

            int divisionCount = TrackModelGenerator.GetHiResDivisionCount(length);
            // The last hi-res section of that straight serves as a repeatable step matrix for
            // walking forward.
            Matrix4x4 lowSection = TrackModelGenerator.GetSections(newPos, newRot, angle, slope, torque, length, divisionCount)[divisionCount - 1];
           
         
            Matrix4x4 mEnd = Matrix4x4.TRS(newPos, newRot, Vector3.one) * lowSection;
            Vector3 futurePointPos = mEnd.MultiplyPoint(Vector3.zero);
           
            // Applies the step at least once more before testing, then keeps stepping until the
            // sphere of sphereCheckRadius around the point touches no collider in collisionLayers.
            do
            {
                mEnd *= lowSection;
                futurePointPos = mEnd.MultiplyPoint(Vector3.zero);
            } while (Physics.CheckSphere(futurePointPos, sphereCheckRadius, collisionLayers));

            // The gap length scales to the distance reached minus the clearance radius. For
            // example, a point 120 units from pos gives space 80 and lengthCorrection 80 / 60, so
            // the gap length becomes 80 while angle, slope and torque stay 0.
            float space = Vector3.Distance(pos, futurePointPos) - sphereCheckRadius;
            float lengthCorrection = space / length;
           
            GeneratedTrackRequest gapRequestData = new GeneratedTrackRequest();
            gapRequestData.angle = angle * lengthCorrection;
            gapRequestData.slope = slope * lengthCorrection;
            gapRequestData.torque = torque * lengthCorrection;
            gapRequestData.length = length * lengthCorrection;

            // The gap uses the Gap shape whatever shape was requested.
            gapRequestData.shape = TrackShapeType.Gap;

            gapRequestData.isChecked = true;
            gapRequestData.isCorrected = true;

            result.Add(gapRequestData);

            TrackPrefabType endPrefab;
            endPrefab = TrackPrefabType.GapEnd;

            PrefabTrackRequest tubeEndRequestData = new PrefabTrackRequest();
            tubeEndRequestData.type = endPrefab;
            tubeEndRequestData.isChecked = true;
            tubeEndRequestData.isCorrected = true;

            result.Add(tubeEndRequestData);

            // A 30-long straight in the requested shape follows the gap end; it carries no
            // attachments.
            GeneratedTrackRequest futurePoint = new GeneratedTrackRequest();
            futurePoint.angle = 0;
            futurePoint.slope = 0;
            futurePoint.torque = 0;
            futurePoint.length = 30;
            futurePoint.shape = shape;
            futurePoint.isChecked = true;
            futurePoint.isCorrected = true;

            result.Add(futurePoint);

            return result;
        } 
        GeneratedTrackRequest generatedRequest2 = new GeneratedTrackRequest();
        generatedRequest2.angle = angle;
        generatedRequest2.slope = slope;
        generatedRequest2.torque = torque;
        generatedRequest2.length = length;
        generatedRequest2.shape = shape;
        generatedRequest2.attachments = attachments;

        generatedRequest2.isChecked = true;
        generatedRequest2.isCorrected = true;

        List<TrackRequest> trackRequest2 = new List<TrackRequest>();
        trackRequest2.Add(generatedRequest2);
        return trackRequest2;
    }

    /// <summary>
    /// Variant that keeps only the hit count and discards the six ray results.
    /// </summary>
    private void GetCrossingHits(Matrix4x4 baseMatrix, Matrix4x4 endMatrix, Vector3 offset, Vector3 scale, float rayLengthAdd, out int hitCount) {

        TrackRayData leftBottomHitData, leftCenterHitData, leftTopHitData, rightBottomHitData, rightCenterHitData, rightTopHitData;

        GetCrossingHits(baseMatrix, endMatrix, offset, scale, rayLengthAdd,
            out leftBottomHitData, out leftCenterHitData, out leftTopHitData, out rightBottomHitData, out rightCenterHitData, out rightTopHitData, out hitCount);
    }

    private void GetCrossingHits(Matrix4x4 baseMatrix, Matrix4x4 endMatrix, Vector3 offset, Vector3 scale, float rayLengthAdd,
        out TrackRayData leftBottomHitData, out TrackRayData leftCenterHitData, out TrackRayData leftTopHitData,
        out TrackRayData rightBottomHitData, out TrackRayData rightCenterHitData, out TrackRayData rightTopHitData, out int hitCount)
    {

        // Shifts the start frame 5 units along its own forward axis before the ray start points
        // are placed.
        baseMatrix = baseMatrix * Matrix4x4.TRS(Vector3.forward * 5, Quaternion.identity, Vector3.one);

        // A unit pattern of three heights on each side, shifted by offset and then scaled per
        // axis. The same local points are mapped into both frames, so each ray joins matching
        // points.
        Vector3 leftBottomBasePoint = new Vector3(-1, -1, 0);
        Vector3 leftCenterBasePoint = new Vector3(-1, 0, 0);
        Vector3 leftTopBasePoint  = new Vector3(-1, 1, 0);
        Vector3 rightBottomBasePoint = new Vector3(1, -1, 0);
        Vector3 rightCenterBasePoint = new Vector3(1, 0, 0);
        Vector3 rightTopBasePoint = new Vector3(1, 1, 0);

        leftBottomBasePoint += offset;
        leftCenterBasePoint += offset;
        leftTopBasePoint += offset;
        rightBottomBasePoint += offset;
        rightCenterBasePoint += offset;
        rightTopBasePoint += offset;

        leftBottomBasePoint.Scale(scale);
        leftCenterBasePoint.Scale(scale);
        leftTopBasePoint.Scale(scale);
        rightBottomBasePoint.Scale(scale);
        rightCenterBasePoint.Scale(scale);
        rightTopBasePoint.Scale(scale);

        Vector3 leftBottomBasePos = baseMatrix.MultiplyPoint(leftBottomBasePoint);
        Vector3 leftCenterBasePos = baseMatrix.MultiplyPoint(leftCenterBasePoint);
        Vector3 leftTopBasePos = baseMatrix.MultiplyPoint(leftTopBasePoint);
        Vector3 rightBottomBasePos = baseMatrix.MultiplyPoint(rightBottomBasePoint);
        Vector3 rightCenterBasePos = baseMatrix.MultiplyPoint(rightCenterBasePoint);
        Vector3 rightTopBasePos = baseMatrix.MultiplyPoint(rightTopBasePoint);

        Vector3 leftBottomEndPos = endMatrix.MultiplyPoint(leftBottomBasePoint);
        Vector3 leftCenterEndPos = endMatrix.MultiplyPoint(leftCenterBasePoint);
        Vector3 leftTopEndPos = endMatrix.MultiplyPoint(leftTopBasePoint);
        Vector3 rightBottomEndPos = endMatrix.MultiplyPoint(rightBottomBasePoint);
        Vector3 rightCenterEndPos = endMatrix.MultiplyPoint(rightCenterBasePoint);
        Vector3 rightTopEndPos = endMatrix.MultiplyPoint(rightTopBasePoint);

        hitCount = 0;

        leftBottomHitData = CheckRay(leftBottomBasePos, leftBottomEndPos, rayLengthAdd);
        leftCenterHitData = CheckRay(leftCenterBasePos, leftCenterEndPos, rayLengthAdd);
        leftTopHitData = CheckRay(leftTopBasePos, leftTopEndPos, rayLengthAdd);

        rightBottomHitData = CheckRay(rightBottomBasePos, rightBottomEndPos, rayLengthAdd);
        rightCenterHitData = CheckRay(rightCenterBasePos, rightCenterEndPos, rayLengthAdd);
        rightTopHitData = CheckRay(rightTopBasePos, rightTopEndPos, rayLengthAdd);

        // Each ray adds at most one, so hitCount ends between 0 and 6.
        if (leftBottomHitData.isHit) hitCount++;
        if (leftCenterHitData.isHit) hitCount++;
        if (leftTopHitData.isHit) hitCount++;

        if (rightBottomHitData.isHit) hitCount++;
        if (rightCenterHitData.isHit) hitCount++;
        if (rightTopHitData.isHit) hitCount++;

        // Debug rays are drawn only while running in the editor.
        if (Application.isEditor) {
            DrawRay(leftBottomHitData);
            DrawRay(leftCenterHitData);
            DrawRay(leftTopHitData);
            DrawRay(rightBottomHitData);
            DrawRay(rightCenterHitData);
            DrawRay(rightTopHitData);
        }
    }

    private TrackRayData CheckRay(Vector3 startPos, Vector3 endPos, float rayLengthAdd) {

        TrackRayData result = new TrackRayData();
        result.startPos = startPos;
        result.endPos = endPos;
        // Reaching rayLengthAdd past the end point also catches obstacles just beyond it.
        result.checkDistance = (endPos - startPos).magnitude + rayLengthAdd;
        result.isHit = Physics.Raycast(startPos, endPos - startPos, out result.rayHit, result.checkDistance, collisionLayers);
        // If the thin ray misses, a sphere of radius 10 is cast instead. Its start first moves 10
        // units toward endPos, because -(start - end) points along the ray, and the cast distance
        // stays checkDistance.
        if (!result.isHit) {
            float radius = 10;
            result.startPos += -(startPos - endPos).normalized * radius;

            result.isHit = Physics.SphereCast(result.startPos, radius, result.endPos - result.startPos, out result.rayHit, result.checkDistance, collisionLayers);
        }
        return result;
    }

    private void DrawRay(TrackRayData rayData) {
        // Draws the full cast length from the possibly moved start, red for a hit and white
        // otherwise.
        Debug.DrawLine(rayData.startPos, rayData.startPos + (rayData.endPos - rayData.startPos).normalized * rayData.checkDistance, rayData.isHit ? Color.red : Color.white);
    }
} 
