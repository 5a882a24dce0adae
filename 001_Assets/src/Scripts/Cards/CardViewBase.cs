/*
 * Default card view: width 100, while binding and releasing do nothing.
 */
using UnityEngine;

public class CardViewBase : MonoHelper
{
	public virtual float Width()
	{
		return 100f;
	}
	
	public virtual void SetData(Card card)
	{
	}
	
	public virtual void ReleaseData()
	{
	}
}
