using UnityEngine;

public class LAPCreditText : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {

		// Hidden outside the band between the screen's min and max locators, so lines clipped at
		// the edges are not drawn.
		if(LAPCreditScreen.instance)
		renderer.enabled = transform.position.y < LAPCreditScreen.instance.textMaxY && transform.position.y > LAPCreditScreen.instance.textMinY;
	}
}
