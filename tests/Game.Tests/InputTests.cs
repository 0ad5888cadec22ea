using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InputTests : EngineTest {
	readonly List<string> events = new List<string>();

	static string V(Vector2 v) { return ((int)v.x) + "," + ((int)v.y); }

	SmartInputControllerPanZoom Listen(SmartInputControllerPanZoom input) {
		input.OnBeginPan += p => events.Add("begin pan " + V(p));
		input.OnMovePan += (p, total, delta) => events.Add("move pan " + V(p) + " " + V(total) + " " + V(delta));
		input.OnEndPan += (p, total, delta) => events.Add("end pan " + V(p) + " " + V(total) + " " + V(delta));
		input.OnBeginPinchRotation += (p, q) => events.Add("begin pinch " + V(p) + " " + V(q));
		input.OnMovePinchRotation += (p, q, total, delta, d, _) => events.Add("move pinch " + V(p) + " " + V(total) + " " + V(delta) + " " + d);
		input.OnEndPinchRotation += (p, q, total, delta, d, _) => events.Add("end pinch " + V(p) + " " + V(total) + " " + V(delta) + " " + d);
		return input;
	}

	static void Frame(float x, float y, params bool[] buttons) {
		Input.SetMousePosition(new Vector3(x, y, 0));
		for (int i = 0; i < 3; i++) Input.SetMouseButton(i, i < buttons.Length && buttons[i]);
		Engine.Step(Dt);
	}

	[Fact]
	public void MouseDragPansInsideTheScreenAreaOnly() {
		Scenes.BuildStart();
		SmartInputControllerPanZoom input = Listen(Object.FindObjectOfType<SmartInputControllerPanZoom>());

		Frame(100, 300, true);
		Frame(150, 320, true);
		Frame(150, 320, true);
		Frame(160, 330, true);
		Assert.Equal(SmartInputControllerPanZoom.GestureState.ONE_FINGER_DOWN, input.CurrentGestureState);
		Frame(160, 330);
		Assert.Equal(new[] {
			"begin pan 100,300", "move pan 150,320 50,20 50,20", "move pan 160,330 60,30 10,10", "end pan 160,330 60,30 0,0"
		}, events);

		// A press below the area (y < 227) starts nothing; presses on its corners do.
		events.Clear();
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
		input.ScreenProperties = new SmartInputControllerPanZoom.ScreenT();

		Frame(200, 300, true);
		Frame(220, 300, true, true);
		Frame(230, 310, true, true);
		Assert.Equal(SmartInputControllerPanZoom.GestureState.TWO_FINGER_DOWN, input.CurrentGestureState);
		Frame(230, 310);
		Assert.Equal(new[] {
			"begin pan 200,300", "end pan 200,300 0,0 0,0", "begin pinch 220,300 220,300",
			"move pinch 230,310 20,20 20,20 0", "end pinch 230,310 20,20 0,0 0"
		}, events);
		Assert.Equal(SmartInputControllerPanZoom.GestureState.NONE_FINGER, input.CurrentGestureState);
	}

	[Fact]
	public void InputFilterKeepsTheTouchesOfTheLastPhysicsStep() {
		new GameObject("Input").AddComponent<RaltazoInputFilter>();
		Assert.False(Input.simulateMouseWithTouches);

		Input.SetTouches(new Touch { fingerId = 3, position = new Vector2(10, 20), phase = TouchPhase.Began });
		Engine.Step(0.02f);
		Input.SetTouches();
		Assert.Equal(3, RaltazoInputFilter.GetTouch(0).fingerId);
		Assert.Equal(new Vector2(10, 20), RaltazoInputFilter.GetTouch(0).position);
		Engine.Step(0.02f);
		Assert.Empty(RaltazoInputFilter.touches);
	}
}
