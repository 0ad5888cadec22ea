/*
 * Orbits a camera around a reference transform's position, driven by pan and pinch events from
 * SmartInputControllerPanZoom and, when RaltazoInput.useCursor is set, by a stick and two triggers
 * applied every frame. Panning turns drag pixels into yaw and pitch, and pinching changes the
 * orbit radius. Both rebuild the camera from the shared reference point, radius and the angle
 * offset captured in Awake. Begin handlers must run before moves, because they re-read the
 * reference point and radius that the moves work from.
 */
using UnityEngine;

public class ShiftViewerCameraController : MonoBehaviour 
{
    /// <summary>
    /// Multipliers scale screen drags into degrees, yAngle bounds yaw either side of a 180 degree
    /// heading, xAngleMinimum is the lowest pitch, and distanceMin/distanceMax bound the orbit
    /// radius.
    /// </summary>
    [System.Serializable]
    public class RotationDef
    {
        public float distanceToVirtualPlane;
        public float yAngleMultiplier = 90f*2;
        public float xAngleMultiplier = 90f;
        public float xAngleMinimum = 20f;
        public float yAngle = 45;

        public float distanceMin = 3;
        public float distanceMax = 10;
    }

    public Transform referenceRotateTransform;
    public Camera RaycastCamera;
    public SmartInputControllerPanZoom mSmartInputControllerPanZoom;

    Plane mPanPlane;
    Vector3 mPanTerrainPointInPlane;

    Vector3 mZoomPlanePosHelper;
    float mZoomDistanceHelper;
    Vector3 mRotationReferencePoint;
    float mAngleOffset;
    
    Vector2 joystickMovement = Vector2.zero;
    float joystickZoom;

    public float stickMovementSpeed = 5;
    public float stickZoomSpeed = 5;

    public RotationDef rotation;

    private void Awake()
    {        
        // Vector3.Angle is unsigned, so the stored offset is zero or negative; re-applied as a
        // local x rotation after each rebuild, it keeps the reference point off the view centre by
        // the angle it had at start.
        mAngleOffset = -Vector3.Angle(referenceRotateTransform.position - RaycastCamera.transform.position, RaycastCamera.transform.forward);
        
        mRotationReferencePoint = referenceRotateTransform.position;
        mZoomPlanePosHelper = mRotationReferencePoint;
        mZoomDistanceHelper = (mZoomPlanePosHelper - RaycastCamera.transform.position).magnitude;

        setPositionComputed();
    }

    /// <summary>
    /// Faces the reference point, clamps the resulting Euler angles, backs the camera off by the
    /// radius along its new forward so the point sits straight ahead, then tilts it by the stored
    /// offset.
    /// </summary>
    void setPositionComputed()
    {
        RaycastCamera.transform.LookAt(mRotationReferencePoint);
        Quaternion originalRotation = RaycastCamera.transform.rotation;

        Vector3 rotation = originalRotation.eulerAngles;
        rotation.z = 0;
        
        // Shifts yaw so 180 maps to 0, giving a signed range to clamp; e.g. a yaw of 90 becomes
        // -90, is clamped to -45 with the default yAngle, and ends as -225, the same heading as
        // 135.
        rotation.y += 180;
        if (rotation.y > 180) rotation.y -= 360;

        rotation.y = Mathf.Clamp(rotation.y, -this.rotation.yAngle, this.rotation.yAngle);
        rotation.y -= 180;

        // Euler x comes back in 0..360, so 350 becomes -10 here; pitch is then held between
        // xAngleMinimum and 66.98 degrees.
        if (rotation.x > 180) rotation.x -= 360;
        
        if (rotation.x > 66.98f) rotation.x = 66.98f;
        if (rotation.x < this.rotation.xAngleMinimum) rotation.x = this.rotation.xAngleMinimum;

        RaycastCamera.transform.rotation = Quaternion.Euler(rotation);

        RaycastCamera.transform.position = mRotationReferencePoint - RaycastCamera.transform.forward * mZoomDistanceHelper;

        RaycastCamera.transform.Rotate(mAngleOffset, 0, 0);
    }

