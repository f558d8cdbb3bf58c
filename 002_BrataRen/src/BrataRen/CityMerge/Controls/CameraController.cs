using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BrataRen.CityMerge.Controls
{
/// <summary>
/// Orbits the target at a fixed offset, turning about the world Y axis at 50 degrees per second
/// while one rotate action is held.
/// </summary>
public class CameraController : MonoBehaviour, IActionReceiver
{
    public float ZAxisDistOrig = 8.0f;
    public float YAxisDistOrig = 8.0f;
    private float ZAxisDist = 8.0f;
    private float YAxisDist = 8.0f;
    private Transform Target;
    private float YAxisRot = 0.0f;

    private Boolean RotateLeftPressed = false;
    private Boolean RotateRightPressed = false;

    public Vector3 cameraStartPos;
    public Vector3 cameraStartForward;

    public CameraController() : base()
    {
    }

    public Transform TargetObject
    {
        set { Target = value; }
    }

    private void Awake()
    {
        ZAxisDist = ZAxisDistOrig;
        YAxisDist = YAxisDistOrig;
    }

    private void Start()
    {
        //save the start location and forward vector for later use
        cameraStartPos = transform.position;
        cameraStartForward = transform.forward;

        //call the move camera function, to point the camera at the correct spot
        UpdateCameraPosition();
    }

    private void UpdateInput()
    {
        //basic rotation around the y axis
        if (RotateLeftPressed)
        {
            // Holding both directions cancels out instead of turning.
            if (!RotateRightPressed)
            {
                YAxisRot += 50f * Time.deltaTime;
            }
        }

        if (RotateRightPressed)
        {
            if (!RotateLeftPressed)
            {
                YAxisRot -= 50f * Time.deltaTime;
            }
        }

        // Keeps the angle within 0 to 360 so it does not grow without bound.
        YAxisRot = Mathf.Repeat(YAxisRot, 360.0f);
    }

    /// <summary>
    /// YAxisRot only changes inside these action callbacks, not every frame on its own.
    /// </summary>
    public bool OnActionTrigger(string actionID, EventSystem current)
    {
        switch (actionID)
        {
            case "RotateCameraCounterClockwise":
            {
                RotateRightPressed = true;
                break;
            }

            case "RotateCameraClockwise":
            {
                RotateLeftPressed = true;
                break;
            }
        }

        UpdateInput();

        return true;
    }

    public bool OnActionEnd(string actionID, EventSystem current)
    {
        switch (actionID)
        {
            case "RotateCameraCounterClockwise":
            {
                RotateRightPressed = false;
                break;
            }

            case "RotateCameraClockwise":
            {
                RotateLeftPressed = false;
                break;
            }
        }
        return true;
    }

    private void LateUpdate()
    {
        //doing all movement in late update, to make sure that the movement is always based on any
        //changes to the object it is following that were made in Update.
        UpdateCameraPosition();
    }

    private void UpdateCameraPosition()
    {
        // Nothing moves until TargetObject is set.
        if (Target == null)
            return;

        Vector3 dest = Target.transform.position;
        GetTargetPositionForCamera(ref dest);

        //just a simple lerp interpolation to make the movement smoother, multiple by time.delta time to keep consistent between computers
        transform.position = Vector3.Lerp(transform.position, dest, Time.deltaTime * 3.0f);

        Quaternion destAngle = Quaternion.LookRotation(Target.transform.position - dest);
        Quaternion currentAngle = transform.localRotation;
        transform.localRotation = Quaternion.Lerp(currentAngle, destAngle, Time.deltaTime * 3.0f);
    }

    void GetTargetPositionForCamera(ref Vector3 pos)
    {
        // The offset is applied before rotation, so at YAxisRot 0 the camera sits ZAxisDist along
        // -X and YAxisDist above the target.
        pos += Vector3.left * ZAxisDist;
        pos += Vector3.up * YAxisDist;
        pos = RotateAroundPoint(pos, Target.position, Quaternion.Euler(0.0f, YAxisRot, 0.0f));
    }

    private Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
    {
        return angle * (point - pivot) + pivot;
    }
}
}
