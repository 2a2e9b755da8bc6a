/*
 * A timed visual effect. Its row data comes from the effect sheet by key, and the prefab loads
 * through a pool, by default the effect pool. When the instance arrives, renderers get consecutive
 * sorting orders and the object is hidden. Play starts a delay timer. Once it expires, updates
 * show the object and add frame time. The effect destroys itself when that time reaches the row's
 * lastTime, unless lastTime is -1. Stop hides it and prevents auto-play on the next load.
 */
using System.Collections.Generic;
using UnityEngine;
public class WEffect : WGameObject
{
    EffectRowData _rowData;
    private WTimer _delayTimer;
    private bool _needPlay = true;
    int _sortingOrder = 20;
    List<Renderer> _originRenderList = new List<Renderer>();
    float _playingTime = 0;
    public WEffect(int key, Transform parent = null, WMultInstancePool pool = null) : base(pool == null ? WEntry.instance.GetLogic<WEffectPool>() : pool, parent)
    {
        _rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(key);
        if (_rowData != null)
        {
            // Only marks the path; the pooled load is requested on the next DoUpdate.
            LoadGameObject(_rowData.resPath);
        }
    }
    public EffectRowData rowData { get { return _rowData; } }
    public int sortingOrder
    {
        get { return _sortingOrder; }
        set
        {
            _sortingOrder = value;
            // The renderer list is captured once, sorted by each renderer's own order, and reused.
            // If the object has no renderers, it is re-scanned on every set.
            if (loadGameobject != null && _originRenderList.Count == 0)
            {
                _originRenderList = loadGameobject.GetComponentsInChildren<Renderer>().ToDynList();
                _originRenderList.Sort(new System.Comparison<Renderer>((x, y) => x.sortingOrder.CompareTo(y.sortingOrder)));
            }
            for (int i = 0, imax = _originRenderList.Count; i < imax; i++)
            {
                if (_originRenderList[i] != null)
                {
                    // Compresses the original relative order into consecutive values: renderers at
                    // 5, 1 and 3 with base 20 become 1→20, 3→21, 5→22.
                    _originRenderList[i].sortingOrder = _sortingOrder + i;
                }
            }
        }
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (loadGameobject != null)
        {
            // Reapplies the stored order to the freshly loaded renderers; sorting orders set
            // before the load only take effect here.
            sortingOrder = _sortingOrder;
            loadGameobject.transform.localPosition = Vector3.back * 1f;
            // Kept hidden until the delay timer in DoUpdate expires.
            loadGameobject.SetActive(false);
            if (_needPlay)
            {
                Play();
            }
        }
    }
    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_rowData != null && !isReleased)
        {
            // lastTime counts only time after the delay, because _playingTime grows only once the
            // timer has expired.
            if (_rowData.lastTime != -1 && _playingTime >= _rowData.lastTime)
            {
                // DoDestroy clears _delayTimer, so the block below is skipped in the same update.
                DoDestroy();
            }
            if (_delayTimer != null && _delayTimer.IsExpired())
            {
                if (!loadGameobject.activeSelf)
                {
                    loadGameobject.SetActive(true);
                }
                _playingTime += Time.deltaTime;
            }
        }
    }
    public override void DoDestroy()
    {
        _delayTimer = null;
        _rowData = null;
        base.DoDestroy();
    }
    public void Play()
    {
        _needPlay = true;
        if (_rowData != null && loadGameobject != null)
        {
            // An existing timer is kept, so calling Play again does not restart the delay. Before
            // the object loads, only _needPlay is recorded, and InitGameObject calls Play later.
            if (_delayTimer == null)
            {
                _delayTimer = new WTimer(_rowData.delayTime);
            }
        }
    }
    public void Stop()
    {
        _needPlay = false;
        if (_rowData != null)
        {
            if (_delayTimer != null)
            {
                _delayTimer = null;
            }
            _playingTime = 0;
            if (loadGameobject != null)
            {
                loadGameobject.SetActive(false);
            }
        }
    }
}
