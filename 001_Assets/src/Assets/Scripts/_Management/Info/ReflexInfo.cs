/// <summary>
/// Plain data holder for an animation name, a weapon name and a delay, which the two-argument
/// constructor sets to zero.
/// </summary>
public class ReflexInfo {
	public string animationName;
	public string weaponName;
	public float delay;

	public ReflexInfo() {}

	public ReflexInfo(string animationName, string weaponName) {
		this.weaponName = weaponName;
		this.animationName = animationName;
		delay = 0f;
	}
}
