/*
 * Static popup helpers built on WindowManager. Buying gang slots runs GetGangSlotAddCost, then
 * OnShowMoreSlotPopup, whose confirm button calls OnAddMoreSlots. That method checks the limit and
 * funds, then either charges and saves or sends the player to the mini bank. Reward popups for
 * coop messages and events go into the window queue and grant their reward only when the button is
 * pressed. The network helpers return true after showing an offline notice, and the server and
 * maintenance messages replace any simple popup already shown.
 */
using UnityEngine;
using System;
using Zenmetor.Localization;

public partial class Dialogs
{
    public Dialogs()
    {
    }

    public static Money GetGangSlotAddCost()
    {
        // This fallback cost is used when the shop config has no matching currency item.
        Money costMoney = new Money(20, "h");
        ShopConfig shopconfig = GameManager.instance.GetShopConfig();
        for (int i = 0; i < shopconfig.items.Count; i++)
        {
            // The first item with this id that is a CurrencyShopItem sets the cost and ends the
            // loop. A matching id of another type is skipped, and the search continues.
            if ("BGT2_GANGSLOT_ADDCOST" == shopconfig.items[i].id)
                if (shopconfig.items[i] is CurrencyShopItem)
                {
                    CurrencyShopItem csi = shopconfig.items[i] as CurrencyShopItem;
                    costMoney = new Money(csi.amount, csi.currency);
                    break;
                }

        }
        return costMoney;
    }

	public static void OnShowMoreSlotPopup(System.Action actionRefreshContent)
    {
        // The slots added per purchase, the current limit and the cap fill the message format in
        // that order, e.g. 5, 50, 200.
        int add = GameManager.instance.consts.gangSlotAdd;
        int res = GameManager.instance.profile.gangstersInventory.limit;
        int max = GameManager.instance.consts.gangSlotMax;

        Money cost = GetGangSlotAddCost();

        PopupSimple popup = WindowManager.instance.ShowSimplePopup();
        popup.Init
        (
            Strings.GetString("IDS_TEXTS_GANG_ADD_MORE_SLOTS_TITLE"),
            string.Format(Strings.GetString("IDS_TEXTS_GANG_ADD_MORE_SLOTS_MSG"), add, res, max),
            string.Format(Strings.GetString("IDS_TEXTS_GANG_ADD_MORE_SLOTS_BTN"), cost.ToIconString()),
            delegate ()
            {
                // OnAddMoreSlots looks the cost up again rather than taking it from here.
                OnAddMoreSlots(actionRefreshContent);
            }
        );
        popup.InitCloseButton(null);
    }

    public static void OnAddMoreSlots(System.Action actionRefreshContent)
    {
        Money cost = GetGangSlotAddCost();
        int curMax = GameManager.instance.profile.gangstersInventory.limit;
        // When the current limit is at or above the cap, nothing happens and no message is shown.
        if (curMax < GameManager.instance.consts.gangSlotMax)
        {
            if (GameManager.instance.profile.IsMoneyEnough(cost))
            {
                // Add Slots Logic
                Helpers.AddMoreSlots(GameManager.instance.consts.gangSlotAdd);
                // Money is spent after the slots are added. Save runs after both, so the saved
                // profile holds the new limit and the new balance together.
                GameManager.instance.profile.SpendMoney(cost, GWalletTransaction.DEBIT_IN_APP_PURCHASE, "DeckSlots");
                GameAnalytics.MoneySpend(cost, GameManager.instance.profile.level, "MoreSlots");
                GameAnalytics.HCConsumablePurchased("DeckSlots", "Gameplay", GameManager.instance.profile.level, cost.hard);
                GameManager.instance.Save();

                // Analytics data
                GameAnalytics.InventoryExpanded(cost.hard, GameManager.instance.profile.gangstersInventory.limit, GameManager.instance.profile.gangstersInventory.Count, GameManager.instance.profile.level);
                CommonLogger.Slots(GameManager.instance.profile, cost, GameManager.instance.consts.gangSlotAdd);

                // The refresh callback runs only after a successful purchase.
                if (actionRefreshContent != null)
                    actionRefreshContent();
            }
            else
            {
                GameManager.instance.ShowPlayhaven("insufficient_funds_closed_in_gang", true);
                // The mini bank gets the deficit, not the full cost. When offline,
                // DisableNetworkMiniBankPopup shows a notice instead and the bank is not opened.
                Money deficit = GameManager.instance.profile.GetDeficitMoney(cost);
                if (!DisableNetworkMiniBankPopup(deficit))
                {
                    PopupBankMini bankPopup = WindowManager.instance.ShowWindow<PopupBankMini>("PopupBankMini");
                    bankPopup.SetData(deficit);
                }
            }
        }
    }

