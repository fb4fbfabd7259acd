/*
 * Runs the match-three board: it builds an 8-row by 7-column grid of gem objects, with parallel
 * grids of their LAPDiamond components and particle slots, and turns a tap into a same-color flood
 * fill that removes groups of three or more. The effects that follow a tap are spread over frames
 * by _currentCheckStep: combo blasts, chained UFO blasts, bomb-skill blasts, upgraded bomb blasts,
 * refilling columns and sort-color painting. Update moves that value through short wait steps and
 * action steps until it returns to 0. The same Update drives the countdown bar and game over,
 * while Invoke timers handle the hint search, periodic board tweaks, combo time and pausing.
 * startGame must run first, since it finds the scene objects and fills the grid; setToStart then
 * starts the clock.
 */
using System.Collections.Generic;
using UnityEngine;
using Parse;

public class DiamondControl : Singleton <DiamondControl>
{
	//------------var 1 ------------------
	public int sumProcessTime = 0;

	public int sumDoAnimationAndDestroy = 0;

	//control using count bomb for combo
	public int sumBombComboCnt = 0;

    //for connect in editor
    public GameObject diamondBtPF;
    /// <summary>
    /// Instantiated once per cell by createParticle, just as diamondBtPF is instantiated once per
    /// cell by createGem.
    /// </summary>
    public GameObject particleSprAnimBtPF;
    public GameObject yellowSprAnimPF;
    public GameObject redSprAnimPF;
    public GameObject blueSprAnimPF;
    public GameObject greenSprAnimPF;
    public GameObject purpleSprAnimPF;
    public GameObject skillPF;
    public GameObject UFOBombSprAnimPF;
    public GameObject UFOColorSprAnimPF;
    public GameObject UFOLineSprAnimPF;
    public GameObject bombParticleAnimPF;
    public GameObject lineParticleAnimPF;
    public GameObject charWarpParticleAnimPF;
    public GameObject particleWarpSprAnimPF;

    /// <summary>
    /// When false, destroyCurrentList skips every particle and sound call for removed gems but
    /// still applies time skills, holds back upgrade bombs and removes gems.
    /// </summary>
    private readonly static bool SHOW_PARTICLE = true;

    /// <summary>
    /// Particle slots indexed [row][col] like the gem grids; this class never moves or swaps them,
    /// so a cell's effects always play at its fixed grid position.
    /// </summary>
    private List<List< ParticleCo >> _particleList = new List<List<ParticleCo>>();

    //data for list gemObject;
    private List<List<GameObject >> _gemList = new List<List<GameObject >>();

    //data for list gemCo;
    private List<List<LAPDiamond >> _gemCoList = new List<List<LAPDiamond >>();

    //dic for store gameObj as key and diamondCO as value
    private Dictionary<GameObject, LAPDiamond > _objToCo = new Dictionary<GameObject, LAPDiamond> ();

    /// <summary>
    /// Only removeForCheckDeleteGem and resetForDeleteList touch this set here; the reset swaps in
    /// a new instance rather than clearing the old one.
    /// </summary>
    private HashSet<GameObject> _forCheckDeleteList = new HashSet<GameObject>();

    /// <summary>
    /// resetForCheckBombLevel2List replaces this set with a new one, so a reference taken earlier
    /// through forCheckBombLevel2List keeps pointing at the old contents.
    /// </summary>
    private HashSet <LAPDiamond> _forCheckBombLevel2List = new HashSet<LAPDiamond> ();

    public static readonly string RED = "red";

    public static readonly string BLUE = "blue";

    public static readonly string GREEN = "green";

    public static readonly string PURPLE = "purple";

    public static readonly string YELLOW = "yellow";

    public static readonly string BOMB = "bomb";

    public static readonly string BOMBCOLOR = "bombColor";
    public static readonly string BOMBLINE = "bombLine";

    /// <summary>
    /// The five plain gem colors followed by the three UFO types; the UFO entries are the same
    /// strings passed to changeToUFO and compared against a gem's color in destroyCurrentList.
    /// </summary>
    public static readonly string[] colorStrAr = { "red", "blue", "green", "purple", "yellow", "bomb", "bombColor", "bombLine" };

    //for cached Color
    private Dictionary <string, HashSet <LAPDiamond >> _colorStrToListGemCoDic = new Dictionary<string, HashSet<LAPDiamond>>()
    {
        {RED, new HashSet<LAPDiamond>()},
        {BLUE, new HashSet<LAPDiamond>()},
        {GREEN, new HashSet<LAPDiamond>()},
        {PURPLE, new HashSet<LAPDiamond>()},
        {YELLOW, new HashSet<LAPDiamond>()},
    };

    //for binding for find list of Row or Col
    private Dictionary <int, List< GameObject >> _colToGameObjList = new Dictionary<int, List<GameObject >>();

    //count row of ddimondG
    private int _maxRow = 8;

    //count col of diamondG
    private int _maxCol = 7;

    /// <summary>
    /// UFO gems caught in a blast that have not fired yet. addGemFromRowColToList queues them
    /// instead of adding them to a delete list, STEP_BOMBAGAIN fires the first entry on each pass,
    /// and resetCheck empties the queue after a shift.
    /// </summary>
    private List<LAPDiamond> _bombAgainQ = new List<LAPDiamond>();

    //spawnPosition
    private GameObject _spawnObj;

    //set GemG
    private GameObject _diamondGObj;

    //set particleG
    private GameObject _particleGObj;

    //gap 100 
    private float _gap = 100;

    /// <summary>
    /// Set by doStepUpgradeBombCombo so the shift that follows does not route back to the upgrade
    /// step; cleared when the pipeline reaches END_STEP.
    /// </summary>
    private bool _isCheckShift = false;

    //progress bar time check
    private UiProgressBar _uiProgressBar;

    /// <summary>
    /// Seconds of play used: Time.time minus _startTime minus banked bonus time. The progress bar
    /// shows maxProgress minus this value.
    /// </summary>
    private float _difTime;
    private float _startTime;
    private int _maxBomb = 1;

    private bool _isCheckCount1 = false;

    /// <summary>
    /// Clears both parallel grids at one cell so _gemList and _gemCoList stay in step; the particle
    /// slot and the _objToCo entry are left as they are.
    /// </summary>
    public void removeGemInList(int row, int col)
    {
        int _row = row;
        int _col = col;

        _gemList[_row][_col] = null;
        _gemCoList[_row][_col] = null;
    }

    /// <summary>
    /// Stores the object and its component in the cell. setDataToShift then stamps row, col and
    /// name on the component, reapplies its current color and skill, and adds it to the color
    /// cache.
    /// </summary>
    public void addGemInList(int row, int col, GameObject obj, LAPDiamond gemCo)
    {
        _gemList[row][col] = obj;
        _gemCoList[row][col] = gemCo;
	    setDataToShift(gemCo, row, col, gemCo.color, gemCo.skillSlug);
    }

    /// <summary>
    /// Returns null when row or col is at or past the grid's size; otherwise it returns the object
    /// stored there, which is itself null after removeGemInList.
    /// </summary>
    public GameObject getGemInList(int row, int col)
    {
        int _row = row;
        int _col = col;

        if (_gemList.Count > _row)
            if (_gemList[_row].Count > _col)
            return _gemList[_row][_col];
            
        return null;
    }

    /// <summary>
    /// The float row is truncated, so 2.9 reads row 2. A fresh set is built, so callers may change
    /// it freely and duplicate entries collapse; an out-of-range row gives null.
    /// </summary>
    public HashSet<GameObject> getGemListFromRow(float row)
    {
        int _row = (int)row;
        HashSet<GameObject> outList = new HashSet<GameObject>();

        if (_gemList.Count > _row)
        {
            foreach (GameObject gemObj in _gemList[_row])
            {
                outList.Add(gemObj);
            }

            return outList;
        }

        return null;
    }

    /// <summary>
    /// The bound is tested on the float before truncation against the column count of row 0. With 7
    /// columns, 6.5 passes and reads column 6, while 7 gives null. Rows 0 to maxRow−1 go into a new
    /// set.
    /// </summary>
    public HashSet<GameObject> getGemListFromCol(float col)
    {
        int _col = (int)col;

        if (_gemList[0].Count <= col )
        {
            return null;
        }

        HashSet<GameObject> outList = new HashSet<GameObject>();

        for (int i = 0; i < maxRow; i++)
        {
            outList.Add(_gemList[i][_col]);
        }

        return outList;
    }

