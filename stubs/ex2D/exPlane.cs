// Stand-in for the ex2D plug-in's exPlane, exSpriteBase, exSprite and exSpriteFont: sprite state (colours, text,
// offset, size, scale) with nothing drawn; SetSprite checks the index against the atlas. Each sprite carries a
// MeshRenderer, so that renderer.enabled shows or hides it.
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class exPlane : MonoBehaviour
{
	public Vector2 offset = Vector2.zero;
	private float _width;

	public float width
	{
		get { return _width; }
		set { _width = value; widthSet = true; }
	}

	// Stand-in only: whether a width has been set (the player's show prints it then).
	public bool widthSet { get; private set; }
}

public class exSpriteBase : exPlane
{
	public Vector2 scale = Vector2.one;
}

public class exSprite : exSpriteBase
{
	public Color color = Color.white;

	public void SetSprite(exAtlas atlas, int index)
	{
		SetSprite(atlas, index, false);
	}

	// Shows sprite number index of the atlas; an index the atlas lacks is an error.
	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset)
	{
		if (atlas == null)
			throw new ArgumentNullException("atlas");
		if (index < 0 || index >= atlas.names.Count)
			throw new ArgumentOutOfRangeException("index", "atlas '" + atlas.name + "' has no sprite " + index);
	}
}

public class exSpriteFont : exSpriteBase
{
	public string text = "";
	public Color topColor = Color.white;
	public Color botColor = Color.white;
}
