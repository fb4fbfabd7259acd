/*
 * Persistent singleton that switches Unity scenes by name and remembers the current and previous
 * screen for callers to read.
 */
using UnityEngine;


public class LAPScreenControl : Singleton<LAPScreenControl> {
	public static readonly string SELECTSKILLSCREEN = "SelectSkillScreen";
	public static readonly string GAMEPLAYSCREEN = "GamePlayScreen";
	public static readonly string MAINSCREEN = "MainScreen";
	public static readonly string RANKINGSCREEN = "RankingScreen";
	public static readonly string INTROSCREEN = "IntroScreen";
	
	private bool _isLoading;
	
	private string _currentScreen = INTROSCREEN;
	private string _lastScreen = INTROSCREEN;
	private string _toScreen = SELECTSKILLSCREEN;
	
	
	public string currentScreen {
		get {
			return _currentScreen;
		}
	}
	
	public string lastScreen {
		get {
			return _lastScreen;
		}
	}
	
	public bool isLoading {
		get {
			return _isLoading;
		}
		set {
			_isLoading = value;
		}
	}
	
	
	void Awake()
    {
		this.isDontDestroy = true;
    }
	
	/// <summary>
	/// Records the previous screen, sets the loading flag (cleared only through the isLoading
	/// setter), resets event state on LAPPlayerInfo and LAPAppRequestsController, then loads the
	/// scene. Each known name maps to itself, and going to the intro also resets lastScreen to the
	/// intro. An unknown name leaves _toScreen unchanged, so the previously chosen scene is loaded
	/// again.
	/// </summary>
	public void changeScreen (string screen) {
		_lastScreen = _currentScreen;
		_currentScreen = screen;
		_isLoading = true;
		
		Singleton<LAPPlayerInfo>.instance.resetEvent();
		Singleton<LAPAppRequestsController>.instance.resetEvent();
		
		if(screen == SELECTSKILLSCREEN) {
			_toScreen = _currentScreen;
		}else if(screen == GAMEPLAYSCREEN) {
			_toScreen = _currentScreen;
		}else if(screen == RANKINGSCREEN) {
			_toScreen = _currentScreen;
		}else if(screen == INTROSCREEN) {
			_toScreen = _currentScreen;
			_lastScreen = INTROSCREEN;
		}else if(screen == MAINSCREEN) {
			_toScreen = _currentScreen;
		}
		
		Application.LoadLevel(_toScreen);
	}
}
