/*
 * Static helpers for co-op matches: building the list of partners to offer and settling the reward
 * after a fight. Partner selection mixes random players from matchmaking with friends who are not
 * on cooldown in the profile's recent-partner list. After a win, that list decides whether a
 * social-point bonus and a message to the partner are due, and the game is then registered with
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.GameSpy;

public class PVECoopHelper {

    public static CoopPartner[] GetPotentialPartners()
    {
        // Expired entries are cleared first so that the cooldown checks below see current data.
        if (GameSpyObject.Instance.GSTime.IsTimeReady()) {
            GameManager.instance.profile.recentPartners.ClearExpired(GameSpyObject.Instance.GSTime.GetTime());
        }

        List<CoopPartner> potentialPartners = new List<CoopPartner>();

        ScoreRecord[] randomPlayers = GameSpyObject.Instance.MatchmakingManager.GetRandomCoopPartners(GameManager.instance.multiplayerConsts.NUM_OF_COOP_PARTNERS_TO_SHOW);
        // With no random players nothing is offered, even when friends are available.
        if (randomPlayers == null || randomPlayers.Length == 0)
        {
            return null;
        }

        List<ScoreRecord> friends = null;
        // When friend data is not ready, registered users get null and guests continue with random
        // players only.
        if (GameSpyObject.Instance.FriendsManager.FriendCombatInfoReady()) {
            List<ScoreRecord> friendCombatInfo = GameSpyObject.Instance.FriendsManager.GetFriendCombatInfo();
            friends = new List<ScoreRecord>();
            if (friendCombatInfo != null && friendCombatInfo.Count > 0) {
                foreach (ScoreRecord sr in friendCombatInfo) {
                    if (!GameManager.instance.profile.recentPartners.IsPartnerOnCooldown(sr.user.uniqueNick)) {
                        friends.Add(sr);
                    }
                }
            }
        }
        else if (!GameSpyUtils.IsUserAGuest()) {
            return null;
        }

        foreach (ScoreRecord sr in randomPlayers)
        {
            // Random players without a leader card are dropped.
            CoopPartner partner = new CoopPartner(sr, Relation.EXPLORER);
            if (partner.GetLeaderCard() != null) {
                potentialPartners.Add(partner);
            }
        }

        if (friends != null && friends.Count > 0)
        {
            foreach (ScoreRecord sr in friends)
            {
                CoopPartner partner = new CoopPartner(sr, Relation.FRIEND);
                // Friends must also have a positive player level.
                if (partner.GetPlayerLevel() > 0 && partner.GetLeaderCard() != null) {
                    potentialPartners.Add(partner);
                }
            }
        }

        // Random players come first in the result, followed by friends.
        return potentialPartners.ToArray();
    }

    public static void FightDone(CoopPartner partner, PVPBattleSession.LastResult result, out bool bonusReceived) {
        bonusReceived = false;
        // Only a registered user who won with a non-null partner can get the bonus. The usage
        // counter below is incremented whenever GameSpyObject exists, whatever the result.
        if (!GameSpyUtils.IsUserAGuest() && GameSpyObject.Instance && result == PVPBattleSession.LastResult.WIN && partner != null) {
            // The bonus check runs before this game is registered with the partner.
            if (GameManager.instance.profile.recentPartners.ShouldReceiveBonus(partner.GetPlayerName(), GameSpyObject.Instance.GSTime.GetTime())) {
                String template = (partner.GetRelation() == Relation.FRIEND) ? "coop_friend" : "coop_stranger";
                Dictionary<String, System.Object> dict = new Dictionary<string, object>();
                dict.Add("message", template);
                Message msg = new Message(partner.GetUserIdentity(), dict);
                GameSpyObject.Instance.MessageManager.RequestMessageSend(msg);
                
                // The amount comes from GetBonusAmount, which checks guest status and eligibility
                // again.
                GameManager.instance.profile.AddSocialPoints(GetBonusAmount(partner), true);
                bonusReceived = true;
            }
            if (GameSpyObject.Instance.GSTime.IsTimeReady()) {
                GameManager.instance.profile.recentPartners.RegisterGameWithPartner(partner.GetPlayerName(), GameSpyObject.Instance.GSTime.GetTime(),
                    (partner.GetRelation() == Relation.FRIEND) ? true : false);
            }
        }
        if (GameSpyObject.Instance) {
            GameSpyObject.Instance.MatchmakingManager.RegisterRandomPartnerUsage();
        }
    }

    /// <summary>
    /// Returns 0 for guests or when the partner is not eligible; otherwise it returns the friend or
    /// stranger amount.
    /// </summary>
    public static int GetBonusAmount(CoopPartner partner) {
        int bonusAmount = 0;
        if (!GameSpyUtils.IsUserAGuest() && GameManager.instance.profile.recentPartners.ShouldReceiveBonus(partner.GetPlayerName(), GameSpyObject.Instance.GSTime.GetTime())) {
            bonusAmount = GetBonusAmountNoConditions(partner);
        }
        return bonusAmount;
    }

    public static int GetBonusAmountNoConditions(CoopPartner partner) {
        return (partner.GetRelation() == Relation.FRIEND) ? GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_FRIEND : GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_STRANGER;
    }

}
