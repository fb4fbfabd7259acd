/*
 * Purchase popup that shows its invite slot only while LAPPlayerInfo.everInvite is false. The slot
 * is looked up in Awake, and again in CheckInviteCrystalPopup if it is missing. findSetObj caches
 * purchaseSet and its start position once, then re-runs the invite check on every call.
 */
using UnityEngine;

public class LAPPurchaseCrystalPopup : PopUp {

    GameObject _inviteGroup;

    void Awake(){
        Transform purchaseSetTr = transform.Find("purchaseSet");
        _inviteGroup = purchaseSetTr.Find("inviteSlotPF").gameObject;
        if(!_inviteGroup){
            Debug.LogError("cannot found invite group");
        }
    }

    protected override void Start () {
		base.Start();
    }

    public void findSetObj(){
        if (!_groupObj) {
			_groupObj = transform.Find("purchaseSet").gameObject;
			_startOptionGroup = _groupObj.transform.position;
		}

        CheckInviteCrystalPopup();
    }

    public void CheckInviteCrystalPopup(){

        if(!_inviteGroup){
            Transform purchaseSetTr = transform.Find("purchaseSet");
            _inviteGroup = purchaseSetTr.Find("inviteSlotPF").gameObject;
            if(!_inviteGroup){
                Debug.LogError("cannot found invite group");
            }
        }

        // Read on every call, so the slot matches everInvite at the moment of the check.
        if(LAPPlayerInfo.instance.everInvite){
            _inviteGroup.SetActive(false);
        } else {
            _inviteGroup.SetActive(true);
        }
    }
	
}
