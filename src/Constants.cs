/*
 * Holds battle tuning constants, two fixed lookup tables (behavior order by character, move and
 * battle type, and battle BGM sets), and static helpers that pack and test enum-indexed bit flags
 * in int or long values. Each Add/Get flag pair shifts 1 left by the enum's numeric value, so a
 * value built with an Add method can be tested with the matching Get method and listed by the
 * matching debug string method. Further helpers map weapon kinds to attack flags and jobs to
 * element mana or element flags, and sort skill types into attack, other, heal, lock and
 * hit-damage groups with fixed switch lists. Every method is static and reads only its arguments
 * and the static fields here.
 */
using System;
using System.Text;

/// <summary>
/// 変数定義集
/// </summary>
public class Constants {

    /// <summary>
    /// 攻撃フラグ：XXのみ（レア攻撃を除く）
    /// </summary>
    public const int ATTACK_FLAG_DEFAULT_MAX	= 36;

    /// <summary>
    /// 攻撃フラグ：ALL
    /// </summary>
    public const int ATTACK_FLAG_MAX			= 43;

    /// <summary>
    /// Used by getEffectFlagString as the least number of bit positions it scans, so raising the
    /// effect flag count past this value also needs this constant raised.
    /// </summary>
    public const int EFFECT_FLAG_MAX = 5;

	/// <summary>
	/// キャラクター最大数
	/// </summary>
	public const int MAX_CHARACTER_NUM			= 8;

	/// <summary>
	/// キャラクター最大コスト
	/// </summary>
	public const int MAX_CHARACTER_COST			= 8;

    /// <summary>
    /// フィールド表示キャラクター（リーダー＋３）
    /// </summary>
    public const int MAX_FIELD_CHARA_NUM        = 4;

    /// <summary>
    /// Declared alongside the field and party sizes; nothing in this class reads it.
    /// </summary>
    public const int MAX_SUB_CHARA_NUM =  2;

	/// <summary>
	/// スキル発動に必要な最大マナ数
	/// </summary>
	public const int MAX_MANA_FOR_SKILL			= 7;

	/// <summary>
	/// 最大スキルチェイン数
	/// </summary>
	public const int MAX_SKILL_CHAIN			= 5;

	/// <summary>
	/// スキルチェイン継続時間
	/// </summary>
	public const float SKILL_CHAIN_TIME			= 15.0f;
	
	/// <summary>
	/// 味方同士衝突半径
	/// </summary>
	public const float COLLISION_SCALEPOINT			= 0.8f;	// 大きいモデルと小さいモデルの衝突判定の縮小点
	/// <summary>
	/// Like COLLISION_SCALEPOINT and COLLISION_MAX, only declared here; how the three combine is up
	/// to the collision code that reads them.
	/// </summary>
	public const float COLLISION_SCALELIMIT			= 0.5f;	// 衝突判定の最小スケール
	public const float COLLISION_MAX				= 1.3f; // 衝突判定の最大値を１にスケール上限１．３

	/// <summary>
	/// 戦闘速度２倍速
	/// </summary>
	public const float BATTLE_SPEED_FAST		= 2.0f;

	// 敵はＰＣ、ＮＰＣを攻撃する場合に近くの方を攻撃する
	public const float FIND_NEAR_THRES			= 1.4f;	// ＰＣ、ＮＰＣ判定スレッショルド
	/// <summary>
	/// Pairs with FIND_NEAR_THRES above; neither is read inside this class.
	/// </summary>
	public const float FIND_LINE				= 100f;	// 敵がターゲッティングする範囲

	/// <summary>
	/// ダメージ計算用
	/// </summary>
	public const float CRITICAL_RATE			= 1.5f;

	/// <summary>
	/// These role rates, radii and durations are bare tuning numbers with no reader in this class,
	/// so their units and scaling are set by the battle code that uses them.
	/// </summary>
	public const float WARRIOR_RADIUS			= 1.8f;
	public const float HEALER_RATE				= 0.4f;
	public const float HEALER_RATE2				= 0.3f;
	public const float HEALER_RADIUS			= 3.5f;
	public const float HEALER_TIME				= 4.0f;
	public const float LONGER_RATE				= 0.5f;
	public const float BERSERK_TIME				= 30f;
	public const float GUARD_RATE				= 0.4f;
	public const float NEAR_ATTACK_RATE			= 0.6f;
	public const float NEAR_BODY_RATE			= 0.5f;
	
	/// <summary>
	/// フリーズ攻撃
	/// </summary>
	public const float FREEZE_STOP_TIME			= 10f;
	/// <summary>
	/// Freeze, poison and crackup each pair a rate with a count or time, and poison and crackup
	/// currently hold identical values.
	/// </summary>
	public const float FREEZE_DMG_RATE			= 1.3f;
	public const int FREEZE_BREAK_ATK_NUM		= 2;
	
	/// <summary>
	/// 毒攻撃
	/// </summary>
	public const float POISON_DMG_RATE			= 0.05f;
	/// <summary>
	/// Shares its values with CRACKUP_DMG_NUM and CRACKUP_DMG_TIME below; changing one group leaves
	/// the other unchanged.
	/// </summary>
	public const int POISON_DMG_NUM				= 15;
	public const float POISON_DMG_TIME			= 4.2f;
	
	/// <summary>
	/// 崩れ攻撃
	/// </summary>
	public const float CRACKUP_DMG_RATE			= 0.05f;
	public const int CRACKUP_DMG_NUM			= 15;
	public const float CRACKUP_DMG_TIME			= 4.2f;
	
