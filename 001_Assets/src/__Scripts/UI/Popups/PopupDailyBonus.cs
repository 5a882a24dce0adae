/*
 * Daily bonus popup that lists up to two day rewards and a come-back line, sizing the panel to the
 * widest text. SetData fills the texts and starts a coroutine that expands the panel and reveals
 * each present line in turn. The close button stays hidden until the reveal ends, and closing
 * invokes actionClosed.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopupDailyBonus : WindowModal
{
	private const float ANIM1_DUR = 0.6f;

	private const float ANIM2_DUR = 0.5f;

	private const float ANIM3_DUR = 1f;

	private const float ANIM4_DUR = 1.5f;

	public const float ANIM_TOTAL_DUR = 3.6f;

	private const string CURRENCY_SEPARATOR = "       ";

	public SpriteText textTitle;

	public SpriteText textReward1;

	public SpriteText textReward2;

	public SpriteText textReward3;

	public SlicedSprite content;

	public SlicedButtonView buttonClose;

	public Transform pvtNewRank;

	public Action actionClosed;

	private void Awake()
	{
		buttonClose.SetAction(Close);
	}

	public void SetData(int day1, Money reward1, int day2, Money reward2)
	{
		textTitle.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_DAILY_BONUS_TITLE");
		float val = 0f;
		if (reward1 != null)
		{
			// The wider separator spaces out the currency icons in this reward line.
			reward1.separator = CURRENCY_SEPARATOR;
			textReward1.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_DAILY_BONUS_CONT", day1, reward1.ToIconString());
			val = Mathf.Max(val, textReward1.TotalWidth);
		}
		else
		{
			// A null reward leaves the text empty, and the coroutine skips empty lines without
			// waiting.
			textReward1.Text = string.Empty;
		}
		if (reward2 != null)
		{
			reward2.separator = CURRENCY_SEPARATOR;
			textReward2.Text = Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_DAILY_BONUS_COMUL", day2, reward2.ToIconString());
			val = Mathf.Max(val, textReward2.TotalWidth);
		}
		else
		{
			textReward2.Text = string.Empty;
		}
		textReward3.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_DAILY_BONUS_COME_BACK");
		// Width is the widest shown line plus 40 units of padding.
		val = Mathf.Max(val, textReward3.TotalWidth) + 40f;
		content.SetWidth(val);
		StartCoroutine(PlayAnimation());
		AudioManager.Play("SoundPopUpOpening");
	}

	private IEnumerator PlayAnimation()
	{
		CreatePrefab("FX/Win/WinFxPrefab", base.transform);
		content.SetHeight(32f);
		pvtNewRank.transform.localPosition = Utils.SetVectorY(pvtNewRank.transform.localPosition, 0f);
		// The close button and reward lines stay inactive until their turn, so the popup cannot be
		// closed mid-animation.
		buttonClose.gameObject.SetActiveRecursively(state: false);
		textReward1.gameObject.SetActiveRecursively(state: false);
		textReward2.gameObject.SetActiveRecursively(state: false);
		textReward3.gameObject.SetActiveRecursively(state: false);
		// Durations are divided by timeScale so each stage lasts the same real time whatever the
		// time scale.
		yield return new WaitForSeconds(0.6f / Time.timeScale);
		Vector3 pos_text = pvtNewRank.transform.localPosition;
		float t = 0f;
		bool finished = false;
		float dur = 0.5f / Time.timeScale;
		float val = 0f;
		do
		{
			if (t >= dur)
			{
				// t is clamped to dur on the last pass so the final frame lands exactly at val 1.
				t = dur;
				finished = true;
			}
			val = EZAnimation.quinticIn(t, 0f, 1f, dur);
			// The height grows from 32 to 120 while the rank pivot rises from y 0 to 42.
			content.SetHeight(32f + 88f * val);
			pos_text.y = 42f * val;
			pvtNewRank.transform.localPosition = pos_text;
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		while (!finished);
		if (!string.IsNullOrEmpty(textReward1.Text))
		{
			textReward1.gameObject.SetActiveRecursively(state: true);
			textReward1.animation.Play();
			// Each present reward waits one second after starting its animation; with both
			// present, the come-back line appears 2 seconds after the expansion.
			yield return new WaitForSeconds(1f / Time.timeScale);
		}
		if (!string.IsNullOrEmpty(textReward2.Text))
		{
			textReward2.gameObject.SetActiveRecursively(state: true);
			textReward2.animation.Play();
			yield return new WaitForSeconds(1f / Time.timeScale);
		}
		textReward3.gameObject.SetActiveRecursively(state: true);
		// The come-back line's material color is reset to white before its animation plays.
		textReward3.renderer.material.SetColor("_Color", Color.white);
		textReward3.animation.Play();
		buttonClose.gameObject.SetActiveRecursively(state: true);
		yield return null;
	}

	public override void ReleaseData()
	{
	}

	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		ReleaseData();
		CallAction(ref actionClosed);
	}
}
