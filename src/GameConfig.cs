/// <summary>
/// Fixed numbers of the game: the stages that the save data holds (castle 0-19, swamp 20-39,
/// forest 40-58 and the king's stage 59).
/// </summary>
public static class GameConfig {
	
	public const int StagesTotalCount = 60;
}
