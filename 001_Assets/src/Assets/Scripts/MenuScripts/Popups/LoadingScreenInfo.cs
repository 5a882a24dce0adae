using System;
using UnityEngine;

[Serializable]
public class LoadingScreenInfo
{
	public string name;
	public float width;
	public float height;

	public void SetImageSize(SimpleSprite image, bool largeWidth)
	{
		float screenWidth = Utils.GetFullscreenWidth();
		float screenHeight = Utils.GetFullscreenHeight();
		float aspect = height > 0f ? width / height : screenWidth / screenHeight;

		float imageHeight = screenHeight;
		float imageWidth = imageHeight * aspect;
		if (largeWidth && imageWidth < screenWidth)
		{
			imageWidth = screenWidth;
			imageHeight = imageWidth / aspect;
		}
		image.SetSize(imageWidth, imageHeight);
	}
}
