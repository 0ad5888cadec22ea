/// <summary>
/// The procedural formation shapes, one for each IShape class.
/// </summary>
public enum Shape {
	Single,
	Arrow,
	Circle,
	Rectangle,
	Triangle,
	Wavy
}
