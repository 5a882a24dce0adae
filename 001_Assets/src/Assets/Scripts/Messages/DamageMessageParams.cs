/*
 * Carries one damage event: colour, crit flag, amount, per-supporter increases, scene id and
 * targeting flag. Set fills every field, keeps the list by reference and returns the same
 * instance.
 */
using System.Collections.Generic;

public class DamageMessageParams {
    public GangsterColor	color;
    public bool				crit;
    public float			damage;
	public List<float>		supportersDamageIncrease;
	public int				sceneId;
    public bool				targeting;

    public  DamageMessageParams() {
    }

    public DamageMessageParams	Set( GangsterColor color, bool crit, float damage, List<float> supportersDamageIncrease, int sceneId, bool targeting ) {
        this.color	= color;
        this.crit	= crit;
        this.damage	= damage;
		this.supportersDamageIncrease	= supportersDamageIncrease;
		this.sceneId	= sceneId;
        this.targeting	= targeting;
        return	this;
    }
}
