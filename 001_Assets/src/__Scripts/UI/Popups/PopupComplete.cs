/*
 * Plays a completion banner: SetData sizes the panel to its texts, loads the clan and checker
 * icons, and starts a coroutine that expands the panel, reveals the icons and then closes the
 * popup by itself. The stages take 0.45, 0.5, 0.3 and 1.5 seconds, which add up to ANIM_TOTAL_DUR.
 */
using System.Collections;
using UnityEngine;

public class PopupComplete : WindowModal
{
	private const float ANIM1_DUR = 0.45f;

	private const float ANIM2_DUR = 0.5f;

	private const float ANIM3_DUR = 0.3f;

	private const float ANIM4_DUR = 1.5f;

	public const float ANIM_TOTAL_DUR = 2.75f;

	public SpriteText textTitle;

	public SpriteText textMessage;

	public SlicedSprite content;

	public SimpleSprite imageClanIcon;

	public SimpleSprite imageChecker;

	public Shader shaderIconFX;

	private Texture2D _texClan;

	private Texture2D _texChecker;

	private TextureStorage _textureStorage;

	private void Awake()
	{
		_textureStorage = GameManager.instance.textureStorage;
	}

	public void SetData(DataGangsterColor color, string strTitle, string strMessage)
	{
		textTitle.Text = strTitle;
		textMessage.Text = strMessage;
		// Panel width is the wider of the two texts plus 60 units of padding.
		float num = Mathf.Max(textMessage.TotalWidth, textTitle.TotalWidth) + 60f;
		content.SetWidth(num);
		// With no color the clan icon renderer stays off even when the icon object is activated
		// later.
		imageClanIcon.renderer.enabled = color != null;
		if (color != null)
		{
			_textureStorage.LoadTexture(ref _texClan, imageClanIcon, color.LoadIcon(), DataGangsterColor.RECT_ICON);
		}
		_textureStorage.LoadTexture(ref _texChecker, imageChecker, Resources.Load("Icons/Clans/WinChecker") as Texture2D, DataGangsterColor.RECT_ICON);
		StartCoroutine(PlayAnimation());
	}

	private IEnumerator PlayAnimation()
	{
		// The clan icon is hidden, and the checker collapsed to zero width with zero UV width,
		// until their reveal stages.
		imageClanIcon.gameObject.SetActiveRecursively(state: false);
		float srcImageX = imageChecker.width;
		Rect uvs_checker = new Rect(0f, 0f, 0f, 1f);
		imageChecker.SetUVs(uvs_checker);
		imageChecker.SetSize(0f, imageChecker.height);
		CreatePrefab("FX/Win/WinFxPrefab", base.transform);
		content.SetHeight(40f);
		// Dividing by timeScale keeps each stage's real duration fixed; at timeScale 2 the wait is
		// 0.225 scaled seconds, still 0.45 real seconds.
		yield return new WaitForSeconds(0.45f / Time.timeScale);
		Vector3 pos_text = textMessage.transform.localPosition;
		float t = 0f;
		bool finished = false;
		float dur = 0.5f / Time.timeScale;
		float val = 0f;
		do
		{
			// t is clamped to dur on the last pass so the final frame lands exactly at val 1.
			if (t >= dur)
			{
				t = dur;
				finished = true;
			}
			val = EZAnimation.quinticIn(t, 0f, 1f, dur);
			// The height grows from 40 to 76 while the title moves from y 6 to 22 and the message
			// from -6 to -22.
			content.SetHeight(40f + 36f * val);
			pos_text.y = 6f + 16f * val;
			textTitle.transform.localPosition = pos_text;
			pos_text.y = -6f - 16f * val;
			textMessage.transform.localPosition = pos_text;
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		while (!finished);
		imageClanIcon.gameObject.SetActiveRecursively(state: true);
		imageClanIcon.renderer.material.shader = shaderIconFX;
		imageClanIcon.animation.Play();
		t = 0f;
		finished = false;
		dur = 0.3f / Time.timeScale;
		do
		{
			if (t >= dur)
			{
				t = dur;
				finished = true;
			}
			val = EZAnimation.quarticIn(t, 0f, 1f, dur);
			// UV width and sprite width grow together, so the checker is revealed left to right
			// instead of being squeezed.
			uvs_checker.width = val;
			imageChecker.SetUVs(uvs_checker);
			imageChecker.SetSize(val * srcImageX, imageChecker.height);
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		while (!finished);
		AudioManager.Play("SoundFlash");
		yield return new WaitForSeconds(1.5f / Time.timeScale);
		// The popup closes itself; the textures are freed later in ReleaseData.
		Close();
		yield return null;
	}

	public override void ReleaseData()
	{
		_textureStorage.UnloadTexture(ref _texClan);
		_textureStorage.UnloadTexture(ref _texChecker);
	}
}
