/*
 * Base class that clones prefabs under a parent and looks up scene components. Every CreatePrefab
 * overload ends in the GameObject-and-Transform version, which clones the prefab, reparents the
 * clone, keeps the prefab's name and zeroes its local position. Overloads that take a name first
 * load the prefab from Resources under the UI folder prefix. CreateOnlyPrefab returns a T already
 * under the parent instead of making a new one. The class also runs one-shot actions and delayed
 * actions through coroutines.
 */
using System.Collections;
using UnityEngine;

public class MonoHelper : MonoBehaviour
{
	/// <summary>
	/// Resources-relative folder put in front of prefab names: "Button" loads "UIPrefabs/Button".
	/// </summary>
	private string UI_PREFABS_PATH = "UIPrefabs/";

	protected T CreateOnlyPrefab<T>(string prefabName, Transform parent) where T : Component
	{
		// Searches the parent and all its descendants. Once any T exists there, it is returned and
		// no new clone is made.
		T r = parent.GetComponentInChildren<T>();

		if (r == null)
		{
			return CreatePrefab<T>(prefabName, parent);
		}

		return r;
	}

	protected T CreateOnlyPrefab<T>(MonoBehaviour controller, Transform parent) where T : Component
	{
		T r = parent.GetComponentInChildren<T>();

		if (r == null)
		{
			return CreatePrefab<T>(controller, parent);
		}
		
		return r;
	}

	//T - class name of controller class of object
	//controller - reference to class of object that we instatiate - used to get related scene object (sibling script in editor)
	protected T CreatePrefab<T>(MonoBehaviour controller) where T : Behaviour
	{ 
		return CreatePrefab<T>(controller, transform);
	}
	
	protected T CreatePrefab<T>(MonoBehaviour controller, Transform parent) where T : Component
	{ 
		// Clones the controller's whole GameObject, so the controller serves as the template. T is
		// read from the clone's root only.
		GameObject newComponent = CreatePrefab(controller.gameObject, parent);
		return newComponent.GetComponent<T>();
	}

	protected T CreatePrefab<T>(GameObject prefab) where T : Component
	{
		GameObject newComponent = CreatePrefab(prefab, transform);
		return newComponent.GetComponent<T>();
	}

	protected T CreatePrefab<T>(GameObject prefab, Transform parent) where T : Component
	{ 
		GameObject newComponent = CreatePrefab(prefab, parent);
		return newComponent.GetComponent<T>();
	}

	protected GameObject CreatePrefab(GameObject prefab, Transform parent)
	{
		GameObject newComponent = Instantiate(prefab) as GameObject;
		// The clone is reparented before localPosition is zeroed, which places it at the parent's
		// origin. Resetting the name drops the "(Clone)" suffix.
		newComponent.transform.parent = parent;
		newComponent.name = prefab.name;
		newComponent.transform.localPosition = Vector3.zero;
		return newComponent;
	}

	protected T CreatePrefab<T>(string prefabName) where T : Component
	{
		return CreatePrefab<T>(prefabName, transform);
	}

	protected GameObject CreatePrefab(string prefabName, Transform parent)
	{	
		// The as-cast gives null if the asset is missing or is not a GameObject.
		GameObject prefab = Resources.Load(UI_PREFABS_PATH + prefabName) as GameObject;
		return CreatePrefab(prefab, parent);
	}

	//T - class name of controller class of object
	//prefabName - filename of prefab that we instatiate - used to find prefab 
	//parent - transform
	protected T CreatePrefab<T>(string prefabName, Transform parent) where T : Component
	{ 
		GameObject newComponent = CreatePrefab(prefabName, parent);
		return newComponent.GetComponent<T>();
	}

	protected T FindComponent<T>(string name) where T : Component 
	{ 
		T r = null;
		GameObject g = GameObject.Find(name);
		if (g != null)
			r = g.GetComponent<T>();
		return r;
	}

	protected void FindComponent<T>(ref T obj, string name) where T : Component
	{
		// Searches only while the field is still null, so a value that is already set is kept.
		if (obj == null)
			obj = FindComponent<T>(name);
	}

	protected void FindComponent(ref Camera obj, string name)
	{
		if (obj == null)
		{
			GameObject g = GameObject.Find(name);
			if (g != null)
				obj = g.GetComponent<Camera>();
		}
	}

	/// <summary>
	/// The delegate is passed by ref so that clearing it also clears the caller's stored field.
	/// </summary>
	protected void CallAction(ref System.Action action)
	{
		if (action != null)
		{
			action();
			action = null;	//make sure it is called only once
		}
	}

	public void WaitAndStartAction(float waitTime, System.Action action) 
	{
		// The coroutine belongs to this behaviour, so it ends early if the object is deactivated
		// or destroyed.
		StartCoroutine(WaitAndStartActionC(waitTime, action));
	}

	public static IEnumerator WaitAndStartActionC(float waitTime, System.Action action) 
	{
		// WaitForSeconds counts scaled time, so with a timeScale of 0 the action never fires.
		yield return new WaitForSeconds(waitTime);
		action();
	}
}
