/*
 * A game object with an optional animator, a state machine, and per-part child objects keyed by
 * each EEntityPartsType value. The constructor creates the animator first, then the
 * subclass-supplied machine, and subscribes to its enter and leave events. Each lifecycle call
 * runs the base, then the parts, then the machine; DoUpdate also runs the animator. When the
 * loaded instance arrives, colliders are read and an Animator component is attached. DoDestroy
 * tears down the parts and the machine before the base.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
public abstract class WEntity : WGameObject
{
    Collider _collider;
    Collider2D _collider2D;
    WAnimator _wAnimator;
    WEntityMachine _machine;
    bool _requestAnimator;
    EEntityPartsType[] _allAssemblyType;

    public Collider collider { get { return _collider; } }
    public Collider2D collider2D { get { return _collider2D; } }
    public WAnimator wAnimator { get { return _wAnimator; } }
    public WEntityMachine machine { get { return _machine; } }
    public bool requestAnimator { get { return _requestAnimator; } }

    public WEntity(WMultInstancePool pool, bool useAnimator = false) : base(pool)
    {
        _requestAnimator = useAnimator;
        // Every enum value gets a slot with a null part. The dictionary exists here because field
        // initializers run before the constructor body.
        int[] enumArray = System.Enum.GetValues(typeof(EEntityPartsType)) as int[];
        _allAssemblyType = new EEntityPartsType[enumArray.Length];
        for (int i = 0, imax = enumArray.Length; i < imax; i++)
        {
            _allAssemblyType[i] = (EEntityPartsType)enumArray[i];
            _type2LGameObject.Add((EEntityPartsType)enumArray[i], null);
        }
        if (_requestAnimator)
        {// <- 强制创建动画管线!
            _wAnimator = new WAnimator();
        }
        // The animator must exist before this call; a machine built for an animated entity
        // subscribes to wAnimator in its constructor.
        _machine = CreateMachine();
        if (_machine != null)
        {
            // Initialize registers the machine's default states before the handlers are attached.
            _machine.Initialize();
            _machine.onEnterState += OnEnterState;
            _machine.onLeaveState += OnLeaverState;
        }
        else
        {
            Debug.LogError("Entity 的状态机为 null !");
        }
    }
    /// <summary>
    /// Parts stay null until a subclass assigns them, and every per-part loop skips the null
    /// entries.
    /// </summary>
    protected Dictionary<EEntityPartsType, WGameObject> _type2LGameObject = new Dictionary<EEntityPartsType, WGameObject>();
    protected virtual WEntityMachine CreateMachine()
    {
        return null;
    }
    public void LoadGameObject(EEntityPartsType place, string path)
    {
        // Indexing assumes the key exists, which the constructor guarantees until DoDestroy clears
        // the dictionary.
        if (_type2LGameObject[place] != null)
        {
            _type2LGameObject[place].LoadGameObject(path);
        }
    }
    protected override void CleanGameObject()
    {
        if (_requestAnimator)
        {
            // Detaches the Animator of the instance being returned to the pool; InitAnimator sets
            // a new one after the next load.
            _wAnimator.animator = null;
        }
        _collider = null;
        _collider2D = null;
        base.CleanGameObject();
    }
    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (loadGameobject != null)
        {
            _collider = loadGameobject.GetComponent<Collider>();
            _collider2D = loadGameobject.GetComponent<Collider2D>();
            InitAnimator();
        }
    }
    private void InitAnimator()
    {
        if (_requestAnimator)
        {
            Animator a = null;
            if (loadGameobject != null)
            {
                a = loadGameobject.GetComponent<Animator>();
                if (a == null)
                {
                    // An Animator is added when the prefab has none, so an entity that requested
                    // animation always gets one on a loaded instance.
                    a = loadGameobject.gameObject.AddComponent<Animator>();
                }
                a.enabled = true;
            }
            // With no loaded object, this assigns null, which leaves the animator detached.
            _wAnimator.animator = a;
        }
    }
    protected virtual void OnEnterState(Type stateType) { }
    protected virtual void OnLeaverState(Type stateType) { }
    public override void DoUpdate()
    {
        base.DoUpdate();
        foreach (EEntityPartsType type in _allAssemblyType)
        {
            if (_type2LGameObject[type] != null)
                _type2LGameObject[type].DoUpdate();
        }
        if (_machine != null)
        {
            _machine.DoUpdate();
        }
        if (_wAnimator != null && _requestAnimator)
        {
            _wAnimator.Update();
        }
    }
    public override void DoFixedUpdate()
    {
        base.DoFixedUpdate();
        foreach (EEntityPartsType type in _allAssemblyType)
        {
            if (_type2LGameObject[type] != null)
                _type2LGameObject[type].DoFixedUpdate();
        }
        if (_machine != null)
        {
            _machine.DoFixedUpdate();
        }
    }
    public override void DoLateUpdate()
    {
        base.DoLateUpdate();
        foreach (EEntityPartsType type in _allAssemblyType)
        {
            if (_type2LGameObject[type] != null)
                _type2LGameObject[type].DoLateUpdate();
        }
        if (_machine != null)
        {
            _machine.DoLateUpdate();
        }
    }
    public override void DoOnGUI()
    {
        base.DoOnGUI();
        foreach (EEntityPartsType type in _allAssemblyType)
        {
            if (_type2LGameObject.ContainsKey(type) && (_type2LGameObject[type] != null))
                _type2LGameObject[type].DoOnGUI();
        }
        if (_machine != null)
        {
            _machine.DoOnGUI();
        }
    }
    public override void DoClean()
    {
        base.DoClean();
        foreach (EEntityPartsType type in _allAssemblyType)
        {
            if (_type2LGameObject[type] != null)
                _type2LGameObject[type].DoClean();
        }
        if (_machine != null)
        {
            _machine.DoClean();
        }
    }
    public override void DoDestroy()
    {
        // A second call returns early, since the base marks the object released.
        if (isReleased)
        {
            return;
        }
        foreach (EEntityPartsType type in _allAssemblyType)
        {
            if (_type2LGameObject[type] != null)
                _type2LGameObject[type].DoDestroy();
        }
        // Parts are destroyed before the dictionary is cleared; after this, calling
        // LoadGameObject(place, path) would fail on the missing key.
        _type2LGameObject.Clear();
        if (_machine != null)
        {
            // Handlers are removed before the machine is destroyed so no state events reach a
            // destroyed entity.
            _machine.onEnterState -= OnEnterState;
            _machine.onLeaveState -= OnLeaverState;
            _machine.DoDestroy();
        }
        _machine = null;
        _collider = null;
        _collider2D = null;
        base.DoDestroy();
    }
}
