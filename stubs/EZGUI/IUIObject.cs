// Stand-in for EZ GUI's IUIObject (EZ GUI): a control that takes pointer input.
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	void OnInput(ref POINTER_INFO ptr);
}
