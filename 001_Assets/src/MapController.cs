using UnityEngine;

public class MapController : MonoHelper
{
	public BuildingHouse buildingPrefab;

	private AudioSource _music;
	private bool _mapWasLoaded = false;

	private void Awake()
	{
		_music = GetComponent<AudioSource>();
		if (_music == null)
		{
			_music = gameObject.AddComponent<AudioSource>();
		}
	}

	private void Update()
	{
		if (!_mapWasLoaded && !GameManager.instance.sceneManager.AreScenesLoading())
		{
			Init();
		}
	}

	public void Init()
	{
		_mapWasLoaded = true;

		PlayerProfile profile = GameManager.instance.profile;
		DataMap map = GameManager.instance.GetCurrentMap().data;
		foreach (DataBuilding data in map.buildings)
		{
			GameObject geometry = GameObject.Find(data.geometry);
			CardHouse card = profile.houseProgression[data.id];
			if (geometry == null || card == null)
			{
				continue;
			}
			BuildingHouse building = CreatePrefab<BuildingHouse>(buildingPrefab, transform);
			building.Init(data, geometry);
			building.Bind(card);
		}

		SoundUtils.SetClip(_music, map.mapMusic);
	}

	public void MusicStop()
	{
		_music.Stop();
	}

	public void ResetMapWasLoaded()
	{
		_mapWasLoaded = false;
	}
}
