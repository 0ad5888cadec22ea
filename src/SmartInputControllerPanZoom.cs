/*
 * Turns mouse buttons into touch records and runs a gesture state machine over them, raising pan
 * events for one touch and pinch-rotation events for two. Each Update, generateTouchFromMouse
 * compares the three buttons with the previous frame and emits Began, Ended or Moved touches,
 * using the button index as finger id. Update then branches on how many touches arrived.
 * gestureState and the pan and pinch fields carry a gesture across frames. Each gesture is closed
 * by an End event and a return to NONE_FINGER, and touches outside the ScreenProperties rectangle
 * do not start a gesture.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmartInputControllerPanZoom : MonoBehaviour
{
    void Awake()
    {
    }

    // Use this for initialization
    void OnEnable()
    {
        gestureState = GestureState.NONE_FINGER;
    }

    // Update is called once per frame
    void Update()
    {
        // Touches exist only for buttons that changed or moved this frame, so a button held still
        // adds nothing, and a frame with no touches leaves any pan or pinch running.
        TouchFake[] touches = generateTouchFromMouse();
        switch (touches.Length)
        {
            case 0:
                break;
            case 1:
                switch (touches[0].phase)
                {
                    case TouchPhase.Began:
                        // A lone press during a pan comes from pressing another button while the
                        // pan button is held still. The old pan ends with zero frame delta, and
                        // the new button then starts a fresh pan below: hold left, press right,
                        // and the pan on 0 ends while a pan on 1 begins.
                        if (gestureState == GestureState.ONE_FINGER_DOWN)
                        {
                            if (OnEndPan != null) OnEndPan(panCurrentPoint, panCurrentPoint - panInitialPoint, Vector2.zero);
                            gestureState = GestureState.NONE_FINGER;
                        }
                        // A lone press during a pinch likewise ends the pinch first, reporting
                        // zero frame and distance deltas.
                        if (gestureState == GestureState.TWO_FINGER_DOWN)
                        {
                            if (OnEndPinchRotation != null) OnEndPinchRotation(pinchRotationCurrentPointA, pinchRotationCurrentPointB, (pinchRotationCurrentPointA - pinchRotationInitialPointA) + (pinchRotationCurrentPointB - pinchRotationInitialPointB), Vector2.zero, pinchRotationCurrentDistance - pinchRotationInitialDistance, 0);
                            gestureState = GestureState.NONE_FINGER;
                        }
                        // Also reached right after the checks above reset the state, so one
                        // gesture can end and the next begin in the same frame. A point outside
                        // the screen area returns with no gesture active.
                        if (gestureState == GestureState.NONE_FINGER)
                        {
                            if (checkPointOutsideScreen(touches[0])) return;
                            panFinger = touches[0].fingerId;
                            panInitialPoint = touches[0].position;
                            panCurrentPoint = touches[0].position;
                            gestureState = GestureState.ONE_FINGER_DOWN;
                            if (OnBeginPan != null) OnBeginPan(panInitialPoint);
                        }
                        break;
                    case TouchPhase.Moved:
                        // Only the pan finger's movement counts. globalDelta is measured from the
                        // start point and delta from the previous move, and then the current point
                        // advances: start (100,300), last (120,300) and now (150,310) give
                        // globalDelta (50,10) and delta (30,10).
                        if (gestureState == GestureState.ONE_FINGER_DOWN && panFinger == touches[0].fingerId)
                        {
                            if (OnMovePan != null) OnMovePan(touches[0].position, touches[0].position - panInitialPoint, touches[0].position - panCurrentPoint);
                            panCurrentPoint = touches[0].position;
                        }
                        break;
                    case TouchPhase.Stationary:
                        break;
                    case TouchPhase.Ended:
                        // The state is reset before OnEndPan is raised, so handlers reading
                        // CurrentGestureState already see NONE_FINGER.
                        if (gestureState == GestureState.ONE_FINGER_DOWN && panFinger == touches[0].fingerId)
                        {
                            panFinger = -1;
                            gestureState = GestureState.NONE_FINGER;
                            if (OnEndPan != null) OnEndPan(touches[0].position, touches[0].position - panInitialPoint, touches[0].position - panCurrentPoint);
                        }
                        // One pinch button released with the mouse still: the pinch ends where it stands.
                        if (gestureState == GestureState.TWO_FINGER_DOWN && (pinchRotationFingerA == touches[0].fingerId || pinchRotationFingerB == touches[0].fingerId))
                        {
                            if (OnEndPinchRotation != null) OnEndPinchRotation(pinchRotationCurrentPointA, pinchRotationCurrentPointB, (pinchRotationCurrentPointA - pinchRotationInitialPointA) + (pinchRotationCurrentPointB - pinchRotationInitialPointB), Vector2.zero, pinchRotationCurrentDistance - pinchRotationInitialDistance, 0);
                            gestureState = GestureState.NONE_FINGER;
                        }
                        break;
                    case TouchPhase.Canceled:
                        if (gestureState == GestureState.ONE_FINGER_DOWN && panFinger == touches[0].fingerId)
                        {
                            panFinger = -1;
                            gestureState = GestureState.NONE_FINGER;
                            if (OnEndPan != null) OnEndPan(touches[0].position, touches[0].position - panInitialPoint, touches[0].position - panCurrentPoint);
                        }
                        break;
                }; break;
            case 2:
                // Two touches in one frame replace a pan with a pinch. For example, hold left and
                // then right without moving: the pan moves to the right button. Then move the
                // mouse: both buttons emit Moved, the pan ends here and a pinch begins below.
                if (gestureState == GestureState.ONE_FINGER_DOWN)
                {
                    if (OnEndPan != null) OnEndPan(panCurrentPoint, panCurrentPoint - panInitialPoint, Vector2.zero);
                    gestureState = GestureState.NONE_FINGER;
                }
                if (gestureState == GestureState.TWO_FINGER_DOWN)
                {
                    // Touches arrive ordered by button index, so index 0 is compared with finger A
                    // and index 1 with finger B. A different pair ends the current pinch, and
                    // because the state is then NONE_FINGER, the next block starts a new one in
                    // the same frame.
                    if (touches[0].fingerId != pinchRotationFingerA || touches[1].fingerId != pinchRotationFingerB)
                    {
                        if (OnEndPinchRotation != null) OnEndPinchRotation(pinchRotationCurrentPointA, pinchRotationCurrentPointB, (pinchRotationCurrentPointA - pinchRotationInitialPointA) + (pinchRotationCurrentPointB - pinchRotationInitialPointB), Vector2.zero, pinchRotationCurrentDistance - pinchRotationInitialDistance, 0);
                        gestureState = GestureState.NONE_FINGER;
                    }
                }
                if (gestureState == GestureState.NONE_FINGER)
                {
                    // Both points must lie inside the screen area and neither be a release, or no
                    // pinch begins.
                    if (checkPointOutsideScreen(touches[0]) || checkPointOutsideScreen(touches[1])) return;
                    if (touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled || touches[1].phase == TouchPhase.Ended || touches[1].phase == TouchPhase.Canceled) return;
                    pinchRotationFingerA = touches[0].fingerId;
                    pinchRotationInitialPointA = touches[0].position;
                    pinchRotationCurrentPointA = touches[0].position;

                    pinchRotationFingerB = touches[1].fingerId;
                    pinchRotationInitialPointB = touches[1].position;
                    pinchRotationCurrentPointB = touches[1].position;

                    // Initial and current distance start equal, so the first move reports the same
                    // change as both total and per-frame distance delta.
                    pinchRotationInitialDistance = Vector2.Distance(pinchRotationInitialPointA, pinchRotationInitialPointB);
                    pinchRotationCurrentDistance = pinchRotationInitialDistance;

                    // The begin event is raised before the state switches, so handlers still see
                    // NONE_FINGER.
                    if (OnBeginPinchRotation != null) OnBeginPinchRotation(pinchRotationInitialPointA, pinchRotationInitialPointB);
                    gestureState = GestureState.TWO_FINGER_DOWN;
                }
                else if (touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled || touches[1].phase == TouchPhase.Ended || touches[1].phase == TouchPhase.Canceled)
                {
                    float distance = Vector2.Distance(touches[0].position, touches[1].position);
                    if (OnEndPinchRotation != null) OnEndPinchRotation(touches[0].position, touches[1].position, (touches[0].position - pinchRotationInitialPointA) + (touches[1].position - pinchRotationInitialPointB), (touches[0].position - pinchRotationCurrentPointA) + (touches[1].position - pinchRotationCurrentPointB), distance - pinchRotationInitialDistance, distance - pinchRotationCurrentDistance);
                    gestureState = GestureState.NONE_FINGER;
                }
                else if (touches[0].phase == TouchPhase.Moved || touches[1].phase == TouchPhase.Moved)
                {
                    float _distance = Vector2.Distance(touches[0].position, touches[1].position);
                    if (OnMovePinchRotation != null) OnMovePinchRotation(touches[0].position, touches[1].position, (touches[0].position - pinchRotationInitialPointA) + (touches[1].position - pinchRotationInitialPointB), (touches[0].position - pinchRotationCurrentPointA) + (touches[1].position - pinchRotationCurrentPointB), _distance - pinchRotationInitialDistance, _distance - pinchRotationCurrentDistance);
                    pinchRotationCurrentPointA = touches[0].position;
                    pinchRotationCurrentPointB = touches[1].position;
                    pinchRotationCurrentDistance = _distance;
                }
                break;
            // Three touches start nothing; they only end a running pan or pinch, reporting the
            // last known points with zero frame deltas.
            default:
                if (gestureState == GestureState.ONE_FINGER_DOWN)
                {
                    if (OnEndPan != null) OnEndPan(panCurrentPoint, panCurrentPoint - panInitialPoint, Vector2.zero);
                    gestureState = GestureState.NONE_FINGER;
                    break;
                }
                if (gestureState == GestureState.TWO_FINGER_DOWN)
                {
                    pinchRotationFingerA = -1;
                    pinchRotationFingerB = -1;
                    gestureState = GestureState.NONE_FINGER;
                    if (OnEndPinchRotation != null) OnEndPinchRotation(pinchRotationCurrentPointA, pinchRotationCurrentPointB, (pinchRotationCurrentPointA - pinchRotationInitialPointA) + (pinchRotationCurrentPointB - pinchRotationInitialPointB), Vector2.zero, pinchRotationCurrentDistance - pinchRotationInitialDistance, 0);
                    break;
                }
                break;
        }
    }

    public bool checkPointOutsideScreen(TouchFake touch)
    {
        // The point is moved into the screen area's local frame by subtracting Offset, then tested
        // against Dimension with the edges counted as inside. With the defaults, y must lie
        // between 227 and 712, so (500,100) gives local y -127 and is outside.
        Vector2 corridenatesLocal = touch.position - this.ScreenProperties.Offset;
        if (corridenatesLocal.x < 0 || corridenatesLocal.x > this.ScreenProperties.Dimension.x || corridenatesLocal.y < 0 || corridenatesLocal.y > this.ScreenProperties.Dimension.y)
            return true;
        return false;
    }

    #region generate fake touches
    public enum GestureState
    {
        ONE_FINGER_DOWN,
        TWO_FINGER_DOWN,
        NONE_FINGER,
    }

    /// <summary>
    /// Per-button memory indexed by Unity mouse button (0 left, 1 right, 2 middle): last frame's
    /// pressed state, plus the position and Time.time of that button's last emitted touch.
    /// </summary>
    bool[] mouseState_btn = new bool[3];
    Vector2[] lastPosition = new Vector2[3];
    float[] times = new float[3];

    TouchFake[] generateTouchFromMouse()
    {
        float elepsedTime = Time.time;
        List<TouchFake> tList = new List<TouchFake>();
        bool[] new_state_btn = new bool[] { Input.GetMouseButton(0), Input.GetMouseButton(1), Input.GetMouseButton(2) };
        for (int btn = 0; btn < 3; btn++)
        {
            // On a press, deltaPosition and deltaTime run from this button's previous event, which
            // may be its last release long ago, not from the previous frame.
            if (new_state_btn[btn] == true && mouseState_btn[btn] == false)
            {
                TouchFake t = new TouchFake();
                t.fingerId = btn;
                t.phase = TouchPhase.Began;
                t.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                t.deltaPosition = t.position - lastPosition[btn];
                t.deltaTime = elepsedTime - times[btn];
                tList.Add(t);
                lastPosition[btn] = t.position;
                times[btn] = elepsedTime;
            }
            else if (new_state_btn[btn] == false && mouseState_btn[btn] == true)
            {
                TouchFake t = new TouchFake();
                t.fingerId = btn;
                t.phase = TouchPhase.Ended;
                t.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                t.deltaPosition = t.position - lastPosition[btn];
                t.deltaTime = elepsedTime - times[btn];
                tList.Add(t);
                lastPosition[btn] = t.position;
                times[btn] = elepsedTime;
            }
            else if (mouseState_btn[btn] == true)
            {
                Vector2 newPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                if (Vector2.SqrMagnitude(newPosition - lastPosition[btn]) > 0)
                {
                    TouchFake t = new TouchFake();
                    t.fingerId = btn;
                    t.phase = TouchPhase.Moved;
                    t.position = newPosition;
                    t.deltaPosition = t.position - lastPosition[btn];
                    t.deltaTime = elepsedTime - times[btn];
                    tList.Add(t);
                    lastPosition[btn] = t.position;
                    times[btn] = elepsedTime;
                }
            }
        }
        // Saved after the loop, so every button in this call was compared against the previous
        // frame's state.
        mouseState_btn[0] = new_state_btn[0];
        mouseState_btn[1] = new_state_btn[1];
        mouseState_btn[2] = new_state_btn[2];

        return tList.ToArray();
    }

    /// <summary>
    /// Touch record built from mouse input; the generator never sets tapCount, so it stays 0.
    /// </summary>
    public class TouchFake
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }
    #endregion

    #region events
    /// <summary>
    /// For both gestures, globalDelta is measured from where the gesture began and delta from the
    /// previous reported point. Pinch deltas sum the two points' shifts, and the distance deltas
    /// are the total and the per-frame change of the gap between the points.
    /// </summary>
    public delegate void DelegateOnBeginPan(Vector2 screenPoint);
    public event DelegateOnBeginPan OnBeginPan;
    public delegate void DelegateOnBeginPinchRotation(Vector2 screenPointA, Vector2 screenPointB);
    public event DelegateOnBeginPinchRotation OnBeginPinchRotation;
    public delegate void DelegateOnEndPan(Vector2 screenPoint, Vector2 globalDelta, Vector2 delta);
    public event DelegateOnEndPan OnEndPan;
    public delegate void DelegateOnEndPinchRotation(Vector2 screenPointA, Vector2 screenPointB, Vector2 globalDelta, Vector2 delta, float totalDistanceDelta, float distanceDelta);
    public event DelegateOnEndPinchRotation OnEndPinchRotation;
    public delegate void DelegateOnMovePan(Vector2 screenPoint, Vector2 globalDelta, Vector2 delta);
    public event DelegateOnMovePan OnMovePan;
    public delegate void DelegateOnMovePinchRotation(Vector2 screenPointA, Vector2 screenPointB, Vector2 globalDelta, Vector2 delta, float totalDistanceDelta, float distanceDelta);
    public event DelegateOnMovePinchRotation OnMovePinchRotation;
    #endregion

    #region public properties
    public GestureState CurrentGestureState { get { return gestureState; } }
    #endregion

    #region private variables

    GestureState gestureState = GestureState.NONE_FINGER;

    /// <summary>
    /// -1 marks no finger; the button indices used as finger ids run from 0 to 2.
    /// </summary>
    int panFinger = -1;

    Vector2 panInitialPoint;
    Vector2 panCurrentPoint;

    int pinchRotationFingerA = -1;
    int pinchRotationFingerB = -1;

    Vector2 pinchRotationInitialPointA;
    Vector2 pinchRotationInitialPointB;
    Vector2 pinchRotationCurrentPointA;
    Vector2 pinchRotationCurrentPointB;
    float pinchRotationInitialDistance;
    float pinchRotationCurrentDistance;

    [SerializeField]
    public ScreenT ScreenProperties;
    [System.Serializable]
    public class ScreenT
    {
        /// <summary>
        /// The default screen rectangle is 1024 by 485, starting at y 227, and
        /// checkPointOutsideScreen tests against it; the inspector can override these values.
        /// </summary>
        public Vector2 Dimension = new Vector2(1024, 485);
        public Vector2 Offset = new Vector2(0, 227);
    }
    #endregion
}
