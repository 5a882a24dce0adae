/// <summary>
/// Carries health for a health-change message; Set derives healthPart, so 30 of 120 gives 0.25.
/// </summary>
public class HealhMessageParams {
    public float healthPart;
    public int health;
    public float healthMax;

    public HealhMessageParams() {
    }

    public HealhMessageParams Set( int health, int healthMax ) {
        this.health = health;
        this.healthMax	= healthMax;
        healthPart		= health / (float)healthMax;
        return this;
    }
}
