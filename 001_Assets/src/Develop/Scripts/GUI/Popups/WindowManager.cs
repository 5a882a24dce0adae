using System;
using System.Collections.Generic;
using UnityEngine;

public class WindowManager : MonoHelper
{
    private const string WINDOWS_PATH = "UIPrefabs/";

    public float windowRangeMin = 500f;
    public float windowRangeStep = 20f;
    public GameObject waitIndicator;

    private static WindowManager _instance = null;
    private static UIManager _uiManager = null;
    private static bool _uiEnabled = true;
    private static bool _inputBlocked = false;

    private List<GameObject> _windows = new List<GameObject>();
    private Dictionary<string, GameObject> _preloaded = new Dictionary<string, GameObject>();
    private List<GameObject> _hiddenOnLateUpdate = new List<GameObject>();
    private Queue<Action> _queue = new Queue<Action>();
    private Vector3 _waitIndicatorPosition;

    public static WindowManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(WindowManager)) as WindowManager;
            }
            return _instance;
        }
    }

    public static UIManager uiManagerInstance
    {
        get
        {
            if (_uiManager == null)
            {
                _uiManager = FindObjectOfType(typeof(UIManager)) as UIManager;
            }
            return _uiManager;
        }
    }

    public static bool uiEnabled
    {
        get { return _uiEnabled; }
        set
        {
            _uiEnabled = value;
            UpdateInput();
        }
    }

    private static void UpdateInput()
    {
        UIManager uiManager = uiManagerInstance;
        if (uiManager != null)
        {
            uiManager.enabled = _uiEnabled && !_inputBlocked;
        }
    }

    private void Awake()
    {
        _instance = this;
        if (waitIndicator == null)
        {
            waitIndicator = CreatePrefab("LoadingIndicator", transform);
        }
        _waitIndicatorPosition = waitIndicator.transform.localPosition;
        SetWaitIndicator(false, _waitIndicatorPosition, false);
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void Update()
    {
        if (_queue.Count > 0 && OpenedWindowCount() == 0 && !AreScenesLoading())
        {
            _queue.Dequeue()();
        }

        GameObject window = GetCurWindow();
        GameManager gameManager = GameManager.instance;
        if (window != null && gameManager != null && _uiEnabled && gameManager.IsBackKeyPressed(true))
        {
            WindowBase windowBase = window.GetComponent<WindowBase>();
            if (windowBase != null && windowBase.HandleBackKey())
            {
                gameManager.backKeyIsHandled = true;
            }
        }
    }

    private void LateUpdate()
    {
        if (GameManager.instance != null)
        {
            GameManager.instance.backKeyIsHandled = false;
        }

        foreach (GameObject window in _hiddenOnLateUpdate)
        {
            if (window != null && !_windows.Contains(window))
            {
                window.SetActiveRecursively(false);
            }
        }
        _hiddenOnLateUpdate.Clear();
    }

    private bool AreScenesLoading()
    {
        GameManager gameManager = GameManager.instance;
        return gameManager != null && gameManager.sceneManager != null && gameManager.sceneManager.AreScenesLoadingOrFadeIn();
    }

    #region Show

    public T ShowWindow<T>(string prefabName) where T : Component
    {
        return ShowWindow(prefabName, null).GetComponent<T>();
    }

    public T ShowWindow<T>(UnityEngine.Object prefab) where T : Component
    {
        GameObject prefabObject = ToGameObject(prefab);
        return ShowWindow(prefabObject.name, prefabObject).GetComponent<T>();
    }

    public PopupSimple ShowSimplePopup()
    {
        return ShowWindow<PopupSimple>(WindowList.PopupSimple);
    }

    public GameObject PreloadWindow(string prefabName)
    {
        return PreloadWindow(prefabName, null);
    }

    public GameObject PreloadWindow(GameObject prefab)
    {
        return PreloadWindow(prefab.name, prefab);
    }

    private GameObject PreloadWindow(string name, GameObject prefab)
    {
        GameObject window;
        if (_preloaded.TryGetValue(name, out window) && window != null)
        {
            return window;
        }

        window = CreateWindow(name, prefab);
        WindowBase windowBase = window.GetComponent<WindowBase>();
        if (windowBase != null)
        {
            windowBase.Preload();
        }
        window.SetActiveRecursively(false);
        _preloaded[name] = window;
        return window;
    }

    private GameObject ShowWindow(string name, GameObject prefab)
    {
        GameObject window = TakePreloadedWindow(name);
        if (window == null)
        {
            window = CreateWindow(name, prefab);
        }
        _windows.Add(window);

        WindowBase windowBase = window.GetComponent<WindowBase>();
        Vector3 position = windowBase != null ? windowBase.GetPosition() : Vector3.zero;
        position.z = windowRangeMin - windowRangeStep * _windows.Count;
        window.transform.localPosition = position;

        if (windowBase != null)
        {
            SetBlockingSize(window, windowBase.GetSize());
            windowBase.OnOpenWindow();
        }
        return window;
    }

    private GameObject TakePreloadedWindow(string name)
    {
        GameObject window;
        if (!_preloaded.TryGetValue(name, out window) || window == null || _windows.Contains(window))
        {
            return null;
        }
        _hiddenOnLateUpdate.Remove(window);
        window.name = name;
        window.SetActiveRecursively(true);
        return window;
    }

    private GameObject CreateWindow(string name, GameObject prefab)
    {
        if (prefab == null)
        {
            prefab = Resources.Load(WINDOWS_PATH + name) as GameObject;
        }
        GameObject window = Instantiate(prefab) as GameObject;
        window.name = name;
        window.transform.parent = transform;
        return window;
    }

    private static GameObject ToGameObject(UnityEngine.Object prefab)
    {
        Component component = prefab as Component;
        return component != null ? component.gameObject : prefab as GameObject;
    }

    private static void SetBlockingSize(GameObject window, Vector3 size)
    {
        if (size == Vector3.zero)
        {
            return;
        }
        BoxCollider box = window.GetComponent<BoxCollider>();
        if (box == null)
        {
            box = window.AddComponent<BoxCollider>();
        }
        box.size = size;
    }

    public void AddWindowToQueue(Action showWindow)
    {
        _queue.Enqueue(showWindow);
    }

    public void SetZ(float z)
    {
        GameObject window = GetCurWindow();
        if (window != null)
        {
            Vector3 position = window.transform.position;
            position.z = z;
            window.transform.position = position;
        }
    }

    public float WindowMinRange()
    {
        return windowRangeMin;
    }

    #endregion

    #region Close

    public void CloseWindow(GameObject window)
    {
        CloseWindow(window, true);
    }

    private void CloseWindow(GameObject window, bool notifyWindow)
    {
        if (window == null || !_windows.Remove(window))
        {
            return;
        }

        if (notifyWindow)
        {
            WindowBase windowBase = window.GetComponent<WindowBase>();
            if (windowBase != null)
            {
                windowBase.OnCloseWindow();
            }
        }

        if (_preloaded.ContainsValue(window))
        {
            _hiddenOnLateUpdate.Add(window);
        }
        else
        {
            Destroy(window);
        }
    }

    public void CloseCurWindow()
    {
        CloseWindow(GetCurWindow());
    }

    public void CloseAllOpenedWindows(bool notifyWindows = true)
    {
        List<GameObject> windows = new List<GameObject>(_windows);
        for (int i = windows.Count - 1; i >= 0; i--)
        {
            CloseWindow(windows[i], notifyWindows);
        }
    }

    public void CloseAllWindows()
    {
        CloseAllOpenedWindows(true);
        ShowWaitIndicator(false);
    }

    #endregion

    #region Query

    public int OpenedWindowCount()
    {
        _windows.RemoveAll(w => w == null);
        return _windows.Count;
    }

    public GameObject GetCurWindow()
    {
        return OpenedWindowCount() > 0 ? _windows[_windows.Count - 1] : null;
    }

    public GameObject GetShownWindow(string name)
    {
        for (int i = OpenedWindowCount() - 1; i >= 0; i--)
        {
            if (_windows[i].name == name)
            {
                return _windows[i];
            }
        }
        return null;
    }

    public GameObject GetShownSimplePopup()
    {
        for (int i = OpenedWindowCount() - 1; i >= 0; i--)
        {
            if (_windows[i].GetComponent<PopupSimple>() != null)
            {
                return _windows[i];
            }
        }
        return null;
    }

    #endregion

    #region Wait indicator

    public void ShowWaitIndicator(bool show)
    {
        SetWaitIndicator(show, _waitIndicatorPosition, false);
    }

    public void ShowWaitIndicator(bool show, Vector3 position)
    {
        SetWaitIndicator(show, position, false);
    }

    public void ShowWaitIndicatorAndBlockInput(bool disableBlockingInput)
    {
        SetWaitIndicator(disableBlockingInput, _waitIndicatorPosition, true);
    }

    public void ShowWaitIndicatorAndBlockInput(bool disableBlockingInput, Vector3 position)
    {
        SetWaitIndicator(disableBlockingInput, position, true);
    }

    private void SetWaitIndicator(bool show, Vector3 position, bool blockInput)
    {
        waitIndicator.transform.localPosition = position;
        if (waitIndicator.active != show)
        {
            waitIndicator.SetActiveRecursively(show);
        }
        _inputBlocked = show && blockInput;
        UpdateInput();
    }

    #endregion
}
