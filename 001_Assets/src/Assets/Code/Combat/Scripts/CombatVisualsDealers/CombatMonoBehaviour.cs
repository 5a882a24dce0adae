/*
 * Base for combat scene objects. Enumerate records side, id, spawner, post and finder; SceneId and
 * SceneSide read -1 until it is called.
 */
using UnityEngine;

public class CombatMonoBehaviour : MonoBehaviour
{
	protected CombatSpawner spawner;
	public CombatFinder finder;
	public CombatPost post;
	
	private int _sceneId = -1;
	private int _sceneSide = -1;
	
	public void Enumerate(int side, int id, CombatSpawner spawner, CombatPost post, CombatFinder finder)
	{        
		this.spawner = spawner;
		this.post = post;
		this.finder = finder;
		_sceneId = id;
		_sceneSide = side;	
	}
	
	public int SceneId {
		get {
			return _sceneId;
		}
	}

	public int SceneSide {
		get {
			return _sceneSide;
		}
	}
}
