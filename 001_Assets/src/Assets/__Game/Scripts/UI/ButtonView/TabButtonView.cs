/*
 * Renders a tab button with a text label, a frame shown only for the current tab and an optional
 * counter badge. FitSizeToContent refreshes the localized text, sizes frame and button from the
 * text width, and shifts them vertically against each other. SetCurrent stores the flag and reruns
 * UpdateState. The UpdateState override also reapplies SetValue, so badge visibility and position
 * follow every state change. A press hands the stored page to the action given to SetAction.
 */
using System;
using UnityEngine;


public class TabButtonView : ButtonViewBase
{
	private const float BUTTON_HEIGHT = 20;
	private const float BUTTON_GAPS = 15.0f; // text to button side distance
	private const float VIEW_GAPS = 32.0f; // text to view side distance
	private const float NOTIFICATION_GAP = 1.5f; // notification to tab side distance
	
	public SpriteText		textLabel;
	public SlicedSprite		view;
	public Notificator		notificator;
	
	private Color COLOR_SHADE = new Color(0.498039f, 0.541176f, 0.564706f);
	
	private Action<TAB_PAGE>	_actionTab;
	private TAB_PAGE			_tabPage;
	
	private Color				_nativeColor;
	
	private int					_value;
	
	private bool				_isCurrent;
	
	
	void Awake()
	{
		// Recorded before any tinting, so later states can restore the label's own color or shade
		// it.
		_nativeColor = textLabel.Color;
		
		Init();
		if (view != null) view.Init();
		
		SetValue(0);
		_isCurrent = false;
		
		UpdateState();
	}
	
	
	public void FitSizeToContent()
	{
		LocalizationComponent locComp = textLabel.GetComponent<LocalizationComponent>();
		if (locComp != null)
		{
			locComp.UpdateText();
		}
		
		// Text width is clamped to at least 18; e.g. width 40 gives a frame 72 wide and a button
		// of 55 by 20.
		float width = Mathf.Max(textLabel.TotalWidth, 18);
		view.SetWidth(width + VIEW_GAPS);
		button.SetSize(width + BUTTON_GAPS, BUTTON_HEIGHT);
		
		// Half the gap between the fixed button height and the frame height; e.g. frame height 30
		// gives -5. The button receives this value and the frame and badge its negative.
		float deltaY = (BUTTON_HEIGHT - view.height) * 0.5f;
		
		button.transform.localPosition = Utils.SetVectorY(button.transform.localPosition, deltaY);
		view.transform.localPosition = Utils.SetVectorY(view.transform.localPosition, -deltaY);
		if (notificator != null)
		{
			notificator.transform.localPosition = Utils.SetVectorY(notificator.transform.localPosition, -deltaY);
		}
	}
	
	
	protected override void OnPressedView()
	{
		textLabel.SetColor(_nativeColor);
		view.Show(_isCurrent);
	}
	
	
	protected override void OnEnabledView()
	{
		if (_isCurrent)
		{
			textLabel.SetColor(_nativeColor);
		}
		else
		{
			// Non-current tabs multiply the native color by the shade channel by channel, which
			// dims the label.
			textLabel.SetColor(_nativeColor * COLOR_SHADE);
		}
		
		view.Show(_isCurrent);
	}
	
	
	protected override void OnDisabledView()
	{
		// Disabled tabs show the frame and native color whatever _isCurrent is.
		textLabel.SetColor(_nativeColor);
		view.Show(true);
	}
		
	
	protected override void OnAction()
	{
		if (_actionTab != null) _actionTab(_tabPage);
	}


	public void SetAction(Action<TAB_PAGE> action, TAB_PAGE page)
	{
		_actionTab = action;
		_tabPage = page;
	}
	
	public float width
	{
		get
		{
			return button.width;
		}
	}
	public void SetValue(int value)
	{
		_value = value;
		
		if (notificator != null)
		{
			notificator.SetData(_value);
			// The badge shows only for a positive count while this view is visible.
			notificator.gameObject.SetActiveRecursively(_value > 0 && visible);
			if (_value > 0)
			{
				float notifWidth = notificator.imageBack.width;
				// With a badge, the label moves left by half the badge width and the badge sits at
				// the right edge, inset by the gap; e.g. tab width 100 and badge 20 give label x
				// -10 and badge x 38.5.
				textLabel.transform.localPosition = Utils.SetVectorX(textLabel.transform.localPosition, -notifWidth/2);
				notificator.transform.localPosition = Utils.SetVectorX(notificator.transform.localPosition, width/2 - notifWidth/2 - NOTIFICATION_GAP);
			}
			else
			{
				textLabel.transform.localPosition = Utils.SetVectorX(textLabel.transform.localPosition, 0);
			}
		}
	}
	
	
	public override void UpdateState()
	{
		base.UpdateState();
		// Reapplies the badge after the base update, because visibility may have changed.
		SetValue(_value);
	}
	
	
	public void SetCurrent(bool isCurrent)
	{
		_isCurrent = isCurrent;
		UpdateState();
	}
	
}