	/// <summary>
	/// 斬れ味攻撃
	/// </summary>
	public const float SLOW_ATK_RATE			= 0.5f;
	/// <summary>
	/// Slow, bone and blind durations are floats like the other times here, and nothing in this
	/// class converts them.
	/// </summary>
	public const float SLOW_ATK_TIME			= 60.0f;
	
	/// <summary>
	/// 骨折攻撃
	/// </summary>
	public const float BONE_TIME			= 30.0f;
	/// <summary>
	/// Unlike the freeze block above, this block has both an attack rate and a damage rate under
	/// one status.
	/// </summary>
	public const float BONE_ATK_RATE		= 0.5f;
	public const float BONE_DMG_RATE		= 1.5f;
	
	/// <summary>
	/// 暗闇攻撃
	/// </summary>
	public const float BLIND_TIME			= 60.0f;
	/// <summary>
	/// BLIND_MISS_RATE is a fraction between 0 and 1, like most rate constants in this class.
	/// </summary>
	public const float BLIND_MISS_RATE		= 0.6f;
	
	/// <summary>
	/// スキル強化値
	/// </summary>
	public const float SKILL_ATK_MAX				= 2f;
	/// <summary>
	/// Together with the lines around it, these set the range each skill-altered stat may reach:
	/// ATK and WLK run from 0.5 to 2, and DEF also runs from SKILL_DEF_MIN 0.5 to SKILL_DEF_MAX 2,
	/// even though its MIN and MAX lines are declared apart.
	/// </summary>
	public const float SKILL_WLK_MAX				= 2f;
	public const float SKILL_DEF_MIN				= 0.5f;
	public const float SKILL_ATK_MIN				= 0.5f;
	public const float SKILL_WLK_MIN				= 0.5f;
	public const float SKILL_DEF_MAX				= 2f;
	
    /// <summary>
    /// Also used as the third entry of SKILLCHAIN_TABLE_SUBRATE, so changing it changes that chain
    /// rate as well.
    /// </summary>
    public const float LIFE_WARNING	= 0.2f;

    public const float DOWN_TIME = 4f;

    public const float WEAK_RATE = 2;

    public const float RETURN_TIME = 1;

    public const float WALL_COL_RADIUS = 0.3f;

    public const float MOTION_FADE_TIME = 0.5f;

	/// <summary>
    /// サイレント時間
    /// </summary>
    public const float SILENT_TIME = 30f;	
	/// <summary>
	/// These four durations all hold 20, next to SILENT_TIME's 30, and nothing in this class reads
	/// them.
	/// </summary>
	public const float MINIMUM_TIME = 20f;	
	public const float MAXIMUM_TIME = 20f;	
	public const float HEALREVERSE_TIME = 20f;	
	public const float HEALCUT_TIME = 20f;	
	/// <summary>
	/// Has the same value, 2, as WEAK_RATE above, but the two are separate constants.
	/// </summary>
	public const float BULLET_DAMAGES_RATE = 2f;	

	/// <summary>
	/// 必殺ゲージ関連
	/// </summary>
	public const int SUPER_SKILL_GAUGE_MAX			= 1000;

    //　フィールドに存在しないキャラの位置変動反映
    public const float POSITION_DIFF_THRES = 0.02f;  // この距離以上隔たったら距離補正開始
    /// <summary>
    /// Pairs with POSITION_DIFF_THRES, which per its comment starts distance correction at 0.02;
    /// this value is only declared here.
    /// </summary>
    public const float POSITION_DIFF_RETURN = 0.5f;

    //// スキルチェイン係数一覧
    public static readonly float[] SKILLCHAIN_TABLE = {
		1.0f,	// 1チェイン目
		1.1f,	// 2チェイン目
		1.2f,	// 3チェイン目
		1.3f,	// 4チェイン目
		1.5f,	// 5チェイン目
	};

	/// <summary>
	/// Indexed by chain step like SKILLCHAIN_TABLE, with index 0 for the first chain; both tables
	/// hold five entries to match MAX_SKILL_CHAIN. Through LIFE_WARNING the entries read 0.0, 0.1,
	/// 0.2, 0.3, 0.5.
	/// </summary>
	public static readonly float[] SKILLCHAIN_TABLE_SUBRATE = {
		0.0f,	// 1チェイン目
		0.1f,	// 2チェイン目
		LIFE_WARNING,	// 3チェイン目
		0.3f,	// 4チェイン目
		0.5f,	// 5チェイン目
	};

    //// 戦闘中パラメータ参照可能なABILITY_TYPE配列
    public static readonly ABILITY_TYPE[] ABILITY_TYPE_ENUM_ARRAY =
        (ABILITY_TYPE[])Enum.GetValues(typeof(ABILITY_TYPE));

    // ATTACK_FLAGのIndexのビットマスク
    public static readonly long sAttackFlagWeaponMask = 0x7FC00000;
    // ステータス異常攻撃攻撃のビットマスク
    public static readonly long sAttackFlagBadStatusMask = 0x7FFF80000;
    // 全職業
    public static readonly int sJobFlagAllManaJob = 0x1F;

