/*
 * Draws one icon in the tutorial progress bar. SetData sets the title, x position and icon name,
 * and Show picks the icon, checker and colours for the item's state. A just-completed item runs
 * PlayAnimation, which wipes the checker in from the left and then finishes the "ShowProgress"
 * step, so that step ends when the animation does.
 */
using UnityEngine;
using System.Collections;

public class TutorialProgressItem : MonoBehaviour
{
	public enum State
	{
        LOCKED = 0,
        JUST_COMPLETED,
        COMPLETED
	};

    private const float ANIM1_DUR = 0.4f; // alpha 0 -> 1
    private const float ANIM2_DUR = 1f;   // uvs 0 -> 1
    private const float ANIM3_DUR = 2f;   // delay to show
    /// <summary>
    /// Adds up to 3.4 seconds; ANIM_SHOT_DUR below is 1.4.
    /// </summary>
    public const float ANIM_TOTAL_DUR = ANIM1_DUR + ANIM2_DUR + ANIM3_DUR;

    public const float ANIM_SHOT_DUR = ANIM1_DUR + ANIM2_DUR;

	public SpriteText textTitle;
    public SimpleSprite imageChecker;
	public SimpleSprite imageIcon;

    private static Color COMPLETE_COLOR = Utils.StringToColor("57de9dff");    

	private TextureStorage _textureStorage;

	private Texture2D _tex;
	private Texture2D _texChecker;
	private string _texResource;
    
    private static float distance = 40.0f;

	private void Awake()
    {
		_textureStorage = GameManager.instance.textureStorage;
	}
    
    public void SetData(TutorialStep step, float index)
    {
        textTitle.Text = Zenmetor.Localization.Strings.GetString(step.textParam);

        // The x position is 40 times the centred index, so an index of -1.5 gives -60.
        transform.position = Vector3.right * (distance * index);

		// The first token of Id param names the icon under the Resources path "Icons/Tutorial/".
		_texResource = step.idParam.Split(new char[]{' '})[0];
    }
    
    public void Show(State state, bool isPenult, bool isLast)
    {
		gameObject.SetActiveRecursively(true);	
		
		if(state == State.JUST_COMPLETED || state == State.COMPLETED)
		{
            imageChecker.Hide(false);
            _textureStorage.LoadTexture(ref _texChecker, imageChecker,
                (Resources.Load("Icons/Clans/WinChecker") as Texture2D));
			
			_textureStorage.LoadTexture(ref _tex, imageIcon,
				(Resources.Load("Icons/Tutorial/" + _texResource) as Texture2D));
			
			// Icons are scaled by 0.5/3.2, so a 128-pixel texture becomes 20 units.
			imageIcon.width  = _tex.width  * 0.5f / 3.2f;
			imageIcon.height = _tex.height * 0.5f / 3.2f;

            if(state == State.JUST_COMPLETED)
            {
                StartCoroutine(PlayAnimation(isPenult));
            }
            else
            {
                SetCheckerFull();
            }
		}
		else
		{
            // Locked items show a shared locked icon, except the last item, which shows its own
            // icon.
            if (isLast)
            {
                _textureStorage.LoadTexture(ref _tex, imageIcon,
				(Resources.Load("Icons/Tutorial/" + _texResource) as Texture2D));
            }
            else
            {
				_textureStorage.LoadTexture(ref _tex, imageIcon,
					(Resources.Load("Icons/Tutorial/2dmapIconMoreSCLocked") as Texture2D));
            }

			imageIcon.width  = _tex.width  * 0.5f / 3.2f;
			imageIcon.height = _tex.height * 0.5f / 3.2f;

			imageChecker.Hide(true);
		}
			
        imageChecker.SetColor(COMPLETE_COLOR);
        // A just-completed title stays grey until PlayAnimation sets it to COMPLETE_COLOR at the
        // end.
        textTitle.SetColor(state == State.COMPLETED ? COMPLETE_COLOR : Color.gray);
    }

    private void SetCheckerFull()
    {
        Rect rectChecker = new Rect(0, 0, 1, 1);
        imageChecker.SetUVs(rectChecker);
        imageChecker.SetSize(imageChecker.width, imageChecker.height);
    }

    private IEnumerator PlayAnimation(bool isPenult)
    {
        float checkerWidth = imageChecker.width;        

        // Starts with a zero-width checker and UV rect so the wipe begins from nothing.
        Rect rectChecker = new Rect(0, 0, 0, 1);
        imageChecker.SetUVs(rectChecker);
        imageChecker.SetSize(0, imageChecker.height);

        yield return new WaitForSeconds(ANIM1_DUR);

        float t = 0;
        // dur is 1/timeScale, which is 1 at normal speed; t advances by Time.deltaTime each frame.
        float dur = 1.0f / Time.timeScale;
        bool finished = false;

        do
        {
            // Clamping t to dur on the final pass makes the last frame draw the full width before
            // the loop ends.
            if (t >= dur)
            {
                t = dur;
                finished = true;
            }

            // Eases from 0 to 1 along a quartic-in curve that starts slowly; the UV width and the
            // sprite width follow the same value, so the texture is revealed rather than squashed.
            float val = EZAnimation.quarticIn(t, 0, 1.0f, dur);

            rectChecker.width = val;
            imageChecker.SetUVs(rectChecker);
            imageChecker.SetSize(val * checkerWidth, imageChecker.height);
            
            t += Time.deltaTime;            
            yield return new WaitForEndOfFrame();
        }
        while (!finished);

        AudioManager.Play("SoundFlash");
        
        textTitle.SetColor(COMPLETE_COLOR);
        // The penultimate item skips the two-second hold before finishing the step.
        if (!isPenult)
            yield return new WaitForSeconds(2.0f);
        Tutorial.FinishFunctionIfExist("ShowProgress");
        
        yield return null;
    }
}
