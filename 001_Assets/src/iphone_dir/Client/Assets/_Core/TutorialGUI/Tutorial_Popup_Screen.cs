/*
 * Full tutorial screen with main text, an optional image and sub-text, and a next button. Show
 * splits the localized string on '|' into main and sub text, stores the texture, then calls the
 * base Show. Activation runs OnEnable, which fits the image to the texture and plays the window
 * animation. It also stacks text, image, sub-text and button from top to bottom using GetHeight
 * and gap. Tapping next hides the window and finishes the tutorial's ShowScreen step.
 */
using UnityEngine;

public class TutorialScreen : TutorialWindowBase
{
	public UIButton nextButton;
	public SimpleSprite image;
	public SpriteText subText;

	Texture2D _texture;

	private void Awake()
	{
		nextButton.SetInputDelegate(OnNext);
		Hide();
	}

	private void OnEnable()
	{
		Bot.SimpleReaction("TapTutorialWindowBase", this);

		if(_texture)
		{
			Utils.FitSpriteToTexture(image, _texture);
			Utils.SetTextureToSprite(image, _texture);
		}

		float textHeight = text.UnclippedTopLeft.y - text.UnclippedBottomRight.y;
		// Empty sub-text contributes no height.
		float subTextHeight = subText.Text != string.Empty ? subText.UnclippedTopLeft.y - subText.UnclippedBottomRight.y : 0;

		text.transform.position = transform.position + Vector3.back * 2 + Vector3.down * (textHeight/2 - GetHeight()/2 + gap * 0.4f);
		image.transform.position = text.transform.position + Vector3.down * (textHeight/2 + image.height/2 + gap * 0.1f);

		if(subText.Text != string.Empty)
			subText.transform.position = image.transform.position + Vector3.back * 2 + Vector3.down * (image.height/2 + subTextHeight/2 + gap * 0.1f);

		nextButton.transform.position = transform.position + Vector3.back * 2 + Vector3.up * (nextButton.height/2 - GetHeight()/2 + gap * 0.4f);

		StartCoroutine(animation.Play(animation.clip.name, false));
	}
		
	public override float GetHeight()
	{
		float textHeight = text.UnclippedTopLeft.y - text.UnclippedBottomRight.y;
		float subTextHeight = subText.Text != string.Empty ? subText.UnclippedTopLeft.y - subText.UnclippedBottomRight.y : 0;
		// The image height is the texture height times 0.15625, so a 256-pixel texture gives 40;
		// with no texture it is 0.
		float imageHeight = _texture ? _texture.height * 0.15625f : 0;
		// Total height is the sum of the parts plus one gap and the button height.
		return textHeight + imageHeight + subTextHeight + gap + nextButton.height;
	}

	public void OnDisable()
	{
		if(animation && animation[animation.clip.name])
		{
			animation[animation.clip.name].normalizedTime = 1; //set to end frame
			animation.Sample(); //set position
		}
	}

	public void Show(string textParam, string target, CornerPos cornerPos, Vector2 offset, Texture2D texture)
	{
		_texture = texture;
						
		textParam = Zenmetor.Localization.Strings.GetString(textParam);
		// Only the first two '|' parts are used. With a split the main text is centred; otherwise
		// it is left aligned and the sub-text is cleared.
		if(textParam.Contains("|")) //Еще текста
		{
			text.Text = textParam.Split('|')[0];
			text.SetAlignment(SpriteText.Alignment_Type.Center);
			subText.Text = textParam.Split('|')[1];
		}
		else //Обычный текст
		{
			text.Text = textParam;
			text.SetAlignment(SpriteText.Alignment_Type.Left);
			subText.Text = string.Empty;
		}

		// The main text passed here has already been localized.
		base.Show(text.Text, target, cornerPos, offset);
	}

	float gap
	{
		get
		{
			// The gap is background width minus text width, cut to 75% when the image has height.
			return (back.width - (text.maxWidth))*(image.height > 0 ? 0.75f : 1);
		}
	}

	private void OnNext(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play("SoundGenericButtonTap");
		
			Hide();
			Tutorial.FinishFunctionIfExist("ShowScreen");
		}
	}

	public override void Hide()
	{
		base.Hide();

		// Clearing the texture and size on hide leaves the image at zero height until the next
		// texture is fitted.
		image.SetTexture(null);
		image.SetSize(0,0);
	}
}
