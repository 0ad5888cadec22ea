/// <summary>
/// The kinds of minion the king spits at the castle. KingAI's time ranges name up to three kinds with
/// their amounts, and SpitKrinklesController maps each kind to its krinkle prefab.
/// </summary>
public enum SpitKrinkleType
{
	Normal,
	Fire,
	Water,
	Earth,
	Air,
	Flyer,
	Invisible,
	Underground,
	Blink,
	Bomb
}
