using System;

[Serializable]
public class UsedForStep
{
	public string name;

	public virtual bool CanBeFinished(string function, string id)
	{
		return true;
	}
}
