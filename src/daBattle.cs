/*
 * Holds the data one battle needs and produces: per-character before/after snapshots, player
 * earnings, battle rules and member conditions, and the daBattle object that keeps the helper
 * list. Each class ending in _J is a plain field holder, and its ToObject copies into the matching
 * wrapper class, creating a nested object or array only for non-null children, so a filled _J tree
 * becomes a tree of MemShuffle-backed properties. daBattle keeps a map from helper uid to last-use
 * server time. Its constructor and ClearProgress load that map from a gzip-compressed JSON file,
 * useHelper and updateHelperList change it, and Save writes it back. updateHelperList builds
 * helper from teacher and student entries, shuffled friends and shuffled helperMaster entries,
 * then sorts the result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One character's result-screen data: a "prev" and a "now" stat snapshot, built by Create from two
/// cards, plus experience figures and identifiers.
/// </summary>
public class CharaResultInfo{
	public CharaLvInfo	prev			= null;
	public CharaLvInfo	now				= null;
	public int			expToNext;
	public int			successMode;		//0:not yet 1:getaway 2:success
	public int			addExp;
	public Texture		charaTex		= null;
	public int			charaID;
	public long			cardIdx			= 0;
	public QuestDigest	newOpenedQuest	= null;
	
	
	/// <summary>
	/// cardNow must be non-null because its fields are read unconditionally. A null cardPrev means
	/// there is no earlier state, so prev copies cardNow's stats and the result shows no stat
	/// change.
	/// </summary>
	public void Create( CardInfo cardPrev, CardInfo cardNow ) {
		charaID			= cardNow.ID;
		cardIdx			= cardNow.idx;
		// Reset on every Create so a reused instance never carries a quest over from an earlier
		// result.
		newOpenedQuest	= null;
		//創成
		prev			= new CharaLvInfo();
		if( cardPrev == null ) {
			prev.lv				= cardNow.lv;
			prev.maxlv			= cardNow.maxlv_now;
			prev.atk			= cardNow.ATK;
			prev.hp				= cardNow.HP;
			prev.weaponid 		= cardNow.weaponid;
			prev.weaponlv 		= cardNow.weaponlv;
			prev.attackOpt 		= cardNow.weaponAttack;
			prev.criticalOpt 	= cardNow.weaponCritical;
			prev.guardOpt 		= cardNow.weaponGuard;
			prev.weaponParam[0]	= cardNow.getWeaponType0();
			prev.weaponParam[1]	= cardNow.getWeaponType1();
			prev.weaponParam[2]	= cardNow.getWeaponType2();
			// With no previous card the gauge starts empty instead of using cardNow's progress, so
			// the whole bar fills during the result animation.
			prev.expRate		= 0.0f;
		} else {
			prev.lv				= cardPrev.lv;
			prev.maxlv			= cardPrev.maxlv_now;
			prev.atk			= cardPrev.ATK;
			prev.hp				= cardPrev.HP;
			prev.weaponid 		= cardPrev.weaponid;
			prev.weaponlv 		= cardPrev.weaponlv;
			prev.attackOpt 		= cardPrev.weaponAttack;
			prev.criticalOpt 	= cardPrev.weaponCritical;
			prev.guardOpt 		= cardPrev.weaponGuard;
			prev.weaponParam[0]	= cardPrev.getWeaponType0();
			prev.weaponParam[1]	= cardPrev.getWeaponType1();
			prev.weaponParam[2]	= cardPrev.getWeaponType2();
			// Float casts keep the fraction: disp_exp 30 and next_exp 100 give 0.3, where integer
			// division would give 0. A next_exp of 0 yields 0 instead of dividing by zero, and the
			// clamp turns 150/100 = 1.5 into 1.0.
			prev.expRate		= cardPrev.next_exp == 0 ? 0.0f : (float)cardPrev.disp_exp / (float)cardPrev.next_exp;
			if( prev.expRate > 1.0f ) {
				prev.expRate	= 1.0f;
			}
		}
		now = new CharaLvInfo();
		now.lv				= cardNow.lv;
		now.maxlv			= cardNow.maxlv_now;
		now.atk				= cardNow.ATK;
		now.hp				= cardNow.HP;
		now.weaponid 		= cardNow.weaponid;
		now.weaponlv 		= cardNow.weaponlv;
		now.attackOpt		= cardNow.weaponAttack;
		now.criticalOpt		= cardNow.weaponCritical;
		now.guardOpt		= cardNow.weaponGuard;
		now.weaponParam[0]	= cardNow.getWeaponType0();
		now.weaponParam[1]	= cardNow.getWeaponType1();
		now.weaponParam[2]	= cardNow.getWeaponType2();
		// Same rate rule as prev: 0 when next_exp is 0, otherwise disp_exp/next_exp capped at 1.0.
		now.expRate			= cardNow.next_exp == 0 ? 0.0f : (float)cardNow.disp_exp / (float)cardNow.next_exp;
		if( now.expRate > 1.0f ) {
			now.expRate		= 1.0f;
		}
		// Uses exp, not disp_exp: next_exp 500 and exp 420 give 80. Nothing here clamps the
		// result, so it goes negative if exp exceeds next_exp.
		expToNext		= cardNow.next_exp - cardNow.exp;
		addExp			= cardNow.add_exp;
	}
}

public class PlayerResultInfo {
	public int	exp;
	public int	lv;
	public int	money;
}

public class BattleResultBonus {
	public bool	t;
	public bool	d;
	public bool	s;
}

public class RandomDropItem {
	public string		text;
	public int			id;
	public int			val;
	public TreasureKind	type;
}

/// <summary>
/// Seven drama stat values, each kept in a MemShuffle wrapper and reached only through a property
/// that reads or writes its Value.
/// </summary>
public class BattleDramaUpPara
{
	public float atk
	{
		get
		{
			return this._atk.Value;
		}
		set
		{
			this._atk.Value = value;
		}
	}

	public int hp
	{
		get
		{
			return this._hp.Value;
		}
		set
		{
			this._hp.Value = value;
		}
	}

	public float def
	{
		get
		{
			return this._def.Value;
		}
		set
		{
			this._def.Value = value;
		}
	}

	public float speed
	{
		get
		{
			return this._speed.Value;
		}
		set
		{
			this._speed.Value = value;
		}
	}

	public float skill
	{
		get
		{
			return this._skill.Value;
		}
		set
		{
			this._skill.Value = value;
		}
	}

	public int mana
	{
		get
		{
			return this._mana.Value;
		}
		set
		{
			this._mana.Value = value;
		}
	}

	public int super_skill
	{
		get
		{
			return this._super_skill.Value;
		}
		set
		{
			this._super_skill.Value = value;
		}
	}

	/// <summary>
	/// Every wrapper is created at declaration with 0, so the getters can be read before any value
	/// is assigned.
	/// </summary>
	private MemShuffle.ParamS_float _atk = new MemShuffle.ParamS_float(0f);

	private MemShuffle.ParamS_int _hp = new MemShuffle.ParamS_int(0);

	private MemShuffle.ParamS_float _def = new MemShuffle.ParamS_float(0f);

	private MemShuffle.ParamS_float _speed = new MemShuffle.ParamS_float(0f);

	private MemShuffle.ParamS_float _skill = new MemShuffle.ParamS_float(0f);

	private MemShuffle.ParamS_int _mana = new MemShuffle.ParamS_int(0);

	private MemShuffle.ParamS_int _super_skill = new MemShuffle.ParamS_int(0);
}

/// <summary>
/// Plain-field form of BattleDramaUpPara. ToObject pushes each field through the target's setters,
/// so the caller must pass an already created, non-null target.
/// </summary>
public class BattleDramaUpPara_J
{
	public void ToObject(BattleDramaUpPara obj)
	{
		obj.atk = this.atk;
		obj.hp = this.hp;
		obj.def = this.def;
		obj.speed = this.speed;
		obj.skill = this.skill;
		obj.mana = this.mana;
		obj.super_skill = this.super_skill;
	}

	public float atk;
	public int hp;
	public float def;
	public float speed;
	public float skill;
	public int mana;
	public int super_skill;
}
	
/// <summary>
/// Three integer values held in MemShuffle wrappers that start at 0 and are reached through
/// property getters and setters.
/// </summary>
public class BattleDramaTarget
{
	public int kind
	{
		get
		{
			return this._kind.Value;
		}
		set
		{
			this._kind.Value = value;
		}
	}

	public int val
	{
		get
		{
			return this._val.Value;
		}
		set
		{
			this._val.Value = value;
		}
	}

	public int time
	{
		get
		{
			return this._time.Value;
		}
		set
		{
			this._time.Value = value;
		}
	}

	private MemShuffle.ParamS_int _kind = new MemShuffle.ParamS_int(0);

	private MemShuffle.ParamS_int _val = new MemShuffle.ParamS_int(0);

	private MemShuffle.ParamS_int _time = new MemShuffle.ParamS_int(0);
}

public class BattleDramaTarget_J
{
	/// <summary>
	/// Copies through the setters into the wrapped fields, and the caller supplies the target
	/// instance.
	/// </summary>
	public void ToObject(BattleDramaTarget obj)
	{
		obj.kind = this.kind;
		obj.val = this.val;
		obj.time = this.time;
	}

	public int kind;
	public int val;
	public int time;
}

public class BattleDramaSelect
{
	public BattleDramaUpPara select1;
	public BattleDramaUpPara select2;
	public BattleDramaTarget target;
}

public class BattleDramaSelect_J
{
	/// <summary>
	/// Builds a fresh child only when the source child is present. For an absent source child the
	/// target field is left untouched, which is null for a newly created BattleDramaSelect.
	/// </summary>
	public void ToObject(BattleDramaSelect obj)
	{
		if (this.select1 != null)
		{
			obj.select1 = new BattleDramaUpPara();
			this.select1.ToObject(obj.select1);
		}
		if (this.select2 != null)
		{
			obj.select2 = new BattleDramaUpPara();
			this.select2.ToObject(obj.select2);
		}
		if (this.target != null)
		{
			obj.target = new BattleDramaTarget();
			this.target.ToObject(obj.target);
		}
	}

	public BattleDramaUpPara_J select1;
	public BattleDramaUpPara_J select2;
	public BattleDramaTarget_J target;
}

public class BattleDramaInfo
{
	public int w
	{
		get
		{
			return this._w.Value;
		}
		set
		{
			this._w.Value = value;
		}
	}

	public BattleDramaSelect d;

	private MemShuffle.ParamS_int _w = new MemShuffle.ParamS_int(0);
}

public class BattleDramaInfo_J
{
	public void ToObject(BattleDramaInfo obj)
	{
		obj.w = this.w;
		if (this.d != null)
		{
			obj.d = new BattleDramaSelect();
			this.d.ToObject(obj.d);
		}
	}

	public int w;
	public BattleDramaSelect_J d;
}

public class RankupReward
{
    public ItemDetail item;
    public string comment;
    public int lv;
}

/// <summary>
/// Paired prev/now fields let the result screen animate from the old value to the new one for
/// level, experience rate, money, cost, friend cap and stamina.
/// </summary>
public class daBattleEarning {
	public int						exp;						//!< プレイヤーが手に入れた経験値の量
	public int						chara_exp;					//!< TM用：キャラクターが手に入れた経験値の量
	public int						gold;						//!< プレイヤーが手に入れた所持金の量
	public int						bonus_gold;					//!< プレイヤーが特殊交換所持金ボーナスを踏んだときの量
	public BattleResultBonus		bonus;						//!< バトル達成時ボーナスの達成情報
	public bool						is_newcomer_exp_up;			//!< 戦闘結果の経験値増加が新規ユーザー特典かどうか
	public bool						is_comeback_exp_up;			//!< 戦闘結果の経験値増加が復帰ユーザー特典かどうか
	public int						prevLv;						//!< プレイヤーの戦闘前のレベル
	public int						nowLv;						//!< プレイヤーの戦闘後のレベル
	public float					prevExpRate;				//!< 戦闘前の経験値到達度
	public float					nowExpRate;					//!< 戦闘後の経験値到達度
	public int						expToNext;					//!< 次のレベルに必要な経験値
	public int						prevMoney;					//!< 戦闘前の所持金
	public int						nowMoney;					//!< 戦闘後の所持金
	public int						prevCost;					//!< 戦闘前の傭兵のコスト
	public int						nowCost;					//!< 戦闘後の傭兵のコスト
	public int						prevFriendMax;				//!< 戦闘前の友人の上限数
	public int						nowFriendMax;				//!< 戦闘後の友人の上限数
	public int						prevStamina;				//!< 戦闘前のスタミナ値
	public int						nowStamina;					//!< 戦闘後のスタミナ値
	public int						recoverAP;					//!< たたかう画面へ戻り時に加算される体力ポイント
	//バトル後リザルト画面用加算データ
	public RandomDropItem			randomDropItem;				//!< ランダム報酬の結果。
	public CharaResultInfo[]		chara;						//!< 戦闘に参加したキャラ達の要素が格納された 要素が0～5まで格納
	public ItemDetail[]				treasure;					//!< 戦闘を通して獲得したアイテムの情報が格納された要素
	public CardInfo[]				card;						//!< 戦闘を通して獲得したカードの情報が格納された要素
	public RankupReward[]			rankup_reward;				//!< プレイヤーランクアップ報酬
}

public class daBattleCondition {
	
	/// <summary>
	/// Defaults differ by field: attack and drop start at 0, while defphysics, defmagic, critical,
	/// movspeed and hp start at 1. An instance never filled by ToObject carries these values.
	/// </summary>
	private MemShuffle.ParamS_float _attack = new MemShuffle.ParamS_float(0f);

	private MemShuffle.ParamS_float _defphysics = new MemShuffle.ParamS_float(1f);

	private MemShuffle.ParamS_float _defmagic = new MemShuffle.ParamS_float(1f);

	private MemShuffle.ParamS_float _critical = new MemShuffle.ParamS_float(1f);

	private MemShuffle.ParamS_float _movspeed = new MemShuffle.ParamS_float(1f);

	private MemShuffle.ParamS_float _drop = new MemShuffle.ParamS_float(0f);

	private MemShuffle.ParamS_float _hp = new MemShuffle.ParamS_float(1f);

	public float attack
	{
		get
		{
			return this._attack.Value;
		}
		set
		{
			this._attack.Value = value;
		}
	}

	public float defphysics
	{
		get
		{
			return this._defphysics.Value;
		}
		set
		{
			this._defphysics.Value = value;
		}
	}

	public float defmagic
	{
		get
		{
			return this._defmagic.Value;
		}
		set
		{
			this._defmagic.Value = value;
		}
	}

	public float critical
	{
		get
		{
			return this._critical.Value;
		}
		set
		{
			this._critical.Value = value;
		}
	}

	public float movspeed
	{
		get
		{
			return this._movspeed.Value;
		}
		set
		{
			this._movspeed.Value = value;
		}
	}

	public float drop
	{
		get
		{
			return this._drop.Value;
		}
		set
		{
			this._drop.Value = value;
		}
	}
	
	public float hp
	{
		get
		{
			return this._hp.Value;
		}
		set
		{
			this._hp.Value = value;
		}
	}

	/// <summary>
	/// Starts empty. daBattleCondition_J.ToObject clears it and adds one new wrapper per incoming
	/// value.
	/// </summary>
	public List<MemShuffle.ParamS_long> idx = new List<MemShuffle.ParamS_long>(0); // NOTE: List
	public BattleDramaInfo[] battle_drama_param;// NOTE: nullなし
}

public class daBattleCondition_J
{
	/// <summary>
	/// Clearing first keeps repeated calls from piling duplicates onto the same list. this.idx is
	/// read by foreach without a check, so it must be non-null here.
	/// </summary>
	public void ToObject(daBattleCondition obj)
	{
		obj.idx.Clear();
		foreach (long current in this.idx)
		{
			MemShuffle.ParamS_long paramS_long = new MemShuffle.ParamS_long();
			paramS_long.Value = current;
			obj.idx.Add(paramS_long);
		}
		obj.attack = this.attack;
		obj.defphysics = this.defphysics;
		obj.defmagic = this.defmagic;
		obj.critical = this.critical;
		obj.movspeed = this.movspeed;
		obj.drop = this.drop;
		obj.hp = this.hp;
		// When the source array is null the target keeps whatever battle_drama_param it had.
		// Otherwise a new array of equal length is built, and every source element must be
		// non-null because ToObject is called on each one.
		if (this.battle_drama_param != null)
		{
			obj.battle_drama_param = new BattleDramaInfo[this.battle_drama_param.Length];
			for (int i = 0; i < this.battle_drama_param.Length; i++)
			{
				obj.battle_drama_param[i] = new BattleDramaInfo();
				this.battle_drama_param[i].ToObject(obj.battle_drama_param[i]);
			}
		}
	}

	public long[] idx;
	public float attack;
	public float defphysics;
	public float defmagic;
	public float critical;
	public float movspeed;
	public float drop;
	public float hp;
	public BattleDramaInfo_J[] battle_drama_param;
}

/// <summary>
/// category starts as an empty string inside its wrapper, and val stays null until
/// daBattleConditions_J.ToObject fills it.
/// </summary>
public class daBattleConditions {
	private MemShuffle.ParamS_string _category = new MemShuffle.ParamS_string(string.Empty);

	public string category
	{
		get
		{
			return this._category.Value;
		}
		set
		{
			this._category.Value = value;
		}
	}

	public MemShuffle.ParamS_int[] val;

}

/// <summary>
/// attack is wrapped with a default of 0. conditions stays null unless daBattleInforce_J.ToObject
/// finds at least one entry.
/// </summary>
public class daBattleInforce {
	private MemShuffle.ParamS_float _attack = new MemShuffle.ParamS_float(0f);

	public float attack
	{
		get
		{
			return this._attack.Value;
		}
		set
		{
			this._attack.Value = value;
		}
	}

	public daBattleConditions[] conditions;
}

/// <summary>
/// wave has no wrapper until a non-zero value is set, and the getter reports 0 while the wrapper is
/// null.
/// </summary>
public class daBattleSubjugation {
	private MemShuffle.ParamS_int _wave;

	public int wave
	{
		get
		{
			return (this._wave == null) ? 0 : this._wave.Value;
		}
		set
		{
			// Setting 0 drops the wrapper, setting a value on an existing wrapper updates it, and
			// otherwise a new wrapper is created. For example, 3 creates a wrapper, 5 updates it
			// to 5, 0 releases it, and the getter then returns 0.
			if (value == 0)
			{
				this._wave = null;
			}
			else if (this._wave != null)
			{
				this._wave.Value = value;
			}
			else if (this._wave == null)
			{
				this._wave = new MemShuffle.ParamS_int(value);
			}
		}
	}

	public daBattleInforce inforce;
}

/// <summary>
/// The first five wrapped values are always allocated. The ten optional ones, from _preset_mana to
/// _hp_down, follow the zero-means-null pattern of daBattleSubjugation.wave. boss_mana defaults to
/// -1.
/// </summary>
public class daBattleRule {
	
	private MemShuffle.ParamS_int _timelimit = new MemShuffle.ParamS_int(0);

	private MemShuffle.ParamS_float _atk_up = new MemShuffle.ParamS_float(0f);

	private MemShuffle.ParamS_float _strength = new MemShuffle.ParamS_float(0f);

	private MemShuffle.ParamS_int _p_help = new MemShuffle.ParamS_int(0);

	private MemShuffle.ParamS_float _hp_up = new MemShuffle.ParamS_float(0f);

	/// <summary>
	/// These ten wrappers stay null until a non-zero value is set, their getters return 0 while
	/// null, and assigning 0 (or 0f) releases the wrapper again.
	/// </summary>
	private MemShuffle.ParamS_int _preset_mana;

	private MemShuffle.ParamS_float _limited_atk_rate;

	private MemShuffle.ParamS_float _limited_hp_val;

	private MemShuffle.ParamS_float _limited_spd_rate;

	private MemShuffle.ParamS_float _anger_strength;

	private MemShuffle.ParamS_int _anger_preset_mana_num;

	private MemShuffle.ParamS_float _atk_down;

	private MemShuffle.ParamS_float _def_down;

	private MemShuffle.ParamS_float _spd_down;

	private MemShuffle.ParamS_float _hp_down;

	public int timelimit
	{
		get
		{
			return this._timelimit.Value;
		}
		set
		{
			this._timelimit.Value = value;
		}
	}

	public float atk_up
	{
		get
		{
			return this._atk_up.Value;
		}
		set
		{
			this._atk_up.Value = value;
		}
	}

	public float strength
	{
		get
		{
			return this._strength.Value;
		}
		set
		{
			this._strength.Value = value;
		}
	}

	public bool p_help
	{
		get
		{
			// Any non-zero stored value reads as true, while the setter only ever stores 2 for
			// true and 0 for false. A stored 1 would therefore still read true.
			return (this._p_help.Value != 0) ? true : false;
		}
		set
		{
			this._p_help.Value = ((!value) ? 0 : 2);
		}
	}

	public float hp_up
	{
		get
		{
			return this._hp_up.Value;
		}
		set
		{
			this._hp_up.Value = value;
		}
	}

	public daBattleSubjugation subjugation;

	public int preset_mana
	{
		get
		{
			return this._preset_mana != null ? this._preset_mana.Value : 0;
		}
		set
		{
			if (value == 0)
			{
				this._preset_mana = null;
			}
			else if (this._preset_mana != null)
			{
				this._preset_mana.Value = value;
			}
			else if (this._preset_mana == null)
			{
				this._preset_mana = new MemShuffle.ParamS_int(value);
			}
		}
	}

	public float limited_atk_rate
	{
		get
		{
			return (this._limited_atk_rate != null) ? this._limited_atk_rate.Value : 0f;
		}
		set
		{
			// The test is an exact float comparison. -0f equals 0f and releases the wrapper, but a
			// tiny value such as 0.0001f keeps one.
			if (value == 0f)
			{
				this._limited_atk_rate = null;
			}
			else if (this._limited_atk_rate != null)
			{
				this._limited_atk_rate.Value = value;
			}
			else if (this._limited_atk_rate == null)
			{
				this._limited_atk_rate = new MemShuffle.ParamS_float(value);
			}
		}
	}

	public float limited_hp_val
	{
		get
		{
			return (this._limited_hp_val != null) ? this._limited_hp_val.Value : 0f;
		}
		set
		{
			if (value == 0f)
			{
				this._limited_hp_val = null;
			}
			else if (this._limited_hp_val != null)
			{
				this._limited_hp_val.Value = value;
			}
			else if (this._limited_hp_val == null)
			{
				this._limited_hp_val = new MemShuffle.ParamS_float(value);
			}
		}
	}

	public float limited_spd_rate
	{
		get
		{
			return (this._limited_spd_rate != null) ? this._limited_spd_rate.Value : 0f;
		}
		set
		{
			if (value == 0f)
			{
				this._limited_spd_rate = null;
			}
			else if (this._limited_spd_rate != null)
			{
				this._limited_spd_rate.Value = value;
			}
			else if (this._limited_spd_rate == null)
			{
				this._limited_spd_rate = new MemShuffle.ParamS_float(value);
			}
		}
	}

	public float anger_strength
	{
		get
		{
			return (this._anger_strength != null) ? this._anger_strength.Value : 0f;
		}
		set
		{
			if (value == 0f)
			{
				this._anger_strength = null;
			}
			else if (this._anger_strength != null)
			{
				this._anger_strength.Value = value;
			}
			else if (this._anger_strength == null)
			{
				this._anger_strength = new MemShuffle.ParamS_float(value);
			}
		}
	}

	public int anger_preset_mana_num
	{
		get
		{
			return (this._anger_preset_mana_num != null) ? this._anger_preset_mana_num.Value : 0;
		}
		set
		{
			if (value == 0)
			{
				this._anger_preset_mana_num = null;
			}
			else if (this._anger_preset_mana_num != null)
			{
				this._anger_preset_mana_num.Value = value;
			}
			else if (this._anger_preset_mana_num == null)
			{
				this._anger_preset_mana_num = new MemShuffle.ParamS_int(value);
			}
		}
	}

	public float atk_down
	{
		get
		{
			return (this._atk_down != null) ? this._atk_down.Value : 0f;
		}
		set
		{
			if (value == 0f)
			{
				this._atk_down = null;
			}
			else if (this._atk_down != null)
			{
				this._atk_down.Value = value;
			}
			else if (this._atk_down == null)
			{
				this._atk_down = new MemShuffle.ParamS_float(value);
			}
		}
	}

	public float def_down
	{
		get
		{
			return (this._def_down != null) ? this._def_down.Value : 0f;
		}
		set
		{
			if (value == 0f)
			{
				this._def_down = null;
			}
			else if (this._def_down != null)
			{
				this._def_down.Value = value;
			}
			else if (this._def_down == null)
			{
				this._def_down = new MemShuffle.ParamS_float(value);
			}
		}
	}

	public float spd_down
	{
		get
		{
			return (this._spd_down != null) ? this._spd_down.Value : 0f;
		}
		set
		{
			if (value == 0f)
			{
				this._spd_down = null;
			}
			else if (this._spd_down != null)
			{
				this._spd_down.Value = value;
			}
			else if (this._spd_down == null)
			{
				this._spd_down = new MemShuffle.ParamS_float(value);
			}
		}
	}

	public float hp_down
	{
		get
		{
			return (this._hp_down != null) ? this._hp_down.Value : 0f;
		}
		set
		{
			if (value == 0f)
			{
				this._hp_down = null;
			}
			else if (this._hp_down != null)
			{
				this._hp_down.Value = value;
			}
			else if (this._hp_down == null)
			{
				this._hp_down = new MemShuffle.ParamS_float(value);
			}
		}
	}
	
	/// <summary>
	/// Starts at -1, not 0, and daBattleRule_J.boss_mana has the same default, so a rule copied
	/// without an explicit boss_mana still reads -1.
	/// </summary>
	private MemShuffle.ParamS_int _boss_mana = new MemShuffle.ParamS_int(-1);

	public int boss_mana
	{
		get
		{
			return this._boss_mana.Value;
		}
		set
		{
			this._boss_mana.Value = value;
		}
	}
}

public class daBattleConditions_J
{
	/**
	 * @brief Jsonデータをリストオブジェクトへ変換
	 *
	 * 	JsonデータをデシリアライズしてObjectにしているが、
	 * 	配列なのにListオブジェクトへ変換する必要があるので、
	 * 	最初にデシリアライズされたObjectから詰め替えている。
	 */
	public void ToObject(daBattleConditions obj) {
		// obj.val is reset to null before the early return, so a null or empty source never leaves
		// a stale array on a reused target.
		obj.category	= category;
		obj.val			= null;
		if ((val == null) || (val.Length < 1)) {
			return;
		}
		// List化
		obj.val = new MemShuffle.ParamS_int[this.val.Length];
		for (int i = 0; i < this.val.Length; i++) {
			obj.val[i] = new MemShuffle.ParamS_int(val[i]);
		}
	}

	public int[]	val;
	public string	category;
}

