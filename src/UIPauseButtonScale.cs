/// <summary>
/// Pause-menu button that swaps its background sprite: normal when enabled or unpressed,
/// highlighted when pressed, after passing itself to the pause screen's UnpressSelectedButton. If
/// no background is assigned, the first child UISprite is used.
/// </summary>
public class UIPauseButtonScale : UIButtonScaleSelection
{
		public int _id;
		public UISprite background;
		public string m_normalSprite = "Btn_generic_up";
		public string m_highlightedSprite = "Btn_generic_selected";

		void OnEnable ()
		{
				if (background == null)
						background = GetComponentInChildren<UISprite> ();

				background.spriteName = m_normalSprite;
		}

		public override void OnPress (bool isPressed)
		{
				base.OnPress (isPressed);
				UIPauseScreen.Instance.UnpressSelectedButton (gameObject.GetComponent<UIPauseButtonScale> ());
				background.spriteName = m_highlightedSprite;

		}

		public override void Unpressed ()
		{
				base.Unpressed ();
				background.spriteName = m_normalSprite;
		}
}
