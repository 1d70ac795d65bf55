/*
 * Keeps a rock's renderer color in line with the current style, applying it on start and on each
 * style change, except on objects named Preview.
 */
using UnityEngine;

public class Rock : MonoBehaviour
{
    void Start()
    {
		Game.styleManager.OnStyleChange += HandleOnStyleChange;
		HandleOnStyleChange(Game.styleManager.currentStyle);
    }

    void OnDestroy()
    {
		if (Game.styleManager)
			Game.styleManager.OnStyleChange -= HandleOnStyleChange;
    }

	void HandleOnStyleChange (Style style)
	{
		if(name != "Preview")
			GetComponentInChildren<Renderer>().material.color = style.rockColor;
	}
} // class
