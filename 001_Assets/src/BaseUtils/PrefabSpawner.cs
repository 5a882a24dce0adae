/*
 * Clones the prefab as a child once, either on Awake or on the first Spawn call, and returns that
 * same cached instance on every later call.
 */
using UnityEngine;

//prefab spawner
public class PrefabSpawner : MonoHelper 
{
	public GameObject prefab;
    private GameObject _gameObject;

	private void Awake()
	{
		Spawn();
	}

    public T Spawn<T>() where T : Component 
    {
        return Spawn().GetComponent<T>();
    }

    public GameObject Spawn()
    {
        if (_gameObject == null && prefab != null)
        {
            _gameObject = CreatePrefab(prefab, transform);
        }

        return _gameObject;
    }
}
