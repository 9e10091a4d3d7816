/*
 * Awake records this transform's local position, scale and world rotation, and Reset restores them
 * together with a 60 degree field of view on GM.MainCamera. Init hands the transform to
 * GM.MoveCamera and then resets, so it relies on Awake having run. The other members pass straight
 * through to the main camera.
 */
using UnityEngine;

public class CameraModel : UnitBehaviour
{
    private const float FOV = 60f;

    private Vector3 _initialPosition;
    private Vector3 _initialScale;
    private Quaternion _initialRotation;

    public float FieldOfView
    {
        get
        {
            return GM.MainCamera.fieldOfView;
        }
    }

    public void Init()
    {
        GM.MoveCamera(transform);
        Reset();
    }

    public void Reset()
    {
        transform.localPosition = _initialPosition;
        transform.localScale = _initialScale;
        transform.rotation = _initialRotation;
        GM.MainCamera.fieldOfView = FOV;
    }

    public void SetFOV(float fov)
    {
        GM.MainCamera.fieldOfView = fov;
    }

    public Vector3 WorldToScreenPoint(Vector3 point)
    {
        return GM.MainCamera.WorldToScreenPoint(point);
    }

    private void Awake()
    {
        // Captured once, so later moves do not change where Reset returns.
        _initialPosition = transform.localPosition;
        _initialScale = transform.localScale;
        _initialRotation = transform.rotation;
    }
}
