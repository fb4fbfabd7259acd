/*
 * Star effect that gets a random tilt (whole degrees from -30 to 29) and scale (0.6 to 1.2), then
 * flies along its tilted local up at 800 units per second until destroyed after 3 seconds or when
 * disabled.
 */
using UnityEngine;

public class FxStar : MonoBehaviour {

    int _speed = 800;
    int _rotate = 50;
    float _scale = 1f;
	// Use this for initialization
	void Start () {
        Destroy(gameObject, 3);

        _rotate = Random.Range(-30, 30);
        _scale = Random.Range(0.6f, 1.2f);
        transform.Rotate(transform.forward * _rotate, Space.Self);
        transform.localScale = new Vector3(_scale, _scale);
	}
	
	// Update is called once per frame
	void Update () {
        transform.Translate(Vector3.up * Time.deltaTime * _speed);
	}

    void OnDisable()
    {
        Destroy(gameObject);
    }
}
