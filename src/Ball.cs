/*
 * Models the player's snake as a singly linked chain of balls. The root leads in BallLeadState and
 * records a trail of points, and each later ball follows in BallFollowState. Balls gained but not
 * yet spawned are kept as a waiting count on the tail, and ShowNextWaiting turns one of them into
 * a new tail ball per call. Hits remove the first body ball behind the head, or a waiting ball
 * when only the head is shown; losing the last node puts the root into BallDieState. Coins and hit
 * effects live on the root, and each ball's DoUpdate also updates its son.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Ball : SnakeEntity
{
    /// <summary>
    /// Trail of head positions, oldest first, with a new point each time the head has moved at
    /// least standSize from the last one; GetPositionByLength walks it backwards to place body
    /// balls.
    /// </summary>
    private List<Vector3> _allPointList = new List<Vector3>();
    /// <summary>
    /// Hit effects ticked by this ball; AddHitEffect always adds to the root's list, so in practice
    /// only the root's list fills.
    /// </summary>
    private List<WEffect> _allHitEffectList = new List<WEffect>();
    /// <summary>
    /// Position at which the last trail point was recorded, compared against the head each update.
    /// </summary>
    private Vector3 _preDoRecodePoint = Vector3.zero;
    private int _score;
    private int _coin;
    private BallRowData _rowData;
    private BallUIComponent _uiComponent;
    private Rigidbody2D _rigbody2D;
    /// <summary>
    /// Balls gained but not spawned yet; only the tail's value counts, because waitingLength reads
    /// it from there.
    /// </summary>
    private int _waitingLength;
    private Ball _parentBall;
    private Ball _sonBall;
    /// <summary>
    /// Time.frameCount of the last hit a Block accepted; Block ignores this ball's further hits for
    /// 4 frames after it.
    /// </summary>
    public int preSuccessCollisionFrame;

    public event Action<int> onScoreChange;
    public event Action<int> onCoinChange;
    public event Action onStart;
    public event Action onDie;
    public CircleCollider2D circleCollider2D {
        get
        {
            return collider2D as CircleCollider2D;
        }
    }
    public override int row {
        get
        {
            // While leading, the row comes from the live position, the inverse of
            // Block.CalculatePosition; e.g. blockSize.y 1 and y 3.7 give row 3.
            if (machine.isInState<BallLeadState>()) {
                return Mathf.FloorToInt(transform.position.y / ownerScene.sceneLoader.sceneRowData.blockSize.y);
            }
            return base.row;
        }
    }
    public override int column
    {
        get
        {
            if (machine.isInState<BallLeadState>())
            {
                // Example: view left edge -3, sideGap 0.5, blockSize.x 1 and x 0 give floor(2.5) =
                // column 2, whose block centre is also at x 0.
                return Mathf.FloorToInt((transform.position.x - (gamingCamera.view_rect.xMin+ ownerScene.sceneLoader.sceneRowData.sideGap)) / ownerScene.sceneLoader.sceneRowData.blockSize.x);
            }
            return base.column;
        }
    }
    public int score {
        get
        {
            return _score;
        }
    }
    public int coin
    {
        get
        {
            return _coin;
        }
    }
    public BallRowData rowData
    {
        get
        {
            return _rowData;
        }
    }
    public int nodeLength
    {
        get
        {
            // Parsed as son != null ? son.nodeLength + 1 : (1 + waitingLength), so the count runs
            // from this ball to the tail plus the tail's waiting balls; e.g. a root with one son
            // holding 3 waiting gives 5 for the root.
            return sonBall!=null?sonBall.nodeLength+1:1 + waitingLength;
        }
    }
    public int waitingLength
    {
        get
        {
            return sonBall != null ? sonBall.waitingLength : _waitingLength;
        }
    }
    public float bornRate {
        get
        {
            // The root always reports 1; followers take the value from their BallFollowState, and
            // ShowNextWaiting spawns a son only once it reaches 1.
            if (rootBall == this)
            {
                return 1f;
            }
            return machine.GetState<BallFollowState>().bornRate;
        }
    }
    public Ball rootBall {
        get
        {
            if (_parentBall != null)
            { 
                return _parentBall.rootBall;
            }
            return this;
        }
    }
    public Ball tailBall {
        get
        {
            if (sonBall == null)
            {
                return this;
            }
            return sonBall.tailBall;
        }
    }
    public Ball parentBall
    {
        get
        {
            return _parentBall;
        }
    }
    public Ball sonBall { 
        get
        {
            return _sonBall; 
        }
    }
    public Ball(int key, GamingScene pass,Ball parent =null) : base(0,0,pass)
    {
        // A key with no row data skips loading the model.
        _rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<BallSheetData>().GetRowData(key);
        _parentBall = parent;
        if (_rowData != null) { 
            LoadGameObject(_rowData.resPath);
        }

        _rigbody2D = transform.GetComponent<Rigidbody2D>();
        if (_rigbody2D == null) { 
            _rigbody2D=transform.gameObject.AddComponent<Rigidbody2D>();
        }
        _rigbody2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous; //2D物体碰撞检测模式
        _rigbody2D.sleepMode = RigidbodySleepMode2D.NeverSleep; //2D刚体始终处于唤醒状态
        _rigbody2D.gravityScale = 0;//碰撞体的重力缩放为0
        _rigbody2D.freezeRotation = true;
        _rigbody2D.simulated=true;
        // The root is parented to the scene canvas and gets the count text and head layer; a body
        // ball shares its parent's parent and uses the body layer.
        if (_parentBall == null)
        {
            transform.SetParent(pass.canvas.transform);
            _uiComponent = new BallUIComponent(this);
            // A new root has no son and no waiting balls yet, so this shows 1.
            _uiComponent.num_text.text = nodeLength.ToString();
            WTools.SetLayer(transform.gameObject, LDefine.Layer_SnakeHeader, true);
        }
        else
        {
            transform.SetParent(_parentBall.transform.parent);
            WTools.SetLayer(transform.gameObject, LDefine.Layer_SnakeBody, true);
        }
       
       
    }

    protected override WEntityMachine CreateMachine()
    {
        return new BallMachine(this);
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if(spriteRender!=null)
            spriteRender.sortingOrder = 10;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        //这里要处理超过屏幕的头结点位置
        if (machine.isInState<BallLeadState>())
        {
            if (Vector3.Distance(transform.position, _preDoRecodePoint) >= _rowData.standSize)
            {
                _preDoRecodePoint = transform.position;
                _allPointList.Add(_preDoRecodePoint);
            }
            // Point i is dropped once the point after it is below the bottom of the screen, so one
            // off-screen point stays as the end of the trail; the newest point is never checked.
            for (int i = 0; i < _allPointList.Count; i++) {
                if (i + 1 < _allPointList.Count)
                {
                    if (gamingCamera.camera.WorldToScreenPoint(_allPointList[i + 1]).y < 0)
                    {
                        _allPointList.RemoveAt(i);
                        i--;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        // Each ball updates its son, so one call on the root reaches the whole chain.
        if (_sonBall != null) {
            _sonBall.DoUpdate();
        }

        // Released effects are dropped and the index steps back after RemoveAt so the shifted next
        // entry is not skipped.
        for (int i = 0; i < _allHitEffectList.Count; i++) {
            if (_allHitEffectList[i].isReleased)
            {
                _allHitEffectList.RemoveAt(i);
                i--;
            }
            else {
                _allHitEffectList[i].DoUpdate();
            }
        }
    }

    public override void DoDestroy()
    {
        GameObject.Destroy(_rigbody2D);
        _rigbody2D = null;
        for (int i = 0; i < _allHitEffectList.Count; i++) {
            if (!_allHitEffectList[i].isReleased)
            {
                _allHitEffectList[i].DoDestroy();
            }
        }
        _allHitEffectList.Clear();
        base.DoDestroy();
    }
    /// <summary>
    /// 添加金币数量
    /// </summary>
    /// <param name="num"></param>
    public void AddCoin(int num) {
        // Coins always accumulate on the root, whichever ball is called.
        rootBall._coin += num;
        if (rootBall.onCoinChange!=null)
        {
            // This passes the root's total, whichever ball took the coin.
            rootBall.onCoinChange(rootBall._coin);
        }
    }

    /// <summary>
    /// 添加小球数量
    /// </summary>
    /// <param name="num"></param>
    public void AddBall(int num) {
        // Zero or negative counts are ignored.
        if (num <= 0) { 
            return;
        }
        // The count is passed down to the tail, which stores it as waiting and may spawn one ball
        // at once through ShowNextWaiting.
        if (_sonBall != null) { 
            _sonBall.AddBall(num);
        }
        else
        {
            _waitingLength += num;
            this.ShowNextWaiting();
        }
        // Only a ball with a UI component refreshes its text, after the recursion so the new total
        // shows.
        if (_uiComponent != null) { 
            _uiComponent.num_text.text = nodeLength.ToString();
        }
    }

    /// <summary>
    /// Returns the ball whose nodeLength equals length, searching toward the tail; e.g. with
    /// nodeLength 5 on the root, 5 gives the root and 4 its son. Lengths above the root's or
    /// covered only by waiting balls give null.
    /// </summary>
    public Ball GetBodyBall(int length)
    {
        if (nodeLength == length)
        {
            return this;
        }
        if (sonBall != null)
        {
            return sonBall.GetBodyBall(length);
        }
        else {
            return null;
        }
        
    }

    public Ball GetBodyBall(Transform tf) {
        // Matches either the entity's transform or its loaded model's transform, so a collider on
        // either one resolves to this ball.
        if (this.transform == tf||this.loadGameobject!=null&&this.loadGameobject.transform==tf)
        {
            return this;
        }
        if (sonBall != null) {
            return sonBall.GetBodyBall(tf);
        }
        return null;
    }
    /// <summary>
    /// 移除小球的数量
    /// </summary>
    public void RemoveBall()
    {
        // Score is kept on the ball this is called on, not on the root, and each call adds one.
        _score++;
        if (onScoreChange != null)
        { 
            onScoreChange(_score);
        }
        // With more than one node the snake shrinks; otherwise the root itself dies.
        if (this.rootBall.nodeLength > 1)
        {
            // Equality means the root has no son and the rest are waiting, so one waiting ball is
            // dropped from the tail.
            if (rootBall.nodeLength == waitingLength + 1) { 
                tailBall._waitingLength--;
            }
            else
            {
                // Otherwise the first body ball behind the root is unlinked: its son is relinked
                // to the root, or, if it was the tail, its waiting count moves to the root.
                // Example: root plus son A with 2 waiting (nodeLength 4) becomes root with 2
                // waiting (nodeLength 3).
                Ball firstBall = this.rootBall._sonBall;
                rootBall._sonBall = firstBall._sonBall;
                if (rootBall._sonBall == null)
                {
                    rootBall._waitingLength = firstBall.waitingLength;
                }
                else
                {
                    
                    firstBall._sonBall._parentBall= rootBall;
                }
                // isHeader false makes BallDieState destroy the removed ball.
                firstBall.machine.Enter<BallDieState>(new BallDieStateArgs(false));
            }
            if (_uiComponent != null)
            {
                _uiComponent.num_text.text = nodeLength.ToString();
            }
            
        }
        else
        {
            if (_uiComponent != null)
            {
                _uiComponent.num_text.text = "0";
            }
            // isHeader true only hides the root, and onDie fires only if the machine actually
            // entered the state.
            if (machine.Enter<BallDieState>(new BallDieStateArgs(true)))
            {
                if(onDie!=null)
                    onDie();
            }
        }
    }

    public void AddHitEffect() {
        // The effect uses this ball's row data and transform but is stored on the root, whose
        // DoUpdate ticks and drops it.
        rootBall._allHitEffectList.Add(new WEffect(rowData.hiteffect, transform));
    }
    /// <summary>
    /// 显示等待显示的小球
    /// </summary>
    public void ShowNextWaiting()
    {
        // Only the tail spawns. It gives the new son its own position, starts it following and
        // hands it all but one waiting ball, so each spawning call shows one more ball; e.g. tail
        // waiting 3 becomes tail 0 with a new son waiting 2.
        if (waitingLength!=0) {
            if (sonBall != null)
            {
                _sonBall.ShowNextWaiting();
            }
            else
            {
                if (bornRate >=1)
                {
                    _sonBall = new Ball(rowData.key, ownerScene as GamingScene, this);
                    _sonBall.transform.position = this.transform.position;
                    _sonBall.StartFollow();
                    _sonBall._waitingLength = _waitingLength-1;
                    _waitingLength = 0;
                }
            }
        }
    }
    /// <summary>
    /// 切换皮肤
    /// </summary>
    public void ChangeSkin(int key) {
        // An unknown key or the same row data changes nothing; otherwise the model is reloaded and
        // the key passes down the chain, stopping at any ball already using that row data.
        BallRowData newRowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<BallSheetData>().GetRowData(key);
        if (newRowData != null && _rowData != newRowData) { 
            _rowData = newRowData;
            LoadGameObject(_rowData.resPath);
            if (_sonBall != null) { 
                _sonBall.ChangeSkin(newRowData.key);
            }
        }
    }

    public bool Start(bool reStart=true) {
        //是否是开始运行
        if (machine.isInState<BallLeadState>() == true)
        {
            if (reStart)
            {
                if (!machine.Leave<BallLeadState>())
                {
                    return false;
                }
            }
            else {
                return true;
            }
          
        }
        if (machine.Enter(typeof(BallLeadState)))
        {
            if (reStart)
            {//这里是如果已经运行
                // Shrinks to one node; the score this adds is reset just below.
                while (rootBall.nodeLength != 1) { 
                    rootBall.RemoveBall();
                }
                for (int i = 0; i < _allHitEffectList.Count; i++) {
                    if (!_allHitEffectList[i].isReleased)
                    {
                        _allHitEffectList[i].DoDestroy();
                    }
                }
                _allHitEffectList.Clear();
                this._score = 0;
                this._coin = 0;
                this._allPointList.Clear();
                // Head and camera go back to the start, with the camera raised by cameraOffset.
                transform.position = Vector3.zero;
                gamingCamera.transform.position = ownerScene.sceneLoader.sceneRowData.cameraOffset * Vector3.up;
            }
            // Grows to the configured start length: at most one ball spawns now and the rest wait
            // on the tail.
            rootBall.AddBall(rootBall.rowData.length-1);
            if (_uiComponent == null) {
                _uiComponent = new BallUIComponent(this);
            }
            _uiComponent.num_text.text = nodeLength.ToString();
            // The start point seeds the trail used by GetPositionByLength.
            _preDoRecodePoint = transform.position;
            _allPointList.Add(_preDoRecodePoint);
            if(onStart!=null)
                onStart();
            return true;
        }
        return false;
    }
    /// <summary>
    /// 开始跟随
    /// </summary>
    /// <returns></returns>
    bool StartFollow() {
        // Followers show no count, so any UI component is destroyed once the follow state is
        // entered.
        if (machine.Enter(typeof(BallFollowState)))
        {
            if (_uiComponent != null)
            {
                _uiComponent.DoDestroy();
            }
            _uiComponent = null;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 跟上点根据长度获得身体的位置
    /// </summary>
    /// <param name="length"></param>
    /// <returns></returns>
    public Vector3 GetPositionByLength(int length) {
        // The target lies (nodeLength - length) * standSize along the trail, walked from this
        // ball's current position through the newest points first. Example: standSize 0.5,
        // nodeLength 4, length 2 give 1.0; head (0,3), points (0,2.6) then (0,2): 0.4 + 0.6
        // reaches 1.0, giving (0,2).
        float distance = (nodeLength - length)*_rowData.standSize;
        float sumDistance = 0;
        float currentDistance= 0;
        Vector3 lastPoint = this.transform.position;
        for (int i = _allPointList.Count-1; i>=0; i--) {

            currentDistance = Vector3.Distance(lastPoint, _allPointList[i]);
            if (sumDistance + currentDistance >= distance)
            {
                return lastPoint + (_allPointList[i] - lastPoint).normalized * (distance - sumDistance);
            }
            else
            {
                sumDistance += currentDistance;
                lastPoint = _allPointList[i];
            }
        }
        // When the trail is too short, the rest of the distance is laid straight down from the
        // oldest point.
        return lastPoint + Vector3.down * (distance - sumDistance);
        
    }

}