	public static void ShowGangLimitAchieved()
    {
        PopupSimple popup = WindowManager.instance.ShowSimplePopup();
        popup.Init
        (
            null,
            Strings.GetString("IDS_TEXTS_GANG_SIZE_LIMIT_ACHIEVED_MSG"),
            Strings.GetString("IDS_TEXTS_BTN_OK"),
            null
        );
    }

	public static void ShowFriendsLimitAchieved()
    {
        PopupSimple popup = WindowManager.instance.ShowSimplePopup();
        popup.Init
        (
            null,
            Strings.GetString("IDS_TEXTS_FRIENDS_SIZE_LIMIT_ACHIEVED_MSG"),
            Strings.GetString("IDS_TEXTS_BTN_OK"),
            null
        );
    }

	public static void ShowSlotsLimitOvercaped(int max)
    {

        PopupSimple popup = WindowManager.instance.ShowSimplePopup();
        popup.Init
        (
            null,
            Strings.GetStringFormat("IDS_TEXTS_SLOT_SIZE_LIIMIT_OVERCAPED_MSG", max),
            Strings.GetString("IDS_TEXTS_BTN_OK"),
            null
        );
    }

	public static void ShowCoopMessageRewards()
	{
		int numOfFriendCoops = GameSpyObject.Instance.MessageManager.GetNumberOfCoopMessagesByType("coop_friend");
		int numOfStrangerCoops = GameSpyObject.Instance.MessageManager.GetNumberOfCoopMessagesByType("coop_stranger");
		// The reward is the friend count times the friend reward plus the stranger count times the
		// stranger reward. For example, 2 friends at 10 and 1 stranger at 5 give 25. A total of
		// zero queues no popup.
		int reward = numOfFriendCoops*GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_FRIEND + numOfStrangerCoops*GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_STRANGER;
		if (reward == 0)
			return;
		string message = string.Format(Strings.GetString("IDS_TEXTS_COOP_AWARD_POPUP_SEVERAL"), numOfFriendCoops + numOfStrangerCoops, reward, Strings.GetString("IDS_TEXTS_SP"));

        WindowManager.instance.AddWindowToQueue(() =>
        {
            WindowManager.instance.ShowSimplePopup().Init(string.Empty, message, Strings.GetString("IDS_TEXTS_OK"), () =>
            {
                // When OK is pressed, the reward is recomputed from the captured counts and
                // granted. Then the coop messages are acknowledged and the coopRewardWindowUp flag
                // is cleared.
                reward = numOfFriendCoops * GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_FRIEND + numOfStrangerCoops * GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_STRANGER;
                GameManager.instance.profile.AddSocialPoints(reward, true);
                GameSpyObject.Instance.MessageManager.AcknowledgeCoopMessages();
                GameManager.instance.coopRewardWindowUp = false;
            });
        });
	}