public class daBattleInforce_J
{
	/**
	 * @brief Jsonデータをリストオブジェクトへ変換
	 *
	 * 	JsonデータをデシリアライズしてObjectにしているが、
	 * 	配列なのにListオブジェクトへ変換する必要があるので、
	 * 	最初にデシリアライズされたObjectから詰め替えている。
	 */
	public void ToObject(daBattleInforce obj) {
		obj.attack		= attack;
		// Cleared first for the same reason as daBattleConditions_J: a null or empty source leaves
		// conditions null instead of leaving the old array in place.
		obj.conditions	= null;
		if ((this.conditions == null) || (this.conditions.Length < 1)) {
			return;
		}
		// List化
		obj.conditions = new daBattleConditions[conditions.Length];
		for (int i = 0; i < this.conditions.Length; i++) {
			// Each source entry must be non-null, because ToObject is called on it directly.
			daBattleConditions_J bc	= conditions[i];
			obj.conditions[i]		= new daBattleConditions();
			bc.ToObject(obj.conditions[i]);
		}
	}

	public float					attack;
	public daBattleConditions_J[]	conditions;
}

public class daBattleSubjugation_J {
	/**
	 * @brief Jsonデータをリストオブジェクトへ変換
	 * 
	 * 	JsonデータをデシリアライズしてObjectにしているが、
	 * 	配列なのにListオブジェクトへ変換する必要があるので、
	 * 	最初にデシリアライズされたObjectから詰め替えている。
	 */
	public void ToObject(daBattleSubjugation obj) {
		// Goes through the wave setter, so a wave of 0 leaves the target without a wrapper.
		obj.wave	= wave;
		obj.inforce	= null;
		if (this.inforce != null) {
			obj.inforce = new daBattleInforce();
			inforce.ToObject(obj.inforce);
		}
	}
	
