/*
 * Drives the sprite effects on one diamond object: a main particle animation (normal, warp, color
 * sort, hint), a character warp overlay, UFO bomb effects on a row channel and a column channel,
 * and a UFO click animation. Effects start at once or after a frame delay; Update counts each
 * delay down and fires the stored effect when its counter reaches 1. Each effect shows a renderer,
 * plays a clip and schedules an Invoke that hides the renderer after the clip's time. Start must
 * run before any play call, since it fetches the child animations.
 */
using UnityEngine;

public class ParticleCo :MonoBehaviour {
	

	public static readonly string NORMALPARTICLE = "particleSprAnim";		// add normal particle to diamond object
	public static readonly string WARPPARTICLE = "warpSprAnim";		// add warp particle to diamond object
	public static readonly string BOMPARTICLE = "Bomb_Particle_UFO";		// add UFO bomb particle to position
	public static readonly string BOMBLINEPARTICLE = "Light_Line_UFO";		// add UFO bombLine(Light Ray) particle to position
	public static readonly string SORTCOLORPARTICLE = "sortColorSprAnim"; // add sortColor particle

	
	private static readonly string HINTPARTICLE = "hintParticleSprAnim";	// hint animation particle.
	

	
	private exSpriteAnimation _particleAnimSpr;
	private exSpriteAnimation _charWarpAnimSpr;
	private exSpriteAnimation _ufoSprAnim;
	private exSpriteAnimation _ufoSprAnimCol;
	private exSpriteAnimation _ufoAnim;
	
	private exSprite _particleSpr;
	
	private float _animSprTime;
	private float _animUFOTime;
	private float _animUFOColTime;
	
	/// <summary>
	/// Tints for the color sort effect, each at 0.8 alpha; NORMALCOLOR restores the untinted
	/// sprite.
	/// </summary>
	private static readonly Color REDCOLOR = new Color(1f, 0f, 0f, 0.8f);
	private static readonly Color YELLOWCOLOR = new Color(1f, 1f, 0f, 0.8f);
	private static readonly Color GREENCOLOR = new Color(0f, 0.33f, 0.22f, 0.8f);
	private static readonly Color BLUECOLOR = new Color(0.16f, 0.67f, 1f, 0.8f);
	private static readonly Color PURPLECOLOR = new Color(0.51f, 0.25f, 0.59f, 0.8f);
	private static readonly Color NORMALCOLOR = new Color(1f, 1f, 1f, 1f);
	
	public string particleName;
	private string _clipNameUFOStr;
	private string _clipNameUFOColStr;
	
	/// <summary>
	/// Frame countdowns for delayed UFO effects; 0 means nothing is pending.
	/// </summary>
	private int _UFODelay;
	private int _UFOColDelay;
	
	 private string _clipNameParticle;
	private int _particleDelay;
	/// <summary>
	/// The delay the pending particle was requested with, passed on to the sound of a delayed
	/// normal particle.
	/// </summary>
	private int _lastParticleDelay;
	
	
	
	public float animTime = 0.3f;
	
	private string _colorStr = "";
	
	
	/// <summary>
	/// The children charWarpSprAnimPF, ufoSprAnim, ufoSprAnimCol and ufoAnim must exist, and all
	/// effects start hidden.
	/// </summary>
	void Start()
	{
		

		_particleAnimSpr = GetComponent<exSpriteAnimation>();
		_particleSpr = GetComponent<exSprite>();
		
		
		// init after spr
		_charWarpAnimSpr = transform.Find("charWarpSprAnimPF").GetComponent<exSpriteAnimation>();
		_charWarpAnimSpr.renderer.enabled = false;
		
		_ufoSprAnim = transform.Find("ufoSprAnim").GetComponent<exSpriteAnimation>();
		_ufoSprAnim.renderer.enabled = false;
		
		_particleAnimSpr.renderer.enabled = false;
		
		_ufoSprAnimCol = transform.Find("ufoSprAnimCol").GetComponent<exSpriteAnimation>();
		_ufoSprAnimCol.renderer.enabled = false;
		
		_ufoAnim = transform.Find("ufoAnim").GetComponent<exSpriteAnimation>();
		_ufoAnim.renderer.enabled = false;	
	
	}

	/// <summary>
	/// Plays the hint on the main animation; the hide scheduled by any later particle also hides
	/// it.
	/// </summary>
	public void callHint()
	{
		_particleAnimSpr.Play(HINTPARTICLE);
		_particleAnimSpr.renderer.enabled = true;
	}

