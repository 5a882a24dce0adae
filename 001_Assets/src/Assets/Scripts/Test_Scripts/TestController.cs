/*
 * Measures and displays how long one instantiation of each of four prefabs takes under a shared
 * "Content" parent. Start finds or creates that parent; every timing handler then depends on it.
 * Other handlers switch GameManager states, keep the parent across scene loads, or empty it.
 */
using UnityEngine;

public class TestController : MonoHelper
{
	public SpriteText text;

	private GameObject _parent;
	public GameObject prefab1;
	public GameObject prefab2;
	public GameObject prefab3;
	public GameObject prefab4;
	
	/// <summary>
	/// Start time of the latest timed press, shared by all four timing handlers and overwritten on
	/// each press.
	/// </summary>
	private float _t0;
	
	private string prefabName = string.Empty;

	private void Start()
	{
		_parent = GameObject.Find("Content");
		// Only a newly created Content object is moved to z 1000; a found one keeps its position.
		if (_parent == null)
		{
			_parent = new GameObject("Content");
			_parent.transform.localPosition = new Vector3(0, 0, 1000);
		}
	}
	
	private void OnButton1()
	{
		// realtimeSinceStartup ignores Time.timeScale, so the timing stays real even when the game
		// is paused.
		_t0 = Time.realtimeSinceStartup;
		prefabName = "SlicedSprite";
		CreatePrefab(prefab1, _parent.transform);
		float dt = Time.realtimeSinceStartup - _t0;
		
		text.Text = "Instantiate: " + prefabName + " " + dt + "s";
	}
	
	private void OnButton2()
	{
		_t0 = Time.realtimeSinceStartup;
		prefabName = "PackedSprite";
		CreatePrefab(prefab2, _parent.transform);
		float dt = Time.realtimeSinceStartup - _t0;
		
		text.Text = "Instantiate: " + prefabName + " " + dt + "s";
	}
	
	private void OnButton3()
	{
		_t0 = Time.realtimeSinceStartup;
		prefabName = "CompositeFrame";
		CreatePrefab(prefab3, _parent.transform);
		float dt = Time.realtimeSinceStartup - _t0;
		
		text.Text = "Instantiate: " + prefabName + " " + dt + "s";
	}
	
	private void OnButton4()
	{
		_t0 = Time.realtimeSinceStartup;
		prefabName = "TiledSprite Simple";
		CreatePrefab(prefab4, _parent.transform);
		float dt = Time.realtimeSinceStartup - _t0;
		
		text.Text = "Instantiate: " + prefabName + " " + dt + "s";
	}
	
	private void OnButtonBack()
	{
		GameManager.instance.GoToState(GameManager.State.MAP_DISTRICT);
	}
	
	private void OnButtonReload()
	{
		GameManager.instance.GoToState(GameManager.State.DEBUG);
	}
	
	private void OnButtonDontDestroy()
	{
		// Keeps the parent and any instances under it alive across scene loads.
		DontDestroyOnLoad(_parent);
	}
	
	private void OnButtonClear()
	{
		Utils.DestroyAllChildren(_parent.transform);
	}
}
