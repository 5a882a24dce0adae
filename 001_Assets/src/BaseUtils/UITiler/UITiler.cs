using UnityEngine;

/// <summary>
/// Clones this object to the right, one sprite width apart, until width is covered. The clones have
/// UITiler disabled right after creation, so their Start never runs and they don't tile again.
/// </summary>
public class UITiler : MonoBehaviour {

	private const float LINE_LENGTH = 5f;

	public Camera renderCamera;
	//If you need to change size by value not related to camera size, make sure to adjust camera size to keep matching proportions.
	public float offsetX = 0f;
	public float offsetY = 0f;

	private float width = 0f;	//Horisonal Size of UI in-game squares.
	private float height = 0f;	//Vertical Size of UI in-game squares.

	private float renderCameraAspect = 1f;
	private float screenWidth = 1024f;
	private float screenHeight = 768f;
	
	private void Start() 
	{
		if (renderCamera != null)
		{
			renderCameraAspect = renderCamera.aspect;
		}

		screenWidth = Screen.width;
		screenHeight = Screen.height;
		renderCameraAspect = screenWidth / screenHeight;
		
		PackedSprite packedSprite = GetComponent<PackedSprite>();

		CalculateSize();
		float _x = 0f;
		while (_x < width)
		{
			// Shift first, so the first clone sits one width to the right of the original.
			_x += packedSprite.width;
			GameObject tile = Instantiate(gameObject) as GameObject;
			tile.transform.Translate(_x, 0f, 0f);
			tile.transform.GetComponent<UITiler>().enabled = false;
			tile.transform.parent = transform.parent;
		}
	}

	/// <summary>
	/// orthographicSize is half the view height, so aspect * size is half the view width. Without a
	/// renderCamera, width stays 0 and no tiles are made.
	/// </summary>
	private void CalculateSize()
	{
		if (renderCamera == null)
		{
			return;
		}
		width = renderCameraAspect * renderCamera.orthographicSize;
		width -= offsetX + transform.position.x;
		height = renderCamera.orthographicSize;
		height -= offsetY - transform.position.y;
	}
}
