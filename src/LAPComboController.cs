/*
 * Moves the child object named "Star" upward toward a fixed Y. showComBo puts the star back at its
 * recorded start position and starts the motion. Update then moves it up until it is close to the
 * target, and then snaps it onto the target.
 */
using UnityEngine;

public class LAPComboController : MonoBehaviour
{
	private GameObject _starObj;
	private Vector3 _mainPosition;
	private bool _isMove = false;
	private float _difY;
	private float _moveSpeed = 800;
	private float _stopZone = 80;
	private float _targetY = -408.0469f;
	
	// Use this for initialization
	void Start ()
	{
		_starObj = this.transform.Find("Star").gameObject;
		// The recorded start keeps the star's x and y but fixes z at 4.4.
		_mainPosition = new Vector3(_starObj.transform.position.x,_starObj.transform.position.y,4.4f);
	}

	public void showComBo()
	{
		// If this runs before Start, the star is looked up and its position recorded, but it is
		// not moved back this time.
		if(!_starObj)
		{
			_starObj = this.transform.Find("Star").gameObject;
			_mainPosition = new Vector3(_starObj.transform.position.x,_starObj.transform.position.y,4.4f);
		}
		else
		{
			_starObj.transform.position = _mainPosition;
		}
		_isMove = true;
	}

	void toStart()
	{
		_starObj.transform.position = _mainPosition;
	}

	// Update is called once per frame
	void Update ()
	{
		if(_isMove)
		{
			_difY = Mathf.Abs(_starObj.transform.position.y - _targetY);
			// For example, a star at y -600 is about 192 from -408.05 and moves up at 800 units
			// per second; once it is within 80, it snaps onto the target.
			if(_difY > _stopZone)
			{
				// A star already at or above the target is placed on it at once and stops.
				if(_targetY > _starObj.transform.position.y)
				{
					_starObj.transform.Translate(Vector3.up * Time.deltaTime * _moveSpeed);
				}
				else
				{
					_starObj.transform.position = new Vector3(_starObj.transform.position.x,_targetY,_starObj.transform.position.z);
					_isMove = false;
				}
			}
			else
			{
				_starObj.transform.position = new Vector3(_starObj.transform.position.x,_targetY,_starObj.transform.position.z);
				_isMove = false;
			}
		}
	}
}
