/*
 * Plays the rank-up popup in timed stages: the new rank alone first, then the panel grows to show
 * the rank reward, and finally the next-rank reward and the close button appear. SetData fills the
 * three texts, sizes the panel to the wider of the first two plus 60 and starts the PlayAnimation
 * coroutine. Closing calls actionClosed, which PopupPostCombat uses to continue its reward flow.
 */
using System.Collections;

public class PopupRankUp : WindowModal
{
	/// <summary>
	/// The four stages add up to 0.6 + 0.5 + 1.0 + 1.5 = 3.6 seconds.
	/// </summary>
	public const float ANIM_TOTAL_DUR = ANIM1_DUR + ANIM2_DUR + ANIM3_DUR + ANIM4_DUR;
	private const float ANIM1_DUR = 0.6f;
	private const float ANIM2_DUR = 0.5f;
	private const float ANIM3_DUR = 1.0f;
	private const float ANIM4_DUR = 1.5f;
	
	public SpriteText textNewRank;
	public SpriteText textRankReward;
	public SpriteText textNextRankReward;
	public SlicedSprite content;
	public SlicedButtonView buttonClose;
	public UnityEngine.Transform pvtNewRank;
	public System.Action actionClosed;
	
	void Awake()
	{
		buttonClose.SetAction(Close);
	}
	
	public void SetData(string strNewRank, string strRankReward, string strNextRankReward)
	{
		textNewRank.Text = strNewRank;
		textRankReward.Text = strRankReward;
		textNextRankReward.Text = strNextRankReward;
		float width = UnityEngine.Mathf.Max(textNewRank.TotalWidth, textRankReward.TotalWidth) + 60;
		content.SetWidth(width);
		StartCoroutine(PlayAnimation());
	}
	
	private IEnumerator PlayAnimation()
	{
		CreatePrefab("FX/Win/WinFxPrefab", transform);
	
		content.SetHeight(32);
		pvtNewRank.transform.localPosition = Utils.SetVectorY(pvtNewRank.transform.localPosition, 0.0f);
		buttonClose.gameObject.SetActiveRecursively(false);
		textRankReward.gameObject.SetActiveRecursively(false);
		textNextRankReward.gameObject.SetActiveRecursively(false);
		// The wait is divided by timeScale. WaitForSeconds counts scaled time, so at timeScale 0.5
		// this waits 1.2 scaled seconds, which is 0.6 seconds of real time.
		yield return new UnityEngine.WaitForSeconds(ANIM1_DUR / UnityEngine.Time.timeScale);

		UnityEngine.Vector3 posText = pvtNewRank.transform.localPosition;
		
		float t = 0;
		bool finished = false;
		float dur = ANIM2_DUR / UnityEngine.Time.timeScale;
		// The do-while loop clamps t to dur on the last pass, so the final frame draws with val at
		// 1: height 120 and text y 42. Halfway through the easing, val 0.5 gives height 32 + 88 ×
		// 0.5 = 76 and y 21.
		do
		{
			if (t >= dur)
			{
				t = dur;
				finished = true;
			}
      
			float val = EZAnimation.quinticIn(t, 0, 1.0f, dur);
			content.SetHeight(32 + (120 - 32) * val);
			posText.y = (100 - 58) * val;
			pvtNewRank.transform.localPosition = posText;
				
			t += UnityEngine.Time.deltaTime;
			yield return new UnityEngine.WaitForEndOfFrame();
		} while (!finished);
		textRankReward.gameObject.SetActiveRecursively(true);
		textRankReward.animation.Play();
		yield return new UnityEngine.WaitForSeconds(ANIM3_DUR / UnityEngine.Time.timeScale);

		textNextRankReward.gameObject.SetActiveRecursively(true);
		// The colour is reset to white before the animation plays on the next-rank text.
		textNextRankReward.renderer.material.SetColor("_Color", UnityEngine.Color.white);
		textNextRankReward.animation.Play();
		buttonClose.gameObject.SetActiveRecursively(true);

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
