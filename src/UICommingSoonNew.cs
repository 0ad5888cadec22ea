/// <summary>
/// Next stores UILevelSelection.index as the selection, calls TurnOnCurve(false) and LoadKrinkles,
/// then opens the level-selection screen matching the saved keyboard setting.
/// </summary>
public class UICommingSoonNew : UIScreen
{
	private void Next()
	{
		PresentationManager.SetSelected(UILevelSelection.index);
		VisualSceneLoader.Instance.TurnOnCurve(false);
		PresentationManager.LoadKrinkles();
		if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard)
		{
			UIManager.ChangeToScreen("LevelSelection_K", false);
		}
		else
		{
			UIManager.ChangeToScreen("LevelSelection", false);
		}
	}
}