	public void removeHint()
	{
		_particleAnimSpr.Stop();
		_particleAnimSpr.renderer.enabled = false;
	}
	
	void Update()
	{
		// A stored delay of 5 fires on the fourth Update (5, 4, 3, 2, 1), so the effect runs delay
		// - 1 frames later; a stored delay of 1 reaches 0 without firing.
		if(_UFODelay > 0)
		{
			_UFODelay --;
			
			if(_UFODelay == 1)
			{
				doParticleUFO();
			}
		}
		if(_particleDelay > 0)
		{
			_particleDelay --;
			
			if(_particleDelay == 1)
			{
				doParticle();
			}
		}
		
		
		if(_UFOColDelay > 0)
		{
			_UFOColDelay --;
			
			if(_UFOColDelay == 1)
			{
				doParticleUFOCol();
			}
		}
		
	}
	
	/// <summary>
	/// Picks the click clip by UFO type; any other value shows the renderer without starting a
	/// clip.
	/// </summary>
	public void playUFOAnim(string ufo)
	{
		_ufoAnim.renderer.enabled = true;
		if(ufo == DiamondControl.BOMB)
		{
			_ufoAnim.Play("UFO_Bomb_Click");
		}
		else if(ufo == DiamondControl.BOMBLINE)
		{
			_ufoAnim.Play("UFO_Line_Click");
		}
		else if(ufo == DiamondControl.BOMBCOLOR)
		{
			_ufoAnim.Play("UFO_Color_Click");
		}
	}
	
	/// <summary>
	/// Only the bomb and light-line clips are handled. isRow selects the row or the column channel,
	/// and a nonzero delay only stores the clip for Update. On the row channel, a bomb shows for
	/// 1.25 seconds and a light line for 0.3 seconds before the hide runs.
	/// </summary>
	public void playAnimUFO(string clipName, int delay , bool isRow = true)
	{
		
		if(clipName == BOMPARTICLE || clipName == BOMBLINEPARTICLE)
		{
			if(isRow)
			{
				if(delay != 0)
				{
					_clipNameUFOStr = clipName;
					_UFODelay = delay;
				}
				else
				{
					_ufoSprAnim.renderer.enabled = true;
					
					_ufoSprAnim.Play(clipName);
					
					if(clipName == BOMPARTICLE )
					{
						_animUFOTime = 1.25f;
					}
					else if(clipName == BOMBLINEPARTICLE)
					{
						_animUFOTime = 0.3f;
					}
					
					Invoke("inviBombParticle", _animUFOTime);	
				}
			}
			else
			{
				if(delay != 0)
				{
					_clipNameUFOColStr = clipName;
					_UFOColDelay = delay;
				}
				else
				{
					_ufoSprAnimCol.renderer.enabled = true;
					
					_ufoSprAnimCol.Play(clipName);
					
					if(clipName == BOMBLINEPARTICLE)
					{
						_animUFOColTime = 0.3f;
					}
					
					Invoke("inviBombParticleCol", _animUFOColTime);	
				}
			}
			
		}
		
	}
	
	/// <summary>
	/// The delayed form of the immediate row branch, using the clip stored by playAnimUFO.
	/// </summary>
	private void doParticleUFO()
	{
		_ufoSprAnim.renderer.enabled = true;
		
		_ufoSprAnim.Play(_clipNameUFOStr);
		
		if(_clipNameUFOStr == BOMPARTICLE )
		{
			_animUFOTime = 1.25f;
		}
		else if(_clipNameUFOStr == BOMBLINEPARTICLE)
		{
			_animUFOTime = 0.3f;
		}
		
		Invoke("inviBombParticle", _animUFOTime);
	}
	private void doParticleUFOCol()
	{
		_ufoSprAnimCol.renderer.enabled = true;
		
		_ufoSprAnimCol.Play(_clipNameUFOColStr);
		
		if(_clipNameUFOColStr == BOMBLINEPARTICLE)
		{
			_animUFOColTime = 0.3f;
		}
		
		Invoke("inviBombParticleCol", _animUFOColTime);
	}
	
