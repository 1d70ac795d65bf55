/*
 * Colours the child light to match the current style, and again whenever the style changes.
 */
using UnityEngine;

public class Sun : MonoBehaviour 
{
	// ---------- BASE METHODS
	void Start () 
	{
		Game.styleManager.OnStyleChange += HandleOnStyleChange;
        // Applies the style that is already active, because subscribing alone would miss it.
        HandleOnStyleChange(Game.styleManager.currentStyle);
	}

    // ---------- METHODS
	void HandleOnStyleChange (Style style)
	{
        GetComponentInChildren<Light>().color = style.lightColor;
	}
}
