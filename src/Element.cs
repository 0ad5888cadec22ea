/// <summary>
/// The elements of spells and damage. Values 0..4 are the five crown-jewel elements (KingAI casts
/// ints to them); Thunder, Spike and None follow.
/// </summary>
public enum Element
{
	Fire,
	Water,
	Earth,
	Air,
	Energy,
	Thunder,
	Spike,
	None
}