	public daBattleInforce_J	inforce;
	public int					wave;
}

public class daBattleRule_J
{
	/**
	 * @brief Jsonデータをリストオブジェクトへ変換
	 * 
	 * 	JsonデータをデシリアライズしてObjectにしているが、
	 * 	配列なのにListオブジェクトへ変換する必要があるので、
	 * 	最初にデシリアライズされたObjectから詰め替えている。
	 */
	public void ToObject(daBattleRule obj)
	{
		// Assigning through the setters applies the zero-means-null rule to each optional value.
		// subjugation is nulled before the check so that a rule without one drops any earlier
		// object.
		obj.timelimit = this.timelimit;
		obj.atk_up = this.atk_up;
		obj.strength = this.strength;
		obj.p_help = this.p_help;
		obj.hp_up = this.hp_up;
		obj.subjugation = null;
		if (this.subjugation != null)
		{
			obj.subjugation = new daBattleSubjugation();
			this.subjugation.ToObject(obj.subjugation);
		}
		obj.preset_mana = this.preset_mana;
		obj.limited_atk_rate = this.limited_atk_rate;
		obj.limited_hp_val = this.limited_hp_val;
		obj.limited_spd_rate = this.limited_spd_rate;
		obj.anger_strength = this.anger_strength;
		obj.anger_preset_mana_num = this.anger_preset_mana_num;
		obj.atk_down = this.atk_down;
		obj.def_down = this.def_down;
		obj.spd_down = this.spd_down;
		obj.hp_down = this.hp_down;
		obj.boss_mana = this.boss_mana;
	}

