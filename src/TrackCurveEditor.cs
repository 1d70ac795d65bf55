/*
 * Builds a chain of section matrices for a curved track piece, in play mode and in edit mode, and
 * mirrors them onto child transforms named Section0 onward. Awake and the public Generate overload
 * both end in the parameterless Generate. That method also hands the matrices to a
 * TrackElementSections on the same object when one exists.
 */
using UnityEngine;
using uLink;

/// <summary>
/// Editierer, um neue Prefabs am PC zusammenstellen zu können
/// </summary>
[ExecuteInEditMode]
public class TrackCurveEditor : uLink.MonoBehaviour 
{
    #region Member

    public float curve = 60;
    public float slope = 30;
    public float torque = 0;
    public Vector2 shear = Vector2.zero;
    public float length = 150;

    /// <summary>
    /// Clamped to the range 8 through 100 on every Generate.
    /// </summary>
    public int sectionsCount = 50;

    private Matrix4x4[] sections;

    public bool enablePreview = false;
    public float xOffset = 80.0f;

    private TrackElementSections tes;

    #endregion //member


    #region Funktionen

    /// <summary>
    /// Initialisierung
    /// </summary>
    void Awake() 
    {
        tes = gameObject.GetComponent<TrackElementSections>();
        Generate();
    }

    /// <summary>
    /// Neu-Generation des Streckenelements
    /// </summary>
    /// <param name="curve"></param>
    /// <param name="slope"></param>
    /// <param name="torque"></param>
    /// <param name="length"></param>
    /// <param name="sectionsCount"></param>
    public void Generate(float curve, float slope, float torque, float length, int sectionsCount) 
    {
        this.curve = curve;
        this.slope = slope;
        this.torque = torque;
        this.length = length;
        this.sectionsCount = sectionsCount;
        Generate();
    }

    /// <summary>
    /// Generierung im Editor
    /// </summary>
    void Generate() {

        sectionsCount = Mathf.Clamp(sectionsCount, 8, 100);

        sections = new Matrix4x4[sectionsCount];

        // Each of the sections.Length - 1 steps applies an equal share of the totals. With the
        // defaults, 50 sections give steps of 150 / 49 ≈ 3.06 units forward and 60 / 49 ≈ 1.22
        // degrees of yaw, so the last section reaches the full length and angles.
        float dist = 1.0f / (sections.Length - 1);

        for (int i = 0; i < sections.Length; i++) {

            if (i == 0) {

                // first section
                sections[i] = Matrix4x4.identity;

            } else {

                // relative sections
                sections[i] = sections[i - 1] 
                            * Matrix4x4.TRS(new Vector3(shear.x, shear.y, length) * dist, 
                                            Quaternion.Euler(new Vector3(this.slope, this.curve, this.torque) * dist), 
                                            Vector3.one);
            }
        }

        // create sections
        while (transform.childCount < sections.Length) {
            // Every child of this object counts as a section, so children are added or removed
            // until their count equals sections.Length.
            GameObject sectionObject = new GameObject("Section");
            sectionObject.transform.parent = transform;
        }
        // remove surpluss 
        while (transform.childCount > sections.Length) {
            // Surplus children are taken from the front and unparented before being destroyed, so
            // childCount has dropped by the next loop check.
            Transform surplusSection = transform.GetChild(0);
            surplusSection.transform.parent = null;
            DestroyImmediate(surplusSection.gameObject);

        }
        // transform sections
        for (int i = 0; i < sections.Length; i++) {
            Transform section = transform.GetChild(i);
            section.name = "Section" + i;
            MatrixUtils.TransformByMatrixLocal(sections[i], section);
        }
        if (tes) 
        {
            tes.SetSections(sections);
        }
    }

    #endregion //Funktionen

}
