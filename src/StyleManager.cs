/*
 * Collects the Style children, applies a chosen style to RenderSettings (ambient light, fog colour
 * and skybox texture), and tells listeners through OnStyleChange. Setting setStyle in the
 * inspector or from code applies that style on the next Awake or Update.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StyleManager : MonoBehaviour 
{
    public List<Style>  styles;
    public Style        setStyle;

    // ---------- FIELDS
    public Style currentStyle { get; private set; }
    public event Action<Style>  OnStyleChange;

    // ---------- BASE METHODS
    void Awake()
    {
        // Replaces any list set in the inspector with the Style components found on children.
        styles = new List<Style>(GetComponentsInChildren<Style>());

        if ( setStyle )
        {
            SetStyle(setStyle);
            // Cleared after it is applied, so each assignment takes effect once.
            setStyle = null;
        }
    }

    void Update () 
	{	
        if ( setStyle )
        {
            SetStyle(setStyle);
            setStyle = null;
        }

        // Reapplies the render settings every frame, which also undoes any other change to them.
        UpdateSettings();
	}

    // ---------- METHODS
    void SetStyle( Style style )
    {
        currentStyle = style;
        UpdateSettings();

        if ( OnStyleChange != null )
            OnStyleChange( style );
    }

    void UpdateSettings()
    {
        RenderSettings.ambientLight = currentStyle.ambientLight;
        RenderSettings.fogColor = currentStyle.fogColor;
        // The skybox material's "_Tex" slot takes the style's skybox texture.
        RenderSettings.skybox.SetTexture("_Tex",currentStyle.skyboxTexture);
    }
}
