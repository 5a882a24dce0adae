using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Utils
{
	private const float UI_BASE_WIDTH = 480f;
	private const float UI_BASE_HEIGHT = 320f;
	private const char DEVICE_ID_SEPARATOR = ';';

	public static DateTime GetCurTime()
	{
		if (GameSpyObject.Instance != null && GameSpyObject.Instance.GSTime.IsTimeReady())
		{
			return GameSpyObject.Instance.GSTime.GetTime();
		}
		return DateTime.UtcNow;
	}

	public static long GetCurTimeTicks()
	{
		return GetCurTime().Ticks;
	}

	public static Color StringToColor(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return Color.white;
		}
		string hex = str.Trim().TrimStart('#');
		uint value;
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			return Color.white;
		}
		if (hex.Length == 6)
		{
			value = (value << 8) | 0xFF;
		}
		return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
	}

	public static float GetRandomPercent()
	{
		return UnityEngine.Random.Range(0f, 100f);
	}

	public static int CyclicClamp(int value, int min, int max)
	{
		int range = max - min + 1;
		if (range <= 0)
		{
			return min;
		}
		return ((value - min) % range + range) % range + min;
	}

	public static int GetParamFromArray(string[] array, int index, int defaultValue)
	{
		int result;
		if (array == null || index < 0 || index >= array.Length || !int.TryParse(array[index], out result))
		{
			return defaultValue;
		}
		return result;
	}

	public static string NumToStr(float value)
	{
		return string.Format("{0:n0}", Mathf.FloorToInt(value));
	}

	public static string ToStringLP(int points)
	{
		return string.Format("{0}{1:n0} LP{2}", Consts.STR_COLOR_TEXT_LBPOINTS, points, Consts.STR_COLOR_TEXT_WHITE);
	}

	public static string ToStringLPShort(int points)
	{
		if (Math.Abs(points) >= 1000000)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:0.#}M", points / 1000000f);
		}
		if (Math.Abs(points) >= 10000)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:0.#}K", points / 1000f);
		}
		return points.ToString();
	}

	public static string TimeToString2(TimeSpan time)
	{
		if (time < TimeSpan.Zero)
		{
			time = TimeSpan.Zero;
		}
		if (time.Days > 0)
		{
			return string.Format("{0}d {1:00}:{2:00}:{3:00}", time.Days, time.Hours, time.Minutes, time.Seconds);
		}
		return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
	}

	public static string TimeAgoAsString(DateTime time)
	{
		return TimeAgoAsString(time, GetCurTime());
	}

	public static string TimeAgoAsString(DateTime time, DateTime now)
	{
		TimeSpan ago = now - time;
		if (ago.TotalMinutes < 1)
		{
			return "just now";
		}
		if (ago.TotalHours < 1)
		{
			return string.Format("{0}m ago", (int)ago.TotalMinutes);
		}
		if (ago.TotalDays < 1)
		{
			return string.Format("{0}h ago", (int)ago.TotalHours);
		}
		return string.Format("{0}d ago", (int)ago.TotalDays);
	}

	public static string getUpdatedDeviceIDs(string deviceIDs)
	{
		List<string> ids = new List<string>();
		ids.Add(SystemInfo.deviceUniqueIdentifier);
		if (!string.IsNullOrEmpty(deviceIDs))
		{
			foreach (string id in deviceIDs.Split(DEVICE_ID_SEPARATOR))
			{
				if (id != string.Empty && !ids.Contains(id))
				{
					ids.Add(id);
				}
			}
		}
		return string.Join(DEVICE_ID_SEPARATOR.ToString(), ids.ToArray());
	}

	public static void SendLeaderBoardScore(bool victory)
	{
		if (!victory || !Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
		{
			return;
		}
		Helpers.LogToConsoleAndFileAsDev("Leaderboard: victory not submitted, the leaderboard service is not available");
	}

	public static float GetUICameraHeight()
	{
		return UI_BASE_HEIGHT;
	}

	public static float GetUICameraWidth()
	{
		return UI_BASE_HEIGHT * Screen.width / Screen.height;
	}

	public static float GetUIBaseCameraWidth()
	{
		return UI_BASE_WIDTH;
	}

	public static float GetFullscreenWidth()
	{
		return Mathf.Max(GetUICameraWidth(), UI_BASE_WIDTH);
	}

	public static float GetFullscreenHeight()
	{
		return Mathf.Max(GetUICameraHeight(), UI_BASE_WIDTH * Screen.height / Screen.width);
	}

	public static Vector3 GetScreenSizeHalf()
	{
		return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
	}

	public static Vector3 SetVectorX(Vector3 v, float x)
	{
		v.x = x;
		return v;
	}

	public static Vector3 SetVectorY(Vector3 v, float y)
	{
		v.y = y;
		return v;
	}

	public static Vector3 SetVectorZ(Vector3 v, float z)
	{
		v.z = z;
		return v;
	}

	public static void UpdateValueSmooth(ref float speed, ref float delta, float slowdown)
	{
		float t = Mathf.Clamp01(slowdown * Time.smoothDeltaTime);
		speed = Mathf.Lerp(speed, delta, t);
		delta = Mathf.Lerp(delta, 0f, t);
	}

	public static void CenterTabButtons(TabButtonView[] buttons)
	{
		float total = 0f;
		foreach (TabButtonView button in buttons)
		{
			if (button.gameObject.active)
			{
				button.FitSizeToContent();
				total += button.width;
			}
		}
		float x = -total * 0.5f;
		foreach (TabButtonView button in buttons)
		{
			if (button.gameObject.active)
			{
				button.transform.localPosition = SetVectorX(button.transform.localPosition, x + button.width * 0.5f);
				x += button.width;
			}
		}
	}

	public static float GetTextHeight(SpriteText text)
	{
		return text.UnclippedTopLeft.y - text.UnclippedBottomRight.y;
	}

	public static void SetTextureToSprite(SimpleSprite sprite, Texture2D texture)
	{
		SetTextureToSprite(sprite, texture, new Rect(0f, 0f, 1f, 1f));
	}

	public static void SetTextureToSprite(SimpleSprite sprite, Texture2D texture, Rect uv)
	{
		sprite.SetTexture(texture);
		sprite.SetUVs(uv);
	}

	public static void SetTextureToSprite(RGGridSprite sprite, Texture2D texture, Rect uv)
	{
		Material material = sprite.renderer.material;
		material.mainTexture = texture;
		material.mainTextureScale = new Vector2(uv.width, uv.height);
	}

	public static void FitSpriteToTexture(SimpleSprite sprite, Texture2D texture)
	{
		float pixelToUnits = GetUICameraHeight() / Screen.height;
		sprite.SetSize(texture.width * pixelToUnits, texture.height * pixelToUnits);
	}

	public static void SetParent(Transform child, Transform parent)
	{
		Vector3 position = child.localPosition;
		Quaternion rotation = child.localRotation;
		Vector3 scale = child.localScale;
		child.parent = parent;
		child.localPosition = position;
		child.localRotation = rotation;
		child.localScale = scale;
	}

	public static Transform GetChild(string name, Transform root)
	{
		if (root.name == name)
		{
			return root;
		}
		for (int i = 0; i < root.GetChildCount(); i++)
		{
			Transform found = GetChild(name, root.GetChild(i));
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void DestroyAllChildren(Transform parent)
	{
		for (int i = parent.GetChildCount() - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
		}
	}

	public static void DestroyGameObject(string name)
	{
		GameObject obj = GameObject.Find(name);
		if (obj != null)
		{
			UnityEngine.Object.Destroy(obj);
		}
	}

	public static void ReplaceBonesByRootBones(SkinnedMeshRenderer renderer, GameObject root)
	{
		Transform[] bones = renderer.bones;
		for (int i = 0; i < bones.Length; i++)
		{
			if (bones[i] != null)
			{
				Transform rootBone = GetChild(bones[i].name, root.transform);
				if (rootBone != null)
				{
					bones[i] = rootBone;
				}
			}
		}
		renderer.bones = bones;
	}
}
