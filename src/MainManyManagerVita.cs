/*
 * Main-menu handler that hides the continue button on wake and shows it when handed save data.
 * Starting a new game logs, resets the shared Vita save data, then autosaves.
 */
using UnityEngine;

public class MainManyManagerVita : MonoBehaviour
{

    public UIButton buttonContinue;
    public UIButton buttonLoad;
    public UIButton buttonNewGame;

	// Use this for initialization
	void Awake()
    {
        buttonContinue.gameObject.SetActive(false);

	}
	
    void Start()
    {
        
    }

    void OnDestroy()
    {
    }


    void ShowContinueOption(SaveDataVita saveDataVita)
    {
        buttonContinue.gameObject.SetActive(true);
    }

    void Continue()
    {
        Debug.Log("Continue");
    }

	void NewGame()
    {
        Debug.Log("NewGame");
        SaveGameVita.Instance.saveDataVita.Reset();
        // Runs after Reset so the cleared data is what gets written.
        SaveGameVita.Instance.AutoSave(null, false);
    }
}
