using UnityEngine;

/// <summary>
/// Confirmation popup whose yes and no buttons sit under "comfirmSet". setPopup renames the buttons
/// after a skill slug, so the button names identify which upgrade is being confirmed. findSetObj
/// fills the PopUp base fields _groupObj and _startOptionGroup once, then calls showblackAlpha.
/// </summary>
public class LAPConfirmPopup : PopUp
{
    public delegate bool ButtonCallback(bool isConfirm);

    LAPSimpleBt _yesBt;
    LAPSimpleBt _noBt;

    public ButtonCallback btCallback;

    void Avake()
    {
        _yesBt = transform.Find("comfirmSet").Find("yesBT").GetComponent<LAPSimpleBt>();
        _noBt = transform.Find("comfirmSet").Find("noBT").GetComponent<LAPSimpleBt>();
    }

    protected override void Start()
    {
        base.Start();
    }

    public void findSetObj()
    {
        if (!_groupObj)
        {
            _groupObj = transform.Find("comfirmSet").gameObject;
            _startOptionGroup = _groupObj.transform.position;
        }

        showblackAlpha();
    }
    public void setPopup(string popupSlug)
    {
        // Buttons are found here as well, since the cached fields may still be empty when this
        // runs first.
        if (!_yesBt)
            _yesBt = transform.Find("comfirmSet").Find("yesBT").GetComponent<LAPSimpleBt>();

        if (!_noBt)
            _noBt = transform.Find("comfirmSet").Find("noBT").GetComponent<LAPSimpleBt>();

        // An unknown slug leaves both button names as they were; every known slug shares
        // "closeUpgradeBT" for no.
        if (popupSlug == LAPPlayerInfo.BOMBSKILL)
        {
            _yesBt.buttonName = "upgradeBombBT";
            _noBt.buttonName = "closeUpgradeBT";
        }
        else if (popupSlug == LAPPlayerInfo.COMBOSKILL)
        {
            _yesBt.buttonName = "upgradeComboBT";
            _noBt.buttonName = "closeUpgradeBT";
        }
        else if (popupSlug == LAPPlayerInfo.SORTCOLORSKILL)
        {
            _yesBt.buttonName = "upgradeSortColorBT";
            _noBt.buttonName = "closeUpgradeBT";
        }
        else if (popupSlug == LAPPlayerInfo.TIMESKILL)
        {
            _yesBt.buttonName = "upgradeTimeBT";
            _noBt.buttonName = "closeUpgradeBT";
        }
        else if (popupSlug == LAPPlayerInfo.UPGRADEUFOSKILL)
        {
            _yesBt.buttonName = "upgradeUFOBT";
            _noBt.buttonName = "closeUpgradeBT";
        }
    }
}
