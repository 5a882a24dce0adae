using UnityEngine;

public class TutorialTip : TutorialWindowBase
{
	public UIButton closeButton;
	
	private void Awake()
	{
		closeButton.SetInputDelegate(OnClose);
		Hide();
	}

	public override void Show(string textParam, string target, CornerPos cornerPos, Vector2 offset)
	{
		// Empty text shows nothing and leaves any open tip unchanged.
		if(textParam == string.Empty)
			return;

		base.Show(textParam, target, cornerPos, offset);

		// Placed after base.Show, because it depends on the back height that Show sets.
		closeButton.transform.localPosition = 
			Vector3.up * (back.height/2 - closeButton.height/4) + //Перенесли кнопку к верхнему краю + маленько влево, чтоб лучше в угол попасть
			Vector3.right * (back.width/2 - closeButton.width/4) + 
			Vector3.back; //вывели кнопку на передний план
	}

	private void OnClose(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AudioManager.Play("SoundGenericButtonTap");
		
			Hide();
		}
	}
}
