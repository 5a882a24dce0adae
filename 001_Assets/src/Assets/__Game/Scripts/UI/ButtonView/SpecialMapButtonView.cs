/*
 * Shows a special-map entry as a button. The icon state comes from the map's special type, a
 * localized "new" badge shows while the map is not completed, and a label counts down the
 * remaining time. SetData has to run before the countdown appears. Update then refreshes the
 * remaining time every frame and, once it has run out, calls the owner's update callback. A press
 * hands the stored map data to the action given to SetAction.
 */
using System;
using UnityEngine;

public class SpecialMapButtonView : ButtonViewBase
{
	public SpriteText		textLabel;
	public SlicedSprite		imageIcon;
	public Notificator		nfNew;
	
	/// <summary>
	/// Time left of one hour or less turns the countdown red.
	/// </summary>
	private TimeSpan TIME_LEFT_RED = new TimeSpan(1, 0, 0);
	
	private Action		_actionUpdateButtons;
	private Action<DataMap>	_actionMap;
	private DataMap		_data;
	
	
	void Awake()
	{
		Init();
		if (imageIcon != null) imageIcon.Init();

		if (nfNew != null) nfNew.imageBack.Init();

		UpdateState();
	}
	
	
	protected override void OnAction()
	{
		if (_actionMap != null) _actionMap(_data);
	}


	public void SetData(CardMap map, Action actionUpdateButtons)
	{
		_data = map.data;
		_actionUpdateButtons = actionUpdateButtons;
		imageIcon.SetState((int)_data.specialType);

		
		bool show = !map.isCompleted;
		nfNew.gameObject.SetActiveRecursively(show);
		if (show)
			nfNew.SetData(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_MENU_SPECIAL_MAP_NEW"));

		textLabel.transform.parent.gameObject.SetActiveRecursively(needToShowTime());
	}


	public void SetAction(Action<DataMap> action)
	{
		_actionMap = action;
	}


	public float height
	{
		get
		{
			return button.height;
		}
	}


	bool needToShowTime()
	{
		// The timer shows when data exists and either a shop item is set or the period time
		// differs from the enabled time.
		return (_data != null) && !( (_data.shopItem == null) && (_data.periodTime == _data.enabledTime) );
	}

	void Update()
	{
		if (needToShowTime())
		{
			TimeSpan tLeft = _data.GetTimeLeft();
			if ( tLeft > TimeSpan.Zero)
			{
				string timeText = Utils.TimeToString2(tLeft);
				textLabel.color = tLeft <= TIME_LEFT_RED ? Color.red : Color.white;
				textLabel.Text = timeText;
			}
			else
			{
				// Called on every frame where the time left is zero or less; the label keeps its
				// last text.
				if (_actionUpdateButtons != null) _actionUpdateButtons();
			}
		}
	}
}
