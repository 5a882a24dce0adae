/*
 * Keeps a fixed number of cells stacked evenly over the area's height, each showing at most one of
 * several prefab variants. Init clones every prefab once per cell, except the one marked for
 * on-demand creation, positions the clones and deactivates them. Setup activates the chosen
 * variant in a cell and hides the others, and GetCell returns a component from what a cell
 * currently shows.
 */
using UnityEngine;

public class MultiPrefabsController : MonoBehaviour
{
	public SpriteRoot area;
	public GameObject[] prefabs;
	public int cellCount = 2;
	/// <summary>
	/// The value -1 matches no prefab; a matching prefab is cloned only when Setup first asks for
	/// it.
	/// </summary>
	public int prefabForSingleInstantiate = -1;

	/// <summary>
	/// Indexed [prefab][cell]; an entry stays null until its clone is created.
	/// </summary>
	private GameObject[][] prefabGameObjects;
	private GameObject[] cells;
	private bool _wasInitialized;
	
	private void Awake()
	{
		Init();
	}
	
	public T GetCell<T>(int index) where T : MonoBehaviour
	{
		if (cells[index] == null) {
			return null;
		}
		return cells[index].GetComponent<T>();
	}

	public void Setup(int cellIndex, int prefabIndex)
	{
		// Guards against Setup being called before Awake has run Init.
		if ( _wasInitialized == false )
		{
			Init();
		}
		
		for (int i = 0; i < prefabs.Length; i++) {
			if (i != prefabIndex && prefabGameObjects[i][cellIndex] != null) {
				SetActive(prefabGameObjects[i][cellIndex], false);
			}
		}
		// A negative prefabIndex leaves the cell empty after every variant has been hidden.
		if (prefabIndex > -1) {
			if (prefabGameObjects[prefabIndex][cellIndex] == null) {
				InitPrefab(prefabIndex, cellIndex);
			}
			cells[cellIndex] = prefabGameObjects[prefabIndex][cellIndex];
			SetActive(cells[cellIndex], true);
		} else {
			cells[cellIndex] = null;
		}
	}
	
	private void Init()
	{
		cells = new GameObject[cellCount];
		
		prefabGameObjects = new GameObject[prefabs.Length][];
		for (int prefabIndex = 0; prefabIndex < prefabs.Length; prefabIndex++)
		{
			prefabGameObjects[prefabIndex] = new GameObject[cellCount];

			if (prefabIndex != prefabForSingleInstantiate)
			{
				for (int cellIndex = 0; cellIndex < cellCount; cellIndex++)
				{				
					InitPrefab(prefabIndex, cellIndex);
				}
			}
		}
		// Rescans so the container picks up the new clones.
		GetComponent<PageListItemContainer>().ScanChildren();

		_wasInitialized	= true;
	}
	
	private void InitPrefab(int prefabIndex, int cellIndex)
	{
		GameObject newPrefab = ClonePrefab(prefabs[prefabIndex]);
		prefabGameObjects[prefabIndex][cellIndex] = newPrefab;
		// Splits the height into cellCount bands and centers each clone in its band. With height
		// 100 and 2 cells, cell 0 sits at y = 25 and cell 1 at y = -25.
		float y = area.height * (0.5f - ((float)cellIndex + 0.5f) / (float)cellCount);
		newPrefab.transform.localPosition = new Vector3(0, y, 0);
		newPrefab.SetActiveRecursively(false);
	}
	
	private GameObject ClonePrefab(GameObject prefab)
	{
		GameObject res = (GameObject)Instantiate(prefab);
		res.transform.parent = transform;
		return res;
	}
	
	private void SetActive(GameObject go, bool active)
	{
		if (go != null && active != go.active) {
			go.SetActiveRecursively(active);
		}
	}
}
