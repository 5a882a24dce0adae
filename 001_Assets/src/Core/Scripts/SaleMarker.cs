/*
 * Shows a sale percentage and the time left, and deactivates itself once that time has run out.
 */
using UnityEngine;
using Zenmetor.Localization;

public class SaleMarker : MonoBehaviour {

	public SpriteText textAmount;
	public SpriteText textTime;
	public GameObject timer;

	public void SetData(int amount){
		textAmount.Text = string.Format("{0}%", amount);
	}

	public void SetVisible(bool visible){
		gameObject.SetActiveRecursively(visible);
	}

	public void SetLeftTime(System.TimeSpan leftTime){
		string text = string.Empty;
		if(leftTime > System.TimeSpan.Zero){
			if(!gameObject.active){
				gameObject.SetActiveRecursively(true);
			}

			// A day or more uses the localized days text. Less shows hours:minutes:seconds, so 5 h
			// 3 min 9.7 s gives 05:03:09.
			int days = (int)(leftTime.TotalDays);
			if(days >= 1){
				text = string.Format(Strings.GetString("IDS_TEXTS_LEFT_SALE_DAYS"), days);
			}else{
				text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)leftTime.TotalHours, (int)(leftTime.TotalMinutes) % 60, (int)leftTime.TotalSeconds % 60);
			}

			textTime.Text = text;
		}else{
			if(gameObject.active){
				gameObject.SetActiveRecursively(false);
			}
		}

	}
}
