/*
 * Holds one combatant's battle parameters: card and character identity, HP, attack, weapon and
 * skill values, pattern and string slots, stat multipliers, and the per-ability work lists. Most
 * numeric and string values live in MemShuffle wrappers reached through properties, and many of
 * those properties drop their wrapper to null on zero or empty and read back 0 or string.Empty
 * while it is null. CreatePlayer fills an instance from a card and from DataManager character and
 * skill data, storing each ability skill in _listSkill and marking its type in _abilityHaveFlag at
 * the position found by a binary search over Constants.ABILITY_TYPE_ENUM_ARRAY, with this class as
 * the comparer. The ability helpers read that data through haveAbility and GetAbilityList, which
 * returns nothing while the owning CharaBehavior is not alive. They then push effects into
 * CharaStatus, PlayerManager and the mana gauge panel, several of them through lazily built work
 * lists and a super skill gauge clamped to 0..1000.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------------------------
//!	@brief		バトル共有データ
//	データの競合を防ぐ為に、それぞれが独自に持つ
//----------------------------------------------------------
public partial class BattleParam : IComparer<ABILITY_TYPE>
{
	/*変数----------------------------------------------------*/
	internal bool isHelper;
	/// <summary>
	/// These flags and isHelper above are plain fields that CreatePlayer overwrites from its
	/// arguments on each call.
	/// </summary>
	internal bool isFriend;
	internal bool isSPHelper;
	internal bool isMaster;
	internal bool isDisciple;
	internal bool isRaidBoss;

	// カード情報
	private MemShuffle.ParamS_long _cardIndex;			//!< 管理ID
	/// <summary>
	/// _cardIndex is built with -1 in the constructor and reads -1 until CreatePlayer stores
	/// card.idx.
	/// </summary>
	private MemShuffle.ParamS_string _dispName;			//!< 名前

	// キャラ情報
	private MemShuffle.ParamS_int _supporterCID;	//!< 助っ人キャラID
	private MemShuffle.ParamS_int _cid;						//!< キャラID
	/// <summary>
	/// _lv is not created by the constructor; it stays null until lv is given a nonzero value, and
	/// lv reads 0 while it is null.
	/// </summary>
	private MemShuffle.ParamS_int _lv;						//!< レベル
	private MemShuffle.ParamS_int _hpMax;					//!< HP最大
	/// <summary>
	/// Holds the reciprocal of hpMax rather than HP itself, so hpRate and overHpRate multiply
	/// instead of divide; CreatePlayer sets it to 1 / card.HP, or to 0 when HP is not positive.
	/// </summary>
	private MemShuffle.ParamS_float _invhpMax;					//!< HP最大
	private MemShuffle.ParamS_int _hp;						//!< ＨＰ
	private MemShuffle.ParamS_int _normalAtk;				//!< 通常攻撃力
	private MemShuffle.ParamS_int _skillAtk;				//!< スキル攻撃力

	// 武器情報
	// 武器側で設定しない場合null
	private MemShuffle.ParamS_int _weaponAtk;				//!< 武器攻撃力
	/// <summary>
	/// This weapon block and many skill and auto-skill fields below are not created by the
	/// constructor: each property setter drops the wrapper to null on a zero value and recreates it
	/// on a nonzero one, and the getter reports 0 while it is null.
	/// </summary>
	private MemShuffle.ParamS_int _weaponHeal;				//!< 武器回復力
	private MemShuffle.ParamS_float _weaponHealArea;		//!< 武器回復範囲
	private MemShuffle.ParamS_int _weaponHP;				//!< 武器HP上昇力
	private MemShuffle.ParamS_float _weaponContAtk;			//!< 武器連続攻撃ステータス

	private MemShuffle.ParamS_float _weaponSkillAtk;		//!< 武器スキル攻撃ステータス
	private MemShuffle.ParamS_float _weaponMove;			//!< 武器移動速度
	private MemShuffle.ParamS_float _weaponWeight;			//!< 武器重量
	private MemShuffle.ParamS_float _weaponPhysical;		//!< 武器物理攻撃有利
	private MemShuffle.ParamS_float _weaponMagical;			//!< 武器魔法攻撃有利
	private MemShuffle.ParamS_float _weaponBadStatus;		//!< 武器状態異常有利
	private MemShuffle.ParamS_long _weaponFlag;				//!< 武器フラグ


	// バトルパラメータ
	private MemShuffle.ParamS_int _hpflag;					//!< HP状態
	private MemShuffle.ParamS_int _jobType;					//!< 職業タイプ

	/// <summary>
	/// Stored as int and cast to MOVE_TYPE by moveType; isBigBossType and isBitBossRandomZLine test
	/// it, and CreatePlayer derives it from the character's enemy flag and battleType.
	/// </summary>
	private MemShuffle.ParamS_int _moveType;				//!< 高速型
	private MemShuffle.ParamS_int _battleType;				//!< バトル種類

	private MemShuffle.ParamS_int _genderType;				//!< 性別

	private MemShuffle.ParamS_float _attackSpeed;			//!< 攻撃速度
	private MemShuffle.ParamS_float _moveSpeed;				//!< 移動速度
	/// <summary>
	/// Among the speeds, _fieldMoveSpeed alone is built with 1.0 rather than 0 in the constructor.
	/// </summary>
	private MemShuffle.ParamS_float _fieldMoveSpeed;       //!< フィールドでの移動速度

	//飛翔体系--------------------------------------------
	private MemShuffle.ParamS_float _shotSpeed;				//!< 飛翔体速度

	//自動発動スキル--------------------------------------------
	private MemShuffle.ParamS_float _firstautoSkill;		//!< 自動発動開始割合
	/// <summary>
	/// _autoSkill is built with a zero wrapper in the constructor even though autoSkill treats 0 as
	/// absent; the getter reads 0 in both states.
	/// </summary>
	private MemShuffle.ParamS_float _autoSkill;				//!< 自動発動割合
	private MemShuffle.ParamS_int _firstdamageautoSkill;	//!< 自動発動開始回数
	private MemShuffle.ParamS_int _damageautoSkill;			//!< 自動発動回数

	//クリティカル〜--------------------------------------------
	private MemShuffle.ParamS_float _criticalRate;			//!< クリティカル発生確率

	//ガード判定〜--------------------------------------------
	private MemShuffle.ParamS_float _guardRate;				//!< ガード判定発生確率
	private MemShuffle.ParamS_int _guardBonus;				//!< ガードバウンス回数

	//各種半径----------------------------------------------
	private MemShuffle.ParamS_float _bodyRadius;			//!< ボディー判定半径m
	private MemShuffle.ParamS_float _attackRadius;			//!< 攻撃判定半径m

	//属性攻撃有効------------------------
	private MemShuffle.ParamS_long _attackFlag;				//!< 属性攻撃フラグ
	/// <summary>
	/// Both attack flag sets are 64-bit and exposed as long, whereas weakFlag below is int-wide.
	/// </summary>
	private MemShuffle.ParamS_long _weaponTypeAttackFlag;	//!< 武器種類属性攻撃フラグ

	//属性攻撃被弾有効------------------------
	private MemShuffle.ParamS_int _weakFlag;				//!< 属性被弾フラグ

	// 防御力
	private MemShuffle.ParamS_float _defphysics;			//!< 防御力（物理）[トータル値]
	/// <summary>
	/// The constructor builds both defences at 0; CreatePlayer then sets each to 1.0.
	/// </summary>
	private MemShuffle.ParamS_float _defmagic;				//!< 防御力（魔法）[トータル値]

	// スキルパラメータ
	private MemShuffle.ParamS_int _atvSkillID;				//!< スキルInputマネージャに登録されているスキルのID
	/// <summary>
	/// _skillCost follows the null-on-zero scheme; CreatePlayer fills it from the character data's
	/// skill_cost.
	/// </summary>
	private MemShuffle.ParamS_int _skillCost;				//!< スキルコスト
	private MemShuffle.ParamS_float _skillparam0;			//!< パラメータ0
	private MemShuffle.ParamS_float _skillparam1;			//!< パラメータ1
	private MemShuffle.ParamS_float _skillparam2;			//!< パラメータ2
	private MemShuffle.ParamS_float _skillparam3;			//!< パラメータ3
	private MemShuffle.ParamS_float _skillparam4;			//!< パラメータ4
	private MemShuffle.ParamS_float _skillparam5;			//!< パラメータ5
	private MemShuffle.ParamS_float _skillparam6;			//!< パラメータ6
	private MemShuffle.ParamS_float _skillparam7;			//!< パラメータ7
	private MemShuffle.ParamS_float _skillparam8;			//!< パラメータ8
	private MemShuffle.ParamS_float _skillparam9;			//!< パラメータ9
	private MemShuffle.ParamS_long _skillflag;				//!< スキルフラグ
	private MemShuffle.ParamS_long _skillflag1;				//!< スキルフラグ1

	private MemShuffle.ParamS_int _iparam0;					//!< パラメータ0 整数版
	private MemShuffle.ParamS_int _iparam1;					//!< パラメータ1 整数版
	private MemShuffle.ParamS_string _skillText;			//!< スキル名（DEBUG）

	// パターン格納
	private MemShuffle.ParamS_int _pattern0;				//!< パターン0
	private MemShuffle.ParamS_int _pattern1;				//!< パターン1
	private MemShuffle.ParamS_int _pattern2;				//!< パターン2
	private MemShuffle.ParamS_int _pattern3;				//!< パターン3
	private MemShuffle.ParamS_int _pattern4;				//!< パターン4
	private MemShuffle.ParamS_int _pattern5;				//!< パターン5
	private MemShuffle.ParamS_int _pattern6;				//!< パターン6
	private MemShuffle.ParamS_int _pattern7;				//!< パターン7
	private MemShuffle.ParamS_int _pattern8;				//!< パターン8

	//敵パターン
	private List<BattleParam.BossPatternCtrl> _listPattern;		//!< 敵パターン用データ

	// スキル情報
	private skillParameter[] _listSkill;						//!< アビリティ用

	// 武器スキル情報
	private skillParameter _WeaponSkillParam;				//!< 武器スキルパラメータ

	// 武器情報
	private weaponParameter _weaponParameter;				//!< 武器パラメータ


	// ジニーステータス
	private MemShuffle.ParamS_int _weaponID;				//!< ジニーID
	private MemShuffle.ParamS_int _weaponLV;				//!< ジニーLV

	// ゲームパラメータ
	private MemShuffle.ParamS_string _modelName;			//!< 動いているモデルの名前
	private MemShuffle.ParamS_int _motionID;				//!< モーションID
	private MemShuffle.ParamS_int _effectFlag;				//!< エフェクトフラグ

	// SP情報
	private MemShuffle.ParamS_string _SPMotionName;				//!< スペシャルモーション
	/// <summary>
	/// CreatePlayer replaces the SP motion names and charge time with new wrappers only when
	/// character data is found; otherwise SPChargeMotionName and SPChargeTime read as empty and 0.
	/// </summary>
	private MemShuffle.ParamS_string _SPChargeMotionName;		//!< スペシャルチャージモーション
	private MemShuffle.ParamS_float _SPChargeTime;				//!< スペシャルチャージタイム(この時間が経過するとチャージモーションから発動に移行)

	/// <summary>
	/// _Aparam has no setter among these accessors; Aparam reads 0 while it is null.
	/// </summary>
	private MemShuffle.ParamS_long _Aparam;						//!< 通常攻撃判定フラグ
	private MemShuffle.ParamS_float _revision;							//!<通常攻撃補正
	private MemShuffle.ParamS_float _CRIrevision;						//!<クリティカル補正
	private MemShuffle.ParamS_int _atknumber;							//!<通常攻撃回数
	private MemShuffle.ParamS_int _CRInumber;							//!<クリティカル回数
	/// <summary>
	/// _gaugeoffset is a plain float, not wrapped like the fields around it.
	/// </summary>
	private float _gaugeoffset;											//!<ターゲットゲージのオフセット

	/// <summary>
	/// The six data strings use null for empty: assigning null or an empty string drops the
	/// wrapper, and the getters then return string.Empty.
	/// </summary>
	private MemShuffle.ParamS_string _str0;								//!<データ文字列0
	private MemShuffle.ParamS_string _str1;								//!<データ文字列1
	private MemShuffle.ParamS_string _str2;								//!<データ文字列2
	private MemShuffle.ParamS_string _str3;								//!<データ文字列3
	private MemShuffle.ParamS_string _str4;								//!<データ文字列4
	private MemShuffle.ParamS_string _str5;								//!<データ文字列5

	/// <summary>
	/// These action-change rates are built with 0 in the constructor, while the skillAtkRate,
	/// skillMovRate and skillDefRate auto-properties below start at 1.0; the two sets are separate
	/// storage.
	/// </summary>
	private MemShuffle.ParamS_float _skillAtkRate;						//!< アクションチェンジ時アビリティ攻撃レート
	private MemShuffle.ParamS_float _skillMovRate;						//!< アクションチェンジ時アビリティ移動レート
	private MemShuffle.ParamS_float _skillDefRate;						//!< アクションチェンジ時アビリティ防御レート
	private MemShuffle.ParamS_float _chainStoryAtk;						//!< チェインストーリーの攻撃力倍率


	/// <summary>
	/// 必殺技中の攻撃力倍率
	/// </summary>
	internal float skillAtkRate { get; set; }		// 必殺技中の攻撃力倍率
	/// <summary>
	/// 必殺技中の移動速度倍率
	/// </summary>
	internal float skillMovRate { get; set; }		// 必殺技中の移動速度倍率
	/// <summary>
	/// 必殺技中の防御力倍率
	/// </summary>
	internal float skillDefRate { get; set; }		// 必殺技中の防御力倍率

	/// <summary>
	/// チェインストーリーの攻撃力倍率 [バトル開始後は基本的に変わらない]
	/// </summary>
	internal float chainStoryAtk { get; set; }      // チェインストーリーの攻撃力倍率

	/// <summary>
	/// 元の攻撃力倍率
	/// </summary>
	private MemShuffle.ParamS_float _statusAtk;     // 元の攻撃力倍率
	/// <summary>
	/// 元の移動速度倍率
	/// </summary>
	private MemShuffle.ParamS_float _statusMov;     // 元の移動速度倍率
	/// <summary>
	/// 元の防御力倍率
	/// </summary>
	private MemShuffle.ParamS_float _statusDef;     // 元の防御力倍率

	/// <summary>
	/// 基本値
	/// 本体にくっついているコリジョンの半径の基本値
	/// </summary>
	private MemShuffle.ParamS_float _statusBodyRadius;	// 本体にくっついているコリジョンの半径の基本値
	/// <summary>
	/// 基本値
	/// 攻撃コリジョンの半径の基本値
	/// </summary>
	private MemShuffle.ParamS_float _statusAtkRadius;	// 攻撃コリジョンの半径の基本値

	/// <summary>
	/// オート時のスキルゲージ量
	/// </summary>
	private MemShuffle.ParamS_int _sskillGauge;			// オート時のスキルゲージ量

	/// <summary>
	/// damageSE is public and unwrapped; the constructor sets it to string.Empty.
	/// </summary>
	public string damageSE;

	// チャラパラメータ
	private eCharaType _CharaType;										//!< キャラクタータイプ
	/// <summary>
	/// _CharaParameter is set by CreatePlayer from DataManager.chara and can be null when the ID
	/// has no entry; getCharaParameter hands it out as is.
	/// </summary>
	private charaParameter _CharaParameter;								//!< チャラパラメータ

	/// <summary>
	/// getHealerParam and getHealerParamAdd return the _param member of these two objects, both
	/// created in the constructor.
	/// </summary>
	private cHealerParam _healerParam;									//!< ヒーラー回復パラメータ
	private cHealerParam _healerParamAdd;								//!< ヒーラー回復パラメータ補正変化

	private MemShuffle.ParamS_int _weaponGuardBonus;		//!< 武器ガードバウンス
	private MemShuffle.ParamS_float _weaponCriticalRate;	//!< 武器クリティカル率

	private bool _bUseShield;											//!< 盾モーション使用か
	private bool _bHaveShield;											//!< 盾の所有
	private int _nShieldLife;											//!< 盾耐久値
	private int _nShieldNodeIndex;										//!< 盾のノードインデックス

	private MemShuffle.ParamS_int _damageAutoCount;			//ダメージを受けた時のカウント
	/// <summary>
	/// _EnesetRate is not created by the constructor; EnesetRate returns 1.0 while it is null.
	/// </summary>
	private MemShuffle.ParamS_float _EnesetRate;				//電動パーセント、通常敵時可変

	internal CharaStatus charaStat = null;									//!< ステータス置いとく君

	//------------アビリティ関係

	// アビリティ情報
	private BitArray _abilityHaveFlag;					//!< アビリティを所持しているかのフラグ
	/// <summary>
	/// Each per-purpose ability array starts as a zero-length array, so loops over them, such as
	/// the one in getAbilityAttackFlagSkill, do nothing until the array is replaced.
	/// </summary>
	private skillParameter[] _listSkill_AbilityAttackUp;	//!< アビリティ用攻撃
	private skillParameter[] _listSkill_AbilityMoveUp;		//!< アビリティ用移動
	private skillParameter[] _listSkill_AbilityDefenceUp;	//!< アビリティ用防御
	private skillParameter[] _listSkill_AbilityCriticalUp;	//!< アビリティ用クリティカル
	private skillParameter[] _listSkill_AbilityCriticalDmgUp;	//!< アビリティ用クリティカルダメージ
	private skillParameter[] _listSkill_AbilityNormalHealUp;	//!< アビリティ用通常回復
	private skillParameter[] _listSkill_AbilityNearAtkRange;	//!< アビリティ用ニアエリア
	private skillParameter[] _listSkill_AbilityAtkSpeed;	//!< アビリティ用攻撃力速度
	private skillParameter[] _listSkill_AbilityPowupFlag;	//!< アビリティ用属性フラグ

	/// <summary>
	/// _myCharaBehavior is the owner; isAbilityEnable treats a null owner as active, while several
	/// handlers below skip their work without one.
	/// </summary>
	private CharaBehavior _myCharaBehavior;				//!< 自身のキャラクター動作部のインスタンス

	internal int _nUpdateCount;							//!< アップデートカウント

	// アビリティ計測格納
	private float _AbilityAttackValue;					//!< アビリティによる攻撃倍率
	/// <summary>
	/// _AbilityAttackValue caches the multiplier last returned by GetAbilityAttack; both values
	/// start at 1.0, and isAbilityDefencePowerUp compares _AbilityDefenceValue against 1.
	/// </summary>
	private float _AbilityDefenceValue;					//!< アビリティによる防御倍率

	// コンディションによる補正

	// バトルパラーリルカコンディションによる補正があるかどうか
	private bool _bBattleConditionPowerup;								//!< バトルパラーリルカコンディションによる補正があるかどうか

	/// <summary>
	/// Condition multipliers; the constructor sets attack, both defences, move speed and HP to 1.0.
	/// </summary>
	private float _condition_attack;									//!< バトルパラーリルカコンディションによる攻撃補正
	private float _condition_defphysics;								//!< バトルパラーリルカコンディションによる防御補正(物理)
	private float _condition_defmagic;									//!< バトルパラーリルカコンディションによる防御補正(魔法)
	private float _condition_critical;									//!< バトルパラーリルカコンディションによるクリティカル補正
	private float _condition_movspeed;									//!< バトルパラーリルカコンディションによる移動速補正
	private float _condition_hp;										//!< バトルパラーリルカコンディションによるHP補正

	// メインクエストによるステータス補正
	private float _mainquest_attack;									//!< メインクエストによる攻撃力補正
	private float _mainquest_hp;											//!< メインクエストによるHP補正
	// メインクエストによるステータス補正終了

	private float _conquest_attack;

	private float _limited_atk;
	private float _limited_hp;
	private float _limited_mov;

	private float _anger_atk;											//!< 怒りによる攻撃力補正

	//蒼氓
	private bool _uzuDown;                                              //!<ダウン
    /// <summary>
    /// _uzuDown backs isDownPerformance.
    /// </summary>
    private bool _uzuDownEffect;                                        //!< うずめくダウンエフェクト表示

    /// <summary>
    /// Reusable member lists, each pre-sized to 8 in the constructor, named after the ability
    /// queries that use them.
    /// </summary>
    private List<CharaBehavior> _listMemberListBuf_update_ability;			//!< update_abilityで使うバッファ
	private List<CharaBehavior> _listMemberListBuf_GetAbilityAttack;		//!< GetAbilityAttackUpで使うバッファ
	private List<CharaBehavior> _listMemberListBuf_GetAbilityWalkSpeed;		//!< GetAbilityNormalSpeedUpで使うバッファ
	private List<CharaBehavior> _listMemberListBuf_GetAbilityDefence;		//!< 防御力アビリティの取得で使うバッファ
	private List<CharaBehavior> _listMemberListBuf_GetAbilityCritical;		//!<GetAbilityCriticalUpで使うバッファ
	private List<CharaBehavior> _listMemberListBuf_GetAbilityCriticalDmgRate;		//!<GetAbilityCriticalDmgUpで使うバッファ

	// アビリティ「回復力アップ」
	private List<cAbilityPositionWork> _abilityPositionList;			//!< アビリティ「回復力アップ」用対象情報ワーク格納
	private sAbilityPositionPowerUpData _abilityPositionData;			//!< アビリティ「回復力アップ」用対象情報ワーク

	// アビリティ「同時攻撃キャラが多いとパワーアップ」
	private List<cAbilityCharaCountWork> _abilityCharaCountList;		//!< アビリティ「同時攻撃キャラが多いとパワーアップ」用対象情報ワーク格納
	private sAbilityCharaCountPowerUpData _abilityCharaCountData;		//!< アビリティ「同時攻撃キャラが多いとパワーアップ」用対象情報ワーク

	// アビリティ「通常攻撃時に攻撃Upのシールド」
	private int _nAttackNum;												//!< 通常攻撃をした回数
	/// <summary>
	/// incAttackNum increments _nAttackNum on every call plus exactly one of these counters:
	/// _nSkillAttackNum for Skill damage and _nNomalAttackNum for any other damage type.
	/// </summary>
	private int _nNomalAttackNum;											//!< 通常攻撃のNUM
	private int _nSkillAttackNum;											//!< スキルアタックのNUM
	private List<cAbilityHitNormalWork> _abilityHitNormalList;			//!< アビリティ用対象情報ワーク格納
	private sAbilityHitNormalPowerUpData _abilityHitNormalData;			//!< アビリティ用対象情報ワーク

	// アビリティ「被弾時力ぱワー度が上がる。通常攻撃時リセットする」
	private List<cAbilityHitNormalPlusWork> _abilityHitNormalPlusList;		//!< アビリティ用対象情報ワーク格納
	private sAbilityHitNormalPlusPowerUpData _abilityHitNormalPlusData;		//!< アビリティ用対象情報ワーク

	// アビリティ「ガードボーナスアップのシールド」
	private int _nGuardNum;													//!< ガードをした回数
	private List<cAbilityGuardUpWork> _abilityGuardUpList;				//!< アビリティ用対象情報ワーク格納
	private sAbilityGuardUpPowerUpData _abilityGuardUpData;				//!< アビリティ用対象情報ワーク

	// アビリティ「デバフ数に応じて攻撃力アップ」
	private List<cAbilityStateCountWork> _abilityStateCountList;		//!< アビリティ用対象情報ワーク格納
	private sAbilityStateCountPowerUpData _abilityStateCountData;		//!< アビリティ用対象情報ワーク

	// アビリティ「デバフ解除時に回復」
	private List<cAbilityStateCountHealWork> _abilityStateCountHealList;

	// アビリティ「蓄積攻撃」
	private List<cAbilityChargeAttackWork> _abilityChargeAttackList;	//!< アビリティ用対象情報ワーク格納
	private sAbilityChargeAttackPowerUpData _abilityChargeAttackData;	//!< アビリティ用対象情報ワーク
	/// <summary>
	/// _abilityChargeAttackDataTemp is assigned from _abilityChargeAttackData at the start of
	/// calcAbilityChargeAttack, and resetAbilityChargeAttack assigns it back.
	/// </summary>
	private sAbilityChargeAttackPowerUpData _abilityChargeAttackDataTemp;	//!< アビリティ用対象情報ワークのバックアップ

	// アビリティ「マナ消費系」
	private MemShuffle.ParamS_int _SkillUsedMana;							//!< スキル吸われたマナ
	/// <summary>
	/// _PtSkillUsedMana is the running total that OnUseSkillAbilityManaSpend compares against each
	/// work's UseManaSpend; the constructor builds it, _SkillUsedMana and _ExecExtraResourse at 0.
	/// </summary>
	private MemShuffle.ParamS_int _PtSkillUsedMana;							//!< スキルパッシブアビリティ吸われたマナ
	private List<cAbilityManaSpendWork> _abilityManaSpendList;			//!< アビリティ用対象情報ワーク格納

	// アビリティ「必殺補強剤」
	private List<cAbilityStrengthWeaponWork> _abilityStrengthWeaponList;	//!< アビリティワーク格納

	// アビリティ「加速ブースト」
	private MemShuffle.ParamS_int _ExecExtraResourse;						//!< 加速したか判定に使う

	// アビリティ「チェインコンスト削減」
	private List<cAbilityChainConstCut> _cAbilityChainConstCutList;			//!< アビリティワーク格納
	/// <summary>
	/// _cAbilityChainConstCutWork is created by the first StartAbilityChainConstCut call that finds
	/// a ChainCostCut ability; until then GetAbilityManaCostCut counts its share as 0.
	/// </summary>
	private cAbilityChainConstCutWork _cAbilityChainConstCutWork;			//!< アビリティワーク
	
	// アビリティ「ランダム消音」
	private List<cAbilityInvisibleWork> _cAbilityInvisibleList;			//!< アビリティワーク格納
	
	// アビリティ「賢者のエクシード」
	private List<cAbilityAddSuperSkillWork> _cAbilityAddSuperSkillList;	//!< アビリティワーク格納
	private bool _isPreSSkillFull;										//!< 1フレーム前にスキルゲージがフルであったか
	internal GameObject _sskillFullEff;									//!< 生成したエフェクトオブジェクト

	// アビリティ「アビリティとスキルのマナを回収」
	private List<cAbilityCharaManaGetWork> _cAbilityChainManaGetList;			//!< アビリティワーク格納

	// アビリティ「ウェーブが変わる時にウェーブのマナを回収」
	private List<cAbilityWaveManaGetWork> _cAbilityWaveManaGet;					//!< アビリティワーク格納

	// アビリティ「移動力が上がる」
	private List<cAbilityMoveUpWork> _cAbilityMoveUp;							//!< アビリティワーク格納
	private scAbilityMoveUpWorkCommon _abilityMoveUpData;						//!< アビリティ用対象情報ワーク

	private float _timeCount_BackupHeal;

	// アビリティ「行動不能状態にすると数値アップ」
	private List<cAbilityStopUpWork> _cAbilityStopUp;							//!< アビリティワーク格納
	private scAbilityStopUpWorkCommon _abilityStopUpData;						//!< アビリティ用対象情報ワーク

	// アビリティ戦技「チャージゲージサイクル」
	private cSkillManaCycleWork _skillManaCycle;							//!< 戦技ワーク

	/// <summary>
	/// Builds the always-present wrappers, lists and work objects with starting values, mostly 0
	/// for stats and 1.0 for multipliers, so properties that read .Value directly do not meet a
	/// null; the null-on-zero fields are left null and read as 0.
	/// </summary>
	public BattleParam()
	{
		_abilityPositionList = new List<cAbilityPositionWork>();
		_abilityPositionData = new sAbilityPositionPowerUpData();

		_abilityCharaCountList = new List<cAbilityCharaCountWork>();
		_abilityCharaCountData = new sAbilityCharaCountPowerUpData();

		_abilityHitNormalList = new List<cAbilityHitNormalWork>();
		_abilityHitNormalData = new sAbilityHitNormalPowerUpData();

		_abilityHitNormalPlusList = new List<cAbilityHitNormalPlusWork>();
		_abilityHitNormalPlusData = new sAbilityHitNormalPlusPowerUpData();

		_abilityGuardUpList = new List<cAbilityGuardUpWork>();
		_abilityGuardUpData = new sAbilityGuardUpPowerUpData();

		_abilityStateCountData = new sAbilityStateCountPowerUpData();

		_abilityChargeAttackData = new sAbilityChargeAttackPowerUpData();
		_abilityChargeAttackDataTemp = new sAbilityChargeAttackPowerUpData();

		_SkillUsedMana = new MemShuffle.ParamS_int(0);							//!< スキル吸われたマナ
		_PtSkillUsedMana = new MemShuffle.ParamS_int(0);						//!< スキルパッシブアビリティ吸われたマナ
		_ExecExtraResourse = new MemShuffle.ParamS_int(0);

		_abilityMoveUpData = new scAbilityMoveUpWorkCommon();
		_abilityStopUpData = new scAbilityStopUpWorkCommon();

		_cardIndex = new MemShuffle.ParamS_long(-1);							//<! カードIDの初期化
		_dispName = new MemShuffle.ParamS_string(string.Empty);					//<! 名前の初期化
		_supporterCID = new MemShuffle.ParamS_int(0);							//<! 助っ人キャラIDの初期化
		_cid = new MemShuffle.ParamS_int(0);									//<! キャラIDの初期化
		_hpMax = new MemShuffle.ParamS_int(0);									//<! 最大HPの初期化
		_invhpMax = new MemShuffle.ParamS_float(0);									//<! 最大HPの初期化
		_hp = new MemShuffle.ParamS_int(0);										//<! HPの初期化
		_normalAtk = new MemShuffle.ParamS_int(0);								//<! 通常攻撃力の初期化
		_skillAtk = new MemShuffle.ParamS_int(0);								//<! スキル攻撃力の初期化

		_weaponFlag = new MemShuffle.ParamS_long(0);							//<! 武器フラグ設定用

		_hpflag = new MemShuffle.ParamS_int(0);
		_jobType = new MemShuffle.ParamS_int(0);								//<! 職業タイプ設定用
		_moveType = new MemShuffle.ParamS_int(0);								//<! 移動タイプ設定用
		_battleType = new MemShuffle.ParamS_int(0);								//<! バトルタイプ設定用

		_genderType = new MemShuffle.ParamS_int(0);								//<! 性別設定用

		_attackSpeed = new MemShuffle.ParamS_float(0);							//<! 攻撃速度設定用
		_moveSpeed = new MemShuffle.ParamS_float(0);							//<! 移動速度設定用

		_fieldMoveSpeed = new MemShuffle.ParamS_float(1.0f);

		//飛翔体系--------------------------

		_shotSpeed = new MemShuffle.ParamS_float(0);							//<! 飛翔体速度設定用

		//自動発動スキル--------------------

		_autoSkill = new MemShuffle.ParamS_float(0);							//<! 自動発動割合設定用

		//クリティカル〜--------------------

		_criticalRate = new MemShuffle.ParamS_float(0);							//<! クリティカル発生確率設定用

		//ガード判定〜----------------------

		_guardRate = new MemShuffle.ParamS_float(0);							//<! ガード判定発生確率設定用
		_guardBonus = new MemShuffle.ParamS_int(0);								//!< ガードバウンス設定用

		//各種半径--------------------------

		_bodyRadius = new MemShuffle.ParamS_float(0);							//<! ボディー判定半径m設定用
		_attackRadius = new MemShuffle.ParamS_float(0);							//<! 攻撃判定半径m設定用

		//属性攻撃有効----------------------

		_attackFlag = new MemShuffle.ParamS_long(0);							//<! 属性攻撃フラグ設定用
		_weaponTypeAttackFlag = new MemShuffle.ParamS_long(0);					//<! 武器種類属性攻撃フラグ

		//属性攻撃被弾有効------------------

		_weakFlag = new MemShuffle.ParamS_int(0);								//<! 属性被弾フラグ設定用

		// 防御力
		_defphysics = new MemShuffle.ParamS_float(0);							//<! 防御力（物理）設定用
		_defmagic = new MemShuffle.ParamS_float(0);								//<! 防御力（魔法）設定用

		// スキルパラメータ

		_atvSkillID = new MemShuffle.ParamS_int(0);								//!< スキルのTYPE

		//敵パターン
		_listPattern = new List<BossPatternCtrl>();								//!< 敵パターン用データ

		// An empty _listSkill means GetAbilityListNotEnableCheck finds nothing; CreatePlayer
		// replaces the array.
		_listSkill = new skillParameter[0];										//!< アビリティ用スキル情報


		// 武器ステータス
		_weaponID = new MemShuffle.ParamS_int(0);								//!< ジニーIDの初期化
		_weaponLV = new MemShuffle.ParamS_int(0);								//!< ジニーLVの初期化

		// ゲームパラメータ
		_modelName = new MemShuffle.ParamS_string(string.Empty);				//!< 動いているモデルの名前
		_motionID = new MemShuffle.ParamS_int(0);								//!< モーションID
		// The correction multipliers and hit counts start at 1, not 0.
		_revision = new MemShuffle.ParamS_float(1.0f);							//!<通常攻撃補正
		_CRIrevision = new MemShuffle.ParamS_float(1.0f);							//!<クリティカル補正
		_atknumber = new MemShuffle.ParamS_int(1);								//!<通常攻撃回数
		_CRInumber = new MemShuffle.ParamS_int(1);								//!<クリティカル回数
		_skillAtkRate = new MemShuffle.ParamS_float(0);							//<! アクションチェンジ時アビリティ攻撃レート設定用
		_skillMovRate = new MemShuffle.ParamS_float(0);							//<! アクションチェンジ時アビリティ移動レート設定用
		_skillDefRate = new MemShuffle.ParamS_float(0);							//<! アクションチェンジ時アビリティ防御レート設定用

		damageSE = string.Empty;												//!< ダメージSE

		_healerParam = new cHealerParam();										//!< ヒーラー回復パラメータ
		_healerParamAdd = new cHealerParam();									//!< ヒーラー回復パラメータ補正変化

		_weaponGuardBonus = new MemShuffle.ParamS_int(0);						//!< 武器ガードのバウンス
		_weaponCriticalRate = new MemShuffle.ParamS_float(0);					//!< 武器クリティカル率

		_nShieldLife = 1;														//!< 盾耐久値
		_nShieldNodeIndex = -1;													//!< 盾のノードインデックス

		// アビリティ

		_abilityHaveFlag = new BitArray(Constants.ABILITY_TYPE_ENUM_ARRAY.Length);		//!< アビリティを所持しているかのフラグ

		_listSkill_AbilityAttackUp = new skillParameter[0];						//!< アビリティ用攻撃
		_listSkill_AbilityMoveUp = new skillParameter[0];						//!< アビリティ用移動
		_listSkill_AbilityDefenceUp = new skillParameter[0];					//!< アビリティ用防御
		_listSkill_AbilityCriticalUp = new skillParameter[0];					//!< アビリティ用クリティカル
		_listSkill_AbilityCriticalDmgUp = new skillParameter[0];				//!< アビリティ用クリティカルダメージ
		_listSkill_AbilityNormalHealUp = new skillParameter[0];					//!< アビリティ用通常回復
		_listSkill_AbilityNearAtkRange = new skillParameter[0];					//!< アビリティ用ニアエリア
		_listSkill_AbilityAtkSpeed = new skillParameter[0];						//!< アビリティ用攻撃力速度
		_listSkill_AbilityPowupFlag = new skillParameter[0];					//!< アビリティ用属性フラグ

		// アビリティ計測格納

		_AbilityAttackValue = 1.0f;												//!< アビリティによる攻撃倍率
		_AbilityDefenceValue = 1.0f;											//!< アビリティによる防御倍率

		// コンディションによる補正

		_condition_attack = 1.0f;												//!< バトルパラーリルカコンディションによる攻撃補正
		_condition_defphysics = 1.0f;											//!< バトルパラーリルカコンディションによる防御補正(物理)
		_condition_defmagic = 1.0f;												//!< バトルパラーリルカコンディションによる防御補正(魔法)
		_condition_movspeed = 1.0f;												//!< バトルパラーリルカコンディションによる移動速補正
		_condition_hp = 1.0f;													//!< バトルパラーリルカコンディションによるHP補正
		// バトルパラーリルカコンディションによる補正終了

		// メインクエストによるステータス補正

		_mainquest_attack = 1.0f;												//!< メインクエストによる攻撃力補正
		_mainquest_hp = 1.0f;													//!< メインクエストによるHP補正
		// メインクエストによるステータス補正終了

		_conquest_attack = 1.0f;												//!< 征服クエストによる攻撃力補正

		_limited_atk = 1.0f;
		_limited_mov = 1.0f;

		_anger_atk = 1.0f;														//!< 怒りによる攻撃力補正

		_listMemberListBuf_update_ability = new List<CharaBehavior>( 8 );		//!< update_abilityで使うバッファ
		_listMemberListBuf_GetAbilityAttack = new List<CharaBehavior>( 8 );		//!< GetAbilityAttackUpで使うバッファ
		_listMemberListBuf_GetAbilityWalkSpeed = new List<CharaBehavior>( 8 );	//!< GetAbilityNormalSpeedUpで使うバッファ
		_listMemberListBuf_GetAbilityDefence = new List<CharaBehavior>( 8 );		//!< 防御力アビリティの取得で使うバッファ
		_listMemberListBuf_GetAbilityCritical = new List<CharaBehavior>( 8 );	//!<GetAbilityCriticalUpで使うバッファ
		_listMemberListBuf_GetAbilityCriticalDmgRate = new List<CharaBehavior>( 8 );	//!<GetAbilityCriticalDmgUpで使うバッファ

		skillAtkRate = 1.0f;													//!< 必殺技中の攻撃力レート
		skillMovRate = 1.0f;													//!< 必殺技中の移動速度レート
		skillDefRate = 1.0f;													//!< 必殺技中の防御力レート
		chainStoryAtk = 1.0f;													//!< チェインストーリーの攻撃力倍率

		// Setting inv_hpMax to 0 makes hpRate and overHpRate read 0 until CreatePlayer stores the
		// reciprocal of HP.
		inv_hpMax = 0f;
	}

	/// <summary>
	/// Orders ability types by the enum's underlying value through Enum.CompareTo; haveAbility and
	/// CreatePlayer pass this object as the comparer to Array.BinarySearch, so
	/// Constants.ABILITY_TYPE_ENUM_ARRAY must be sorted in this same order for the lookups to find
	/// anything.
	/// </summary>
	public int Compare( ABILITY_TYPE x, ABILITY_TYPE y )
	{
		return x.CompareTo( y );
	}

	#region KEYINPUT※自動変換

	/// <summary>
	/// カードID
	/// </summary>
	internal long cardIndex
	{
		get { return _cardIndex.Value; }
		set { _cardIndex.Value = value; }
	}
	/// <summary>
	/// 名前表示
	/// </summary>
	internal string dispName
	{
		get { return _dispName.Value; }
		set { _dispName.Value = value; }
	}

	/// <summary>
	/// 助っ人キャラID
	/// </summary>
	internal int supporterCID
	{
		get { return _supporterCID.Value; }
		set { _supporterCID.Value = value; }
	}
	/// <summary>
	/// キャラID
	/// </summary>
	internal int cid
	{
		get { return _cid.Value; }
		set { _cid.Value = value; }
	}
	/// <summary>
	/// レベル
	/// </summary>
	internal int lv
	{
		// A null _lv reads as level 0, which matches the setter discarding the wrapper when it is
		// given 0.
		get { return null != _lv ? _lv.Value : 0; }
		set
		{
			// Zero clears rather than stores: lv = 0 sets _lv to null, lv = 5 then creates a new
			// wrapper, and a later lv = 7 updates that wrapper's Value in place.
			if (0 == value) {
				_lv = null;
			} else {
				if (null != _lv) {
					_lv.Value = value;
				} else if (null == _lv) {
					_lv = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// ＨＰ最大
	/// </summary>
	internal int hpMax
	{
		get { return _hpMax.Value; }
		set { _hpMax.Value = value; }
	}
	/// <summary>
	/// 回復可能な最大Hp(最大HPの30%リミット)
	/// </summary>
	internal int hpOverMax
	{
		// This is 130% of hpMax, truncated: hpMax 1000 gives 1300, and hpMax 999 gives 1298
		// because the cast drops the fraction of 1298.7.
		get { return (int)(this.hpMax * 1.3f); }
	}
	/// <summary>
	/// ＨＰ最大
	/// </summary>
	internal float inv_hpMax
	{
		get { return _invhpMax.Value; }
		set { _invhpMax.Value = value; }
	}
	/// <summary>
	/// HP割合(0～1.0)
	/// </summary>
	internal float hpRate
	{
		// Multiplies by the stored reciprocal and clamps the result: hp 500 with inv_hpMax 0.001
		// gives 0.5, any hp above hpMax still gives 1, and an inv_hpMax of 0 gives 0.
		get { return Mathf.Clamp( this.hp * this.inv_hpMax, 0f, 1f ); }
	}
    internal float overHpRate
    {
     
        // This is the fraction of hpMax held above the maximum: hp 1150 with hpMax 1000 and
        // inv_hpMax 0.001 gives 0.15. Any hp at or below hpMax clamps to 0, and anything beyond
        // twice the maximum clamps to 1.
        get { return Mathf.Clamp((this.hp - this.hpMax) * this.inv_hpMax, 0f, 1f); }
    }
	/// <summary>
	/// ＨＰ
	/// </summary>
	internal int hp
	{
		get { return _hp.Value; }
		set { _hp.Value = value; }
	}
	/// <summary>
	/// 通常攻撃力
	/// </summary>
	internal int normalAtk
	{
		get { return _normalAtk.Value; }
		set { _normalAtk.Value = value; }
	}
	/// <summary>
	/// スキル攻撃力
	/// </summary>
	internal int skillAtk
	{
		get { return _skillAtk.Value; }
		set { _skillAtk.Value = value; }
	}
	/// <summary>
	/// 武器攻撃力
	/// </summary>
	internal int weaponAtk
	{
		// Uses the same null-on-zero scheme as lv, and each weapon stat below repeats it, so
		// assigning 0 frees the wrapper and reading the property back yields 0.
		get { return null != _weaponAtk ? _weaponAtk.Value : 0; }
		set
		{
			if (0 == value) {
				_weaponAtk = null;
			} else {
				if (null != _weaponAtk) {
					_weaponAtk.Value = value;
				} else if (null == _weaponAtk) {
					_weaponAtk = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器回復力
	/// </summary>
	internal int weaponHeal
	{
		get { return null != _weaponHeal ? _weaponHeal.Value : 0; }
		set
		{
			if (0 == value) {
				_weaponHeal = null;
			} else {
				if (null != _weaponHeal) {
					_weaponHeal.Value = value;
				} else if (null == _weaponHeal) {
					_weaponHeal = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器回復範囲
	/// </summary>
	internal float weaponHealArea
	{
		// The float version compares with 0f exactly, so only an exact zero, positive or negative,
		// clears the field; any tiny nonzero value still allocates a wrapper.
		get { return null != _weaponHealArea ? _weaponHealArea.Value : 0f; }
		set
		{
			if (0f == value) {
				_weaponHealArea = null;
			} else {
				if (null != _weaponHealArea) {
					_weaponHealArea.Value = value;
				} else if (null == _weaponHealArea) {
					_weaponHealArea = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器HP上昇力
	/// </summary>
	internal int weaponHP
	{
		get { return null != _weaponHP ? _weaponHP.Value : 0; }
		set
		{
			if (0 == value) {
				_weaponHP = null;
			} else {
				if (null != _weaponHP) {
					_weaponHP.Value = value;
				} else if (null == _weaponHP) {
					_weaponHP = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器連続攻撃ステータス
	/// </summary>
	internal float weaponContAtk
	{
		get { return null != _weaponContAtk ? _weaponContAtk.Value : 0f; }
		set
		{
			if (0f == value) {
				_weaponContAtk = null;
			} else {
				if (null != _weaponContAtk) {
					_weaponContAtk.Value = value;
				} else if (null == _weaponContAtk) {
					_weaponContAtk = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器スキル攻撃ステータス
	/// </summary>
	internal float weaponSkillAtk
	{
		get { return null != _weaponSkillAtk ? _weaponSkillAtk.Value : 0f; }
		set
		{
			if (0f == value) {
				_weaponSkillAtk = null;
			} else {
				if (null != _weaponSkillAtk) {
					_weaponSkillAtk.Value = value;
				} else if (null == _weaponSkillAtk) {
					_weaponSkillAtk = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器移動速度
	/// </summary>
	internal float weaponMove
	{
		get { return null != _weaponMove ? _weaponMove.Value : 0f; }
		set
		{
			if (0f == value) {
				_weaponMove = null;
			} else {
				if (null != _weaponMove) {
					_weaponMove.Value = value;
				} else if (null == _weaponMove) {
					_weaponMove = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器重量
	/// </summary>
	internal float weaponWeight
	{
		get { return null != _weaponWeight ? _weaponWeight.Value : 0f; }
		set
		{
			if (0f == value) {
				_weaponWeight = null;
			} else {
				if (null != _weaponWeight) {
					_weaponWeight.Value = value;
				} else if (null == _weaponWeight) {
					_weaponWeight = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器物理攻撃有利
	/// </summary>
	internal float weaponPhysical
	{
		get { return null != _weaponPhysical ? _weaponPhysical.Value : 0f; }
		set
		{
			if (0f == value) {
				_weaponPhysical = null;
			} else {
				if (null != _weaponPhysical) {
					_weaponPhysical.Value = value;
				} else if (null == _weaponPhysical) {
					_weaponPhysical = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器魔法攻撃有利
	/// </summary>
	internal float weaponMagical
	{
		get { return null != _weaponMagical ? _weaponMagical.Value : 0f; }
		set
		{
			if (0f == value) {
				_weaponMagical = null;
			} else {
				if (null != _weaponMagical) {
					_weaponMagical.Value = value;
				} else if (null == _weaponMagical) {
					_weaponMagical = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器状態異常有利
	/// </summary>
	internal float weaponBadStatus
	{
		get { return null != _weaponBadStatus ? _weaponBadStatus.Value : 0f; }
		set
		{
			if (0f == value) {
				_weaponBadStatus = null;
			} else {
				if (null != _weaponBadStatus) {
					_weaponBadStatus.Value = value;
				} else if (null == _weaponBadStatus) {
					_weaponBadStatus = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 武器フラグ
	/// </summary>
	internal long weaponFlag
	{
		// Unlike the weapon stats above, weaponFlag's wrapper is created in the constructor and
		// keeps holding a value, including 0.
		get { return _weaponFlag.Value; }
		set { _weaponFlag.Value = value; }
	}
	/// <summary>
	/// HP状態
	/// </summary>
	internal int hpflag
	{
		get { return _hpflag.Value; }
		set { _hpflag.Value = value; }
	}
	/// <summary>
	/// 職業タイプ
	/// </summary>
	internal JOB_TYPE jobType
	{
		// The enum is stored as its int value; casting it back does not check that the int names a
		// defined member.
		get { return (JOB_TYPE)_jobType.Value; }
		set { _jobType.Value = (int)value; }
	}
	/// <summary>
	/// 高速型
	/// </summary>
	internal MOVE_TYPE moveType
	{
		get { return (MOVE_TYPE)_moveType.Value; }
		set { _moveType.Value = (int)value; }
	}
	/// <summary>
	/// バトル種類
	/// </summary>
	internal BATTLE_TYPE battleType
	{
		get { return (BATTLE_TYPE)_battleType.Value; }
		set { _battleType.Value = (int)value; }
	}
	/// <summary>
	/// 性別
	/// </summary>
	internal GENDER_TYPE genderType
	{
		get { return (GENDER_TYPE)_genderType.Value; }
		set { _genderType.Value = (int)value; }
	}
	/// <summary>
	/// 攻撃速度
	/// </summary>
	internal float attackSpeed
	{
		get { return _attackSpeed.Value; }
		set { _attackSpeed.Value = value; }
	}
	/// <summary>
	/// 移動速度
	/// </summary>
	internal float moveSpeed
	{
		get { return _moveSpeed.Value; }
		set { _moveSpeed.Value = value; }
	}
	/// <summary>
	/// フィールドでの移動速度
	/// </summary>
	public float fieldMoveSpeed
	{
		get { return _fieldMoveSpeed.Value; }
		set { _fieldMoveSpeed.Value = value; }
	}
	/// <summary>
	/// 飛翔体速度
	/// </summary>
	internal float shotSpeed
	{
		get { return _shotSpeed.Value; }
		set { _shotSpeed.Value = value; }
	}
	/// <summary>
	/// 自動発動開始割合HP％
	/// </summary>
	internal float firstautoSkill
	{
		// The auto-skill thresholds follow the null-on-zero scheme; the constructor's zero wrapper
		// for _autoSkill is replaced by null the first time autoSkill is set to 0.
		get { return null != _firstautoSkill ? _firstautoSkill.Value : 0f; }
		set
		{
			if (0f == value) {
				_firstautoSkill = null;
			} else {
				if (null != _firstautoSkill) {
					_firstautoSkill.Value = value;
				} else if (null == _firstautoSkill) {
					_firstautoSkill = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 自動発動割合HP％
	/// </summary>
	internal float autoSkill
	{
		get { return null != _autoSkill ? _autoSkill.Value : 0f; }
		set
		{
			if (0f == value) {
				_autoSkill = null;
			} else {
				if (null != _autoSkill) {
					_autoSkill.Value = value;
				} else if (null == _autoSkill) {
					_autoSkill = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 自動発動開始回数
	/// </summary>
	internal int firstdamageautoSkill
	{
		get { return null != _firstdamageautoSkill ? _firstdamageautoSkill.Value : 0; }
		set
		{
			if (0 == value) {
				_firstdamageautoSkill = null;
			} else {
				if (null != _firstdamageautoSkill) {
					_firstdamageautoSkill.Value = value;
				} else if (null == _firstdamageautoSkill) {
					_firstdamageautoSkill = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// 自動発動回数
	/// </summary>
	internal int damageautoSkill
	{
		get { return null != _damageautoSkill ? _damageautoSkill.Value : 0; }
		set
		{
			if (0 == value) {
				_damageautoSkill = null;
			} else {
				if (null != _damageautoSkill) {
					_damageautoSkill.Value = value;
				} else if (null == _damageautoSkill) {
					_damageautoSkill = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// クリティカル発生確率
	/// </summary>
	internal float criticalRate
	{
		get { return _criticalRate.Value; }
		set { _criticalRate.Value = value; }
	}
	/// <summary>
	/// ガード判定発生確率
	/// </summary>
	internal float guardRate
	{
		get { return _guardRate.Value; }
		set { _guardRate.Value = value; }
	}
	/// <summary>
	/// ガードバウンス
	/// </summary>
	internal int guardBonus
	{
		get { return _guardBonus.Value; }
		set { _guardBonus.Value = value; }
	}
	/// <summary>
	/// ボディー判定半径m
	/// </summary>
	internal float bodyRadius
	{
		get { return _bodyRadius.Value; }
		set { _bodyRadius.Value = value; }
	}
	/// <summary>
	/// 攻撃判定判定半径m
	/// </summary>
	internal float attackRadius
	{
		get { return _attackRadius.Value; }
		set { _attackRadius.Value = value; }
	}
	/// <summary>
	/// 属性攻撃フラグ
	/// </summary>
	internal long attackFlag
	{
		get { return _attackFlag.Value; }
		set { _attackFlag.Value = value; }
	}
	/// <summary>
	/// 武器種類属性攻撃フラグ
	/// </summary>
	internal long weaponTypeAttackFlag
	{
		get { return _weaponTypeAttackFlag.Value; }
		set { _weaponTypeAttackFlag.Value = value; }
	}
	/// <summary>
	/// 属性被弾フラグ
	/// </summary>
	internal int weakFlag
	{
		get { return _weakFlag.Value; }
		set { _weakFlag.Value = value; }
	}
	/// <summary>
	/// 防御力（物理）［トータル値］
	/// </summary>
	internal float defphysics
	{
		get { return _defphysics.Value; }
		set { _defphysics.Value = value; }
	}
	/// <summary>
	/// 防御力（魔法）［トータル値］
	/// </summary>
	internal float defmagic
	{
		get { return _defmagic.Value; }
		set { _defmagic.Value = value; }
	}
	/// <summary>
	/// 指定したスキルのID
	/// </summary>
	internal SKILL_TYPE atvSkillID
	{
		// atvSkillID is int-backed and built with 0 in the constructor; IsEnableUseSkill compares
		// the cast value with SKILL_TYPE.NONE.
		get { return (SKILL_TYPE)_atvSkillID.Value; }
		set { _atvSkillID.Value = (int)value; }
	}
	/// <summary>
	/// スキルコスト
	/// </summary>
	internal int skillCost
	{
		get { return null != _skillCost ? _skillCost.Value : 0; }
		set
		{
			if (0 == value) {
				_skillCost = null;
			} else {
				if (null != _skillCost) {
					_skillCost.Value = value;
				} else if (null == _skillCost) {
					_skillCost = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ0
	/// </summary>
	internal float skillparam0
	{
		// The ten skill parameters share the null-on-zero scheme, so an unset parameter reads 0f.
		get { return null != _skillparam0 ? _skillparam0.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam0 = null;
			} else {
				if (null != _skillparam0) {
					_skillparam0.Value = value;
				} else if (null == _skillparam0) {
					_skillparam0 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ1
	/// </summary>
	internal float skillparam1
	{
		get { return null != _skillparam1 ? _skillparam1.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam1 = null;
			} else {
				if (null != _skillparam1) {
					_skillparam1.Value = value;
				} else if (null == _skillparam1) {
					_skillparam1 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ2
	/// </summary>
	internal float skillparam2
	{
		get { return null != _skillparam2 ? _skillparam2.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam2 = null;
			} else {
				if (null != _skillparam2) {
					_skillparam2.Value = value;
				} else if (null == _skillparam2) {
					_skillparam2 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ3
	/// </summary>
	internal float skillparam3
	{
		get { return null != _skillparam3 ? _skillparam3.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam3 = null;
			} else {
				if (null != _skillparam3) {
					_skillparam3.Value = value;
				} else if (null == _skillparam3) {
					_skillparam3 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ4
	/// </summary>
	internal float skillparam4
	{
		get { return null != _skillparam4 ? _skillparam4.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam4 = null;
			} else {
				if (null != _skillparam4) {
					_skillparam4.Value = value;
				} else if (null == _skillparam4) {
					_skillparam4 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ5
	/// </summary>
	internal float skillparam5
	{
		get { return null != _skillparam5 ? _skillparam5.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam5 = null;
			} else {
				if (null != _skillparam5) {
					_skillparam5.Value = value;
				} else if (null == _skillparam5) {
					_skillparam5 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ6
	/// </summary>
	internal float skillparam6
	{
		get { return null != _skillparam6 ? _skillparam6.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam6 = null;
			} else {
				if (null != _skillparam6) {
					_skillparam6.Value = value;
				} else if (null == _skillparam6) {
					_skillparam6 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ7
	/// </summary>
	internal float skillparam7
	{
		get { return null != _skillparam7 ? _skillparam7.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam7 = null;
			} else {
				if (null != _skillparam7) {
					_skillparam7.Value = value;
				} else if (null == _skillparam7) {
					_skillparam7 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ8
	/// </summary>
	internal float skillparam8
	{
		get { return null != _skillparam8 ? _skillparam8.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam8 = null;
			} else {
				if (null != _skillparam8) {
					_skillparam8.Value = value;
				} else if (null == _skillparam8) {
					_skillparam8 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ9
	/// </summary>
	internal float skillparam9
	{
		get { return null != _skillparam9 ? _skillparam9.Value : 0f; }
		set
		{
			if (0f == value) {
				_skillparam9 = null;
			} else {
				if (null != _skillparam9) {
					_skillparam9.Value = value;
				} else if (null == _skillparam9) {
					_skillparam9 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// スキルフラグ
	/// </summary>
	internal long skillflag
	{
		// The flag sets use 0L as their clear value, so a skill with no flags holds no wrapper.
		get { return null != _skillflag ? _skillflag.Value : 0L; }
		set
		{
			if (0L == value) {
				_skillflag = null;
			} else {
				if (null != _skillflag) {
					_skillflag.Value = value;
				} else if (null == _skillflag) {
					_skillflag = new MemShuffle.ParamS_long(value);
				}
			}
		}
	}
	/// <summary>
	/// スキルフラグ1
	/// </summary>
	internal long skillflag1
	{
		get { return null != _skillflag1 ? _skillflag1.Value : 0L; }
		set
		{
			if (0L == value) {
				_skillflag1 = null;
			} else {
				if (null != _skillflag1) {
					_skillflag1.Value = value;
				} else if (null == _skillflag1) {
					_skillflag1 = new MemShuffle.ParamS_long(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ0 整数版
	/// </summary>
	internal int iparam0
	{
		get { return null != _iparam0 ? _iparam0.Value : 0; }
		set
		{
			if (0 == value) {
				_iparam0 = null;
			} else {
				if (null != _iparam0) {
					_iparam0.Value = value;
				} else if (null == _iparam0) {
					_iparam0 = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// パラメータ1 整数版
	/// </summary>
	internal int iparam1
	{
		get { return null != _iparam1 ? _iparam1.Value : 0; }
		set
		{
			if (0 == value) {
				_iparam1 = null;
			} else {
				if (null != _iparam1) {
					_iparam1.Value = value;
				} else if (null == _iparam1) {
					_iparam1 = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// データ文字列0
	/// </summary>
	internal string str0
	{
		get { return null != _str0 ? _str0.Value : string.Empty; }
		set
		{
			// IsNullOrEmpty treats null and an empty string alike, so assigning either one clears
			// the slot, and the getter then returns string.Empty.
			if (string.IsNullOrEmpty(value)) {
				_str0 = null;
			} else {
				if (null != _str0) {
					_str0.Value = value;
				} else if (null == _str0) {
					_str0 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	}
	/// <summary>
	/// データ文字列1
	/// </summary>
	internal string str1
	{
		get { return null != _str1 ? _str1.Value : string.Empty; }
		set
		{
			if (string.IsNullOrEmpty(value)) {
				_str1 = null;
			} else {
				if (null != _str1) {
					_str1.Value = value;
				} else if (null == _str1) {
					_str1 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	}
	/// <summary>
	/// データ文字列2
	/// </summary>
	internal string str2
	{
		get { return null != _str2 ? _str2.Value : string.Empty; }
		set
		{
			if (string.IsNullOrEmpty(value)) {
				_str2 = null;
			} else {
				if (null != _str2) {
					_str2.Value = value;
				} else if (null == _str2) {
					_str2 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	}
	/// <summary>
	/// データ文字列3
	/// </summary>
	internal string str3
	{
		get { return null != _str3 ? _str3.Value : string.Empty; }
		set
		{
			if (string.IsNullOrEmpty(value)) {
				_str3 = null;
			} else {
				if (null != _str3) {
					_str3.Value = value;
				} else if (null == _str3) {
					_str3 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	}
	/// <summary>
	/// データ文字列4
	/// </summary>
	internal string str4
	{
		get { return null != _str4 ? _str4.Value : string.Empty; }
		set
		{
			if (string.IsNullOrEmpty(value)) {
				_str4 = null;
			} else {
				if (null != _str4) {
					_str4.Value = value;
				} else if (null == _str4) {
					_str4 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	}
	/// <summary>
	/// データ文字列5
	/// </summary>
	internal string str5
	{
		get { return null != _str5 ? _str5.Value : string.Empty; }
		set
		{
			if (string.IsNullOrEmpty(value)) {
				_str5 = null;
			} else {
				if (null != _str5) {
					_str5.Value = value;
				} else if (null == _str5) {
					_str5 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	}
	/// <summary>
	/// ジニーID
	/// </summary>
	internal int weaponID
	{
		get { return _weaponID.Value; }
		set { _weaponID.Value = value; }
	}
	/// <summary>
	/// エフェクトフラグ
	/// </summary>
	internal int effectFlag
	{
		get { return null != _effectFlag ? _effectFlag.Value : 0; }
		set
		{
			if (0 == value) {
				_effectFlag = null;
			} else {
				if (null != _effectFlag) {
					_effectFlag.Value = value;
				} else if (null == _effectFlag) {
					_effectFlag = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// 元の攻撃力倍率
	/// </summary>
	internal float statusAtk
	{
		// CreatePlayer sets statusAtk, statusMov, statusDef and both radius bases to 1.0, so after
		// it runs these wrappers exist; before that they read 0.
		get { return null != _statusAtk ? _statusAtk.Value : 0f; }
		set
		{
			if (0f == value) {
				_statusAtk = null;
			} else {
				if (null != _statusAtk) {
					_statusAtk.Value = value;
				} else if (null == _statusAtk) {
					_statusAtk = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 元の移動速度倍率
	/// </summary>
	internal float statusMov
	{
		get { return null != _statusMov ? _statusMov.Value : 0f; }
		set
		{
			if (0f == value) {
				_statusMov = null;
			} else {
				if (null != _statusMov) {
					_statusMov.Value = value;
				} else if (null == _statusMov) {
					_statusMov = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 元の防御力倍率
	/// </summary>
	internal float statusDef
	{
		get { return null != _statusDef ? _statusDef.Value : 0f; }
		set
		{
			if (0f == value) {
				_statusDef = null;
			} else {
				if (null != _statusDef) {
					_statusDef.Value = value;
				} else if (null == _statusDef) {
					_statusDef = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 本体にくっついているコリジョンの半径の基本値
	/// </summary>
	internal float statusBodyRadius
	{
		get { return null != _statusBodyRadius ? _statusBodyRadius.Value : 0f; }
		set
		{
			if (0f == value) {
				_statusBodyRadius = null;
			} else {
				if (null != _statusBodyRadius) {
					_statusBodyRadius.Value = value;
				} else if (null == _statusBodyRadius) {
					_statusBodyRadius = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// 攻撃コリジョンの半径の基本値
	/// </summary>
	internal float statusAtkRadius
	{
		get { return null != _statusAtkRadius ? _statusAtkRadius.Value : 0f; }
		set
		{
			if (0f == value) {
				_statusAtkRadius = null;
			} else {
				if (null != _statusAtkRadius) {
					_statusAtkRadius.Value = value;
				} else if (null == _statusAtkRadius) {
					_statusAtkRadius = new MemShuffle.ParamS_float(value);
				}
			}
		}
	}
	/// <summary>
	/// ダメージを受けた時のカウント
	/// </summary>
	internal int damageAutoCount
	{
		// Resetting damageAutoCount to 0 drops its wrapper instead of storing 0, and the getter
		// falls back to 0.
		get { return null != _damageAutoCount ? _damageAutoCount.Value : 0; }
		set
		{
			if (0 == value) {
				_damageAutoCount = null;
			} else {
				if (null != _damageAutoCount) {
					_damageAutoCount.Value = value;
				} else if (null == _damageAutoCount) {
					_damageAutoCount = new MemShuffle.ParamS_int(value);
				}
			}
		}
	}
	/// <summary>
	/// 自身のキャラクター動作部のインスタンス
	/// </summary>
	internal CharaBehavior myCharaBehavior
	{
		get { return _myCharaBehavior; }
		set { _myCharaBehavior = value; }
	}
	/// <summary>
	/// チャラパラメータ
	/// </summary>
	internal charaParameter getCharaParameter()
	{
		// This can return null when CreatePlayer found no character data for the card ID.
		return _CharaParameter;
	}
	#endregion


	#region アビリティ参照

	/// <summary>
	/// These accessors are read-only, and each falls back when its wrapper is null: Aparam to 0,
	/// SPChargeMotionName to string.Empty, SPChargeTime to 0.0f and EnesetRate to 1.0f.
	/// </summary>
	internal long Aparam { get { return null != _Aparam ? _Aparam.Value : 0; } }
	internal string SPChargeMotionName { get { return null != _SPChargeMotionName ? _SPChargeMotionName.Value : string.Empty; } }
	internal float SPChargeTime { get { return null != _SPChargeTime ? _SPChargeTime.Value : 0.0f; } }
	internal float EnesetRate { get { return null != _EnesetRate ? _EnesetRate.Value : 1.0f; } }
	internal weaponParameter WeaponParam { get { return _weaponParameter; } }
	internal bool isDownPerformance { get { return _uzuDown; } }
	internal int sskillGauge
	{
		get { return null != _sskillGauge ? _sskillGauge.Value : 0; }
		// Unlike the null-on-zero properties, sskillGauge keeps its wrapper at 0: the first
		// assignment creates it and later ones update Value. The gauge handlers below clamp what
		// they write to 0..1000.
		set { if (null != _sskillGauge) { _sskillGauge.Value = value; } else { _sskillGauge = new MemShuffle.ParamS_int(value); } }
	}
	/// <summary>
	/// These three wrappers are created in the constructor, so their accessors read Value without a
	/// null check.
	/// </summary>
	internal int SkillUsedMana { get { return _SkillUsedMana.Value; } set { _SkillUsedMana.Value = value; } }
	internal int PtSkillUsedMana { get { return _PtSkillUsedMana.Value; } set { _PtSkillUsedMana.Value = value; } }
	internal int ExecExtraResourse { get { return _ExecExtraResourse.Value; } set { _ExecExtraResourse.Value = value; } }

	//! スキルを使えるか(スキルが登録されているか)
	internal bool IsEnableUseSkill { get { return atvSkillID != SKILL_TYPE.NONE; } }

	//! 巨大ボスか
	internal bool isBigBossType() { return moveType == MOVE_TYPE.BOSS || moveType == MOVE_TYPE.BOSS2; }

	//! 弾をランダムなZラインに出すボスか
	internal bool isBitBossRandomZLine() { return moveType == MOVE_TYPE.BOSS2; }

	/// <summary>
	/// Both return the _param member of the healer objects built in the constructor.
	/// </summary>
	internal sHealerParam getHealerParam() { return _healerParam._param; }
	internal sHealerParam getHealerParamAdd() { return _healerParamAdd._param; }

	//! アビリティ type を持っているか
	internal bool haveAbility(ABILITY_TYPE type)
	{
		// Maps the enum to its position in the sorted type table. A type missing from the table
		// gives a negative index, which the next line treats as not owned instead of using it to
		// index the BitArray.
		int index = System.Array.BinarySearch(Constants.ABILITY_TYPE_ENUM_ARRAY, type, this);
		return index >= 0 && _abilityHaveFlag[index];
	}

	//! アビリティが今効くか(持ち主が倒れている間は効かない)
	private bool isAbilityEnable()
	{
		// A null owner counts as enabled, so a parameter set that is not yet attached to a
		// CharaBehavior still reports its abilities; otherwise IsAlive decides.
		return _myCharaBehavior == null || _myCharaBehavior.IsAlive();
	}

	//! アビリティ type の一覧を list に足す
	internal void GetAbilityList(List<skillParameter> list, ABILITY_TYPE type)
	{
		// Appends to the caller's list and does not clear it, so a reused list accumulates results
		// across calls.
		if (!isAbilityEnable()) { return; }
		GetAbilityListNotEnableCheck(list, type);
	}

	/// <summary>
	/// Allocates a fresh list on every call; the event handlers below call this once per event.
	/// </summary>
	internal List<skillParameter> GetAbilityList(ABILITY_TYPE type)
	{
		List<skillParameter> list = new List<skillParameter>();
		GetAbilityList(list, type);
		return list;
	}

	/// <summary>
	/// Skips the alive check, so it still returns the abilities of a fallen owner.
	/// </summary>
	internal List<skillParameter> GetAbilityListNotEnableCheck(ABILITY_TYPE type)
	{
		List<skillParameter> list = new List<skillParameter>();
		GetAbilityListNotEnableCheck(list, type);
		return list;
	}

	private void GetAbilityListNotEnableCheck(List<skillParameter> list, ABILITY_TYPE type)
	{
		// The have-flag gate skips the linear scan for types that CreatePlayer did not mark; the
		// scan then collects every matching entry, so duplicate copies of one ability all appear.
		if (!haveAbility(type)) { return; }
		for (int i = 0; i < _listSkill.Length; i++)
		{
			if (_listSkill[i] != null && _listSkill[i].ability == type) { list.Add(_listSkill[i]); }
		}
	}

	//! アビリティ type の最初の一つ
	internal skillParameter GetAbility(ABILITY_TYPE type, CharaBehavior target = null)
	{
		// The result is the first matching entry in _listSkill order, or null when the owner is
		// down or lacks the ability.
		List<skillParameter> list = GetAbilityList(type);
		return list.Count > 0 ? list[0] : null;
	}

	//! アビリティ type のうち param(index) が最大(bMax)または最小のもの
	private skillParameter GetAbility_Param(ABILITY_TYPE type, int index, bool bMax)
	{
		skillParameter result = null;
		List<skillParameter> list = GetAbilityList(type);
		for (int i = 0; i < list.Count; i++)
		{
			// Keeps the first entry and replaces it only on a strict improvement, so ties go to
			// the earlier ability. With param0 values 0.2, 0.5 and 0.5, bMax true returns the
			// first 0.5 entry and bMax false returns 0.2; no matching abilities gives null.
			if (result == null || (bMax ? getParam(list[i], index) > getParam(result, index) : getParam(list[i], index) < getParam(result, index))) { result = list[i]; }
		}
		return result;
	}

	private static float getParam(skillParameter skill, int index)
	{
		switch (index)
		{
		case 0: return skill.param0;
		case 1: return skill.param1;
		case 2: return skill.param2;
		// Any index other than 0, 1 or 2, including a negative one, reads param3.
		default: return skill.param3;
		}
	}

	/// <summary>
	/// These wrappers fix the parameter index passed to GetAbility_Param; the choice depends only
	/// on type, index and bMax.
	/// </summary>
	internal skillParameter GetAbility_Param0(ABILITY_TYPE type, CharaBehavior target = null, bool bMax = true) { return GetAbility_Param(type, 0, bMax); }
	internal skillParameter GetAbility_Param1(ABILITY_TYPE type, CharaBehavior target = null, bool bMax = true) { return GetAbility_Param(type, 1, bMax); }
	internal skillParameter GetAbility_Param2(ABILITY_TYPE type, CharaBehavior target = null, bool bMax = true) { return GetAbility_Param(type, 2, bMax); }
	internal skillParameter GetAbility_Param3(ABILITY_TYPE type, CharaBehavior target = null, bool bMax = true) { return GetAbility_Param(type, 3, bMax); }

	//! 攻撃力アビリティの倍率(味方のみ、パーティのアビリティを PlayerManager が集計)
	internal float GetAbilityAttack(eCharaType type, CharaBehavior target, bool notCalc, eDamageType damageType)
	{
		// Only PLAYER characters get a party multiplier from PlayerManager; every other type gets
		// 1.0. Storing the result in _AbilityAttackValue is what lets isAbilityAttackPowerUp read
		// it later.
		_AbilityAttackValue = (type == eCharaType.PLAYER) ? PlayerManager.Get().GetAbilityAttack(this, target, notCalc, damageType) : 1.0f;
		return _AbilityAttackValue;
	}

	//! クリティカル率アビリティの加算値
	internal float GetAbilityCritical(eCharaType type, CharaBehavior target, bool notCalc, eDamageType damageType)
	{
		// The critical rate is additive, so non-players get 0 rather than 1.
		return (type == eCharaType.PLAYER) ? PlayerManager.Get().GetAbilityCritical(this) : 0.0f;
	}

	//! クリティカルダメージアビリティの加算値
	internal float GetAbilityCriticalDmgRate(eCharaType type, CharaBehavior target, bool notCalc, eDamageType damageType)
	{
		return (type == eCharaType.PLAYER) ? PlayerManager.Get().GetAbilityCriticalDmg(this) : 0.0f;
	}

	//! 移動速度アビリティの倍率
	internal float GetAbilityWalkSpeed(eCharaType type)
	{
		// Walk speed is multiplicative like attack, so non-players get 1.0.
		return (type == eCharaType.PLAYER) ? PlayerManager.Get().GetAbilityWalkSpeed(this) : 1.0f;
	}

	//! 通常攻撃・スキル攻撃の回数を数える
	internal void incAttackNum(eDamageType damageType)
	{
		_nAttackNum++;
		if (damageType == eDamageType.Skill) { _nSkillAttackNum++; } else { _nNomalAttackNum++; }
	}

	//! ターゲットの種類 type (0:同じ側 1:反対側 それ以外:全員)に other が入るか
	internal static bool IsTargetType(int type, CharaBehavior me, CharaBehavior other)
	{
		// Without both characters, only the all-targets kind (type 2 or more) matches, because
		// types 0 and 1 need both characters to compare _type. When both are present, a negative
		// type falls to default and matches everyone.
		if (me == null || other == null) { return type > 1; }
		switch (type)
		{
		case 0: return other._type == me._type;
		case 1: return other._type != me._type;
		default: return true;
		}
	}

	//! 職業フラグ job_flag (0 は全職業)に chr が入るか
	internal static bool IsAbilityTarget(int job_flag, CharaBehavior owner, CharaBehavior chr)
	{
		// Bit n of job_flag selects the job whose enum value is n. A jobType that converts to 2
		// matches when bit 1 << 2 = 4 is set, so job_flag 6 matches and job_flag 3 does not. A
		// zero flag matches any chr, even null, while a nonzero flag rejects null.
		return job_flag == 0 || (chr != null && (job_flag & (1 << (int)chr._param.jobType)) != 0);
	}

	//! 今のステージの背景フラグが bg_flag に入るか
	internal static bool IsTargetStage(int bg_flag)
	{
		// Tests the stage's background bits from DataManager.battleinfo against bg_flag. A bg_flag
		// of 0 never matches, which is why OnExecWaveBonusAbilityWaveManaGet checks for 0 first
		// and treats it as any stage.
		return (DataManager.battleinfo.GetBgFlag(GroundManager.Get().GetStageNo()) & bg_flag) != 0;
	}

	//! chara_type から見た type(cAbilityStateCountWork と同じ) の、job_flag と sub の職業に入る生存キャラの数
	internal static int CalcCharaNum(eCharaType chara_type, int type, long job_flag, int type_sub, List<CharaBehavior> list)
	{
		// The side to count comes from cAbilityStateCountWork.TargetCharaCountType; a result of
		// ALL disables the side filter.
		eCharaType target = cAbilityStateCountWork.TargetCharaCountType(chara_type, type);
		int num = 0;
		for (int i = 0; i < list.Count; i++)
		{
			CharaBehavior chr = list[i];
			if (chr == null || !chr.IsAlive() || (target != eCharaType.ALL && chr._type != target)) { continue; }
			// Uses a 64-bit shift (1L) because job_flag is long; as in IsAbilityTarget, a zero
			// flag counts every living character on the chosen side.
			if (job_flag == 0 || (job_flag & (1L << (int)chr._param.jobType)) != 0) { num++; }
		}
		return num;
	}

	//! 特技コストダウンとチェインコスト削減で減るスキルのマナ数
	internal int GetAbilityManaCostCut()
	{
		// Adds the chain-cut work's current reduction to every SpCostdown param0, each truncated
		// to int: a work cut of 2 plus abilities at 1.0 and 1.9 gives 2 + 1 + 1 = 4.
		int cut = (_cAbilityChainConstCutWork != null) ? _cAbilityChainConstCutWork._cutCost : 0;
		List<skillParameter> list = GetAbilityList(ABILITY_TYPE.SpCostdown);
		for (int i = 0; i < list.Count; i++) { cut += (int)list[i].param0; }
		return cut;
	}

	//! チェインが param0 に達していれば param1 だけスキルのマナを減らす
	internal void StartAbilityChainConstCut(CharaBehavior attacker, int chainNum)
	{
		List<skillParameter> list = GetAbilityList(ABILITY_TYPE.ChainCostCut);
		// With no ChainCostCut ability the work is left untouched, including any cut left from an
		// earlier chain.
		if (list.Count == 0) { return; }
		if (_cAbilityChainConstCutWork == null) { _cAbilityChainConstCutWork = new cAbilityChainConstCutWork(); }
		// Init is called before summing, the same call DeleteReqAbilityChainConstCut uses to end
		// the cut, so the sum starts from that state.
		_cAbilityChainConstCutWork.Init();
		for (int i = 0; i < list.Count; i++)
		{
			// Each ability applies on its own once its threshold is reached: param0 3 and param1 2
			// add 2 when chainNum is 4, and add nothing when chainNum is 2.
			if (chainNum >= (int)list[i].param0) { _cAbilityChainConstCutWork._cutCost += (int)list[i].param1; }
		}
	}

	//! スキルを使ったのでチェインコスト削減を終える
	internal void DeleteReqAbilityChainConstCut()
	{
		if (_cAbilityChainConstCutWork != null) { _cAbilityChainConstCutWork.Init(); }
	}

	//! 発動ペースアップ(param0 だけ速く)による行動間隔の倍率
	internal float GetAbilityAtkSpeedRate()
	{
		float up = 0.0f;
		List<skillParameter> list = GetAbilityList(ABILITY_TYPE.FastAttack);
		for (int i = 0; i < list.Count; i++) { up += list[i].param0; }
		// Turns the summed speed-ups into an interval scale: two FastAttack abilities with param0
		// 0.25 give 1 / 1.5, about 0.667, and no abilities give 1.0.
		return 1.0f / (1.0f + up);
	}

	//! 回復範囲を広げるヒーラーか
	internal bool isHealerParamAdd() { return haveAbility(ABILITY_TYPE.RengeHealer); }

	internal bool isBattleConditionUp() { return _bBattleConditionPowerup; }

	//! アビリティで攻撃力が上がっているか(最後に計算した倍率)
	internal bool isAbilityAttackPowerUp() { return _AbilityAttackValue > 1.0f; }
	//! アビリティで防御力が上がっているか(被ダメージ倍率が1未満)
	internal bool isAbilityDefencePowerUp() { return _AbilityDefenceValue < 1.0f; }

	//! 戦闘開始時、アビリティで攻撃力が上がっているか(今計算する)
	internal bool isAbilityAttackPowerUp_First()
	{
		// Asks PlayerManager directly, with notCalc true and no target, instead of using the
		// cached _AbilityAttackValue, and does so only for a PLAYER owner; a missing owner yields
		// false.
		return _myCharaBehavior != null && _myCharaBehavior._type == eCharaType.PLAYER && PlayerManager.Get().GetAbilityAttack(this, null, true, eDamageType.Normal) > 1.0f;
	}

	//! 戦闘開始時、アビリティで防御力が上がっているか(今計算する)
	internal bool isAbilityDefencePowerUp_First()
	{
		// Mirrors the attack check, comparing PlayerManager.GetAbilityDefence against 1 in the
		// opposite direction.
		return _myCharaBehavior != null && _myCharaBehavior._type == eCharaType.PLAYER && PlayerManager.Get().GetAbilityDefence(this, null, true, eDamageType.Normal) < 1.0f;
	}

	//! 耐久値消費攻撃の溜めをスキル攻撃の倍率に入れる。倍率を読んだら resetAbilityChargeAttack で戻す
	internal void calcAbilityChargeAttack()
	{
		// Assigns the current data to the Temp field before init, then totals normal and skill
		// attack from every charge-attack work; a null list leaves the freshly initialised totals.
		// Callers pair this with resetAbilityChargeAttack after reading getAbilitySkillAttackRate.
		_abilityChargeAttackDataTemp = _abilityChargeAttackData;
		_abilityChargeAttackData.init();
		for (int i = 0; _abilityChargeAttackList != null && i < _abilityChargeAttackList.Count; i++)
		{
			_abilityChargeAttackData._attackNormal += _abilityChargeAttackList[i]._attackNormal;
			_abilityChargeAttackData._attackSkill += _abilityChargeAttackList[i]._attackSkill;
		}
	}

	internal void resetAbilityChargeAttack() { _abilityChargeAttackData = _abilityChargeAttackDataTemp; }

	internal float getAbilitySkillAttackRate() { return _abilityChargeAttackData._attackSkill; }

	//! 耐久値消費攻撃中は、スキルの属性がその攻撃の属性で置き換わる
	internal bool isAbilityAttackFlagSkill_OW() { return _abilityChargeAttackData._bAttack; }

	internal long getAbilityAttackFlagSkill_OW()
	{
		long flag = 0;
		List<skillParameter> list = GetAbilityList(ABILITY_TYPE.ChargeAttack);
		// ORs together the flag of every ChargeAttack ability; with none, or with a fallen owner,
		// the result is 0.
		for (int i = 0; i < list.Count; i++) { flag |= list[i].flag; }
		return flag;
	}

	//! いつも付くアビリティの攻撃属性
	internal long getAbilityAttackFlagSkill()
	{
		long flag = 0;
		// ORs the flags in _listSkill_AbilityPowupFlag without the alive check that GetAbilityList
		// applies; the empty starting array yields 0.
		for (int i = 0; i < _listSkill_AbilityPowupFlag.Length; i++) { flag |= _listSkill_AbilityPowupFlag[i].flag; }
		return flag;
	}

	//! 攻撃が当たったら、相手の攻撃力を param0 だけ奪って param1 秒自分に足す
	internal void OnAttackAbilityPowerDrain(CharaBehavior target, eDamageType damageType)
	{
		List<skillParameter> list = GetAbilityList(ABILITY_TYPE.PowerDrain);
		// The loop condition stops immediately when the target or the owner is null, so nothing is
		// applied in that case.
		for (int i = 0; i < list.Count && target != null && _myCharaBehavior != null; i++)
		{
			skillParameter ability = list[i];
			CharaStatus.TimePowerUpData down = new CharaStatus.TimePowerUpData();
			// Each ability applies a mirrored pair through setSupport2: -param0 attack on the
			// target and +param0 on the owner, both lasting param1. With param0 0.1 and param1 5,
			// the target loses 0.1 and the owner gains 0.1 for 5.
			down._attack = -ability.param0;
			target._charaStatus.setSupport2(_myCharaBehavior, ability, ability.skillid, ability.ability, SKILL_TYPE.NONE, down, ability.param1, true);
			CharaStatus.TimePowerUpData up = new CharaStatus.TimePowerUpData();
			up._attack = ability.param0;
			_myCharaBehavior._charaStatus.setSupport2(_myCharaBehavior, ability, ability.skillid, ability.ability, SKILL_TYPE.NONE, up, ability.param1, true);
		}
	}

	//! 必殺技ゲージを持つアビリティ(ゲージ全快)を持っているか
	internal bool HasSuperSkillAbility()
	{
		return haveAbility(ABILITY_TYPE.AddSuperSkill);
	}

	//! 味方がスキルを使ったら、ゲージ全快アビリティごとに必殺技ゲージ(満タン1000)へ _addValue を足す
	internal void OnUseSkillAbilitySuperSkill(CharaBehavior attacker)
	{
		// The work list is built once, on first use, from whatever GetAbilityList returns at that
		// moment, and later calls reuse it; OnKilledAbilityCommon shares the same cached list.
		if (_cAbilityAddSuperSkillList == null)
		{
			_cAbilityAddSuperSkillList = new List<cAbilityAddSuperSkillWork>();
			GetAbilityList(ABILITY_TYPE.AddSuperSkill).ForEach(ability => _cAbilityAddSuperSkillList.Add(new cAbilityAddSuperSkillWork(ability)));
		}
		for (int i = 0; i < _cAbilityAddSuperSkillList.Count; i++)
		{
			// Each work adds its truncated _addValue and the sum is clamped: a gauge of 950 plus
			// 100 gives 1000, not 1050.
			sskillGauge = Mathf.Clamp(sskillGauge + (int)_cAbilityAddSuperSkillList[i]._addValue, 0, 1000);
		}
	}

	//! スキルが変身のスキルか(変身中は使えない)
	internal bool IsOnlyChangeFormSkill()
	{
		return atvSkillID == SKILL_TYPE.CHANGE_FORM || atvSkillID == SKILL_TYPE.CHANGE_FORM2;
	}

	//! 回復強化の範囲(param0、強化なしは 3.5)による通常回復範囲の倍率
	internal float GetAbilityNormalHealRange()
	{
		// Picks the StrengthHealer entry with the largest param0 and divides it by the base range
		// 3.5: param0 5.25 gives 1.5, and no such ability gives 1.0.
		skillParameter ability = GetAbility_Param0(ABILITY_TYPE.StrengthHealer, null, true);
		return (ability != null) ? ability.param0 / 3.5f : 1.0f;
	}

	//! ウェーブ終了時に自分で働くアビリティ(友情属性の回復)を持っているか
	internal bool haveWaveBonusAbility() { return haveAbility(ABILITY_TYPE.ArtsHealFlag); }

	//! スキルの時に働くパーティアビリティ(マナ消費・チェイン開始時マナ獲得)を持っているか
	internal bool havePartyAbility() { return haveAbility(ABILITY_TYPE.ManaSpend) || haveAbility(ABILITY_TYPE.ChainManaGet); }

	//! ウェーブ wave の開始に、背景 _bgId (0 はどこでも)のステージなら自分の職業のマナを _getCount 個出す(1ウェーブ1回)
	internal void OnExecWaveBonusAbilityWaveManaGet(int wave)
	{
		// As with the super skill works, this list is built once, from the abilities present at
		// the first call.
		if (_cAbilityWaveManaGet == null)
		{
			_cAbilityWaveManaGet = new List<cAbilityWaveManaGetWork>();
			GetAbilityList(ABILITY_TYPE.WaveManaGet).ForEach(ability => _cAbilityWaveManaGet.Add(new cAbilityWaveManaGetWork(ability)));
		}
		// The mana element is the owner's job mana, converted once and used for every work.
		ELEMENT_TYPE_FLAG manaType = ManaIcon.transELEMENT_TYPE_FLAG(Constants.GetJobMana(jobType));
		for (int i = 0; i < _cAbilityWaveManaGet.Count; i++)
		{
			cAbilityWaveManaGetWork work = _cAbilityWaveManaGet[i];
			// _waveNum records the last wave served, so a second call for the same wave produces
			// nothing; a nonzero _bgId also requires IsTargetStage to pass.
			if (work._waveNum == wave || (work._bgId != 0 && !IsTargetStage(work._bgId))) { continue; }
			work._waveNum = wave;
			// Makes _getCount separate ProduceMana calls; a count of 0 or less produces none.
			for (int n = 0; n < work._getCount; n++) { InterfaceManager.Get().GetManaGagePanel().ProduceMana(manaType); }
		}
	}

	//! スキルが発動してチェインが chainNum になったとき、チェイン数ごとの確率で自分の職業のマナを1チェインに1個出す
	internal void OnExecSkillAbilityCommon(CharaBehavior attacker, int chainNum, bool bChained)
	{
		if (_cAbilityChainManaGetList == null)
		{
			_cAbilityChainManaGetList = new List<cAbilityCharaManaGetWork>();
			GetAbilityList(ABILITY_TYPE.ChainManaGet).ForEach(ability => _cAbilityChainManaGetList.Add(new cAbilityCharaManaGetWork(ability)));
		}
		for (int i = 0; i < _cAbilityChainManaGetList.Count; i++)
		{
			cAbilityCharaManaGetWork work = _cAbilityChainManaGetList[i];
			// A chain of 1 or less starts a new chain and re-arms each work, so each work can give
			// mana once per chain.
			if (chainNum <= 1) { work._isGottenMana = false; }
			// A roll from Random.Range(0, 1) wins when it falls below the work's rate: a rate of
			// 0.3 succeeds about 30% of the time, and a rate of 0 never does.
			if (work._isGottenMana || UnityEngine.Random.Range(0f, 1f) >= work.GetRate(chainNum)) { continue; }
			work._isGottenMana = true;
			InterfaceManager.Get().GetManaGagePanel().ProduceMana(ManaIcon.transELEMENT_TYPE_FLAG(Constants.GetJobMana(jobType)));
		}
	}

	//! スキルが当たった相手に、弱点(iParam0 の WEAK_FLAG)を param0 秒、倍率 param1 で付ける
	internal void OnAttackAbilityWeakPoint(CharaBehavior target, eDamageType damageType, long registFlag)
	{
		// Only Skill damage applies weak points; normal hits and a null target return without
		// doing anything.
		if (damageType != eDamageType.Skill || target == null) { return; }
		List<skillParameter> list = GetAbilityList(ABILITY_TYPE.WealPoint);
		for (int i = 0; i < list.Count; i++)
		{
			// Each WealPoint ability is applied separately, with its own skill id, a WEAK_FLAG
			// taken from iParam0, duration param0 and rate param1.
			target._charaStatus.SetWeakPoint(_myCharaBehavior, list[i].skillid, (WEAK_FLAG)list[i].iParam0, list[i].param0, list[i].param1, registFlag, false);
		}
	}

	//! 相手側のキャラ target が倒されたら、ゲージ全快アビリティごとに必殺技ゲージ(満タン1000)へ _addValue を足す
	internal void OnKilledAbilityCommon(CharaBehavior target, CharaBehavior attacker)
	{
		// Fires only for kills on the other side: a null target, a missing owner or a target with
		// the same _type returns before the gauge is touched.
		if (target == null || _myCharaBehavior == null || target._type == _myCharaBehavior._type) { return; }
		if (_cAbilityAddSuperSkillList == null)
		{
			_cAbilityAddSuperSkillList = new List<cAbilityAddSuperSkillWork>();
			GetAbilityList(ABILITY_TYPE.AddSuperSkill).ForEach(ability => _cAbilityAddSuperSkillList.Add(new cAbilityAddSuperSkillWork(ability)));
		}
		for (int i = 0; i < _cAbilityAddSuperSkillList.Count; i++)
		{
			sskillGauge = Mathf.Clamp(sskillGauge + (int)_cAbilityAddSuperSkillList[i]._addValue, 0, 1000);
		}
	}

	//! スキルが target に damage 当たったら、必殺技強化アビリティごとにダメージの param0 倍を必殺技ゲージ(満タン1000)へ足す
	internal void OnAttackAbilitySuperSkill(CharaBehavior target, int damage, eDamageType damageType)
	{
		// Zero or negative damage, non-skill damage and a null target are all ignored.
		if (damageType != eDamageType.Skill || target == null || damage <= 0) { return; }
		List<skillParameter> list = GetAbilityList(ABILITY_TYPE.SuperSkillFull);
		for (int i = 0; i < list.Count; i++)
		{
			// Floors damage times param0: 200 damage with param0 0.5 adds 100, and 3 damage with
			// 0.5 adds 1.
			sskillGauge = Mathf.Clamp(sskillGauge + Mathf.FloorToInt(damage * list[i].param0), 0, 1000);
		}
	}

	//! 戦闘中のマナのたまり具合(職業マナの数 / マナの枠の数)
	internal static float GetManaSlotUpRate(skillParameter ability)
	{
		PanelManaGage panel = InterfaceManager.Get().GetManaGagePanel();
		int max = panel.GetMaxManaNum();
		// Divides the current job mana by the slot count and clamps to 0..1: 3 of 10 gives 0.3,
		// and a zero slot count gives 0 instead of dividing.
		return (max > 0) ? Mathf.Clamp01((float)panel.GetCurrnetJobManaNum() / max) : 0.0f;
	}

	//! card のキャラで戦うパラメータを作る。HP・攻撃力・レベルはカード、名前・職業・スキルのモーションはキャラデータ、アビリティはカードのスキルから
	internal void CreatePlayer(CardInfo card, bool isHelper, bool isFriend, bool isMaster, bool isDisciple, bool isSPHelper, FriendInfo friendInfo)
	{
		this.isHelper = isHelper;
		this.isFriend = isFriend;
		this.isMaster = isMaster;
		this.isDisciple = isDisciple;
		this.isSPHelper = isSPHelper;
		cardIndex = card.idx;
		cid = card.ID;
		lv = card.lv;
		hpMax = card.HP;
		// HP starts full, equal to hpMax.
		hp = card.HP;
		// Stores the reciprocal for hpRate: HP 2000 gives 0.0005, and a non-positive HP stores 0
		// so the rates read 0 instead of dividing by zero.
		inv_hpMax = (card.HP > 0) ? 1.0f / card.HP : 0.0f;
		normalAtk = card.ATK;
		// Normal and skill attack both start from the card's ATK.
		skillAtk = card.ATK;
		// A null result skips the whole block below, leaving the name, job, cost, types and SP
		// motion at their constructor values.
		_CharaParameter = DataManager.chara.get(card.ID);
		int[] skillIds = card.skillid;
		if (_CharaParameter != null)
		{
			dispName = _CharaParameter.name;
			jobType = _CharaParameter.jobtype;
			skillCost = _CharaParameter.skill_cost;
			// 行動表(Constants._BehaviorModeArray)の行: 戦い方は職業から、味方は移動なし、敵は近接なら歩き、遠距離・回復はその場
			battleType = (jobType == JOB_TYPE.HEALER) ? BATTLE_TYPE.HEAL : (jobType == JOB_TYPE.WARRIOR || jobType == JOB_TYPE.SHIELD) ? BATTLE_TYPE.SHORT_ATTACK : BATTLE_TYPE.LONG_ATTACK;
			// Concretely, HEALER gives HEAL, WARRIOR and SHIELD give SHORT_ATTACK, and every other
			// job gives LONG_ATTACK; only an enemy with SHORT_ATTACK gets WALK.
			moveType = !_CharaParameter.is_enemy ? MOVE_TYPE.NONE : (battleType == BATTLE_TYPE.SHORT_ATTACK) ? MOVE_TYPE.WALK : MOVE_TYPE.STOP;
			// New wrappers are created here rather than updated, so SPChargeMotionName and
			// SPChargeTime move away from their empty and 0 fallbacks only when character data
			// exists.
			_SPMotionName = new MemShuffle.ParamS_string(_CharaParameter.spmotname);
			_SPChargeMotionName = new MemShuffle.ParamS_string(_CharaParameter.chargemotion);
			_SPChargeTime = new MemShuffle.ParamS_float(_CharaParameter.charge);
			// The character's own skill list is used only when the card supplies none.
			if (skillIds == null) { skillIds = _CharaParameter.skillid; }
		}
		// 状態変化のない1倍の倍率と防御の割合。キャラデータにない攻撃半径は戦士・回復役の定数
		statusAtk = statusMov = statusDef = statusBodyRadius = statusAtkRadius = 1.0f;
		// The chained assignment above runs right to left through each setter, so all five status
		// bases become 1.0 and get wrappers; the defences likewise become 1.0.
		defphysics = defmagic = 1.0f;
		// attackRadius depends on battleType, which still holds the constructor's value when no
		// character data was found.
		attackRadius = (battleType == BATTLE_TYPE.HEAL) ? Constants.HEALER_RADIUS : Constants.WARRIOR_RADIUS;
		List<skillParameter> abilities = new List<skillParameter>();
		for (int i = 0; skillIds != null && i < skillIds.Length; i++)
		{
			// Unknown IDs and skills whose ability is NONE are skipped, so _listSkill holds
			// ability entries only.
			skillParameter skill = DataManager.skill.get(skillIds[i]);
			if (skill == null || skill.ability == ABILITY_TYPE.NONE) { continue; }
			abilities.Add(skill);
			int index = System.Array.BinarySearch(Constants.ABILITY_TYPE_ENUM_ARRAY, skill.ability, this);
			// Marks the type's position in the sorted type table. A type missing from the table is
			// still kept in _listSkill, but haveAbility reports false for it, so GetAbilityList
			// cannot return it.
			if (index >= 0) { _abilityHaveFlag[index] = true; }
		}
		// Replaces the previous list entirely.
		_listSkill = abilities.ToArray();
	}

	//! パーティがスキルで使ったマナ(PtSkillUsedMana)が param0 増えるごとに、攻撃 param1・移動 param2・防御 param3 を param4 秒上げる
	internal void OnUseSkillAbilityManaSpend(CharaBehavior user)
	{
		if (_abilityManaSpendList == null)
		{
			// Built once, from the ManaSpend abilities present at the first call.
			_abilityManaSpendList = new List<cAbilityManaSpendWork>();
			GetAbilityList(ABILITY_TYPE.ManaSpend).ForEach(ability => _abilityManaSpendList.Add(new cAbilityManaSpendWork(ability)));
		}
		// A null owner ends the loop before any work is processed.
		for (int i = 0; i < _abilityManaSpendList.Count && _myCharaBehavior != null; i++)
		{
			cAbilityManaSpendWork work = _abilityManaSpendList[i];
			// param0 is truncated to give the mana step; a step of 0 or less disables the loop.
			int need = (int)work._ability.param0;
			// Fires once for each whole step of party mana not yet consumed by this work. With a
			// step of 5, PtSkillUsedMana 12 and UseManaSpend 0, it fires as UseManaSpend goes from
			// 0 to 5 and from 5 to 10, then stops with 2 left over for the next call.
			while (need > 0 && PtSkillUsedMana - work.UseManaSpend >= need)
			{
				work.UseManaSpend += need;
				work.ManaSpend_ExecMana++;
				CharaStatus.TimePowerUpData data = new CharaStatus.TimePowerUpData();
				data._attack = work._ability.param1;
				data._move = work._ability.param2;
				data._defense = work._ability.param3;
				// Each firing stacks a separate setSupport2 buff of param1 attack, param2 move and
				// param3 defence, lasting param4.
				_myCharaBehavior._charaStatus.setSupport2(_myCharaBehavior, work._ability, work._ability.skillid, work._ability.ability, SKILL_TYPE.NONE, data, work._ability.param4, true);
			}
		}
	}

	#endregion
}
