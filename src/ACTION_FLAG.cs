public enum ACTION_FLAG
{
	/// <summary>
	/// Values follow declaration order from 0, so inserting a member shifts every later value.
	/// </summary>
	HITSTOP = 0,	//ｶｸｶｸﾝ
	DEFPHYSICS,		//物理攻撃を90%軽減
	DEFMAGIC,		//魔法攻撃を90%軽減
	KNOCKBACK,		//ﾉｯｸﾊﾞｯｸしよう 
	WARRIOR,		//ﾋﾞｬﾘﾝﾋﾞｬﾘﾝ(ﾊｽﾞしいスキルを覚えている時)
	MULTIHITGURD,	//連続攻撃の時、2回目以降ガードされたらダメージが1/4
	SKILLREPEAT,	//ｽｷﾙを2回発動させない 基本これをつけておけば大丈夫
	SHORTSHOT,		//近い敵を対象にし飛ばない
	NOTBONE,		//骨折状態にしない
	NORMALSHADOW,	//影を出すやつ
	BREAKINWALL,
	BREAKOUTWALL,
	NOBERSERK,		//暴走しない
	NOTPUSH,		//押し出されない
	BOSSSHOOT,		//弾を撃つやつ
	NOTCOPY,		//ミラーされない
	NOTASHADOW,	//分身されない
	
	/// <summary>
	/// MAX is 17, the count of the flags above it, so new flags go before it.
	/// </summary>
	MAX,			//とりあえずここに配置
}
