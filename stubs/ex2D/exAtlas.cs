// Stand-in for the ex2D plug-in's exAtlas: an atlas reduced to its sprite names (the art is blank). Kept as a
// component, so a screen can hold it on an object and inspector fields can point at it.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : MonoBehaviour
{
	public List<string> names = new List<string>();

	// The sprite's index, or -1 when the atlas has no sprite of that name.
	public int GetIndexByName(string name)
	{
		return names.IndexOf(name);
	}
}
