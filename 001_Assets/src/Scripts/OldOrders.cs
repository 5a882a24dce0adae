/*
 * Holds a gangster's cover flag, opponent and support ids, and supporter list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class OldOrder
{
	public bool covered = false;
	public int opponentId = -1;
	public int supportId = -1;
	public List<Gangster> supporters = new List<Gangster>();
}
