/*
 * Holds one player's progress and economy: level and XP measured against a level table from the
 * game database, three currencies, energy, the gangster inventory and deck, house, map and pack
 * progression, and assorted counters and reward dates. Currency changes go through the Add and
 * Spend methods. When the wallet helper reports device support, those methods route hard currency
 * to the external wallet and mirror soft currency there, then raise EventStatusChanged so
 * listeners refresh. Rewards are picked by cumulative-chance rolls, added to the gangster
 * inventory and queued in rewardedCards. Save writes everything into a keyed SaveObject, with
 * nested objects per subsystem. Load calls Clear and reads the same keys back, and preferences go
 * to a separate XML file.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.RuntimeDataProtection;

[Serializable]
public class PlayerProfile
{
    #region CONSTS
    /// <summary>
    /// Each SAVE_TAG string is a key in the SaveObject. Load reads the same keys with direct casts,
    /// so renaming one makes Load look for a key that older saves do not contain.
    /// </summary>
    private const string SAVE_TAG_CURRENT_XP = "CurrentXP";
    private const string SAVE_TAG_CURRENT_SOFT_CURRENCY = "CurrentSoftCurrency";
    private const string SAVE_TAG_CURRENT_HARD_CURRENCY = "CurrentHardCurrency";
    private const string SAVE_TAG_CURRENT_SOCIAL_POINTS = "CurrentSocialPoints";
    private const string SAVE_TAG_CURRENT_SOFT_CURRENCY_SAVED = "CurrentSoftCurrencySaved";
    private const string SAVE_TAG_CURRENT_LEVEL = "CurrentLevel";
    private const string SAVE_TAG_INVENTORY = "Inventory";
    public const string SAVE_TAG_GANGSTER_INVENTORY = "GangsterInventory";
    private const string SAVE_TAG_TRAINING_CARD_INVENTORY = "TrainingCardInventory";
    private const string SAVE_TAG_HOUSE_PROGRESSION = "HouseProgression";
    private const string SAVE_TAG_PACK_PROGRESSION = "PackProgression";
    private const string SAVE_TAG_BUSINESS_INVENTORY = "BusinessInventory";
    private const string SAVE_TAG_MAP_PROGRESSION = "MapProgression";
    private const string SAVE_TAG_GOAL_PROGRESSION = "GoalProgression";
    public const string SAVE_TAG_GANGSTER_DECK = "GangsterDeck";

    private const string SAVE_TAG_GAMESPY_LOGIN = "GamespyLogin";
    private const string SAVE_TAG_GAMESPY_PASSWORD = "GamespyPassword";
    private const string SAVE_TAG_GAMESPY_NICKNAME = "GamespyNickname";

    private const string SAVE_TAG_ENERGY = "Energy";
    private const string SAVE_TAG_COMBAT_FAILS = "CombatFails";
    private const string SAVE_TAG_COMBAT_PAUSE_IGNORES = "CombatPauseIgnores";
    private const string SAVE_TAG_COMBAT_PAUSE_OPENED = "CombatPauseOpened";

    private const string SAVE_TAG_MUSIC_VOLUME = "MusicVolume";
    private const string SAVE_TAG_SFX_VOLUME = "SfxVolume";

    private const string SAVE_TAG_TUTORIAL_STEP = "TutorialStep";
    private const string SAVE_TAG_TUTORIAL_EVOLVE_MATERIAL = "TutorialEvolveMaterial";
    private const string SAVE_TAG_TUTORIAL_INITIATIVE_EXPLAINED = "TutorialInitiativeExplained";
    private const string SAVE_TAG_COMBAT_SAVED = "CombatSaved";

    private const string SAVE_TAG_MONEY_STOLEN = "MoneyStolen";
    private const string SAVE_TAG_REVENGES_COUNT = "RevengesCount";
    private const string SAVE_TAG_WINS_WITHOUT_LOSSES_IN_ROW = "WinsWithoutLossesInRowCount";

    private const string SAVE_TAG_RATE_ME_STATE = "RateMeState";

    private const string SAVE_TAG_LAST_SHOWN_STORYLINE_ITEM = "LastShownStorylineItem";

    private const string SAVE_TAG_LAST_CONT_REWARD_DATE = "LastContRewardDate";
    private const string SAVE_TAG_LAST_CONT_REWARD_DAYS = "LastContRewardDays";

    private const string SAVE_TAG_LAST_COMUL_REWARD_DATE = "LastComulRewardDate";
    private const string SAVE_TAG_LAST_COMUL_REWARD_DAYS = "LastComulRewardDays";

    private const string SAVE_TAG_LAST_EVENT_REWARD_DATE = "LastEventRewardDate";

    private const string SAVE_TAG_LAST_CHECKPOINT_1_REWARD_DATE = "LastCheckPoint1RewardDate";
    private const string SAVE_TAG_LAST_CHECKPOINT_2_REWARD_DATE = "LastCheckPoint2RewardDate";
    private const string SAVE_TAG_LAST_CHECKPOINT_3_REWARD_DATE = "LastCheckPoint3RewardDate";

    private const string SAVE_TAG_BROADCAST_MESSAGES_DISCARDED = "BroadcastMessagesDiscarded"; 

    private const string SAVE_TAG_RECENT_COOP_PARTNERS = "RecentCoopPartners";

    /// <summary>
    /// Written on every Save from Consts.VERSION_OF_SAVE and read back as an int by Load.
    /// </summary>
    private const string SAVE_TAG_SAVE_VERSION = "VersionOfSave";

    private const string SAVE_TAG_PACK_LEVEL = "PackLevel";
    private const string SAVE_TAG_PACK_MASTERY = "PackMastery";
    private const string SAVE_TAG_FIRST_STARTUP_TIME = "FirstStartupTime";

    private const string SAVE_NUMBER_OF_FRIEND_SLOTS_PURCHASED = "NumberOfFriendSlotsPurchased";

    /// <summary>
    /// Saved as its int value. UnRated is 0, so a fresh profile starts unrated.
    /// </summary>
    public enum RateMeStateType
    {
        UnRated,
        RatedOrCanceled,
    }

    #endregion
    /// <summary>
    /// One-based level; levelIndex exposes the zero-based view used to index _levelTable.
    /// </summary>
    private int _level = 1;
    private int _xp;
    /// <summary>
    /// Local balances for soft, hard and points. On wallet-supported devices the money getter
    /// ignores the hard field and asks the wallet instead.
    /// </summary>
    private ProtectedMoney _money = null;
    private int _packMastery = 0;

    private PlayerEnergy _energy = null;
    private RecentCoopPartners _recentPartners = null;

    /// <summary>
    /// Tutorial progress markers. They are saved and restored verbatim and are otherwise only
    /// exposed through properties.
    /// </summary>
    private string _tutorialStep = string.Empty;
    private string _tutorialEvolveMaterial = string.Empty;
    private bool _tutorialInitiativeExplained = false;

    private bool _combatSaved = false;

    private int _moneyStolen = 0;
    private int _revengesCount = 0;
    private int _winsWithoutLossesInRowCount = 0;

    private RateMeStateType _rateMeState;

    private string _lastShownStorylineItem;

    private DateTime _firstStartupTime;

    /// <summary>
    /// Status broadcast raised after XP, currency, energy ticks and Load. Clear subscribes the
    /// energy object to it.
    /// </summary>
    public Action EventStatusChanged = null;
    /// <summary>
    /// Receives the current number of gangster cards marked NEW, recounted over the whole inventory
    /// on every call.
    /// </summary>
    public Action<int> actionAddedNewGangsters;

    private string _gamespyLogin;
    private string _gamespyPassword;
    private string _gamespyNickname;

    private bool _isNickNameGuest;

    private string _pushToken;

    /// <summary>
    /// Date strings and day counters for the continuous and cumulative login rewards. They are only
    /// stored here, saved and loaded.
    /// </summary>
    private string _lastContLoginDate;
    private int _lastContLoginDays = 0;

    private string _lastComulLoginDate;
    private int _lastComulLoginDays = 0;

    private string _lastEventRewardDate;

    private string _lastCheckPoint1RewardDate;
    private string _lastCheckPoint2RewardDate;
    private string _lastCheckPoint3RewardDate;

    private string _broadcastMessagesDiscarded;

    private int _numberOfFriendSlotsPurchased;

    public string gamespyLogin { get{ return _gamespyLogin;} set{_gamespyLogin = value;} }
    public string gamespyPassword { get{ return _gamespyPassword;} set{_gamespyPassword = value;} }
    public string gamespyNickname { get{ return _gamespyNickname;} set{_gamespyNickname = value;} }
    public bool isNickNameGuest { get{ return _isNickNameGuest;} set{_isNickNameGuest = value;}  }

    public string PushToken { get { return _pushToken;} set{_pushToken = value;} }
    /// <summary>
    /// Reading asks the notification manager for its state, while writing only updates prefs, so a
    /// value just set need not read back the same.
    /// </summary>
    public bool pushNotificationEnable { 
        get 
        {
            return ANotificationManager.IsEnabled();
        } 
        set
        {
            prefs.pushNotification = value;
        }
    }

    /// <summary>
    /// Stored truncated to the whole hour.
    /// </summary>
    public DateTime firstStartupTime 
    { 
        get { return _firstStartupTime;} 
        // Subtracts the minutes and seconds but not the milliseconds. For example, 14:37:25.500
        // becomes 14:00:00.500.
        set{
            _firstStartupTime = value.Subtract( new TimeSpan(0, value.Minute, value.Second) );
        }
    }

    public string LastContLoginDate { get{ return _lastContLoginDate;} set{_lastContLoginDate = value;}}
    public int LastContLoginDays { get{ return _lastContLoginDays;} set{_lastContLoginDays = value;}}

    public string LastComulLoginDate { get{ return _lastComulLoginDate;} set{_lastComulLoginDate = value;}}
    public int LastComulLoginDays { get{ return _lastComulLoginDays;} set{_lastComulLoginDays = value;}}

    public string LastEventRewardDate { get{ return _lastEventRewardDate;} set{_lastEventRewardDate = value;}}

    public string LastCheckPoint1RewardDate { get{ return _lastCheckPoint1RewardDate;} set{_lastCheckPoint1RewardDate = value;}}
    public string LastCheckPoint2RewardDate { get{ return _lastCheckPoint2RewardDate;} set{_lastCheckPoint2RewardDate = value;}}
    public string LastCheckPoint3RewardDate { get{ return _lastCheckPoint3RewardDate;} set{_lastCheckPoint3RewardDate = value;}}

    public string BroadcastMessagesDiscarded { get{ return _broadcastMessagesDiscarded;} set{_broadcastMessagesDiscarded = value;}}

    public int NumberOfFriendSlotsPurchased { get { return _numberOfFriendSlotsPurchased; } set { _numberOfFriendSlotsPurchased = value; } }

    /// <summary>
    /// Total of pending advanced gangsters and rewarded cards. Both queues are created in Clear, so
    /// this is valid after construction.
    /// </summary>
    public int rewardsCount()
    {
        return advancedGangsters.Count + rewardedCards.Count;
    }

    /// <summary>
    /// FIFO queues of cards earned. DropGangsterCard enqueues into rewardedCards, and callers are
    /// expected to dequeue them.
    /// </summary>
    public Queue<Card> advancedGangsters;
    public Queue<Card> rewardedCards;
    private bool _levelUpped;
    private string _strMapFinished;
    private CombatResult _combatResult;
    public PackShopItem rewardedPack;

    private PlayerConfig _playerConfig;
    public PlayerConfig PlayerConfig { get { return _playerConfig; } set { _playerConfig = value; } }

    public bool levelUpped { get { return _levelUpped; } set { _levelUpped = value; } }

    public CombatResult combatResult { get { return _combatResult; } set { _combatResult = value; } }

    public int xp { get { return _xp; } }
    public int level { get { return _level; } }
    /// <summary>
    /// Zero-based alias of _level. Setting levelIndex 2 stores level 3, and AddXP increments
    /// through this setter.
    /// </summary>
    public int levelIndex { get { return _level - 1; } set {_level = value + 1; }}
    /// <summary>
    /// Last valid index into the level table. With a table of 3 entries this is 2, while levelMax
    /// is 3.
    /// </summary>
    public int levelIndexMax { get { return levelTable.Length - 1; } }
    public int levelMax { get { return levelTable.Length; } }

    public int packMastery { get { return _packMastery; } 
        // Clamped to [0, packMasteryMax] from GameManager constants. Load writes the field
        // directly and does not apply this clamp.
        set { _packMastery = Mathf.Clamp(value, 0, GameManager.instance.consts.packMasteryMax); }
    }

    /// <summary>
    /// Preferences live outside SaveObject and are persisted by SavePreferences and
    /// LoadPreferences.
    /// </summary>
    private Prefs _prefs = new Prefs();
    public Prefs prefs { get { return _prefs; } }

    public string Tutorialstep { get { return _tutorialStep; } set { _tutorialStep = value; } }
    public string TutorialEvolveMaterial { get { return _tutorialEvolveMaterial; } set { _tutorialEvolveMaterial = value; } }
    public bool TutorialInitiativeExplained { get { return _tutorialInitiativeExplained; } set { _tutorialInitiativeExplained = value; } }

    public bool combatSaved { get { return _combatSaved; } set { _combatSaved = value; } }

    public int MoneyStolen { get { return _moneyStolen; } set { _moneyStolen = value; } }
    public int RevengesCount { get { return _revengesCount; } set { _revengesCount = value; } }
    public int WinsWithoutLossesInRowCount { get { return _winsWithoutLossesInRowCount; } set { _winsWithoutLossesInRowCount = value; } }

    public RateMeStateType RateMeState { get { return _rateMeState; } set { _rateMeState = value; } }

    public string LastShownStorylineItem { get { return _lastShownStorylineItem; } set { _lastShownStorylineItem = value; } }

    /// <summary>
    /// The returned object depends on the platform. With wallet support it is a new ProtectedMoney
    /// combining local soft and points with the wallet's hard balance, so writing to it changes
    /// nothing stored. Otherwise it is the stored _money instance itself.
    /// </summary>
    public ProtectedMoney money { 
        get 
        {
            if (GWalletHelper.IsDeviceSupported())
            {
                return new ProtectedMoney()
                {
                    soft = _money.soft, //no GWallet soft currency
                    hard = (Encrypted<int>) GWalletHelper.GetBalance(), //GWallet hard currency
                    points = _money.points,
                };    
            }
            else
            {
                return _money;    
            }
        } 
    }

    public PlayerEnergy energy { get { return _energy; } }

    #region DATABASES
    /// <summary>
    /// Level and gangster-level tables loaded once in the constructor; every level-based getter
    /// indexes into _levelTable.
    /// </summary>
    private DataLevel[] _levelTable;
    private DataGangsterLevel[] _gangsterLevelTable;

    /// <summary>
    /// Inventories are recreated by Clear, so references taken before a Load point at discarded
    /// objects.
    /// </summary>
    private Inventory<CardGangster> _gangstersInventory = null;
    private Inventory<CardHouse> _houseProgression = null;
    private Inventory<CardMap> _mapProgression = null;
    private Inventory<PackChain> _packProgression = null;
    
    private GangsterDeck _gangsterDeck;

    public DataLevel[] levelTable { get { return _levelTable; } }
    public DataGangsterLevel[] gangsterLevelTable { get { return _gangsterLevelTable; } }

    public Inventory<CardGangster> gangstersInventory { get { return _gangstersInventory; } }
    public Inventory<CardHouse> houseProgression { get { return _houseProgression; } }
    public Inventory<CardMap> mapProgress { get { return _mapProgression; } }
    public Inventory<PackChain> packProgression { get { return _packProgression; } }

    public GangsterDeck gangsterDeck { get { return _gangsterDeck; } }
    public RecentCoopPartners recentPartners { get { return _recentPartners; } }

    #endregion

    #region CONTRUCTORS
    /// <summary>
    /// The name argument is not stored. The constructor needs GameManager.instance.database and
    /// mapList to be ready, because it and Clear read them.
    /// </summary>
    public PlayerProfile(string name)
    {
         // The tables are loaded before Clear because Clear builds energy from GetCurLevelInfo and
         // maxPower, which index _levelTable.
         _levelTable = GameManager.instance.database.GetItemListByType<DataLevel>().ToArray();
         _gangsterLevelTable = GameManager.instance.database.GetItemListByType<DataGangsterLevel>().ToArray();

        // Static assignment: every CardGangster shares this table, so the last profile constructed
        // decides it.
        CardGangster.gangsterLevelTable = _gangsterLevelTable;

        // Resets money, energy, config, deck, partners and inventories. It leaves _level, _xp and
        // the scalar counters as they are, and Load overwrites those afterwards.
        Clear();
    }

    /// <summary>
    /// Rebuilds all container state. Each map from GameManager.mapList and each pack chain from the
    /// database start with count 0, and the reward queues start empty.
    /// </summary>
    public void Clear()
    {
        _money = new ProtectedMoney();

        // Energy starts at the current level's power with the same level's power as its maximum,
        // both clamped to the table.
        _energy = new PlayerEnergy( GetCurLevelInfo().power, maxPower );

        // Each call adds another subscription of the new energy object to EventStatusChanged.
        EventStatusChanged += _energy.OnStatusChange;

        _playerConfig = new PlayerConfig();
        _gangsterDeck = new GangsterDeck();
        _recentPartners = new RecentCoopPartners();
        
        _gangstersInventory = new Inventory<CardGangster>();

        _houseProgression = new Inventory<CardHouse>();
        _mapProgression = new Inventory<CardMap>();
        _packProgression = new Inventory<PackChain>();

        // Passes through the hour-truncating setter.
        firstStartupTime = Utils.GetCurTime();

        //add all maps to  map progress inventory
        foreach (Data item in GameManager.instance.mapList)
        {
            // Items that are not DataMap become null through the as-cast before AddItem.
            DataMap localMap = item as DataMap;
            _mapProgression.AddItem(localMap, 0);

            var LocalDataBuildingList = GameManager.instance.database.GetItemListByType<DataBuilding>();
            if (LocalDataBuildingList != null)
            {
                foreach (DataBuilding localDataBuilding in LocalDataBuildingList)
                {
                    _houseProgression.AddItem(localDataBuilding, 0);   
                }
            }
        }

        //add all packs to pack progress inventory
        var allLocalPackShopItems = GameManager.instance.database.GetItemListByType<DataPackChain>();
        // Every pack chain in the database starts with progression 0.
        foreach (DataPackChain localDataPackChain in allLocalPackShopItems)
        {
            _packProgression.AddItem( localDataPackChain, 0);
        }        

        advancedGangsters = new Queue<Card>();
        rewardedCards = new Queue<Card>();
        _levelUpped = false;
    }
    #endregion

    /// <summary>
    /// Advances energy and raises the status event only when the energy Tick reports a change.
    /// </summary>
    public void Tick()
    {
        if (_energy.Tick())
            if (EventStatusChanged != null)
                EventStatusChanged();
    }

    /// <summary>
    /// Required XP for a zero-based level index. Indices past the end use the last entry, so on a
    /// 3-level table index 7 returns entry 2's value. A negative index throws.
    /// </summary>
    public int GetRequiredXPForLevel(int index)
    {
        int result = 0;

        if (index < _levelTable.Length)
            result = _levelTable[index].requiredXP;
        else
            result = _levelTable[_levelTable.Length - 1].requiredXP;

        return result;
    }

    /// <summary>
    /// Same clamp as GetRequiredXPForLevel, applied to the current levelIndex.
    /// </summary>
    public int requiredXP
    {
        get
        {
            int result = 0;

            if (levelIndex < _levelTable.Length)
                result = _levelTable[levelIndex].requiredXP;
            else
                result = _levelTable[_levelTable.Length - 1].requiredXP;

            return result;
        }
    }

    /// <summary>
    /// Energy cap taken from the current level's power, clamped to the last table entry.
    /// </summary>
    public int maxPower
    {
        get
        {
            int result = 0;

            if (levelIndex < _levelTable.Length)
                result = _levelTable[levelIndex].power;
            else
                result = _levelTable[_levelTable.Length - 1].power;

            return result;
        }
    }

    /// <summary>
    /// Adds XP and carries any surplus across as many level-ups as it covers. Example with required
    /// XP [100, 200, 300]: at level 1 with 50 XP, adding 300 gives 350, which becomes 250 at level
    /// 2, then 50 at level 3. Level 3 is the maximum, so XP is pinned to 300. Further calls at the
    /// maximum keep it at 300 without another level-up.
    /// </summary>
    public void AddXP(int dXp)
    {
        // Captured before the loop so analytics can report the old and new levels afterwards.
        int levelOld = level;
        int indexMax = levelIndexMax;

        _xp += dXp;

        // requiredXP is the XP needed to leave the current level, and XP is spent out of _xp level
        // by level.
        while (_xp >= _levelTable[levelIndex].requiredXP) {

            _xp -= _levelTable[levelIndex].requiredXP;
            
            levelIndex++;

            // Guards against stepping past the table. Only a real step up triggers OnLevelUpped.
            if (levelIndex > indexMax){
                levelIndex = indexMax;
            }
            else{
                OnLevelUpped();
            }

            // At the top level XP is fixed at that level's requirement and the loop ends, which
            // keeps the while condition from running again forever.
            if (levelIndex == indexMax)
            {
                _xp = _levelTable[levelIndex].requiredXP;
                break;
            }
        }

        // Raised even when no level was gained, because the XP value itself changed.
        if (EventStatusChanged != null)
            EventStatusChanged();

        if (level > levelOld) {

            int totalGameTime = (int)GameManager.instance.GetGamePlayTime();
            // Formats the play time as h:mm:ss. For example, 3725 seconds gives "1:02:05".
            string gameTime = String.Format("{0}:{1:00}:{2:00}", 
                                        (totalGameTime/ 3600), ((totalGameTime / 60) % 60), (totalGameTime % 60));

            GameAnalytics.LevelAchieved( money.ToMoney(), level, gameTime );
            // Moves the player's count in the level distribution from the old level to the new
            // one. A jump of several levels is reported as a single move.
            GameAnalytics.LevelUpDistribution(levelOld, -1);
            GameAnalytics.LevelUpDistribution(level, +1);

        }
    }

    /// <summary>
    /// Runs once per level gained, after levelIndex has been incremented, so the reward comes from
    /// the new level's entry.
    /// </summary>
    private void OnLevelUpped(){

        _levelUpped = true;

        Money reward = GetCurLevelInfo().reward;
        // Goes through AddMoney, so on wallet devices the hard part goes to the wallet.
        AddMoney( reward, GWalletTransaction.CREDIT_IN_GAME_AWARD, "Level-Up: "+ level );
        GameAnalytics.MoneyEarned("Level-Up", reward, level, money.ToMoney() );

        GameManager.instance.ShowPlayhavenOnLevelUp(level);

        // Adds a fixed 10000 to energy on every level-up.
        energy.AddEnergy( 10000 );

        // Saves progress inside the XP loop, so a multi-level gain saves once per level.
        GameManager.instance.SaveProgress();

    }

    public DataLevel GetCurLevelInfo() {
        return _levelTable[levelIndex];
    }

    /// <summary>
    /// Takes a one-based level. GetLevelInfo(1) reads entry 0, and level 0 throws.
    /// </summary>
    public DataLevel GetLevelInfo(int level) {
        return _levelTable[level - 1];
    }

    /// <summary>
    /// Deck cost for the current level, clamped to the last table entry like requiredXP.
    /// </summary>
    public int deckCost {
        get {
            int result = 0;

            if (levelIndex < _levelTable.Length)
                result = _levelTable[levelIndex].deckCost;
            else
                result = _levelTable[_levelTable.Length - 1].deckCost;
            return result;
        }
    }

    /// <summary>
    /// Adds or removes hard currency and refuses to go below zero. Returns false without changing
    /// anything or raising the event. For example, a balance of 10 with hard -15 returns false. On
    /// wallet devices only the wallet balance is checked and changed, and hard 0 touches nothing.
    /// </summary>
    public bool AddMoneyHard(int hard, bool changeStatus, GWalletTransaction type, string desc) {

        if (GWalletHelper.IsDeviceSupported()){
            if (GWalletHelper.GetBalance() + hard < 0){
                return false; //no more money!
            }
            else{
                if (hard > 0)
                    GWalletHelper.AddCurrency( hard, type.ToString(), desc);
                else if (hard < 0)
                    GWalletHelper.SubtractCurrency( -hard, type.ToString(), desc);
            }

        }
        else{
            // Local path: the check and the update both use the stored _money.hard.
            if ( _money.hard + hard < 0 )
                return false; //no more money!
            else
                _money.hard = _money.hard + hard;
        }


        // changeStatus lets callers batch several changes and raise the event once themselves.
        if (EventStatusChanged != null && changeStatus)
            EventStatusChanged();

        return true;
    }

    /// <summary>
    /// Soft currency is always kept locally, and on wallet devices it is also mirrored. The local
    /// balance decides whether a negative amount is allowed.
    /// </summary>
    public bool AddMoneySoft(int soft, bool changeStatus, string desc) {

        if ( _money.soft + soft < 0 )
            return false; //no more money!

        _money.soft = _money.soft + soft;

        // The local update happens first, so the mirror runs only after the balance check passed.
        if (GWalletHelper.IsDeviceSupported()){
            if (soft > 0)
                GWalletHelper.AddSoftCurrency( soft, GWalletTransaction.CREDIT_SC.ToString(), desc);
            else if (soft < 0)
                GWalletHelper.SubtractSoftCurrency( -soft, GWalletTransaction.CREDIT_SC.ToString(), desc);
        }

        if (EventStatusChanged != null && changeStatus)
            EventStatusChanged();

        return true;
    }

    /// <summary>
    /// Social points exist only locally. A negative amount that would drop below zero returns false
    /// and changes nothing.
    /// </summary>
    public bool AddSocialPoints(int points, bool changeStatus) {

        if ( _money.points + points < 0 )
            return false; //no more money!
        
        _money.points = _money.points + points;

        if (EventStatusChanged != null && changeStatus)
            EventStatusChanged();

        //check playhaven purchase
        GameManager.instance.PlayhavenOnSocialPointsAdd( _money.points );

        return true;
    }

    /// <summary>
    /// Adds a Money bundle without a balance check, so negative parts can lower balances below
    /// zero. On wallet devices soft and hard go to the wallet and the local copy updates soft and
    /// points only, while local hard is left to the wallet. Otherwise the operator + adds all three
    /// at once.
    /// </summary>
    public void AddMoney(Money money, GWalletTransaction type, string desc) {
        if (GWalletHelper.IsDeviceSupported())
        {
            if (money.soft > 0)
                GWalletHelper.AddSoftCurrency( money.soft, GWalletTransaction.CREDIT_SC.ToString(), desc);
            else if (money.soft < 0)
                GWalletHelper.SubtractSoftCurrency( -money.soft, GWalletTransaction.DEBIT_SC.ToString(), desc);

            if (money.hard > 0)
                GWalletHelper.AddCurrency( money.hard, type.ToString(), desc);
            else if (money.hard < 0)
                GWalletHelper.SubtractCurrency( -money.hard, type.ToString(), desc);
            
            // Soft is mirrored both to the wallet and locally, matching AddMoneySoft, so local
            // soft stays the value used for checks.
            _money.soft = _money.soft + money.soft;
            _money.points = _money.points + money.points;
        }
        else
        {
            // Non-wallet path: one addition updates all three currencies.
            _money = _money + money;
        }

        // Always raised, unlike the Add* methods that take a changeStatus flag.
        if (EventStatusChanged != null)
            EventStatusChanged();

        //check playhaven purchase
        if (money.points > 0)
            GameManager.instance.PlayhavenOnSocialPointsAdd( _money.points );
    }

    /// <summary>
    /// Mirror of AddMoney that subtracts each part, with no balance check. Callers are expected to
    /// test IsMoneyEnough first. A negative part adds to the balance instead.
    /// </summary>
    public void SpendMoney(Money money, GWalletTransaction type, string desc) {

        if (GWalletHelper.IsDeviceSupported())
        {
            if (money.soft > 0)
                GWalletHelper.SubtractSoftCurrency( money.soft, GWalletTransaction.DEBIT_SC.ToString(), desc);
            else if (money.soft < 0)
                GWalletHelper.AddSoftCurrency( -money.soft, GWalletTransaction.CREDIT_SC.ToString(), desc);
            
            if (money.hard > 0)
                GWalletHelper.SubtractCurrency( money.hard, type.ToString(), desc);
            else if (money.hard < 0)
                GWalletHelper.AddCurrency( -money.hard, type.ToString(), desc);

            // Local hard is again left to the wallet on supported devices.
            _money.soft = _money.soft - money.soft;
            _money.points = _money.points - money.points;
        }
        else
            _money = _money - money;
       
        if (EventStatusChanged != null)
            EventStatusChanged();
    }

    /// <summary>
    /// Fails without any change when the local soft balance would drop below zero. For example, 40
    /// soft spending 50 returns false.
    /// </summary>
    public bool SpendMoneySoft(int soft, string desc) {
        if (_money.soft - soft < 0 )    
            return false;

        _money.soft = _money.soft - soft;

        if (GWalletHelper.IsDeviceSupported()){
            if (soft > 0)
                GWalletHelper.SubtractSoftCurrency( soft, GWalletTransaction.DEBIT_SC.ToString(), desc);
            else if (soft < 0)
                GWalletHelper.AddSoftCurrency( -soft, GWalletTransaction.DEBIT_SC.ToString(), desc);
        }

        if ( EventStatusChanged != null )
            EventStatusChanged();

        return true;
    }

    /// <summary>
    /// Points-only spend with the same non-negative rule. It raises the status event but makes no
    /// wallet call.
    /// </summary>
    public bool SpendSocialPoints(int points) {
        if ( _money.points - points < 0 )
            return false;

        _money.points = _money.points - points;

        if (EventStatusChanged != null)
            EventStatusChanged();

        return true;
    }

    /// <summary>
    /// Uses the money getter, so on wallet devices hard is compared against the wallet balance.
    /// </summary>
    public bool IsMoneyEnough(Money money) {
        Money curMoney = this.money.ToMoney();
        return (curMoney.soft >= money.soft) && (curMoney.hard >= money.hard) && (curMoney.points >= money.points);
    }

    /// <summary>
    /// Per-currency shortfall, 0 where the balance already covers the price. For example, holding
    /// soft 100 against a price of 150 gives soft 50.
    /// </summary>
    public Money GetDeficitMoney(Money money) {
        Money curMoney = this.money.ToMoney();
        return new Money() {
            soft = (curMoney.soft >= money.soft ? 0 : money.soft - curMoney.soft),
            hard = (curMoney.hard >= money.hard ? 0 : money.hard - curMoney.hard),
            points = (curMoney.points >= money.points ? 0 : money.points - curMoney.points),
        };
    }

    /// <summary>
    /// Applies a gift encoded in the message text as entries separated by ';', each of the form
    /// category:value, for example "xp:100;sc:50". Each entry is applied through the matching add
    /// method, and the return values of the money calls are not checked.
    /// </summary>
    public void AcceptGift(Message giftMessage) {

        string itemString = (string)giftMessage.messageParts["message_text"];

        // An empty trailing entry, as produced by a final ';', still goes through the loop below.
        string[] items = itemString.Split( new char[] { ';' } );

        foreach (string item in items){
                
            // Splits on ':' or ','. Only parts[0] and parts[1] are used, so "hc,5" works like
            // "hc:5". parts[1] is read unconditionally, so an entry with neither separator throws.
            string[] parts = item.Split( new char[] { ':', ',' } );
            string category = parts[0];
            string value = parts[1];

            switch(category){
            case "xp":
                AddXP(int.Parse(value));
                break;
            
            case "hc":
                AddMoneyHard( int.Parse(value),  true, GWalletTransaction.CREDIT_IN_GAME_AWARD, "Gift");
                break;
            
            case "sc":
                AddMoneySoft( int.Parse(value),  true, "Gift");
                break;

            case "sp":
                AddSocialPoints( int.Parse(value),  true);
                break;

            case "pvpEnergy":
                _energy.AddEnergy( float.Parse(value) );
                break;
            // Recognised but applies nothing, and unknown categories are ignored as well.
            case "item":
                break;

            default:
            break;
            }
        }
    }

    /// <summary>
    /// Example: with 3 already bought, a maximum of 5 and num 2, 5 &lt;= 5 gives true.
    /// </summary>
    public bool CanPurchaseFriendSlots(int num)
    {
        return _numberOfFriendSlotsPurchased + num <= GameManager.instance.multiplayerConsts.MAX_NUM_OF_FRIEND_SLOTS_BOUGHT;
    }

    /// <summary>
    /// Checks the gangster inventory's slot limit plus count against the gangSlotMax constant.
    /// </summary>
    public bool CanAddMoreSlots(int count)
    {
        return gangstersInventory.limit + count <= GameManager.instance.consts.gangSlotMax;
    }

    /// <summary>
    /// Adds the slots only when the purchase stays within the maximum.
    /// </summary>
    public bool AddPurchasedFriendSlot(int num)
    {
        if (CanPurchaseFriendSlots(num))
        {
            _numberOfFriendSlotsPurchased += num;
        }

        return CanPurchaseFriendSlots(num);
    }

    /// <summary>
    /// Writes scalars under their tags, then nested SaveObjects for energy, recent partners,
    /// gangster, house and pack inventories, and the deck. Load reads every one of these keys back
    /// with direct casts. Map progression has no key here, and Load derives map status through
    /// UpdateMapsStatus instead.
    /// </summary>
    public void Save(SaveObject saveObject)
    {
        //variables

        saveObject[SAVE_TAG_CURRENT_LEVEL] = _level;
        saveObject[SAVE_TAG_CURRENT_XP] = _xp;
        // Stores the plain int values from the protected fields. Hard is the local field, not the
        // wallet balance.
        saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY] = _money.soft.Get();
        saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY] = _money.hard.Get();
        saveObject[SAVE_TAG_CURRENT_SOCIAL_POINTS] = _money.points.Get();

        saveObject[SAVE_TAG_GAMESPY_LOGIN] = _gamespyLogin;
        saveObject[SAVE_TAG_GAMESPY_PASSWORD] = _gamespyPassword;
        saveObject[SAVE_TAG_GAMESPY_NICKNAME] = _gamespyNickname;

        saveObject[SAVE_TAG_TUTORIAL_STEP] = _tutorialStep;
        saveObject[SAVE_TAG_TUTORIAL_EVOLVE_MATERIAL] = _tutorialEvolveMaterial;
        saveObject[SAVE_TAG_TUTORIAL_INITIATIVE_EXPLAINED] = _tutorialInitiativeExplained;

        saveObject[SAVE_TAG_COMBAT_SAVED] = _combatSaved;

        saveObject[SAVE_TAG_MONEY_STOLEN] = _moneyStolen;
        saveObject[SAVE_TAG_REVENGES_COUNT] = _revengesCount;
        saveObject[SAVE_TAG_WINS_WITHOUT_LOSSES_IN_ROW] = _winsWithoutLossesInRowCount;

        saveObject[SAVE_TAG_RATE_ME_STATE] = (int)_rateMeState;

        saveObject[SAVE_TAG_LAST_SHOWN_STORYLINE_ITEM] = _lastShownStorylineItem;

        saveObject[SAVE_TAG_LAST_CONT_REWARD_DATE] = _lastContLoginDate;
        saveObject[SAVE_TAG_LAST_CONT_REWARD_DAYS] = _lastContLoginDays;

        saveObject[SAVE_TAG_LAST_COMUL_REWARD_DATE] = _lastComulLoginDate;
        saveObject[SAVE_TAG_LAST_COMUL_REWARD_DAYS] = _lastComulLoginDays;

        saveObject[SAVE_TAG_LAST_EVENT_REWARD_DATE] = _lastEventRewardDate;

        saveObject[SAVE_TAG_LAST_CHECKPOINT_1_REWARD_DATE] = _lastCheckPoint1RewardDate;
        saveObject[SAVE_TAG_LAST_CHECKPOINT_2_REWARD_DATE] = _lastCheckPoint2RewardDate;
        saveObject[SAVE_TAG_LAST_CHECKPOINT_3_REWARD_DATE] = _lastCheckPoint3RewardDate;

        saveObject[SAVE_TAG_BROADCAST_MESSAGES_DISCARDED] = _broadcastMessagesDiscarded;

        saveObject[SAVE_TAG_SAVE_VERSION] = Consts.VERSION_OF_SAVE;

        saveObject[SAVE_TAG_PACK_MASTERY] = packMastery;
        // Saved as DateTime.ToString text and read back with DateTime.Parse in Load.
        saveObject[SAVE_TAG_FIRST_STARTUP_TIME] = firstStartupTime.ToString();

        saveObject[SAVE_NUMBER_OF_FRIEND_SLOTS_PURCHASED] = _numberOfFriendSlotsPurchased;


        //energy
        SaveObject energy = new SaveObject();
        // Each subsystem fills its own child SaveObject, which is then stored under one key.
        _energy.Save(energy);
        saveObject[SAVE_TAG_ENERGY] = energy;

        //recent partners
        SaveObject recentPartners = new SaveObject();
        _recentPartners.Save(recentPartners);
        saveObject[SAVE_TAG_RECENT_COOP_PARTNERS] = recentPartners;

        //inventories
        SaveInventory<CardGangster>(saveObject, _gangstersInventory, SAVE_TAG_GANGSTER_INVENTORY);
        // Same nesting through the SaveInventory helper for the house and pack inventories.
        SaveInventory<CardHouse>(saveObject, _houseProgression, SAVE_TAG_HOUSE_PROGRESSION);
        SaveInventory<PackChain>(saveObject, _packProgression, SAVE_TAG_PACK_PROGRESSION);

        SaveObject gangsterDeck = new SaveObject();
        _gangsterDeck.Save(gangsterDeck);
        saveObject[SAVE_TAG_GANGSTER_DECK] = gangsterDeck;
    }

    /// <summary>
    /// Wraps one inventory's saved state in a child SaveObject under the given tag.
    /// </summary>
    private void SaveInventory<T>(SaveObject saveObject, Inventory<T> inventory, string tag) where T : Card
    {
        SaveObject save = new SaveObject();
        inventory.Save(save);
        saveObject[tag] = save;
    }

    /// <summary>
    /// Starts from Clear, so containers are fresh before loading. Every value is then cast straight
    /// from its key, and a missing or wrongly typed entry throws. Order matters: the gangster
    /// inventory loads before the deck because the deck is loaded against that inventory, and the
    /// status event is raised last.
    /// </summary>
    public void Load(SaveObject saveObject)
    {
        //Clear all
        Clear();

        _level = (int) saveObject[SAVE_TAG_CURRENT_LEVEL];
        _xp = (int) saveObject[SAVE_TAG_CURRENT_XP];
        _money.soft = (int) saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY];
        _money.hard = (int) saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY];
        _money.points = (int) saveObject[SAVE_TAG_CURRENT_SOCIAL_POINTS];

        // One-time move of the saved hard balance into the wallet for a new game on a supported
        // device. The flag is cleared so later loads skip it.
        if (GWalletHelper.IsDeviceSupported() && GameManager.instance.isNewGame) {
            GameManager.instance.profile.AddMoneyHard((int)_money.hard, true, GWalletTransaction.CREDIT_NEW_PLAYER_CURRENCY, "New player");

            GameManager.instance.isNewGame = false;
        }


        _gamespyLogin = (string)saveObject[SAVE_TAG_GAMESPY_LOGIN];
        _gamespyPassword = (string)saveObject[SAVE_TAG_GAMESPY_PASSWORD];
        _gamespyNickname = (string)saveObject[SAVE_TAG_GAMESPY_NICKNAME];

        _tutorialStep = (string)saveObject[SAVE_TAG_TUTORIAL_STEP];
        _tutorialEvolveMaterial = (string)saveObject[SAVE_TAG_TUTORIAL_EVOLVE_MATERIAL];
        _tutorialInitiativeExplained = (bool)saveObject[SAVE_TAG_TUTORIAL_INITIATIVE_EXPLAINED];

        _combatSaved = (bool)saveObject[SAVE_TAG_COMBAT_SAVED];

        _moneyStolen = (int)saveObject[SAVE_TAG_MONEY_STOLEN];
        _revengesCount = (int)saveObject[SAVE_TAG_REVENGES_COUNT];
        _winsWithoutLossesInRowCount = (int)saveObject[SAVE_TAG_WINS_WITHOUT_LOSSES_IN_ROW];

        _rateMeState = (RateMeStateType) (int) saveObject[SAVE_TAG_RATE_ME_STATE];

        _lastShownStorylineItem = (string)saveObject[SAVE_TAG_LAST_SHOWN_STORYLINE_ITEM];

        _lastContLoginDate = (string)saveObject[SAVE_TAG_LAST_CONT_REWARD_DATE];
        _lastContLoginDays = (int)saveObject[SAVE_TAG_LAST_CONT_REWARD_DAYS];

        _lastComulLoginDate = (string)saveObject[SAVE_TAG_LAST_COMUL_REWARD_DATE];
        _lastComulLoginDays = (int)saveObject[SAVE_TAG_LAST_COMUL_REWARD_DAYS];

        _lastEventRewardDate = (string)saveObject[SAVE_TAG_LAST_EVENT_REWARD_DATE];

        _lastCheckPoint1RewardDate = (string)saveObject[SAVE_TAG_LAST_CHECKPOINT_1_REWARD_DATE];
        _lastCheckPoint2RewardDate = (string)saveObject[SAVE_TAG_LAST_CHECKPOINT_2_REWARD_DATE];
        _lastCheckPoint3RewardDate = (string)saveObject[SAVE_TAG_LAST_CHECKPOINT_3_REWARD_DATE];

        _broadcastMessagesDiscarded = (string)saveObject[SAVE_TAG_BROADCAST_MESSAGES_DISCARDED];

        // Assigned to the field directly, bypassing the packMastery clamp.
        _packMastery = (int)saveObject[SAVE_TAG_PACK_MASTERY];

        _numberOfFriendSlotsPurchased = (int)saveObject[SAVE_NUMBER_OF_FRIEND_SLOTS_PURCHASED];

 
        // A null or empty value falls back to the current time. Otherwise the saved text is
        // parsed.
        string firstStartTime = (string)saveObject[SAVE_TAG_FIRST_STARTUP_TIME];
        if (string.IsNullOrEmpty(firstStartTime))
            firstStartupTime = Utils.GetCurTime();
        else
            firstStartupTime = DateTime.Parse( firstStartTime );
       

        int saveVersion = (int)saveObject[SAVE_TAG_SAVE_VERSION];

        _gangstersInventory.Load( saveObject[SAVE_TAG_GANGSTER_INVENTORY] as SaveObject);

        _houseProgression.Load( saveObject[SAVE_TAG_HOUSE_PROGRESSION] as SaveObject);

        _packProgression.Load( saveObject[SAVE_TAG_PACK_PROGRESSION] as SaveObject);

        //force map status ["unlocked","locked","next"]
        UpdateMapsStatus();

        // Needs _gangstersInventory already loaded, since the deck is restored against it.
        _gangsterDeck.Load( saveObject[SAVE_TAG_GANGSTER_DECK] as SaveObject, _gangstersInventory);

        _energy.Load( saveObject[SAVE_TAG_ENERGY] as SaveObject);

        _recentPartners.Load( saveObject[SAVE_TAG_RECENT_COOP_PARTNERS] as SaveObject);

        // Raised once at the end so listeners see the fully loaded state.
        if (EventStatusChanged != null)
            EventStatusChanged();
    }

    /// <summary>
    /// Rolls once per Products entry. A roll that lands on nothing, or on data that is not exactly
    /// a DataGangster, is skipped. Each gangster roll adds a card and returns its data.
    /// </summary>
    public List<DataItem> DropRolledRewards(Products[] products)
    {
        List<DataItem> itemDropped = new List<DataItem>();

        for( int i = 0; i < products.Length; i++ )
        {
            Data rolledData = GetRolledProduct( products[i] );

            DataItem reward = AddReward( rolledData );

            if (reward != null)
                itemDropped.Add(reward);
        }
        
        return itemDropped;
    }

    /// <summary>
    /// Picks a category by cumulative chance. For chances 20, 30, 50 and a roll of 45, the running
    /// sum is 20 (no match), then 50 (match), so the second category is returned. Returns null when
    /// the roll exceeds the total.
    /// </summary>
    public static string GetRolledFilterCategory(Filter filter)
    {
        float percent = Utils.GetRandomPercent();
        float vp = 0;
        for (int j = 0; j < filter.Length; ++j)
        {
            vp += filter[j].chance;
            if (percent <= vp)
            {
                return filter[j].category;
            }
        }
        return null;
    }

    #region Rolling from filter

    /// <summary>
    /// A null or empty filter matches every value, so a filter roll that returned null places no
    /// restriction.
    /// </summary>
    private bool CheckFilter(string filter, string value)
    {
        return (string.IsNullOrEmpty(filter) || value == filter);
    }

    /// <summary>
    /// UnityEngine.Random.Range with ints excludes the upper bound, so the index runs 0..Count-1.
    /// An empty list gives null.
    /// </summary>
    public DataItem GetRandomRewardFromList<T>(List<T> list) where T : DataItem
    {
        if (list.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, list.Count);
            return list[index];
        }
        return null;
    }

    /// <summary>
    /// Rolls rarity, class, color and gangster id independently, keeps the database gangsters
    /// matching every rolled value, picks one uniformly and adds it to the inventory. A filter
    /// whose roll returned null does not narrow the list.
    /// </summary>
    public CardGangster GetRewardItem(Filter filterRarity, Filter filterClass, Filter filterColor, Filter filterGangster)
    {
        List<DataGangster> gangsters = GameManager.instance.database.GetItemListByType<DataGangster>();

        string rolledRarity = GetRolledFilterCategory(filterRarity);
        string rolledClass = GetRolledFilterCategory(filterClass);
        string rolledColor = GetRolledFilterCategory(filterColor);
        string rolledGangster = GetRolledFilterCategory(filterGangster);

        // Rarity is compared through its ToString text, and the rolled categories must match the
        // data's strings exactly.
        IEnumerable<DataGangster> filteredGangsters = gangsters.Where(i =>  CheckFilter(rolledRarity, i.rarity.ToString())
                                                                            && CheckFilter(rolledClass, i.typeName)
                                                                            && CheckFilter(rolledColor, i.color.id)
                                                                            && CheckFilter(rolledGangster, i.id)
                                                                            );
        List<DataGangster> result = new List<DataGangster>();
        foreach (DataGangster item in filteredGangsters)
            result.Add(item);

        DataItem gangster = GetRandomRewardFromList<DataGangster>(result);
        
        CardGangster cardGangster = AddGangster( gangster as DataGangster );

        return cardGangster;
    }
    #endregion


    /// <summary>
    /// Looks up the id in the database and delegates to AddReward(Data).
    /// </summary>
    public DataItem AddReward( string rewardId )
    {
        return AddReward( GameManager.instance.database[rewardId] );
    }

    /// <summary>
    /// Only data whose runtime type is exactly DataGangster becomes a card, because the type
    /// comparison excludes subclasses. Anything else, or null, returns null.
    /// </summary>
    public DataItem AddReward(Data rewardData)
    {
        DataItem itemDropped = null;

        if (rewardData != null && rewardData.GetType() == typeof(DataGangster))
        {
            itemDropped = DropGangsterCard(rewardData as DataGangster);
        }

        return itemDropped;
    }

    /// <summary>
    /// Same cumulative-chance walk as GetRolledFilterCategory, but over product entries. Returns
    /// null when the roll exceeds the summed chances.
    /// </summary>
    private Data GetRolledProduct(Products products)
    {
        float percent = Utils.GetRandomPercent();

        float vp = 0;
        for( int i = 0; i < products.Length; ++i )
        {
            vp += products[i].chance;
            if (percent <= vp)
            {
                return products[i].data;
            }
        }
        return null;
    }

    /// <summary>
    /// Copies every database item of type T into a local list and returns one chosen uniformly, or
    /// null when the database has none.
    /// </summary>
    private T GetRolledProductFromGroup<T>(string itemRarity) where T : DataItem
    {
        T result = null;

        List<T> itemRarityListByType = GameManager.instance.database.GetItemListByType<T>();

        List<T> lastItemRarityList = new List<T>();

        //put all items to a local list
        foreach (T localItem in itemRarityListByType)
        {
            lastItemRarityList.Add( localItem );
        }

        if (lastItemRarityList.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, lastItemRarityList.Count);

            result = lastItemRarityList[index];
        }

        return result;
    }

    public CardGangster AddGangster(DataGangster data)
    {
        return AddGangster(data, 1, 0);
    }

    /// <summary>
    /// The new card is marked NEW and listeners get the updated NEW count, which a full inventory
    /// scan produces.
    /// </summary>
    public CardGangster AddGangster( DataGangster data, int level, int xp )
    {
        CardGangster card = _gangstersInventory.AddItem((Data)data);

        card.level = level;
        card.xp = xp;

        card.SetAttribute( CardGangster.ATTRIBUTE.NEW );

        if (actionAddedNewGangsters != null)
            actionAddedNewGangsters(GetNewGangstersCount());

        return card;

    }

    /// <summary>
    /// Rebroadcasts the NEW count. Call this after clearing NEW attributes so badges update.
    /// </summary>
    public void UpdateNewGangsterCount()
    {
        if (actionAddedNewGangsters != null)
            actionAddedNewGangsters(GetNewGangstersCount());
    }

    /// <summary>
    /// Counts cards whose attribute equals NEW, scanning the whole gangster inventory.
    /// </summary>
    public int GetNewGangstersCount()
    {
        int count = 0;    
        foreach (CardGangster card in gangstersInventory )
        {
            if (card.attribute == CardGangster.ATTRIBUTE.NEW)
                count++;
        }
        return count;
    }

    
    /// <summary>
    /// Removes the card from the deck before the inventory, so the deck does not keep a card the
    /// inventory no longer holds.
    /// </summary>
    public void RemoveGangster(CardGangster card)
    {
        _gangsterDeck.RemoveItem(card);
        _gangstersInventory.RemoveItem(card);
    }

    /// <summary>
    /// Adds the card and queues it in rewardedCards for display. It returns the source data rather
    /// than the card, which is why DropRolledRewards collects DataItems.
    /// </summary>
    private DataItem DropGangsterCard(DataGangster dropItem)
    {
        CardGangster card = AddGangster(dropItem);

        rewardedCards.Enqueue(card);

        return dropItem;
    }

    /// <summary>
    /// Always returns true.
    /// </summary>
    public bool IsEligibleForPVP()
    {
        return true;
    }

    /// <summary>
    /// Insertion into a list kept in descending power order. A card goes before the first strictly
    /// weaker one, so equal powers keep arrival order. For example, inserting 70 into [90, 70]
    /// gives [90, 70, 70].
    /// </summary>
    public void AddItemToListByPower( List<CardGangster> gangstersList, CardGangster card)
    {
        for (int i = 0; i < gangstersList.Count; i++)
        {
            if ( card.power > gangstersList[i].power )
            {
                gangstersList.Insert(i, card);
                return;
            }
        }

        gangstersList.Add(card);
    }

    /// <summary>
    /// Sorts the whole gangster inventory by power and sums the five strongest, or all of them if
    /// there are fewer than five.
    /// </summary>
    public float GetBestDeckPower()
    {
        List<CardGangster> gangstersList = new List<CardGangster>();
        foreach (CardGangster card in _gangstersInventory)
        {
            AddItemToListByPower( gangstersList, card);
        }


        float power = 0;
        for (int i = 0; i < 5 && i < gangstersList.Count; i++)
            power += gangstersList[i].power;

        return power;
    }

    /// <summary>
    /// Count strictly above the limit. With limit 20 and 20 cards this is false, while
    /// CheckGangFilled is true.
    /// </summary>
    public bool CheckGangOverflow()
    {
        return _gangstersInventory.Count > _gangstersInventory.limit;
    }

    public bool CheckGangFilled()
    {
        return _gangstersInventory.Count >= _gangstersInventory.limit;
    }

    /// <summary>
    /// Walks maps in inventory order and assigns statuses. Disabled maps are locked. PvE maps are
    /// unlocked up to and including the first incomplete one, the next PvE map becomes NEXT and
    /// later ones are locked. Other special maps become SPECIAL, and non-special non-PvE maps keep
    /// their status. Example with PvE maps A complete, B incomplete, C and D: A and B are unlocked,
    /// C is NEXT and D is locked.
    /// </summary>
    public void UpdateMapsStatus()
    {
        //update maps state
        int updateStatus = 0;
        foreach (CardMap localMap in _mapProgression)
        {
            // A disabled map does not advance updateStatus, so it does not use up the NEXT slot.
            if ( !localMap.data.enabled )
                localMap.status = CardMap.STATUS.LOCKED;
            else if (localMap.data.tag == "pve")
            {
                if (updateStatus == 0)
                {
                    localMap.status = CardMap.STATUS.UNLOCKED; //map status is considered unlocked once as the player reached the 1st stage 
                    // Completion means progress reached housesCount. A completed map keeps the
                    // state at 0, so the following PvE map is unlocked too.
                    if (localMap.progress < localMap.housesCount)
                        updateStatus = 1;
                }
                else if (updateStatus == 1)
                {
                    localMap.status = CardMap.STATUS.NEXT;
                    updateStatus = 2;
                }
                else //no more than 1 'next' map
                    localMap.status = CardMap.STATUS.LOCKED;
            }
            else if (localMap.data.special)
            {
                localMap.status = CardMap.STATUS.SPECIAL; //special maps are permanently unlocked once accessible
            }
        }
    }

    /// <summary>
    /// Gets the first progress map.
    /// </summary>
    /// <returns>First pve map that is not completed or null if all maps are on completed state</returns>
    public CardMap GetProgressMap() {
        CardMap result = null;
        
        // Iterates the map progression of GameManager.instance.profile rather than this instance's
        // _mapProgression, and stops at the first disabled map. If every enabled PvE map before
        // that point is complete, the last one is returned, and null only when no PvE map is
        // reached.
        foreach (CardMap localMap in GameManager.instance.profile.mapProgress) {

            if (!localMap.data.enabled) {
                break;
            }

            if (localMap.data.tag == "pve") {
                // Uses != rather than <, so progress that differs from housesCount in either
                // direction counts as not completed.
                if (localMap.progress != localMap.housesCount) {
                    result = localMap;
                    break;
                } else {
                    result = localMap;
                }
            }
        }

        return result;
    }

    #region Prefs

    /// <summary>
    /// Serializes _prefs as XML with XmlSerializer, overwriting the file.
    /// </summary>
    public void SavePreferences(string fileName)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(Prefs));
        TextWriter textWriter = new StreamWriter(fileName);
        serializer.Serialize(textWriter, _prefs);
        textWriter.Close();
    }

    /// <summary>
    /// Replaces _prefs from the XML file. Any exception, such as a missing file or bad XML, resets
    /// the preferences to a default Prefs.
    /// </summary>
    public void LoadPreferences(string fileName)
    {
        try
        {
            TextReader textReader = new StreamReader(fileName);
            XmlSerializer deserializer = new XmlSerializer(typeof(Prefs));
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(textReader);
            // With no resolver, the reader does not fetch external resources referenced by the
            // document.
            reader.XmlResolver = null;
            _prefs = (Prefs)deserializer.Deserialize(reader);
            reader.Close();
        }
        catch (Exception)
        {
            // A fresh Prefs holds its type's defaults, so a failed load still leaves _prefs usable
            // rather than null.
            _prefs = new Prefs();
        }
    }

    #endregion
}
