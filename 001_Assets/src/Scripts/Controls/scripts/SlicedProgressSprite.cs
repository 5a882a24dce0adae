/*
 * Shows progress by resizing a sliced sprite: Awake records the width after Init as the full
 * width, and progress is the current width over it.
 */
using UnityEngine;

[AddComponentMenu("Controls Library/Sliced Progress Sprite")]
public class SlicedProgressSprite : SlicedSprite
{
  private float _maxWidth = 0;
  
	private void Awake()
	{
	  Init();
	  maxWidth = width;
	}
	
	public float maxWidth
	{
	  get { return _maxWidth; }
	  set { _maxWidth = value; }
	}
  
  // Set progress
  public void SetProgress(float value, float valueMax)
  {
    progress = valueMax == 0 ? 1 : value / valueMax;
  }
  
  // Progress (changes width)
  public float progress
  {
    get { return Mathf.Approximately(maxWidth, 0) ? 0 : width / maxWidth; }
    set
    {
      value = Mathf.Clamp(value, 0, 1);
      // A zero full width reads as 0. SetWidth runs only when the clamped value differs, so 0.3 of
      // 200 sets the width to 60.
      float _value = Mathf.Approximately(maxWidth, 0) ? 0 : width / maxWidth;
      if (!Mathf.Approximately(value, _value))
      {
        SetWidth(_maxWidth * value);
      }
    }
  }
}
