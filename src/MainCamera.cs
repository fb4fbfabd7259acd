/*
 * Keeps this object alive across scene loads instead of letting it be destroyed.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour {
	
	void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