	public int							timelimit;
	public float						atk_up;
	public float						strength;
	public bool							p_help;
	public float						hp_up;
	public daBattleSubjugation_J		subjugation;
	public int							preset_mana;
	public float						limited_atk_rate;
	public float						limited_hp_val;
	public float						limited_spd_rate;
	public float						anger_strength;
	public int							anger_preset_mana_num;
	public float						atk_down;
	public float						def_down;
	public float						spd_down;
	public float						hp_down;
	/// <summary>
	/// Defaults to -1 to match daBattleRule._boss_mana, so leaving the field unset copies -1 and
	/// not 0.
	/// </summary>
	public int							boss_mana = -1;
}

/// <summary>
/// Per-battle state: stage, backgrounds, drama, enemy sets, helper lists, earnings and rules, plus
/// the persisted record of when each helper was last used.
/// </summary>
public class daBattle {
	public int						stamina;				//< たたかうを開始した際のスタミナ
	public int						id;						//< たたかう画面より開始時に指定したstage_id
	public int						bg;						//< 戦闘に使用される背景のバージョン
	public int						bgm;					//< ボスエリア時に演出される背景位置（0～10）
	public daDrama					drama;					//< 戦闘に関する台詞演出
	public EnesetList[]				eneset;					//< 戦闘に作成される雑魚の敵グループ一覧
	public FriendInfo[]				helperMaster;			//< マスターのデータ。maxhpをあまり減らさないように1つのみ
	public FriendInfo[]				helper;					//< 戦闘に参加できる助っ人の友達一覧
	public FriendInfo				selectedHelper = null;	//< すれちがい機能で取得した助っ人
	public int						helperValidTime;		//< スレチガイ助っ人の有効時間
	public daBattleEarning			earning;
	public daBattleRule				rule;
	public int						partyIdx;				//< どのパーティを使用するか。初回バトル以外は0になる
	public int						tryCount;				//< リトライカウントより取得した値
	public int						waveMax;				//!< 全ウェーブ数
	public daBattleCondition		condition = null;		//< 絶対強者のバトルで使うメンバー状態
	public int						field_type = 0;			//< 戦場所リスト種別(これは使っていない。戦場所リストでは1~ AllDef.to_その他で0~)
	