    /// <summary>
    /// Bounds-checked cell lookup used by the blast, sort and board-tweak code. Negative or
    /// too-large indexes give null, so callers can probe neighbors past the edge and simply skip
    /// the null.
    /// </summary>
    public LAPDiamond getGemCoList(int row, int col)
    {
        if (row < 0 || col < 0)
        {
            return null;
        }

        if (_gemCoList.Count > row && _gemCoList[row].Count > col)
        {
            return _gemCoList[row][col];
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// Returns the live row list from _gemCoList, not a copy, so changing it changes the board;
    /// getGemCoHsListFromRow below returns a copy instead.
    /// </summary>
    public List<LAPDiamond> getGemCoListFromRow(int row)
    {
        if (_gemCoList.Count > row)
        {
            return _gemCoList[row];
        }
        else
        {
            return null;
        }
    }

    public HashSet<LAPDiamond> getGemCoHsListFromRow(int row)
    {
        int _row = row;
        HashSet<LAPDiamond> outList = new HashSet<LAPDiamond>();

        if (_gemCoList.Count > _row)
        {
            foreach (LAPDiamond gemCo in _gemCoList[_row])
            {
                outList.Add(gemCo);
            }

            return outList;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Same bound rule as getGemListFromCol: null when col is not below the column count of row 0,
    /// otherwise a new set holding that column's components.
    /// </summary>
    public HashSet<LAPDiamond> getGemCoHsListFromCol(int col)
    {
        int _col = col;

        if (_gemCoList[0].Count <= col)
        {
            return null;
        }

        HashSet<LAPDiamond> outList = new HashSet<LAPDiamond>();

        for (int i = 0; i < maxRow; i++)
        {
            if (!outList.Contains(_gemCoList[i][_col]))
            {
                outList.Add(_gemCoList[i][_col]);
            }
        }

        return outList;
    }

    /// <summary>
    /// Caches GetComponent results by object, so each object is looked up only once. A null result
    /// is cached as well, and a null object returns null without touching the cache.
    /// </summary>
    public LAPDiamond getObjToCo(GameObject obj)
    {
        if (obj != null)
        {
            if (_objToCo.ContainsKey(obj))
            {
                return _objToCo[obj];
            }
            else
            {
                LAPDiamond gemCo = obj.GetComponent<LAPDiamond>();
                _objToCo[obj] = gemCo;
                return gemCo;
            }
        }

        return null;
    }

    /// <summary>
    /// Goes through the object grid rather than _gemCoList; both give the same component as long as
    /// every write updates the two grids together.
    /// </summary>
    public LAPDiamond getDiamondCo(int row, int col)
    {
        GameObject gemObj = getGemInList(row, col);
        return getObjToCo(gemObj);
    }

    /// <summary>
    /// Gems removed by the current tap. Each later step (combo blast, bomb skill, bomb again)
    /// merges its victims into this list, and doStepShiftGem reads it to find which columns to
    /// refill. Each tap and each upgrade blast starts a fresh list.
    /// </summary>
    private List<LAPDiamond> _gemCoToDeleteList = new List<LAPDiamond>();

    //for check UFO color
    private List<LAPDiamond> _gemCoForUpgardeUFOList = new List<LAPDiamond>();

    /// <summary>
    /// Keeps the list free of duplicates with a linear Contains scan.
    /// </summary>
    private void addForCheckDeleteGem(LAPDiamond gemCo)
    {
        //add to list If not contains
        if (!_gemCoToDeleteList.Contains(gemCo))
        {
            _gemCoToDeleteList.Add(gemCo);
        }
    }

    private void removeForCheckDeleteGem(GameObject gameObj)
    {
        if (_forCheckDeleteList.Contains(gameObj))
        {
            _forCheckDeleteList.Remove(gameObj);
        }
    }

    public HashSet <LAPDiamond> forCheckBombLevel2List
    {
        get { return _forCheckBombLevel2List; }
    }

    public void addForCheckBombLevel2List(LAPDiamond gemCo)
    {
        if (!_forCheckBombLevel2List.Contains(gemCo))
        {
            _forCheckBombLevel2List.Add(gemCo);
        }
    }

    public void removeForCheckBombLevel2List(LAPDiamond gemCo)
    {
        if (_forCheckBombLevel2List.Contains(gemCo))
        {
            _forCheckBombLevel2List.Remove(gemCo);
        }
    }

    public void resetForCheckBombLevel2List()
    {
        Debug.Log("resetForCheckBombLevel2List");
        _forCheckBombLevel2List = new HashSet<LAPDiamond>();
    }

    /// <summary>
    /// Copies the cached set for one of the five plain colors into a new set, so callers can
    /// iterate it while gems are added or removed. UFO type names and unknown strings return null.
    /// </summary>
    public HashSet<LAPDiamond> getColorGemCoListFromDic(string color)
    {
        if (_colorStrToListGemCoDic.ContainsKey(color))
        {
            HashSet<LAPDiamond> outList = new HashSet<LAPDiamond>();

            foreach (LAPDiamond gemCO in _colorStrToListGemCoDic[color])
            {
                if (!outList.Contains(gemCO))
                {
                    outList.Add(gemCO);
                }
            }

            return outList;
        }

        return null;
    }

    /// <summary>
    /// Drops a gem from one color's cache; a missing color key or an absent gem is ignored.
    /// </summary>
    public void removeColorDic(string color, LAPDiamond diamondCO)
    {
        if (_colorStrToListGemCoDic.ContainsKey(color) &&
           _colorStrToListGemCoDic[color].Contains(diamondCO))
        {
            _colorStrToListGemCoDic[color].Remove(diamondCO);
        }
    }

    /// <summary>
    /// Only the five plain colors have keys, so UFO type strings are never cached, and a gem
    /// already in the set is not added twice.
    /// </summary>
    private void setColorDic(string color, LAPDiamond diamondCO)
    {
        if (_colorStrToListGemCoDic.ContainsKey(color) &&
         !_colorStrToListGemCoDic[color].Contains(diamondCO))
        {
            _colorStrToListGemCoDic[color].Add(diamondCO);
        }
    }

    /// <summary>
    /// Replaces the whole dictionary with five empty sets. Gems stay on the board but are not
    /// cached again until setDataToShift adds them.
    /// </summary>
    public void resetColorDic()
    {
        _colorStrToListGemCoDic = new Dictionary<string, HashSet<LAPDiamond>>()
        {
            {RED, new HashSet<LAPDiamond>()},
            {BLUE, new HashSet<LAPDiamond>()},
            {GREEN, new HashSet<LAPDiamond>()},
            {PURPLE, new HashSet<LAPDiamond>()},
            {YELLOW, new HashSet<LAPDiamond>()},
        };
    }

    public int maxCol
    {
        get { return _maxCol; }
    }

    public int maxRow
    {
        get { return _maxRow; }
    }

    //for bomb again when falling;
    public void addUfoBombAfterComboList(LAPDiamond diamondCO)
    {
        // Each UFO is queued at most once; the queue is a List, so STEP_BOMBAGAIN fires the UFOs
        // in the order the blasts reached them.
        if (!_bombAgainQ.Contains(diamondCO))
        {
            _bombAgainQ.Add(diamondCO);
        }
    }

    /// <summary>
    /// Called at the end of doStepShiftGem. It clears the per-shift column bookkeeping and any UFOs
    /// still queued, so the next tap starts with empty queues.
    /// </summary>
    private void resetCheck()
    {
        _colToGameObjList.Clear();
        _colList.Clear();
        _colToListRowDic.Clear();
        _colToCountRowDelete.Clear();

        _bombAgainQ.Clear();
    }

    private void resetForDeleteList()
    {
        _forCheckDeleteList = new HashSet<GameObject>();
    }

    /// <summary>
    /// World position of the Spawn object, which is also the center of cell row 0, col 0. It is
    /// Vector3.zero before startGame has found Spawn.
    /// </summary>
    public Vector3 startSpawn
    {
        get
        {
            if (_spawnObj != null)
            {
                return _spawnObj.transform.position;
            }
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Spacing between cell centers in world units. Changing it after startGame does not move
    /// existing gems; only positions computed later (falls, refills, combo text) use the new value.
    /// </summary>
    public float gapDiamond
    {
        get { return _gap; }
        set { _gap = value; }
    }

    public int maxBomb
    {
        get { return _maxBomb; }
    }

    public bool isCheckCount1
    {
        get { return _isCheckCount1; }
        set { _isCheckCount1 = value; }
    }

    private bool _disableForCheck = false;

    /// <summary>
    /// Also reads true while the pipeline sits on END_STEP, which is the frame before Update clears
    /// the flag and returns the step to 0.
    /// </summary>
    public bool disableForCheck
    {
        get { return _disableForCheck || _currentCheckStep == END_STEP; }
        set { _disableForCheck = value; }
    }

    private bool _enable = true;

    /// <summary>
    /// False during the ready prompt, while paused and once the result screen shows. Update returns
    /// at once then, so the step pipeline and the clock both freeze.
    /// </summary>
    public bool enable
    {
        get { return _enable; }
    }

    /// <summary>
    /// The scene lookups below must come before the grid loop, and the method ends with input off
    /// and time frozen until setToStart.
    /// </summary>
    public void startGame()
    {
        _enable = true;
        //for _sound
        Singleton<LAPSoundController>.instance.startSound();

        //for connect with other Obj
        _comboController = GameObject.Find("ComboBGGroup").GetComponent<LAPComboController>();
        _comboController.gameObject.SetActive(false);
        // Spawn must be found before the grid loop. createGem and createParticle place every cell
        // relative to it, and _spawnPosY is the base for refill and fall targets.
        _spawnObj = GameObject.Find("Spawn");
        _spawnPosY = _spawnObj.transform.position.y;
        _diamondGObj = GameObject.Find("DiamondG");
        _particleGObj = GameObject.Find("ParticleG");


        //result pause set
        _resultScreenControl = GameObject.Find("resultSetGroup").GetComponent<LAPResultScreenControl>();
        _resultScreenControl.setObj();
        _resultScreenControl.gameObject.SetActive(false);
        _adsObj = GameObject.Find("AdsSetGroup").transform.Find("AdsSet").gameObject;
        _adsObj.SetActive(false);

        _pauseSetG = GameObject.Find("pauseSetGroup").GetComponent<LAPPusePopup>();
        _pauseSetG.setObj();
        _pauseSetG.gameObject.SetActive(false);
        _pauseBT = GameObject.Find("pauseBT").GetComponent<LAPSimpleBt>();


        // Builds row by row: each row's object, component and particle lists are filled column by
        // column and then appended, so [row][col] is the same cell in all three grids.
        for (int row = 0; row < _maxRow; row++)
        {
            List<GameObject> gemRowList = new List<GameObject>();
            List<ParticleCo> particleRowList = new List<ParticleCo>();
            List<LAPDiamond> gemCoRowList = new List<LAPDiamond>();

            for (int col = 0; col < _maxCol; col++)
            {
                gemRowList.Add(createGem(row, col));
                gemCoRowList.Add(getObjToCo(gemRowList[col]));

                particleRowList.Add(createParticle(row, col));
            }

            _gemList.Add(gemRowList);
            _gemCoList.Add(gemCoRowList);
            _particleList.Add(particleRowList);
        }

        _uiProgressBar = GameObject.Find("TimeInBarPF").GetComponent<UiProgressBar>();
        // _isGameOver starts true so Update does not run the clock until setToStart sets
        // _startTime and clears it.
        _isGameOver = true;

        //combo
        _maxCombo = 9;
        _comboTime = 9;
        _upgradeComboTime = 0;

        // Without the combo skill, a full bar is 9 points and the first combo time lasts 9 s. With
        // it, the skill level selects a two-entry array: entry 0 is the bar size and entry 1 is
        // the combo time used by comboTime.
        if (Singleton<LAPPlayerInfo>.instance.skillUseList.Contains(LAPPlayerInfo.COMBOSKILL))
        {
            //1 : maxCombo , 2 : upgradeTime
            var skillPerLvArray = Singleton<LAPPlayerInfo>.instance.comBoLvToNumDic[
                Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(LAPPlayerInfo.COMBOSKILL)];

            _maxCombo = skillPerLvArray[0];
            _upgradeComboTime = skillPerLvArray[1];
            // The cancel time grows linearly with the skill level: at level 3 it is
            // COMBO_CANCEL_TIME plus three times COMBO_CANCEL_PERSKILL_TIME.
            Singleton<LAPPlayerInfo>.instance.comboCancelTime = LAPSetting.COMBO_CANCEL_TIME
            + LAPSetting.COMBO_CANCEL_PERSKILL_TIME * Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(LAPPlayerInfo.COMBOSKILL);
        }
        else
        {
            Singleton<LAPPlayerInfo>.instance.comboCancelTime = LAPSetting.COMBO_CANCEL_TIME;
        }

        _countCombo = 0;
        _uiComboBar = GameObject.Find("ComboBar").GetComponent<UIComboBar>();
        _uiComboBar.maxProgress = _maxCombo;

        //animation combo
        _comboIcon = GameObject.Find("comboIcon").GetComponent<exSpriteAnimation>();
        _timeIcon = GameObject.Find("TimeIcon").GetComponent<exSpriteAnimation>();

        _comboFnt = GameObject.Find("comboFnt").GetComponent<ComboFnt>();
        // Taken from DiamondG after the gems were parented there, so it holds the Button
        // components that disableAllGem and enableAllGem switch for the ready prompt, pause and
        // time-out.
        _btArr = GameObject.Find("DiamondG").GetComponentsInChildren<Button>();

        //time for check three or two 
        InvokeRepeating("checkGemForChange", 5f, 5f);

        // Schedules the first hint search. Invoke timers, including the 5 s checkGemForChange
        // repeat started just above, run on scaled time, so none of them fire until setToStart
        // puts timeScale back to 1.
        startfindHint();

        Singleton<ReadyGoFntFx>.instance.showReady();
        _enable = false;
        _comboIcon.Pause();
        _timeIcon.Pause();
        _pauseBT.disableMouse();
        disableAllGem(true, false);

        // Freezes scaled time during the ready prompt; setToStart restores it.
        Time.timeScale = 0;
    }

    public void setToStart()
    {
        //startTime
        _startTime = Time.time;
        // The bar's full length is LAPSetting.PLAY_TIME; Update ends the game once elapsed time
        // reaches it.
        _uiProgressBar.maxProgress = LAPSetting.PLAY_TIME;
        _isGameOver = false;

        _enable = true;
        _comboIcon.Resume();
        _timeIcon.Resume();
        _pauseBT.enableMouse();

        //run go
        enableAllGem(true);

        Time.timeScale = 1;
    }

    /// <summary>
    /// Adds seconds to two totals. _bonus is subtracted from elapsed time in Update, which gives
    /// time back on the bar. _bonusForAddResultTime is added to the play-time total at timeOut.
    /// Update may later lower _bonus, but never the second total.
    /// </summary>
    public void plusTime(float time)
    {
        _bonus += time;
        _bonusForAddResultTime += time;
    }

    /// <summary>
    /// Places the slot at the cell center (spawn x + col·gap, spawn y − row·gap) and keeps the
    /// prefab's own z. With a gap of 100, row 2, col 3 lands at spawn plus (300, −200).
    /// </summary>
    private ParticleCo createParticle(int row, int col)
    {
        GameObject newParticle = Instantiate(particleSprAnimBtPF,
            new Vector3(_spawnObj.transform.position.x + (col * _gap),
            _spawnObj.transform.position.y - (row * _gap),
            particleSprAnimBtPF.transform.position.z), Quaternion.identity) as GameObject;


        newParticle.transform.parent = _particleGObj.transform;
        newParticle.name = "Row " + row + "_Col " + col;

        return newParticle.GetComponent<ParticleCo>();
    }

    /// <summary>
    /// Uses the same placement as createParticle. setDataToShift runs before parenting and gives
    /// the new gem its name, cell, random color and optional random skill, caching it in _objToCo
    /// and the color cache.
    /// </summary>
    private GameObject createGem(int row, int col)
    {
        string randomColorSlug = randomColor();
        string randomSkillSlug = randomSkill();

        GameObject newDiamond = Instantiate(diamondBtPF,
           new Vector3(_spawnObj.transform.position.x + (col * _gap),
           _spawnObj.transform.position.y - (row * _gap),
           diamondBtPF.transform.position.z), Quaternion.identity) as GameObject;

        LAPDiamond newDiamondCo = getObjToCo(newDiamond);

        setDataToShift(newDiamondCo, row, col, randomColorSlug, randomSkillSlug);
        newDiamond.transform.parent = _diamondGObj.transform;

        return newDiamond;
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the draw is 1 to 5 and each plain color
    /// has a 1 in 5 chance.
    /// </summary>
    public string randomColor()
    {
        int random = Random.Range(1, 6);

        if (random == 1)
        {
            return BLUE;
        }
        else if (random == 2)
        {
            return RED;
        }
        else if (random == 3)
        {
            return YELLOW;
        }
        else if (random == 4)
        {
            return GREEN;
        }
        else if (random == 5)
        {
            return PURPLE;
        }

        return YELLOW;
    }

    private int _randomSkill;

    /// <summary>
    /// One draw in 0..1 decides the result. Above maxPercent there is no skill. Otherwise each
    /// skill in use whose percent exceeds the draw is a candidate: the first one is taken and each
    /// later one replaces it on a coin flip, since Random.Range(1, 3) gives 1 or 2. Example: a draw
    /// of 0.1 with thresholds 0.2 and 0.3 yields either skill half the time. Skills missing from
    /// the percent table are skipped.
    /// </summary>
    public string randomSkill()
    {
        if (Singleton<LAPPlayerInfo>.instance.skillUseList.Count == 0)
        {
            return string.Empty;
        }

        float random = Random.value;
        string changeSkillStr = string.Empty;

        if (random > Singleton<LAPPlayerInfo>.instance.maxPercent)
        {
            return string.Empty;
        }

        foreach (string skillSlug in Singleton<LAPPlayerInfo>.instance.skillUseList)
        {
            if (!Singleton<LAPPlayerInfo>.instance.skillNameToPercentDic.ContainsKey(skillSlug))
            {
                continue;
            }

            if (random < Singleton<LAPPlayerInfo>.instance.skillNameToPercentDic[skillSlug])
            {
                if (changeSkillStr != string.Empty)
                {
                    _randomSkill = Random.Range(1, 3);
                    if (_randomSkill == 1)
                    {
                        changeSkillStr = skillSlug;
                    }
                }
                else
                {
                    changeSkillStr = skillSlug;
                }
            }
        }

        return changeSkillStr;

    }


    /// <summary>
    /// Rebinds a component to a cell: it refreshes the _objToCo entry, renames the object, sets row
    /// and col, applies color and skill, and caches the color. rowToshift is non-zero only for
    /// refills, where setColor receives _maxRow − rowToshift + 2. Refilling row index 0 passes
    /// rowToshift 1, giving 9; row index 2 passes 3, giving 7.
    /// </summary>
    private void setDataToShift(
      LAPDiamond diamondCO,
      int row,
      int col,
      string color,
      string skillSlug,
      int rowToshift = 0
    )
    {
        _objToCo[diamondCO.gameObject] = diamondCO;
        diamondCO.name = "Row " + row + "_ Col " + col;
        diamondCO.row = row;
        diamondCO.col = col;

        int rowY = 0;

        if (rowToshift != 0)
        {
            rowY = _maxRow - rowToshift + 2;
        }

        diamondCO.setColor(color, skillSlug, rowY);
        setColorDic(color, diamondCO);
    }

    /// <summary>
    /// Empty strings mean random: an empty color becomes randomColor() and an empty skill becomes
    /// randomSkill(). Passing a gem's current skill therefore keeps it only when that skill is not
    /// empty.
    /// </summary>
    private void changeColorDiamond(
        LAPDiamond diamondCO, int row, int col, string color = "", string skillSlug = "")
    {
        //set random
        if (color == string.Empty)
        {
            color = randomColor();
        }

        if (skillSlug == string.Empty)
        {
            skillSlug = randomSkill();
        }

        setDataToShift(diamondCO, row, col, color, skillSlug);
    }

    /// <summary>
    /// Runs 0.2 s after the bar empties. CancelInvoke with no argument stops every pending Invoke
    /// on this component, including the repeating checkGemForChange, the hint search and the combo
    /// timer, so clearComboTime is called directly to close the combo state.
    /// </summary>
    private void timeOut()
    {
        CancelInvoke();
        clearComboTime();
        _pauseBT.disableMouse();
        Singleton<LAPSoundController>.instance.changeToPlayNormalBGM();
        _isLvUp = Singleton<LAPPlayerInfo>.instance.addExp();
        // Banked bonus seconds are rounded to whole seconds before being added to the play-time
        // total. Mathf.Round sends halves to the even number, so 4.5 becomes 4 and 5.5 becomes 6.
        Singleton<LAPPlayerInfo>.instance.timeCountPlay += (int)Mathf.Round(_bonusForAddResultTime);
        _timeIcon.Stop();
        _comboIcon.Stop();

        Debug.Log("[score]: " + Singleton<LAPPlayerInfo>.instance.score + " ; [highScore]: " + Singleton<LAPPlayerInfo>.instance.highScore);

        if (_particleCoHintList.Count > 0)
        {
            removeParticleHint();
        }

        _isHighScore = Singleton<LAPPlayerInfo>.instance.isHighScore();

        Invoke("invokeShowResult", 2f);

        Singleton<LAPPlayerInfo>.instance.sendScore();
    }

 //result enable params
    private LAPResultScreenControl _resultScreenControl;
	/// <summary>
	/// Picks one popup: level-up first, then high score, then the plain result. The chosen group is
	/// shown disabled, and hideAds at the end enables the same group, chosen by the same two flags.
	/// </summary>
	private void invokeShowResult()
    {
        _adsObj.SetActive(true);

        Singleton<Ads>.instance.setLoadingShowAds(false);
        _enable = false;
        _resultScreenControl.gameObject.SetActive(true);


        _resultScreenControl.findSetObj();
        _resultScreenControl.setSprFnt();
        if (_isLvUp)
        {
            _resultScreenControl.showHideLvUpSetGroup(true);
            _resultScreenControl.enableDisableLvUp(false);
        }
        else if (_isHighScore)
        {
            _resultScreenControl.showHideHighScoreSetGroup(true);
            _resultScreenControl.enableDisableHighScore(false);
        }
        else
        {
            _resultScreenControl.disablePopup();
        }

        hideAds();
    }

    /// <summary>
    /// It must see the same _isLvUp and _isHighScore values as invokeShowResult in order to enable
    /// the group that was shown.
    /// </summary>
    public void hideAds()
    {
        _adsObj.SetActive(false);

        if (_isLvUp)
        {
            _resultScreenControl.enableDisableLvUp(true);
        }
        else if (_isHighScore)
        {
            _resultScreenControl.enableDisableHighScore(true);
        }
        else
        {
            _resultScreenControl.enablePopup();
        }
    }

    private LAPPusePopup _pauseSetG;
	private LAPSimpleBt _pauseBT;

    /// <summary>
    /// Input, icons and the combo bar stop at once because _enable goes false; findGemThree just
    /// reschedules itself and Update returns early, so a tap's step pipeline waits where it is.
    /// Scaled time keeps running for 0.7 s until stopTimeScale sets timeScale to 0.
    /// </summary>
    public void pauseGame()
    {
        _enable = false;
        Singleton<LAPSoundController>.instance.pauseHurryUpSound(true);
        _comboIcon.Pause();
        _timeIcon.Pause();
        _pauseBT.disableMouse();
        disableAllGem(true, false);

        _pauseSetG.gameObject.SetActive(true);
        _pauseSetG.findSetObj();
        Invoke("stopTimeScale", .7f);
    }

    private void stopTimeScale()
    {
        Time.timeScale = 0;
    }

    /// <summary>
    /// Cancels the pending stopTimeScale first. Otherwise, resuming within 0.7 s of pausing would
    /// let the late call freeze time again after play had resumed.
    /// </summary>
    public void unpuseGame()
    {
        if (IsInvoking("stopTimeScale"))
        {
            CancelInvoke("stopTimeScale");
        }

        invokeHideUnPauseGameG();
    }

    private void invokeHideUnPauseGameG()
    {
        _enable = true;
        Singleton<LAPSoundController>.instance.pauseHurryUpSound(false);
        _comboIcon.Resume();
        _timeIcon.Resume();
        _pauseSetG.gameObject.SetActive(false);
        _pauseBT.enableMouse();
        enableAllGem(true);

        Time.timeScale = 1f;
    }



    private Button[] _btArr;

    /// <summary>
    /// isEnabled also forces each Button component on after its mouse input is disabled. Time-out
    /// passes true; pause and the ready prompt pass false.
    /// </summary>
    private void disableAllGem(bool isStopAnim = false, bool isEnabled = false)
    {
        if (_btArr.Length > 0)
            foreach (Button bt in _btArr)
            {
                bt.isStopAnim = isStopAnim;
                bt.disableMouse();
                if (isEnabled)
                {
                    bt.enabled = true;
                }
            }

    }


    private void enableAllGem(bool isStopAnim = false)
    {
        if (_btArr.Length > 0)
            foreach (Button bt in _btArr)
            {
                bt.isStopAnim = isStopAnim;
                bt.enableMouse();
            }
    }

    /// <summary>
    /// Acts only on objects already cached in _objToCo; any other object is ignored.
    /// </summary>
    private void disableGem(GameObject obj)
    {
        if (_objToCo.ContainsKey(obj))
        {
            _objToCo[obj].disableMouse();
        }
    }

    private void enableGem(GameObject obj)
    {
        if (_objToCo.ContainsKey(obj))
        {
            _objToCo[obj].enableMouse();
        }
    }

    private int _upgradeComboTime;

    private LAPComboController _comboController;

	private float _spawnPosY;

    private float _bonus;
    private float _bonusForAddResultTime;

    public float bonusForAddResultTime
    {
        get { return _bonusForAddResultTime; }
    }

    private bool _isGameOver;

    private RaycastHit hit;
    private Ray ray;

    /// <summary>
    /// Points on the combo bar, from 0 up to _maxCombo; reaching _maxCombo starts combo time.
    /// </summary>
    private int _countCombo;
    private int _maxCombo;
    /// <summary>
    /// Length of combo time in seconds. It starts at 9, comboTime switches it to _upgradeComboTime
    /// when the combo skill applies, and clearComboTime sets it to _maxCombo after each combo time
    /// ends.
    /// </summary>
    private int _comboTime;

    //UI data
    private UIComboBar _uiComboBar;

    //check is comboTime
    private bool _isComboTime;

    //add minus countCombo
    private static readonly int MULT_COMBO = 1;

    //for hide ads
    private GameObject _adsObj;

    private exSpriteAnimation _comboIcon;
    private exSpriteAnimation _timeIcon;

    private ComboFnt _comboFnt;


    private bool _isplayHurrySound;

    private int _randomNo;

    private List<GameObject> _gameObjList = new List<GameObject>();


    private HashSet<int> _colList = new HashSet<int>();

    private Dictionary<int, HashSet<int>> _colToListRowDic = new Dictionary<int, HashSet<int>>();

    //check level up 
    private bool _isLvUp;
    private bool _isHighScore;

    /// <summary>
    /// Frame-stepped pipeline that runs after a tap; 0 means idle. Wait ranges count up once per
    /// enabled Update: 1–3 before STEP_COMBO, 5–6 before STEP_BOMBAGAIN, 8–17 before
    /// STEP_BOMBUPGRADECOMBO, 19 before STEP_SHIFT and 21–25 before STEP_SORTCOLORSKILL. Action
    /// steps do not count up; the method each one calls chooses the next step. END_STEP counts up
    /// to AFTER_END_TO_ENABLE, and on that frame the step returns to 0.
    /// </summary>
    private int _currentCheckStep = 0;

    public int currentCheckStep
    {
        get { return _currentCheckStep; }
    }

    /// <summary>
    /// Directions for doCheckToDelete's skipCheck. Each recursive call passes the side it came
    /// from, so the child does not test its parent cell again; 0 means all four sides are tested.
    /// </summary>
    private static readonly int TOP = 1;
    private static readonly int BOTTOM = 2;
    private static readonly int LEFT = 3;
    private static readonly int RIGHT = 4;

    private static readonly int STEP_WAITCOMBO = 1;
    private static readonly int STEP_COMBO = 4;

    private static readonly int STEP_WAITBOMBAGAIN = 5;
    private static readonly int STEP_BOMBAGAIN = 7;

    private static readonly int STEP_WIATBOMBUPGRADECOMBO = 8;
    private static readonly int STEP_BOMBUPGRADECOMBO = 18;

    private static readonly int STEP_WAITSHIFT = 19;
    private static readonly int STEP_SHIFT = 20;

    private static readonly int STEP_WAITSORTCOLORSKILL = 21;
    private static readonly int STEP_SORTCOLORSKILL = 26;

    private static readonly int END_STEP = 27;

    private static readonly int AFTER_END_TO_ENABLE = 28;

    /// <summary>
    /// Delete lists waiting for the combo-time blast. The list a tap queues is the same object as
    /// _gemCoToDeleteList, so whatever the blast merges into it also reaches the later shift.
    /// </summary>
    private List<List<LAPDiamond>> _toCheckComboQ = new List<List<LAPDiamond>>();

    /// <summary>
    /// Set once a queued UFO has fired in the current pass. While it is set, doStepBombSkill leaves
    /// the choice of step to doStepBombAgainAfterCombo, which runs before it in the same Update.
    /// Cleared when the pass ends.
    /// </summary>
    private bool _hasBombAgainQ = false;

    private bool _isNotShift;

    /// <summary>
    /// Columns that lost at least one gem, and how many each lost; setupForShift rebuilds both from
    /// _gemCoToDeleteList.
    /// </summary>
    private HashSet<int> _col2FallList = new HashSet<int>();
    private Dictionary<int, int> _colToCountRowDelete = new Dictionary<int, int>();

    //for hint
    private List<ParticleCo> _particleCoHintList = new List<ParticleCo>();
    /// <summary>
    /// Seconds before a scheduled hint search runs.
    /// </summary>
    private int _timeDelayFindGemThree = 2;
    /// <summary>
    /// The hint and pair scans only cover rows below this index, which is rows 4 to 7 of 8.
    /// </summary>
    private int _maxRowCheck = 3;

    /// <summary>
    /// Delay handed to particles, which receive this value plus one. A tap sets it to 1 and the
    /// combo and upgrade blasts set it to 2. It rises by one on each bomb-again pass and when a
    /// combo blast leads into one, so later waves get larger delays.
    /// </summary>
    private int _particleDelay = 1;

    /// <summary>
    /// Logs a warning and returns null for a row or column past the grid's size.
    /// </summary>
    private ParticleCo getParticleInList(int row, int col)
    {
        if (_particleList.Count > row)
        {
            if (_particleList[row].Count > col)
            {
                return _particleList[row][col];
            }
            else
            {
                Debug.LogWarning("_particle[row] out of range Col");
            }
        }
        else
        {
            Debug.LogWarning("_particle out of range Row");
        }

        return null;
    }

    /// <summary>
    /// Runs the step pipeline and then the countdown, once per frame while enabled.
    /// </summary>
    private void Update()
    {
        if (!enable)
        {
            return;
        }

        //control invoke
        if (_currentCheckStep == 0)
        {
            //do nothing
        }
        else if (_currentCheckStep >= END_STEP && _currentCheckStep < AFTER_END_TO_ENABLE)
        {
            // END_STEP lasts a single frame; disableForCheck still reads true during it.
            _currentCheckStep++;
        }
        else if (_currentCheckStep == AFTER_END_TO_ENABLE)
        {
            // Back to idle: tap checks are allowed again, the particle sound list is reset and a
            // new hint search is scheduled.
            _disableForCheck = false;
            _currentCheckStep = 0;
            Singleton<LAPSoundController>.instance.resetParticleSoundList();
            startfindHint();
        }
        else if (
          inWaitComboStep() ||
          inWaitShiftStep() ||
          inWaitBombAgainStep() ||
          inWaitBombUpgradeCombo() ||
          inWaitSortColorStep()
            )
        {
            // One frame of waiting; the step reaches its action value after as many enabled frames
            // as its wait range is long.
            _currentCheckStep++;
        }
        else if (
            _currentCheckStep == STEP_COMBO
           )
        {
            _particleDelay = 2;
            // Only the oldest queued list is handled; doStepCheckComboForList removes it from the
            // queue.
            List<LAPDiamond> tgList = _toCheckComboQ[0];
            doStepCheckComboForList(tgList);
        }
        else if (
            _currentCheckStep == STEP_SHIFT
        )
        {
            doStepShiftGem();
        }
        //STEP_BOMBAGAIN
        else if (
            _currentCheckStep == STEP_BOMBAGAIN
            )
        {
            // Both branches can run in the same frame. doStepBombAgainAfterCombo runs first and
            // sets _hasBombAgainQ, which stops doStepBombSkill from overriding the step it chose.
            _particleDelay++;
            if (_bombAgainQ.Count > 0)
            {
                LAPDiamond diamondCO = _bombAgainQ[0];
                doStepBombAgainAfterCombo(diamondCO);
            }

            if (_bombSkillList.Count > 0)
            {
                doStepBombSkill();
            }
        }
        //STEP_BOMBUPGRADECOMBO
        else if (_currentCheckStep == STEP_BOMBUPGRADECOMBO)
        {
            _particleDelay = 2;
            doStepUpgradeBombCombo(_gemCoForUpgardeUFOList);
        }
        else if (_currentCheckStep == STEP_SORTCOLORSKILL)
        {
            doStepSortColor();
        }

        if ((_uiProgressBar) && !_isGameOver)
        {
            // Banked bonus is subtracted, so plusTime in effect moves the start later. If the
            // bonus would push elapsed time below 0, the excess is cut from _bonus. Example:
            // started at 0, at Time.time 10 with a bonus of 15 the value is −5, so _bonus becomes
            // 10 and elapsed time 0. Time cannot be banked beyond a full bar.
            _difTime = Time.time - _startTime - _bonus;

            if (_difTime < 0f)
            {
                _bonus = _difTime + _bonus;
                _difTime = 0;
            }

            _uiProgressBar.progress =
                _uiProgressBar.maxProgress - _difTime;

            // The hurry-up sound starts once elapsed time passes 55 s, and stops if bonus time
            // brings it back to 55 or less.
            if (_difTime > 55)
            {
                if (!_isplayHurrySound)
                {
                    Singleton<LAPSoundController>.instance.playHurryUpSound();
                    _isplayHurrySound = true;
                }
            }
            else if (_isplayHurrySound)
            {
                Singleton<LAPSoundController>.instance.stopHurryUpSound();
                _isplayHurrySound = false;
            }

            // _isGameOver is set at once so this block runs only once; input is shut off and
            // timeOut follows 0.2 s later.
            if (_difTime >= _uiProgressBar.maxProgress)
            {
                _isGameOver = true;
                disableAllGem(true, true);
                Invoke("timeOut", .2f);
            }
        }
    }

    /// <summary>
    /// Recursive flood fill over the four orthogonal neighbors that have the same color string,
    /// adding each gem to tgList once; tgList.Contains serves as the visited check. With justCheck
    /// false and the player owning a bomb or sort-color skill, neighbors carrying those skills are
    /// queued as they are reached; the starting gem's own skill is left to the caller. Example: a
    /// red tap at (4,2) with reds at (3,2) and (4,3) returns those three.
    /// </summary>
    private void doCheckToDelete(List<LAPDiamond> tgList, LAPDiamond diamondCO, bool justCheck = false, int skipCheck = 0)
    {
        if (tgList == null)
        {
            Debug.LogError("tgList is null in doCheckToDelete");
            return;
        }

        if (diamondCO == null)
        {
            Debug.LogError("diamondCO is null in doCheckToDelete");
            return;
        }

        sumProcessTime += 5;

        int _row = diamondCO.row;
        int _col = diamondCO.col;
        string _color = diamondCO.color;

        // Adding the gem before visiting its neighbors marks it as visited, so a neighbor reached
        // later cannot recurse back into it.
        if (!tgList.Contains(diamondCO))
        {
            tgList.Add(diamondCO);
        }

        //top
        if (_row > 0 && skipCheck != TOP)
        {
            // Row − 1 is the cell above on screen, because y falls as the row index grows (y =
            // spawn y − row·gap).
            LAPDiamond gemCO = _gemCoList[_row - 1][_col];
            if (gemCO != null && gemCO.color == _color && !tgList.Contains(gemCO))
            {
                //for addskill
                if (Singleton<LAPPlayerInfo>.instance.checkHasBombOrSortColorSkill()
                   && gemCO.skillSlug != string.Empty && !justCheck)
                {
                    if (gemCO.skillSlug == LAPPlayerInfo.BOMBSKILL)
                    {
                        addBombSkillList(gemCO);
                    }
                    else if (gemCO.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
                    {
                        addColorSkillList(gemCO);
                    }
                }

                doCheckToDelete(tgList, gemCO, justCheck, BOTTOM);
            }
        }

        //bottom
        if (_row < _maxRow - 1 && skipCheck != BOTTOM)
        {
            // Row + 1 is the cell below; the call passes TOP so that child does not check back up
            // here.
            LAPDiamond gemCO = _gemCoList[_row + 1][_col];
            if (gemCO != null && gemCO.color == _color && !tgList.Contains(gemCO))
            {
                //for addskill
                if (Singleton<LAPPlayerInfo>.instance.checkHasBombOrSortColorSkill()
                   && gemCO.skillSlug != string.Empty && !justCheck)
                {
                    if (gemCO.skillSlug == LAPPlayerInfo.BOMBSKILL)
                    {
                        addBombSkillList(gemCO);
                    }
                    else if (gemCO.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
                    {
                        addColorSkillList(gemCO);
                    }
                }

                doCheckToDelete(tgList, gemCO, justCheck, TOP);
            }
        }

        //left
        if (_col > 0 && skipCheck != LEFT)
        {
            LAPDiamond gemCO = _gemCoList[_row][_col - 1];

            if (gemCO != null && gemCO.color == _color && !tgList.Contains(gemCO))
            {
                //for addskill
                if (Singleton<LAPPlayerInfo>.instance.checkHasBombOrSortColorSkill()
                   && gemCO.skillSlug != string.Empty && !justCheck)
                {
                    if (gemCO.skillSlug == LAPPlayerInfo.BOMBSKILL)
                    {
                        addBombSkillList(gemCO);
                    }
                    else if (gemCO.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
                    {
                        addColorSkillList(gemCO);
                    }
                }

                doCheckToDelete(tgList, gemCO, justCheck, RIGHT);
            }
        }

        //right
        if (_col < _maxCol - 1 && skipCheck != RIGHT)
        {
            LAPDiamond gemCO = _gemCoList[_row][_col + 1];
            if (gemCO != null && gemCO.color == _color && !tgList.Contains(gemCO))
            {
                //for addskill
                if (Singleton<LAPPlayerInfo>.instance.checkHasBombOrSortColorSkill()
                   && gemCO.skillSlug != string.Empty && !justCheck)
                {
                    if (gemCO.skillSlug == LAPPlayerInfo.BOMBSKILL)
                    {
                        addBombSkillList(gemCO);
                    }
                    else if (gemCO.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
                    {
                        addColorSkillList(gemCO);
                    }
                }

                doCheckToDelete(tgList, gemCO, justCheck, LEFT);
            }
        }
    }

    //for SkillList
    private List<LAPDiamond> _bombSkillList = new List<LAPDiamond>();
    /// <summary>
    /// One color per triggered sort-color gem, with repeated colors kept; doStepSortColor paints
    /// one line per entry.
    /// </summary>
    private List<string> _colorSkillList = new List<string>();

    /// <summary>
    /// When _isHasBombSkill is set, addAroundToList also widens a bomb-skill gem's blast; both
    /// flags are cleared when the pass ends.
    /// </summary>
    private bool _isHasBombSkill;
    private bool _isHasColorSkill;

    private string _cacheSkillSlug;

    /// <summary>
    /// Refuses gems that are already being destroyed or have already fired, so a bomb gem cannot be
    /// queued again by its own blast.
    /// </summary>
    public void addBombSkillList(LAPDiamond gemCo)
    {
        if (!_bombSkillList.Contains(gemCo)
           && !gemCo.isOnDestroy && !gemCo.isDoBombSkill)
        {
            _bombSkillList.Add(gemCo);
            _isHasBombSkill = true;
        }
    }

    /// <summary>
    /// isDoColorSkill marks the gem as used, so each sort-color gem adds its color only once,
    /// however many checks reach it.
    /// </summary>
    public void addColorSkillList(LAPDiamond gemCo)
    {
        if (!gemCo.isDoColorSkill && !gemCo.isOnDestroy)
        {
            _colorSkillList.Add(gemCo.color);
            gemCo.isDoColorSkill = true;
            _isHasColorSkill = true;
        }
    }

    /// <summary>
    /// Entry point for a tap. It collects the group, rejects misses, removes the group, may turn
    /// the tapped gem into a UFO and advances the combo bar. It then starts the step pipeline at
    /// the step that fits: the combo blast during combo time, bomb-again when UFOs or bomb skills
    /// were triggered, otherwise the shift.
    /// </summary>
    public void doCheckToDeleteToCurrentList(LAPDiamond diamondCO)
    {
        _particleDelay = 1;

        // A new list rather than Clear, so a list already queued in _toCheckComboQ is not emptied.
        _gemCoToDeleteList = new List<LAPDiamond>();

        _gemCoForUpgardeUFOList.Clear();
        _bombSkillList.Clear();
        _colorSkillList.Clear();

        _isHasBombSkill = false;
        _isHasColorSkill = false;


        sumProcessTime = 0;
        // A tapped UFO is resolved by LAPSkillControl, which fills the list in place of the color
        // flood fill.
        if (diamondCO.isUFOColor)
        {
            Singleton<LAPSkillControl>.instance.doCheckToDeleteByUFO(_gemCoToDeleteList, diamondCO);
        }
        else
        {
            doCheckToDelete(_gemCoToDeleteList, diamondCO);
        }

        //ミス
        if (_gemCoToDeleteList.Count < 3 && !diamondCO.isUFOColor)
        {
            // Fewer than three gems is a miss: nothing is removed, the combo bar loses a point,
            // and the step jumps to AFTER_END_TO_ENABLE so the next enabled Update returns to idle
            // and restarts the hint search. UFO taps never miss.
            diamondCO.playMissAnim();
            Singleton<LAPSoundController>.instance.playSound(diamondCO.color);
            minusCombo();
            _currentCheckStep = AFTER_END_TO_ENABLE;
            return;
        }

        // A hit clears any hint on show and cancels a pending search; the end of the pipeline
        // schedules a new search.
        if (_particleCoHintList.Count > 0)
        {
            removeParticleHint();
        }

        if (IsInvoking("findGemThree"))
        {
            CancelInvoke("findGemThree");
        }



        Singleton<LAPPlayerInfo>.instance.bonusCombo++;
        Singleton<LAPPlayerInfo>.instance.checkMaxCombo();

        _comboFnt.showCombo(
          _spawnObj.transform.position.x + diamondCO.col * _gap,
          _spawnObj.transform.position.y - diamondCO.row * _gap,
          Singleton<LAPPlayerInfo>.instance.bonusCombo
          );

        // The tapped gem's own skill is queued here, because doCheckToDelete only queues the
        // skills of the neighbors it reaches.
        if (diamondCO.skillSlug != string.Empty)
        {
            if (diamondCO.skillSlug == LAPPlayerInfo.BOMBSKILL)
            {
                addBombSkillList(diamondCO);
            }
            else if (diamondCO.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
            {
                addColorSkillList(diamondCO);
            }
        }

        if (!diamondCO.isUFOColor)
        {
            if (diamondCO.skillSlug == LAPPlayerInfo.BOMBSKILL)
            {
                Singleton<LAPSoundController>.instance.playSound(BOMB, true);
            }
            else
            {
                Singleton<LAPSoundController>.instance.playSound(diamondCO.color, true);
            }
            // The slug is saved before checkForChangeToUFO, and the bomb check below reads the
            // saved value rather than the gem after conversion.
            _cacheSkillSlug = diamondCO.skillSlug;

            checkForChangeToUFO(diamondCO);
            if (diamondCO.isChangeToUFO)
            {
                // A converted gem stays on the board as the new UFO, so it leaves the delete list
                // and the shift does not count its cell.
                _gemCoToDeleteList.Remove(diamondCO);
                if (_cacheSkillSlug == LAPPlayerInfo.BOMBSKILL)
                {
                    callParticle(diamondCO.row, diamondCO.col, ParticleCo.BOMPARTICLE, true);
                }
            }
        }

        // Writes the number of removed gems to LAPPlayerInfo.score; most later blasts make the
        // same assignment with their own count.
        Singleton<LAPPlayerInfo>.instance.score = _gemCoToDeleteList.Count;

        //destroy and run animation
        _col2FallList = new HashSet<int>();
        _colToCountRowDelete = new Dictionary<int, int>();
        _colToListRowDic = new Dictionary<int, HashSet<int>>();

        destroyCurrentList(_gemCoToDeleteList);


        // checkCombo runs after removal, so this hit can be the one that starts combo time, and
        // the isComboTime check below already sees it.
        checkCombo();
        Singleton<LAPSoundController>.instance.playSoundCombo(_countCombo, _maxCombo);

        if (isComboTime)
        {
            // Only an existing UFO tapped during combo time skips the combo blast. A normal tap,
            // including one that has just turned into a UFO, queues its list for STEP_COMBO.
            if (diamondCO.isUFOColor && !diamondCO.isChangeToUFO)
            {
                if (_bombAgainQ.Count > 0  || _bombSkillList.Count > 0)
                {
                    _currentCheckStep = STEP_WAITBOMBAGAIN;
                }
                else if (!inWaitShiftStep())
                {
                    // The guard keeps a wait that is already counting toward STEP_SHIFT from being
                    // restarted.
                    _currentCheckStep = STEP_WAITSHIFT;
                }
            }
            else
            {
                _toCheckComboQ.Add(_gemCoToDeleteList);
                _currentCheckStep = STEP_WAITCOMBO;
            }
        }
        else
        {
            if (_bombAgainQ.Count > 0 || _bombSkillList.Count > 0)
            {
                _currentCheckStep = STEP_WAITBOMBAGAIN;
            }
            else if (!inWaitShiftStep())
            {
                _currentCheckStep = STEP_WAITSHIFT;
            }
        }
    }

    /// <summary>
    /// The gem converted by the last tap. Until doStepShiftGem clears its isChangeToUFO after the
    /// refill, blasts skip it and doStepBombSkill leaves it out of its own blast.
    /// </summary>
    private LAPDiamond _diamondCoIsChangeToUFO;

    //set level of UFO to CountCombo
    private void checkForChangeToUFO(LAPDiamond diamondCO)
    {
        // The count includes the tapped gem: 3 or 4 gems change nothing, 5 make a line UFO, 6 a
        // bomb UFO, and 7 or more a color UFO.
        if (_gemCoToDeleteList.Count == 5)
        {
            diamondCO.changeToUFO(BOMBLINE);
            _diamondCoIsChangeToUFO = diamondCO;
        }
        else if (_gemCoToDeleteList.Count == 6)
        {
            diamondCO.changeToUFO(BOMB);
            _diamondCoIsChangeToUFO = diamondCO;
        }
        else if (_gemCoToDeleteList.Count >= 7)
        {
            diamondCO.changeToUFO(BOMBCOLOR);
            _diamondCoIsChangeToUFO = diamondCO;
        }
    }


    /// <summary>
    /// With isCheckContain true, entries already present are skipped through a linear Contains, so
    /// the cost grows with the product of the two sizes.
    /// </summary>
    private void mergeListToList(List<LAPDiamond> tgList, List<LAPDiamond> tgList2, bool isCheckContain = true)
    {
        if (isCheckContain)
        {
            foreach (LAPDiamond diamondCO in tgList2)
            {
                if (!tgList.Contains(diamondCO))
                {
                    tgList.Add(diamondCO);
                }
            }
        }
        else
        {
            foreach (LAPDiamond diamondCO in tgList2)
            {
                tgList.Add(diamondCO);
            }
        }
    }

    /// <summary>
    /// HashSet counterpart of mergeListToList, with the same duplicate rule.
    /// </summary>
    private void addAllHeshSetToList(List<LAPDiamond> tgList, HashSet<LAPDiamond> hsList, bool isCheckContain = true)
    {
        if (isCheckContain)
        {
            foreach (LAPDiamond diamondCO in hsList)
            {
                if (!tgList.Contains(diamondCO))
                {
                    tgList.Add(diamondCO);
                }
            }
        }
        else
        {
            foreach (LAPDiamond diamondCO in hsList)
            {
                tgList.Add(diamondCO);
            }
        }
    }

    //control for wait step
    private bool inWaitShiftStep()
    {
        return _currentCheckStep >= STEP_WAITSHIFT && _currentCheckStep < STEP_SHIFT;
    }

    private bool inWaitBombAgainStep()
    {
        return _currentCheckStep >= STEP_WAITBOMBAGAIN && _currentCheckStep < STEP_BOMBAGAIN;
    }

    //wait moving to destroy
    private bool inWaitComboStep()
    {
        // Three enabled frames: steps 1, 2 and 3.
        return _currentCheckStep >= STEP_WAITCOMBO && _currentCheckStep < STEP_COMBO;
    }

    //wait upgrade
    private bool inWaitBombUpgradeCombo()
    {
        // Ten enabled frames: steps 8 to 17.
        return _currentCheckStep >= STEP_WIATBOMBUPGRADECOMBO && _currentCheckStep < STEP_BOMBUPGRADECOMBO;
    }

    private bool inWaitSortColorStep()
    {
        return _currentCheckStep >= STEP_WAITSORTCOLORSKILL && _currentCheckStep < STEP_SORTCOLORSKILL;
    }

    /// <summary>
    /// Counts removed cells per column from the delete list, and uses the row sets to ignore
    /// repeated entries for the same cell. Example: deletions at (5,2), (6,2), (6,2) and (3,4) give
    /// column 2 a count of 2 and column 4 a count of 1.
    /// </summary>
    private void setupForShift(List<LAPDiamond> tgList)
    {

        _col2FallList = new HashSet<int>();
        _colToCountRowDelete = new Dictionary<int, int>();
        _colToListRowDic = new Dictionary<int, HashSet<int>>();

        foreach (LAPDiamond changeCO in tgList)
        {
            // A bomb UFO held back for its upgrade blast stays on the board: its cell is not empty.
            if (_gemCoForUpgardeUFOList.Contains(changeCO))
                continue;

            _col2FallList.Add(changeCO.col);

            if (_colToCountRowDelete.ContainsKey(changeCO.col)
               && _colToCountRowDelete[changeCO.col] <= _maxRow)
            {
                if (_colToListRowDic[changeCO.col].Contains(changeCO.row))
                {
                    continue;
                }

                _colToCountRowDelete[changeCO.col]++;
                _colToListRowDic[changeCO.col].Add(changeCO.row);
            }
            else
            {
                _colToCountRowDelete[changeCO.col] = 1;
                _colToListRowDic[changeCO.col] = new HashSet<int>();
                _colToListRowDic[changeCO.col].Add(changeCO.row);
            }
        }
    }


    /// <summary>
    /// For each gem it plays particles and sounds: UFO types get their own effect, plain gems a
    /// normal or warp effect, and bomb-skill gems a bomb effect. Time-skill gems add their time,
    /// then removeGem runs. At upgradeUFO 2 or above 3, a bomb UFO hit for the first time is held
    /// in _gemCoForUpgardeUFOList instead of being removed, so it can blast again at
    /// STEP_BOMBUPGRADECOMBO.
    /// </summary>
    private void destroyCurrentList(List<LAPDiamond> tgList)
    {
        Singleton<LAPSoundController>.instance.resetSoundSlugList();
        foreach (LAPDiamond change in tgList)
        {
            if (SHOW_PARTICLE)
            {
                if (change.isUFOColor)
                {
                    Singleton<LAPSoundController>.instance.playSound(change.color, true);

                    if (change.color == BOMB)
                    {
                        callParticleUFO(change.color,
                            change.row, change.col, ParticleCo.BOMPARTICLE);
                    }
                    else if (change.color == BOMBLINE)
                    {
                        callParticleUFO(change.color,
                            change.row, change.col, ParticleCo.BOMBLINEPARTICLE);
                    }
                    else if (change.color == BOMBCOLOR)
                    {
                        callParticleUFO(change.color,
                            change.row, change.col, string.Empty);
                    }
                }
                else
                {
                    //for sound
                    if (change.skillSlug == LAPPlayerInfo.BOMBSKILL)
                    {
                        Singleton<LAPSoundController>.instance.playSound(BOMB, true);
                    }

                    // Colors listed in LAPSkillControl.bombColorStrList get the warp effect in
                    // that color instead of the normal one.
                    if (Singleton<LAPSkillControl>.instance.bombColorStrList.Contains(change.color))
                    {
                        callParticle(change.row, change.col, ParticleCo.WARPPARTICLE,
                           change.skillSlug == LAPPlayerInfo.BOMBSKILL, change.color);
                    }
                    else
                    {
                        callParticle(change.row, change.col, ParticleCo.NORMALPARTICLE,
                           change.skillSlug == LAPPlayerInfo.BOMBSKILL);
                    }
                }
            }

            if (change.skillSlug == LAPPlayerInfo.TIMESKILL)
            {
                plusTime(Singleton<LAPPlayerInfo>.instance.getResultFromSkillSlug(change.skillSlug));
            }

            if (Singleton<LAPPlayerInfo>.instance.upgradeUFO == 2
               || Singleton<LAPPlayerInfo>.instance.upgradeUFO > 3)
            {
                if (change.color == BOMB)
                {
                    if (!change.isDoBombUpgrade && !_gemCoForUpgardeUFOList.Contains(change))
                    {
                        // isDoBombUpgrade makes this hold a one-time event: once the upgrade blast
                        // has emptied the hold list, the next pass removes the gem normally.
                        change.isDoBombUpgrade = true;
                        change.isDoSkill = false;
                        _gemCoForUpgardeUFOList.Add(change);
                        continue;
                    }
                    else if (_gemCoForUpgardeUFOList.Contains(change))
                    {
                        continue;
                    }
                }
            }

            change.removeGem();
        }

        Singleton<LAPSoundController>.instance.resetSoundSlugList();
    }

    /// <summary>
    /// Combo-time blast: each gem in the queued list also takes out its eight neighbors, or 25
    /// cells for a bomb-skill gem above bomb level 2. The victims are removed and merged into the
    /// queued list, which is _gemCoToDeleteList, and the list leaves the queue. Untriggered UFOs
    /// hit here go to _bombAgainQ instead and make the next step STEP_WAITBOMBAGAIN.
    /// </summary>
    private void doStepCheckComboForList(List<LAPDiamond> tgList)
    {
        List<LAPDiamond> mergeList = new List<LAPDiamond>();

        foreach (LAPDiamond changeCo in tgList)
        {
            //for around item
            addAroundToList(mergeList, changeCo);
        }


        Singleton<LAPPlayerInfo>.instance.score = mergeList.Count;

        //check again
        destroyCurrentList(mergeList);

        mergeListToList(tgList, mergeList);
        _toCheckComboQ.Remove(tgList);

        if (_bombAgainQ.Count > 0 || _isHasBombSkill)
        {
            _particleDelay++;
            _currentCheckStep = STEP_WAITBOMBAGAIN;

        }
        else if (!inWaitShiftStep())
        {
            _currentCheckStep = STEP_WAITSHIFT;
        }
    }

    /// <summary>
    /// Adds the gem itself and its 3×3 neighborhood through addGemFromRowColToList, which drops
    /// off-board cells. The 16 outer cells of the 5×5 square are added as well when a bomb skill is
    /// active in this pass, the gem carries it, and the bomb level is above 2.
    /// </summary>
    private void addAroundToList(List<LAPDiamond> tgList, LAPDiamond diamondCO)
    {
        if (!tgList.Contains(diamondCO))
        {
            tgList.Add(diamondCO);
        }

        int row = diamondCO.row;
        int col = diamondCO.col;

        addGemFromRowColToList(tgList, row - 1, col);
        addGemFromRowColToList(tgList, row + 1, col);
        addGemFromRowColToList(tgList, row, col - 1);
        addGemFromRowColToList(tgList, row, col + 1);
        addGemFromRowColToList(tgList, row - 1, col + 1);
        addGemFromRowColToList(tgList, row - 1, col - 1);
        addGemFromRowColToList(tgList, row + 1, col + 1);
        addGemFromRowColToList(tgList, row + 1, col - 1);

        if (_isHasBombSkill
           && diamondCO.skillSlug == LAPPlayerInfo.BOMBSKILL
           && Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(LAPPlayerInfo.BOMBSKILL) > 2)
        {
            addGemFromRowColToList(tgList, row - 2, col, true);
            addGemFromRowColToList(tgList, row + 2, col, true);
            addGemFromRowColToList(tgList, row, col - 2, true);
            addGemFromRowColToList(tgList, row, col + 2, true);
            addGemFromRowColToList(tgList, row - 2, col + 2, true);
            addGemFromRowColToList(tgList, row - 2, col - 2, true);
            addGemFromRowColToList(tgList, row + 2, col + 2, true);
            addGemFromRowColToList(tgList, row + 2, col - 2, true);

            addGemFromRowColToList(tgList, row - 2, col - 1, true);
            addGemFromRowColToList(tgList, row - 2, col + 1, true);
            addGemFromRowColToList(tgList, row - 1, col - 2, true);
            addGemFromRowColToList(tgList, row + 1, col - 2, true);
            addGemFromRowColToList(tgList, row + 2, col - 1, true);
            addGemFromRowColToList(tgList, row + 2, col + 1, true);
            addGemFromRowColToList(tgList, row - 1, col + 2, true);
            addGemFromRowColToList(tgList, row + 1, col + 2, true);
        }
    }

    //combo upgrade
    //for upgrade one combo
    private void doStepUpgradeBombCombo(List<LAPDiamond> diamondList)
    {
        // Starts a fresh delete list holding only the held-back bomb UFOs, then lets
        // LAPSkillControl add each one's blast. A copy is walked because the hold list changes
        // inside the loop.
        _gemCoToDeleteList = new List<LAPDiamond>();

        List<LAPDiamond> cacheDiamondList = new List<LAPDiamond>();
        foreach (LAPDiamond diamond in diamondList)
        {
            _gemCoToDeleteList.Add(diamond);
            cacheDiamondList.Add(diamond);
        }

        foreach (LAPDiamond diamond in cacheDiamondList)
        {
            Singleton<LAPSkillControl>.instance.doCheckToDeleteByUFO(_gemCoToDeleteList, diamond);
            _gemCoForUpgardeUFOList.Remove(diamond);
        }

        // With the hold list empty, destroyCurrentList no longer keeps these UFOs back, since
        // their isDoBombUpgrade is already set.
        _gemCoForUpgardeUFOList.Clear();

        Singleton<LAPPlayerInfo>.instance.score = _gemCoToDeleteList.Count;
        destroyCurrentList(_gemCoToDeleteList);

        // _isCheckShift stops the coming shift from routing back to this step.
        _isCheckShift = true;
        _currentCheckStep = STEP_WAITSHIFT;
    }

    //bomb skill do
    private void doStepBombSkill()
    {
        // Fires every queued bomb-skill gem. Each is marked done, so addBombSkillList will not
        // queue it again, and its neighborhood goes into one merged list. Bomb gems reached by
        // these blasts join _bombSkillList, which is why a snapshot is walked and why the step
        // loops through STEP_WAITBOMBAGAIN while the list is non-empty.
        List<LAPDiamond> mergeList = new List<LAPDiamond>();
        List<LAPDiamond> currentList = new List<LAPDiamond>();
        foreach (LAPDiamond bombCO in _bombSkillList)
        {
            currentList.Add(bombCO);
        }

        foreach (LAPDiamond bombCO in currentList)
        {
            bombCO.isDoBombSkill = true;
            addAroundToList(mergeList, bombCO);
            //remove if change to skill
            if (bombCO.isChangeToUFO)
            {
                // The gem converted by this tap stays in place as a UFO, so it is kept out of its
                // own blast.
                mergeList.Remove(bombCO);
            }
            _bombSkillList.Remove(bombCO);
        }


        Singleton<LAPPlayerInfo>.instance.score = mergeList.Count;

        //check again
        destroyCurrentList(mergeList);

        mergeListToList(_gemCoToDeleteList, mergeList);


        // Leaves the step alone once a queued UFO has fired in this pass, because
        // doStepBombAgainAfterCombo chooses the step then.
        if (!_hasBombAgainQ)
        {
            if (_bombSkillList.Count > 0 || _bombAgainQ.Count > 0)
            {
                _currentCheckStep = STEP_WAITBOMBAGAIN;
            }
            else
            {
                _currentCheckStep = STEP_WAITSHIFT;
            }
        }
    }

    //do check only once when combo complete
    //use when bombAgain not go to comboStep
    private void doStepBombAgainAfterCombo(LAPDiamond diamondCO)
    {
        // Fires one queued UFO. Unless it has already done its skill, LAPSkillControl adds its
        // blast to a list that starts with the UFO. The UFO is then added once more, and
        // everything is removed and merged into _gemCoToDeleteList.
        List<LAPDiamond> mergeList = new List<LAPDiamond>();

        if (!diamondCO.isDoSkill)
        {
            //custom for upgrade UFO color
            mergeList.Add(diamondCO);
            Singleton<LAPSkillControl>.instance.doCheckToDeleteByUFO(mergeList, diamondCO);
            Singleton<LAPPlayerInfo>.instance.score = mergeList.Count;
        }

        mergeList.Add(diamondCO);
        destroyCurrentList(mergeList);

        mergeListToList(_gemCoToDeleteList, mergeList);

        //check size
        int sizeCnt = _bombAgainQ.Count;
        // The queue shrinks by one per pass. While entries remain, the step goes back two wait
        // frames for the next UFO; otherwise the queue is cleared and the shift wait starts.
        _bombAgainQ.Remove(diamondCO);

        _hasBombAgainQ = true;

        if (_bombAgainQ.Count > 0 && sizeCnt != _bombAgainQ.Count)
        {
            _currentCheckStep = STEP_WAITBOMBAGAIN;
        }
        else if (! inWaitShiftStep())
        {
            _bombAgainQ.Clear();
            _currentCheckStep = STEP_WAITSHIFT;
        }
    }

    private void doStepShiftGem()
    {
        if (_isNotShift)
        {
            return;
        }

        // Moves surviving gems down over removed cells, reuses the removed objects as new gems
        // dropping from above, and then picks the next step.
        setupForShift(_gemCoToDeleteList);

        foreach (int _col in _col2FallList)
        {
            // moreRow counts the removed cells met so far while walking a column from the bottom
            // up. Each surviving gem drops by that many rows and swaps places in both grids with
            // the removed gem there, so removed objects bubble to the top. Example: with rows 5
            // and 6 removed, row 4 moves to 6 and row 3 to 5, and so on, leaving removed objects
            // in rows 0 and 1.
            int moreRow = 0;

            for (int _row = maxRow - 1; _row >= 0; _row--)
            {
                if (_gemList.Count > _row && _gemList[_row].Count > _col)
                {
                    LAPDiamond changeCO = _gemCoList[_row][_col];

                    if (changeCO.isOnDestroy)
                    {
                        moreRow++;
                    }
                    else
                    {
                        if (moreRow > 0)
                        {
                            if (changeCO != null)
                                setMoreRowToFall(changeCO, moreRow);

                            LAPDiamond destroyedCO = _gemCoList[_row + moreRow][_col];

                            _gemCoList[_row + moreRow][_col] = changeCO;
                            _gemList[_row + moreRow][_col] = changeCO.gameObject;

                            // The removed object takes over the vacated cell, so the grid lists
                            // never hold a gap during the walk.
                            _gemCoList[_row][_col] = destroyedCO;
                            _gemList[_row][_col] = destroyedCO.gameObject;
                        }
                    }
                }
                else
                {
                    Debug.LogError("_gemList out of range for row:" + _row +
                        "COL:" + _col + " rowCnt:" +
                        _gemList.Count + "colCnt:" + _gemList[_row].Count);
                }
            }
        }

        foreach (int colIndex in _col2FallList)
        {
            // The top maxCount cells of the column now hold the removed objects; each gets a new
            // random color and skill and starts above the spawn line. For maxCount 2, row 1 starts
            // at spawn y + gap and lands at getTargetYForRow(2) = spawn y − gap, and row 0 starts
            // at spawn y + 2·gap and lands at spawn y, so each falls maxCount gaps.
            int maxCount = _colToCountRowDelete[colIndex];

            for (int i_countCheckGem = maxCount; i_countCheckGem > 0; i_countCheckGem--)
            {
                if (_gemCoList.Count <= i_countCheckGem - 1)
                {
                    Debug.LogWarning("no index " + (i_countCheckGem - 1) + " cnt = " + _gemCoList.Count);
                    continue;
                }
                LAPDiamond diamondCO = _gemCoList[i_countCheckGem - 1][colIndex];

                setDataToShift(diamondCO, i_countCheckGem - 1, colIndex, randomColor(), randomSkill(), i_countCheckGem);

                // isOnDestroy is cleared so the reused object counts as a live gem in later
                // checks.
                diamondCO.isOnDestroy = false;

                //move
                float diffY = _spawnPosY + ((maxCount - i_countCheckGem + 1) * _gap);

                diamondCO.moveYTo(diffY);

                float moveY = getTargetYForRow(i_countCheckGem);
                diamondCO.setMoveTargetY(moveY);
                diamondCO.isOnDestroy = false;
            }
        }

        // The UFO made by this tap becomes an ordinary target for blasts again.
        if (_diamondCoIsChangeToUFO != null)
        {
            _diamondCoIsChangeToUFO.isChangeToUFO = false;
            _diamondCoIsChangeToUFO = null;
        }

        resetCheck();

        Singleton<LAPSkillControl>.instance.resetColor();
        Singleton<LAPSkillControl>.instance.resetColRowList();

        // Picks the next step: first the held bomb UFO blast, if upgrades apply and it has not yet
        // run in this pass; then sort-color, if a sort gem fired; otherwise the pass ends with all
        // flags reset.
        if (!_isCheckShift)
        {
            if (Singleton<LAPPlayerInfo>.instance.upgradeUFO == 2
               || Singleton<LAPPlayerInfo>.instance.upgradeUFO > 3)
            {
                if (_gemCoForUpgardeUFOList.Count > 0)
                {
                    _currentCheckStep = STEP_WIATBOMBUPGRADECOMBO;
                    return;
                }
            }
        }

        if (_isHasColorSkill)
        {
            _currentCheckStep = STEP_WAITSORTCOLORSKILL;
            return;
        }

        _isCheckShift = false;
        _isHasBombSkill = false;
        _isHasColorSkill = false;
        //for reset
        _hasBombAgainQ = false;

        _currentCheckStep = END_STEP;
    }


    //sort color 
    private int _randomSortColor;
    private float _resultSortColor;

    /// <summary>
    /// Picks one of four layouts with Random.Range(1, 5), which gives 1 to 4: layouts 1 and 3 paint
    /// columns, 2 and 4 paint rows. The skill's result is how many cells each line gets; for rows,
    /// a result of 8 is cut to the 7 columns. Each color in _colorSkillList paints its own line,
    /// moving one column right for layouts 1 and 3, one row down for 4 and one row up for 2.
    /// </summary>
    private void doStepSortColor()
    {
        _randomSortColor = Random.Range(1, 5);
        _resultSortColor = Singleton<LAPPlayerInfo>.instance.getResultFromSkillSlug(LAPPlayerInfo.SORTCOLORSKILL);

        int indexOtherSide = 0;

        if (_randomSortColor == 2 || _randomSortColor == 4)
        {
            if (_randomSortColor == 2)
            {
                // Random.Range(3, 4) on ints can only return 3, so layout 2 starts at row 3 and
                // works upward; layout 4 starts at row 1, 2 or 3.
                indexOtherSide = Random.Range(3, 4);
            }
            else if (_randomSortColor == 4)
            {
                indexOtherSide = Random.Range(1, 4);
            }

            if (_resultSortColor == 8)
            {
                _resultSortColor = _maxCol;
            }
        }

        foreach (string color in _colorSkillList)
        {
            setColorFromRandomAndReSult(_randomSortColor, color, _resultSortColor, indexOtherSide);
            //controll index of other side
            if (_randomSortColor == 1 || _randomSortColor == 3 || _randomSortColor == 4)
            {
                indexOtherSide++;
            }
            else if (_randomSortColor == 2)
            {
                indexOtherSide--;
            }
        }
        _colorSkillList.Clear();

        _isCheckShift = false;
        _isHasBombSkill = false;
        _isHasColorSkill = false;
        //for reset
        _hasBombAgainQ = false;

        _currentCheckStep = END_STEP;
    }

    /// <summary>
    /// Layout 1 paints the bottom result cells of column indexOther; a result of 3 gives rows 7, 6
    /// and 5. Layouts 2 and 4 paint columns 0 to result−1 of row indexOther. Layout 3 paints rows 3
    /// to result+2 of column indexOther, and cells off the board come back null and are skipped.
    /// UFOs are left unchanged, and each recolored gem is passed its own skill slug.
    /// </summary>
    private void setColorFromRandomAndReSult(int random, string color, float result, int indexOther)
    {
        switch (random)
        {
            //up
            case 1:
                for (int row = _maxRow - 1; row > (_maxRow - result) - 1; row--)
                {
                    LAPDiamond diamondCO = getGemCoList(row, indexOther);
                    if (diamondCO == null)
                    {
                        continue;
                    }

                    if (!diamondCO.isUFOColor)
                    {
                        changeColorDiamond(diamondCO, row, indexOther, color, diamondCO.skillSlug);
                        callParticleSortColor(row, indexOther, ParticleCo.SORTCOLORPARTICLE, color);
                    }

                }
                break;

            //row
            case 2:
            case 4:
                for (int col = 0; col < result; col++)
                {
                    LAPDiamond diamondCO = getGemCoList(indexOther, col);
                    if (diamondCO == null)
                    {
                        continue;
                    }

                    if (!diamondCO.isUFOColor)
                    {
                        changeColorDiamond(diamondCO, indexOther, col, color, diamondCO.skillSlug);
                        callParticleSortColor(indexOther, col, ParticleCo.SORTCOLORPARTICLE, color);
                    }
                }
                break;

            case 3:
                for (int row = 3; row < result + 3; row++)
                {
                    LAPDiamond diamondCO = getGemCoList(row, indexOther);
                    if (diamondCO == null)
                    {
                        continue;
                    }

                    if (!diamondCO.isUFOColor)
                    {
                        changeColorDiamond(diamondCO, row, indexOther, color, diamondCO.skillSlug);
                        callParticleSortColor(row, indexOther, ParticleCo.SORTCOLORPARTICLE, color);
                    }
                }
                break;

            default:
                break;
        }
    }

    //used for addAroundTolist
    public void addGemFromRowColToList(List<LAPDiamond> tgList, int row, int col, bool isCheckBomb = false)
    {
        // Off-board and empty cells add nothing. Otherwise, in order: the gem converted by this
        // tap is skipped; at upgrade levels a held bomb UFO is added as it is; any other UFO that
        // has not done its skill and is not being destroyed goes to _bombAgainQ instead of the
        // list; a plain gem queues its bomb or sort skill and is added.
        if (row < 0 || row > maxRow - 1)
        {
            return;
        }

        if (col < 0 || col > maxCol - 1)
        {
            return;
        }

        LAPDiamond diamondCO = getGemCoList(row, col);
        if (diamondCO != null)
        {
            if (diamondCO.isChangeToUFO)
            {
                return;
            }

            // Under the upgrade levels, a bomb UFO already held back for upgrade is added
            // directly, so destroyCurrentList sees it again and skips it.
            if (Singleton<LAPPlayerInfo>.instance.upgradeUFO == 2
               || Singleton<LAPPlayerInfo>.instance.upgradeUFO > 3)
            {
                if (diamondCO.isUFOColor && diamondCO.isDoBombUpgrade)
                {
                    if (!tgList.Contains(diamondCO))
                    {
                        tgList.Add(diamondCO);
                    }
                    return;
                }
            }

            if (diamondCO.isUFOColor
               && !diamondCO.isDoSkill
               && !diamondCO.isOnDestroy
              )
            {
                addUfoBombAfterComboList(diamondCO);
                return;
            }

            //for addskill
            if (diamondCO.skillSlug != string.Empty)
            {
                if (diamondCO.skillSlug == LAPPlayerInfo.BOMBSKILL)
                {
                    addBombSkillList(diamondCO);
                }
                else if (diamondCO.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
                {
                    addColorSkillList(diamondCO);
                }
            }

            if (!tgList.Contains(diamondCO))
            {
                tgList.Add(diamondCO);
            }
        }
    }

    /// <summary>
    /// Takes a 1-based row: getTargetYForRow(1) is spawn y, the y of row index 0, and
    /// getTargetYForRow(3) is spawn y − 2·gap, the y of row index 2.
    /// </summary>
    public float getTargetYForRow(int row)
    {
        return _spawnPosY - ((row - 1) * _gap);
    }

    /// <summary>
    /// Sends every gem 1000 units below its current position through moveYTo.
    /// </summary>
    public void moveAll()
    {
        for (int _col = 0; _col < _maxCol; _col++)
        {
            for (int _row = maxRow - 1; _row >= 0; _row--)
            {
                _gemCoList[_row][_col].moveYTo(_gemCoList[_row][_col].transform.position.y - 1000);
            }
        }
    }

    /// <summary>
    /// Updates only the component's row, name and fall target; the caller swaps the grid entries.
    /// With a gap of 100, a gem at row 3 falling 2 rows targets spawn y − 500.
    /// </summary>
    public void setMoreRowToFall(LAPDiamond diamondCO, int moreRow)
    {
        int newRow = diamondCO.row + moreRow;

        diamondCO.row = newRow;
        diamondCO.name = "Row " + newRow + "_ Col " + diamondCO.col;

        float moveY = _spawnObj.transform.position.y - (newRow * _gap);
        diamondCO.setMoveTargetY(moveY);
    }

    /// <summary>
    /// A pending search is cancelled before a new one is scheduled, so at most one is pending.
    /// While hint particles are on show no search is scheduled; the next one comes when the
    /// pipeline ends after a hit.
    /// </summary>
    private void startfindHint()
    {
        if (IsInvoking("findGemThree"))
        {
            CancelInvoke("findGemThree");
        }

        if (_particleCoHintList.Count > 0)
        {
            return;
        }

        Invoke("findGemThree", _timeDelayFindGemThree);
    }

    private void findGemThree()
    {

        // While input is off, the search only reschedules itself, so hints resume after a pause.
        if (!_enable)
        {
            startfindHint();
            return;
        }

        if (_particleCoHintList.Count > 0)
        {
            return;
        }

        bool hintFound = false;
        List<LAPDiamond> hintList = new List<LAPDiamond>();

        //find from below row for hint
        for (int row = maxRow - 1; row > _maxRowCheck; row--)
        {
            // Scans rows 7 down to 4, left to right, and stops at the first plain gem whose
            // same-color group has three or more gems. hintList keeps that group because the loops
            // break before it is cleared again.
            for (int col = 0; col < maxCol; col++)
            {
                hintList.Clear();
                if (_gemCoList[row][col].isUFOColor)
                {
                    continue;
                }

                doCheckToDelete(hintList, _gemCoList[row][col], true);

                if (hintList.Count > 2)
                {
                    hintFound = true;
                    break;
                }
            }
            if (hintFound)
            {
                break;
            }
        }

        if (hintFound)
        {
            // Each gem in the group gets a hint effect on its particle slot and plays its idle
            // animation; the slots are remembered so removeParticleHint can undo the effect.
            foreach (LAPDiamond hintCO in hintList)
            {
                ParticleCo particleCO = getParticleInList(hintCO.row, hintCO.col);
                particleCO.callHint();

                _particleCoHintList.Add(particleCO);
                hintCO.playIdleAnim();

            }
        }
        else
        {
            // Nothing was found, so the search runs again after the same delay.
            startfindHint();
        }
    }

    /// <summary>
    /// Replaces the list rather than clearing it; with the count back at 0, startfindHint can
    /// schedule again.
    /// </summary>
    private void removeParticleHint()
    {
        if (_particleCoHintList.Count > 0)
        {
            foreach (ParticleCo particleCO in _particleCoHintList)
            {
                particleCO.removeHint();
            }

            _particleCoHintList = new List<ParticleCo>();
        }

    }

    /// <summary>
    /// Runs every 5 s. It looks in rows 4 to 7 for a plain gem whose group is exactly two, and
    /// recolors one cell next to the pair so that cell joins it as a group of three. Without such a
    /// pair, changeGemThree recolors around a random gem instead.
    /// </summary>
    private void checkGemForChange()
    {
        if (_disableForCheck)
        {
            return;
        }//already disable

        if (!_enable)
        {
            return;
        }

        bool pairFound = false;
        List<LAPDiamond> hintList = new List<LAPDiamond>();

        for (int row = maxRow - 1; row > _maxRowCheck; row--)
        {
            for (int col = 0; col < maxCol; col++)
            {
                hintList.Clear();
                // UFOs are skipped, as in findGemThree: two of a type side by side are no pair.
                if (_gemCoList[row][col].isUFOColor)
                {
                    continue;
                }

                doCheckToDelete(hintList, _gemCoList[row][col], true);

                // Only exactly two counts: groups of three or more are already playable and are
                // left to the hint search.
                if (hintList.Count == 2)
                {

                    pairFound = true;
                    break;
                }
            }


            if (pairFound)
            {
                break;
            }

        }

        if (pairFound)
        {
            //check for color gem change
            int _rowHint1 = hintList[0].row;
            int _rowHint2 = hintList[1].row;
            int _colHint1 = hintList[0].col;
            int _colHint2 = hintList[1].col;

            string _color = hintList[1].color;


            int changeTargetIndex;

            if (_colHint1 == _colHint2)
            {
                // Vertical pair: the cell beside the second gem is used, on its right when the
                // column is below _maxCol − 2 (5) and on its left otherwise. A pair in column 5 or
                // 6 therefore recolors column 4 or 5.
                if (_colHint2 < _maxCol - 2)
                {
                    changeTargetIndex = _colHint2 + 1;
                }
                else
                {
                    changeTargetIndex = _colHint2 - 1;
                }

                // The board is left alone when that cell is a UFO, carries a skill or is showing a
                // hint; the next run tries again.
                if (_gemCoList[_rowHint2][changeTargetIndex].isUFOColor
                   || _gemCoList[_rowHint2][changeTargetIndex].skillSlug != string.Empty)
                {
                    return;
                }
                else if (_particleCoHintList.Contains(
                        getParticleInList(
                            _rowHint2,
                            changeTargetIndex
                        )
                    ))
                {
                    return;
                }

                // No skill is passed, so the recolored gem also gets a fresh random skill.
                changeColorDiamond(
                    _gemCoList[_rowHint2][changeTargetIndex],
                    _rowHint2,
                    changeTargetIndex,
                    _color
                );

            }
            else if (_rowHint1 == _rowHint2)
            {
                // Horizontal pair: the cell below the second gem is used when its row is below 6,
                // otherwise the cell above. The scan only finds rows 4 to 7, so rows 4 and 5 use
                // the row below and rows 6 and 7 the row above.
                if (_rowHint1 < _maxRow - 2)
                {
                    changeTargetIndex = _rowHint1 + 1;
                }
                else
                {
                    changeTargetIndex = _rowHint1 - 1;
                }

                if (_gemCoList[changeTargetIndex][_colHint2].isUFOColor
                    || _gemCoList[changeTargetIndex][_colHint2].skillSlug != string.Empty)
                {
                    return;
                }
                else if (_particleCoHintList.Contains(
                        getParticleInList(
                            changeTargetIndex,
                            _colHint2
                        )
                    ))
                {
                    return;
                }

                changeColorDiamond(
                    _gemCoList[changeTargetIndex][_colHint2],
                    changeTargetIndex,
                    _colHint2,
                    _color
                );
            }
        }
        else
        {
            changeGemThree();
        }
    }

    /// <summary>
    /// Fallback for checkGemForChange when no pair exists; it does nothing while tap checks are
    /// off, input is off or a hint is on show.
    /// </summary>
    private void changeGemThree()
    {
        if (_disableForCheck)
        {
            return;
        }//already disable

        if (!_enable)
        {
            return;
        }

        if (_particleCoHintList.Count > 0)
        {
            return;
        }

        Debug.Log("[[in changeGemThree]]");

        //change the neighbours of a random gem to its color
        int randRow = Random.Range(1, maxRow);
        // Random.Range with ints excludes the top, so the pick is row 1 to 7 and column 1 to 6;
        // row 0 and column 0 are never the starting pick.
        int randCol = Random.Range(1, maxCol);

        LAPDiamond changeGemCO = _gemCoList[randRow][randCol];

        if (changeGemCO.isUFOColor)
        {
            bool isModeRow = true;

            // From a UFO, the pick steps alternately down a row and right a column, going back to
            // row 1 or column 1 at the edge, until it lands on a normal gem.
            while (changeGemCO.isUFOColor)
            {
                if (isModeRow)
                {
                    // Row steps wrap at _maxRow − 2: from row 6 the next row step goes to 1, so
                    // row 7 is reached only by the first pick. Columns wrap the same way at 5.
                    if (randRow < _maxRow - 2)
                    {
                        randRow++;
                    }
                    else
                    {
                        randRow = 1;
                    }
                }
                else
                {
                    if (randCol < _maxCol - 2)
                    {
                        randCol++;
                    }
                    else
                    {
                        randCol = 1;
                    }
                }

                changeGemCO = _gemCoList[randRow][randCol];
                isModeRow = !isModeRow;
            }
        }

        // Collects the plain gems among the four orthogonal neighbors; off-board neighbors come
        // back null from getGemCoList and are left out.
        List<LAPDiamond> colorList = new List<LAPDiamond>();

        LAPDiamond diamondCO = getGemCoList(randRow - 1, randCol);
        if (diamondCO != null && !diamondCO.isUFOColor)
        {
            colorList.Add(diamondCO);
        }

        diamondCO = getGemCoList(randRow + 1, randCol);
        if (diamondCO != null && !diamondCO.isUFOColor)
        {
            colorList.Add(diamondCO);
        }

        diamondCO = getGemCoList(randRow, randCol - 1);
        if (diamondCO != null && !diamondCO.isUFOColor)
        {
            colorList.Add(diamondCO);
        }

        diamondCO = getGemCoList(randRow, randCol + 1);
        if (diamondCO != null && !diamondCO.isUFOColor)
        {
            colorList.Add(diamondCO);
        }

        // With three or four such neighbors, the first two in the order above, below, left, right
        // take the picked gem's color, and each also gets a fresh random skill. Example: a red
        // pick at (3,2) with all four neighbors plain turns (2,2) and (4,2) red, giving a vertical
        // line of three. With fewer neighbors, another random gem is tried.
        if (colorList.Count > 2)
        {
            int changedCount = 0;
            foreach (LAPDiamond changeGemToColor in colorList)
            {
                if (changedCount == 2)
                {
                    return;
                }
                changeColorDiamond(changeGemToColor,
                    changeGemToColor.row, changeGemToColor.col,
                    changeGemCO.color);
                changedCount++;
            }
        }
        else
        {
            changeGemThree();
        }
    }

    public int maxCombo
    {
        get { return _maxCombo; }
    }

    public int comBoTime
    {
        get { return _comboTime; }
    }

    public bool isComboTime
    {
        get { return _isComboTime; }
    }

    /// <summary>
    /// Adds one combo point per successful tap, minus a decay for idle time. When the rounded
    /// seconds since the last point exceed 2, that many points are taken off first, down to 0 at
    /// most. For example, 3.6 s idle gives -4 then +1. Reaching _maxCombo starts combo time. Nothing changes while
    /// combo time is running.
    /// </summary>
    public void checkCombo()
    {
        if (_isComboTime)
        {
            return;
        }

        if (Mathf.Round(_uiComboBar.difTime) > 2f)
        {
            _countCombo -= (int)Mathf.Round(_uiComboBar.difTime);
            if (_countCombo < 0)
            {
                _countCombo = 0;
            }
        }

        _countCombo += MULT_COMBO;
        _uiComboBar.progress = _countCombo;
        _uiComboBar.lastTime = Time.time;

        // comboTime runs once per combo period; _isComboTime then makes checkCombo and minusCombo
        // return early until clearComboTime.
        if (_countCombo >= _maxCombo)
        {
            comboTime();
            Handheld.Vibrate();
            return;
        }
    }

    /// <summary>
    /// A miss takes one point off, never going below 0, and records Time.time as the bar's
    /// lastTime; at 0 the bar is reset. Nothing changes during combo time.
    /// </summary>
    public void minusCombo()
    {
        if (_isComboTime)
        {
            return;
        }

        if (_countCombo > 0)
        {
            _countCombo--;
            _uiComboBar.progress = _countCombo;
            _uiComboBar.lastTime = Time.time;
        }

        if (_countCombo == 0)
        {
            deleteCombo();
        }
    }

    public void deleteCombo()
    {
        _countCombo = 0;
        _uiComboBar.progress = 0f;
    }

    /// <summary>
    /// Combo time lasts _comboTime seconds and is ended by clearComboTime through Invoke. With the
    /// combo skill above level 0, the length is _upgradeComboTime and the bar is refilled to that
    /// length. Without it, the first period lasts 9 s and later ones last _maxCombo seconds.
    /// </summary>
    private void comboTime()
    {
        _isComboTime = true;
        _comboIcon.PlayDefault();
        _comboController.gameObject.SetActive(true);
        _comboController.showComBo();
        Singleton<LAPSoundController>.instance.changeToComboBGM();

        if (Singleton<LAPPlayerInfo>.instance.skillUseList.Contains(LAPPlayerInfo.COMBOSKILL)
           && Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(LAPPlayerInfo.COMBOSKILL) > 0)
        {
            _comboTime = _upgradeComboTime;
            _uiComboBar.progress = _comboTime;
            _uiComboBar.maxProgress = _comboTime;
        }

        Invoke("clearComboTime", _comboTime);
    }

    /// <summary>
    /// timeOut also calls this after CancelInvoke, so the combo group and BGM are only switched
    /// back when combo time is actually on. The bar length goes back to _maxCombo points and the
    /// count to 0.
    /// </summary>
    private void clearComboTime()
    {
        if (_isComboTime)
        {
            _comboController.gameObject.SetActive(false);
            Singleton<LAPSoundController>.instance.changeToPlayNormalBGM();
        }

        _isComboTime = false;
        _comboTime = _maxCombo;
        _uiComboBar.maxProgress = _comboTime;
        _comboIcon.Stop();
        deleteCombo();
    }

    /// <summary>
    /// Plays the UFO's own animation on its slot, then extras by type. A bomb plays clipName. A
    /// line UFO plays clipName, plays it again with the last argument false when upgradeUFO is
    /// above 0, and above 4 also on the left and right slots with false and on the slots above and
    /// below with true. A color UFO gets only the base animation. The delay is _particleDelay + 1.
    /// </summary>
    public void callParticleUFO(string ufo, int row, int col, string clipName)
    {
        ParticleCo particleCO = getParticleInList(row, col);
        int delay = _particleDelay + 1;
        particleCO.playUFOAnim(ufo);

        if (ufo == BOMB)
        {
            particleCO.playAnimUFO(clipName, delay, true);
        }
        else if (ufo == BOMBLINE)
        {
            particleCO.playAnimUFO(clipName, delay, true);

            if (Singleton<LAPPlayerInfo>.instance.upgradeUFO > 0)
            {
                if (particleCO != null)
                {
                    particleCO.playAnimUFO(clipName, delay, false);
                }

                if (Singleton<LAPPlayerInfo>.instance.upgradeUFO > 4)
                {
                    int targetRow;
                    int targetCol;

                    if (col > 0)
                    {
                        targetCol = col - 1;
                        particleCO = getParticleInList(row, targetCol);
                        if (particleCO != null)
                        {
                            particleCO.playAnimUFO(clipName, delay, false);
                        }
                    }

                    if (col < _maxCol - 1)
                    {
                        targetCol = col + 1;
                        particleCO = getParticleInList(row, targetCol);
                        if (particleCO != null)
                        {
                            particleCO.playAnimUFO(clipName, delay, false);
                        }
                    }

                    if (row > 0)
                    {
                        targetRow = row - 1;
                        particleCO = getParticleInList(targetRow, col);
                        if (particleCO != null)
                        {
                            particleCO.playAnimUFO(clipName, delay, true);
                        }
                    }

                    if (row < Singleton<DiamondControl>.instance.maxRow - 1)
                    {
                        targetRow = row + 1;
                        particleCO = getParticleInList(targetRow, col);
                        if (particleCO != null)
                        {
                            particleCO.playAnimUFO(clipName, delay, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A bomb-skill gem always plays the bomb effect, whatever clipName says; otherwise clipName
    /// plays with color passed along. The delay is _particleDelay + 1.
    /// </summary>
    public void callParticle(int row, int col, string clipName, bool isbombSkill, string color = "")
    {
        int delay = _particleDelay + 1;
        ParticleCo particleCO = getParticleInList(row, col);

        if (isbombSkill)
        {
            particleCO.playAnimUFO(ParticleCo.BOMPARTICLE, delay, true);
        }
        else
        {
            particleCO.playAnim(clipName, delay, color);
        }
    }

    /// <summary>
    /// Passes delay 0, unlike the blast effects, which use _particleDelay + 1.
    /// </summary>
    private void callParticleSortColor(int row, int col, string clipName, string color)
    {
        ParticleCo particleCO = getParticleInList(row, col);
        particleCO.playAnim(clipName, 0, color);
    }
}
