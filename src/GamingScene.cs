/*
 * Runs the endless snake level. On entry it places the camera, builds a world-space canvas,
 * restores or picks the player's ball and opens the home panel. Each frame it generates rows ahead
 * of the ball, numbers their blocks and ticks effects, entities and the ball. CreateSect builds
 * rows in sections: wall steps alternate with scattered-block rows until a full-block row closes
 * the section, then props are spread over it. FillNumber trails behind on its own row index, and
 * _row2BlockDict is shared by generation, numbering, cleanup and CrashBlock, while Start resets
 * all of this for a new run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamingScene : SnakeScene
{
    /// <summary>
    /// These five events are re-raised from the player ball's onStart, onDie, onScoreChange and
    /// onCoinChange through the handlers in the event region.
    /// </summary>
    public event Action onGameStart;
    public event Action onGameOver;
    public event Action onGameRelive;
    public event Action<int> onScoreChange;
    public event Action<int> onCoinChange;
    
    /// <summary>
    /// 游戏摄像机
    /// </summary>
    private GamingCamera _gamingCamera;
    private Ball _playerBall;

    /// <summary>
    /// 世界坐标系的画图布
    /// </summary>
    private Canvas _3dCanvas;
    private CanvasScaler _3DCanvasScaler;
    private List<WEffect> _allEffectList = new List<WEffect>();
    private List<SnakeEntity> _allEntityList = new List<SnakeEntity>();
    /// <summary>
    /// Rows of lookahead: generation and numbering both run until they reach this many rows past
    /// the ball's row. It is set once in Enter from the camera view height.
    /// </summary>
    private int _inScreenRowAtForward;
    /// <summary>
    /// Number of sections built so far. Zero means the first section, whose scattered rows get no
    /// blocks.
    /// </summary>
    private int _creatSectCount;
    /// <summary>
    /// Next row index to generate, which also counts the rows built since the last reset.
    /// </summary>
    private int _createRowCount;
    /// <summary>
    /// Maps a row index to its blocks, either all FullBlock or all ScatteredBlock. Released blocks
    /// are pulled out in DoUpdate, and a row's entry is dropped once its list is empty.
    /// </summary>
    private Dictionary<int, List<Block>> _row2BlockDict = new Dictionary<int, List<Block>>();
    
    /// <summary>
    /// Next row FillNumber will number. It moves one row per call and trails _createRowCount.
    /// </summary>
    private int _fillNumberRowIndex;

    /// <summary>
    /// Scratch slot reused by the entity loops; it holds no meaning between them.
    /// </summary>
    private SnakeEntity _tempEntity;
    private bool _isGaming = true;

    /// <summary>
    /// 关卡事件前缀
    /// </summary>
    private string _event_pefix = "level_";
    /// <summary>
    /// Section counter used for the SDK level events. It is bumped each time the ball reaches a row
    /// in _fullBlockRowList.
    /// </summary>
    private int _playerCurrentSection;
    /// <summary>
    /// Rows that begin a new section: each is the row just after a full-block row, plus row 0
    /// seeded by Start(true).
    /// </summary>
    private List<int> _fullBlockRowList = new List<int>();

    /// <summary>
    /// 当前场景中道具的种类(只读)
    /// </summary>
    private List<int> _currentScenePropIDList = new List<int>();
    
    public Ball playerBall { get { return _playerBall; } }
    /// <summary>
    /// Score and coin are read through the ball and fall back to 0 before Enter or after DoClean.
    /// </summary>
    public int socre { get { return _playerBall != null ? _playerBall.score : 0; } }
    public int coin { get { return _playerBall != null ? _playerBall.coin : 0; } }
    public Canvas canvas { get { return _3dCanvas; } }
    public bool isGaming { get { return _isGaming;} }
    

    public override bool Enter(WSceneLoader sceneLoader)
    {
        if (base.Enter(sceneLoader)) {
            _gamingCamera = GetCamera<GamingCamera>();
            // The camera sits straight up at the sheet's cameraOffset.
            _gamingCamera.transform.position = Vector3.up * sceneLoader.sceneRowData.cameraOffset;
            
            _3dCanvas = new GameObject("3DWorldCanvas").AddComponent<Canvas>();
            _3dCanvas.renderMode = RenderMode.WorldSpace;
            _3dCanvas.worldCamera = _gamingCamera.camera;
            _3DCanvasScaler = _3dCanvas.gameObject.AddComponent<CanvasScaler>();
            _3DCanvasScaler.dynamicPixelsPerUnit = 1;
            
            // Worked example: view height 20, cameraOffset 4 and block height 2 give ceil((10 + 4)
            // / 2) = 7 rows generated ahead of the ball.
            _inScreenRowAtForward = Mathf.CeilToInt((_gamingCamera.view_rect.height / 2 + sceneLoader.sceneRowData.cameraOffset) /
                                                    sceneLoader.sceneRowData.blockSize.y);
            int playerBallKey = PlayerPrefs.GetInt(PlayerPrefsKey.PresentBallKey.ToString(),0);
            // A key of 0 counts as unset, so the smallest key in the ball sheet is chosen and
            // saved. With an empty sheet the saved key stays 0.
            if (playerBallKey == 0)
            {
                var ballSheetData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<BallSheetData>();
                var idList = WTools.ToDynList(ballSheetData.key2RowDataDict.Keys);
                idList.Sort();
                if (idList.Count != 0)
                {
                    playerBallKey = idList[0];
                }
                PlayerPrefs.SetInt(PlayerPrefsKey.PresentBallKey.ToString(),playerBallKey);
                PlayerPrefs.Save();
            }
            _playerBall = new Ball(playerBallKey,this,null);
            // The scene subscribes to four ball events here, and DoClean unsubscribes the same
            // four.
            _playerBall.onStart += OnPlayerStart;
            _playerBall.onDie += OnPlayerDie;
            _playerBall.onScoreChange += OnPlayerScoreChange;
            _playerBall.onCoinChange += OnPlayerCoinChange;
            WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<HomePanel>();
            WEntry.instance.GetManager<WAudioManager>().Play(sceneLoader.sceneRowData.music);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tears down in reverse of Enter: stops the music, destroys the canvas, unhooks the ball and
    /// destroys every unreleased effect and entity. It then resets the generation counters before
    /// the base clears cameras and pools.
    /// </summary>
    public override void DoClean()
    {
        _fullBlockRowList.Clear();
        WEntry.instance.GetManager<WAudioManager>().Stop(sceneLoader.sceneRowData.music);
        if (_3dCanvas != null)
        {
            GameObject.Destroy(_3dCanvas.gameObject);
        }
        _3dCanvas = null;
        if (_playerBall != null)
        {
            _playerBall.onStart -= OnPlayerStart;
            _playerBall.onDie -= OnPlayerDie;
            _playerBall.onScoreChange -= OnPlayerScoreChange;
            _playerBall.onCoinChange -= OnPlayerCoinChange;
        }
        _playerBall = null;

        for (int i = 0, lenI = _allEffectList.Count; i < lenI; i++)
        {
            if (!_allEffectList[i].isReleased)
            {
                _allEffectList[i].DoDestroy();
            }
        }
        _allEffectList.Clear();

        for (int i = 0, lenI = _allEntityList.Count; i < lenI; i++)
        {
            _tempEntity = _allEntityList[i];
            if (!_tempEntity.isReleased)
            {
                _tempEntity.DoDestroy();
            }
		}
        _allEntityList.Clear();
        _row2BlockDict.Clear();
        
        _fillNumberRowIndex = 0;
        _createRowCount = 0;
        _creatSectCount = 0;
        base.DoClean();
    }

    public override void DoUpdate()
    {
        // Rows and numbers are made before entities update, so blocks created this frame get their
        // first DoUpdate in the same frame. The ball updates last.
        base.DoUpdate();
        if (_playerBall != null)
        {
            int playerRow = _playerBall.row;
            CreateSect(playerRow);
            // Reaching a section-start row closes the previous SDK level (none before section 1)
            // and opens the next one; for example, row 0 after Start(true) opens level_1. The row
            // is removed so this fires once.
            if (_fullBlockRowList.Contains(playerRow))
            {
                if (_playerCurrentSection > 0)
                {
                    MagicSingleton<MagicSdk>.Instance.finishLevel(_event_pefix + _playerCurrentSection);
                }
                _playerCurrentSection++;
                MagicSingleton<MagicSdk>.Instance.startLevel(_event_pefix + _playerCurrentSection);
                _fullBlockRowList.Remove(playerRow);
            }
            // FillNumber advances at most one row per frame.
            FillNumber(playerRow);
        }
        
        // Released effects are removed in place, and stepping i and lenI back keeps the next item
        // from being skipped.
        for (int i = 0, lenI = _allEffectList.Count; i < lenI; i++)
        {
            if (_allEffectList[i].isReleased)
            {
                _allEffectList.RemoveAt(i);
                i--;
                lenI--;
            }
            else
            {
                _allEffectList[i].DoUpdate();
            }
        }
        for (int i = 0, lenI = _allEntityList.Count; i < lenI; i++)
        {
            _tempEntity = _allEntityList[i];
            if (_tempEntity.isReleased)
            {
                // A released block also leaves its row's list, and the row entry is dropped when
                // empty so FillNumber and CrashBlock skip it.
                if (_row2BlockDict.ContainsKey(_tempEntity.row))
                {
                    _row2BlockDict[_tempEntity.row].Remove(_tempEntity as Block);
                    if (_row2BlockDict[_tempEntity.row].Count == 0)
                    {
                        _row2BlockDict.Remove(_tempEntity.row);
                    }
                }
                _allEntityList.RemoveAt(i);
                i--;
                lenI--;
            }
            else
            {
                _tempEntity.DoUpdate();
           }
        }
        if (_playerBall != null)
        {
            _playerBall.DoUpdate();
		}
    }

    /// <summary>
    /// Steps of the section builder. Each section starts with wall and ends with fullBlock.
    /// </summary>
    private enum NeedCreate
    {
        scatteredBlock,
        wall,
        fullBlock,
    }
    /// <summary>
    /// Builds one whole section when the generated rows no longer reach _inScreenRowAtForward past
    /// the ball, so each call adds at most one section. The loop alternates a wall step and a
    /// scattered-block row, adding to sectionLen, until sectionLen reaches sectionLength - 1; a
    /// full-block row then closes the section. Props are spread over that section's scattered rows
    /// afterwards.
    /// </summary>
    public void CreateSect(int playerRow)
    {
        if (_createRowCount <= (playerRow + _inScreenRowAtForward))//这里要提前生成下一屏
        {
            bool result = false;
            int sectionLen = 0;
            NeedCreate createType = NeedCreate.wall;
            // Records the taken columns of each scattered row in this section, so props land only
            // on free cells of those rows.
            Dictionary<int, List<int>> scatteredColumnDict = new Dictionary<int, List<int>>();
            while (!result)
            {
                switch (createType)
                {
                    case NeedCreate.wall:
                        WallChanceRowData wallData =
                            GetWallChanceRowData(_createRowCount);
                        int wallHeight = 1;
                        List<int> columnList;
                        int column = -1;
                        // A wall step uses the sheet rule covering the current row. With no walls,
                        // or a height that would reach the section end, the step is one row; for
                        // example, sectionLength 10, sectionLen 6 and height 3 give 9 >= 9, so the
                        // height becomes 1.
                        if(wallData != null){
                            int wallNum = RandomWallCoulmn(wallData);
                            wallHeight = RandomRowHeight (wallData);
                            if(wallNum == 0){
                                wallHeight = 1;
                            } else if(sectionLen + wallHeight >= sceneLoader.sceneRowData.sectionLength - 1){
                                wallHeight = 1;
                            }
                            columnList = new List<int>();
                            for(int i = 0; i < wallNum; i++){
                                // Columns are drawn from 0 to horizontallMaxNum - 2, since the int
                                // Range excludes its upper bound, and redrawn until they are
                                // distinct.
                                column = UnityEngine.Random.Range(0,sceneLoader.sceneRowData.horizontallMaxNum - 1);
                                while(columnList.Contains(column)){
                                    column = UnityEngine.Random.Range(0,sceneLoader.sceneRowData.horizontallMaxNum - 1);    
                                }
                                columnList.Add(column);
                            }
                            Wall wall;
                            for(int i = 0; i < wallNum; i++){
                                // Each wall starts at the current row and spans wallHeight rows.
                                // Walls are not added to _row2BlockDict, so FillNumber and
                                // CrashBlock never touch them.
                                wall = new Wall (_createRowCount, columnList[i], wallHeight, LDefine.WALL_OBSTACLE_ID, this);
                                wall.transform.SetParent (_3dCanvas.transform, true);
                                _allEntityList.Add (wall);
                            }
                        }else
                        {
                            // Without a rule the step still advances one empty row.
                            Debug.LogError("缺少"+_createRowCount+"行以后的墙壁生成规则!");
                        }
                        sectionLen += wallHeight;
                        _createRowCount += wallHeight;
                        
                        // Once sectionLen reaches sectionLength - 1, the next step is the closing
                        // full-block row.
                        if (sectionLen >= sceneLoader.sceneRowData.sectionLength - 1)
                        {
                            createType = NeedCreate.fullBlock;
                        }
                        else
                        {
                            createType = NeedCreate.scatteredBlock;
                        }
                        break;
                    case NeedCreate.fullBlock:
                        // A full-block row covers every column and is registered in _row2BlockDict
                        // so FillNumber numbers it.
                        _row2BlockDict.Add(_createRowCount, new List<Block>());
                        FullBlock obstacle;
                        //填满一行
                        for (int i = 0, lenI = sceneLoader.sceneRowData.horizontallMaxNum; i < lenI; i++)
                        {
                            obstacle = new FullBlock(_createRowCount, i, this);
                            obstacle.transform.SetParent(_3dCanvas.transform, true);
                            _allEntityList.Add(obstacle);
                            _row2BlockDict[_createRowCount].Add(obstacle);
                        }
                        sectionLen++;
                        _createRowCount++;
                        result = true;
                        // This is added after the increment, so the recorded row is the one just
                        // past the full-block row, where the ball enters the next section.
                        _fullBlockRowList.Add(_createRowCount);
                        break;
                    case NeedCreate.scatteredBlock:
                        // This only logs a warning: non-adjacent placement needs about two columns
                        // per block.
                        if (Mathf.FloorToInt(sceneLoader.sceneRowData.horizontallMaxNum / 2f) < sceneLoader.sceneRowData.blockNumRange[1])
                        {
                            Debug.LogError("填表逻辑异常，一行最多" + sceneLoader.sceneRowData.horizontallMaxNum + ",不够间隔摆放 " + sceneLoader.sceneRowData.blockNumRange[1] + " 个零散障碍物~");
                        }
                        int blockNum = UnityEngine.Random.Range(sceneLoader.sceneRowData.blockNumRange[0],
                            sceneLoader.sceneRowData.blockNumRange[1] + 1);//这里Range是左闭右开，所以要+1
                        // The count is capped at half the row width; for example, 5 columns allow
                        // at most 2 blocks.
                        blockNum = Mathf.Min(blockNum, Mathf.FloorToInt(sceneLoader.sceneRowData.horizontallMaxNum / 2f));
                        // The first section gets empty scattered rows, but their row entries are
                        // still created below.
                        if (_creatSectCount == 0)
                        {
                            blockNum = 0;
                        }
                        columnList = new List<int>();
                        column = -1;
                        var hasNear = true;
                        for (int i = 0; i < blockNum; i++)
                        {
                            hasNear = true;
                            // Redraws until the column is unused and has no used neighbour, so
                            // scattered blocks never sit side by side.
                            while (hasNear)
                            {
                                column = UnityEngine.Random.Range(0, sceneLoader.sceneRowData.horizontallMaxNum);
                                if (columnList.Contains(column))
                                {
                                    hasNear = true;
                                }
                                else if (column != 0 && columnList.Contains(column - 1))
                                {
                                    hasNear = true;
                                }
                                else if (column != sceneLoader.sceneRowData.horizontallMaxNum - 1 && columnList.Contains(column + 1))
                                {
                                    hasNear = true;
                                }
                                else
                                {
                                    hasNear = false;
                                }
                            }
                            columnList.Add(column);
                        }
                        // Registered even when blockNum is 0; FillNumber skips empty lists.
                        _row2BlockDict.Add(_createRowCount, new List<Block>());
                        scatteredColumnDict.Add(_createRowCount, new List<int>());
                        ScatteredBlock scatteredBlock;
                        for (int i = 0; i < blockNum; i++)
                        {
                            scatteredBlock = new ScatteredBlock(_createRowCount, columnList[i],this);
                            scatteredBlock.transform.SetParent(_3dCanvas.transform, true);
                            _allEntityList.Add(scatteredBlock);
                            _row2BlockDict[_createRowCount].Add(scatteredBlock);
                            scatteredColumnDict[_createRowCount].Add(columnList[i]);
                        }
                        sectionLen++;
                        _createRowCount++;
                        createType = NeedCreate.wall;
                        break;
                }
            }
            int[] propKeys = GetCurrentScenePropIDs();
            foreach (var propKey in propKeys)
            {
                // Each prop type uses the rule for _createRowCount, which is now the row just past
                // this section's full-block row.
                PropChanceRowData propChanceData = GetPropChanceRowData(_createRowCount,propKey);
                if (propChanceData != null)
                {
                    //计算 一个横断面中带道具的数量 
                    int sum = 0;
                    // Each propNum entry is a pair of count and weight.
                    for (int j = 0, jLen = propChanceData.propNum.Count; j < jLen; j++)
                    {
                        sum += propChanceData.propNum[j].list[1];
                    }
                    // Weighted pick of the prop count, with > as in the other pickers.
                    int rd = UnityEngine.Random.Range(0, sum);
                    // Worked example: weights 30 and 70 give a sum of 100. A draw of 45 passes the
                    // running sum 30, stops at 100 and takes the second count.
                    sum = 0;
                    int propNum = 0;
                    for (int j = 0, jLen = propChanceData.propNum.Count; j < jLen; j++)
                    {
                        sum += propChanceData.propNum[j].list[1];
                        if (sum > rd)
                        {
                            propNum = propChanceData.propNum[j].list[0];
                            break;
                        }
                    }
                    // 随机筛选道具
                    List<int> propValues = new List<int>();
                    sum = 0;
                    // Each propValue entry is a pair of value and weight, summed here for the
                    // draws below.
                    for (int j = 0, jLen = propChanceData.propValue.Count; j < jLen; j++)
                    {
                        sum += propChanceData.propValue[j].list[1];
                    }
                    // Picks propNum prop values by weight, with repeats allowed.
                    for (int i = 0; i < propNum; i++)
                    {
                        rd = UnityEngine.Random.Range(0, sum);
                        int v = 0;
                        for (int j = 0, jLen = propChanceData.propValue.Count; j < jLen; j++)
                        {
                            v += propChanceData.propValue[j].list[1];
                            if (v > rd)
                            {
                                propValues.Add(propChanceData.propValue[j].list[0]);
                                break;
                            }
                        }
                    }
                    //获取道具在横截面的横纵坐标
                    Dictionary<int, List<int>> propRowInColumn = new Dictionary<int, List<int>>();
                    int proRow;
                    int proColum;
                    Prop prop = null;
                    for (int i = 0; i < propNum; i++)
                    {
                        // Rows run from the section's first row up to two below _createRowCount,
                        // because the int Range excludes its upper end. That leaves out the
                        // full-block row.
                        proRow = UnityEngine.Random.Range(_createRowCount - sectionLen,
                            _createRowCount - 1);
                        proColum = UnityEngine.Random.Range(0, sceneLoader.sceneRowData.horizontallMaxNum);
                        // Only free cells of scattered rows qualify. Any other draw is retried
                        // with i--, as is a fourth prop of this type on one row or a repeated
                        // column.
                        if (scatteredColumnDict.ContainsKey(proRow) &&
                            !scatteredColumnDict[proRow].Contains(proColum))
                        {
                            if (!propRowInColumn.ContainsKey(proRow))
                            {
                                propRowInColumn.Add(proRow, new List<int>());
                            }
                            if (propRowInColumn[proRow].Count >= 3 ||
                                propRowInColumn[proRow].Contains(proColum))
                            {
                                i--;
                            }
                            else
                            {
                                propRowInColumn[proRow].Add(proColum);
                                // Marks the cell as taken so later prop types avoid it too.
                                scatteredColumnDict[proRow].Add(proColum);
                                // Key -1 makes a GrowProp tied to the ball's current key, and the
                                // coin ID makes a CoinProp.
                                if (propKey == -1)
                                {
                                    prop = new GrowProp(proRow, proColum, propValues[i], _playerBall.rowData.key, this);
                                }else if (propKey == LDefine.COIN_PROP_ID)
                                {
                                    prop = new CoinProp(proRow, proColum, propValues[i], propKey, this);
                                }
                                if (prop != null)
                                {
                                    prop.transform.SetParent (_3dCanvas.transform, true);
                                    _allEntityList.Add (prop);
                                }
                            }
                        }
                        else
                        {
                            i--;
                        }
                    }
                }
            }
            _creatSectCount++;
        }
    }

    /// <summary>
    /// Numbers the row at _fillNumberRowIndex once it is within _inScreenRowAtForward of the ball,
    /// then moves on one row. Rows with no blocks, including wall-only rows, are passed over. Full
    /// rows and scattered rows use separate sheet rules, each chosen by row range.
    /// </summary>
    public void FillNumber(int playerRow)
    {
        if (_fillNumberRowIndex < (playerRow + _inScreenRowAtForward))//提前填表
        {
            if (!_row2BlockDict.ContainsKey(_fillNumberRowIndex) ||
                _row2BlockDict[_fillNumberRowIndex].Count == 0)
            {
                
            }else if (_row2BlockDict[_fillNumberRowIndex][0] is FullBlock)//表示这一排是五连板
            {
                FullBlockNumRowData fullBlockNumData = GetFullBlockNumRowData(_fillNumberRowIndex);
                if (fullBlockNumData != null)
                {
                    List<int> nums = new List<int>();
                    for (int i = 0, iLen = fullBlockNumData.columnRange.Count; i < iLen; i++)
                    {
                        // Each configured value gets a rounded random offset within plus or minus
                        // offset. It is used below as a percentage of the ball's nodeLength.
                        nums.Add(fullBlockNumData.columnRange[i] + Mathf.RoundToInt(UnityEngine.Random.Range(-fullBlockNumData.offset, fullBlockNumData.offset)));
                    }
                    int randomNum;
                    int toNum;
                    for (int i = 0, iLen = _row2BlockDict[_fillNumberRowIndex].Count; i < iLen; i++)
                    {
                        if(nums.Count == 0){
                            break;
                        }
                        // Each block draws one unused value, so when there are fewer values than
                        // blocks the remaining blocks keep their current num.
                        randomNum = nums[UnityEngine.Random.Range(0, nums.Count)];
                        // For example, nodeLength 20 and value 50 give round(20 * 50 / 100) = 10.
                        toNum = Mathf.RoundToInt((_playerBall.nodeLength * (float)randomNum) / 100.0f);
                        // Rows of the second section (indices sectionLength to 2 * sectionLength -
                        // 1) get 1 or 2 instead; elsewhere the floor is 1.
                        if (Mathf.FloorToInt(_fillNumberRowIndex/ (float)sceneLoader.sceneRowData.sectionLength) == 1)
                        {
                            toNum = UnityEngine.Random.Range(1, 3);
                        }else if (toNum < 1)
                        {
                            toNum = 1;
                        }
                        // Numbers above 60 become 55 to 60.
                        if (toNum > 60)
                        {
                            toNum = UnityEngine.Random.Range(55, 61);
                        }
                        _row2BlockDict[_fillNumberRowIndex][i].num = toNum;
                        nums.Remove(randomNum);
                    }
                }
                else
                {
                    Debug.LogError("缺少 " + _fillNumberRowIndex + " 行的五连段数字控制规则!");
                }
            }else if (_row2BlockDict[_fillNumberRowIndex][0] is ScatteredBlock)
            {
                ScatteredBlockNumRowData scatteredBlockNumData = GetScatteredBlockNumRowData(_fillNumberRowIndex);
                if (scatteredBlockNumData != null)
                {
                    List<int> nums = new List<int>();
                    int totalWeight = 0;
                    for (int i = 0, iLen = scatteredBlockNumData.columnRange.Count; i < iLen; i++)
                    {
                        // Each columnRange entry holds a weight, then a low and a high percentage,
                        // and produces one candidate number.
                        totalWeight += scatteredBlockNumData.columnRange[i].list[0];
                        // For example, nodeLength 20 and a drawn 30 give floor(20 * 0.3) = 6.
                        // Results of 0 or less become 1 to 5, and results over 60 become 55 to 60.
                        nums.Add( Mathf.FloorToInt(_playerBall.nodeLength * ( UnityEngine.Random.Range(scatteredBlockNumData.columnRange[i].list[1], scatteredBlockNumData.columnRange[i].list[2]) / 100.0f)) );
                        if(nums[nums.Count - 1] <= 0){
                            nums[nums.Count - 1] = UnityEngine.Random.Range(1, 6);
                        }else if (nums[nums.Count - 1] > 60)
                        {
                            nums[nums.Count - 1] = UnityEngine.Random.Range(55, 61);
                        }
                    }
                    List<int> weightIndices = new List<int>();
                    int random = 0;
                    int total = 0;
                    for (int i = 0, iLen = _row2BlockDict[_fillNumberRowIndex].Count; i < iLen; i++)
                    {
                        // Each block draws an entry index by weight, redrawing until it finds one
                        // not yet used in this row. Once every entry is used, or all weights are
                        // zero, the remaining blocks get 0.
                        if (nums.Count > weightIndices.Count && totalWeight != 0)
                        {
                            bool reRandom = true;
                            while (reRandom)
                            {
                                random = UnityEngine.Random.Range(0, totalWeight);
                                total = 0;
                                for (int j = 0, jLen = scatteredBlockNumData.columnRange.Count; j < jLen; j++)
                                {
                                    total += scatteredBlockNumData.columnRange[j].list[0];
                                    if (total > random)
                                    {
                                        if (!weightIndices.Contains(j))
                                        {
                                            weightIndices.Add(j);
                                            reRandom = false;
                                        }
                                        break;
                                    }
                                }
                            }
                            // The block takes the candidate for the index just drawn.
                            _row2BlockDict[_fillNumberRowIndex][i].num = nums[weightIndices[weightIndices.Count - 1]];
                        }
                        else
                        {
                            _row2BlockDict[_fillNumberRowIndex][i].num = 0;
                        }
                    }
                }
            }
            _fillNumberRowIndex++;
        }
    }

    public override void DoFixedUpdate()
    {
        // The base runs first, so cameras tick before the ball.
        base.DoFixedUpdate();
        if(_playerBall != null){
            _playerBall.DoFixedUpdate ();
        }
    }

    public override void DoOnGUI()
    {
        base.DoOnGUI();
        if (_playerBall != null)
        {
            _playerBall.DoOnGUI();
        }
    }

    /// <summary>
    /// Maps a hit transform to its entity. It checks the ball's root or loaded object, then its
    /// body segments, then each entity's root or loaded object, and falls back to the base, which
    /// returns null.
    /// </summary>
    public override T GetEntityByChildren<T>(Transform childTf)
    {
        T result = null;

        if(_playerBall != null){
            if (_playerBall.transform == childTf || _playerBall.loadGameobject.transform == childTf)
            {
                // A match of the wrong type returns null here rather than searching on.
                return _playerBall as T;
            }
            result = _playerBall.GetBodyBall(childTf) as T;
            if(result != null){
                return result;
            }
		}
        for (int i = 0, len = _allEntityList.Count; i < len; i++)
        {
            if (_allEntityList[i].transform == childTf)
            {
                return _allEntityList[i] as T;
            }

            if (_allEntityList[i].loadGameobject != null)
            {
                if (_allEntityList[i].loadGameobject.transform == childTf)
                {
                    return _allEntityList[i] as T;
                }
            }
        }
        return base.GetEntityByChildren<T>(childTf);
    }

    public void AddEffect(WEffect effect)
    {
        // Duplicates are ignored; released effects are dropped later by DoUpdate.
        if (!_allEffectList.Contains(effect)){
            _allEffectList.Add(effect);
        }
    }

    public void RemoveEffect(WEffect effect)
    {
        if (_allEffectList.Contains(effect))
        {
            _allEffectList.Remove(effect);
        }
    }
    
    /// <summary>
    /// Starts or revives the ball and reports whether the ball accepted it. A restart wipes every
    /// effect, entity and row record, resets the counters and section, reapplies the saved skin and
    /// seeds row 0 as a section start. A revive clears the five rows ahead of the ball instead, and
    /// either way the scene resumes.
    /// </summary>
    public bool Start(bool reStart)
    {
        if (_playerBall != null)
        {
            if (_playerBall.Start(reStart))
            {
                if (reStart)
                {
                    for (int i = 0, lenI = _allEffectList.Count; i < lenI; i++)
                    {
                        if (!_allEffectList[i].isReleased)
                        {
                            _allEffectList[i].DoDestroy();
                        }
                    }

                    _allEffectList.Clear();

                    for (int i = 0, lenI = _allEntityList.Count; i < lenI; i++)
                    {
                        _tempEntity = _allEntityList[i];
                        if (!_tempEntity.isReleased)
                        {
                            _tempEntity.DoDestroy();
                        }
                    }

                    _allEntityList.Clear();
                    _row2BlockDict.Clear();

                    _fillNumberRowIndex = 0;
                    _createRowCount = 0;
                    _creatSectCount = 0;
                    _playerBall.ChangeSkin(PlayerPrefs.GetInt(PlayerPrefsKey.PresentBallKey.ToString()));
                    _playerCurrentSection = 0;
                    _fullBlockRowList.Clear();
                    // Seeding row 0 makes DoUpdate open level_1 as soon as the ball is at row 0.
                    _fullBlockRowList.Add(0);
                }
                else
                {
                    // Covers rows row + 1 to row + 5, since CrashBlock's end is exclusive.
                    CrashBlock(_playerBall.row + 1, _playerBall.row + 6);
                }
                _isGaming = true;
                return true;
            }
        }
        return false;
    }

    public void Pause()
    {
        // Only flips the flag read through isGaming.
        _isGaming = false;
    }

    public void Resume()
    {
        _isGaming = true;
    }
    
    /// <summary>
    /// Zeroes the number on every unreleased block in rows from startRow up to, but not including,
    /// endRow, spawning the block's bloom effect at each. Negative or empty ranges do nothing, and
    /// the end is capped one past the generated rows.
    /// </summary>
    public void CrashBlock(int startRow,int endRow)
    {
        if (startRow < 0 || endRow < 0)
        {
            return;
        }
        if (startRow >= endRow)
        {
            return;
        }
        endRow = Mathf.Min(_createRowCount + 1, endRow);
        List<Block> dicList;
        for (int i = startRow; i < endRow; i++)
        {
            if (_row2BlockDict.TryGetValue(i, out dicList))
            {
                foreach (var obs in dicList)
                {
                    if (!obs.isReleased)
                    {
                        WEffect bloomEffect = new WEffect(obs.rowData.bloom);
                        bloomEffect.transform.position = obs.transform.position;
                        AddEffect(bloomEffect);
                        obs.num = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first sheet row whose range [start, end) holds rowIndex, or null. The other
    /// row-data lookups below follow the same shape.
    /// </summary>
    private WallChanceRowData GetWallChanceRowData(int rowIndex)
    {
        foreach (var kv in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<WallChanceSheetData>().key2RowDataDict)
        {
            if (kv.Value.rowRange[0] <= rowIndex && kv.Value.rowRange[1] > rowIndex)
            {
                return kv.Value;
            }
        }
        return null;
    }

    #region 事件
    private void OnPlayerStart()
    {
        if (onGameStart != null)
        {
            onGameStart();
        }
    }

    private void OnPlayerDie()
    {
        // Reports the failed level with the current section number before opening OverPanel and
        // raising onGameOver.
        MagicSingleton<MagicSdk>.Instance.failLevel(_event_pefix + _playerCurrentSection);
        WEntry.instance.GetManager<WUIManager>().OpenPanel<OverPanel>();
        if (onGameOver != null)
        {
            onGameOver();
        }
    }

    private void OnPlayerScoreChange(int score)
    {
        if (onScoreChange != null)
        {
            onScoreChange(score);
        }
    }

    private void OnPlayerCoinChange(int coin)
    {
        if (onCoinChange != null)
        {
            onCoinChange(coin);
        }
    }
    #endregion

    #region 工具函数
    /// <summary>
    /// Weighted pick from pairs of height and weight: the first running sum to pass a draw in [0,
    /// sum) wins, so an entry of weight 0 is never chosen. It returns 0 when the list is empty.
    /// </summary>
    private int RandomRowHeight(WallChanceRowData wallData)
    {
        int sum = 0;
        for (int i = 0; i < wallData.wallHeight.Count; i++)
        {
            sum += wallData.wallHeight[i].list[1];
        }
        int rd = UnityEngine.Random.Range(0, sum);
        sum = 0;
        for (int i = 0; i < wallData.wallHeight.Count; i++)
        {
            sum += wallData.wallHeight[i].list[1];
            if (sum > rd)
            {
                return wallData.wallHeight[i].list[0];
            }
        }
        return 0;
    }
    
    /// <summary>
    /// Same weighted pick over column-count pairs. A result of 0 means a wall step with no walls.
    /// </summary>
    private int RandomWallCoulmn(WallChanceRowData wallData)
    {
        int sum = 0;
        for (int i = 0; i < wallData.columnCount.Count; i++)
        {
            sum += wallData.columnCount[i].list[1];
        }
        int rd = UnityEngine.Random.Range(0, sum);
        sum = 0;
        for (int i = 0; i < wallData.columnCount.Count; i++)
        {
            sum += wallData.columnCount[i].list[1];
            if (sum > rd)
            {
                return wallData.columnCount[i].list[0];
            }
        }
        return 0;
    }

    private FullBlockNumRowData GetFullBlockNumRowData(int rowIndex)
    {
        foreach (var kv in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<FullBlockNumSheetData>().key2RowDataDict)
        {
            if (kv.Value.rowRange[0] <= rowIndex && kv.Value.rowRange[1] > rowIndex)
            {
                return kv.Value;
            }
        }
        return null;
    }

    private ScatteredBlockNumRowData GetScatteredBlockNumRowData(int rowIndex){
        foreach (var kv in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ScatteredBlockNumSheetData>().key2RowDataDict)
        {
            if (kv.Value.rowRange[0] <= rowIndex && kv.Value.rowRange[1] > rowIndex)
            {
                return kv.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// 获取当前场景中配置的道具种类ID
    /// </summary>
    /// <returns></returns>
    private int[] GetCurrentScenePropIDs()
    {
        // Filled on the first call from every prop-chance row, with duplicates removed, then
        // reused. Each call returns a fresh array.
        if (_currentScenePropIDList.Count == 0)
        {
            foreach (PropChanceRowData kv in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<PropChanceSheetData>().key2RowDataDict.Values)
            {
                if (!_currentScenePropIDList.Contains(kv.prop))
                {
                    _currentScenePropIDList.Add(kv.prop);
                }
            }
        }
        return _currentScenePropIDList.ToArray();
    }

    /// <summary>
    /// 根据行号和道具种类来获取道具数据
    /// </summary>
    /// <param name="rowIndex"></param>
    /// <param name="propKey"></param>
    /// <returns></returns>
    private PropChanceRowData GetPropChanceRowData(int rowIndex,int propKey = -1)
    {
        foreach (PropChanceRowData kv in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<PropChanceSheetData>().key2RowDataDict.Values)
        {
            // Matches on both prop type and a range [start, end) holding rowIndex; the first match
            // wins.
            if (propKey == kv.prop && kv.rowRange[0] <= rowIndex && kv.rowRange[1] > rowIndex)
            {
                return kv;
            }
        }
        return null;
    }

    #endregion

}