	public bool						isChanceDirection;
	public bool						isRecord;				//! ゲッコロに使用：レコードを取得中
	public bool						isRecExceptDrama;		//! ゲッコロに使用：ドラマ不要
	public bool						isRecCommentary;		//! ゲッコロに使用：開始時コメント有り
	
	/// <summary>
	/// Set by start and returned by getBattleMode. Until start runs it holds the default value of
	/// BattleMode.
	/// </summary>
	private BattleMode				lastMode;
	/// <summary>
	/// Null until start replaces it with a new empty list at the beginning of each battle.
	/// </summary>
	public List<int>				treasureOwnerIndex;
	
	/// <summary>
	/// Maps a helper uid to the server time of its last use. It is never null after construction,
	/// because Load always assigns at least an empty dictionary.
	/// </summary>
	private Dictionary<int, int>	_HelperUseTime;
	
	/**
		@brief ゲッコロ用のパス
	*/
	public string					lastEnesetHash { get; set; }		//! 最後に使用したEnesetHash値
	public string					lastCharaSetHash { get; set; }		//! 最後に使用したCharaSetHash値
	public string					lastConditionHash { get; set; }		//! 最後に使用したConditionHash値

	/// <summary>
	/// Reset to 0 by start, so damage never carries over from one battle to the next.
	/// </summary>
	private MemShuffle.ParamS_int _raidDamage = new MemShuffle.ParamS_int(0);		//!< レイド戦与ダメージ
	public int raidDamage
	{
		get
		{
			return this._raidDamage.Value;
		}
		set
		{
			this._raidDamage.Value = value;
		}
	}

