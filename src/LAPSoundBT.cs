/*
 * Switches one audio channel, chosen by buttonName ("sfxBT" or "BGMBT"), on each release. The
 * button's sprites follow the channel's mute state. Start caches the atlas indices for the "on"
 * and "off" up sprites, then shows the current state.
 */
using UnityEngine;

public class LAPSoundBT : Button
{
    public string buttonName;
    private int _onUpIndex;
    private int _offUpIndex;
    
    protected override void Start()
    {
        // A disabled button returns before base.Start, so neither the base setup nor the sprite
        // indices are initialised.
        if (!this._enabled)
        {
            return;
        }

        base.Start();
        this._onUpIndex     = Singleton<LAPMainControl>.instance.UIAtlas2.GetIndexByName("onUpBT");
        this._offUpIndex    = Singleton<LAPMainControl>.instance.UIAtlas2.GetIndexByName("offUpBT");
    
        if( this.buttonName == "sfxBT" )
        {
            this.setSoundSpr(!Singleton<LAPSoundController>.instance.isMuteSFX);
        }
        else if( this.buttonName == "BGMBT" )
        {
            this.setSoundSpr(!Singleton<LAPSoundController>.instance.isMuteBGM);
        }
    }

    protected override void OnMouseUp()
    {
        if (!this._enabled)
        {
            return;
        }

        base.OnMouseUp();

        if( this.buttonName == "sfxBT" )
        {
            // After the sound controller is told to change the volume, the mute flag is read back,
            // so the sprite shows the controller's resulting state rather than an assumed one.
            Singleton<LAPSoundController>.instance.volumeFxSound(true);
            this.setSoundSpr(!Singleton<LAPSoundController>.instance.isMuteSFX);
        }
        else if( this.buttonName == "BGMBT" )
        {
            Singleton<LAPSoundController>.instance.volumeBGMSound(true);
            this.setSoundSpr(!Singleton<LAPSoundController>.instance.isMuteBGM);
        }

    }
    /// <summary>
    /// The up sprite is set immediately, and setSpr registers the up/down pair that the base button
    /// uses for later press states.
    /// </summary>
    private void setSoundSpr( bool isOn )
    {
        if( isOn )
        {
            _btSpr.SetSprite(Singleton<LAPMainControl>.instance.UIAtlas2, this._onUpIndex);
            this.setSpr("onUpBT","onDownBT");
        }
        else
        {
            _btSpr.SetSprite(Singleton<LAPMainControl>.instance.UIAtlas2, this._offUpIndex);
            this.setSpr("offUpBT","offDownBT");
        }
    }
}