    /// <summary>
    /// Msg shows
    /// </summary>
    public static void ShowPopupDatabaseMessage(Message[] messages)
    {
        int awarded = 0;
        int len = 0;
        string name = string.Empty;
        string message = null;
        int eventScore = 0;

        // Each coop message adds its reward and counts toward len. name keeps the sender of the
        // last coop message and is used only when len is 1.
        for (int i = 0;i < messages.Length;++i)
        {
            message = (string)messages[i].messageParts["message"];
            if (message == "coop_friend")
            {
                awarded += GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_FRIEND;
                len++;
                name = messages[i].correspondent.uniqueNick;
            }
            else if (message == "coop_stranger")
            {
                awarded += GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_STRANGER;
                len++;
                name = messages[i].correspondent.uniqueNick;
            }

            // Under the weekly_won_as_helper event, every message whose creationTime lies in
            // [startDate, endDate) adds one to eventScore, whether or not it is a coop message.
            if (GameManager.instance.pveEvent.GetCurrentEvent().type == "weekly_won_as_helper")
            {
                if (messages[i].creationTime.CompareTo(GameManager.instance.pveEvent.GetCurrentEvent().startDate) >= 0)
                {
                    if (messages[i].creationTime.CompareTo(GameManager.instance.pveEvent.GetCurrentEvent().endDate) < 0)
                    {
                        eventScore++;
                    }
                }
            }
        }

        // This stays empty when no coop reward was found, yet the popup is still queued below.
        string messageTotal = string.Empty;
        
        if (awarded > 0)
        {
            if (len == 1)
            {
                messageTotal += string.Format(Strings.GetString("IDS_TEXTS_COOP_AWARD_POPUP_ONE_MAN"), name, awarded, Strings.GetString("IDS_TEXTS_SP"));
            }
            else
            {
                messageTotal += string.Format(Strings.GetString("IDS_TEXTS_COOP_AWARD_POPUP_SEVERAL"), len, awarded, Strings.GetString("IDS_TEXTS_SP"));
            }
        }

        // This runs right away, before the queued popup is shown or confirmed.
        GameSpyObject.Instance.MessageManager.DownloadAcknowledged();

        WindowManager.instance.AddWindowToQueue(() =>
            {
                  WindowManager.instance.ShowSimplePopup().Init(string.Empty, messageTotal, Strings.GetString("IDS_TEXTS_OK"),
                        () =>
                        {
                            GameManager.instance.profile.AddSocialPoints(awarded, true);

                            // The social points grant may be zero. The leaderboard score is added
                            // only for a profile with a positive id, and the messages are deleted
                            // last.
                            if (GameSpyObject.GameSpy.account.Authenticate_ProfileId > 0)
                            {
                                GameSpyObject.Instance.LBProfile.SetNewScore("weekly_won_as_helper", eventScore, LeaderboardProfile.NewScoreAction.ADD);
                            }

                            AcknowledgePopupMessages(messages);    
                        }
                    );
            }
        );
    }

    public static void ShowEventRewardDialog(DataEvent eventData, EventReward reward)
    {
        string mainMessage = string.Format(Strings.GetString("IDS_TEXTS_EVENT_END_INFO"), eventData.title);
        string scoreMessage = string.Format(Strings.GetString("IDS_TEXTS_EVENT_END_RESULTS"), reward.PointsAcumulated, reward.Rank);

        string medalRewards = string.Empty;
        string threeRewards = string.Empty;
		string currenyRewards = string.Empty;

        // The separator is set on the reward's own MoneyReward object before ToIconString is
        // called, so the icon strings below use this wider separator.
        reward.MoneyReward.separator = "      ";


        // A medal takes priority over RewardTier: with Medal >= 0 the tier text is never built.
        // Medal 0 is shown as tier 1.
        if (reward.Medal >= 0)
        {
            string medalType = string.Format(Strings.GetString("IDS_TEXTS_MEDAL_REWARD_NAME_TIER"), reward.Medal + 1);
            medalRewards = string.Format(Strings.GetString("IDS_TEXTS_EVENT_END_MEDAL_TIER"), medalType);
			
			string moneyRewards = string.Format(Strings.GetString("IDS_TEXTS_CREATE_NAME_REWARD"), reward.MoneyReward.ToIconString());

			currenyRewards = moneyRewards + "\n";
        }
        else if (reward.RewardTier >= 0)
        {
            threeRewards = string.Format(Strings.GetString("IDS_TEXTS_EVENT_END_NON_MEDAL"), reward.MoneyReward.ToIconString());
        }

        // Parts that were not built stay empty and add nothing after the second line.
        string rewardTotal = string.Format("{0}\n{1}\n{2}{3}{4}", mainMessage, scoreMessage, medalRewards, currenyRewards, threeRewards);

        WindowManager.instance.AddWindowToQueue(() =>
        {
            WindowManager.instance.ShowSimplePopup().Init(string.Empty, rewardTotal, Strings.GetString("IDS_TEXTS_EVENT_END_BTN_NAME"), () =>
            {
				// The reward is applied only when the button is pressed, not when the dialog is
				// queued.
				GameSpyObject.Instance.LBProfile.ApplyReward(reward, eventData);
			}
            );
        }
        );
    }