    /// <summary>
    /// キャラ種別・移動タイプ・戦闘タイプごとの行動優先順
    /// </summary>
    public static readonly sBehaviorMode[] _BehaviorModeArray = {
        new sBehaviorMode() { _charaType = eCharaType.PLAYER, _moveType = MOVE_TYPE.NONE, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.SaveField, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.PLAYER, _moveType = MOVE_TYPE.NONE, _battleType = BATTLE_TYPE.LONG_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.AttackLine, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.PLAYER, _moveType = MOVE_TYPE.NONE, _battleType = BATTLE_TYPE.HEAL, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.Heal, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.WALK, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveToPlayer, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.STOP, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveAlone, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.WRAP, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveWrap, eBehaviorMode.MoveToPlayer, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.AVOID, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveAvoid, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.AVOID2, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveAvoid2, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.GUARD, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveGuard, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.STOP, _battleType = BATTLE_TYPE.LONG_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.AttackLine, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.GUARD, _battleType = BATTLE_TYPE.LONG_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.AttackLine, eBehaviorMode.MoveGuard, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.STOP, _battleType = BATTLE_TYPE.HEAL, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveAlone, eBehaviorMode.Heal, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.AROUND, _battleType = BATTLE_TYPE.LONG_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.SearchLine, eBehaviorMode.AttackLine, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.WEAK, _battleType = BATTLE_TYPE.LONG_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveWeak, eBehaviorMode.AttackLine, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.WALK, _battleType = BATTLE_TYPE.EXPLOSION, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.Explosion, eBehaviorMode.MoveToPlayer, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.BOSS, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.MoveToTarget, eBehaviorMode.AttackDragon, eBehaviorMode.MoveToPlayer, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.WEAK, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveWeak, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.WALK, _battleType = BATTLE_TYPE.MUTATE, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Mutate, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.WALK, _battleType = BATTLE_TYPE.MANA_BREAK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.ManaBreak, eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveToPlayer, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.AVOID, _battleType = BATTLE_TYPE.MANA_BREAK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.ManaBreak, eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveAvoid, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.WEAK, _battleType = BATTLE_TYPE.MANA_BREAK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.ManaBreak, eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.MoveWeak, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.STOP, _battleType = BATTLE_TYPE.LONG_MANA_BREAK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.Skill, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToEnemy, eBehaviorMode.AttackNear, eBehaviorMode.AttackLine, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.BOSS2, _battleType = BATTLE_TYPE.SHORT_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.ExAttack, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToPlayer, eBehaviorMode.Wait } },
        new sBehaviorMode() { _charaType = eCharaType.ENEMY, _moveType = MOVE_TYPE.BOSS2, _battleType = BATTLE_TYPE.LONG_ATTACK, _level = 0,
            _modeArray = new eBehaviorMode[] { eBehaviorMode.ExAttack, eBehaviorMode.MoveToTarget, eBehaviorMode.MoveToPlayer, eBehaviorMode.Wait } },
    };

    /// <summary>
    /// 戦闘BGM（デフォルト）
    /// </summary>
    public static readonly sBattleBGM _battleBGMDefault = new sBattleBGM() {
        _bgmID = 0,
        _mainIntro = null, _mainLoop = "BGM_BATTLE_01_LOOP",
        _bossIntro = null, _bossLoop = null,
        _raidIntro = null, _raidLoop = null,
        _TAIntro = null, _TALoop = null,
        _angerRaidIntro = null, _angerRaidLoop = null,
    };

    /// <summary>
    /// 戦闘BGM一覧
    /// </summary>
    public static readonly sBattleBGM[] _battleBGMList = {
        new sBattleBGM() {
            // Every intro and loop track of this ID -2 entry is null. In the ID 7 entry below, the
            // raid fields are not set and keep their type's default.
            _bgmID = -2,
            _mainIntro = null, _mainLoop = null,
            _bossIntro = null, _bossLoop = null,
            _raidIntro = null, _raidLoop = null,
            _TAIntro = null, _TALoop = null,
            _angerRaidIntro = null, _angerRaidLoop = null,
        },
        new sBattleBGM() {
            _bgmID = -1,
            _mainIntro = null, _mainLoop = "BGM_BATTLE_01_LOOP",
            _bossIntro = "BGM_BOSS_01_INTRO", _bossLoop = "BGM_BOSS_01_LOOP",
            _raidIntro = null, _raidLoop = "BGM_BOSS_02",
            _TAIntro = null, _TALoop = "BGM_CASINO_01",
            _angerRaidIntro = null, _angerRaidLoop = "BGM_BOSS_02",
        },
        new sBattleBGM() {
            _bgmID = 7,
            _mainIntro = null, _mainLoop = "BGM_BOSS_03",
            _bossIntro = null, _bossLoop = null,
            _TAIntro = null, _TALoop = null,
            _angerRaidIntro = null, _angerRaidLoop = null,
        },
    };

    /// <summary>
    /// 攻撃フラグ追加
    /// </summary>
    public static long AddAttackFlag(long val, ATTACK_FLAG flag)
    {
        // Sets bit number (int)flag in a 64-bit value, which is why the literal is 1L; with an int
        // 1 the shift would wrap at 32. C# masks a long shift count to its low six bits, so an
        // enum value of 64 would set bit 0. Example: val 0 with a flag whose value is 3 gives 8.
        return val | (1L << (int)flag);
    }

    /// <summary>
    /// 攻撃フラグ取得
    /// </summary>
    public static bool GetAttackFlag(long val, ATTACK_FLAG flag)
    {
        // Any bit set by AddAttackFlag for the same flag makes this true; all other bits are
        // ignored.
        return (val & (1L << (int)flag)) != 0;
    }

    /// <summary>
    /// 武器フラグでマスク
    /// </summary>
    public static long MaskAttackFlagWeapon(long val)
    {
        // Clears every bit that is not set in sAttackFlagWeaponMask, so the result only carries
        // weapon bits and is 0 when val has none of them.
        long ret = val & sAttackFlagWeaponMask;
        return ret;
    }

    /// <summary>
    /// WEAPONモデル番号を攻撃フラグに変換
    /// </summary>
    public static long WeaponKind2AttackFlag(WeaponKind wkind)
    {
        // Starting at 0 means a WeaponKind with no case below returns 0, an attack flag with no
        // bits set. Each listed kind sets exactly one weapon bit.
        long ret = 0;
        switch (wkind) {
        case WeaponKind.SWORD:
            ret = AddAttackFlag(ret, ATTACK_FLAG.WEAPON_SWORD);
            break;
        case WeaponKind.AXE:
            ret = AddAttackFlag(ret, ATTACK_FLAG.WEAPON_AXE);
            break;
        case WeaponKind.MACE:
            ret = AddAttackFlag(ret, ATTACK_FLAG.WEAPON_MACE);
            break;
        case WeaponKind.BOW:
            ret = AddAttackFlag(ret, ATTACK_FLAG.WEAPON_BOW);
            break;
        case WeaponKind.EVIL:
            ret = AddAttackFlag(ret, ATTACK_FLAG.WEAPON_EVIL);
            break;
        case WeaponKind.HOLY:
            ret = AddAttackFlag(ret, ATTACK_FLAG.WEAPON_HOLY);
            break;
        case WeaponKind.FIST:
            ret = AddAttackFlag(ret, ATTACK_FLAG.WEAPON_FIST);
            break;
		case WeaponKind.GUN:
			ret = AddAttackFlag(ret, ATTACK_FLAG.WEAPON_GUN);
			break;
		case WeaponKind.RIFLE:
			ret = AddAttackFlag(ret, ATTACK_FLAG.WEAPON_RIFLE);
			break;
        }
        return ret;
    }

    /// <summary>
    /// 弱点フラグ取得
    /// </summary>
    public static bool GetWeakFlag(int val, WEAK_FLAG flag)
    {
        // Same bit scheme as the attack flags but in an int, so C# masks the shift count to five
        // bits and an enum value of 32 or more wraps to a lower bit.
        return (val & (1 << (int)flag)) != 0;
    }
    /// <summary>
    /// Returns a new value with the weak bit set; val itself is passed by value and is not changed.
    /// </summary>
    public static int AddWeakFlag(int val, WEAK_FLAG flag)
    {
        return val | (1 << (int)flag);
    }

    /// <summary>
    /// WEAK_FLAG対象のビットフラグをチェック
    /// </summary>
    /// <param name="atkFlag">チェックするビットフラグ</param>
    /// <param name="flag">
    /// WEAK_FLAG FIRE, ICE　のいずれかのみを指定可能
    /// </param>
    public static bool GetWeakFlagByAttackFlag(long atkFlag, WEAK_FLAG flag)
    {
        // Only FIRE and ICE have an attack-flag counterpart here; every other WEAK_FLAG returns
        // false whatever bits atkFlag holds.
        switch( flag )
        {
        case WEAK_FLAG.FIRE:    return GetAttackFlag(atkFlag, ATTACK_FLAG.FIRE);
        case WEAK_FLAG.ICE:     return GetAttackFlag(atkFlag, ATTACK_FLAG.ICE);
        default:                return false;
        }
    }

    /// <summary>
    /// エフェクトフラグ取得
    /// </summary>
    public static bool GetEffectFlag(int val, EFFECT_FLAG flag)
    {
        // Reads bit (int)flag of an int; getEffectFlagString lists the same bits by name.
        return (val & (1 << (int)flag)) != 0;
    }

    /// <summary>
    /// アクションフラグ追加
    /// </summary>
    public static long AddActionFlag(long val, ACTION_FLAG flag)
    {
        // Uses the same 64-bit shift as AddAttackFlag, so action flag values up to 63 fit.
        return val | (1L << (int)flag);
    }

    /// <summary>
    /// アクションフラグ取得
    /// </summary>
    public static bool GetActionFlag(long val, ACTION_FLAG flag)
    {
        // True only when the single bit for this action flag is set in val.
        return (val & (1L << (int)flag)) != 0;
    }

    /// <summary>
    /// 対象ジョブフラグ追加
    /// </summary>
    public static int AddJobFlag(int val, JOB_TYPE flag)
    {
        // Job flags live in an int, one bit per JOB_TYPE value; GetJobFlag and
        // ConvJobFlagToElementFlag read them back.
        return val | (1 << (int)flag);
    }

    /// <summary>
    /// 対象ジョブフラグ取得
    /// </summary>
    public static bool GetJobFlag(int val, JOB_TYPE job)
    {
        // Called by ConvJobFlagToElementFlag once for each of the five listed jobs.
        return (val & (1 << (int)job)) != 0;
    }

	/// <summary>
    /// エフェクトダメージフラグ追加
    /// </summary>
    public static int AddEffDmgFlag(int val, EFFECT_DAMAGE_FLAG flag)
    {
        // Int-sized like the job and weak flags, so enum values must stay below 32 to keep
        // distinct bits.
        return val | (1 << (int)flag);
    }

    /// <summary>
    /// エフェクトダメージフラグ取得
    /// </summary>
    public static bool GetEffDmgFlag(int val, EFFECT_DAMAGE_FLAG flag)
    {
        // True only when the bit added by AddEffDmgFlag for the same flag is present.
        return (val & (1 << (int)flag)) != 0;
    }

	/// <summary>
    /// 各職業の属性マナ種
    /// </summary>
	public static ELEMENT_TYPE GetJobMana(JOB_TYPE jobType)
	{
		// BLUE is also the default, so a JOB_TYPE with no case below gets the same mana as SHIELD.
		ELEMENT_TYPE mana = ELEMENT_TYPE.BLUE;
		switch (jobType) {
			case JOB_TYPE.WARRIOR:	mana = ELEMENT_TYPE.RED;		break;
			case JOB_TYPE.ARCHERY:	mana = ELEMENT_TYPE.YELLOW;		break;
			case JOB_TYPE.WIZARD:	mana = ELEMENT_TYPE.PURPLE;		break;
			case JOB_TYPE.HEALER:	mana = ELEMENT_TYPE.GREEN;		break;
			case JOB_TYPE.SHIELD:	mana = ELEMENT_TYPE.BLUE;		break;
		}
		return mana;
	}

	/// <summary>
    /// ジョブビットフラグを属性ビットフラグへ変換
    /// </summary>
	public static int ConvJobFlagToElementFlag( int job_flag )
	{
		// Tests each job bit independently and ORs in the element flag value itself, not a shifted
		// bit, so several jobs give several elements. Example: job_flag with the WARRIOR and
		// HEALER bits gives RED | GREEN, and 0 gives 0.
		int ret = 0;
        if ( Constants.GetJobFlag(job_flag, JOB_TYPE.WARRIOR) )	ret |= (int)ELEMENT_TYPE_FLAG.RED;
		if ( Constants.GetJobFlag(job_flag, JOB_TYPE.ARCHERY) )	ret |= (int)ELEMENT_TYPE_FLAG.YELLOW;
        if ( Constants.GetJobFlag(job_flag, JOB_TYPE.WIZARD) )	ret |= (int)ELEMENT_TYPE_FLAG.PURPLE;
        if ( Constants.GetJobFlag(job_flag, JOB_TYPE.HEALER) )	ret |= (int)ELEMENT_TYPE_FLAG.GREEN;
        if ( Constants.GetJobFlag(job_flag, JOB_TYPE.SHIELD) )	ret |= (int)ELEMENT_TYPE_FLAG.BLUE;
		return ret;
	}

    /// <summary>
    /// Maps a single job to its one element flag, using the same pairs as ConvJobFlagToElementFlag.
    /// </summary>
    public static ELEMENT_TYPE_FLAG ConvJobTypeToElementFlag(JOB_TYPE type)
    {
        switch (type)
        {
            case JOB_TYPE.WARRIOR: return ELEMENT_TYPE_FLAG.RED;
            case JOB_TYPE.ARCHERY: return ELEMENT_TYPE_FLAG.YELLOW;
            case JOB_TYPE.WIZARD: return ELEMENT_TYPE_FLAG.PURPLE;
            case JOB_TYPE.HEALER: return ELEMENT_TYPE_FLAG.GREEN;
            case JOB_TYPE.SHIELD: return ELEMENT_TYPE_FLAG.BLUE;
        }
        // A job with no case above falls back to RED, whereas GetJobMana falls back to BLUE for
        // unlisted jobs.
        return ELEMENT_TYPE_FLAG.RED;
    }

    /// <summary>
    /// Tests with GetPowupFlagBit rather than a plain shift, so a flag whose value is 0 never
    /// reports as set.
    /// </summary>
    public static bool HasPowupFlag(long val, POWERUP_FLAG flag)
    {
        return (val & GetPowupFlagBit(flag)) != 0L;
    }
    /// <summary>
    /// Unlike GetPowupFlagBit, this does not special-case value 0: adding it sets bit 0, which
    /// HasPowupFlag for that same flag still reports as false.
    /// </summary>
    public static long AddPowupFlag(long val, POWERUP_FLAG flag)
    {
        return val | (1L << (int)flag);
    }
    public static long GetPowupFlagBit(POWERUP_FLAG flag)
    {
        // Value 0 yields an empty mask, matching getPowupFlagDetailText where 0 means no
        // enhancement. Any other value n gives 1L << n, for example 2 gives 4.
        return 0 == (int)flag ? 0L : (1L << (int)flag);
    }

    /// <summary>
    /// Returns true only for the skill types listed below, and false for every other value. None of
    /// these listed types also appears in isSkillOther or isSkillHeal.
    /// </summary>
    public static bool isSkillAttackForEnemy( SKILL_TYPE skill_type ){
        bool result = false;
        switch( skill_type ){
			case SKILL_TYPE.ATTACK_NORMAL   :
            case SKILL_TYPE.ATTACK_REPEAT   :
            case SKILL_TYPE.ATTACK_DASH     :
            case SKILL_TYPE.ATTACK_AREA     :
            case SKILL_TYPE.ATTACK_ALL      :
            case SKILL_TYPE.SHOOT_NORMAL    :
            case SKILL_TYPE.SHOOT_BACK      :
            case SKILL_TYPE.SHOOT_RANDOM    :
            case SKILL_TYPE.DAMAGED_ATTACK  :
            case SKILL_TYPE.DAMAGED_SHOOT   :
            case SKILL_TYPE.ATTACK_FRONT    :
            case SKILL_TYPE.ATTACK_HIGHJUMP :
            case SKILL_TYPE.FALL_AREA       :
            case SKILL_TYPE.SHOOT_FRONT     :
            case SKILL_TYPE.SNIPE_AREA      :
            case SKILL_TYPE.SHOOT_CURSE     :
            case SKILL_TYPE.ATTACK_CURSE    :
            case SKILL_TYPE.SHOOT_SET       :
            case SKILL_TYPE.MAGIC_CIRCLE    :
            case SKILL_TYPE.ATTACK_BREATH   :
			case SKILL_TYPE.ARMOR_BREAK		:
			case SKILL_TYPE.KNUCKLE_RUSH	:
			case SKILL_TYPE.SHOOT_REPEAT	:
			case SKILL_TYPE.SHOOT_SPREAD	:
			case SKILL_TYPE.ATTACK_THROW	:
			case SKILL_TYPE.SHOOT_DOUBLE	:
			case SKILL_TYPE.SHOOT_HEAL		:
			case SKILL_TYPE.DAMAGE_AREA		:
			case SKILL_TYPE.BOMB_THROW		:
			case SKILL_TYPE.DUAL_SPIRAL		:
			case SKILL_TYPE.SHOOT_LASER		:
			case SKILL_TYPE.SHOOT_TARGET	:
			case SKILL_TYPE.MANA_PRESENT	:
			case SKILL_TYPE.MAGIC_RANDOM	:
			case SKILL_TYPE.HIGHJUMP_TARGET	:
			case SKILL_TYPE.ATTACK_WALL		:
			case SKILL_TYPE.SHOOT_ALERT		:
			case SKILL_TYPE.SET_AREA		:
			case SKILL_TYPE.MODE_LAUNCHER	:
			case SKILL_TYPE.ECHO_AREA		:
			case SKILL_TYPE.INTERVAL_FALL	:
			case SKILL_TYPE.SHOOT_SEMTEX	:
			case SKILL_TYPE.ATTACK_HIGHJUMP2:
			case SKILL_TYPE.FLAG_ATTACK		:
			case SKILL_TYPE.SHOOT_CHAIN		:
			case SKILL_TYPE.CHARGE_SHOOT	:
			case SKILL_TYPE.SHOOT_YOYO		:
			case SKILL_TYPE.CHARGE_FRONT	:
			case SKILL_TYPE.SHOOT_PRIORITY	:
			case SKILL_TYPE.DAMAGED_ATTACK_ALL	:
			case SKILL_TYPE.CHARGE_SPREAD       :
				result = true;
				break;
		}
		return result;
	}

    /// <summary>
    /// Delegates entirely to isSkillAttackForEnemy, so both methods accept exactly the same set of
    /// skill types.
    /// </summary>
    public static bool isSkillAttack( SKILL_TYPE skill_type ){
        if( isSkillAttackForEnemy( skill_type ) ){
            return true;
        }
        return false;
    }

    /// <summary>
    /// Groups support, shield, trap, wall, summon and form-change types. Several LOCKED_ types here
    /// also return true from isSkillLockType, so a skill can belong to both groups.
    /// </summary>
    public static bool isSkillOther( SKILL_TYPE skill_type ){
        bool result = false;
        switch( skill_type ){
            case SKILL_TYPE.CREATE_TRAP             :
            case SKILL_TYPE.CREATE_WALL             :
            case SKILL_TYPE.SUPPORT_OWN             :
            case SKILL_TYPE.SUPPORT_ALL             :
            case SKILL_TYPE.SUPPORT_RANDOM          :
            case SKILL_TYPE.SHIELD_OWN              :
            case SKILL_TYPE.SHIELD_ALL              :
            case SKILL_TYPE.GATHER_ENEMY            :
            case SKILL_TYPE.SUMMON                  :
            case SKILL_TYPE.DAMAGED_SUPPORT         :
            case SKILL_TYPE.LOCKED_SUPPORT          :
	        case SKILL_TYPE.LOCKED_CURSE            :
            case SKILL_TYPE.ADDITION_OWN            :
            case SKILL_TYPE.ADDITION_ALL            :
            case SKILL_TYPE.STEEL_GUARD             :
            case SKILL_TYPE.TARGET_CURSE            :
            case SKILL_TYPE.LOCKED_TARGET_CURSE     :
            case SKILL_TYPE.SUPPORT_TARGET          :
            case SKILL_TYPE.SHIELD_TARGET           :
            case SKILL_TYPE.LOCKED_SUPPORT_TARGET   :
            case SKILL_TYPE.LOCKED_MAGNET_LINE      :
            case SKILL_TYPE.MANA_CYCLE              :
            case SKILL_TYPE.CHANGE_FORM2            :
            case SKILL_TYPE.STEEL_GUARD_MOVE        :
			case SKILL_TYPE.REFLECTION_BARRIER		:
			case SKILL_TYPE.ADD_FUNNEL				:
			case SKILL_TYPE.CHANGE_FORM				:
			case SKILL_TYPE.LOCKED_MAGNET			:
			case SKILL_TYPE.PCOMMAND				:
                result = true;
                break;
        }
        return result;
    }

    /// <summary>
    /// LOCKED_HEAL is both a heal here and a lock type in isSkillLockType. SHOOT_HEAL is not listed
    /// here; it counts as an attack in isSkillAttackForEnemy.
    /// </summary>
    public static bool isSkillHeal( SKILL_TYPE skill_type ){
        bool result = false;
        switch( skill_type ){
            case SKILL_TYPE.REGENERATION_ALL    :
            case SKILL_TYPE.HEAL_WEAK           :
            case SKILL_TYPE.LOCKED_HEAL         :
            case SKILL_TYPE.HEAL_POWER          :
            case SKILL_TYPE.HEAL_DEFENSE        :
            case SKILL_TYPE.HEAL_OWN            :
            case SKILL_TYPE.HEAL_ALL            :
            case SKILL_TYPE.HEAL_STRENGTH       :
            case SKILL_TYPE.REACTIVE_HEAL       :
            case SKILL_TYPE.HEAL_UNION          :
                result = true;
                break;
        }
        return result;
    }
    
    /// <summary>
    /// These seven types are LOCKED_SUPPORT, LOCKED_CURSE, LOCKED_SUPPORT_TARGET,
    /// LOCKED_MAGNET_LINE, LOCKED_HEAL, LOCKED_MAGNET and LOCKED_TARGET_CURSE. Each one also
    /// appears in isSkillOther or isSkillHeal.
    /// </summary>
    public static bool isSkillLockType( SKILL_TYPE skill_type ){
        bool result = false;
        switch( skill_type ){
            // ロックオン継続スキル一覧
            case SKILL_TYPE.LOCKED_SUPPORT : 
            case SKILL_TYPE.LOCKED_CURSE : 
            case SKILL_TYPE.LOCKED_SUPPORT_TARGET: 
            case SKILL_TYPE.LOCKED_MAGNET_LINE : 
            case SKILL_TYPE.LOCKED_HEAL : 
            case SKILL_TYPE.LOCKED_MAGNET: 
            case SKILL_TYPE.LOCKED_TARGET_CURSE:
                result = true;
                break;
        }
        return result;
    }

    /// <summary>
    /// Covers all seven lock types from isSkillLockType plus four attack types, CHARGE_SHOOT,
    /// CHARGE_FRONT, MODE_LAUNCHER and CHARGE_SPREAD. Adding a lock type means adding it here too,
    /// or the two lists drift apart.
    /// </summary>
    public static bool isSkillHitDamage( SKILL_TYPE skill_type ){
        bool result = false;
        switch( skill_type ){
		case SKILL_TYPE.CHARGE_SHOOT	:
        case SKILL_TYPE.CHARGE_FRONT : 
        case SKILL_TYPE.LOCKED_SUPPORT : 
        case SKILL_TYPE.LOCKED_CURSE : 
        case SKILL_TYPE.LOCKED_SUPPORT_TARGET: 
        case SKILL_TYPE.LOCKED_MAGNET_LINE : 
        case SKILL_TYPE.LOCKED_HEAL : 
        case SKILL_TYPE.LOCKED_MAGNET: 
        case SKILL_TYPE.LOCKED_TARGET_CURSE: 
        case SKILL_TYPE.MODE_LAUNCHER: 
        case SKILL_TYPE.CHARGE_SPREAD: 
                result = true;
                break;
        }
        return result;
    }

    /// <summary>
    /// Debug:攻撃フラグデバッグ文字列出力
    /// </summary>
    public static string getAttackFlagString(long attack_flag)
    {
        // A negative long keeps its sign bit through the arithmetic right shift below, so it would
        // never reach 0 and the loop would not end; returning empty avoids that.
        if (attack_flag < 0)
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();
        // Scans at least 64 bit positions and stops once the remaining value is 0 and i has
        // reached 64. A non-negative long has no bit above position 62, so the loop always ends
        // there.
        for (int i = 0; (attack_flag != 0 || i < 64); attack_flag >>= 1, i++)
        {
            // Bits at or above ATTACK_FLAG_MAX are skipped, so an undefined attack bit adds
            // nothing. Example: 5 gives the names for values 0 and 2, each followed by a space,
            // including a trailing one.
            if ((attack_flag & 1L) != (long)0L && i < ATTACK_FLAG_MAX)
            {
                builder.Append(((ATTACK_FLAG)i).ToString());
                builder.Append(" ");
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// JOB_TYPEのフラグのデバッグ文字出力
    /// </summary>
    public static string getJobTypeFlagString(int job_flag)
    {
        // The negative guard is needed for the same reason as in getAttackFlagString:
        // right-shifting a negative int never reaches 0.
        if (job_flag < 0)
        {
            return string.Empty;
        }
        
        StringBuilder builder = new StringBuilder();

        // Scans at least six positions and has no upper cap, so a set bit beyond the defined
        // JOB_TYPE values prints as its number, since Enum.ToString does that for undefined
        // values.
        for (int i = 0; (job_flag != 0 || i < 6); job_flag >>= 1, i++)
        {
            if ((job_flag & 1) != 0)
            {
                builder.Append(((JOB_TYPE)i).ToString());
                builder.Append(" ");
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// 弱点フラグのデバッグ文字出力
    /// </summary>
    public static string getWeakFlagString(int weak_flag)
    {
        if (weak_flag < 0)
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();

        // The at-least-32 bound covers every bit of a non-negative int. Like the job version, it
        // has no cap against undefined WEAK_FLAG values.
        for (int i = 0; (weak_flag != 0 || i < 32); weak_flag >>= 1, i++)
        {
            if ((weak_flag & 1) != 0)
            {
                builder.Append(((WEAK_FLAG)i).ToString());
                builder.Append(" ");
            }
        }

        return builder.ToString();
    }

	/// <summary>
    /// アクションフラグのデバッグ文字出力
    /// </summary>
    public static string getActionFlagString(long action_flag)
    {
        if (action_flag < 0)
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();

        // The loop scans at least 17 positions and then continues while bits remain, up to
        // position 62 of the long.
        for (int i = 0; (action_flag != 0 || i < 17); action_flag >>= 1, i++)
        {
            if ((action_flag & 1L) != (long)0L)
            {
                builder.Append(((ACTION_FLAG)i).ToString());
                builder.Append(" ");
            }
        }

        return builder.ToString();
    }

	/// <summary>
	/// エフェクトフラグのデバッグ文字列出力
	/// </summary>
	/// <param name="effect_flag"></param>
	/// <returns></returns>
    public static string getEffectFlagString(int effect_flag)
    {
        if (effect_flag < 0)
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();
        // EFFECT_FLAG_MAX sets the least number of positions scanned, but higher set bits are
        // still named, because the loop keeps going while effect_flag is non-zero.
        for (int i = 0; (effect_flag != 0 || i < EFFECT_FLAG_MAX); effect_flag >>= 1, i++)
        {
            if ((effect_flag & 1) != 0 )
            {
                builder.Append(((EFFECT_FLAG)i).ToString());
                builder.Append(" ");
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// POWUPフラグのデバッグ文字列出力
    /// </summary>
    public static string getPowerupFlagString( long flag )
    {
        // Returns empty for a negative value for the same reason as getAttackFlagString. Bits at
        // or above ATTACK_FLAG_MAX are skipped here too, even though the names come from
        // POWERUP_FLAG.
        if (flag < 0L) return string.Empty;

        StringBuilder builder = new StringBuilder();
        for (int i = 0; (flag != 0L || i < 64); flag >>= 1, i++) {
            if ((flag & 1L) != 0L && i < ATTACK_FLAG_MAX) {
                builder.Append(((POWERUP_FLAG)i).ToString());
                builder.Append(" ");
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// POWUPフラグで設定可能なフラグ設定値
    /// </summary>
    public static string getPowupFlagDetailText()
    {
        // Lists the allowed powerup values as text for display; value 0 means none, which matches
        // GetPowupFlagBit returning an empty mask for 0.
        return "強化フラグ（0:無し 1:不死 2:弾防御）";
    }

    /// <summary>
    /// Debug: EnumデバッグBITフラグ文字列出力
    /// </summary>
    public static string getEnumFlagString<T>(T enum_flag, Type enum_type)
        where T : IFormattable, IConvertible, IComparable, IComparable<T>, IEquatable<T>
    {
        // Works on the boxed runtime type of enum_flag. Only int and long are handled; any other
        // type, such as short or uint, skips both branches and returns an empty string.
        StringBuilder builder = new StringBuilder();

        // The count of defined members sets the least number of bit positions scanned, not a cap.
        // Higher set bits are still visited while the value is non-zero.
        Array enumArray = Enum.GetValues(enum_type);

        if (enum_flag is int)
        {
            int flag = Convert.ToInt32(enum_flag);
            if (flag < 0)
            {
                return string.Empty;
            }

            // Each set bit position i is looked up as an enum value. A position with no defined
            // member makes Enum.GetName return null, which StringBuilder appends as nothing, but
            // the space after it is still added.
            for (int i = 0; (flag != 0 || i < enumArray.Length); flag >>= 1, i++)
            {
                if ((flag & 1) != 0)
                {
                    builder.Append(Enum.GetName(enum_type, i));
                    builder.Append(" ");
                }
            }
        }
        else if (enum_flag is long)
        {
            long flag = Convert.ToInt64(enum_flag);
            if (flag < 0)
            {
                return string.Empty;
            }

            // Same scan as the int branch, on a 64-bit value; a negative long is already rejected
            // above, so the shift reaches 0.
            for (int i = 0; (flag != 0 || i < enumArray.Length); flag >>= 1, i++)
            {
                if ((flag & 1L) != 0L)
                {
                    builder.Append(Enum.GetName(enum_type, i));
                    builder.Append(" ");
                }
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// ターゲット：ランダムタイプ関数
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool isRandomTargetType( TARGET_TYPE type )
    {
        // Four target types are random here, RANDOM, pRANDOM, oRANDOM and aRANDOM; every other
        // TARGET_TYPE returns false.
        switch( type )
        {
            case TARGET_TYPE.RANDOM:
            case TARGET_TYPE.pRANDOM:
            case TARGET_TYPE.oRANDOM:
            case TARGET_TYPE.aRANDOM:
                return true;
        }
        return false;
    }

	/// <summary>
	/// BossPattenの検査
	/// </summary>
	public static bool HasBossPatternFlag(int flag, BOSS_PATTERN_FLAG hasFlag)
    {
        // Tests bit (int)hasFlag of an int, the same scheme as the job and weak flags.
        return (0 != (flag & (1<<(int)hasFlag)));
    }

    public static string GetBossPatternFlagString(int flag)
    {
        StringBuilder builder = new StringBuilder();
        // Checks a fixed 31 positions, 0 to 30, so it needs no negative guard, and the sign bit 31
        // is never listed even when set. Example: flag 6 lists the names for values 1 and 2.
        for (int i = 0; i < 31; ++i)
        {
            int bit = 1 << i;
            if (0 != (flag & bit))
            {
                builder.Append(((BOSS_PATTERN_FLAG)i).ToString());
                builder.Append(" ");
            }
        }
        return builder.ToString();
    }
}
