using UnityEngine;

/// <summary>
/// Tutorial popup with an empty Update and an empty setPopup.
/// </summary>
public class LAPTutorialPopup : MonoBehaviour {

	
	// Update is called once per frame
	void Update () {
	}

	void setPopup(string msg, Vector2 showPoint)
	{
		
	}
}
