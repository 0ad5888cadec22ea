/// <summary>
/// How many copies of a shape a formation holds: the value plus one (see Formation.Data.Repeat).
/// </summary>
public enum Repetition {
	One,
	Two,
	Three
}
