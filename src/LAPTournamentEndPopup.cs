/*
 * Shows the end-of-tournament popup in one of two views: a ranking board listing last week's top
 * players, or a trophy screen for the local player's place. setShowResult and showGetTrophy both
 * call findObject first, which caches the child objects on first use, and then toggle the same
 * backgrounds so only one view is visible. Both also start a self-rescheduling star effect unless
 * one is already scheduled, and OnDisable cancels it. Slot names and pictures come from caches on
 * LAPPlayerInfo; missing ones are fetched by FBUtil coroutines, and fetched names are written back
 * into the cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class LAPTournamentEndPopup : PopUp {
	public GameObject fxStar;

	/// <summary>
	/// Vertical spacing between stacked rank slots: slot n (counting from 0) sits 147*n below
	/// rankSet, so the third slot is 294 lower than the first.
	/// </summary>
	int _gap = 147;
	GameObject _bgRankObj;
	GameObject _bgRankWinObj;
	GameObject _getTrophySet;

	GameObject _headIcon;
	exSprite _winnerPlaceSpr;
	exSpriteAnimation _trophyAnim;
	LAPSimpleBt _okBt;
	
	public exAtlas _uiAtlas;
	public GameObject avatarObj;

	/// <summary>
	/// Replaces PopUp.Update without calling it, so the overlay fade driven there does not run for
	/// this popup. Instead it clears isAvatarRewardEnable on every frame while the component is
	/// enabled.
	/// </summary>
	protected override void Update ()
	{
		if(Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable)
		{
			Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = false;
		}
	}

	/// <summary>
	/// Cancels the pending createStarFx call so the star loop stops while the popup is disabled.
	/// The next setShowResult or showGetTrophy call restarts it.
	/// </summary>
	public void OnDisable()
	{
		if(IsInvoking("createStarFx"))
		{
			CancelInvoke("createStarFx");
		}
	}
	
	/// <summary>
	/// lastWeekTopRankIdList sets the slot order, with index 0 as rank 1. lastWeekTopRankNameList
	/// is read at the same index. A null or empty id list changes no background and creates no
	/// slots.
	/// </summary>
	public void setShowResult(List<string> lastWeekTopRankIdList, List<string> lastWeekTopRankNameList)
	{
		findObject();
		if(!IsInvoking("createStarFx"))
		{
			invokeCreateStarFx();
		}

		if(lastWeekTopRankIdList != null && lastWeekTopRankIdList.Count > 0)
		{
			bool isWinnerBg;
			GameObject bg;
			// If the local user is one of the top ids, the winner background is used and no extra
			// "my rank" slot is added below the list.
			if(lastWeekTopRankIdList.Contains(Singleton<LAPFacebook>.instance.myUserId))
			{
				_bgRankObj.SetActive(false);
				_getTrophySet.SetActive(false);
				_bgRankWinObj.SetActive(true);
				_headIcon.SetActive(true);
				bg = _bgRankWinObj;
				isWinnerBg = true;
			}
			else
			{
				_bgRankWinObj.SetActive(false);
				_getTrophySet.SetActive(false);
				_bgRankObj.SetActive(true);
				_headIcon.SetActive(true);
				bg = _bgRankObj;
				isWinnerBg = false;
			}

			// New slots are parented to rankSet under the chosen background. Slots created by
			// earlier calls are not removed here.
			GameObject avatarsObj = bg.transform.Find("rankSet").gameObject;
			int cnt = 0;

			foreach(string topRankId in lastWeekTopRankIdList)
			{
				// x is fixed at 170 and y steps down by _gap for each entry. For example, with
				// rankSet at y=300 the slots land at 300, 153 and 6.
				GameObject slotObj = (GameObject)Instantiate(avatarObj, new Vector3(170, avatarsObj.transform.position.y-(_gap*cnt), avatarsObj.transform.position.z), Quaternion.identity);
				LAPEndSeasonSlot avatarSlotCo = slotObj.GetComponent<LAPEndSeasonSlot>();
				slotObj.transform.parent = avatarsObj.transform;
				
				// For an id already in friendIdToName, the name is taken from
				// lastWeekTopRankNameList at the same index. It falls back to "loading..." when
				// that list is null, too short, or holds an empty entry. An id not in
				// friendIdToName gets its name only when the FBUtil coroutine returns one, and
				// that name is cached as well.
				if(Singleton<LAPPlayerInfo>.instance.friendIdToName.ContainsKey(topRankId))
				{
					if(lastWeekTopRankNameList != null && lastWeekTopRankNameList.Count > cnt)
					{
						if(!string.IsNullOrEmpty(lastWeekTopRankNameList[cnt]))
						{
							avatarSlotCo.setName(lastWeekTopRankNameList[cnt]);
						}
						else
						{
							avatarSlotCo.setName("loading...");
						}
					}
					else
					{
						avatarSlotCo.setName("loading...");
					}
				}
				else
				{
					StartCoroutine(FBUtil.GetUserName(topRankId, (string newName)=>
					{
						Singleton<LAPPlayerInfo>.instance.friendIdToName[topRankId] = newName;
						avatarSlotCo.setName(newName);
					}));
				}
				avatarSlotCo.userId = topRankId;
				// Ranks are 1-based, so the entry at index 0 shows rank 1.
				avatarSlotCo.rankCnt = cnt+1;

				// A texture already in fbIdToTextureDic is assigned at once. Otherwise a 128x128
				// picture is requested and assigned to this slot when the callback runs.
				if(Singleton<LAPPlayerInfo>.instance.fbIdToTextureDic.ContainsKey(topRankId))
				{
					avatarSlotCo.userTexture = Singleton<LAPPlayerInfo>.instance.fbIdToTextureDic[topRankId];
				}
				else
				{
					FBUtil.TextureCallback getUserPictureTextureCallback = delegate(Texture t)
					{
						avatarSlotCo.userTexture = t;
					};
					
					StartCoroutine(FBUtil.GetPictureTexture(topRankId, 128, 128, null, true, getUserPictureTextureCallback));
				}

				cnt++;
			}

			// A local player outside the top list gets one extra slot at a fixed position, showing
			// LAPPlayerInfo.rank.
			if(!isWinnerBg)
			{
				//my rank
				GameObject playerObj = (GameObject)Instantiate(avatarObj, new Vector3(120, -255, -6), Quaternion.identity);
				LAPEndSeasonSlot playerSlotCo = playerObj.GetComponent<LAPEndSeasonSlot>();
				playerObj.transform.parent = avatarsObj.transform;

				Debug.Log("player Rank = "+Singleton<LAPPlayerInfo>.instance.rank);
				playerSlotCo.rankCnt = Singleton<LAPPlayerInfo>.instance.rank;
				// A cached name is shown directly. Otherwise the slot gets the user id and an
				// empty name; userId is set only in that case.
				if(Singleton<LAPPlayerInfo>.instance.friendIdToName.ContainsKey(Singleton<LAPFacebook>.instance.myUserId))
				{
					playerSlotCo.setName(Singleton<LAPPlayerInfo>.instance.friendIdToName[Singleton<LAPFacebook>.instance.myUserId]);
				}
				else
				{
					playerSlotCo.userId = Singleton<LAPFacebook>.instance.myUserId;
					playerSlotCo.setName(string.Empty);
				}
				
				if(Singleton<LAPPlayerInfo>.instance.fbIdToTextureDic.ContainsKey(Singleton<LAPFacebook>.instance.myUserId))
				{
					playerSlotCo.userTexture = Singleton<LAPPlayerInfo>.instance.fbIdToTextureDic[Singleton<LAPFacebook>.instance.myUserId];
				}
				else
				{
					FBUtil.TextureCallback getUserPictureTextureCallback = delegate(Texture t)
					{
						playerSlotCo.userTexture = t;
					};
					
					StartCoroutine(FBUtil.GetPictureTexture(Singleton<LAPFacebook>.instance.myUserId, 128, 128, null, true, getUserPictureTextureCallback));
				}
			}
		}
		// Runs whether or not any ids were given.
		Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = false;
	}

	public void showGetTrophy()
	{
		findObject();
		_getTrophySet.SetActive(true);
		_bgRankObj.SetActive(false);
		_bgRankWinObj.SetActive(false);
		_headIcon.SetActive(false);
		_okBt.buttonName = "weeklyOkGetTrophyBT";

		// Rank 1 gets the gold trophy and "first", and rank 2 gets silver and "second". Every
		// other value, including 0 or anything above 3, gets bronze and "third".
		if(Singleton<LAPPlayerInfo>.instance.rank == 1)
		{
			_winnerPlaceSpr.SetSprite(_uiAtlas, _uiAtlas.GetIndexByName("first"), false);
			_trophyAnim.Play("bigTrophyGold");
		}
		else if(Singleton<LAPPlayerInfo>.instance.rank == 2)
		{
			_winnerPlaceSpr.SetSprite(_uiAtlas, _uiAtlas.GetIndexByName("second"), false);
			_trophyAnim.Play("bigTrophySilver");
		}
		else
		{
			_winnerPlaceSpr.SetSprite(_uiAtlas, _uiAtlas.GetIndexByName("third"), false);
			_trophyAnim.Play("bigTrophyBronze");
		}
		// As in setShowResult, a running star loop is not started a second time.
		if(!IsInvoking("createStarFx"))
		{
			invokeCreateStarFx();
		}
	}

	/// <summary>
	/// Each reference is looked up by child name only while it is unset, or when the object behind
	/// it has been destroyed, since Unity's bool check treats that as false. winner_place and
	/// anim_trophy are found under GetTrophySet, so that lookup must succeed first.
	/// </summary>
	void findObject()
	{
		if(!_bgRankObj)
		{
			_bgRankObj = transform.Find("BGRank").gameObject;
		}
		if(!_bgRankWinObj)
		{
			_bgRankWinObj = transform.Find("BGRankWinner").gameObject;
		}
		if(!_getTrophySet)
		{
			_getTrophySet = transform.Find("GetTrophySet").gameObject;
		}
		if(!_headIcon)
		{
			_headIcon = transform.Find("HeadIcon").gameObject;
		}
		if(!_okBt)
		{
			_okBt = transform.Find("okBT").GetComponent<LAPSimpleBt>();
		}
		
		if(!_winnerPlaceSpr)
		{
			_winnerPlaceSpr = _getTrophySet.transform.Find("winner_place").GetComponent<exSprite>();
		}
		if(!_trophyAnim)
		{
			_trophyAnim = _getTrophySet.transform.Find("anim_trophy").GetComponent<exSpriteAnimation>();
		}
	}

	/// <summary>
	/// Each call spawns two stars at a random integer x from -100 to 99 (the int overload of
	/// Random.Range excludes 100), at y -550 and -500, and parents them to the popup. It then
	/// schedules itself again after 0.2 s, so about ten stars appear per second until CancelInvoke
	/// runs.
	/// </summary>
	public void createStarFx()
	{
		GameObject star = (GameObject)GameObject.Instantiate(fxStar, new Vector3(Random.Range(-100, 100), -550, -5.1f), Quaternion.identity);
		star.transform.parent = this.transform;
		star = (GameObject)GameObject.Instantiate(fxStar, new Vector3(Random.Range(-100, 100), -500, -5.1f), Quaternion.identity);
		star.transform.parent = this.transform;
		
		Invoke("createStarFx", 0.2f);
	}
	/// <summary>
	/// Starts the loop after 0.2 s. Both callers in this class check IsInvoking first, so they
	/// never start a second loop alongside a running one.
	/// </summary>
	public void invokeCreateStarFx()
	{
		Invoke("createStarFx", 0.2f);
	}
}
