// Stand-in for EZ GUI's UIButton (EZ GUI): keeps state; on the event named by whenToInvoke it calls methodToInvoke
// on scriptWithMethodToInvoke after its input delegates; draws nothing.
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public TextureAnim[] states =
	{
		new TextureAnim { name = "Normal" },
		new TextureAnim { name = "Over" },
		new TextureAnim { name = "Active" },
		new TextureAnim { name = "Disabled" }
	};
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!TakesInput)
			return;
		base.OnInput(ref ptr);
		if (ptr.evt == whenToInvoke)
			UIManager.CallMethod(scriptWithMethodToInvoke, methodToInvoke);
	}
}