    /// <summary>
    /// Shows Checkpoint Reward dialog
    /// </summary>
    public static void ShowEventCheckpointRewardDialog(DataEvent eventData, EventReward reward)
    {
        // The message is built from plain, unlocalized text. Only positive currency amounts are
        // listed, and packs appear as a count.
        string message = "Checkpoint reached.\n";

        message += "Checkpoint:";
        message += reward.Requirement;
        message += "\n";
        message += "Reward:";

        if (reward.MoneyReward != null)
        {
            if (reward.MoneyReward.soft > 0)
                message += "soft: " + reward.MoneyReward.soft + "\n";
            if (reward.MoneyReward.hard > 0)
                message += "hard: " + reward.MoneyReward.hard + "\n";
            if (reward.MoneyReward.points > 0)
                message += "points: " + reward.MoneyReward.points + "\n";
        }

        if (reward.packRewards != null && reward.packRewards.Count > 0)
            message += string.Empty + reward.packRewards.Count + " packs";

        WindowManager.instance.AddWindowToQueue(() =>
        {
            WindowManager.instance.ShowSimplePopup().Init(string.Empty, message, "Claim Reward", () =>
            {
				GameSpyObject.Instance.LBProfile.ApplyReward(reward, eventData);
			}
            );
        }
        );
    }

    /// <summary>
    /// Displays server message
    /// </summary>
    /// <param name="serverMessage">Message from the server</param>
    public static void ShowServerStatusMessage(string serverMessage)
    {
        // Any simple popup already shown is closed, so this message replaces it.
        GameObject prefab = WindowManager.instance.GetShownSimplePopup();
        if (prefab != null)
            WindowManager.instance.CloseWindow(prefab);

        PopupSimple popup = WindowManager.instance.ShowSimplePopup();

        popup.Init
        (
            string.Empty,
            serverMessage, 
            Strings.GetString("IDS_TEXTS_FORUM_LINK"),
            delegate()
            {
                Helpers.OnSupport();
            }
        );

        // With autoClose off, pressing the support button leaves the popup open.
        popup.button.autoClose = false;
    }

    public static void AcknowledgePopupMessages(Message[] messages)
    {
        foreach (var message in messages)
        {
            // Each message is deleted, then progress is saved once after the loop.
            GameSpyObject.Instance.MessageManager.DeleteMessage(message);
        }

        GameManager.instance.SaveProgressImmediately();
    }

	public static bool DisableNetworkPopup()
    {

		// Returns true only when offline, after showing a warning. If a simple popup is shown, the
		// current window is closed first.
		if(Application.internetReachability == NetworkReachability.NotReachable)
        {
			GameObject popup = WindowManager.instance.GetShownSimplePopup();
			if(popup != null)
				WindowManager.instance.CloseCurWindow();
				
            string message = Strings.GetString("IDS_TEXTS_INTERNET_DISABLED");
            WindowManager.instance.ShowSimplePopup().Init(Strings.GetString("IDS_TEXTS_WARNING"), message, Strings.GetString("IDS_TEXTS_BTN_OK"), null);
            return true;
        }

        return false;
    }
	
