/*
 * Shows a paged help screen whose pages and list buttons depend on a static list of content names.
 * SetContentByWave or SetAllContent fills contentToShow before Open runs. Open keeps only the
 * configured pages that hold at least one listed name, enables the matching list buttons and
 * starts in the list view. Confirming a list button runs StartCloseList, which turns the button id
 * into a page index and shows that page. Next and Previous then step through pagesToShow, and
 * closing returns to returnScreen and may start the game once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIHelpScreen : UIScreen
{
    public GameObject helpScreen;
    public GameObject listScreen;
    public GameObject leftButton;
    public GameObject rightButton;
    /// <summary>
    /// Every configured page in inspector order; pagesToShow is filtered from this list and keeps
    /// the same order.
    /// </summary>
    public List<UIHelpScreen.HelpPage> pages;
    /// <summary>
    /// Indexed from 0 to 7 by SetPagesAvailable, which always appends entry 7 last, so it needs at
    /// least eight entries.
    /// </summary>
    public List<UIHelpButtonScale> m_buttonsList;
    /// <summary>
    /// One dot per page position; EnableNavegation indexes it by page count, so it needs at least
    /// as many entries as pagesToShow.
    /// </summary>
    public List<UISprite> m_navegationDeselected;
    public List<UISprite> m_navegationSelected;
    public UIHelpButtonScale m_buttonHelp;
    /// <summary>
    /// Index into pagesToShow, not into pages.
    /// </summary>
    private int currentPage;
    private List<UIHelpScreen.HelpPage> pagesToShow;
    /// <summary>
    /// The list buttons the cursor can reach, rebuilt on each Open; indexListRestrict holds its
    /// count.
    /// </summary>
    private List<UIHelpButtonScale> currentButtonsList;
    private UIHelpButtonScale currentButton;
    private Action[] actionArrayList;
    /// <summary>
    /// Cursor position in currentButtonsList; it wraps at both ends using indexListRestrict.
    /// </summary>
    private int indexList;
    private int indexListRestrict;
    /// <summary>
    /// True while the list view is shown; both coroutines set it before their first yield, so input
    /// routing changes at once.
    /// </summary>
    private bool listOn;
    /// <summary>
    /// Current stage plus one, as computed in SetContentByWave.
    /// </summary>
    private static int currentWave;
    /// <summary>
    /// Screen name passed to UIManager.ChangeToScreen whenever the help screen exits.
    /// </summary>
    public static string returnScreen
    {
        get;
        set;
    }

    /// <summary>
    /// One-shot flag: it is cleared before GameCycle.InitGame runs, so a second exit does not start
    /// the game again.
    /// </summary>
    public static bool initGame
    {
        get;
        set;
    }

    /// <summary>
    /// Content names matched by exact string equality against HelpContent.name; Open reads its
    /// Count, so it must be set before Open.
    /// </summary>
    public static List<string> contentToShow
    {
        get;
        set;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Open()
    {
        Cursor.visible = true;
        // With nothing to show, the screen exits at once by the same path as CloseButton and
        // base.Open is never called.
        if (UIHelpScreen.contentToShow.Count == 0)
        {
            LoadingTurnOnOff.isFullscreenLoad = false;
            UIManager.ChangeToScreen(UIHelpScreen.returnScreen, false);
            if (UIHelpScreen.initGame)
            {
                UIHelpScreen.initGame = false;
                GameCycle.InitGame();
            }
        }
        else
        {
            // The HUD panel is hidden only while paused; OnDestroy shows it again under the same
            // condition.
            if (GameCycle.paused && UIHudNew.Instance != null)
            {
                UIHudNew.Instance.ShowPanel(false);
            }
            foreach (UIHelpButtonScale current in this.m_buttonsList)
            {
                current.DisableButtonBG();
            }
            // Order matters: all dots are greyed first, SetPagesAvailable builds pagesToShow, and
            // only then are the first Count dots brightened.
            this.DisableNavegation();
            this.SetPagesAvailable();
            this.EnableNavegation(this.pagesToShow.Count);
            for (int i = 0; i < this.pagesToShow.Count; i++)
            {
                this.pagesToShow[i].pageObject.SetActive(false);
            }
            this.OpenList();
            // The handler is removed in OnDestroy.
            RaltazoInput.Instance.OnButtonPress += this.OnButtonPress;
            this.leftButton.SetActive(false);
            // The right arrow appears only when there is more than one page to step to.
            this.rightButton.SetActive(this.pagesToShow.Count > 1);
            base.Open();
        }
    }

    /// <summary>
    /// Tracks the last pressed list button. A different button unpresses the previous one. Pressing
    /// the same one again confirms it: in the list view, id 7 exits and any other id opens its page
    /// through CloseList; in the page view it reopens the list. When currentButton is null the
    /// button is only stored.
    /// </summary>
    public void UnpressSelectedButton(UIHelpButtonScale pButton)
    {
        if (this.currentButton != null)
        {
            if (pButton._id != this.currentButton._id)
            {
                this.currentButton.Unpressed();
            }
            else
            {
                if (this.listOn)
                {
                    if (this.currentButton._id == 7)
                    {
                        this.CloseButton();
                    }
                    else
                    {
                        this.CloseList(this.currentButton._id);
                    }
                }
                else
                {
                    this.OpenList();
                }
            }
        }
        this.currentButton = pButton;
    }

    /// <summary>
    /// currentWave is currentStage plus one, and each threshold adds more names. For example,
    /// currentStage 10 gives wave 11 and the names EnergyBlast, Scroll, FireWall, Barrel, Food and
    /// WindBlast, since 11 passes the checks for more than 2, 6 and 10 but not 14.
    /// </summary>
    public static void SetContentByWave()
    {
        List<string> list = new List<string>();
        list.Add("EnergyBlast");
        list.Add("Scroll");
        UIHelpScreen.contentToShow = list;
        UIHelpScreen.currentWave = SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage + 1;
        if (UIHelpScreen.currentWave > 2)
        {
            UIHelpScreen.contentToShow.Add("FireWall");
        }
        if (UIHelpScreen.currentWave > 6)
        {
            UIHelpScreen.contentToShow.Add("Barrel");
            UIHelpScreen.contentToShow.Add("Food");
        }
        if (UIHelpScreen.currentWave > 10)
        {
            UIHelpScreen.contentToShow.Add("WindBlast");
        }
        if (UIHelpScreen.currentWave > 14)
        {
            UIHelpScreen.contentToShow.Add("Extra Life");
        }
        if (UIHelpScreen.currentWave > 21)
        {
            UIHelpScreen.contentToShow.Add("BoltOnWater");
            UIHelpScreen.contentToShow.Add("FireOnWater");
        }
        if (UIHelpScreen.currentWave > 22)
        {
            UIHelpScreen.contentToShow.Add("Mud");
            UIHelpScreen.contentToShow.Add("MudOnWater");
        }
        if (UIHelpScreen.currentWave > 25)
        {
            UIHelpScreen.contentToShow.Add("Moon");
        }
        if (UIHelpScreen.currentWave > 26)
        {
            UIHelpScreen.contentToShow.Add("IceOnWater");
            UIHelpScreen.contentToShow.Add("Ice");
        }
        if (UIHelpScreen.currentWave > 34)
        {
            UIHelpScreen.contentToShow.Add("Thunder");
        }
        // Broken Ring depends only on the tutorial save flag, not on the wave.
        if (SaveGameVita.Instance.saveDataVita.data.tutorialBrokenRingIsDone)
        {
            UIHelpScreen.contentToShow.Add("Broken Ring");
        }
        if (UIHelpScreen.currentWave > 36)
        {
            UIHelpScreen.contentToShow.Add("ThunderRecharge");
        }
        if (UIHelpScreen.currentWave > 41)
        {
            UIHelpScreen.contentToShow.Add("WindOnLeaves");
            UIHelpScreen.contentToShow.Add("IceOnLeaves");
            UIHelpScreen.contentToShow.Add("FireOnLeaves");
            UIHelpScreen.contentToShow.Add("MudOnLeaves");
        }
        if (UIHelpScreen.currentWave > 46)
        {
            UIHelpScreen.contentToShow.Add("Spell Overload");
        }
        if (UIHelpScreen.currentWave > 51)
        {
            UIHelpScreen.contentToShow.Add("Slow Time");
        }
    }

    /// <summary>
    /// Fixed list with every name. Repeated names do no harm: SetPagesAvailable adds each page only
    /// once, and a content object activated twice stays active.
    /// </summary>
    public static void SetAllContent()
    {
        List<string> list = new List<string>();
        list.Add("EnergyBlast");
        list.Add("FireWall");
        list.Add("WindBlast");
        list.Add("Scroll");
        list.Add("Food");
        list.Add("ExtraLife");
        list.Add("Mud");
        list.Add("Ice");
        list.Add("Thunder");
        list.Add("Broken Ring");
        list.Add("Food");
        list.Add("Slow Time");
        list.Add("ThunderRecharge");
        list.Add("Spell Overload");
        list.Add("Extra Life");
        list.Add("Barrel");
        list.Add("BoltOnWater");
        list.Add("IceOnWater");
        list.Add("FireOnWater");
        list.Add("MudOnWater");
        list.Add("WindOnLeaves");
        list.Add("IceOnLeaves");
        list.Add("FireOnLeaves");
        list.Add("MudOnLeaves");
        list.Add("Moon");
        UIHelpScreen.contentToShow = list;
    }

    /// <summary>
    /// Greys every navigation dot, including those beyond the pages in use.
    /// </summary>
    private void DisableNavegation()
    {
        foreach (UISprite current in this.m_navegationDeselected)
        {
            current.color = new Color(0.33f, 0.33f, 0.33f);
        }
    }

    private void EnableNavegation(int pages)
    {
        for (int i = 0; i < pages; i++)
        {
            this.m_navegationDeselected[i].color = new Color(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Leaves exactly one selected sprite enabled, the one at index; index must be within
    /// m_navegationSelected.
    /// </summary>
    private void NavegationSelection(int index)
    {
        foreach (UISprite current in this.m_navegationSelected)
        {
            current.enabled = false;
        }
        this.m_navegationSelected[index].enabled = true;
    }

    private void OnDestroy()
    {
        // Guarded so destroying this screen does not fail when the input instance no longer
        // exists.
        if (RaltazoInput.Instance != null)
        {
            RaltazoInput.Instance.OnButtonPress -= this.OnButtonPress;
        }
        if (GameCycle.paused && UIHudNew.Instance != null)
        {
            UIHudNew.Instance.ShowPanel(true);
        }
    }

    private void Update()
    {
        // Arrow keys page only in the page view and only when the keyboard option is saved as on.
        if (SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard && this.IsOpen && !this.listOn)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                this.Previous();
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                this.Next();
            }
        }
    }

    /// <summary>
    /// Start exits from either view. In the page view, Circle goes back to the list and R1 or L1
    /// turn pages. In the list view, Circle exits and the arrows move the cursor.
    /// </summary>
    private void OnButtonPress(RaltazoInput.Button button)
    {
        if (!LockInteraction.LockedInput())
        {
            if (this.IsOpen)
            {
                if (button == RaltazoInput.Button.Start)
                {
                    this.CloseButton();
                }
                if (!this.listOn)
                {
                    if (button == RaltazoInput.Button.PS_Circle)
                    {
                        SoundFXManager.Play("Button_Back", false);
                        this.OpenList();
                    }
                    if (button == RaltazoInput.Button.PS_R1)
                    {
                        this.Next();
                    }
                    if (button == RaltazoInput.Button.PS_L1)
                    {
                        this.Previous();
                    }
                }
                else
                {
                    if (button == RaltazoInput.Button.PS_Circle)
                    {
                        this.CloseButton();
                    }
                    // Without the cursor this returns early, which also skips the Cross check
                    // below.
                    if (!RaltazoInput.useCursor)
                    {
                        return;
                    }
                    // Down wraps forward: with 5 buttons and indexList 4, it becomes 5 % 5 = 0.
                    if (button == RaltazoInput.Button.DownArrow || button == RaltazoInput.Button.DownArrowAxis1)
                    {
                        this.indexList++;
                        this.indexList %= this.indexListRestrict;
                        this.currentButtonsList[this.indexList].OnPress(true);
                    }
                    // Up wraps back: with 5 buttons and indexList 0, it goes to -1 and then to 4.
                    if (button == RaltazoInput.Button.UpArrow || button == RaltazoInput.Button.UpArrowAxis1)
                    {
                        this.indexList--;
                        if (this.indexList < 0)
                        {
                            this.indexList += this.indexListRestrict;
                        }
                        this.currentButtonsList[this.indexList].OnPress(true);
                    }
                }
                // Cross confirms by passing currentButton to itself, which takes the matching-id
                // branch of UnpressSelectedButton.
                if (this.listOn && button == RaltazoInput.Button.PS_Cross)
                {
                    this.UnpressSelectedButton(this.currentButton);
                }
            }
        }
    }

    private void OpenList()
    {
        // Started by name, so it runs at once up to its first yield.
        base.StartCoroutine("StartOpenList");
    }

    private void CloseList(int index = -1)
    {
        base.StartCoroutine(this.StartCloseList(index));
    }

    private IEnumerator StartOpenList()
    {
        this.listOn = true;
        this.listScreen.SetActive(true);
        this.helpScreen.SetActive(false);
        // The cursor reset and highlight happen only after the frame ends, once the list objects
        // are active.
        yield return new WaitForEndOfFrame();
        this.indexList = 0;
        if (RaltazoInput.useCursor)
        {
            this.currentButtonsList[this.indexList].OnPress(true);
        }
    }

    private IEnumerator StartCloseList(int index)
    {
        this.listOn = false;
        this.listScreen.SetActive(false);
        this.helpScreen.SetActive(true);
        yield return new WaitForEndOfFrame();
        if (RaltazoInput.useCursor)
        {
            this.m_buttonHelp.OnPress(true);
        }
        // The old page is hidden before currentPage changes, otherwise it would stay visible.
        this.pagesToShow[this.currentPage].pageObject.SetActive(false);
        // This maps the list button id to a page index. Ids 0 and below go to page 0, and id 1
        // goes to page 1. With fewer than 5 pages (6 with the Broken Ring tutorial done) the id is
        // used as is; otherwise one page is skipped. For example, id 3 with 6 pages gives page 4.
        if (index <= 0)
        {
            this.currentPage = 0;
        }
        else if (index == 1)
        {
            this.currentPage = index;
        }
        else if (this.pagesToShow.Count < (SaveGameVita.Instance.saveDataVita.data.tutorialBrokenRingIsDone ? 6 : 5))
        {
            this.currentPage = index;
        }
        else
        {
            this.currentPage = index + 1;
        }
        // The left arrow follows the button id, not the resolved page. The right arrow is computed
        // after the Broken Ring adjustment below.
        this.leftButton.SetActive(index > 0);
        // Without the Broken Ring tutorial, ids above 2 move back one page. For example, with 6
        // pages and id 3 the page is first set to 4 and then to 3; with 4 pages and id 3 it
        // becomes 3 and then 2.
        if (index > 2 && !SaveGameVita.Instance.saveDataVita.data.tutorialBrokenRingIsDone)
        {
            this.currentPage--;
        }
        // The right arrow is hidden only on the last page.
        this.rightButton.SetActive(this.currentPage != this.pagesToShow.Count - 1);
        this.pagesToShow[this.currentPage].SetActive(UIHelpScreen.contentToShow);
        this.NavegationSelection(this.currentPage);
    }

    /// <summary>
    /// Does nothing while input is locked; otherwise it plays the back sound and exits as Open does
    /// when nothing is listed.
    /// </summary>
    private void CloseButton()
    {
        if (!LockInteraction.LockedInput())
        {
            SoundFXManager.Play("Button_Back", false);
            LoadingTurnOnOff.isFullscreenLoad = false;
            UIManager.ChangeToScreen(UIHelpScreen.returnScreen, false);
            if (UIHelpScreen.initGame)
            {
                UIHelpScreen.initGame = false;
                GameCycle.InitGame();
            }
        }
    }

    /// <summary>
    /// The post-increment hides the old page and then shows the next one. For example, with 3 pages
    /// and currentPage 1, the check passes because 1 &lt;= 1, page 2 is shown, and the right arrow
    /// hides because 2 &lt;= 1 is false.
    /// </summary>
    private void Next()
    {
        if (!LockInteraction.LockedInput())
        {
            if (this.currentPage <= this.pagesToShow.Count - 2)
            {
                SoundFXManager.Play("Button_Select", false);
                this.pagesToShow[this.currentPage++].pageObject.SetActive(false);
                this.pagesToShow[this.currentPage].SetActive(UIHelpScreen.contentToShow);
                this.NavegationSelection(this.currentPage);
                this.rightButton.SetActive(this.currentPage <= this.pagesToShow.Count - 2);
                this.leftButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Mirror of Next: it hides the current page, shows the one before, and hides the left arrow on
    /// reaching page 0.
    /// </summary>
    private void Previous()
    {
        if (!LockInteraction.LockedInput())
        {
            if (this.currentPage > 0)
            {
                SoundFXManager.Play("Button_Select", false);
                this.pagesToShow[this.currentPage--].pageObject.SetActive(false);
                this.pagesToShow[this.currentPage].SetActive(UIHelpScreen.contentToShow);
                this.NavegationSelection(this.currentPage);
                this.leftButton.SetActive(this.currentPage > 0);
                this.rightButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Keeps each configured page that holds any listed name, once and in configured order. It then
    /// chooses the list buttons by page count. With the tutorial done, 5 pages give buttons 0 to 4
    /// plus 7, so six reachable entries. Without it, index 2 is never used, so 3 pages give buttons
    /// 0, 1 and 3 plus 7.
    /// </summary>
    private void SetPagesAvailable()
    {
        this.pagesToShow = new List<UIHelpScreen.HelpPage>();
        this.currentButtonsList = new List<UIHelpButtonScale>();
        for (int i = 0; i < this.pages.Count; i++)
        {
            for (int j = 0; j < UIHelpScreen.contentToShow.Count; j++)
            {
                if (this.pages[i].Contains(UIHelpScreen.contentToShow[j]) && !this.pagesToShow.Contains(this.pages[i]))
                {
                    this.pagesToShow.Add(this.pages[i]);
                }
            }
        }
        int count = this.pagesToShow.Count;
        if (SaveGameVita.Instance.saveDataVita.data.tutorialBrokenRingIsDone)
        {
            // With the tutorial done, fewer than 3 pages leave only button 7, and 6 pages give the
            // same buttons as 5.
            if (count >= 3)
            {
                this.currentButtonsList.Add(this.m_buttonsList[0]);
                this.currentButtonsList.Add(this.m_buttonsList[1]);
                this.currentButtonsList.Add(this.m_buttonsList[2]);
            }
            if (count >= 4)
            {
                this.currentButtonsList.Add(this.m_buttonsList[3]);
            }
            if (count >= 5)
            {
                this.currentButtonsList.Add(this.m_buttonsList[4]);
            }
            if (count >= 7)
            {
                this.currentButtonsList.Add(this.m_buttonsList[5]);
            }
            if (count >= 8)
            {
                this.currentButtonsList.Add(this.m_buttonsList[6]);
            }
        }
        else
        {
            // Without the tutorial, fewer than 2 pages leave only button 7, and 5 pages give the
            // same buttons as 4.
            if (count >= 2)
            {
                this.currentButtonsList.Add(this.m_buttonsList[0]);
                this.currentButtonsList.Add(this.m_buttonsList[1]);
            }
            if (count >= 3)
            {
                this.currentButtonsList.Add(this.m_buttonsList[3]);
            }
            if (count >= 4)
            {
                this.currentButtonsList.Add(this.m_buttonsList[4]);
            }
            if (count >= 6)
            {
                this.currentButtonsList.Add(this.m_buttonsList[5]);
            }
            if (count >= 7)
            {
                this.currentButtonsList.Add(this.m_buttonsList[6]);
            }
        }
        // Button 7 is always added last, so moving up from the first entry lands on it.
        this.currentButtonsList.Add(this.m_buttonsList[7]);
        this.indexListRestrict = this.currentButtonsList.Count;
        foreach (UIHelpButtonScale current in this.currentButtonsList)
        {
            current.EnableButtonBG();
        }
    }

    [Serializable]
    public class HelpContent
    {
        public string name;
        public GameObject content;
    }

    [Serializable]
    public class HelpPage
    {
        public GameObject pageObject;
        public List<UIHelpScreen.HelpContent> contents;

        /// <summary>
        /// Linear, case-sensitive search by name; an empty contents list returns false.
        /// </summary>
        public bool Contains(string name)
        {
            foreach (UIHelpScreen.HelpContent current in this.contents)
            {
                if (current.name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each name is compared with every entry, so a matching content would be switched off when
        /// checked against the other names. Matches are therefore collected and only activated
        /// after the loop. The page object is shown only if something matched, and an empty names
        /// list hides the page and returns false.
        /// </summary>
        public bool SetActive(List<string> names)
        {
            bool result = false;
            List<GameObject> list = new List<GameObject>();
            foreach (string name in names)
            {
                foreach (UIHelpScreen.HelpContent entry in this.contents)
                {
                    if (entry.name == name)
                    {
                        result = true;
                        list.Add(entry.content);
                    }
                    else
                    {
                        entry.content.SetActive(false);
                    }
                }
            }
            this.pageObject.SetActive(result);
            if (result)
            {
                foreach (GameObject content in list)
                {
                    content.SetActive(true);
                }
            }
            return result;
        }
    }
}