    void OnEnable()
    {        
        mSmartInputControllerPanZoom.OnBeginPan += OnBeginPan;
        mSmartInputControllerPanZoom.OnMovePan += OnMovePan;
        mSmartInputControllerPanZoom.OnEndPan += OnEndPan;

        mSmartInputControllerPanZoom.OnBeginPinchRotation += OnBeginPinchRotation;
        mSmartInputControllerPanZoom.OnMovePinchRotation += OnMovePinchRotation;
        mSmartInputControllerPanZoom.OnEndPinchRotation += OnEndPinchRotation;

        // In cursor mode the begin handlers run once here so the reference point and radius are
        // set before Update starts feeding joystick moves.
        if (RaltazoInput.useCursor)
        {
            OnBeginPan(Vector2.zero);
            OnBeginPinchRotation(Vector2.zero, Vector2.zero);

            RaltazoInput.Instance.OnAxisStickUpdate += OnAxisStickUpdate;
            RaltazoInput.Instance.OnAxisSingleUpdate += OnAxisSingleUpdate;
        }
    }

    void OnDisable()
    {
        mSmartInputControllerPanZoom.OnBeginPan -= OnBeginPan;
        mSmartInputControllerPanZoom.OnMovePan -= OnMovePan;
        mSmartInputControllerPanZoom.OnEndPan -= OnEndPan;

        mSmartInputControllerPanZoom.OnBeginPinchRotation -= OnBeginPinchRotation;
        mSmartInputControllerPanZoom.OnMovePinchRotation -= OnMovePinchRotation;
        mSmartInputControllerPanZoom.OnEndPinchRotation -= OnEndPinchRotation;

        // The Instance null check keeps unsubscribing from failing when RaltazoInput.Instance is
        // already null.
        if (RaltazoInput.useCursor && RaltazoInput.Instance != null)
        {
            RaltazoInput.Instance.OnAxisStickUpdate -= OnAxisStickUpdate;
            RaltazoInput.Instance.OnAxisSingleUpdate -= OnAxisSingleUpdate;
        }
    }

    void OnAxisStickUpdate(RaltazoInput.AxisStick axis, Vector2 v)
    {
        if (axis == RaltazoInput.AxisStick.Axis2)
        {
            joystickMovement = v;
        }
        // The dead zone runs on every stick update, not only Axis2, so any stick under 0.2
        // magnitude clears the movement.
        if (v.magnitude < 0.2f)
        {
            joystickMovement = Vector2.zero;
        }
    }

    void OnAxisSingleUpdate(RaltazoInput.AxisSingle axis, float f)
    {
        // L2 zooms in and R2 zooms out, because a positive distanceDelta shrinks the radius; any
        // axis under 0.2 clears the zoom.
        if (axis == RaltazoInput.AxisSingle.PS_L2)
        {
            joystickZoom = f;
        }
        else if (axis == RaltazoInput.AxisSingle.PS_R2)
        {
            joystickZoom = -f;
        }
        if (Mathf.Abs(f) < 0.2f)
        {
            joystickZoom = 0;
        }
    }

    void Update()
    {
        if (!RaltazoInput.useCursor)
        {
            return;
        }

        // Joystick input reuses the gesture handlers with zero screen points; e.g. a full stick at
        // speed 5 and 0.02 s per frame gives a 0.1 pixel pan delta.
        Vector3 screenPoint = Vector3.zero, globalDelta = Vector3.zero;


        OnMovePan(screenPoint, globalDelta, (joystickMovement * stickMovementSpeed * Time.deltaTime));
        OnMovePinchRotation(screenPoint, screenPoint, globalDelta, globalDelta, 0, (joystickZoom * stickZoomSpeed * Time.deltaTime));

    }

    /// <summary>
    /// Moving the reference transform only takes effect here, since the radius is also re-derived
    /// from the current camera position.
    /// </summary>
    public void OnBeginPan(Vector2 screenPoint)
    {       
        mRotationReferencePoint = referenceRotateTransform.position;
        mZoomPlanePosHelper = mRotationReferencePoint;
        mZoomDistanceHelper = (mZoomPlanePosHelper - RaycastCamera.transform.position).magnitude;
    }

