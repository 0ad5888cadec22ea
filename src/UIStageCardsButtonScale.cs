/*
 * Stage-selection card button that finds its background, star and crown sprites under fixed child
 * paths and shows its stage id on its label. On press it passes itself to the shared selection
 * instance's UnpressSelectedButton and switches to the selected card sprite; Unpressed switches
 * back to the body sprite. SetEnabled either greys the card and label and turns off its collider,
 * or restores a white tint and shows stars and crown from the stage's progress.
 */
using UnityEngine;

public class UIStageCardsButtonScale : UIButtonScaleSelection
{
    public string m_stageID;
    public UILabel m_stageNumberLabel;

    private UISprite bgCard;
    private UISprite star1;
    private UISprite star2;
    private UISprite star3;
    private UISprite crown;


    public BoxCollider ButtonBoxCollider
    {
        get { return m_boxCollider; }
        set { m_boxCollider = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        // These child paths must exist: Find returns null otherwise, and GetComponent on it
        // throws.
        bgCard = transform.Find("Stagecard").GetComponent<UISprite>();
        star1 = transform.Find("Star1/IconStar").GetComponent<UISprite>();
        star2 = transform.Find("Star2/IconStar").GetComponent<UISprite>();
        star3 = transform.Find("Star3/IconStar").GetComponent<UISprite>();
        crown = transform.Find("FlawlessVictory/Crown").GetComponent<UISprite>();
    }

    protected override void Start()
    {
        // Guarded by the inherited m_started flag, so the label is written only while that flag is
        // false.
        if (!m_started)
        {
            m_stageNumberLabel.text = m_stageID;
        }
        base.Start();

    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }


    public override void OnPress(bool isPressed)
    {       
        base.OnPress(isPressed);
        if (enabled)
        {
            UIStageCardsSelection.Instance.UnpressSelectedButton(gameObject.GetComponent<UIStageCardsButtonScale>());
        }
        // Outside the enabled check, so the card still shows as selected while this component is
        // disabled.
        GameObject selectedCard = transform.Find("Stagecard").gameObject;
        selectedCard.GetComponent<UISprite>().spriteName = "stagecard_selected";
    }

    public override void Unpressed()
    {
        base.Unpressed();
        GameObject selectedCard = transform.Find("Stagecard").gameObject;
        selectedCard.GetComponent<UISprite>().spriteName = "stagecard_body";
    }

    protected override void OnHover(bool isOver)
    {
        base.OnHover(isOver);
    }

    public void SetEnabled(bool enable, GameProgress.Stage stage)
    {
        star1.gameObject.SetActive(enable);
        star2.gameObject.SetActive(enable);
        star3.gameObject.SetActive(enable);
        crown.gameObject.SetActive(enable);
        GetComponent<Collider>().enabled = enable;
        // Activating the star and crown objects is not enough on its own; SetScore then turns
        // individual sprites on or off by score.
        if (enable)
        {
            bgCard.color = new Color(1, 1, 1);
            m_stageNumberLabel.color = new Color(1, 1, 1);
            SetScore(stage);
        }
        else
        {
            bgCard.color = new Color(0.33f, 0.33f, 0.33f);
            m_stageNumberLabel.color = new Color(0.33f, 0.33f, 0.33f);
        }

    }

    private void SetScore(GameProgress.Stage stage)
    {
        // Example: starCount 2 shows star1 and star2 and hides star3; zero shows no stars.
        star1.enabled = stage.starCount > 0;
        star2.enabled = stage.starCount > 1;
        star3.enabled = stage.starCount > 2;
        crown.enabled = stage.flawlessVictory;
    }
}
