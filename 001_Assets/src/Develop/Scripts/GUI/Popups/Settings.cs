/*
 * Settings panel with SFX and music volume sliders and a push-notification toggle. Each slider is
 * a button whose press or drag position maps to a 0 to 1 volume. That volume goes to SoundUtils
 * and is applied to the audio sources cached by SetData, so SetData must run before the sliders
 * are used. The bars are then refreshed from the stored volumes. The toggle flips the profile flag
 * and relabels itself.
 */
using Zenmetor.Localization;
using UnityEngine;

public class Settings : MonoHelper
{
    public SlicedProgressBar barSFX;
    public SlicedProgressBar barMusic;

    public UIButton buttonSFX;
    public UIButton buttonMusic;

	public SlicedButtonView buttonPN;
	
    private AudioSource[] _sources;

    void Awake()
    {
        buttonSFX.SetInputDelegate(OnChangeSFX);
        buttonMusic.SetInputDelegate(OnChangeMusic);

		// buttonPN is optional, and every use of it checks for null first.
		if (buttonPN != null)
		{
			buttonPN.SetAction(OnPushNotifications);
		}
    }
    
    public void SetData()
	{
		SetButtonPNContent();
		
        // Snapshot of the audio sources that exist now. Sources created later are not updated by
        // the sliders until SetData runs again.
        _sources = (AudioSource[])FindObjectsOfType(typeof(AudioSource));
        UpdateSoundControlsData();
    }
	
	void SetButtonPNContent()
	{
		if (buttonPN != null)
		{
			string text = GameManager.instance.profile.pushNotificationEnable ? 
								Strings.GetString("IDS_TEXTS_BTN_ON") : 
								Strings.GetString("IDS_TEXTS_BTN_OFF");
			
			buttonPN.SetContentText(text);
		}
	}

	void OnPushNotifications()
	{
		GameManager.instance.SetNotification(!GameManager.instance.profile.pushNotificationEnable);
		SetButtonPNContent();
	}

    void OnChangeSFX(ref POINTER_INFO inf)
	{
        if (inf.evt == POINTER_INFO.INPUT_EVENT.PRESS || inf.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
            Vector3 center = buttonSFX.renderCamera.WorldToScreenPoint(buttonSFX.transform.position);
            // Pointer offset from the button centre, converted from pixels to UI units. Example:
            // with UI width 480 and screen width 960, a pointer 100 px right of centre is 50
            // units. On a bar 200 wide that gives 0.5+0.25 = 0.75, clamped to the 0 to 1 range.
            float offset = (inf.devicePos.x - center.x) / Screen.width * Utils.GetUICameraWidth();
            float newProgress = Mathf.Clamp01(0.5f + offset / barSFX.width);

            barSFX.SetProgress(newProgress);
            ChangeSFX(newProgress);
        }
    }

    void OnChangeMusic(ref POINTER_INFO inf)
	{
        if (inf.evt == POINTER_INFO.INPUT_EVENT.PRESS || inf.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
            Vector3 center = buttonMusic.renderCamera.WorldToScreenPoint(buttonMusic.transform.position);
            float offset = (inf.devicePos.x - center.x) / Screen.width * Utils.GetUICameraWidth();
            float newProgress = Mathf.Clamp01(0.5f + offset / barMusic.width);

            barMusic.SetProgress(newProgress);
            ChangeMusic(newProgress);
        }
    }

    void ChangeMusic(float val)
    {
        SoundUtils.MusicVolume = val;
        SoundUtils.UpdateVolumes(_sources);
        UpdateSoundControlsData();
    }

    void ChangeSFX(float val)
    {
        SoundUtils.SfxVolume = val;
        SoundUtils.UpdateVolumes(_sources);
        UpdateSoundControlsData();
        AudioManager.PlayIfNotPlaying("SoundCheckVolume");
    }

    void UpdateSoundControlsData()
    {
        barSFX.SetProgress(SoundUtils.SfxVolume);
        barMusic.SetProgress(SoundUtils.MusicVolume);
    }
}