	// ゲッコロ用
	public MemShuffle.ParamS_int _BattleWave = new MemShuffle.ParamS_int( -1 );	//!< 戦闘開始時点のウェーブ数
	public MemShuffle.ParamS_int _BattleDS = new MemShuffle.ParamS_int( 0 );	//!< 戦闘時に消費したdivideSec
	
	// 超大目玉アタックボーナス
	
	public float raidAttackUp
	{
		get
		{
			// Returns rule.atk_up only when the super soul is in use and rule.atk_up exactly
			// equals the raid game-info atk_up, otherwise 1.0. Both at 1.5 give 1.5, while 1.5
			// against 2.0 gives 1.0. rule must be non-null whenever useSuperSoul is true.
			if (DataManager.raid.useSuperSoul)
			{
				if(DataManager.gameinfo.raid.atk_up == this.rule.atk_up)
					return this.rule.atk_up;
			}
			return 1.0f;
		}
	}

	//! スレチガイフレンド選出数
	private int	FriendUseMax	= 15;
	//! マスター、先生、生徒
	private int	OtherUseMax		= 5;
	
	// NOTE: [0]がtex_maps.bytearray[]のバージョンで[1]がbg_textureのバージョン
	private int[,]bgArray = new int[,]{{16,9},{17,1},{18,1},{19,1},{20,6},{21,4},{22,2},{23,1},{24,12},
		{25,9},{26,1},{27,2},{28,2},{29,8},{30,7},{31,6},{32,5},{33,13},{35,13},{36,12},{37,4},{39,3}};
	
	/// <summary>
	/// Load runs at construction so that _HelperUseTime exists before useHelper or updateHelperList
	/// touch it.
	/// </summary>
	public daBattle() {
		// 初期状態だとnullになる。秘伝の書より
		Load();
	}
	
	/// <summary>
	/// Serializes the uid-to-time map to JSON, gzip-compresses it and writes it to helper.data5 in
	/// the documents path. Load parses each key back with int.Parse. Any exception is logged and
	/// not rethrown, so useHelper carries on with its in-memory map either way.
	/// </summary>
	public void Save() {
		try{
			string data	= MiniJSON.Json.Serialize(_HelperUseTime);
			string path	= FileLoader.GetDocumentsPath() + "/helper.data5";
			byte[] b	= Ionic.Zlib.GZipStream.CompressString(data);
			NativePlugin.WriteBinary(path, b);

		} catch (System.Exception e) {
			DebugUtils.LogError ("daBattle.Save() Exception: " + e.ToString ());
		}
	}
	
