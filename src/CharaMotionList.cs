using UnityEngine;
using AppJson = MiniJSON;

/// <summary>
/// 戦闘時のキャラクター操作リスト
/// </summary>
public class CharaMotionList
{
	/// <summary>
	/// Key looked up by daCharaMotion.Get; the first entry with a matching id wins.
	/// </summary>
	public int		_motionID;
	public string	_charaType;		// キャラタイプ：キャラの識別用に使用
	public string	_boneType;		// 骨格の種類
	/// <summary>
	/// The string fields hold animation names for each battle state; the Warn variants are used
	/// below a HP threshold.
	/// </summary>
	public string	_wait;			// プレイ中のパターン その1
	public string	_waitWarn;		// プレイ中のパターン その2 残りHPが一定以下の場合
	public string	_walk;			// プレイ中のパターン その1
	public string	_walkWarn;		// プレイ中のパターン その2 残りHPが一定以下の場合
	public string	_atk;			// 攻撃アニメ
	public string	_atk2;			// 攻撃アニメ
	public string	_shot;			// 遠距離 射撃アニメ
	public string	_shot2;			// 遠距離 射撃アニメ
	public string	_guard;			// ガードアニメ
	public string	_stun;			// スタン
	public string	_collision;		// 接触吹き飛び
	public string	_dmg_s;			// ダメージ 小
	public string	_dmg_l;			// ダメージ 大
	public string	_death;			// 死んだ時
	public string	_win;			// 勝った時
	/// <summary>
	/// Defaults to empty rather than null when the data leaves it out.
	/// </summary>
	public string	_appear			= string.Empty;		// 出現エフェクト
}

// 戦闘時のキャラクター管理用モーションデータ
public class daCharaMotion
{
	private CharaMotionList[] charaMotion;

	/// <summary>
	/// Order sets the numeric values, so new members go before MAX to keep existing values.
	/// </summary>
	public enum CHARA_TYPE
	{
		WARRIOR = 0,			// 前衛剣士
		ARCHER,					// 中衛弓
		MAGICIAN,				// 後衛魔術師
		HEALER,					// 回復薬
		ENE_WARRIOR,			// 敵剣士
		ENE_ARCHER,				// 敵弓
		ENE_MAGICIAN,			// 敵魔術師
		ENE_HEALER,				// 敵回復薬)
		ENE_BOSS_WARRIOR,		// 敵BOSS剣士
		ENE_BOSS_WOLF,			// 敵BOSS狼
		ENE_human,				// 村人
		ENE_golem,				// ゴーレム

		// 味方雑魚用
		HumanFighter,			// /ファイター
		HumanArcher,			// /アーチャー
		HumanWizard,			// /ウィザード
		HumanShield,			// /シールダー
		HumanSpear,				// /スピアマン
		HumanFighterHeavy,		// /重戦士	
		HumanMagicKnight,		// /魔法戦士
		HumanHealer,			// /ヒーラー
		HumanArcher2,			// /アーチャー(違う武器)
		HumanShield2,			// /シールダー(違う武器)
		HumanSpear2,			// /スピアマン(違う武器)
		HumanFighterHeavy2,		// /重戦士(違う武器)	
		HumanMagicKnight2,		// /魔法戦士(違う武器)	
		HumanHealer2,			// /ヒーラー(違う武器)
		HumanShield3,			// /シールダー(違う武器2)
		
		// スキルクエスト用モンスターＣＨＡＲＡ_ＴＹＰＥ追加
		Born,					// /ボーン		
        Ghost,					// /ゴースト	
        Gobｌin,   				// /ゴブリン	
        Vimpire,   				// /ヴァンパイア
		
		//スキルクエスト追加モンスター用CHARA_TYPE
		BornAx,
		BornBow,
		BornMage,
		BornShield,
		GoblinBow,
		GoblinMage,
		GoblinShield,
		PrinShooter,
		Dragon,
		GolemHand,
		GolemWeapon,
		Dorodoro,				// ドロドロ
		Ojiro,					// オジロ

		MAX,
	}
	
	// 初期化
	public daCharaMotion()
	{
	}
	
	// CharaＭｏｔｉｏｎデータ初期化
	public void ToObject( object data )
	{
		charaMotion = AppJson.Json.ToObjectArray2< CharaMotionList >( data );
	}

	// CharaMotionリストから指定IDのモーション取得
	public CharaMotionList Get( int motionID )
	{
		// Throws when ToObject has not run or the parsed array is null.
		foreach( CharaMotionList data in charaMotion ) {
			if( data._motionID == motionID ) {
				return data;
			}
		}

		return null;
	}
}
