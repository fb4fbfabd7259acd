/*
 * Drives the gameplay scene. The combo effect, and by default the shooting star, freeze while the
 * DiamondControl singleton is disabled. GamePlayScreen's Start resets score and sound, starts the
 * game and hides the loading group. showLoadingPopup later shows that group again and turns on
 * loading ads.
 */
using UnityEngine;

public class comboFx : MonoBehaviour 
{
	exSprite _comboFxSpr;
	float _maxWidth = 128.0f; 

	// Use this for initialization
	void Start () 
	{
		_comboFxSpr = GetComponent<exSprite>();
	}
	
	void Update () 
	{
		if( !Singleton<DiamondControl>.instance.enable )
		{
			return;
		}
		
		if( _comboFxSpr )
		{
			// Example: a width of 10 drops to 8 this frame, while a width of 0 is raised to 2 here
			// and then taken back to 0 by the next check.
			if( _comboFxSpr.width < _maxWidth && _comboFxSpr.width <= 0.0f )
			{
				_comboFxSpr.width += 2.0f;
			}
			
			if( _comboFxSpr.width <= _maxWidth && _comboFxSpr.width > 0.0f )
			{
				_comboFxSpr.width -= 2.0f;
			}
		}
	}
}


public class shootingStar : MonoBehaviour 
{
	Vector3 _mainPos = Vector3.zero;
	float _moveSpeed = 100; 
	
	public bool isInComboTime = true;
	
	// Use this for initialization
	void Start () 
	{
		_mainPos = transform.position;
		_moveSpeed = Random.Range( 200, 300 );
	}
	
	// Update is called once per frame
	void Update () 
	{
		// With isInComboTime false, the star keeps moving even while DiamondControl is disabled.
		if( isInComboTime && !Singleton<DiamondControl>.instance.enable )
		{
			return;
		}
		
		transform.Translate( new Vector3( -1.0f, -10.0f, 0 ) * Time.deltaTime * _moveSpeed );
		
		if( transform.position.x < -400.0f )
		{
			transform.position = _mainPos;
			_moveSpeed = Random.Range( 200, 300 );
		}
	}
}



public class GamePlayScreen : Singleton<GamePlayScreen> 
{
	GameObject _loadingSetObj = null;
	
	void Start ()
	{

		Singleton<LAPMainControl>.instance.googleTrack( "gameplayScreen" );
		Singleton<LATutorial>.instance.checkShowNewTutorial();

		Singleton<LAPScreenControl>.instance.isLoading = false;
		Singleton<LAPPlayerInfo>.instance.resetScore();
		Singleton<LAPPlayerInfo>.instance.setPercentForSkill();
		Singleton<LAPSoundController>.instance.setSoundForStartGame();
		Singleton<DiamondControl>.instance.startGame();
		
		// GameObject.Find returns only active objects, so the group is found before it is hidden.
		// showLoadingPopup relies on Start having run first.
		_loadingSetObj = GameObject.Find( "loadingGroup" );
		_loadingSetObj.SetActive( false );
	}
	
	public void showLoadingPopup()
	{
		_loadingSetObj.SetActive( true );
		Singleton<Ads>.instance.setLoadingShowAds( true );
	}
	
	
}
