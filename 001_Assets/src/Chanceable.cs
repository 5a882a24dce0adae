using System;

[Serializable]
public class Chanceable
{
	public float chance;
}
