/*
 * Saves its starting local position on Awake, then Hide pushes it backward by
 * CombatGUI.hideDistance or restores it.
 */
using UnityEngine;

public class InfoButton : MonoBehaviour
{
	private Vector3 _awakePosition;

	public void Hide(bool hide)
	{
		transform.localPosition = Vector3.back * (hide ? CombatGUI.hideDistance : 0f) + _awakePosition;
	}
	
	void Awake()
	{
		_awakePosition = transform.localPosition;
		
		gameObject.SetActiveRecursively(false);
	}
}
