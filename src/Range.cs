/// <summary>
/// An inclusive min..max pair, such as the sizes a shape allows.
/// </summary>
public class Range<T> {
	
	public T min;
	public T max;
	
	public Range(T min, T max) {
		this.min = min;
		this.max = max;
	}
}
