/*
 * Serializable container that groups a player's numeric stats with the references and scales of
 * the visual model. PlayerStats keeps current values next to base values, plus several factor and
 * buff fields. PlayerVisual holds six body-part GameObjects and a scale for each part. Each field
 * has a property that gets and sets it without any check. Unity serializes only the public fields,
 * so the private current values in PlayerStats are not stored in serialized data.
 */
using UnityEngine;

[ System.Serializable ]
public class PlayerConfig
{
    /// <summary>
    /// Public so Unity serializes it; Stats is a plain alias for this field.
    /// </summary>
    public PlayerStats _stats = null;
    public PlayerStats Stats { get { return _stats; } set { _stats = value; } }

    public PlayerVisual _visual = null;
    public PlayerVisual Visual { get { return _visual; } set { _visual = value; } }

    public PlayerConfig()
    {
        // Both parts are created here, so a new config never has null Stats or Visual.
        _stats  = new PlayerStats();
        _visual = new PlayerVisual();
    }

    [ System.Serializable ]
    public class PlayerStats
    {
        /// <summary>
        /// Private without SerializeField, so Unity does not serialize it; after deserialization it
        /// keeps its initializer value of 0.
        /// </summary>
        private float _hp = 0.0f;
        /// <summary>
        /// Public, so it is serialized and can be set in the inspector.
        /// </summary>
        public float _baseHp = 0.0f;
        private float _startingHp = 0.0f;
        private float _attackPower = 0.0f;
        public float _baseAttackPower = 0.0f;
        private float _stamina = 0.0f;
        public float _baseStamina = 0.0f;
        public float _criticalAttackChanceFactor = 0.0f;
        public float _xpBonusFactor = 0.0f;
        public float _softCurrencyBonusFactor = 0.0f;
        /// <summary>
        /// The buff fields start at 1.0, while all the other stats start at 0.
        /// </summary>
        public float _staminaDrainBuff = 1.0f;
        public float _baseStaminaDrainBuff = 1.0f;
        public float _staminaRegenerationBuff = 1.0f;
        public float _baseStaminaRegenerationBuff = 1.0f;

        /// <summary>
        /// Sets the same values as the field initializers.
        /// </summary>
        public PlayerStats()
        {
            _hp = 0.0f;
            _baseHp = 0.0f;
            _startingHp = 0.0f;
            _attackPower = 0.0f;
            _baseAttackPower = 0.0f;
            _stamina = 0.0f;
            _baseStamina = 0.0f;
            _criticalAttackChanceFactor = 0.0f;
            _xpBonusFactor = 0.0f;
            _softCurrencyBonusFactor = 0.0f;
            _staminaDrainBuff = 1.0f;
            _baseStaminaDrainBuff = 1.0f;
            _staminaRegenerationBuff = 1.0f;
            _baseStaminaRegenerationBuff = 1.0f;
        }

        /// <summary>
        /// Copies every field, the private runtime values included; passing null throws a
        /// NullReferenceException.
        /// </summary>
        public PlayerStats( PlayerStats stats)
        {
            _hp = stats.Hp;
            _baseHp = stats.BaseHp;
            _startingHp = stats.StartingHp;
            _attackPower = stats.AttackPower;
            _baseAttackPower = stats.BaseAttackPower;
            _stamina = stats.Stamina;
            _baseStamina = stats.BaseStamina;
            _criticalAttackChanceFactor = stats.CriticalAttackChanceFactor;
            _xpBonusFactor = stats.XpBonusFactor;
            _softCurrencyBonusFactor = stats.SoftCurrencyBonusFactor;
            _staminaDrainBuff = stats.StaminaDrainBuff;
            _baseStaminaDrainBuff = stats.BaseStaminaDrainBuff;
            _staminaRegenerationBuff = stats.StaminaRegenerationBuff;
            _baseStaminaRegenerationBuff = stats.BaseStaminaRegenerationBuff;
        }

        /// <summary>
        /// No property checks its value, so negative values and values above the base values are
        /// accepted.
        /// </summary>
        public float Hp { 
            get { return _hp; }
            set { _hp = value; }
        }

