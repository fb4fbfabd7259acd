/*
 * Central audio singleton. Background music plays on the main camera's AudioSource, one-shot
 * effects go through AudioSource.PlayClipAtPoint at one fixed point, and the hurry-up cue uses
 * this object's own AudioSource. There are three mute switches: a global one that toggles
 * AudioListener.volume, plus separate effects and music flags whose volumes are 0 or 1 and which
 * are saved as ints through LAPSaveGameManager. Two lists suppress repeats within a burst of
 * effects, one by slug and one by particle delay; callers clear them between bursts.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LAPSoundController : Singleton<LAPSoundController> {
    public AudioClip toComboSound;
    public AudioClip hurryUpSound;
    public AudioClip normalBTSound;
    public AudioClip laserSound;
    public AudioClip buttonSound;
    public AudioClip bombSound;
    public AudioClip bombColorSound;

    public AudioClip missBlueSound;
    public AudioClip missGreenSound;
    public AudioClip missPurpleSound;
    public AudioClip missRedSound;
    public AudioClip missYellowSound;

    public AudioClip selectedBlueSound;
    public AudioClip selectedGreenSound;
    public AudioClip selectedPurpleSound;
    public AudioClip selectedRedSound;

    public AudioClip selectedCombo1Sound;
    public AudioClip selectedCombo2Sound;
    public AudioClip selectedCombo3Sound;
    public AudioClip selectedCombo4Sound;
    public AudioClip selectedCombo5Sound;

    public AudioClip gamePlayBGM;
    public AudioClip comboBGM;
    public AudioClip mainBGM;

    /// <summary>
    /// Global switch set by volumeAllSound; most play methods return early while it is set.
    /// </summary>
    private bool _isMute;
    private GameObject _mainBGMObj;

    private bool _isMuteSFX;
    private bool _isMuteBGM;

    private float _soundsfxVolume = 1f;
    private float _soundBGMVolume = 1f;

    /// <summary>
    /// Fixed point where every PlayClipAtPoint one-shot is created.
    /// </summary>
    private Vector3 _cameraPos = new Vector3(0,0,-50);
    private int _numCombo;
    /// <summary>
    /// Slugs already handled since the last resetSoundSlugList; playSound skips any slug found
    /// here.
    /// </summary>
    private List<string> _soundSlugList = new List<string>();
    /// <summary>
    /// Delay values already used since the last resetParticleSoundList, so each delay plays at most
    /// one sound.
    /// </summary>
    private List<int> _delayParticleSoundList = new List<int>();

    private AudioSource _audioSource;
    /// <summary>
    /// True only while pauseHurryUpSound has paused the hurry-up clip, so resuming never starts a
    /// clip that was stopped or never played.
    /// </summary>
    private bool _isPause;
    
    public bool isMute {
        get {
            return _isMute;
        }
    }
    
    public float soundsfxVolume {
        get {
            return _soundsfxVolume;
        }
    }
    public float soundBGMVolume {
        get {
            return _soundBGMVolume;
        }
    }
    
    public bool isMuteSFX {
        get {
            return _isMuteSFX;
        }
    }
    
    public bool isMuteBGM {
        get {
            return _isMuteBGM;
        }
    }
    
    // Use this for initialization
    void Start () {
        // Camera.main must exist and carry an AudioSource when Start runs, because music volume is
        // applied to it at the end.
        _mainBGMObj = Camera.main.gameObject;
        
        if(_isMute) {
            AudioListener.volume = 0f;
        }
        
        
        // save data
        int savedMuteSFX = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.MUTESFX);
        int savedMuteBGM = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.MUTEBGM);

        if(savedMuteSFX == 0) {
            _isMuteSFX = false;
            _soundsfxVolume = 1f;
        }else {
            _isMuteSFX = true;
            _soundsfxVolume = 0f;
        }
        if(savedMuteBGM == 0) {
            _isMuteBGM = false;
            _soundBGMVolume = 1f;
        }else {
            _isMuteBGM = true;
            _soundBGMVolume = 0f;
        }
        _mainBGMObj.audio.volume = _soundBGMVolume;
    }
    
    // Update is called once per frame
    void Update () {
        
    }
    

    /// <summary>
    /// Toggles only between exactly 1 and 0; if the listener volume holds any other value, nothing
    /// changes. stopSound and startSound change the same volume without touching _isMute.
    /// </summary>
    public void volumeAllSound () {
        if(AudioListener.volume == 1f) {
            AudioListener.volume = 0f;
            _isMute = true;
        }else if(AudioListener.volume == 0f) {
            AudioListener.volume = 1f;
            _isMute = false;
        }
        Debug.Log(AudioListener.volume);
    }
    
    /// <summary>
    /// Each call flips effects between volume 0 and 1 and saves 1 for muted or 0 for on, matching
    /// what Start reads.
    /// </summary>
    public void volumeFxSound (bool isUp = true) {
        if(_soundsfxVolume == 0f) {
            _soundsfxVolume = 1f;
            _isMuteSFX = false;
            Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.MUTESFX ,0);
        }else {
            _soundsfxVolume = 0f;
            _isMuteSFX = true;
            Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.MUTESFX, 1);
        }
        // The hurry-up sound plays on this object's own source, so its volume follows at once.
        gameObject.audio.volume = _soundsfxVolume;
    }
    
    public void volumeBGMSound (bool isUp = true) {
        if(_soundBGMVolume == 0f) {
            _soundBGMVolume = 1f;
            _isMuteBGM = false;
            Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.MUTEBGM, 0);
        }else {
            _soundBGMVolume = 0f;
            _isMuteBGM = true;
            Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.MUTEBGM, 1);
        }
        // Music volume is applied right away; effects volume only reaches the hurry-up source and
        // sounds started later.
        if(_mainBGMObj.audio.volume != _soundBGMVolume) {
            _mainBGMObj.audio.volume = _soundBGMVolume;
        }
    }
    
    
    /// <summary>
    /// Clears a pause left from an earlier round so pauseHurryUpSound(false) cannot resume it, then
    /// switches the music to the gameplay clip.
    /// </summary>
    public void setSoundForStartGame () {
        _isPause = false;
        changeToPlayNormalBGM();
    }

    public void chageToNormalBGM () {
        // The clip is swapped while music is muted too (at volume 0), so unmuting plays this
        // screen's music.
        if(_isMute) return;
        // Comparing clips keeps music that is already playing from restarting at its beginning.
        if(_mainBGMObj.audio.clip != mainBGM) {
            _mainBGMObj.audio.clip = mainBGM;
            _mainBGMObj.audio.Play();
        }
    }
    
    /// <summary>
    /// Unlike the other music switches, this also returns when music is muted, so neither the
    /// transition cue (played at full volume, since no volume is passed) nor the combo clip starts.
    /// </summary>
    public void changeToComboBGM () {
        if(_isMute || _isMuteBGM) return;
        AudioSource.PlayClipAtPoint(toComboSound, _cameraPos);
        if(_mainBGMObj.audio.clip != comboBGM) {
            _mainBGMObj.audio.clip = comboBGM;
            _mainBGMObj.audio.Play();
        }
    }
    
    public void changeToPlayNormalBGM () {
        if(_isMute) return;
        if(_mainBGMObj.audio.clip != gamePlayBGM) {
            _mainBGMObj.audio.clip = gamePlayBGM;
            _mainBGMObj.audio.Play();
        }
    }
    
    /// <summary>
    /// Both this and startSound do nothing under global mute, so they cannot lift or reapply
    /// volumeAllSound's setting.
    /// </summary>
    public void stopSound () {
        if(_isMute) return;
        AudioListener.volume = 0f;
    }
    
    public void startSound () {
        if(_isMute) return;
        AudioListener.volume = 1f;
    }
    
    public void resetSoundSlugList () {
        _soundSlugList.Clear();
    }

    /// <summary>
    /// Picks a clip from how many steps remain below the maximum. For example, maxCombo 10 and
    /// countCombo 7 give 3, which plays the third combo clip; results outside 1 to 5 play nothing.
    /// </summary>
    public void playSoundCombo (int countCombo, int maxCombo) {
        if(_isMute || _isMuteSFX) return;
        _numCombo = maxCombo - countCombo;
        if(_numCombo < 1 || _numCombo > 5) return;
        
        if(_numCombo == 5) {
            AudioSource.PlayClipAtPoint(selectedCombo5Sound, _cameraPos, _soundsfxVolume);
        }else if(_numCombo == 4) {
            AudioSource.PlayClipAtPoint(selectedCombo4Sound, _cameraPos, _soundsfxVolume);
        }else if(_numCombo == 3) {
            AudioSource.PlayClipAtPoint(selectedCombo3Sound, _cameraPos, _soundsfxVolume);
        }else if(_numCombo == 2) {
            AudioSource.PlayClipAtPoint(selectedCombo2Sound, _cameraPos, _soundsfxVolume);
        }else if(_numCombo == 1) {
            AudioSource.PlayClipAtPoint(selectedCombo1Sound, _cameraPos, _soundsfxVolume);
        }
    }

    public void playSound (string slug, bool isSelected = true) {
        if(_isMute || _isMuteSFX) return;
        // Also silent while the listener volume is 0, as after stopSound.
        if(AudioListener.volume == 0f) return;
        
        if(_soundSlugList.Contains(slug)) return;
        
        // Bomb slugs are never added to the list, so they can repeat within a burst.
        if(slug == DiamondControl.BOMBLINE) {
            AudioSource.PlayClipAtPoint(laserSound, _cameraPos, _soundsfxVolume);
        }else if(slug == DiamondControl.BOMB) {
            AudioSource.PlayClipAtPoint(bombSound, _cameraPos, _soundsfxVolume);
        }else if(slug == DiamondControl.BOMBCOLOR) {
            AudioSource.PlayClipAtPoint(bombColorSound, _cameraPos, _soundsfxVolume);
        }else if(slug == DiamondControl.BLUE) {
            // Selected colour slugs play nothing here; they are only recorded. Until
            // resetSoundSlugList runs, any further call with that colour returns early, including
            // a miss.
            if(isSelected) {
                _soundSlugList.Add(slug);
            }else {
                AudioSource.PlayClipAtPoint(missBlueSound, _cameraPos, _soundsfxVolume);
            }
        }else if(slug == DiamondControl.GREEN) {
            if(isSelected) {
                _soundSlugList.Add(slug);
            }else {
                AudioSource.PlayClipAtPoint(missGreenSound, _cameraPos, _soundsfxVolume);
            }
        }else if(slug == DiamondControl.PURPLE) {
            if(isSelected) {
                _soundSlugList.Add(slug);
            }else {
                AudioSource.PlayClipAtPoint(missPurpleSound, _cameraPos, _soundsfxVolume);
            }
        }else if(slug == DiamondControl.RED) {
            if(isSelected) {
                _soundSlugList.Add(slug);
            }else {
                AudioSource.PlayClipAtPoint(missRedSound, _cameraPos, _soundsfxVolume);
            }
        }else if(slug == DiamondControl.YELLOW) {
            if(isSelected) {
                _soundSlugList.Add(slug);
            }else {
                AudioSource.PlayClipAtPoint(missYellowSound, _cameraPos, _soundsfxVolume);
            }
        }else if(slug == "normal") {
            // The plain button slug uses the first combo clip while DiamondControl reports combo
            // time.
            if(Singleton<DiamondControl>.instance.isComboTime) {
                AudioSource.PlayClipAtPoint(selectedCombo1Sound, _cameraPos, _soundsfxVolume);
            }else {
                AudioSource.PlayClipAtPoint(buttonSound, _cameraPos, _soundsfxVolume);
            }
        }else if(slug == "normalBt") {
            AudioSource.PlayClipAtPoint(normalBTSound, _cameraPos, _soundsfxVolume);
        }
    }
    
    public void resetParticleSoundList () {
        // While muted, the list is left as it is; playParticleSound adds nothing while muted.
        if(_isMute || _isMuteSFX) return;
        if(_delayParticleSoundList.Count > 0) {
            _delayParticleSoundList.Clear();
        }
    }
    
    /// <summary>
    /// De-duplicates by delay rather than by slug: calls with delays 3, 3 and 5 play two sounds,
    /// and playSound then applies its own checks.
    /// </summary>
    public void playParticleSound (string slug, int delay) {
        if(_isMute || _isMuteSFX) return;
        if(_delayParticleSoundList.Contains(delay)) {
            return;
        }
        _delayParticleSoundList.Add(delay);
        playSound(slug);
    }

    public void playHurryUpSound () {
        if(_isMute || _isMuteSFX) return;
        gameObject.audio.clip = hurryUpSound;
        gameObject.audio.volume = _soundsfxVolume;
        gameObject.audio.Play();
    }

    /// <summary>
    /// Clears the clip only when it was playing, so a paused clip stays assigned.
    /// </summary>
    public void stopHurryUpSound () {
        if(_isMute || _isMuteSFX) return;
        
        if(gameObject.audio.isPlaying) {
            gameObject.audio.Stop();
            gameObject.audio.clip = null;
        }
    }

    /// <summary>
    /// Pauses the hurry-up clip only while it plays, and resumes only what this method paused. If
    /// effects are muted in between, the resume call is skipped and the clip stays paused.
    /// </summary>
    public void pauseHurryUpSound (bool isPause) {
        if(_isMute || _isMuteSFX) return;
        if(isPause) {
            if(gameObject.audio.clip == hurryUpSound && gameObject.audio.isPlaying) {
                gameObject.audio.Pause();
                _isPause = true;
            }
        }else {
            if(gameObject.audio.clip == hurryUpSound && _isPause) {
                gameObject.audio.Play();
                _isPause = false;
            }
        }
    }

}
