// Stand-in for the parts of 2D Toolkit (tk2d) that the scripts use and src lacks: sprite and
// text components that hold what is set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData
{
	public List<string> spriteNames = new List<string>();

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		int id = spriteNames.IndexOf(name);
		return id >= 0 ? id : defaultValue;
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public string spriteName;
	public tk2dSpriteCollectionData Collection = new tk2dSpriteCollectionData();

	public void SetSprite(string spriteName) { this.spriteName = spriteName; }
}

public class tk2dTextMesh : MonoBehaviour
{
	public Color color = Color.white;
	public string text = "";
	public int maxChars = 16;

	public void Commit() { }
}

public class tk2dUIItem : MonoBehaviour { }

public class tk2dSpriteAnimator : MonoBehaviour
{
	public virtual void LateUpdate() { }

	public void UpdateAnimation(float deltaTime) { }
}
