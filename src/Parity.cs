/// <summary>
/// Whether a spot's line or column index is even or odd; the fillings alternate on it.
/// </summary>
public enum Parity {
	Even,
	Odd
}
