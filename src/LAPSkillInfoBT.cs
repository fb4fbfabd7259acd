/*
 * Opens the info panel for the skill named by slug and enlarges the button by 10 percent while it
 * is held. The base scale is captured in Start, after any repositioning.
 */
using UnityEngine;

public class LAPSkillInfoBT : Button {
    public string slug;
    private Transform _transform;
    private Vector3 _startInfoScale;

    protected override void Start()
    {
        base.Start();

        if (this.slug == LAPPlayerInfo.SKILLPOINT)
        {
            // The skill-point info button is moved to a fixed X, keeping its Y and Z.
            this.transform.position = new Vector3(62.77f, this.transform.position.y, this.transform.position.z);
        }

        this._transform = this.transform;
        this._startInfoScale =  this._transform.localScale;
    }


    protected override void OnMouseDown()
    {
        if (!this._enabled)
        {
            return;
        }

		if (Singleton<LATutorial>.instance.hasAnyShowingTutorial()) 
		{
			return;
		}

        base.OnMouseDown();
        // Scaling from the stored start scale, not the current one, keeps repeated presses from
        // growing the button further.
        this._transform.localScale = this._startInfoScale * 1.1f;
    }

    protected override void OnMouseUp()
    {
        if (!this._enabled)
        {
            return;
        }

		if (Singleton<LATutorial>.instance.hasAnyShowingTutorial()) 
		{
			return;
		}

		base.OnMouseUp();

        // The info panel opens on release, and the scale is then restored to its start value.
        Singleton<SelectSkillScreen>.instance.showInfoSetG(slug);
        this._transform.localScale = this._startInfoScale;
    }
}
