/*
 * Scrolling credits screen driven by pans and page steps. show clears InputManager's pan handlers,
 * registers onPan and places the text at y 200. A pan moves the text and leaves inertia, which
 * Update keeps applying, 10% weaker each frame, while no finger is down. Leaving the bounds by
 * more than 50 units tweens the text to page 0 or MAX_PAGE. Update also derives _page from the
 * text's height, which nextPage and prevPage step from.
 */
using UnityEngine;

public class LAPCreditScreen : Singleton<LAPCreditScreen> {

    Transform _creditTextTrans;
    exSpriteFont[] _creditSprFntArr = new exSpriteFont[0];
    GameObject _creditTextGObj;
    readonly int MAX_PAGE = 5;
	readonly float PAGE_SIZE = 50f;
	
	GameObject _maxYLocator;
	GameObject _minYLocator;
	
	float _textMaxY;
	float _textMinY;
	
	public float textMaxY  {
		get { return _textMaxY; }
	}
	public float textMinY  {
		get { return _textMinY; }
	}
	
    int _page;
    float _panInertia;
	float _startY;
	bool _canPan = true;
	/// <summary>
	/// Upper limit for tweened page positions; moveCredit snaps back once the text passes 550.
	/// </summary>
	float _maxY = 500;
	
	bool _touch = false;
	bool _isTouchInArea = false;
	
	public int page  {
		get { return _page; }
	}
	
	void Start(){
      if(!_creditTextGObj)
        _creditTextGObj = transform.Find("creditTextG").gameObject;
		
        _creditTextTrans = _creditTextGObj.transform;
		
		_startY = _creditTextTrans.position.y;
		
		if(!_maxYLocator)
			_maxYLocator = GameObject.Find("maxYLocator");
		_textMaxY = _maxYLocator.transform.position.y;
		
		if(!_minYLocator)
			_minYLocator = GameObject.Find("minYLocator");
		_textMinY = _minYLocator.transform.position.y;
	}
	
	void Update(){
		if(Input.touchCount == 0)
		{
           	// Page from height: y 250 gives round(250 / 50) - 4 = 1.
           	int pageAtPos = Mathf.RoundToInt(_creditTextGObj.transform.position.y / PAGE_SIZE) - 4;
			if(page != pageAtPos )
			{
				_page = pageAtPos;
			}
			
			if(_panInertia != 0f)
		    {
				moveCredit(new Vector3(0, _panInertia, 0));
				_panInertia -= _panInertia * 0.1f;
			}
			
			if(_touch)
			{
				_touch = false;
				_isTouchInArea = false;
			}
		}
		else if(Input.touchCount > 0)
		{
			foreach(Touch t in Input.touches)
			{
				if(t.phase == TouchPhase.Began)
				{
					iTween.Stop(_creditTextGObj);
					
					// A touch that begins above the bottom quarter and below the top third of the
					// screen marks the pan as inside the text area.
					if(t.position.y > Screen.height /4f)
					{
						if(t.position.y < Screen.height - Screen.height/3f)
						{
							_isTouchInArea = true;
						}
					}
				}
			}
		}
	}
	
	public void show(){

		InputManager.instance.resetEventPan();

		InputManager.instance.eventPan.Add(new InputManager.PanEvent(onPan));

		setPage();
    }

    void setPage()
    {
        if(!_creditTextGObj)
            _creditTextGObj = transform.Find("creditTextG").gameObject;

        if (_creditSprFntArr.Length == 0)
        {
            _creditSprFntArr = _creditTextGObj.GetComponentsInChildren<exSpriteFont>();
        }

        _creditTextGObj.transform.position = new Vector3(0, 200, 0);
    }
    public void nextPage()
    {
        if (_page < MAX_PAGE)
        {
        _page++;
        moveToPage(_page);
        }
    }
    public void prevPage()
    {
        if (_page > 0)
        {
        _page--;
        moveToPage(_page);
        }
    }

	void onPan(Vector2 diffDistance){
		if(!_canPan)
		    return;
		
		if(Input.touchCount > 0)
		{
			_touch = true;
		
			// Touches in the bottom quarter never pan; touches in the top third pan only if a
			// touch began inside the area.
			if(Input.touches[0].position.y < Screen.height /4f ||
				(Input.touches[0].position.y > Screen.height - Screen.height/3f && !_isTouchInArea))
			{
				return;
			}
		}
		
		moveCredit(diffDistance * -1);
	    // Inertia keeps 80% of the pan step in the same direction; at 10% decay a step of 10
	    // continues as 8, 7.2, 6.48 and so on.
	    _panInertia = -diffDistance.y * 0.8f;
	}
	
	/// <summary>
	/// Moves only on y; x and z of the pan are dropped.
	/// </summary>
	void moveCredit(Vector3 movePos)
	{
		_creditTextGObj.transform.position += new Vector3(0, movePos.y, 0);

        if (_creditTextGObj != null)
        {
            if (_creditTextGObj.transform.localPosition.y < _startY - 50)
            {
                moveToPage(0);
            }
            else if (_creditTextGObj.transform.localPosition.y > _maxY + 50)
            {
                moveToPage(MAX_PAGE);
            }
        }
	}
	
	void moveToPage(int page)
	{
		// Target height is _startY + page × 50, clamped to _startY..500: with _startY 200, page 5
		// gives 450.
		float moveY = _startY + page*PAGE_SIZE;
		
		if(moveY < _startY)
			moveY = _startY;
		
		if(moveY > _maxY)
			moveY = _maxY;
		
		iTween.MoveTo(_creditTextGObj, new Vector3(0,moveY,0), 1f);
	}
	
	/// <summary>
	/// Orders hits by collider z, nearest first, for use as a sort comparison.
	/// </summary>
	public static int layerSorter(RaycastHit ObjA, RaycastHit ObjB) {
        float a = ObjA.collider.transform.position.z;
        float b = ObjB.collider.transform.position.z;

	    if (a < b) {
			return -1;
		} else if(a > b) {
			return 1;
		} else {
			return 0;
		}
	}
	
	
	
	/// <summary>
	/// Stops a running tween once the text is below _startY or above _maxY.
	/// </summary>
	public void CheckOutOfBound(){
		if(_creditTextTrans.position.y < _startY  || _creditTextTrans.position.y > _maxY)
		{
			iTween.Stop(_creditTextGObj);
			Debug.Log("iTween out OffBound. POS at:" + _creditTextTrans.position.y + " , starY:" + _startY + " , maxY:" + _maxY);
		}
	}
}
