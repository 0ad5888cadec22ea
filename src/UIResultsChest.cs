/*
 * Plays the star-and-chest sequence on the results screen. UnlockStars animates up to count lock
 * stars, each reporting to UnlockedStar. The third star starts the lock animation, whose end opens
 * the chest, shows the gem and 2.5 s later asks the results screen for PlayVideo (victory on a
 * wave ID divisible by 20) or ShowGate. A gem that is already unlocked opens the chest at once,
 * and Skip finishes every animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIResultsChest : MonoBehaviour
{
    #region EditorVariablesDeclarations

    public List<DelayAnimation> lockStars;
    public DelayAnimation unlockAnimation;
    public GameObject lockedChest;
    public GameObject unlockedChest;
    public GameObject lockObject;
	public GameObject gema;
	public GameObject ChestGlow;

    #endregion//EditorVariablesDeclarations

    #region PrivateVariablesDeclarations

	int unlockedStars;
	bool gemUnlocked;
	int unlockedTotalStars;
	UIResultsScreen resultScreen;

    #endregion//PrivateVariablesDeclarations

    #region MonoBehaviour

    void Awake()
    {
		// The results screen must be on the same GameObject.
		resultScreen = GetComponent<UIResultsScreen>();
    }

	void OnEnable()
	{
		gema.SetActive(false);
	}
    #endregion//MonoBehaviour

    #region PublicMethods

    public void UnlockStars(int count, bool gemUnlocked)
	{
		unlockedStars = 0;
		unlockedTotalStars = count;
		this.gemUnlocked = gemUnlocked;

		if(gemUnlocked)
		{
			lockedChest.SetActive(false);
			unlockedChest.SetActive(true);
			ChestGlow.SetActive(false);
			lockObject.SetActive(false);
		}
		else
		{
			for(int i = 0; i < count && i < lockStars.Count; i++)
				lockStars[i].Animate(UnlockedStar);
		}
	}

	public void DisableChest()
	{
		lockedChest.SetActive(false);
		unlockedChest.SetActive(false);
		lockObject.SetActive(false);
	}

	public void Skip()
	{
		Debug.Log("SKIP CHESTTTTTTTTTTTTTTTTTTTT");
		unlockAnimation.Skip();
		for(int i = 0; i < unlockedTotalStars && i < lockStars.Count; i++)
			lockStars[i].Skip();
		// Only with all three stars is the chest left open, and the gem shows only if it was not
		// already unlocked.
		if(unlockedTotalStars == 3)
		{
			lockedChest.SetActive(false);
			unlockedChest.SetActive(true);
			lockObject.SetActive(false);
			gema.SetActive(!gemUnlocked);
		}
	}
    #endregion//PublicMethods

    #region PrivateMethods


	private void UnlockedStar()
	{
		unlockedStars++;
		// A disabled component stops the chain here and in UnlockedLock.
		if(unlockedStars == 3 && !gemUnlocked && this.enabled)
			unlockAnimation.Animate(UnlockedLock);
	}

	private void UnlockedLock()
	{
		if(!this.enabled)
			return;
		Debug.Log("UNLOCKED LOOOOOOOOCK");
		lockedChest.SetActive(false);
		unlockedChest.SetActive(true);
		lockObject.SetActive(false);
		SoundFXManager.Play("Victory_ChestOpened", false);
		gema.SetActive(true);
		if(GameManager.StageVictory && GameManager.LevelManager.CurrentWave.ID %20 == 0)
		{
			resultScreen.Invoke("PlayVideo", 2.5f);
		}
		else
			resultScreen.Invoke("ShowGate",2.5f);
	}

    #endregion//PrivateMethods
}