        public float BaseHp
        {
            get { return _baseHp; }
            set { _baseHp = value; }
        }

        public float StartingHp
        {
            get { return _startingHp; }
            set { _startingHp = value; }
        }

        public float AttackPower
        {
            get { return _attackPower; }
            set { _attackPower = value; }
        }

        public float BaseAttackPower
        {
            get { return _baseAttackPower; }
            set { _baseAttackPower = value; }
        }

        public float Stamina
        {
            get { return _stamina; }
            set { _stamina = value; }
        }

        public float BaseStamina
        {
            get { return _baseStamina; }
            set { _baseStamina = value; }
        }

        public float CriticalAttackChanceFactor
        {
            get { return _criticalAttackChanceFactor; }
            set { _criticalAttackChanceFactor = value; }
        }

        public float XpBonusFactor
        {
            get { return _xpBonusFactor; }
            set { _xpBonusFactor = value; }
        }

        public float SoftCurrencyBonusFactor
        {
            get { return _softCurrencyBonusFactor; }
            set { _softCurrencyBonusFactor = value; }
        }

        public float BaseStaminaDrainBuff
        {
            get { return _baseStaminaDrainBuff; }
            set { _baseStaminaDrainBuff = value; }
        }

        public float StaminaDrainBuff
        {
            get { return _staminaDrainBuff; }
            set { _staminaDrainBuff = value; }
        }

        public float BaseStaminaRegenerationBuff
        {
            get { return _baseStaminaRegenerationBuff; }
            set { _baseStaminaRegenerationBuff = value; }
        }

        public float StaminaRegenerationBuff
        {
            get { return _staminaRegenerationBuff; }
            set { _staminaRegenerationBuff = value; }
        }
    }

    [ System.Serializable ]
    public class PlayerVisual
    {
        /// <summary>
        /// Serialized object references that stay null until assigned.
        /// </summary>
        public GameObject   _modelBody              = null;
        public GameObject   _modelHead              = null;
        public GameObject   _modelLeftHand          = null;
        public GameObject   _modelRightHand         = null;
        public GameObject   _modelLeftBlobShadow    = null;
        public GameObject   _modelRightBlobShadow   = null;

        /// <summary>
        /// Each part's scale defaults to (1, 1, 1).
        /// </summary>
        public Vector3      _bodyScale              = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3      _headScale              = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3      _leftHandScale          = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3      _rightHandScale         = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3      _leftBlobShadowScale    = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3      _rightBlobShadowScale   = new Vector3(1.0f, 1.0f, 1.0f);

        /// <summary>
        /// Plain get/set wrappers around the public fields.
        /// </summary>
        public GameObject ModelBody              { get{ return _modelBody; }   set{ _modelBody = value; } }
        public GameObject ModelHead              { get{ return _modelHead; }   set{ _modelHead = value; } }
        public GameObject ModelLeftHand          { get{ return _modelLeftHand; }   set{ _modelLeftHand = value; } }
        public GameObject ModelRightHand         { get{ return _modelRightHand; }   set{ _modelRightHand = value; } }
        public GameObject ModelLeftBlobShadow    { get{ return _modelLeftBlobShadow; }   set{ _modelLeftBlobShadow = value; } }
        public GameObject ModelRightBlobShadow   { get{ return _modelRightBlobShadow; }   set{ _modelRightBlobShadow = value; } }
        public Vector3 BodyScale              { get{ return _bodyScale; }   set{ _bodyScale = value; } }
        public Vector3 HeadScale              { get{ return _headScale; }   set{ _headScale = value; } }
        public Vector3 LeftHandScale          { get{ return _leftHandScale; }   set{ _leftHandScale = value; } }
        public Vector3 RightHandScale         { get{ return _rightHandScale; }   set{ _rightHandScale = value; } }
        public Vector3 LeftBlobShadowScale    { get{ return _leftBlobShadowScale; }   set{ _leftBlobShadowScale = value; } }
        public Vector3 RightBlobShadowScale   { get{ return _rightBlobShadowScale; }   set{ _rightBlobShadowScale = value; } }
    }
}
