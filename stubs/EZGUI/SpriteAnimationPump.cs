// Stand-in for SpriteManager 2's SpriteAnimationPump (SM2): steps every added animation once a frame.
using UnityEngine;

public class SpriteAnimationPump : MonoBehaviour
{
	static SpriteAnimationPump instance;
	static ISpriteAnimatable head;

	public static void Add(ISpriteAnimatable s)
	{
		if (s == head || s.prev != null)
			return;
		s.next = head;
		if (head != null)
			head.prev = s;
		head = s;
		if (instance == null)
		{
			GameObject go = new GameObject("SpriteAnimationPump");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<SpriteAnimationPump>();
		}
	}

	public static void Remove(ISpriteAnimatable s)
	{
		if (s.prev != null)
			s.prev.next = s.next;
		else if (head == s)
			head = s.next;
		else
			return;
		if (s.next != null)
			s.next.prev = s.prev;
		s.prev = null;
		s.next = null;
	}

	void Update()
	{
		ISpriteAnimatable s = head;
		while (s != null)
		{
			ISpriteAnimatable n = s.next;
			s.StepAnim(Time.deltaTime);
			s = n;
		}
	}
}
