/*
 * Fills one row of a request list and keeps it in view. The userName, type, userId, appReqId and
 * msgPopup setters find child objects by name on first use and push values into the label, the
 * avatar material and two child buttons. Update moves the row in depth and toggles its buttons by
 * vertical position while a PopUp singleton exists. type writes to the label that userName finds,
 * and Update uses the buttons that appReqId or msgPopup find, so those setters must run first.
 */
using UnityEngine;

public class LAPAppReqShow : MonoBehaviour
{
	string _userName;
	public string userName{
		get{ return _userName;}
		set { 
			_userName = value;
			if(_txtSprFnt == null){
				_txtSprFnt = transform.Find("textSprFnt").GetComponent<exSpriteFont>();
			}
			// Names longer than seven characters are cut to their first space-separated word; a
			// single long word stays whole.
			if(_userName.Length > 7){
				string[] nameParts = _userName.Split(' ');
				_userName = nameParts[0];
			}
		}
	}
	
	string _type;
	public string type{
		get{ return _type; }
		set { 
			_type = value;
			// Builds the label text from _userName, so the text shows whatever name was set before
			// type.
			if(type == "send"){
				_txtSprFnt.text = "you recieve heart \n from " + _userName + ".";
			}
			else if(type == "sendback"){
				_txtSprFnt.text = "help! " + _userName + "\n is out of heart.";
			}
			else{
				Debug.LogError("message type not match");
				_txtSprFnt.text = "you recieve heart \n from " + _userName + ".";
			}
		}
	}
	
	string _userId;
	public string userId{
		get { return _userId;}
		set { 
			_userId = value;
			// Uses a cached texture for this id when present; otherwise it starts a 128x128
			// picture download whose callback assigns the texture to the avatar.
			if(Singleton<LAPPlayerInfo>.instance.fbIdToTextureDic.ContainsKey(_userId)){
				texture = Singleton<LAPPlayerInfo>.instance.fbIdToTextureDic[_userId];
			}
			else{ 				
				FBUtil.TextureCallback textureCallback = (t)=>{
					texture = t;
				};			
				StartCoroutine(FBUtil.GetPictureTexture(_userId, 128, 128, null, true, textureCallback));
			}
		}
	}
	
	Texture texture{
		set { 			
			if(_avatarObj == null){
				_avatarObj = transform.Find("avatar").gameObject;
			}	
			_avatarObj.renderer.material.mainTexture = value;
		}
	}
			
	string _appReqId;
	public string appReqId{
		get { return _appReqId;}
		set { 
			_appReqId = value;
			if(_sendHeartBackBT == null){
				_sendHeartBackBT = transform.Find("sendbackBT").GetComponent<LAPSimpleBt>();	
			}
			_sendHeartBackBT.id = _appReqId;
			
			if(_selectedBT == null){
				_selectedBT = transform.Find("okayBT").GetComponent<LAPSelectedBT>();
			}
			_selectedBT.appReq = _appReqId;
			_selectedBT.okayObj = transform.Find("okay").gameObject;
		}
	}
	
	LAPMessagePopUp _msgPopup;
	public LAPMessagePopUp msgPopup{
		get {return _msgPopup;}
		set{  _msgPopup = value;
			
			if(_sendHeartBackBT == null){
				_sendHeartBackBT = transform.Find("sendbackBT").GetComponent<LAPSimpleBt>();
			}
			if(_selectedBT == null){
				_selectedBT = transform.Find("okayBT").GetComponent<LAPSelectedBT>();
			}
			_selectedBT.msgPopupCo = _msgPopup;
			_sendHeartBackBT.msgPopup = _msgPopup;
			
		}
	}
	
	GameObject _avatarObj;
	exSpriteFont _txtSprFnt;
	LAPSimpleBt _sendHeartBackBT;
	LAPSelectedBT _selectedBT;
	
	// Update is called once per frame
	void Update ()
	{
		if(Singleton<PopUp>.instance){
			// Rows with y strictly between -170 and 270 come forward to z -10 with their buttons
			// active; all others go back to z 100 with their buttons disabled.
			bool inScreen = transform.position.y < 270 && transform.position.y > -170;
			if(inScreen){
				transform.position = new Vector3(transform.position.x, transform.position.y, -10);
				_selectedBT.gameObject.SetActive(true);
				_sendHeartBackBT.gameObject.SetActive(true);
			}
			else{	
				transform.position = new Vector3(transform.position.x, transform.position.y, 100);
				_selectedBT.gameObject.SetActive(false);
				_sendHeartBackBT.gameObject.SetActive(false);
			}	
		}	
	}

	void onTextureLoaded(Texture t){
		texture = t;
	}
}