	/// <summary>
	/// Always starts from an empty map. A missing file, an unreadable file, a decompression failure
	/// or JSON that is not an object all leave the map empty.
	/// </summary>
	private void Load() {
		string path				= FileLoader.GetDocumentsPath() + "/helper.data5";
		_HelperUseTime			= new Dictionary<int, int>();
		if(!System.IO.File.Exists(path))
			return;
		
		byte[] b				= NativePlugin.ReadBinary(path);
		if (b == null) {
			DebugUtils.LogError ("daBattle.Load() file load error. " + path);
			return;
		}
		
		string data				= null;
		try{
			data				= Ionic.Zlib.GZipStream.UncompressString(b);
			if(data==null) {
				DebugUtils.LogError ("daBattle.Load() error Ionic.Zlib.GZipStream.UncompressString(). " + path);
				return;
			}
		} catch (System.Exception e) {
			DebugUtils.LogError ("daBattle.Load()Exception: " + e.ToString ());
			return;
		}
		
		object obj				= MiniJSON.Json.Deserialize(data);
		Dictionary<string, object> dic
								= obj as Dictionary<string, object>;
		if (obj == null || dic == null) {
			DebugUtils.LogError ("daBattle.Load() data is null. data:" + obj + "dic:" + dic);
			return;
		}

		bool		err			= false;
		Exception	ex			= null;
		// All-or-nothing: the first null entry, non-integer value or overflow stops the loop, and
		// the err branch below throws away every entry added so far. For example,
		// {"12":"300","x":"5"} adds 12 and then fails on "x", leaving the map empty.
		foreach(KeyValuePair<string, object> item in dic) {
			if( (item.Key == null) || (item.Value == null) ) {
				DebugUtils.LogError ("daBattle.Load() value is null. item.Key:" + item.Key + " item.Value:" + item.Value);
				err				= true;
				break;
			}
			int				key;
			int				val;
			try {
				key				= int.Parse(item.Key);
				// The value is turned into text before parsing, so both a JSON integer and a
				// numeric string are accepted. A fractional number such as 1.5 raises
				// FormatException.
				val				= int.Parse(item.Value.ToString());
			} catch (FormatException fe) {
				ex				= fe;
				DebugUtils.LogError ("daBattle.Load() FormatExceptionl. item.Key:" + item.Key + " item.Value:" + item.Value.ToString());
				err				= true;
				break;
			} catch (OverflowException ove) {
				ex				= ove;
				err				= true;
				DebugUtils.LogError ("daBattle.Load() OverflowException. item.Key:" + item.Key + " item.Value:" + item.Value.ToString());
				break;
			}
			_HelperUseTime.Add(key, val);
		}
		
		if(err) {
			DebugUtils.LogError ("daBattle.Load() load error." + path);
			if(ex!=null)
				DebugUtils.LogError ("daBattle.Load() load error Exception. \"" + ex.ToString() + "\"");
			_HelperUseTime	= new Dictionary<int, int>();
		}
	}
	
	/// <summary>
	/// Clears the per-battle references and reloads use times from the file. Any removals
	/// updateHelperList made without a Save are lost by this reload.
	/// </summary>
	public void ClearProgress () {
		drama						= null;
		helper						= null;
		helperMaster				= null;
		eneset						= null;
		helperValidTime				= 0;
		isChanceDirection			= false;

		Load ();
	}
	
	//! 助っ人リストに表示される最低数
	public int HelperMinimum {
		// Constant 1, independent of how many helpers were actually selected.
		get { return 1; }
	}
	
	/// <summary>
	/// Records the current server time for uid, inserting or overwriting, and nulls helper so the
	/// list must be rebuilt by updateHelperList. Saves at once so the new time survives a restart.
	/// </summary>
	public void useHelper(int uid) {
		int time					= DataManager.getServerTime();
		if(_HelperUseTime.ContainsKey(uid)) {
			_HelperUseTime[uid]		= time;
			
		} else {
			_HelperUseTime.Add(uid, time);
		}
		helper						= null;		
		Save();
	}
	