	public static bool DisableNetworkMiniBankPopup(Money money)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameObject popup = WindowManager.instance.GetShownSimplePopup();
			if(popup != null)
				WindowManager.instance.CloseCurWindow();

            
            // The title names both the amount and the currency, while the message names only the
            // currency.
            string title = string.Format(Strings.GetString("IDS_TEXTS_BANK_MINI_TITLE"), money.ToString(), money.GetName());
            
            string message = Strings.GetStringFormat("IDS_TEXTS_INTERNET_DISABLED_MINIBANK", money.GetName());
            WindowManager.instance.ShowSimplePopup().Init(title, message, Strings.GetString("IDS_TEXTS_BTN_OK"), null);
            return true;
        }
		
		return false;
	}

	public static void ShowMoreGames()
    {
        PopupFreeGold popup = WindowManager.instance.ShowWindow<PopupFreeGold>("PopupFreeGold");
        popup.SetData();
    }

    public static void ShowMaintenance(string localizedMessageId, string param1, string param2, string param3, string nonLocalizedMessage)
    {
        string message = Strings.GetString("IDS_TEXTS_SERVER_OFF_DEFAULT");
        // A localized id comes first: it is looked up as IDS_TEXTS_ plus the id and formatted with
        // the three params, so id ABC reads key IDS_TEXTS_ABC. Next comes the raw
        // nonLocalizedMessage, and otherwise the default text.
        if (!String.IsNullOrEmpty(localizedMessageId))
        {
            message = string.Format(Strings.GetString("IDS_TEXTS_"+localizedMessageId), param1, param2, param3);
        }
        else if (!String.IsNullOrEmpty(nonLocalizedMessage))
        {
            message = nonLocalizedMessage;
        }

        // This finds an open popup by the window name PopupSimple, while ShowServerStatusMessage
        // uses GetShownSimplePopup.
        GameObject prefab = WindowManager.instance.GetShownWindow("PopupSimple");
        if (prefab != null)
            WindowManager.instance.CloseWindow(prefab);

        PopupSimple popup = WindowManager.instance.ShowSimplePopup();

        popup.Init
        (
            string.Empty,
            message,
            Strings.GetString("IDS_TEXTS_FORUM_LINK"),
            delegate()
            {
                Helpers.OnSupport();
            }
        );

        popup.button.autoClose = false;
    }

    public static void ShowCreateNamePopup(System.Action onDone)
    {
        PopupSimple popup = WindowManager.instance.ShowSimplePopup();
        popup.Init
        (
            null,
            Strings.GetString("IDS_TEXTS_GUEST_RESTRICTION_WARNING"),
            Strings.GetString("IDS_TEXTS_CREATE_NAME_BTN"),
            delegate()
            {
                // The create-name window receives onDone. The close button passes null, so closing
                // never calls onDone.
                PopupCreateName popup2 = WindowManager.instance.ShowWindow<PopupCreateName>("PopupCreateName");
                popup2.InitAction(onDone);
            },
            Strings.GetString("IDS_TEXTS_BTN_CLOSE"),
            null
        );
    }

    public static void SetBlockActivity(bool active)
    {
		// When the build-type check is true, the method neither shows nor hides the block overlay.
		if(AJavaTools.Properties.IsBuildAmazon())
			return;
		
        if (active)
        {
            WindowManager.instance.ShowWindow<PopupBlock>("PopupBlock").SetData(true);
        }
        else
        {
            // Hiding closes the shown PopupBlock window if there is one, and does nothing when
            // none is shown.
            GameObject prefab = WindowManager.instance.GetShownWindow("PopupBlock");
            if (prefab != null)
                WindowManager.instance.CloseWindow(prefab);
        }
    }
}
