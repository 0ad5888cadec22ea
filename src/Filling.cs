/// <summary>
/// The ways of filling a formation with prefabs, one for each IFilling class.
/// </summary>
public enum Filling {
	Uniform,
	Column,
	Line,
	Cross,
	Mixed
}
