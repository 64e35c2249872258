public enum ATTACK_FLAG
{
	/// <summary>
	/// Values run in declaration order from 0 up to IGNORENOTPUSH (42). Inserting or reordering
	/// members changes any stored or compared value. There is no count member here.
	/// </summary>
	MULTIHIT = 0,	// 多段攻撃
	FIRE,			// 炎攻撃
	ICE,			// 氷攻撃
	PARALYSIS,		// 麻痺攻撃
	DOWN,			// 攻撃をするとダウン
	FREEZE,			// 攻撃をすると凍りモードを治すことが出来る
	POISON,			// 毒攻撃
	SLOW,			// 繊維にすると速度を遅くできる
	INVISIBLE,		// 攻撃するとステルスモードを解除できる
	MOTION,			// 攻撃をするとモーションを変える
	ISMAGIC,		// 攻撃が魔法 
	BONE,			// 骨折攻撃
	BLIND,			// 目つぶし攻撃
	SILENT,			// 沈黙攻撃
	CURSE,			// 呪い攻撃
	CRACKUP,		// クラックアップ攻撃
	CANCEL,			// 攻撃直後に主を乗り換え可能
	GUARD_BREAK,	// 攻撃がガードを崩す(ガード不能ではない)
	MINIMUM,		// 最低攻撃力を5にする
	MAXIMUM,		// 最高攻撃力を5にする
	SHOT_THROUGH,	// 多段弾
	SHIELD_BREAK,	// シールドを壊す確率を上げる
	WEAPON_SWORD,	// 片手剣
	WEAPON_AXE,		// 片手斧
	WEAPON_MACE,	// 両手鈍器
	WEAPON_BOW,		// 両手弓
	WEAPON_EVIL,	// 魔銃
	WEAPON_HOLY,	// 聖典
	WEAPON_FIST,	// 格闘
	WEAPON_GUN,		// 片手銃
	WEAPON_RIFLE,	// 両手銃
	GUARDABLE,		// ガード可能
	HEAL_REVERSE,	// 回復逆転
	HEAL_CUT,		// 回復効果を減少
	NOT_FALTER,		// ひるまない
	OVER_HEAL,		// 超過回復
	ISBULLET,		// 実態のある弾
	IGNOREWALL,		// 壁を無視
	ISPOISON,		// 毒攻撃
	ISAIRSTRIKE,	// 空襲攻撃
	ISREFLECTION_BULLET,	//はね返しの弾
	ISCRACKUP,		//astarColliderでクラックアップするアタック
	IGNORENOTPUSH,	//押し返すオブジェクトをすり抜ける
}
