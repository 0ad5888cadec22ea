/*
 * These tests step the engine one frame at a time with simulated mouse, key and touch input, then
 * check what the input components report. Listen makes every pan and pinch callback add a text
 * line to one shared list, with vectors cut to whole numbers, so a whole gesture sequence can be
 * compared at once. The other tests check the right stick under held keys, the orbit camera's tilt
 * and distance around a pivot away from the origin, and how long the input filter keeps a touch.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InputTests : EngineTest {
	/// <summary>
	/// All handlers attached by Listen write here, so each test clears the list between cases and
	/// every assertion sees only the events since then.
	/// </summary>
	readonly List<string> events = new List<string>();

	/// <summary>
	/// The int casts truncate toward zero, so (150.7, 320.2) reads "150,320", and the expected
	/// strings depend on that.
	/// </summary>
	static string V(Vector2 v) { return ((int)v.x) + "," + ((int)v.y); }

	SmartInputControllerPanZoom Listen(SmartInputControllerPanZoom input) {
		input.OnBeginPan += p => events.Add("begin pan " + V(p));
		input.OnMovePan += (p, total, delta) => events.Add("move pan " + V(p) + " " + V(total) + " " + V(delta));
		input.OnEndPan += (p, total, delta) => events.Add("end pan " + V(p) + " " + V(total) + " " + V(delta));
		input.OnBeginPinchRotation += (p, q) => events.Add("begin pinch " + V(p) + " " + V(q));
		// The pinch lines log the first point, the totals, the deltas and d, but not q or the last
		// argument.
		input.OnMovePinchRotation += (p, q, total, delta, d, _) => events.Add("move pinch " + V(p) + " " + V(total) + " " + V(delta) + " " + d);
		input.OnEndPinchRotation += (p, q, total, delta, d, _) => events.Add("end pinch " + V(p) + " " + V(total) + " " + V(delta) + " " + d);
		return input;
	}

	/// <summary>
	/// Buttons that are not given count as up, so Frame(x, y) releases all three; each call is
	/// exactly one engine step.
	/// </summary>
	static void Frame(float x, float y, params bool[] buttons) {
		Input.SetMousePosition(new Vector3(x, y, 0));
		for (int i = 0; i < 3; i++) Input.SetMouseButton(i, i < buttons.Length && buttons[i]);
		Engine.Step(Dt);
	}

	[Fact]
	public void MouseDragPansInsideTheScreenAreaOnly() {
		Scenes.BuildStart();
		SmartInputControllerPanZoom input = Listen(Object.FindObjectOfType<SmartInputControllerPanZoom>());

		// Traced: the first press begins at 100,300 and the next frame moves with total and delta
		// 50,20. The repeated frame at 150,320 logs nothing because nothing moved, and the release
		// at 160,330 ends with delta 0,0.
		Frame(100, 300, true);
		Frame(150, 320, true);
		Frame(150, 320, true);
		Frame(160, 330, true);
		// The state is checked before the release, while one button is still held.
		Assert.Equal(SmartInputControllerPanZoom.GestureState.ONE_FINGER_DOWN, input.CurrentGestureState);
		Frame(160, 330);
		Assert.Equal(new[] {
			"begin pan 100,300", "move pan 150,320 50,20 50,20", "move pan 160,330 60,30 10,10", "end pan 160,330 60,30 0,0"
		}, events);

		// A press below the area (y < 227) starts nothing; presses on its corners do.
		events.Clear();
		// Dragging while still held into the area at 200,300 (next line) does not start a pan, so
		// the release logs nothing either.
		Frame(100, 226, true);
		Frame(200, 300, true);
		Frame(200, 300);
		Assert.Empty(events);
		Frame(0, 227, true);
		Frame(0, 227);
		Frame(1024, 712, true);
		Assert.Equal(new[] { "begin pan 0,227", "end pan 0,227 0,0 0,0", "begin pan 1024,712" }, events);
	}

	[Fact]
	public void SecondButtonTurnsThePanIntoAPinch() {
		SmartInputControllerPanZoom input = Listen(new GameObject("Input").AddComponent<SmartInputControllerPanZoom>());
		// A component added bare gets a default ScreenT here, since it is not taken from the start
		// scene.
		input.ScreenProperties = new SmartInputControllerPanZoom.ScreenT();

		Frame(200, 300, true);
		// With one mouse both pinch points are the mouse position, and the pan ends with zero
		// totals before the pinch begins.
		Frame(220, 300, true, true);
		Frame(230, 310, true, true);
		Assert.Equal(SmartInputControllerPanZoom.GestureState.TWO_FINGER_DOWN, input.CurrentGestureState);
		Frame(230, 310);
		Assert.Equal(new[] {
			"begin pan 200,300", "end pan 200,300 0,0 0,0", "begin pinch 220,300 220,300",
			"move pinch 230,310 20,20 20,20 0", "end pinch 230,310 20,20 0,0 0"
		}, events);
		Assert.Equal(SmartInputControllerPanZoom.GestureState.NONE_FINGER, input.CurrentGestureState);

		// A pinch whose one button is let go with the mouse still ends there.
		events.Clear();
		Frame(200, 300, true, true);
		// Letting go of button 0 alone ends the pinch, and the button still held starts no pan.
		Frame(200, 300, false, true);
		Assert.Equal(new[] { "begin pinch 200,300 200,300", "end pinch 200,300 0,0 0,0 0" }, events);
		Assert.Equal(SmartInputControllerPanZoom.GestureState.NONE_FINGER, input.CurrentGestureState);

		// A pan moved to a second button pressed with the mouse still; both let go at once end it and begin nothing.
		events.Clear();
		Frame(200, 300);
		Frame(200, 300, true);
		// With the mouse still, the second button ends the pan and a new pan begins instead of a
		// pinch; the release on the next line ends that one.
		Frame(200, 300, true, true);
		Frame(200, 300);
		Assert.Equal(new[] { "begin pan 200,300", "end pan 200,300 0,0 0,0", "begin pan 200,300", "end pan 200,300 0,0 0,0" }, events);
		Assert.Equal(SmartInputControllerPanZoom.GestureState.NONE_FINGER, input.CurrentGestureState);
	}

	[Fact]
	public void HeldKeysKeepTheRightStickAtEveryPhysicsStep() {
		RaltazoInput input = new GameObject("Input").AddComponent<RaltazoInput>();
		GameObject vita = new GameObject("VitaController");
		vita.transform.parent = input.transform;
		vita.AddComponent<RaltazoVitaController>();
		Vector2 right = Vector2.zero;
		// Only Axis2 updates are kept in right; other axes are ignored.
		input.OnAxisStickUpdate += (axis, v) => { if (axis == RaltazoInput.AxisStick.Axis2) right = v; };

		Input.SetKey(KeyCode.W, true);
		Input.SetKey(KeyCode.D, true);
		// Traced: W and D held for 0.2 s give (1,1); swapping D for A flips x, giving (-1,1).
		Engine.Run(0.2f, Dt);
		Assert.Equal(new Vector2(1, 1), right);
		Input.SetKey(KeyCode.D, false);
		Input.SetKey(KeyCode.A, true);
		Engine.Run(0.2f, Dt);
		Assert.Equal(new Vector2(-1, 1), right);
	}

	[Fact]
	public void TheOrbitCameraKeepsItsTiltOnAPivotAwayFromTheOrigin() {
		GameObject go = new GameObject("CameraRig");
		// The object stays inactive while references are set, so the component's startup runs at
		// SetActive(true) with them in place.
		go.SetActive(false);
		ShiftViewerCameraController rig = go.AddComponent<ShiftViewerCameraController>();
		rig.RaycastCamera = new GameObject("Camera").AddComponent<Camera>();
		rig.RaycastCamera.transform.position = new Vector3(0, 10, 30);
		rig.RaycastCamera.transform.rotation = Quaternion.Euler(0, 180, 0);
		rig.referenceRotateTransform = new GameObject("Pivot").transform;
		rig.referenceRotateTransform.position = new Vector3(0, 0, 10);
		rig.mSmartInputControllerPanZoom = go.AddComponent<SmartInputControllerPanZoom>();
		rig.rotation = new ShiftViewerCameraController.RotationDef();
		go.SetActive(true);

		// Looking level from 10 above the pivot: placed on its orbit, it still looks level.
		Vector3 forward = rig.RaycastCamera.transform.forward;
		Assert.True(Vector3.Distance(Vector3.back, forward) < 0.001f, "forward " + forward);
		// The expected distance is from (0,10,30) to the pivot (0,0,10): √(100+400) ≈ 22.361,
		// compared to 3 decimal places.
		Assert.Equal(Vector3.Distance(new Vector3(0, 10, 30), new Vector3(0, 0, 10)), Vector3.Distance(rig.RaycastCamera.transform.position, new Vector3(0, 0, 10)), 3);
	}

	[Fact]
	public void InputFilterKeepsTheTouchesOfTheLastPhysicsStep() {
		new GameObject("Input").AddComponent<RaltazoInputFilter>();
		Assert.False(Input.simulateMouseWithTouches);

		Input.SetTouches(new Touch { fingerId = 3, position = new Vector2(10, 20), phase = TouchPhase.Began });
		Engine.Step(0.02f);
		// The touches are cleared after the step, yet GetTouch(0) still returns the touch seen in
		// it; the following step empties the list.
		Input.SetTouches();
		Assert.Equal(3, RaltazoInputFilter.GetTouch(0).fingerId);
		Assert.Equal(new Vector2(10, 20), RaltazoInputFilter.GetTouch(0).position);
		Engine.Step(0.02f);
		Assert.Empty(RaltazoInputFilter.touches);
	}
}