	/**
	 * @brief 助っ人リスト表示対象データの再作成
	 *
	 * 		リストに表示すべき適切な数の助っ人を条件により選定する。<br />
	 * 		先生生徒は禁止期間を無視、且つ無条件にリスト表示対象。
	 */
	public void updateHelperList() {
		// Teachers and students go in first. Friends are then inserted at positions
		// 0..qFriendUse-1, ahead of them, and helperMaster picks are appended, although the final
		// sort decides the order shown.
		List<FriendInfo>	list		= new List<FriendInfo>();
		int					qFriendUse	= 0;
		int					qOtherUse	= 0;
		
		// 先生生徒はリトライ制限を無視して、先に入れとく
		if((DataManager.teacher != null) && (DataManager.teacher.data != null)) {
			FriendInfo		teacherInfo	= DataManager.teacher.data.teacherInfo;
			if(teacherInfo != null) {
				// 既にフレンドなら上手いことソートに任せて上で処理させればいいんじゃないかなと
				if((DataManager.user == null) || !DataManager.user.isFriend(teacherInfo.uid)) {
					list.Add(teacherInfo);
				}
			}

			if (DataManager.teacher.data.studentList != null)
			{
				for(int i = 0; i < DataManager.teacher.data.studentList.Length; i++) {
					FriendInfo	student	= DataManager.teacher.data.studentList[i];
					// 既にフレンドなら上手いことソートに任せて上で処理させればいいんじゃないかなと
					if((DataManager.user != null) && DataManager.user.isFriend(student.uid)) {
						continue;
					}
					list.Add(student);
				}
			}
		}

		// 名前だけFriend
		var	friends		= (FriendInfo[])DataManager.user.friendList.Clone();
		// シャッフル
		new System.Random().Shuffle(friends);
		//choice one by one
		foreach(var friend in friends)
		{
			DebugUtils.Assert(friend.isFriend, "フレンドフラグが立ってないっす…");
			// 起動日数が最終ログインから5日以上たってる
			if(DataManager.getServerTime() - friend.lasttime > DataManager.config.friend_last && !friend.IsTeacherStudent()) {
				continue;
			}
			// リサイクルタイムのチェック
			bool	bRecycle	= false;
			bool	bLastUse	= false;
			if(_HelperUseTime.ContainsKey(friend.uid)) {
				// bRecycle means the friend was used within friend_recycle, and bLastUse means the
				// friend has logged in since that use. Example: used at 1000, now 1500,
				// friend_recycle 3600 gives bRecycle true, but a lasttime of 1200 makes bLastUse
				// true, so the entry is removed and the friend is eligible again.
				bRecycle		= DataManager.getServerTime() - _HelperUseTime[friend.uid] < DataManager.config.friend_recycle;
				bLastUse		= _HelperUseTime[friend.uid] < friend.lasttime;
				
				if((!bRecycle || bLastUse)) {
					_HelperUseTime.Remove(friend.uid);
				}
			}
			
			// 助っ人リストへ
			if(((qFriendUse < FriendUseMax) && (!bRecycle || bLastUse)) || friend.IsTeacherStudent()) {
				list.Insert(qFriendUse, friend);
				qFriendUse++;
			}
		}
		
		// 名前だけhelperMaster
		var	helperMasters		= (FriendInfo[])DataManager.battle.helperMaster.Clone();
		// シャッフル
		new System.Random().Shuffle(helperMasters);
		// フレンドは既に済んでいて、OtherUseMaxの合計になる様にここで計算
		bool				bFirst				= true;
		// フレンド以外から助っ人を選択
		// helperが空になってしまったら、禁止期間を完全に無視して、最初からhelperMastersを使用して助っ人を作成する
		do{
			// NOTE: 規定数になったら強制終了
			foreach(var helperMaster in helperMasters) {
				// こいつらは許可する度数を増やすやつらではないので問答無用でbreakです
				if(qOtherUse >= OtherUseMax) {
					// OtherUseMax (5) caps non-friend picks and is checked before anything else,
					// so extra masters are skipped without touching their use times.
					break;
				}
				// フレンド登録されてるならダメでーす。
				if(DataManager.user.isFriend(helperMaster.uid))
					continue;
				// 自分自身は除外
				if(helperMaster.uid == DataManager.session.uid)
					continue;
				
				// リサイクルタイムのチェック
				bool	bRecycle	= false;
				// The recycle check runs only on the first pass. On the retry bFirst is false,
				// bRecycle stays false, and every master who is neither a friend nor the session
				// user qualifies.
				if(bFirst && _HelperUseTime.ContainsKey(helperMaster.uid)) {
					bRecycle	= DataManager.getServerTime() - _HelperUseTime[helperMaster.uid] < DataManager.config.helper_recycle;
					
					if(!bRecycle) {
						_HelperUseTime.Remove(helperMaster.uid);
					}
				}
				// 数が規定内ならば追加
				if((qOtherUse < OtherUseMax) && !bRecycle) {
					list.Add(helperMaster);
					qOtherUse++;
				}
			}
			
			// フレンドリスト＋助っ人リストの合計が少ない場合は１から再計算
			if(0 == (qFriendUse + qOtherUse)) {
				if(!bFirst) {
					break;
				}
				
				foreach(var helperMaster in helperMasters) {
					if(_HelperUseTime.ContainsKey(helperMaster.uid) && (!DataManager.user.isFriend(helperMaster.uid))) {
						_HelperUseTime.Remove(helperMaster.uid);
					}
				}
				// リサイクルタイムのチェックが毎回走るの止めるためのフラフラ
				bFirst	= false;
			}
		} while((qFriendUse + qOtherUse) == 0);
		
		// Helpers with an enabled ability come first, and inside each group the most recent login
		// comes first. For lasttime 500 (a) and 800 (b) the result is 300, so b precedes a.
		// List.Sort is not stable, so exact ties have no guaranteed order.
		list.Sort(delegate(FriendInfo a, FriendInfo b) {
			// 能力を持っている友人があればその友人を先行させる。
			if(a.IsEnableAbility () && !b.IsEnableAbility ()) {
				return -1;
				
				
			} else if(!a.IsEnableAbility () && b.IsEnableAbility ()) {
				return 1;
				
			} else {
				return b.lasttime - a.lasttime;
			}
		});
		
		
		// Replaces helper outright. Use-time removals made above stay in memory only, since no
		// Save is called here.
		helper	= list.ToArray();
	}
	
	/// <summary>
	/// Call before each battle: it records the mode for getBattleMode, zeroes raidDamage and gives
	/// treasureOwnerIndex a new empty list.
	/// </summary>
	public void start (BattleMode mode) {
		lastMode = mode;
		raidDamage = 0;
		
		treasureOwnerIndex = new List<int>();
	}
	
	
	public int timeLimit {
		// -1 means no limit. It is returned when rule is null or timelimit is 0 or negative, so a
		// timelimit of 0 yields -1.
		get { return (rule != null && rule.timelimit > 0) ? rule.timelimit : -1; }
	}
	
	public BattleMode getBattleMode () { return lastMode; }
	
	public bool hasDrama {
		get { return this.drama != null && drama.isExecutable(); }
	}
	
	public bool hasOpeningDrama {
		// Requires hasDrama plus a non-null charaList and opening. hasEndingDrama applies the same
		// test to ending.
		get { return hasDrama && this.drama.charaList != null && drama.opening != null; }
	}
	
	public bool hasEndingDrama {
		get { return hasDrama && this.drama.charaList != null && drama.ending != null; }
	}
	
	//! ゲッコロ用
	public bool hasDramaForRecord {
		// Uses isExecutableForRecord and, unlike hasOpeningDrama, does not check charaList.
		get { return this.drama != null && drama.isExecutableForRecord(); }
	}
	
	//! ゲッコロ用
	//! ゲッコロでは背景を使わないので、ドラマのBG設定だけ拾って設定している
	public void setBackgroundByDramaBG(int bgID) {
		// NOTE: BGが-1の場合のみ設定、該当なしならBG10設定
		if(-1 != bg)
			return;
		// Acts only while bg is still -1. It looks for bgID in the first column and copies the
		// second column, so bgID 24 sets bg to 12, while an id missing from the table, such as 34,
		// falls through to bg 10.
		int				len	= bgArray.GetLength(0);
		for(int i=0; i<len; i++) {
			if(bgID == bgArray[i, 0]) {
				bg			= bgArray[i, 1];
				return;
			}
		}
		bg = 10;
	}
}
