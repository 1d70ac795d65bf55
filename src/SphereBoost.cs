/*
 * Pushes each vehicle whose chassis is inside the sphere trigger and draws an animated line from
 * the sphere's center to it. OnTriggerStay creates one line per vehicle through GetLine,
 * OnTriggerExit and Update remove lines, and Update sets boost, audio pitch and line shape each
 * frame from how close the vehicle is.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Boost that affects vehicles inside the sphere and draws a spiralling line to each of them.
/// </summary>
public class SphereBoost : uLink.MonoBehaviour {

    public LayerMask raycastLayers;
    public GameObject linePrefab;
    /// <summary>
    /// One line per vehicle inside the trigger. OnTriggerStay adds entries; OnTriggerExit, or
    /// Update once the vehicle is destroyed, removes them.
    /// </summary>
    Dictionary<Vehicle, LineRenderer> lines = new Dictionary<Vehicle, LineRenderer>();
    /// <summary>
    /// Boost added per second at full strength; Update multiplies it by Time.deltaTime and the 0 to
    /// 1 strength.
    /// </summary>
    float boostStrength = 8f;
    
	// Use this for initialization
	void Start()
    {
	
	}

    void Update()
    {
        // A vehicle destroyed inside the sphere sends no trigger exit, so its line is removed here.
        foreach (Vehicle gone in new List<Vehicle>(lines.Keys))
        {
            // Unity's overloaded bool test is false for a destroyed Vehicle still held as a key;
            // the keys are copied first because removing during the dictionary's own enumeration
            // would throw.
            if (!gone)
            {
                Destroy(lines[gone].gameObject);
                lines.Remove(gone);
            }
        }

        foreach (KeyValuePair<Vehicle, LineRenderer> kv in lines)
        {
            Vehicle v = kv.Key;
            LineRenderer ren = kv.Value;

            float minDist = 30f;
            float radius = (collider as SphereCollider).radius;
            float dist = Vector3.Distance(v.transform.position, transform.position);
            // Strength is 0 at the collider radius and 1 at 30 units from the center: with radius
            // 50, a vehicle at 40 gives 10 / 20 = 0.5, and anything closer than 30 is clamped to
            // 1.
            float strength = (radius - dist) / (radius - minDist);
            strength = Mathf.Clamp(strength, 0f, 1f);

            if (audio)
            {
                // Pitch runs from 0.5 to 1.5; with several vehicles inside, the value set for the
                // last one in the loop stays.
                audio.pitch = 0.5f + strength;
            }

            if (v.GetComponent<VehiclePhysics>())
            {
                v.GetComponent<VehiclePhysics>().AddBoost(Time.deltaTime * boostStrength * strength, 1f);
            }

            if (v.GetComponent<VehicleGraphics>())
            {
                ren.material.SetTextureOffset("_MainTex", new Vector2(-Time.time * 10f, 0f));
                
                Vector3 startPos = transform.position;
                Vector3 endPos = v.GetComponent<VehicleGraphics>().boostParent.position;

                Vector3 dir = endPos - startPos;

                // The line is drawn only when nothing on raycastLayers lies between the center and
                // the vehicle's boostParent; otherwise a vertex count of 0 hides it.
                if (!Physics.Raycast(new Ray(startPos, dir), dir.magnitude, raycastLayers))
                {
                    int steps = 72;
                    ren.SetVertexCount(steps);
                    for (int i = 0; i < steps; i++)
                    {
                        float step = (float)i / (float)(steps - 1);

                        Vector3 pos = Vector3.zero;
                        pos += Vector3.up * Mathf.Sin((step * Mathf.PI * 2f + Time.time) * 2f);
                        pos += Vector3.up * -Mathf.Sin(step * step * Mathf.PI ) * 5f;
                        pos += Vector3.left * Mathf.Sin((step * Mathf.PI * 2f + Time.time * 1.5f) * 3f);

                        // The envelope 1 - |2·step - 1| is 0 at both ends and 1 at step 0.5, so
                        // the line starts and ends exactly on the two points and the wobble,
                        // scaled by 15, is widest halfway.
                        Vector3 finalPos = startPos + (endPos - startPos) * step + pos * (1f - Mathf.Abs(step * 2f - 1f)) * 15f;
                        ren.SetPosition(i, finalPos);
                    }
                    strength *= 1f + Mathf.Sin(Time.time * 5f) * 0.4f;
                    ren.SetWidth(strength * 5f, strength * 1f);
                }
                else
                {
                    ren.SetVertexCount(0);
                }
            }
        }
    }

    void OnTriggerStay(Collider c)
    {
        if (c.CompareTag("VehicleChassis"))
        {
            Vehicle v = c.transform.root.GetComponent<Vehicle>();
            GetLine(v);
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.CompareTag("VehicleChassis"))
        {
            Vehicle v = c.transform.root.GetComponent<Vehicle>();

            LineRenderer ren = lines[v];
            lines.Remove(v);
            Destroy(ren.gameObject);
        }
    }

    LineRenderer GetLine(Vehicle v)
    {
        if (!lines.ContainsKey(v))
        {
            // create a line
            GameObject line = Instantiate(linePrefab, transform.position, transform.rotation) as GameObject;
            line.transform.parent = transform;
            LineRenderer ren = line.GetComponent<LineRenderer>();

            lines.Add(v, ren);
        }

        return lines[v];
    }

}
