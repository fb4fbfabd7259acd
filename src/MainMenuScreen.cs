using UnityEngine;

/// <summary>
/// Controller for the main menu screen; it has no behaviour yet.
/// </summary>
public class MainMenuScreen : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
