using UnityEngine;

/// <summary>
/// A logic camera driven by its own camera machine. Without a Camera it makes its own camera object.
/// </summary>
public class WCamera : WLogic
{
    Camera _camera;
    Transform _transform;
    WCameraMachine _machine;
    bool _ownObject;

    public WCamera(Camera camera)
    {
        if (camera == null)
        {
            camera = new GameObject("WCamera").AddComponent<Camera>();
            _ownObject = true;
        }
        _camera = camera;
        _transform = camera.transform;
        // Runs before a derived constructor body, so overrides must not rely on its fields.
        _machine = CreateMachine();
        if (_machine != null)
        {
            _machine.Initialize();
        }
    }

    public Transform transform { get { return _transform; } }
    public Camera camera { get { return _camera; } }

    protected virtual WCameraMachine CreateMachine()
    {
        return new WCameraMachine(this);
    }

    public override void DoUpdate()
    {
        if (_machine != null) _machine.DoUpdate();
    }

    public override void DoFixedUpdate()
    {
        if (_machine != null) _machine.DoFixedUpdate();
    }

    public override void DoLateUpdate()
    {
        if (_machine != null) _machine.DoLateUpdate();
    }

    public override void DoOnGUI()
    {
        if (_machine != null) _machine.DoOnGUI();
    }

    /// <summary>
    /// Ends the machine and the camera object it made.
    /// </summary>
    public override void DoDestroy()
    {
        if (_machine != null)
        {
            _machine.DoDestroy();
            _machine = null;
        }
        if (_ownObject && _camera != null)
        {
            GameObject.Destroy(_camera.gameObject);
        }
        base.DoDestroy();
    }
}