	/// <summary>
	/// A nonzero delay only stores the clip, color and delay. Played at once, a warp lasts 0.56
	/// seconds and adds the colored character warp, and a normal particle lasts 0.4 seconds. A
	/// color sort lasts 0.66 seconds, is raised by 20 and tinted by color. It first cancels any
	/// pending hide, so an earlier timer cannot cut it short.
	/// </summary>
	public void playAnim(string clipName, int delay, string color)
	{
		if(delay != 0)
		{
			
			_clipNameParticle = clipName;			
			
			_colorStr = color;
			_lastParticleDelay = delay; 
			
			_particleDelay = delay;
			
		}
		else
		{
			if(clipName == WARPPARTICLE)
			{
				_animSprTime = 0.56f;
				
				addCharWarpAnim(color);
			}
			else if(clipName == NORMALPARTICLE)
			{
				_animSprTime = 0.4f;
			}
			else if(clipName == SORTCOLORPARTICLE)
			{
				
				if(IsInvoking("inviParticle")) 
				{
					CancelInvoke("inviParticle");
				}
				
				_animSprTime = 0.66f;
				
				_particleSpr.offset = new Vector2(0,20);
				
				
				if(color == DiamondControl.BLUE)
				{
					_particleSpr.color = BLUECOLOR;
				}
				else if(color == DiamondControl.RED)
				{
					_particleSpr.color = REDCOLOR;
				}
				else if(color == DiamondControl.GREEN)
				{
					_particleSpr.color = GREENCOLOR;
				}
				else if(color == DiamondControl.PURPLE)
				{
					_particleSpr.color = PURPLECOLOR;
				}
				else if(color == DiamondControl.YELLOW)
				{
					_particleSpr.color = YELLOWCOLOR;
				}
				
				
				
			}
			_particleAnimSpr.renderer.enabled = true;
			_particleAnimSpr.Play(clipName);	
			Invoke("inviParticle",_animSprTime);
		}
		
	}
	
	private void doParticle()
	{
		
		// The tint is reset first, so a delayed normal or warp particle after a color sort plays
		// untinted; a delayed normal particle also plays its sound.
		_particleSpr.color = NORMALCOLOR;
		
		if(_clipNameParticle == WARPPARTICLE)
		{
			_animSprTime = 0.56f;
			
			addCharWarpAnim(_colorStr);
		}
		else if(_clipNameParticle == NORMALPARTICLE)
		{
			_animSprTime = 0.4f;
			
			
			Singleton<LAPSoundController>.instance.playParticleSound("normal", _lastParticleDelay);
			
		}
		else if(_clipNameParticle == SORTCOLORPARTICLE)
		{
			// As in playAnim: the pending hide is cancelled and the effect drawn raised.
			if(IsInvoking("inviParticle"))
			{
				CancelInvoke("inviParticle");
			}
			_animSprTime = 0.66f;
			_particleSpr.offset = new Vector2(0,20);
			
			if(_colorStr == DiamondControl.BLUE)
			{
				_particleSpr.color = BLUECOLOR;
			}
			else if(_colorStr == DiamondControl.RED)
			{
				_particleSpr.color = REDCOLOR;
			}
			else if(_colorStr == DiamondControl.GREEN)
			{
				_particleSpr.color = GREENCOLOR;
			}
			else if(_colorStr == DiamondControl.PURPLE)
			{
				_particleSpr.color = PURPLECOLOR;
			}
			else if(_colorStr == DiamondControl.YELLOW)
			{
				_particleSpr.color = YELLOWCOLOR;
			}
			
		}
		
		_particleAnimSpr.renderer.enabled = true;
		_particleAnimSpr.Play(_clipNameParticle);	
		Invoke("inviParticle",_animSprTime);
		
		
		
	}
	
	/// <summary>
	/// The clip name is the color followed by "_Warp". The hide uses _animSprTime, so callers must
	/// set it before this call; both callers set 0.56.
	/// </summary>
	private void addCharWarpAnim(string color)
	{
		_charWarpAnimSpr.renderer.enabled = true;
		_charWarpAnimSpr.Play(color + "_Warp");
		Invoke("inviCharWarp",_animSprTime);
	}
	
	
	
	/// <summary>
	/// Restores the untinted color and zero offset, undoing what the color sort effect changed.
	/// </summary>
	private void inviParticle()
	{
		_particleAnimSpr.renderer.enabled = false;
		_particleSpr.color = NORMALCOLOR;
		
		
		
		if(_particleSpr.offset != Vector2.zero)
		{
			_particleSpr.offset = Vector2.zero;
		}
		
	}
	
	private void inviBombParticle()
	{
		_ufoSprAnim.renderer.enabled = false;
	}
	
	private void inviBombParticleCol()
	{
		_ufoSprAnimCol.renderer.enabled = false;
	}
	
	private void destroyParticle()
	{
		Destroy(gameObject);
	}
	
	private void inviCharWarp()
	{
		_charWarpAnimSpr.Stop();
		_charWarpAnimSpr.renderer.enabled = false;
	}
	
	
	
}
