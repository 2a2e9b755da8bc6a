/*
 * A numbered obstacle on the grid that a ball wears down by touching it. Each accepted contact
 * lowers num by one and removes one ball through Ball.RemoveBall, and the num setter keeps the
 * label and tint in step and destroys the block at zero. The tint comes from GetColor, which
 * blends colours from a colour sheet cached once in static fields shared by every block. Blocks
 * also destroy themselves once they fall below the camera's view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Block : Obstacle
{
    private int _num;
    private BlockUIComponent _uiInfo;
    private Collision2DDivertor _collision2DDivertor;
    /// <summary>
    /// Shared cache filled by GetColor's first call: one colour per distinct range, with the ranges
    /// kept sorted ascending in _rangeList.
    /// </summary>
    private static Dictionary<int,Color> _range2ColorDict= new Dictionary<int, Color>();
    private static List<int> _rangeList = new List<int>();
    public int num
    {
        get
        {
            return _num;
        }
        set
        {
            _num = value;
            _uiInfo.num_text.text = value.ToString();
            if (spriteRender != null) { 
                spriteRender.color = GetColor(_num);
            }
            // Zero or less destroys the block from within the setter.
            if (_num <= 0)
            {
                DoDestroy();
            }
        }
    }
    public Block(int row,int column, SnakeScene pass):base (row,column,LDefine.BLOCK_OBSTACLE_ID, pass) {

        WTools.SetLayer(transform.gameObject, LDefine.Layer_Block, true);
        _uiInfo = new BlockUIComponent(this);
    }

    protected override void CalculatePosition()
    {
        base.CalculatePosition();
        Vector3 pos =new Vector3();
        // Centres the block in its cell: cells start sideGap right of the view's left edge, and
        // rows start at y 0.
        pos.x = gamingCamera.view_rect.xMin + ownerScene.sceneLoader.sceneRowData.sideGap+ ownerScene.sceneLoader.sceneRowData.blockSize.x/2 + column* ownerScene.sceneLoader.sceneRowData.blockSize.x;
        pos.y = ownerScene.sceneLoader.sceneRowData.blockSize.y / 2 + row * ownerScene.sceneLoader.sceneRowData.blockSize.y;
        pos.z = 0;
        this.transform.position = pos;
    }
    protected override void CleanGameObject() {
        if (_collision2DDivertor != null) {
            _collision2DDivertor.onCollisionStay2D -= OnCollisionStay2D;
        }
        GameObject.Destroy(_collision2DDivertor);
        base.CleanGameObject();
    }
    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (spriteRender != null)
        {
            spriteRender.color = GetColor(_num);
        }
        if (collider2D != null)
        {
            _collision2DDivertor = collider2D.gameObject.AddComponent<Collision2DDivertor>();
            _collision2DDivertor.onCollisionStay2D += OnCollisionStay2D;
        }
    }
    public override void DoUpdate()
    {
        base.DoUpdate();
        // Destroys the block once it is entirely below the view; e.g. camera y 10, view height 8
        // and block height 1 remove it when y falls under 5.5.
        if (gamingCamera.transform.position.y - transform.position.y > gamingCamera.view_rect.height / 2+ ownerScene.sceneLoader.sceneRowData.blockSize.y/2)
        {
            DoDestroy();
        }
    }

    public override void DoDestroy()
    {
        _uiInfo.DoDestroy();
        _uiInfo = null;
        if (_collision2DDivertor != null)
        {
            _collision2DDivertor.onCollisionStay2D -= OnCollisionStay2D;
        }
        GameObject.Destroy(_collision2DDivertor);
        _collision2DDivertor = null;
        base.DoDestroy();
    }
    /// <summary>
    /// 当碰撞的时候监听
    /// </summary>
    /// <param name="c"></param>
    void OnCollisionStay2D(Collision2D c) {
        Ball ball = ownerScene.GetEntityByChildren<Ball>(c.transform);
        //添加保护时间
        if (ball != null &&Time.frameCount-ball.preSuccessCollisionFrame>=4)
        {
            // Only a ball in the same column and in this row or below counts, so grazing from a
            // neighbouring column does nothing.
            if (this.row >= ball.row && this.column == ball.column)
            {
                //这里是要动画处理
                if (this.num - 1 <= 0)
                {//碎片动画
                    WEffect effect = new WEffect(rowData.bloom);
                    effect.transform.position = this.transform.position;
                    
                    ((GamingScene)ownerScene).AddEffect(effect);
                }
                this.num--;
                ball.RemoveBall();
                ball.AddHitEffect();
                var audio=WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(ball.rowData.hitsound);
                if (audio != null) {
                    WEntry.instance.GetManager<WAudioManager>().Play(audio.key);
                }
                
                ball.preSuccessCollisionFrame = Time.frameCount;
            }

        }
    }
    /// <summary>
    /// The descending loop leaves rightNum at the smallest range not below num and leftNum at the
    /// range under it, then blends their colours. Example: ranges 10, 20, 50 and num 30 give left
    /// 20, right 50 and t = 10/30. A num at or under the smallest range gets that range's colour.
    /// </summary>
    public static Color GetColor(int num) { 
        if (_range2ColorDict.Count == 0)
        {
            foreach (var rowData in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ColorSheetData>().key2RowDataDict.Values) {
                if (!_rangeList.Contains(rowData.range)) {
                    _rangeList.Add(rowData.range);
                    _range2ColorDict.Add(rowData.range, rowData.color);
                }
            }
            _rangeList.Sort();
        }
        Color resultColor;
        int leftNum=0;
        Color leftColor = _range2ColorDict[_rangeList[0]];
        int rightNum = 0;
        Color rightColor = _range2ColorDict[_rangeList[_rangeList.Count - 1]];
        for (int i = _rangeList.Count - 1; i >= 0; i--) {
            if (num <= _rangeList[i]) {
                if (i - 1 >= 0)
                {
                    leftNum = _rangeList[i - 1];
                    leftColor = _range2ColorDict[_rangeList[i - 1]];
                }
                else {
                    leftNum= _rangeList[i];
                    leftColor = _range2ColorDict[_rangeList[i]];
                }
            }
            if (num <= _rangeList[i]) {
                rightNum = _rangeList[i];
                rightColor = _range2ColorDict[_rangeList[i]];
            }
        }
        resultColor = leftColor;
        if (leftColor != rightColor)
        {
            resultColor = Color.Lerp(leftColor, rightColor,(float)(num-leftNum)/(rightNum-leftNum));
        }
        // Alpha is forced to 1 whatever the sheet colours hold.
        resultColor.a = 1;
        return resultColor;
    }
}
