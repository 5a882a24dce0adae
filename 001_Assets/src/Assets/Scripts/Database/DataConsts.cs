/*
 * Tunable game constants with inline defaults, grouped loosely by use: gang slots, social points,
 * energy restore time, target colors and currency conversion ratios. The values carry no logic of
 * their own here.
 */
using UnityEngine;


public class DataConsts : ConstsBase
{
    public string trainingCost;

    public string packSP;

    public string packHC;

    public string privacyTermsURL;

    public float trainMatchColorCoef;

    public int trainCardCountMax;

    public float powerCoef = 0.01f;

    public float sellCoef = 10.0f;

    public float evolveCoef = 0.5f;

    public float dblClickDelay = 0.4f;

    public float rewardAutoSkipDelay = 3.0f;

    public int gangsterCountMin = 3;

    public float AbilityTappingDelay = 0.5f;

    /// <summary>
    /// Two bounds held in one vector: x is -30 and y is 10.
    /// </summary>
    public Vector2 autoResolveRanges = new Vector2(-30, 10);

    /// <summary>
    /// Channels are 0 to 255 values divided by 255, since Color takes 0 to 1 floats; 219/255 is
    /// about 0.86.
    /// </summary>
    public Color goodTargetColor = new Color(25.0f / 255, 219.0f / 255, 70.0f / 255);

    public Color badTargetColor = new Color(1.0f, 47.0f / 255, 4.0f / 255);

    public Color neutralTargetColor = new Color(200.0f / 255, 200.0f / 255, 200.0f / 255);
    public string forumURL;

    public float lbpMissionModifierBoss;

    public float lbpMissionModifierRegular;

    public float lbpMissionModifierSpecial;

    public float lbpDistrictOrderModifier;

    public float lbpTrainModifier;

    #region GangMembersCount

    public int gangSlotMax = 100;

    public int gangSlotAdd = 5;

    #endregion
    #region SocialPoints
    public int maxSocialPoints = 10000;
    public int firstCountdown = 6;
    public int nextCountdown = 4;
    public int packMasteryMax = 1;
    /// <summary>
    /// 600 seconds per energy point means ten minutes to restore one point.
    /// </summary>
    public float secondsForRestoreOneEnergy = 600.0f;

    #endregion

    public float hcToSCConvertRatio = 200.0f;
    public float hcToSCConvertRatioLogCoef = 0.1f;
}