    public void OnMovePan(Vector2 screenPoint, Vector2 globalDelta, Vector2 delta)
    {
        if (delta != Vector2.zero)
        {
            // Net yaw is yAngleMultiplier * 0.5 * delta.x / Screen.width, pitch likewise with
            // height; with the default 180 and a 1920 wide screen, a 192 pixel drag turns 9
            // degrees.
            delta *= 0.5f;
            float yAngleInDegrees = this.rotation.yAngleMultiplier * 0.5f;
            yAngleInDegrees *= delta.x / Screen.width * 2;

            float xAngleInDegrees = this.rotation.xAngleMultiplier * 0.5f;
            xAngleInDegrees *= delta.y / Screen.height*2;

            // Starting from the angles that face the reference point adds the drag to that facing
            // rather than to the offset tilt.
            RaycastCamera.transform.LookAt(mRotationReferencePoint);
            Quaternion originalRotation = RaycastCamera.transform.rotation;

            Vector3 rotation = originalRotation.eulerAngles;

            rotation.x -= xAngleInDegrees;
            rotation.y += yAngleInDegrees;
            rotation.z = 0;

            rotation.y += 180;
            if (rotation.y > 180) rotation.y -= 360;

            rotation.y = Mathf.Clamp(rotation.y, -this.rotation.yAngle, this.rotation.yAngle);
            rotation.y -= 180;

            if (rotation.x > 180) rotation.x -= 360;
            
            if (rotation.x > 66.98f) rotation.x = 66.98f;
            if (rotation.x < this.rotation.xAngleMinimum) rotation.x = this.rotation.xAngleMinimum;

            RaycastCamera.transform.rotation = Quaternion.Euler(rotation);

            RaycastCamera.transform.position = mRotationReferencePoint - RaycastCamera.transform.forward * mZoomDistanceHelper;
            RaycastCamera.transform.Rotate(mAngleOffset, 0, 0);
        }
    }
    
    void limitCameraRaycast()
    {
    }

    public void OnEndPan(Vector2 screenPoint, Vector2 globalDelta, Vector2 delta)
    {   
        if (mSmartInputControllerPanZoom.CurrentGestureState != SmartInputControllerPanZoom.GestureState.NONE_FINGER)
            return;
    }


    public void OnBeginPinchRotation(Vector2 screenPointA, Vector2 screenPointB)
    {
        mRotationReferencePoint = referenceRotateTransform.position;
        mZoomPlanePosHelper = mRotationReferencePoint;
        mZoomDistanceHelper = (mZoomPlanePosHelper - RaycastCamera.transform.position).magnitude;
    }

    public void OnMovePinchRotation(Vector2 screenPointA, Vector2 screenPointB, Vector2 globalDelta, Vector2 delta, float totalDistanceDelta, float distanceDelta)
    {        
        // Shrinks the radius by 0.025 world units per unit of distanceDelta, clamps it to 3..10 by
        // default, then rebuilds at the current facing.
        mZoomDistanceHelper -= distanceDelta * 0.025f;
        mZoomDistanceHelper = Mathf.Clamp(mZoomDistanceHelper, rotation.distanceMin, rotation.distanceMax);
        setPositionComputed();
    }
    
    public void OnEndPinchRotation(Vector2 screenPointA, Vector2 screenPointB, Vector2 globalDelta, Vector2 delta, float totalDistanceDelta, float distanceDelta)
    {        
    }

    void forceCameraToBeAboveHeightmap()
    {
    }

    void forceCameraToBeAboveHeightmapUseForward()
    {
    }

    /// <summary>
    /// Intersects the ray with the y = 0 plane; if the ray misses it, e.g. running parallel or
    /// pointing away, the ray origin is returned.
    /// </summary>
    Vector3 getWorldPositionOnGround(Ray ray)
    {
        Vector3 currentWorldPosition = ray.origin;

        Plane p = new Plane(new Vector3(0, 1, 0), Vector3.zero);
        float distance = 0;
        if (p.Raycast(ray, out distance))
        {
            currentWorldPosition += ray.direction * distance;
        }

        return currentWorldPosition;
    }

    public Vector3 getPointCameraIsLooking()
    {
        Ray ray = RaycastCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        return getWorldPositionOnGround(ray);
    }

    /// <summary>
    /// Puts WorldPosition worldDistance straight ahead along the given rotation; the orbit radius
    /// is only re-derived from this position at the next gesture begin.
    /// </summary>
    public void setCameraByReference(Quaternion rotation, Vector3 WorldPosition, float worldDistance)
    {
        RaycastCamera.transform.rotation = rotation;
        RaycastCamera.transform.position = WorldPosition - RaycastCamera.transform.forward * worldDistance;
    }

    public static void setCameraTransform(Camera camera, Quaternion rotation, Vector3 WorldPosition, float worldDistance)
    {
        camera.transform.rotation = rotation;
        camera.transform.position = WorldPosition - camera.transform.forward * worldDistance;
    }
}
