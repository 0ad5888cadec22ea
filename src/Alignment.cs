/// <summary>
/// Where a formation sits inside the spawn bounds, one for each IAlignment class.
/// </summary>
public enum Alignment {
	None,
	Left,
	Center,
	Right
}
