/*
 * Holds one skill's data record and sorts the skill into filter categories. The record covers id,
 * name, text key, ability type, ten float and two int parameters, two long flag words, a sub array
 * and six strings, each kept inside a MemShuffle.ParamS_* holder. The optional fields (text,
 * param5–param9, iParam0–iParam1, str0–str5) keep a null holder while they sit at their default,
 * and their getters turn null back into 0 or an empty string. CalcSkillFilterType passes this
 * instance to analyzeSkillFilterType, which switches on ability, tests chosen parameters with the
 * IsEnableParam_* predicates and sets bits through setSkillFilterType. Setters never touch the
 * category bits, so CalcSkillFilterType must run again after ability or parameters change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class skillParameter
{
	/// <summary>
	/// Each value is a bit index into the category BitArray. kMax counts the real members (10) and
	/// serves as the BitArray length and the loop bound, so a new category must go before kMax and
	/// needs a label at the same position in SkillFilterTypeName.
	/// </summary>
	public enum eSkillFilterType
	{
		Mana = 0,		//マナ系
		AttackFar,		//遠距離系
		Heal,			//回復系
		BossSP,			//対ボス系
		BackUp,			//バックアップ
		Status,			//状態異常系
		Stage,			//地形戦闘系
		GoldUp,			//ゴールドＵＰ
		ExpUp,			//経験値ＵＰ
		TreasureUp,		//宝箱ＵＰ
		
		kMax,
	}
	/// <summary>
	/// Position i holds the display label for eSkillFilterType value i. The ten entries line up
	/// with kMax, and GetKizunaFilterIndexNameList reads the array by that index.
	/// </summary>
	public static readonly string[] SkillFilterTypeName = new string[]
	{
		"マナ系",
		"遠距離系",
		"回復系",
		"対ボス系",
		"バックアップ",
		"状態異常系",
		"地形戦闘系",
		"ゴールドＵＰ",
		"経験値ＵＰ",
		"宝箱ＵＰ",
	};
	
	/// <summary>
	/// Has no initializer, so it stays null until the text setter receives a non-empty value.
	/// </summary>
	MemShuffle.ParamS_string	 _text;

	/// <summary>
	/// These always-present holders start at their defaults, which lets their getters read Value
	/// without null checks.
	/// </summary>
	MemShuffle.ParamS_int		_skillid		= new MemShuffle.ParamS_int(0);
	MemShuffle.ParamS_string	_name			= new MemShuffle.ParamS_string(string.Empty);
	MemShuffle.ParamS_int		_ability		= new MemShuffle.ParamS_int(0);
	
	MemShuffle.ParamS_float		_param0			= new MemShuffle.ParamS_float(0.0f);
	MemShuffle.ParamS_float		_param1			= new MemShuffle.ParamS_float(0.0f);
	MemShuffle.ParamS_float		_param2			= new MemShuffle.ParamS_float(0.0f);
	MemShuffle.ParamS_float		_param3			= new MemShuffle.ParamS_float(0.0f);
	MemShuffle.ParamS_float		_param4			= new MemShuffle.ParamS_float(0.0f);

	/// <summary>
	/// The holders for param5–param9 stay null until a nonzero value is assigned, and their getters
	/// report 0.0f while null.
	/// </summary>
	MemShuffle.ParamS_float		_param5;
	MemShuffle.ParamS_float		_param6;
	MemShuffle.ParamS_float		_param7;
	MemShuffle.ParamS_float		_param8;
	MemShuffle.ParamS_float		_param9;
	
	MemShuffle.ParamS_int		_iParam0;
	MemShuffle.ParamS_int		_iParam1;
	
	/// <summary>
	/// Holds bit fields. Analysis tests them as a whole (nonzero) and by single bit through
	/// Constants.GetAttackFlag.
	/// </summary>
	MemShuffle.ParamS_long		_flag			= new MemShuffle.ParamS_long (0);
	MemShuffle.ParamS_long		_flag1			= new MemShuffle.ParamS_long (0);

	/// <summary>
	/// Starts null and is only filled through the sub setter.
	/// </summary>
	MemShuffle.ParamS_int[]		_sub;

	// 効果対象マリオネット文字列化
	MemShuffle.ParamS_string	_str0;
	MemShuffle.ParamS_string	_str1;
	MemShuffle.ParamS_string	_str2;
	MemShuffle.ParamS_string	_str3;
	MemShuffle.ParamS_string	_str4;
	MemShuffle.ParamS_string	_str5;

	/// <summary>
	/// Starts with kMax false bits. CalcSkillFilterType replaces it with a new array rather than
	/// changing this one, so a reference taken earlier from skillTypeFlag keeps the old bits.
	/// </summary>
	BitArray					_skillTypeFlag		= new BitArray((int)eSkillFilterType.kMax);

	/// <summary>
	/// スキルID
	/// </summary>
	public int						skillid {
		get { return _skillid.Value; }
		set { _skillid.Value = value; }
		}
	
	/// <summary>
	/// 名前
	/// </summary>
	public string					name {
		get { return _name.Value; }
		set { _name.Value = value; }
		}
	
	/// <summary>
	/// 説明文データベースID
	/// </summary>
	public string					text {
		// A null holder reads as string.Empty, so callers never get null back from text.
		get { return (_text != null) ? _text.Value : string.Empty; }
		set {
			// Null and "" both drop the holder instead of storing an empty string. Reading
			// afterwards gives "" either way.
			if (value == null || value.Length == 0)
				{
				_text = null;
				}
			else if (_text != null)
				{
				// An existing holder is reused and only its value changes.
				_text.Value = value;
				}
			else if (_text == null)
				{
				_text = new MemShuffle.ParamS_string(value);
				}
			}
		}
	
	/// <summary>
	/// スキルのタイプ(ABILITY_TYPE)
	/// </summary>
	public ABILITY_TYPE				ability {
		// Stored as int and cast back. An int that no ABILITY_TYPE member defines still comes back
		// and falls to the default branch of the analysis switch.
		get { return (ABILITY_TYPE)_ability.Value; }
		set { _ability.Value = (int)value; }
		}
	
	/// <summary>
	/// パラメータ0
	/// </summary>
	public float					param0 {
		get { return _param0.Value; }
		set { _param0.Value = value; }
		}
	/// <summary>
	/// パラメータ1
	/// </summary>
	public float					param1 {
		get { return _param1.Value; }
		set { _param1.Value = value; }
		}
	/// <summary>
	/// パラメータ2
	/// </summary>
	public float					param2 {
		get { return _param2.Value; }
		set { _param2.Value = value; }
		}
	/// <summary>
	/// パラメータ3
	/// </summary>
	public float					param3 {
		get { return _param3.Value; }
		set { _param3.Value = value; }
		}
	/// <summary>
	/// パラメータ4
	/// </summary>
	public float					param4 {
		get { return _param4.Value; }
		set { _param4.Value = value; }
		}
	
	/// <summary>
	/// パラメータ5
	/// </summary>
	public float					param5 {
		get { return (_param5 != null) ? _param5.Value : 0.0f; }
		set {
			// Exactly 0.0f drops the holder, and the getter reports 0.0f for a null holder, so
			// reads look the same either way. Example: param5 = 2.5f creates a holder, and param5
			// = 0f then nulls it. Because -0.0f == 0.0f, negative zero also clears it, while NaN
			// never equals 0.0f and so gets a holder.
			if (value == 0.0f)
				{
				_param5 = null;
				}
			else if (_param5 != null)
				{
				_param5.Value = value;
				}
			else if (_param5 == null)
				{
				_param5 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	
	/// <summary>
	/// パラメータ6
	/// </summary>
	public float					param6 {
		// Same drop-on-zero scheme as param5. The analysis reads param6 in the ManaLot case as a
		// stage value.
		get { return (_param6 != null) ? _param6.Value : 0.0f; }
		set {
			if (value == 0.0f)
				{
				_param6 = null;
				}
			else if (_param6 != null)
				{
				_param6.Value = value;
				}
			else if (_param6 == null)
				{
				_param6 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	
	/// <summary>
	/// パラメータ7
	/// </summary>
	public float					param7 {
		get { return (_param7 != null) ? _param7.Value : 0.0f; }
		set {
			if (value == 0.0f)
				{
				_param7 = null;
				}
			else if (_param7 != null)
				{
				_param7.Value = value;
				}
			else if (_param7 == null)
				{
				_param7 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	
	/// <summary>
	/// パラメータ8
	/// </summary>
	public float					param8 {
		get { return (_param8 != null) ? _param8.Value : 0.0f; }
		set {
			if (value == 0.0f)
				{
				_param8 = null;
				}
			else if (_param8 != null)
				{
				_param8.Value = value;
				}
			else if (_param8 == null)
				{
				_param8 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	
	/// <summary>
	/// パラメータ9
	/// </summary>
	public float					param9 {
		get { return (_param9 != null) ? _param9.Value : 0.0f; }
		set {
			if (value == 0.0f)
				{
				_param9 = null;
				}
			else if (_param9 != null)
				{
				_param9.Value = value;
				}
			else if (_param9 == null)
				{
				_param9 = new MemShuffle.ParamS_float(value);
				}
			}
		}
	
	/// <summary>
	/// パラメータ10
	/// </summary>
	public int						iParam0 {
		// Integer form of the same scheme: assigning 0 drops the holder and the getter then
		// returns 0.
		get { return (_iParam0 != null) ? _iParam0.Value : 0; }
		set {
			if (value == 0)
				{
				_iParam0 = null;
				}
			else if (_iParam0 != null)
				{
				_iParam0.Value = value;
				}
			else if (_iParam0 == null)
				{
				_iParam0 = new MemShuffle.ParamS_int(value);
				}
			}
		}
	
	/// <summary>
	/// パラメータ11
	/// </summary>
	public int						iParam1 {
		get { return (_iParam1 != null) ? _iParam1.Value : 0; }
		set {
			if (value == 0)
				{
				_iParam1 = null;
				}
			else if (_iParam1 != null)
				{
				_iParam1.Value = value;
				}
			else if (_iParam1 == null)
				{
				_iParam1 = new MemShuffle.ParamS_int(value);
				}
			}
		}
	
	/// <summary>
	/// 属性フラグ
	/// </summary>
	public long						flag {
		// Always backed by a holder, unlike the optional parameters. Zero means no bits set, which
		// IsEnableParam_AttackFlag reports as disabled.
		get { return _flag.Value; }
		set { _flag.Value = value; }
		}
	
	/// <summary>
	/// 属性フラグ
	/// </summary>
	public long						flag1 {
		get { return _flag1.Value; }
		set { _flag1.Value = value; }
		}

	/// <summary>
	/// スキルのサブフラグ
	/// </summary>
	public MemShuffle.ParamS_int[]	sub {
		// Hands out the array itself, so callers who change its elements change this record's
		// data.
		get { return _sub; }
		set { _sub = value; }
		}

	// カンマ区切りIDをそのまま文字列で保管します
	/// <summary>
	/// 効果対象のキャラクターID(カンマ区切り文字列)
	/// </summary>
	public string			str0 {
		// A missing holder reads as an empty string, so splitting the comma-separated list never
		// has to deal with null.
		get { return (_str0 != null) ? _str0.Value : string.Empty; }
		set {
			// Null and "" both clear the holder, in the same way as the text property.
			if (value == null || value.Length == 0)
				{
				_str0 = null;
				}
			else if (_str0 != null)
				{
				_str0.Value = value;
				}
			else if (_str0 == null)
				{
				_str0 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	/// <summary>
	/// 効果対象のロールフラグ(カンマ区切り文字列)
	/// </summary>
	public string			str1 {
		get { return (_str1 != null) ? _str1.Value : string.Empty; }
		set {
			if (value == null || value.Length == 0)
				{
				_str1 = null;
				}
			else if (_str1 != null)
				{
				_str1.Value = value;
				}
			else if (_str1 == null)
				{
				_str1 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	/// <summary>
	/// 効果対象の属性フラグ(カンマ区切り文字列)
	/// </summary>
	public string			str2 {
		get { return (_str2 != null) ? _str2.Value : string.Empty; }
		set {
			if (value == null || value.Length == 0)
				{
				_str2 = null;
				}
			else if (_str2 != null)
				{
				_str2.Value = value;
				}
			else if (_str2 == null)
				{
				_str2 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	/// <summary>
	/// 効果対象のレアリティフラグ(カンマ区切り文字列)
	/// </summary>
	public string			str3 {
		get { return (_str3 != null) ? _str3.Value : string.Empty; }
		set {
			if (value == null || value.Length == 0)
				{
				_str3 = null;
				}
			else if (_str3 != null)
				{
				_str3.Value = value;
				}
			else if (_str3 == null)
				{
				_str3 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	/// <summary>
	/// 効果対象のマナ色フラグ(カンマ区切り文字列)
	/// </summary>
	public string			str4 {
		get { return (_str4 != null) ? _str4.Value : string.Empty; }
		set {
			if (value == null || value.Length == 0)
				{
				_str4 = null;
				}
			else if (_str4 != null)
				{
				_str4.Value = value;
				}
			else if (_str4 == null)
				{
				_str4 = new MemShuffle.ParamS_string(value);
				}
			}
		}
	
	/// <summary>
	/// 効果対象のキャラクターレベル
	/// </summary>
	public string			str5 {
		// Same null-or-empty scheme as str0 through str4, although the value here is a level and
		// not a comma-separated list.
		get { return (_str5 != null) ? _str5.Value : string.Empty; }
		set {
			if (value == null || value.Length == 0)
				{
				_str5 = null;
				}
			else if (_str5 != null)
				{
				_str5.Value = value;
				}
			else if (_str5 == null)
				{
				_str5 = new MemShuffle.ParamS_string(value);
				}
			}
		}

	public BitArray skillTypeFlag
	{
		// Returns the live BitArray, so bits changed through it change this record until the next
		// CalcSkillFilterType call.
		get { return _skillTypeFlag; }
		private set {}
	}
	
	/// <summary>
	/// Builds a new dictionary on each call, mapping indexes 0 to kMax-1 onto their labels. The
	/// length guard skips any index that has no label, so a shorter name array gives fewer entries
	/// instead of an IndexOutOfRangeException. With the current ten enum values and ten labels, the
	/// keys run from 0 to 9.
	/// </summary>
	public static Dictionary<int, string> GetKizunaFilterIndexNameList()
	{
		Dictionary<int, string> ret = new Dictionary<int, string>();
		
		for(int i = 0; i < (int)eSkillFilterType.kMax; i++)
		{
			if(SkillFilterTypeName != null && i < SkillFilterTypeName.Length)
			{
				ret.Add(i,SkillFilterTypeName[i]);
			}
		}
		return ret;
	}
	
	/// <summary>
	/// True when the value lies farther than Mathf.Epsilon from zero in either direction. Example:
	/// 0 gives false, while 0.5 and -0.5 both give true.
	/// </summary>
	public static bool	IsEnableParam_NotZero(float param)	{ return Mathf.Abs(param) > Mathf.Epsilon; }
	/// <summary>
	/// Only values within Epsilon of 1.0 count as disabled. Example: 1.0 gives false, while 1.2 or
	/// 0.8 gives true.
	/// </summary>
	public static bool	IsEnableParam_NotOne(float param)	{ return Mathf.Abs(param - 1.0f) > Mathf.Epsilon; }
	/// <summary>
	/// True when any bit of the long is set.
	/// </summary>
	public static bool	IsEnableParam_AttackFlag(long param){ return param != (long)0; }
	/// <summary>
	/// The cast to int truncates toward zero before the comparison. Example: 0.9 becomes 0 (false),
	/// 1.7 becomes 1 (true), and -1.5 becomes -1 (false).
	/// </summary>
	public static bool	IsEnableParam_ManaNum(float param)	{ return (int)param > 0; }
	/// <summary>
	/// Also truncates, but accepts any nonzero result. Example: -1.5 becomes -1 (true) and 0.5
	/// becomes 0 (false).
	/// </summary>
	public static bool	IsEnableParam_BackGround(float param)	{ return (int)param != 0; }
	/// <summary>
	/// Requires a strictly positive value, so negative amounts count as disabled.
	/// IsEnableParam_PushPow, IsEnableParam_Gold, IsEnableParam_Exp and IsEnableParam_Treasure use
	/// the same test.
	/// </summary>
	public static bool	IsEnableParam_Heal(float param)		{ return param > Mathf.Epsilon; }
	public static bool	IsEnableParam_HealRate(float param)	{ return Mathf.Abs(param - 1.0f) > Mathf.Epsilon; }
	public static bool	IsEnableParam_HealSpd(float param)	{ return Mathf.Abs(param - 1.0f) > Mathf.Epsilon; }
	public static bool	IsEnableParam_PushPow(float param)	{ return param > Mathf.Epsilon; }
	public static bool	IsEnableParam_Gold(float param)		{ return param > Mathf.Epsilon; }
	public static bool	IsEnableParam_Exp(float param)		{ return param > Mathf.Epsilon; }
	public static bool	IsEnableParam_Treasure(float param)	{ return param > Mathf.Epsilon; }
	/// <summary>
	/// True for zero, for negatives and for any value below Epsilon.
	/// </summary>
	public static bool	IsEnableParam_RemoveScrap(float param) { return param < Mathf.Epsilon; }
	/// <summary>
	/// Same test as IsEnableParam_NotOne: a value counts only when it is away from 1.0.
	/// </summary>
	public static bool	IsEnableParam_AbiAtk(float param)	{ return Mathf.Abs(param - 1.0f) > Mathf.Epsilon; }
	public static bool	IsEnableParam_AbiMove(float param)	{ return Mathf.Abs(param - 1.0f) > Mathf.Epsilon; }
	public static bool	IsEnableParam_AbiDef(float param)	{ return Mathf.Abs(param - 1.0f) > Mathf.Epsilon; }
	public static bool	IsEnableParam_AbiCri(float param)	{ return 0.0f > Mathf.Epsilon; }
	
	/// <summary>
	/// Recomputes the categories from the fields as they are now and swaps in a new array, which
	/// drops any bit set earlier.
	/// </summary>
	public void CalcSkillFilterType()
	{
		analyzeSkillFilterType(out _skillTypeFlag, this);
	}

	/// <summary>
	/// Static, so it can classify any instance into a variable the caller supplies. It always
	/// starts from a new all-false array and only ever sets bits, so the result depends on the
	/// current fields alone. A null param throws a NullReferenceException when ability is read.
	/// </summary>
	public static void analyzeSkillFilterType(out BitArray skillTypeFlag, skillParameter param)
	{
		skillTypeFlag = new BitArray((int)eSkillFilterType.kMax);

//--------------

		switch (param.ability) {
		// A case that only breaks, such as this one, leaves every category bit false.
		case ABILITY_TYPE.LowHP:		// 低HP時スキル
			break;

		case ABILITY_TYPE.FullHP:		// 満タン状態スキル
			break;

		case ABILITY_TYPE.BossBattle:	// ボスバトルスキル
			// BossSP is set when param1, param2 or param3 differs from 1.0. Heal is tested on its
			// own from param4, so both bits can end up set. Example: param1 = 1.2 with param4 = 0
			// sets BossSP only.
			if (IsEnableParam_AbiAtk(param.param1) ||
				IsEnableParam_AbiMove(param.param2) ||
				IsEnableParam_AbiDef(param.param3) ||
				IsEnableParam_AbiCri(param.param6) ) {
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.BossSP); }
			if( IsEnableParam_Heal(param.param4)) {			// 与ダメージ回復
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Heal); }
			break;

		case ABILITY_TYPE.WaveUp:		// WAVE数が増える
			break;

		case ABILITY_TYPE.TargetCID:	// 指定キャラ
			break;

		case ABILITY_TYPE.TargetCategory:	// 指定カテゴリ
			break;
			
		case ABILITY_TYPE.TargetStage:	// 指定ステージ
			// Nothing is set unless param0 truncates to a nonzero int. After that, Stage needs
			// param1, param2, param3 or param4 to differ from 1.0. Example: param0 = 3 with param1
			// through param4 all at 1.0 sets no bit.
			if( IsEnableParam_BackGround(param.param0)) {		// background
				if (IsEnableParam_AbiAtk(param.param1) ||
					IsEnableParam_AbiMove(param.param2) ||
					IsEnableParam_AbiDef(param.param3)||
					IsEnableParam_NotOne(param.param4)) {
					setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Stage); }
				}
			break;

		case ABILITY_TYPE.Always:		// 常時発動
			break;

		case ABILITY_TYPE.Bullet:		// 弾追加
			// Either a nonzero param1 or a nonzero param2 alone gives AttackFar. A nonzero flag
			// then adds AttackFar when the MULTIHIT bit is present, and Status when it is not.
			if (IsEnableParam_NotZero(param.param1) || IsEnableParam_NotZero(param.param2)){		// 追加WAVE数+通常時間が存在する
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.AttackFar); }
			if (IsEnableParam_AttackFlag(param.flag)) {
				if (Constants.GetAttackFlag(param.flag,ATTACK_FLAG.MULTIHIT) ) {	// 範囲攻撃フラグがあって
					setSkillFilterType(ref skillTypeFlag, eSkillFilterType.AttackFar); }
				else {
					setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Status); }
				}
			break;

		case ABILITY_TYPE.CriticalFlag:	// 弱点属性攻撃						[param0]...倍率(1.0:100%で)
			// param0 has to exceed Epsilon before anything is checked. After that, a nonzero flag
			// or a positive param1 sets Status.
			if (param.param0 > Mathf.Epsilon) {
				if ( IsEnableParam_AttackFlag(param.flag) || IsEnableParam_PushPow(param.param1) ) {
					setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Status); }
				}
			break;

		case ABILITY_TYPE.ExtraFlag:	// 追加属性								[param0]...追加するフラグの倍率(1.0:100%で)強弱の度合.
			// Uses the same param0 gate as CriticalFlag, but only a nonzero flag leads to Status.
			if (param.param0 > Mathf.Epsilon) {
				if (IsEnableParam_AttackFlag(param.flag) ) {						// ステータス異常属性
					setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Status); }
				}
			break;

		case ABILITY_TYPE.ExtraGuard:	// 属性有効化
			// Unlike the two cases above, there is no param0 gate: any nonzero flag sets Status.
			if (IsEnableParam_AttackFlag(param.flag) ) {						// ステータス異常属性
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Status); }
			break;

		case ABILITY_TYPE.Fire:			// コメットスキル
			break;

		case ABILITY_TYPE.Ice:			// アイスバレットスキル
			break;

		case ABILITY_TYPE.Resist:		// 耐性									[param0]...攻撃力耐性		[param1]...移動力耐性		[param2]...防御力耐性
			//				[param3]...範囲外通常時毎秒回復量(0～1で殻毎秒何％か指定)
			//				[param4]...範囲外戦闘中毎秒回復量(0～1で殻毎秒何％か指定)
			//				[param5]...範囲
			break;

		case ABILITY_TYPE.WaveHeal:		// Wave中回復
			if( IsEnableParam_Heal(param.param0)) {	// 追加回復量
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Heal); }
			break;

		case ABILITY_TYPE.Heal:
			// Only a positive param0 marks the skill as Heal. Zero or a negative amount leaves the
			// bits clear.
			if( IsEnableParam_Heal(param.param0)) {
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Heal); }
			break;

		case ABILITY_TYPE.Backup:		// ヘルプ
			// BackUp is set when param1, param2 or param3 differs from 1.0.
			if (IsEnableParam_AbiAtk(param.param1) || IsEnableParam_AbiAtk(param.param2) || IsEnableParam_AbiAtk(param.param3) || IsEnableParam_AbiCri(param.param4) ) {
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.BackUp); }
			break;

		// This label has no statements of its own, so StrengthHealer shares the ChangeFormHeal
		// test below.
		case ABILITY_TYPE.StrengthHealer:// 回復強化

		// Heal is set if any one of these holds: param0 differs from 3.5, param1 or param2 differs
		// from 1.0, param3, param4 or param5 truncates to a nonzero int, or flag is nonzero.
		// Example: param0 = 3.5, param1 = param2 = 1.0, param3 through param5 all 0.4 and flag 0
		// sets nothing, because 0.4 truncates to 0.
		case ABILITY_TYPE.ChangeFormHeal:
			// Heal強化があるだけでフィルタリングの対象にしてしまう
			if( Mathf.Abs(param.param0 - 3.5f) > Mathf.Epsilon ||
				IsEnableParam_HealRate( param.param1 ) ||
				IsEnableParam_HealSpd( param.param2 ) ||
				(int)param.param3 != 0 ||	// param3 : 回復対象ファクターフラグ
				(int)param.param4 != 0 ||	// param4 : 自分以外
				(int)param.param5 != 0 ||	// param5 : 効果リソースの指定
				IsEnableParam_AttackFlag(param.flag) ) {
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Heal);
				}

			break;

		case ABILITY_TYPE.StrengthJob:	// 兵種編制
			break;

		case ABILITY_TYPE.StealHP:		// HP吸収
			// A positive value in any of param0, param1 or param2 is enough for Heal.
			if (param.param0 > Mathf.Epsilon || param.param1 > Mathf.Epsilon || param.param2 > Mathf.Epsilon) {
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Heal); }
			break;

		case ABILITY_TYPE.KillUp:		// 撃破報酬上昇
			break;

		case ABILITY_TYPE.Counter:		// カウンター						[param0]...飛距離
			break;

		// Only param2 and param5 are examined here. Either one being positive sets Heal.
		case ABILITY_TYPE.Revenge:
			//param	145	MIRROR_DAMAGE	反撃ダメージ	表示タイミングのみ処理なし	-	20~ {37}
			//param	138	AUTO_HEAL	オート回復	特定ダメージを受けたときに対象にへ回復	-	15
			if( IsEnableParam_Heal(param.param2) || IsEnableParam_Heal(param.param5) ) {
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Heal); }
			break;

		case ABILITY_TYPE.HighGuard:	// 高防御
			break;

		case ABILITY_TYPE.ManaGet:		// マナ獲得
			// Mana needs param0 to truncate to at least 1. The second test needs both param2 ≥ 1
			// after truncation and a nonzero truncated param3, and then sets both Mana and Stage.
			// Example: param0 = 0, param2 = 2, param3 = 0 sets nothing.
			if(IsEnableParam_ManaNum(param.param0))	{// マナ色(1R,2B,4G)
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Mana); }
			if(IsEnableParam_ManaNum(param.param2) && IsEnableParam_BackGround(param.param3))	{// Wave内マナ獲得数 Waveステージ
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Mana);
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Stage);
				}
			break;

		case ABILITY_TYPE.ManaLot:
			// These tests compare against 0.0f, not Epsilon. Stage additionally needs param2 or
			// param3 to be positive and at least one of param4, param5 or param6 to truncate to a
			// nonzero int. Example: param2 = 1 with param4 = 0.5 and param5 = param6 = 0 sets no
			// Stage bit.
			if ( param.param0 > 0.0f || param.param1 > 0.0f ) {				// 当たりハズレorいずれかの攻撃友情属性成立による色
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Mana); }
			if ( param.param2 > 0.0f || param.param3 > 0.0f ) {
				if ( IsEnableParam_BackGround( param.param4 ) ||
					IsEnableParam_BackGround( param.param5 ) ||
					IsEnableParam_BackGround( param.param6 ) ) {					// 必要ステージ
					setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Mana);
					setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Stage);
					}
				}
			break;

		case ABILITY_TYPE.ManaHunter:	// 特定カテゴリ属性攻撃時　他Wave分追加攻撃
			break;

		case ABILITY_TYPE.ExtraChainRate:// Chainループ率増加						[param0]...増加量	[param1]...チェインループ元
			break;

		case ABILITY_TYPE.WaveHealAll:	// Wave中回復
			// WaveHealAll here and WaveHealOne below use the same positive-param0 test as the Heal
			// case.
			if( IsEnableParam_Heal(param.param0)) {			// hp
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Heal); }
			break;

		case ABILITY_TYPE.WaveHealOne:	// Wave中単体指定回復
			if( IsEnableParam_Heal(param.param0)) {			// hp
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Heal); }
			break;

		case ABILITY_TYPE.FlagKiller:	// 弱点属性攻撃
			// flag must be nonzero, and then param1 or param3 must differ from 1.0 for Status.
			if ( IsEnableParam_AttackFlag(param.flag) ) {
				if (IsEnableParam_AbiAtk(param.param1) || IsEnableParam_AbiDef(param.param3) ) {
					setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Status); }
				}
			break;

		case ABILITY_TYPE.HighCritical:	// 高クリティカル率						[param0]...ステータスアップ率
			break;

		case ABILITY_TYPE.FlagUp:		// 属性UP
			// flag must be nonzero, and then a param1, param2, param3 or param4 that differs from
			// 1.0 sets Status.
			if (IsEnableParam_AttackFlag(param.flag) ) {
				if (IsEnableParam_AbiAtk(param.param1) ||
					IsEnableParam_AbiMove(param.param2) ||
					IsEnableParam_AbiDef(param.param3) ||
					IsEnableParam_HealRate(param.param4) ||
					IsEnableParam_AbiCri(param.param6) ) {
					setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Status); }
				}
			break;

		case ABILITY_TYPE.PartyUp:		// パーティ上昇
			break;

		case ABILITY_TYPE.HighHP:		// 高ＨＰ
			break;

		// A positive param0, param1 or param2 gives AttackFar. A positive param3 together with a
		// nonzero flag adds both AttackFar and Status.
		case ABILITY_TYPE.InFighter:	// 戦闘員								[param0]...範囲系攻撃時のみ範囲以降の敵に与えるダメージを上げる(パワー、Move、Def)
																			// [param3]...友情属性攻撃
			if (param.param0 > 0.0f || param.param1 > 0.0f || param.param2 > 0.0f) {		// パワー、Move、Def
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.AttackFar); }
			if (param.param3 > 0.0f && IsEnableParam_AttackFlag(param.flag)) {			// 追加属性
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.AttackFar);
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Status);
				}
			break;

		case ABILITY_TYPE.ArtsFlag:		// 友情属性攻撃
			break;

		case ABILITY_TYPE.LowStatus:	// 低ステータス確率増加
			// Example: param0 = 1.0 sets nothing, while 0.8 or 1.3 sets Status.
			if ( IsEnableParam_NotOne(param.param0) ) {					// 確立増加値
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Status); }
			break;

		case ABILITY_TYPE.LowPush:		// 低強制移動確率付与
			// Any nonzero param0 counts, negative values included.
			if ( IsEnableParam_NotZero(param.param0)) {					// 確立増加量
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Status); }
			break;

		case ABILITY_TYPE.ResistWeakRate:	// 指定属性無効割合					[param0]...割合
			break;

		case ABILITY_TYPE.Invisible:	// 透明化								[param0]...効果時間(wave数)		[param1]...指定wave時間		[param2]...低強制移動フラグ(値は正のときON)	[param3]...それ以外の通常回復しない
			break;

		case ABILITY_TYPE.TargetEneset:	// 属性判定依存Wave数追加
			break;

		case ABILITY_TYPE.TargetRaidID:	// RAID戦闘員
			break;

		case ABILITY_TYPE.ArtsHealFlag:	// 友情属性の回復								[param0]...Wave完了時回復量 [param1]...割
			break;

		case ABILITY_TYPE.Concentration:// フィールド補正上昇
			break;

		case ABILITY_TYPE.UnionJob:		// 連合兵種								[param0]...兵種Job定数化
			break;

		case ABILITY_TYPE.ReflectionBullet://	反射攻撃弾							[param0]...反射時間
			break;

		case ABILITY_TYPE.Division:		// ユニット分裂							[param0]...分裂させる数
			break;

		case ABILITY_TYPE.Mutate:		// 突然変異バレットスキル
			break;

		case ABILITY_TYPE.CriticalRate:	// 弱点属性発動率上昇					[param0]...発動率増加量
			break;

		case ABILITY_TYPE.FastAttack:	// 発動ペースアップ						[param0]...スピードアップ量
			break;

		case ABILITY_TYPE.SpCostdown:	// 特技コストダウン						[param0]...コストダウン量
			break;

		case ABILITY_TYPE.SuperArmor:	// スーパーアーマー						[param0]...発動確率
			break;

		case ABILITY_TYPE.BugManaAttack:// 特定カテゴリ属性攻撃				[param0]...倍率		[param1]...必要カテゴリ		[param2]...同属性係数
			break;

		case ABILITY_TYPE.Position:		// ポジション攻撃時追加攻撃				[param0]...ポジションに従う
			break;

		case ABILITY_TYPE.HitNormal:	// 通常時攻撃時追加攻撃					[param0]...戦闘中以外
			break;

		case ABILITY_TYPE.Guts:			// ダメージを受けたとき追加攻撃			[param0]...パワーアップ発動確率
			break;

		case ABILITY_TYPE.HitNormalPlus:// 通常時WAVE以外時攻撃時追加攻撃		[param0]...戦闘中以外	[param1]...WAVE		[param2]...WAVE以外
			break;

		case ABILITY_TYPE.DeadPlus:		// 移動制限  移動不能時攻撃時追加攻撃	[param0]...移動不能中
			break;

		case ABILITY_TYPE.Shortcut:		// バレットスキル経由系
			break;

		case ABILITY_TYPE.ManaAttack:	// 特定属性攻撃時　F追加攻撃			[param0]...割合増加量	[param1]...G割
			break;

		case ABILITY_TYPE.FlagDefense:	// 属性時強化　						[param0]...パワー増加量1	[param1]...移動割	[param2]...防御割	[param3]...パワー増加量2
			break;

		case ABILITY_TYPE.WaveSupport:	// オートバレット支援					[param0]...担当Wave数
			break;

		case ABILITY_TYPE.WaveSupportAll:// オートバレットパーティ支援				[param0]...担当Wave数
			break;

		case ABILITY_TYPE.GuardUp:		// 特定属性攻撃されたとき1回強化
			break;

		case ABILITY_TYPE.HeroOne:		// 強制配置
			break;

		case ABILITY_TYPE.Hunt:			// ３種の神器攻撃時Wave数追加
			break;

		case ABILITY_TYPE.CharaCount:	// 同属性共闘時強化
			break;

		case ABILITY_TYPE.AutoMotion:		// ファンネル複数化とファンネルの回収かそのまま見方にする(ファンネル固有効果
			break;

		case ABILITY_TYPE.KillUpPlus:		// 同属性2体上回復でその分撃破報酬UP
			break;

		case ABILITY_TYPE.RengeHealer:		// ファンネルの強化速度
			break;

		case ABILITY_TYPE.AttackMutate:		// 弾追加強化
			break;

		case ABILITY_TYPE.MutateAutoskill:	// 弾追加強化
			break;

		case ABILITY_TYPE.StrengthWeapon:	// 装備時強化(攻撃と防衛)
			break;

		case ABILITY_TYPE.StrengthHome:		// 本拠地配置
			break;

		case ABILITY_TYPE.StateCount:		// BE数強化
			break;

		case ABILITY_TYPE.StateCountHeal:	// 状態異常を受けているキャラ分で最後の回復
			break;

		case ABILITY_TYPE.FlagAdvance:		// CIDを指定して撃破報酬UP
			break;

		case ABILITY_TYPE.HoldMana:			// コアマナ数
			break;


		case ABILITY_TYPE.ManaPower:		// 付加属性強化
			break;

		case ABILITY_TYPE.WaveHealTarget:	// 移動後対象回復
			break;

		case ABILITY_TYPE.FlagAdvancePlus:	// 同系統ブーストで弱点属性付与
			break;

		case ABILITY_TYPE.RaidIDPlus:		// 特定RAIDIDで撃破報酬UP
			break;

		case ABILITY_TYPE.ChargeAttack:		// 耐久値消費攻撃
			break;

		case ABILITY_TYPE.MultiMana:		// マルチマナ配置
			break;

		case ABILITY_TYPE.ManaArtsFlag:		// 特定友情属性攻撃
			break;

		case ABILITY_TYPE.ManaArtsHealFlag:		// 特定友情属性回復
			break;

		case ABILITY_TYPE.DropMana:		// コアマナドロップ数増加
			break;

		case ABILITY_TYPE.ExtraResourse:	// リソースに付加属性
			break;

		case ABILITY_TYPE.ManaSpend:		// マナ消費数減少
			break;

		case ABILITY_TYPE.ChainCostCut:		// Chainコスト削減
			break;

		case ABILITY_TYPE.AutoMotionEnemyCount:	// 撤退時に同Wave内にき
			break;

		case ABILITY_TYPE.AutoMotionFieldJob:	// 指定兵種がいるWave数分撤退ダメージ減少
			break;


		case ABILITY_TYPE.AddScrap:				// Wave全員にスクラップ付与
			// The truncated int is tested here. Example: 0.9 sets nothing, while -2 sets Mana.
			if ((int)param.param0 != 0)	{
				setSkillFilterType(ref skillTypeFlag, eSkillFilterType.Mana); }
			break;

		case ABILITY_TYPE.ManaCountUp:			// コアマナドロップ数増加（複数になる？）
			break;


		case ABILITY_TYPE.WaveScrapConvert:		// 敵行動で発生するスクラップをコアマナにする(２回で３色目も
			break;

		case ABILITY_TYPE.WaveShield:			// WAVE終了時被ダメージ減少
			break;

		case ABILITY_TYPE.PowerDrain:			// 友情属性で他Wave跨ぎ攻撃
			break;

		case ABILITY_TYPE.ManaHealer:			// 装備回復削減Wave全体時
			break;


		case ABILITY_TYPE.WealPoint:			// 攻撃を受けたキャラが少ない程ＵＰ
			break;

		case ABILITY_TYPE.AddSuperSkill:		// ゲージ全快
			break;


		case ABILITY_TYPE.SuperSkillFull:		// 必殺技強化
			break;

		case ABILITY_TYPE.AddFunnel:			// ファンネル追加
			break;

		case ABILITY_TYPE.ChangeFormUp:			// 変形時高揚状態
			break;

		case ABILITY_TYPE.SuperSkillSupport:	// SP関連で使い物にならいものに対する待機ペナルティー

			break;

		case ABILITY_TYPE.SuperSkillFull2:		// 特定カードのＳＰスキルを他のカードに使う
			break;

		case ABILITY_TYPE.TargetStageAll:		// Wave配置の場所にかかわらず効果発動
			break;


		case ABILITY_TYPE.ManaSlotUp:			// コアマナの数が増える
			break;

		case ABILITY_TYPE.WaveManaGet:			// Wave開始時マナ獲得
			break;

		case ABILITY_TYPE.ChainManaGet:			// Chain開始時マナ獲得
			break;

		case ABILITY_TYPE.DeadPlusCID:			// 移動不可時生存時の条件指定
			break;

		case ABILITY_TYPE.MoveUp:				// 悔しいキャラ
			break;

		case ABILITY_TYPE.BackupHeal:			// HPリセット
			break;

		case ABILITY_TYPE.ChangeFormUp2:		// 変形時2回
			break;

		case ABILITY_TYPE.StopUp:				// Wave停止強化
			break;

		case ABILITY_TYPE.StrengthJob2:			// 兵種編制2
			break;

		case ABILITY_TYPE.AddSound:				// 召喚時ペットの悲鳴
			break;


		case ABILITY_TYPE.Gold:					// 抽出条件:報酬
			// Set whatever the parameters hold, and the same goes for the Treasure and Experience
			// cases below. The ability type alone decides the category.
			setSkillFilterType(ref skillTypeFlag, eSkillFilterType.GoldUp);
			break;

		case ABILITY_TYPE.Treasure:				// 抽出条件:報酬
			setSkillFilterType(ref skillTypeFlag, eSkillFilterType.TreasureUp);
			break;

		case ABILITY_TYPE.Experience:			// 抽出条件:報酬
			setSkillFilterType(ref skillTypeFlag, eSkillFilterType.ExpUp);
			break;

		case ABILITY_TYPE.WalkPoint:			// カード売却時獲得PT
			break;

		case ABILITY_TYPE.EventPointUp:			// E祭ポイント強化
			break;

		case ABILITY_TYPE.ToubatsuID:			// 討伐ポイント
			break;

		case ABILITY_TYPE.UzuID:				// 待機時ダメージを受けると強化
			break;

		// Ability values without a case, including ints that no member defines, leave the array
		// all false.
		default:
			break;
		}
	}
//--------------
	private static void setSkillFilterType(ref BitArray skillTypeFlag, eSkillFilterType t) {
		// Sets one bit and never clears any, so bits build up over the course of one analysis. An
		// index of kMax or above would make BitArray.Set throw an ArgumentOutOfRangeException.
		skillTypeFlag.Set((int)t,true);
	}
}
