/*
 * Runs one character's special-attack (skill) behavior in battle. CheckEntry decides each frame
 * whether a skill starts; for enemies it counts down an auto-skill timer and compares accumulated
 * damage against a threshold, then forces a skill request. StartSkill either takes a boss pattern
 * from bhExAttack.think_attack or falls back to the character's own atvSkillID. Execute then runs
 * an optional charge phase and dispatches through ExecSkill to a bhSkillUtil instance, which
 * updates the shared _bAttack, _bAttackReq and _bEndReq flags by reference. finishTask and
 * nextPattern advance or end a pattern, reset the auto-trigger flags and grant extra-resource
 * power-ups; static helpers collect card abilities and place wall objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------
// 特殊攻撃業
//--------------------------------------------------------------
public class bhSkill : baseBehavior
{
	// コンストラクタ
	public bhSkill(CharaBehavior chr) : base(chr)
	{
		// Marks this behavior as the skill mode for the base class.
		this.mode = eBehaviorMode.Skill;

		// The counters are zeroed before the timer is drawn below, because getAutoSkillTime reads
		// _nSkillNum_time. With it at zero, the first interval uses firstautoSkill when that value
		// is positive.
		this._nSkillNum = 0;
		this._nSkillNum_time = 0;
		this._nSkillNum_damage = 0;
		this._skillTime = getAutoSkillTime ();

		// パターンリストを取得
		BattleParam battleParam = this._chara._param;
		// Each boss pattern builds its skill list once, here, so that StartSkill, Execute and
		// nextPattern can index getListBattleBossSkill by _execSkillIndex later on.
		List<BattleParam.BossPatternCtrl> listPattern = battleParam.getListPattern ();
		for( int i = 0; i < listPattern.Count; i++ )
		{
			// パターンを取得
			BattleBossPattern pattern = listPattern [i]._pattern;
			// パターンスキルリストを作成
			pattern.makeListBattleBossSkill ();
		}

		// Neither auto trigger has fired yet. CheckEntry sets these flags when the timer or the
		// damage count forces a skill, and StartSkill reads them to decide which per-trigger
		// counter to increase.
		this._bSkillAutoTime = false;
		this._bSkillDamageAutoTime = false;
	}
	
	public override void ClearBaseBehavior()
	{
		// Releases the target list and the effect object before the base cleanup runs.
		this._targetList = null;

		this._effectGameObj = null;

		base.ClearBaseBehavior();
	}

	/// <summary>
	/// Picks the next auto-skill interval. Until a timed skill has fired, a positive firstautoSkill
	/// is used; otherwise autoSkill is used. Example: firstautoSkill 3 and autoSkill 10 give 3
	/// seconds first, then 10 after each timed start. With firstautoSkill 0 the interval is 10 from
	/// the start.
	/// </summary>
	private float getAutoSkillTime()
	{
		float rC = 0.0f;
		if ( this._nSkillNum_time > 0 ){
			rC = this._chara._param.autoSkill;
		}else{
			rC = this._chara._param.firstautoSkill;
			if ( rC <= 0.0f ){
				rC = this._chara._param.autoSkill;
			}
		}
		return rC;
	}

	/// <summary>
	/// Picks the damage threshold the same way (first-use value if positive and unused, otherwise
	/// damageautoSkill), then scales it by EnesetRate and truncates toward zero. Example:
	/// damageautoSkill 200 and rate 1.5 give 300; a threshold of 5 with rate 0.1 truncates to 0,
	/// which CheckEntry treats as disabled.
	/// </summary>
	private int getAutoSkillDamage()
	{
		int rC = 0;
		if ( this._nSkillNum_damage > 0 ){
			rC = this._chara._param.damageautoSkill;
		}else{
			rC = this._chara._param.firstdamageautoSkill;
			if ( rC <= 0 ){
				rC = this._chara._param.damageautoSkill;
			}
		}
		rC = (int)(rC * this._chara._param.EnesetRate );
		return rC;
	}

	// 必殺技を自動発動するかのフラグ
	private bool isEnemySkill()
	{
		// Auto-skill counts as on when either trigger is enabled. CheckEntry re-reads the two
		// triggers separately, so both can fire in the same frame.
		bool rC = isEnemySkill_time() || isEnemySkill_damage();
		return rC;
	}

	private bool isEnemySkill_time()
	{
		// The first-use interval only counts while no timed skill has fired; after that only
		// autoSkill decides. Example: firstautoSkill 5 and autoSkill 0 allow exactly one timed
		// skill, then this returns false.
		bool rC = ( this._nSkillNum_time == 0 && this._chara._param.firstautoSkill > 0.0f ) ||
			this._chara._param.autoSkill > 0.0f;
		return rC;
	}

	private bool isEnemySkill_damage()
	{
		// Same rule as the time trigger, using the integer damage settings: the first-use
		// threshold counts only until one damage-triggered skill has started.
		bool rC = ( this._nSkillNum_damage == 0 && this._chara._param.firstdamageautoSkill > 0 ) || 
			this._chara._param.damageautoSkill > 0;
		return rC;
	}

	public override void continueReset()
	{
		// Drops any running pattern, so the next StartSkill chooses a fresh one and resets the
		// step index to zero.
		this._execPattern = null;
	}

	// エントリー条件
	public override bool CheckEntry()
	{
		// A parachuting character never starts or continues a skill.
		if ( this._chara.isParachuting() ){
			return false;
		}

		// パターン実行中
		if ( this._execPattern != null )
		{
			// 実行強制終了チェック
			bool nextpattern = bhExAttack.checkBossPatternorceEnd(this._execPattern, this._chara);
			if ( nextpattern == true )
			{
				// 強制終了
				this._execPattern = null;

				this._chara.isSkillAction = false;
			}

			// まだ実行が可能な場合
			if ( this._execPattern != null ){
				// A pattern that survives waits for its next step until battle time reaches the
				// character's _actionTime, which StartSkill feeds from the step's atkspeed.
				// Returning here also skips the enemy auto-trigger logic for the frame. Once the
				// time is reached, control falls to the entry check at the end, and StartSkill
				// runs the next step.
				if ( this._battleManager.GetBattleTime() < this._chara._actionTime ){
					return false;
				}
			}

		}

		// Only enemies with no running pattern auto-trigger; a continuing pattern goes straight to
		// the entry check at the end of this method.
		BattleParam bparam = this._chara._param;

		// 敵は常に必殺技を行う
		if ( this._chara._type == eCharaType.ENEMY && 
		     isEnemySkill() &&
		     (this._execPattern == null) ){

			CharaStatus status = this._chara._charaStatus;

			// 沈黙
			if( status.isSilent() )
			{
				// A silenced enemy returns before the entry check. Its timers are not reduced
				// while silenced, and an already pending _skillRequest stays pending.
				return false;
			}
			// 変身待機中にオンリーフォームスキルの場合はブロック.
			if (status.isChangedForm &&
			    bparam.IsOnlyChangeFormSkill()) {
				// While the status reports a changed form and the parameters restrict skills to
				// the changed form, the enemy neither auto-triggers nor starts a skill this frame.
				return false;
			}

			// Both triggers are read once here. Each branch below tests them independently, so a
			// timer expiry and a damage threshold reached in the same frame still lead to one
			// request.
			bool flagSkillTime = isEnemySkill_time ();
			bool flagSkillDamge = isEnemySkill_damage ();

			SKILL_TYPE skillsID = bparam.atvSkillID;

			// The three branches differ only in how the timer fires. Attack skills pause the
			// countdown during a battle pause and also need the Wait state. Summons also need room
			// for more enemies. Other skills fire as soon as the timer runs out.
			if( Constants.isSkillAttackForEnemy(skillsID) )
			{
				// 攻撃スキルの場合
				bool isAttackSkill = false;
				
				if( flagSkillTime )
				{
					// ポーズ中以外に、時間を減らす
					if ( !BattleManager.Get().IsPause() ){
						// Only this branch freezes the countdown while the battle is paused.
						this._skillTime -= BattleManager.GetDeltaTime();
					}

					
					bool chckAttcak = true;
					
					// The timer may go below zero and stays there until skillStartInit redraws it,
					// so the skill fires on the first frame the character is in the Wait state.
					// Example: timer 0.05 and delta 0.1 give -0.05; if the character is busy, the
					// request is retried every frame.
					if( this._skillTime <= 0.0f &&
					   this._chara.GetState() == eCharaState.Wait &&
					   chckAttcak )
					{
						isAttackSkill = true;

						this._bSkillAutoTime = true;
					}
				}

				// 時間がきていないので、残りのパターンをチェック.
				if (flagSkillDamge) {
					// The damage trigger fires when damageAutoCount reaches the scaled threshold.
					// The count is then reset to zero, not reduced by the threshold. Example:
					// threshold 300 and count 340 fire once and leave 0, so the extra 40 is
					// dropped.
					int skillCount = getAutoSkillDamage ();
					if (skillCount > 0) {
						int nowCount = bparam.damageAutoCount;
						if (nowCount >= skillCount) {
							isAttackSkill = true;

							this._bSkillDamageAutoTime = true;

							bparam.damageAutoCount = 0;
						}
					}
				}

				if( isAttackSkill )
				{
					// 強制発動
					this._chara.RequestSkill( 1.0f, false );
				}
			}
			else if( skillsID == SKILL_TYPE.SUMMON )
			{
				// 召喚は、10体以上いる場合、自動で呼び出し必殺を発動しない
				bool isSummonSkill = false;
				
				if( flagSkillTime )
				{
					// Unlike the attack branch, this countdown keeps running during a pause.
					this._skillTime -= BattleManager.GetDeltaTime();
					
					if( this._skillTime <= 0.0f &&
					    this._battleManager.GetMemberCount( eCharaType.ENEMY, false, false, true, false ) <= 9 )
					{
						isSummonSkill = true;

						this._bSkillAutoTime = true;
					}
				}

				// 時間がきていないので、残りのパターンをチェック.
				if (flagSkillDamge) {
					int skillCount = getAutoSkillDamage ();
					if (skillCount > 0) {
						int nowCount = bparam.damageAutoCount;
						if (nowCount >= skillCount) {
							isSummonSkill = true;

							this._bSkillDamageAutoTime = true;

							bparam.damageAutoCount = 0;
						}
					}
				}

				if( isSummonSkill )
				{
					// 強制発動
					this._chara.RequestSkill( 1.0f, false );
				}
			}
			else
			{
				// その他のスキル
				bool isOtherSkill = false;
				
				if( flagSkillTime )
				{
					this._skillTime -= BattleManager.GetDeltaTime();
					
					// Other skill types fire as soon as the timer reaches zero, with no state or
					// pause check.
					if( this._skillTime <= 0.0f )
					{
						isOtherSkill = true;

						this._bSkillAutoTime = true;
					}
				}

				// 時間がきていないので、残りのパターンをチェック.
				if (flagSkillDamge) {
					int skillCount = getAutoSkillDamage ();
					if (skillCount > 0) {
						int nowCount = bparam.damageAutoCount;
						if (nowCount >= skillCount) {
							isOtherSkill = true;

							this._bSkillDamageAutoTime = true;

							bparam.damageAutoCount = 0;
						}
					}
				}

				if( isOtherSkill )
				{
					// 強制発動
					this._chara.RequestSkill( 1.0f, false );
				}
			}
		}
		
		// A skill starts either from a pending request (player input or a forced request above) or
		// because a pattern still has steps left.
		if( this._chara._skillRequest ||
		    this._execPattern != null )
		{
			// 必殺技の特殊効果
			if( this._chara._skillRequest )
			{
				// The skill's special ability effect runs only for a fresh request, not when a
				// pattern simply continues to its next step.
				this._chara.execSkill_ability();
			}

			// The request is cleared before StartSkill, so the same request cannot start a second
			// skill in a later frame.
			this._chara._skillRequest = false;
			StartSkill();
			return true;
		}

		return false;
	}

	// スキル開始時の初期化
	private void skillStartInit()
	{
		// スキルタイム取り直し
		if ( this._chara._type == eCharaType.ENEMY ){
			// Enemies draw a new interval at every skill start. StartSkill raises _nSkillNum_time
			// before this runs, so after the first timed skill the interval switches from
			// firstautoSkill to autoSkill.
			this._skillTime = getAutoSkillTime();
		}

		// The per-skill flags start cleared. The Exec_ methods and bhSkillUtil update them by
		// reference while the skill runs, and _bSeHit lets each hit sound play only once per
		// start.
		this._bAttack = false;
		this._bAttackReq = false;
		this._bEndReq = false;
		this._bSeHit = false;

		// The target list is emptied for every start, so targets from a previous skill do not
		// carry over.
		this._targetList.Clear();

		this._inner_finishFlag = false;

		this._chara.SuperArmorDamage = 0;

		// Set at every start. finishTask leaves it set only while a pattern still has steps.
		this._chara.isSkillAction = true;

		// Both charge timers are zeroed here. The callers set _fSkillAccumulateAllTime after
		// calling this, and Execute calls this again when a charge completes, so the zeroed total
		// ends the charge branch on the next frame.
		this._fSkillAccumulatePassTime = 0.0f;
		this._fSkillAccumulateAllTime = 0.0f;
	}
	
	// 必殺技開始
	private void StartSkill()
	{
		// A new pattern or skill is chosen only when none is running. Otherwise the current
		// pattern continues at _execSkillIndex.
		if( this._execPattern == null )
		{
			// 決められた行動パターンからスキル考え
			this._execSkillIndex = 0;
			// A null result means no pattern applies, and the character's own atvSkillID is used
			// instead.
			this._execPattern = bhExAttack.think_attack( this._chara._param, false, false, true, false );
			
			if( this._execPattern == null )
			{
				// 旧指定方式
				this._nSkillNum++;

				// 時間必殺発動.
				if ( this._bSkillAutoTime ){
					this._nSkillNum_time++;
				}

				// ダメージ発動
				if ( this._bSkillDamageAutoTime ){
					this._nSkillNum_damage++;
				}
				
				normal_StartSkill();

				// ミッション
				if ( this._chara._type == eCharaType.PLAYER ){
					// Mission progress is reported only for player characters: the legacy path
					// reports the skill, and the pattern path reports the pattern.
					this._battleManager.Mission_execSkill( this._chara );
				}
			}
			else
			{
				// 決められた行動パターン
				this._nSkillNum++;

				// 時間必殺発動.
				if ( this._bSkillAutoTime ){
					this._nSkillNum_time++;
				}
				
				// ダメージ発動
				if ( this._bSkillDamageAutoTime ){
					this._nSkillNum_damage++;
				}
				
				// ミッション
				if ( this._chara._type == eCharaType.PLAYER ){
					this._battleManager.Mission_execSkillPattern( this._chara, this._execPattern );
				}
			}

			// フォーメーションを利用するか
			CharaBehavior.cPCommandParam pparam = this._chara.getPCommandParamWork();
			// The formation command parameters are re-initialized for every new skill or pattern,
			// but not for later steps of the same pattern.
			pparam.initializeSkill();

			// キャラごとの必殺技ボイス.
			if( this._chara._type == eCharaType.ENEMY )
			{
				// Mutated enemies play their character's SkillVoice if one is set; other
				// characters play no voice here.
				if( this._chara.isMutated() ){ // 変異中は専用ボイス.
					charaParameter charaData = this._chara._param.getCharaParameter();
					if( charaData != null && charaData.SkillVoice != null ){
						this._sePlayer.PlayVoice( charaData.SkillVoice, Vector3.zero, 1.0f, 1.2f );
					}
				}
			}

			// The party ability check with the skill cost runs once per new skill or pattern, not
			// once per pattern step.
			PlayerManager.Get ().checkSkillPartyAbility (this._chara, this._chara._param.skillCost);
		}
		
		// This part runs both for a new pattern and for each continuation from CheckEntry, so
		// every step starts its own animation and timing.
		if( this._execPattern != null )
		{
			List<BattleBossSkill> skillList = this._execPattern.getListBattleBossSkill();
			if( skillList.Count > 0 )
			{
				// nextPattern ends the pattern as soon as the index reaches the list count, which
				// keeps this index inside the list for a running pattern.
				BattleBossSkill skill_data = skillList[this._execSkillIndex];
				this.ex_StartSkill( skill_data );
				
				// 攻撃速度によって
				float atkSpeed = this._chara._charaStatus.GetSupportAtkSpeed() * this._chara._charaStatus.GetSupportAtkSpeed2() * this._chara._param.GetAbilityAtkSpeedRate();
				this._chara.SetActionTime( skill_data.atkspeed * atkSpeed );
				this._chara._isMoveReq = false;
			}

			// A pattern flagged SSKILL_FULL empties sskillGauge. This happens again on each of its
			// steps.
			if( Constants.HasBossPatternFlag(this._execPattern.flag, BOSS_PATTERN_FLAG.SSKILL_FULL) )
			{
				this._chara._param.sskillGauge = 0;
			}
		}
	}

	// アビリティのショートカットがあるか検索
	internal static string AbilityShorcutCheck( BattleParam bparam, out float time, out float attack )
	{
		// Gives the first Shortcut ability's charge reduction (param0) and attack rate (param1)
		// through the out values. Without such an ability, time stays 0 and attack stays 1. The
		// returned string is never assigned here, and callers use only the out values.
		string rC = null;
		time = 0.0f;
		attack = 1.0f;
		
		skillParameter skill_param = bparam.GetAbility_Param0( ABILITY_TYPE.Shortcut );
		if ( skill_param != null )
		{
			time = skill_param.param0;
			attack = skill_param.param1;
			// A zero or near-zero param1 leaves the rate at 1, so an unset value does not wipe out
			// the attack.
			if ( Mathf.Abs(attack) < Mathf.Epsilon ){
				attack = 1.0f;
			}
		}
		return rC;
	}

	/// <summary>
	/// アビリティのリストを作成
	/// </summary>
	internal static List<skillParameter> makeAbilityList_CardInfo( CardInfo card_info )
	{
		// アビリティスキルをキャラカードから検索.
		List<skillParameter> ab_skill = new List<skillParameter>();
		
		// 必殺.
		if ( card_info.skillid == null ||
		    card_info.skillid.Length <= 0 ){
			// A card with no skill ids yields an empty list, and weapon and supporter abilities
			// are not looked up at all.
			return ab_skill;
		}
		// Entry 0 of skillid is not examined. Only later ids that resolve to a skill whose ability
		// is not NONE are kept.
		for( int i=1; i<card_info.skillid.Length; i++ ){
			int skid = card_info.skillid[i];
			skillParameter skill = DataManager.skill.get(skid);
			if ( skill != null &&
			    skill.ability != ABILITY_TYPE.NONE ){
				// アビリティを確認.
				ab_skill.Add( skill );
			}
		}
		
		// 武器.
		int weaponid = card_info.weaponid;
		weaponParameter wparam = DataManager.weapon.get( weaponid );
		// A missing weapon record or a weapon skill id of 0 adds nothing.
		int weaponskid = (wparam != null ? wparam.skill : 0);
		if ( weaponskid != 0 ){
			skillParameter skill = DataManager.skill.get(weaponskid);
			if ( skill != null &&
			    skill.ability != ABILITY_TYPE.NONE ){
				// アビリティを確認.
				ab_skill.Add( skill );
			}
		}
		
		// サポーター.
		charaParameter charaData = DataManager.chara.get(card_info.ID);
		long supporterindex = card_info.supporterIdx;
		// A supporter index of zero or less means no supporter. A positive index loads that card
		// from the player's cards to read its two support types.
		if ( supporterindex > 0 ){
			CardInfo supporter_info = DataManager.user.player.GetCardInfoByIndex( supporterindex );
			int supporter_id = supporter_info.ID;
			charaParameter supporterChara = DataManager.chara.get(supporter_id);
			if( supporterChara != null ){
				List<MemShuffle.ParamS_int> supporteAbiTypes = new List<MemShuffle.ParamS_int>();
				supporteAbiTypes.Add( new MemShuffle.ParamS_int(supporterChara.sup1) );
				supporteAbiTypes.Add( new MemShuffle.ParamS_int(supporterChara.sup2) );
				
				for( int i = 0; i < supporteAbiTypes.Count; i++ )
				{
					MemShuffle.ParamS_int suptype = supporteAbiTypes[i];
					int typeid = suptype.Value;
					supAbilityParameter data = DataManager.superterAbility.get( typeid );
					
					JOB_TYPE orgJob = supporterChara.jobtype;
					// The card owner's job is compared with the supporter's job for the
					// job-restricted support type.
					JOB_TYPE attackerJob = charaData.jobtype;
					
					// サポートアビリティ
					SUP_ABILITY_TYPE sup_ability = data.ability;
					// SupNoJobAddAbility always grants its abilities; SupAddAbility grants them
					// only when both characters have the same job type.
					if( sup_ability == SUP_ABILITY_TYPE.SupNoJobAddAbility ||
					   (sup_ability == SUP_ABILITY_TYPE.SupAddAbility && orgJob == attackerJob) )
					{
						// Up to four ability ids per support entry; ids of zero or less are
						// skipped.
						int[] supportIDs = new int[]{ data.abi0, data.abi1, data.abi2, data.abi3 };
						foreach( int supportID in supportIDs ){
							if ( supportID <= 0 ){
								continue;
							}
							
							skillParameter skill = DataManager.skill.get(supportID);
							if ( skill != null &&
							    skill.ability != ABILITY_TYPE.NONE ){
								// アビリティを確認.
								ab_skill.Add( skill );
							}
						}
					}
				}
			}
		}
		
		// ショートカットのサブが本体になっているか確認.
		List<skillParameter> new_abskill = new List<skillParameter>();
		// Each collected ability is copied in order and followed by any of its sub skills that are
		// Shortcut abilities. Example: [A with subs S (Shortcut) and T (other)] becomes [A, S]. A
		// shortcut reached both directly and as a sub appears twice.
		for( int i=0; i<ab_skill.Count; i++ ){
			skillParameter param = ab_skill[i];
			new_abskill.Add( param );
			
			MemShuffle.ParamS_int[] suboff = param.sub;
			if ( suboff != null ){
				for( int j=0; j<suboff.Length; j++ ){
					skillParameter skillcheck = DataManager.skill.get( suboff[j].Value );
					if ( skillcheck != null &&
					    skillcheck.ability == ABILITY_TYPE.Shortcut ){
						new_abskill.Add( skillcheck );
					}
				}
			}
		}
		ab_skill = new_abskill;
		
		return ab_skill;
	}

	internal static void AbilityShorcutCheck_CardInfo( CardInfo card_info, out float time, out float attack )
	{
		// Defaults mean no time reduction and an unchanged attack rate when the card has no
		// Shortcut ability.
		time = 0.0f;
		attack = 1.0f;
		
		// アビリティスキルをキャラカードから検索.
		List<skillParameter> ab_skill = makeAbilityList_CardInfo( card_info );
		if ( ab_skill.Count > 0 ){
			// ショートカット
			skillParameter target_ability = null;
			// Picks the Shortcut ability with the largest param0. Because the comparison is
			// greater-or-equal, a tie goes to the later entry. Example: values 2.0 then 1.0 keep
			// the first; 1.5 then 1.5 keep the second.
			for( int i=0; i<ab_skill.Count; i++ ){
				skillParameter param = ab_skill[i];
				if ( param.ability == ABILITY_TYPE.Shortcut ){
					if ( target_ability == null ){
						target_ability = param;
					}else if ( param.param0 >= target_ability.param0 ){
						target_ability = param;
					}
				}
			}
			if ( target_ability != null ){
				time = target_ability.param0;
				attack = target_ability.param1;
				if ( Mathf.Abs(attack) < Mathf.Epsilon ){
					attack = 1.0f;
				}
			}
		}
	}

	// 特殊攻撃 - エクス用
	private void ex_StartSkill( BattleBossSkill skill_data )
	{
		// In pattern mode the skill type comes from the step's skillid0, not from the character's
		// atvSkillID.
		SKILL_TYPE skillType = (SKILL_TYPE)skill_data.skillid0;

		// 各かんしょ
		this.skillStartInit( );
		this._SkillUtil = bhSkillUtil.initializeSkillUtil( skillType );
		this._SkillUtil.initialize_ExAttack( this._chara, skill_data );

		// アニメ開始 (魔法陣組とそれ以外とでも違う)
		string charge_motion = skill_data.chargemotion;
		float charge_atk = skill_data.charge;
		// A step charges only if it names a non-empty charge motion and has a positive charge
		// time; otherwise the skill motion starts at once.
		bool bAccumulate = ( charge_motion != null && charge_motion.Length > 0 && charge_atk > 0.0f );
		if ( bAccumulate == true )
		{
			// キャラクター溜め開始
			this._skillMotionName = "ExCharge" + skill_data.skillid;
			this._chara.SetExtraState( this._skillMotionName, 0.3f );
			this._chara.isSkillAccumulate = true;
			this._fSkillAccumulateAllTime = charge_atk;

			// アビリティのショートカットがあるか検索
			float sctime;
			float attack;
			string target_ability = AbilityShorcutCheck( this._chara._param, out sctime, out attack );
			// The shortcut shortens the charge. Example: charge 3.0 and shortcut 1.0 leave 2.0
			// seconds. If the shortcut is at least the charge time, the total is zero or less, and
			// Execute's charge check, which needs a positive total, goes straight to running the
			// skill.
			this._fSkillAccumulateAllTime -= sctime;
			this._SkillUtil.abilityShorcutAttackRate = attack;
		}
		else
		{
			// キャラクター特殊アクション開始
			if ( skillType == SKILL_TYPE.ATTACK_THROW ){
				// 片付けが終了するまで、現在のステートを切断しない.
				this._skillMotionName = CharaBehavior.getCharaMotionStateName( eCharaMotionState.MotionAttack );
			}else{
				this._skillMotionName = "ExSkill" + skill_data.skillid;
			}
			this._SkillUtil.abilityShorcutAttackRate = 1.0f;
			this._chara.SetExtraState( this._skillMotionName, 0.0f );
			this._chara.isSkillAccumulate = false;
		}

		// 向きを固定するか
		if ( skillType != SKILL_TYPE.NONE &&
		     skillType != SKILL_TYPE.ATTACK_REPEAT &&
		     skillType != SKILL_TYPE.KNUCKLE_RUSH &&
		     skillType != SKILL_TYPE.PCOMMAND ){
			this._chara.charaMat.SetDirection( this._chara._type );
		}

		// マウント...
		if ( Constants.isSkillLockType( skillType ) )
		{
			// Lock-type skills hold the last animation frame, using Unity's ClampForever wrap
			// mode, instead of looping or stopping.
			this._chara._animState.wrapMode = WrapMode.ClampForever;
		}

		// パーティクル.
		if( this._chara.charaMotionEvent != null )
		{
			// These three types raise the effect priority; finishTask lowers it again when the
			// skill ends.
			if( skillType == SKILL_TYPE.ATTACK_ALL ||
			   skillType == SKILL_TYPE.DAMAGED_ATTACK_ALL ||
			   skillType == SKILL_TYPE.SHOOT_LASER )
			{
				this._chara.charaMotionEvent.EffectHighPriority = true;
			}
		}
	}

	// 通常必殺.
	private void normal_StartSkill()
	{
		// 各かんしょ
		this.skillStartInit( );

		// The legacy path always uses the character's own atvSkillID, and bhSkillUtil may return
		// null for it, so every util access below is guarded.
		SKILL_TYPE attackType = this._chara._param.atvSkillID;
		this._SkillUtil = bhSkillUtil.initializeSkillUtil( attackType );
		if( this._SkillUtil != null )
		{
			this._SkillUtil.initialize_param( attackType, this._chara );
		}
		
		// アニメ開始 (魔法陣組とそれ以外とでも違う)
		string charge_motion = this._chara._param.SPChargeMotionName;
		float charge_atk = this._chara._param.SPChargeTime;
		bool bAccumulate = ( charge_motion != null && charge_motion.Length > 0 && charge_atk > 0.0f );
		if ( bAccumulate == true )
		{
			// キャラクター溜め開始
			this._chara.SetState( eCharaState.SkillAccumulate, 0, 0.5f );
			this._chara.isSkillAccumulate = true;
			this._fSkillAccumulateAllTime = charge_atk;

			// アビリティのショートカットがあるか検索
			float sctime;
			float attack;
			// Same shortcut reduction as in ex_StartSkill. Example: SPChargeTime 2.5 and shortcut
			// 0.5 leave 2.0 seconds.
			string target_ability = AbilityShorcutCheck( this._chara._param, out sctime, out attack );
			this._fSkillAccumulateAllTime -= sctime;
			if( this._SkillUtil != null )
			{
				this._SkillUtil.abilityShorcutAttackRate = attack;
			}
		}
		else
		{
			// キャラクター特殊アクション開始
			if( attackType == SKILL_TYPE.ATTACK_THROW )
			{
				// 投げを防ぐためSkillStateに移動していない.
				string motionName = CharaBehavior.getCharaMotionStateName( eCharaMotionState.MotionAttack );
				this._chara.SetExtraState( motionName, 0.3f );
			}
			else
			{
				this._chara.SetState(eCharaState.Skill);
			}
			
			this._chara.isSkillAccumulate = false;
			// Without a charge, the hit count is taken at once. With a charge, Execute takes it
			// after the charge ends, when target positions may have changed.
			this._nSkillTargetNum = this.hitSkill();
			if( this._SkillUtil != null )
			{
				this._SkillUtil.SkillTargetNum = this._nSkillTargetNum;
				this._SkillUtil.abilityShorcutAttackRate = 1.0f;
			}
		}

		// 向きを固定するか
		if ( attackType != SKILL_TYPE.NONE &&
		     attackType != SKILL_TYPE.ATTACK_REPEAT &&
		     attackType != SKILL_TYPE.KNUCKLE_RUSH &&
		     attackType != SKILL_TYPE.ATTACK_THROW &&
		     attackType != SKILL_TYPE.PCOMMAND ){
			// The legacy list also leaves ATTACK_THROW unturned.
			this._chara.charaMat.SetDirection( this._chara._type );
		}

		// マウント...
		if ( Constants.isSkillLockType( attackType ) )
		{
			this._chara._animState.wrapMode = WrapMode.ClampForever;
		}

		// パーティクル.
		if( this._chara.charaMotionEvent != null )
		{
			if( attackType == SKILL_TYPE.ATTACK_ALL ||
			   attackType == SKILL_TYPE.DAMAGED_ATTACK_ALL ||
			   attackType == SKILL_TYPE.SHOOT_LASER )
			{
				this._chara.charaMotionEvent.EffectHighPriority = true;
			}
		}
	}
	
	// 更新
	// 戻り値: 処理が完了して削除してよいか
	public override bool Execute()
	{
		// プレイヤー操作キャラが戦闘不能になったらスキルを中断する
		if( !this._chara.IsAlive() )
		{
			// エフェクト削除
			if( this._effectGameObj != null )
			{
				// A dead character ends the skill at once: any effect object is destroyed, and
				// true reports that this behavior is finished.
				UnityEngine.Object.Destroy( this._effectGameObj );
			}
			
			return true;
		}

		if ( this._execPattern == null )
		{
			// 旧マシであった物
			bool bChargeAttack = ( this._chara.isSkillAccumulate && this._fSkillAccumulateAllTime > 0.0f );
			if ( bChargeAttack )
			{
				// 魔法陣組み
				this._fSkillAccumulatePassTime += BattleManager.GetDeltaTime();
				if ( this._fSkillAccumulateAllTime <= this._fSkillAccumulatePassTime )
				{
					// 各かんしょ
					this.skillStartInit( );
					
					SKILL_TYPE attackType = this._chara._param.atvSkillID;
					if( this._SkillUtil != null )
					{
						// The util's own skill type wins over atvSkillID when a util exists.
						attackType = this._SkillUtil.SkillType;
					}
					
					// キャラクター特殊アクション開始
					if( attackType == SKILL_TYPE.ATTACK_THROW )
					{
						// 投げを防ぐためSkillStateに移動していない.
						string motionName = CharaBehavior.getCharaMotionStateName( eCharaMotionState.MotionAttack );
						// The throw again uses the attack motion through SetExtraState and does
						// not enter the Skill state.
						this._chara.SetExtraState( motionName, 0.5f );
					}
					else
					{
						this._chara.SetState(eCharaState.Skill, 0, 0.5f );
					}
					
					this._chara.isSkillAccumulate = false;
					// The hit count is refreshed at the moment the charged skill is released.
					this._nSkillTargetNum = this.hitSkill();
					if( this._SkillUtil != null )
					{
						this._SkillUtil.SkillTargetNum = this._nSkillTargetNum;
					}
				}
			}
			else
			{
				// The motion counts as over when the Skill state is no longer playing. A throw
				// never enters that state, so it reads as over from the first frame; ExecSkill
				// exempts ATTACK_THROW from finishing on that signal, leaving the end to _bEndReq.
				bool bEndOfMotion = ( !this._chara.isStatePlaying( eCharaState.Skill ) );
				this.ExecSkill( bEndOfMotion, _chara._param.atvSkillID );
				
				// フラグが立ってるか、終了リクエストが来たら、完了
				if ( this._inner_finishFlag || this._bEndReq )
				{
					// エフェクト削除
					if( this._effectGameObj != null )
					{
						// The skill completes either through ExecSkill's motion-end rule or
						// through a skill routine raising _bEndReq, and its effect object is
						// destroyed first.
						UnityEngine.Object.Destroy( this._effectGameObj );
					}
					
					return true;
				}
			}
		}
		else
		{
			// エクスで魔法陣組みがあるか検索
			bool bChargeAttack = ( this._chara.isSkillAccumulate && this._fSkillAccumulateAllTime > 0.0f );
			if ( bChargeAttack )
			{
				// 魔法陣組み
				this._fSkillAccumulatePassTime += BattleManager.GetDeltaTime();
				// When the charge time is used up, the step's skill motion name is chosen first;
				// skillStartInit leaves _skillMotionName untouched, so the name survives the reset
				// below.
				if ( this._fSkillAccumulateAllTime <= this._fSkillAccumulatePassTime )
				{
					// 特殊攻撃 - エクス用
					List<BattleBossSkill> skillList = this._execPattern.getListBattleBossSkill();
					SKILL_TYPE attackType = this._chara._param.atvSkillID;
					if( this._SkillUtil != null )
					{
						attackType = this._SkillUtil.SkillType;
					}
					
					// キャラクター特殊アクション開始
					if( attackType == SKILL_TYPE.ATTACK_THROW )
					{
						// 投げを防ぐためSkillStateに移動していない.
						this._skillMotionName = CharaBehavior.getCharaMotionStateName( eCharaMotionState.MotionAttack );
					}
					else
					{
						this._skillMotionName = "ExSkill" + skillList[this._execSkillIndex].skillid;
					}
					
					// 各かんしょ
					this.skillStartInit( );
					this._chara.isSkillAccumulate = false;
					this._chara.SetExtraState( this._skillMotionName, 0.3f );
				}
			}
			else
			{
				// 特殊攻撃 - エクス用
				bool motionEnd = !this._chara.isMotionPlaying( this._skillMotionName );
				
				List<BattleBossSkill> skillList = this._execPattern.getListBattleBossSkill();
				BattleBossSkill skill_data = skillList[this._execSkillIndex];
				// The skill type is re-read from the current step on every frame, so it always
				// matches _execSkillIndex.
				SKILL_TYPE skillType = (SKILL_TYPE)skill_data.skillid0;
				
				this.ExecSkill( motionEnd, skillType );
				
				// フラグが立ってメッセージが完了、または、終了リクエストが来たら、完了
				if ( this._bEndReq || this._inner_finishFlag )
				{
					// リピートになっているか
					if( Constants.GetActionFlag(this._chara._param.Aparam, ACTION_FLAG.SKILLREPEAT) )
					{
						// 次のパターン
						this.nextPattern();
					}

					// finishTask calls nextPattern only when SKILLREPEAT is clear, so with that
					// flag set, this is where the step index advances before completion is
					// reported.
					return true;
				}
			}
		}

		// false keeps this behavior running for another frame.
		return false;
	}

	public override void ExecActionEvent()
	{
		// An animation event marks the hit moment; the Exec_ methods and bhSkillUtil read
		// _bAttackReq to apply the effect at that point.
		this._bAttackReq = true;
	}

	// 次のパターンに変更
	private void nextPattern()
	{
		bool bEnd = false;
		
		CharaBehavior.cPCommandParam pparam = this._chara.getPCommandParamWork();
		// A forced finish from the formation command ends the pattern without advancing it.
		if ( pparam._bForceFinish )
		{
			bEnd = true;
		}
		
		if ( !bEnd )
		{
			this._execSkillIndex ++;
			
			List<BattleBossSkill> skillList = this._execPattern.getListBattleBossSkill();
			// The pattern ends once the index passes its last step. Example: with three steps,
			// after steps 0, 1 and 2 the index becomes 3, which equals the count, so the pattern
			// ends.
			if ( skillList.Count <= this._execSkillIndex )
			{
				// 指定数終えたら、終わり.
				bEnd = true;
			}
		}
		
		if ( bEnd )
		{
			// 終わる
			if( Constants.HasBossPatternFlag(this._execPattern.flag, BOSS_PATTERN_FLAG.CHANGE_FORM) )
			{
				// A CHANGE_FORM pattern asks the status to clear the changed form when the pattern
				// ends.
				this._chara._charaStatus.ReqClearChangeFormeBySkillEnd();
			}
			
			// With the pattern gone, CheckEntry stops continuing it. The auto flags are cleared,
			// so the next start does not count as timer- or damage-triggered.
			this._execPattern = null;
			this._execSkillIndex = 0;

			this._bSkillAutoTime = false;
			this._bSkillDamageAutoTime = false;
			
			// A shadow image that is active is ended together with the pattern.
			if ( this._chara.isShadowImage() ){
				this._chara.endShadowImage();
			}
		}
	}

	// 処理完了時に呼ばれるメソッド
	public override void finishTask()
	{
		// The base class finishes its own work before this behavior's pattern and flag handling.
		base.finishTask();

		// リピートになっているか
		if( this._execPattern != null &&
		    !Constants.GetActionFlag(this._chara._param.Aparam, ACTION_FLAG.SKILLREPEAT) )
		{
			// Without SKILLREPEAT the step advances here. With SKILLREPEAT, Execute has already
			// advanced it, and only the flags are reset.
			this.nextPattern();
		}
		else
		{
			// スキルタイムを飛ばしたので、もし自動による発動であれば、リセットしておく.
			this._bSkillAutoTime = false;
			this._bSkillDamageAutoTime = false;
		}

		// パーティクル.
		if( this._chara.charaMotionEvent != null )
		{
			// Lowers the effect priority raised at skill start for area and laser skills.
			this._chara.charaMotionEvent.EffectHighPriority = false;
		}
		
		// Skill-action mode stays on only while a pattern still has steps to run.
		this._chara.isSkillAction = (this._execPattern != null);
		
		this._chara.isSkillAccumulate = false;
		
		this._chara._isLastNormalAttack = false;

		if ( this._SkillUtil != null ){
			this._SkillUtil.finish_task();
		}

		// Removes any touch-panel listeners of the skill type that the skill registered.
		this._chara.deleteAllListener(CharaBehavior.eTouchPanelCallbackType.kSkill);


		// リソースの回復.
		if ( this._chara._skillUsedExRes ){
			if ( this._chara.IsAlive() ){
				// The extra-resource bonus is paid once per use: the flag is cleared before the
				// abilities are applied, and nothing happens for a dead character.
				this._chara._skillUsedExRes = false;
				
				// Each ExtraResourse ability with a non-zero attack, move or defense bonus (param1
				// to param3) grants a timed power-up lasting param4. Example: param1 0.2 and
				// param2, param3 0 still apply the attack part.
				List<skillParameter> paramList = this._chara._param.GetAbilityList(ABILITY_TYPE.ExtraResourse);
				for (int i = 0; i < paramList.Count; i++)
				{
					skillParameter param = paramList[ i ];
					
					float powup_attack = param.param1;
					float powup_move = param.param2;
					float powup_defense = param.param3;

					if (Mathf.Abs(powup_attack) > Mathf.Epsilon ||
					    Mathf.Abs(powup_move) > Mathf.Epsilon ||
					    Mathf.Abs(powup_defense) > Mathf.Epsilon ) {
						float time = param.param4;
						CharaStatus.TimePowerUpData data = new CharaStatus.TimePowerUpData();
						data._attack = powup_attack;
						data._move = powup_move;
						data._defense = powup_defense;
						this._chara._charaStatus.setSupport2( this._chara, param, param.skillid, param.ability, SKILL_TYPE.NONE, data, time, true );
					}
				}
			}
		}
	}

	// 指定の攻撃種類を実行   motionEnd モーション終了フラグ
	private void ExecSkill( bool motionEnd, SKILL_TYPE skill_type )
	{
		// Maps each skill type to its routine. Most routines only forward to bhSkillUtil with the
		// shared flags passed by reference; heal-style types share Exec_HEAL with a target and
		// mode.
		switch (skill_type)
		{
			// 哺乳類
		case SKILL_TYPE.ATTACK_NORMAL: this.Exec_ATTACK_NORMAL(motionEnd); break;			// ランダムな１体を攻撃
		case SKILL_TYPE.ATTACK_REPEAT: this.Exec_ATTACK_REPEAT(motionEnd); break;			// ランダムな１体を連続で複数回攻撃
		case SKILL_TYPE.ATTACK_DASH: this.Exec_ATTACK_DASH(motionEnd); break;				// 直線範囲攻撃
		case SKILL_TYPE.ATTACK_AREA: this.Exec_ATTACK_AREA(motionEnd); break;		  		// 周辺範囲を攻撃
		case SKILL_TYPE.ATTACK_ALL: this.Exec_ATTACK_ALL(motionEnd); break;					// 全体攻撃
			// 魚類、鳥類、爬虫類、両生類
		case SKILL_TYPE.SHOOT_NORMAL: this.Exec_SHOOT_NORMAL(motionEnd); break;				// 飛び道具１発 錬金狼
		case SKILL_TYPE.SHOOT_BACK: this.Exec_SHOOT_BACK(motionEnd); break;					// 即座に振り返って飛び道具１発 獣王
		case SKILL_TYPE.SHOOT_RANDOM: this.Exec_SHOOT_RANDOM(motionEnd); break;				// ランダムに移動して連続爆撃 怪鳥
			// 昆虫
		case SKILL_TYPE.CREATE_WALL: this.Exec_CREATE_WALL(motionEnd); break;				// 障害物を作成
		case SKILL_TYPE.CREATE_TRAP: this.Exec_CREATE_TRAP(motionEnd); break;				// トラップを作る
		// 共通の回復・補助
		case SKILL_TYPE.HEAL_OWN: this.Exec_HEAL(motionEnd, eHealTarget.Own, eHealMode.Life, skill_type); break;					// 自分のHPを回復
		case SKILL_TYPE.HEAL_ALL: this.Exec_HEAL(motionEnd, eHealTarget.All, eHealMode.Life, skill_type); break;					// 全体のHPを回復						呪師
		case SKILL_TYPE.SUPPORT_RANDOM: this.Exec_HEAL(motionEnd, eHealTarget.Rand, eHealMode.Support, skill_type); break;			// ランダムに１体のサポートを入れる		黒魔術師
		case SKILL_TYPE.SUPPORT_OWN: this.Exec_HEAL(motionEnd, eHealTarget.Own, eHealMode.Support, skill_type); break;				// 自分のサポートを入れる
		case SKILL_TYPE.SUPPORT_ALL: this.Exec_HEAL(motionEnd, eHealTarget.All, eHealMode.Support, skill_type); break;				// 全体にサポートを入れる
		case SKILL_TYPE.SHIELD_OWN: this.Exec_HEAL(motionEnd, eHealTarget.Own, eHealMode.Shield, skill_type); break;				// 自分のバリア
		case SKILL_TYPE.SHIELD_ALL: this.Exec_HEAL(motionEnd, eHealTarget.All, eHealMode.Shield, skill_type); break;				// 全体バリア				探求者
		// 魚類の回復・補助
		case SKILL_TYPE.GATHER_ENEMY: this.Exec_GATHER(motionEnd); break;					// 敵キャラクターをこちらにおびき寄せる
		case SKILL_TYPE.SUMMON: this.Exec_SUMMON(motionEnd); break;							// 召喚 （地上は即死、水中は毒）				巫女
		// 獣類のダメージ時の反撃
		case SKILL_TYPE.DAMAGED_ATTACK: this.Exec_DAMAGED_ATTACK(motionEnd); break;			// 自分がダメージを受けたときに1体を攻撃
		// 昆虫のダメージ時の反撃
		case SKILL_TYPE.DAMAGED_SHOOT: this.Exec_DAMAGED_SHOOT(motionEnd); break;			// 自分がダメージを受けたき１体に飛び道具
		// 魚類、爬虫類、両生類のダメージ時の反撃
		case SKILL_TYPE.DAMAGED_SUPPORT: this.Exec_DAMAGED_SUPPORT(motionEnd); break;		// 自分がダメージを受けたら味方にサポートを入れる
		// 鳥類のダメージ時の反撃
		case SKILL_TYPE.ATTACK_FRONT: this.Exec_ATTACK_FRONT(motionEnd); break;				// 前方の敵を攻撃
		// 哺乳類の特殊回復・補助
		case SKILL_TYPE.LOCKED_SUPPORT: this.Exec_LOCKED_SUPPORT(motionEnd); break;			// 連続でランダムに味方にサポートを入れる
		case SKILL_TYPE.LOCKED_CURSE: this.Exec_LOCKED_CURSE(motionEnd); break;				// 連続でランダムに敵にデバフを入れる
		case SKILL_TYPE.ADDITION_OWN: this.Exec_HEAL(motionEnd, eHealTarget.Own, eHealMode.Addition, skill_type); break;				// 自分のステータスアップ
		case SKILL_TYPE.ADDITION_ALL: this.Exec_HEAL(motionEnd, eHealTarget.All, eHealMode.Addition, skill_type); break;	            // 全体のステータスアップ
		case SKILL_TYPE.REGENERATION_ALL: this.Exec_REGENERATION(motionEnd, eHealTarget.All); break;	                            // 全体に持続回復
		case SKILL_TYPE.HEAL_WEAK: this.Exec_HEAL(motionEnd, eHealTarget.Weak, eHealMode.Life, skill_type); break; 	                            // 最もHPの低いキャラクターのHPを回復	精霊使い
			// 昆虫の突撃
		case SKILL_TYPE.ATTACK_HIGHJUMP: this.Exec_ATTACK_HIGHJUMP(motionEnd); break;			// 遠くの敵を攻撃
			// 通信傍受行動
		case SKILL_TYPE.LOCKED_HEAL: this.Exec_LOCKED_HEAL(motionEnd); break;					// 連続でランダムに味方に回復
			// 哺乳類のステータスアップ
		case SKILL_TYPE.HEAL_POWER: this.Exec_HEAL(motionEnd, eHealTarget.All, eHealMode.LifeAndSupport_Attack, skill_type); break;				// 全体のHPを回復+攻撃アップ
		case SKILL_TYPE.HEAL_DEFENSE: this.Exec_HEAL(motionEnd, eHealTarget.All, eHealMode.LifeAndSupport_Defense, skill_type); break;				// 全体のHPを回復+防御アップ
		case SKILL_TYPE.FALL_AREA: this.Exec_FALL_AREA(motionEnd); break;						// 遠くの場所を範囲攻撃
		case SKILL_TYPE.SHOOT_FRONT: this.Exec_SHOOT_FRONT(motionEnd); break;				// 縦列攻撃 蒸気機関車
		case SKILL_TYPE.SNIPE_AREA: this.Exec_SNIPE_AREA(motionEnd); break;					// 10マス範囲攻撃 スナイパー遠距離射撃
		case SKILL_TYPE.STEEL_GUARD: this.Exec_STEEL_GUARD(motionEnd); break;				// 3ターンの間鉄壁を貼る
		case SKILL_TYPE.SHOOT_CURSE: this.Exec_SHOOT_CURSE(motionEnd); break;				// フラグ付き範囲攻撃 ハンンター CS4
		case SKILL_TYPE.ATTACK_CURSE: this.Exec_ATTACK_CURSE(motionEnd); break;				// 回転斬り デバフ CS5
		case SKILL_TYPE.SHOOT_SET: this.Exec_SHOOT_SET(motionEnd); break;					// レーザー設置
		case SKILL_TYPE.MAGIC_CIRCLE: this.Exec_MAGIC_CIRCLE(motionEnd); break;				// 魔法陣組み 4マスバインド
		case SKILL_TYPE.ATTACK_BREATH: this.Exec_ATTACK_BREATH(motionEnd); break;			// 火炎噴射
		case SKILL_TYPE.ARMOR_BREAK: this.Exec_ARMOR_BREAK(motionEnd); break;				// アーマーブレイク 強攻撃
		case SKILL_TYPE.KNUCKLE_RUSH: this.Exec_KNUCKLE_RUSH(motionEnd); break;				// ナックルラッシュ
		case SKILL_TYPE.SHOOT_REPEAT: this.Exec_SHOOT_REPEAT(motionEnd); break;				// 連続ランダムターゲット射撃
		case SKILL_TYPE.LOCKED_MAGNET: this.Exec_LOCKED_MAGNET(motionEnd); break;			// 獲物を遠くから引き寄せる
		case SKILL_TYPE.HEAL_STRENGTH: this.Exec_HEAL(motionEnd, eHealTarget.All, eHealMode.LifeAndSupport_Strength, skill_type); break;			// 骨抜き CS3
		case SKILL_TYPE.SHOOT_SPREAD: this.Exec_SHOOT_SPREAD(motionEnd); break;			// 任意数のランダムターゲット射撃
		case SKILL_TYPE.ATTACK_THROW: this.Exec_ATTACK_THROW(motionEnd); break;			// 投げ
		case SKILL_TYPE.SHOOT_DOUBLE: this.Exec_SHOOT_DOUBLE(motionEnd); break;				// シザースクロス

		case SKILL_TYPE.SHOOT_HEAL: this.Exec_SHOOT_HEAL(motionEnd); break;					// CS6 回復液チラシ

		case SKILL_TYPE.DAMAGE_AREA: this.Exec_DAMAGE_AREA(motionEnd); break;				// Exで作った、ダメージ床を作成
		case SKILL_TYPE.PCOMMAND: this.Exec_PCOMMAND(motionEnd); break;						// Exで作った、フォーメーション

		case SKILL_TYPE.BOMB_THROW: this.Exec_BOMB_THROW(motionEnd); break;					// CS7 爆弾投下

		case SKILL_TYPE.DUAL_SPIRAL: this.Exec_DUAL_SPIRAL(motionEnd); break;				// ミネルバ アレイの防御

		case SKILL_TYPE.SHOOT_LASER: this.Exec_SHOOT_LASER(motionEnd); break;				// カイザー ろーかぁ せんじょーが眠vじゃなかったら？

		case SKILL_TYPE.TARGET_CURSE:this.Exec_TARGET_CURSE(motionEnd); break;				// CS8 弱点対象デバフスキル
		case SKILL_TYPE.LOCKED_TARGET_CURSE:this.Exec_LOCKED_TARGET_CURSE(motionEnd); break;// CS9 低体力対象デバフスキル

		case SKILL_TYPE.SHOOT_TARGET: this.Exec_SHOOT_TARGET(motionEnd); break;				// CS10.低体力範囲対象.
		case SKILL_TYPE.MANA_PRESENT: this.Exec_MANA_PRESENT(motionEnd); break;				// CSDX.マナプレゼント.
		// SUPPORT_TARGET takes its target type from skillparam6 and its target count from
		// skillparam5, without job or weapon checks.
		case SKILL_TYPE.SUPPORT_TARGET: this.Exec_HEAL_TARGET(motionEnd, (TARGET_TYPE)(int)_SkillUtil.skillparam6, eHealMode.SupportTarget, (int)_SkillUtil.skillparam5, false, 0, false, 0, skill_type); break;// CSDX.ターゲットサポート.
		// SHIELD_TARGET uses skillparam4 for the target type and skillparam3 for the count.
		case SKILL_TYPE.SHIELD_TARGET: this.Exec_HEAL_TARGET(motionEnd, (TARGET_TYPE)(int)_SkillUtil.skillparam4, eHealMode.Shield, (int)_SkillUtil.skillparam3, false, 0, false, 0, skill_type); break;// CSDX.CSDX.ターゲットシールド.
		case SKILL_TYPE.LOCKED_SUPPORT_TARGET: this.Exec_LOCKED_SUPPORT_TARGET(motionEnd); break;// CSDX.ターゲット風味の方のバースト（手裏剣）.
		case SKILL_TYPE.LOCKED_MAGNET_LINE: this.Exec_LOCKED_MAGNET_LINE(motionEnd); break;	// CSDX.ターゲット風味の方のバースト（手裏剣）.
		case SKILL_TYPE.REACTIVE_HEAL: this.Exec_REACTIVE_HEAL(motionEnd); break;			// CSDX.反動回復.
		// SUPPORT_PLUS targets one character and enables both checks: the job check with iparam0
		// and the weapon check with skillflag.
		case SKILL_TYPE.SUPPORT_PLUS: this.Exec_HEAL_TARGET(motionEnd, (TARGET_TYPE)(int)_SkillUtil.skillparam6, eHealMode.SupportPlus, 1,
															true, _SkillUtil.iparam0, 
															true, _SkillUtil.skillflag, skill_type ); break;// CSDX.ターゲットサポートプラス.

		case SKILL_TYPE.FIELD_CHANGE: this.Exec_FIELD_CHANGE(motionEnd); break;            // CSDX.フィールドチェンジ.
		case SKILL_TYPE.MAGIC_RANDOM: this.Exec_MAGIC_RANDOM(motionEnd); break;             // CSDX.魔法陣（ランダム前後）.
		case SKILL_TYPE.MANA_CYCLE: this.Exec_MANA_CYCLE(motionEnd); break;			        // CSDX.マナ循環（集めて爆発）.

		case SKILL_TYPE.HIGHJUMP_TARGET: this.Exec_HIGHJUMP_TARGET(motionEnd); break;       // CSDX.バックステア（タゲ跳躍）

		case SKILL_TYPE.ATTACK_WALL: this.Exec_ATTACK_WALL(motionEnd); break;               // CSDX.ガンドリ・ウォール（障害物殴り）

		case SKILL_TYPE.SHOOT_ALERT: this.Exec_SHOOT_ALERT(motionEnd); break;               // CSDX.警戒と伝令（フラグ＆紅）

		case SKILL_TYPE.SET_AREA: this.Exec_SET_AREA(motionEnd); break;                     // CSDX.設置・区域（遠距離設置）

		case SKILL_TYPE.MODE_LAUNCHER: this.Exec_MODE_LAUNCHER(motionEnd); break;           // CSDX.制御（モードランチャー変身）

		case SKILL_TYPE.ECHO_AREA: this.Exec_ECHO_AREA(motionEnd); break;                   // CSDX.共鳴 響音（消音）

		case SKILL_TYPE.HEAL_UNION: this.Exec_HEAL_UNION(motionEnd); break;                 // CSDX.活力充填（強制結合）

		case SKILL_TYPE.ADD_FUNNEL: this.Exec_ADD_FUNNEL(motionEnd); break;                 // CSDX.フィールド移動

		case SKILL_TYPE.CHANGE_FORM: this.Exec_CHANGE_FORM(motionEnd); break;               // CSDX.フォーム変更(特殊強化1）

		case SKILL_TYPE.INTERVAL_FALL: this.Exec_INTERVAL_FALL(motionEnd); break;           // CSDX.時間差落下

		case SKILL_TYPE.SHOOT_SEMTEX: this.Exec_SHOOT_SEMTEX(motionEnd); break;             // CSDX.セムテックス爆発

		case SKILL_TYPE.ATTACK_HIGHJUMP2: this.Exec_ATTACK_HIGHJUMP2(motionEnd); break;     // CSDX.高跳躍（遠位置）

		case SKILL_TYPE.FLAG_ATTACK: this.Exec_FLAG_ATTACK(motionEnd); break;               // CSDX.同行行動（本体の交互攻撃）

		case SKILL_TYPE.SHOOT_CHAIN: this.Exec_SHOOT_CHAIN(motionEnd); break;               // CSDX.チェインアタック（連続攻撃）

		case SKILL_TYPE.CHARGE_SHOOT: this.Exec_CHARGE_SHOOT(motionEnd); break;             // CSDX.妨害射撃

		case SKILL_TYPE.SHOOT_YOYO: this.Exec_SHOOT_YOYO(motionEnd); break;                 // CSDX.ヨーヨーアタック

		case SKILL_TYPE.CHARGE_FRONT: this.Exec_CHARGE_FRONT(motionEnd); break;             // CSDX.タックル（タゲ付き直線攻撃）

		case SKILL_TYPE.ADD_FUNNEL2: this.Exec_ADD_FUNNEL2(motionEnd); break;               // CSDX.フィールド移動２

		case SKILL_TYPE.SUPPORT_AREA: this.Exec_SUPPORT_AREA(motionEnd); break;             // CSDX.範囲サポート

		case SKILL_TYPE.ENCHANT_GUTS: this.Exec_ENCHANT_GUTS(motionEnd); break;             // CSDX.当たり判定単体エンチャント(根性）

		case SKILL_TYPE.MAKE_AREA: this.Exec_MAKE_AREA(motionEnd); break;                   // CSDX.ダメージ感知エリア貼り

		case SKILL_TYPE.SHOOT_PRIORITY: this.Exec_SHOOT_PRIORITY(motionEnd); break;         // CSDX.デバフ一匹射撃

		case SKILL_TYPE.DAMAGED_ATTACK_ALL: this.Exec_DAMAGED_ATTACK_ALL(motionEnd); break;// CSDX.被弾時周+範囲攻撃

		case SKILL_TYPE.CHARGE_SPREAD: this.Exec_CHARGE_SPREAD(motionEnd); break;// CSDX.妨害射撃(拡散)

		case SKILL_TYPE.CHANGE_FORM2: this.Exec_CHANGE_FORM2(motionEnd); break;               // CSDX.フォーム変更2(特殊強化2）
		
			// 鉄壁行動
		case SKILL_TYPE.STEEL_GUARD_MOVE: this.Exec_STEEL_GUARD_MOVE(motionEnd); break;			// 鉄壁+行動

		// 範囲対象デバフ反射バリア
		case SKILL_TYPE.REFLECTION_BARRIER: this.Exec_REFLECTION_BARRIER(motionEnd); break;	// 範囲内デバフを反射するバリアを出す.

		default:
			// なにもしない
			string buff = "****** Warninig!!! 無効なSkillコード!!! => " + _chara._param.atvSkillID + "\n";
			// An unknown skill code raises a debug assertion and returns the character to Wait;
			// the motion-end rule below still applies.
			DebugUtils.Assert( false, buff );
			
			_chara._state = eCharaState.Wait;
			break;
		}

		// ループしてないモーションの場合処理完了フラグを上げる
		if ( motionEnd &&
		     skill_type != SKILL_TYPE.ARMOR_BREAK &&
		     skill_type != SKILL_TYPE.LOCKED_MAGNET &&
		     skill_type != SKILL_TYPE.ATTACK_THROW &&
		     skill_type != SKILL_TYPE.PCOMMAND &&
		     skill_type != SKILL_TYPE.HIGHJUMP_TARGET &&
		     skill_type != SKILL_TYPE.MODE_LAUNCHER &&
		     skill_type != SKILL_TYPE.CHARGE_SHOOT &&
		     skill_type != SKILL_TYPE.CHARGE_FRONT &&
		     skill_type != SKILL_TYPE.CHARGE_SPREAD )
		{
			// Types in the exclusion list finish only when their own routine raises _bEndReq.
			// Every other type is marked finished on the first frame the caller reports the motion
			// as over.
			this._inner_finishFlag = true;
		}
	}
	
	// 自分のスキルの当たるターゲット数.
	public int hitSkill()
	{
		// Returns the number of characters the character's skill would currently reach; it is
		// stored in _nSkillTargetNum and handed to bhSkillUtil.
		int get_cnt = 0;
		
		// The count always comes from atvSkillID, even during a pattern step, and any type not
		// listed below returns 0.
		SKILL_TYPE attackType = this._chara._param.atvSkillID;

		switch (attackType)
		{
		case SKILL_TYPE.CREATE_TRAP: // 足場
		case SKILL_TYPE.CREATE_WALL: // 壁
		case SKILL_TYPE.HEAL_OWN: // 自分
		case SKILL_TYPE.HEAL_ALL: // 全員
		case SKILL_TYPE.SUPPORT_OWN: // 攻撃＞命中
		case SKILL_TYPE.SUPPORT_ALL: // 被弾＞命中
		case SKILL_TYPE.SUPPORT_RANDOM: // 被弾＞アップ
		case SKILL_TYPE.SHIELD_OWN: // 被弾＞シールド
		case SKILL_TYPE.SHIELD_ALL: // 被弾＞シールド-2
		case SKILL_TYPE.GATHER_ENEMY: // 自前を攻撃してくる
		case SKILL_TYPE.SUMMON: // 召喚
		case SKILL_TYPE.DAMAGED_SUPPORT: // 被弾時＞サポート
		case SKILL_TYPE.LOCKED_SUPPORT: // バーストガード
		case SKILL_TYPE.LOCKED_CURSE: // バースト　デバフ
		case SKILL_TYPE.ADDITION_OWN: // 味方強化―
		case SKILL_TYPE.ADDITION_ALL: // 味方強化―
		case SKILL_TYPE.REGENERATION_ALL: // 持続回復
		case SKILL_TYPE.HEAL_WEAK: // ローヒール
		case SKILL_TYPE.LOCKED_HEAL: // バースト＞ヒール
		case SKILL_TYPE.HEAL_POWER: // 前移動＞パワーエール
		case SKILL_TYPE.HEAL_DEFENSE: // 前移動＞守護エール
		case SKILL_TYPE.STEEL_GUARD: // 鉄壁ガード
		case SKILL_TYPE.HEAL_STRENGTH: // 前移動＞ストレングスエール
		case SKILL_TYPE.SUPPORT_TARGET: // 前移動＞ターゲットサポート.
		case SKILL_TYPE.SHIELD_TARGET: // 前移動＞ターゲットシールド.
		case SKILL_TYPE.LOCKED_SUPPORT_TARGET: // バースト＞ターゲットサポート.
		case SKILL_TYPE.REACTIVE_HEAL: // 反動＞もふもふ回復.
		case SKILL_TYPE.SUPPORT_PLUS: // ターゲットサポート＋敵に当たればアビリティになる.
		{
			// Support and placement skills count the caster's own side, as returned by
			// GetMemberList with these options.
			List<CharaBehavior> targetList = this._battleManager.GetMemberList( this._chara._type, true, false, true );
			get_cnt = targetList.Count;
		}
		break;
		
		case SKILL_TYPE.ATTACK_ALL:		// 全体
		case SKILL_TYPE.SHOOT_RANDOM:	// 鳥
		case SKILL_TYPE.SHOOT_TARGET:	// 対象低体力.
		case SKILL_TYPE.DAMAGED_ATTACK_ALL: // 被弾時周+範囲攻撃
		{
			// Whole-field attacks count every member returned for the opposing side.
			eCharaType targetType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			List<CharaBehavior> targetList = this._battleManager.GetMemberList( targetType, true, false, true );
			get_cnt = targetList.Count;
		}
		break;
		
		case SKILL_TYPE.ATTACK_NORMAL:
		case SKILL_TYPE.ATTACK_REPEAT:
		case SKILL_TYPE.ARMOR_BREAK:
		case SKILL_TYPE.KNUCKLE_RUSH:
		case SKILL_TYPE.ATTACK_THROW:	// 投げ/崩し.
		{
			// Melee types count the non-null entries of the nearby-enemy list; a null list counts
			// 0.
			if ( this._chara._nearEnemyList != null )
			{
				for ( int i=0; i<this._chara._nearEnemyList.Count; i++ )
				{
					chUtils.Pair< CharaBehavior , float > epair = this._chara._nearEnemyList[i];
					if ( epair.Chara == null )
					{
						continue;
					}
					get_cnt ++;
				}
			}
		}
		break;

		case SKILL_TYPE.ATTACK_DASH:	// 直線対象
		case SKILL_TYPE.SHOOT_SET:		// 設置攻撃
		{
			// 直線状にいる敵キャラクターを取得します
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			
			// コントローラ操作、AIかどうか
			bool bCtrl = this._chara._type == eCharaType.ENEMY;
			// Enemy casters search as controlled and player casters as AI, which sets how FindLine
			// picks its line.
			bool bAi = this._chara._type == eCharaType.PLAYER;
			
			BattleParam bparam = this._chara._param;
			// Type 0 faces toward negative x, so the range is negated. The count keeps targets
			// whose x offset is within the signed range. For a type-0 caster with range 5, that
			// means offset greater than -5.
			float fTargetRange = (int)this._chara._type ==  0 ? -bparam.skillparam2 : bparam.skillparam2;
			
			float fXpos = this._chara.cachedTransform.position.x;
			// The line is searched with a fixed length of 100, and the signed range below trims
			// the result.
			List<chUtils.Pair<CharaBehavior,float>> targetList = this._battleManager.FindLine( this._chara, enemyType, 100.0f, bCtrl, bAi );
			for( int i = 0; i < targetList.Count; i++ )
			{
				chUtils.Pair<CharaBehavior,float> cpair = targetList[i];
				CharaBehavior target = cpair.Chara;
				if ( target == null )
				{
					continue;
				}
				
				float xdiff = target.cachedTransform.position.x - fXpos;
				if ( this._chara._type == eCharaType.PLAYER ? xdiff > fTargetRange : xdiff < fTargetRange )
				{
					get_cnt ++;
				}
			}
		}
		break;
		
		case SKILL_TYPE.ATTACK_AREA:	// 範囲対象
		case SKILL_TYPE.DAMAGED_ATTACK:	//　被弾時-射程範囲カウンター.
		{
			// 範囲内にいる敵キャラクターを取得します
			BattleParam bparam = this._chara._param;
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			// Counts enemies that FindNear returns within skillparam2 of the caster.
			List<chUtils.Pair<CharaBehavior,float>> enemyList = this._battleManager.FindNear( this._chara, enemyType, bparam.skillparam2 );
			for( int i = 0; i < enemyList.Count; i++ )
			{
				chUtils.Pair<CharaBehavior,float> cpair = enemyList[i];
				CharaBehavior enemy = cpair.Chara;
				if ( enemy == null )
				{
					continue;
				}
				
				get_cnt ++;
			}
		}
		break;
		
		case SKILL_TYPE.SHOOT_NORMAL:
		case SKILL_TYPE.SHOOT_BACK:
		case SKILL_TYPE.DAMAGED_SHOOT:
		case SKILL_TYPE.SHOOT_CURSE:	// 飛び道具＋デバフ
		case SKILL_TYPE.ATTACK_CURSE:	// 飛び道具＋デバフ
		case SKILL_TYPE.SHOOT_REPEAT:	// 飛び道具リピートターゲット射撃.
		case SKILL_TYPE.SHOOT_SPREAD:	// 飛び道具不定リピートターゲット射撃.
		case SKILL_TYPE.SHOOT_HEAL:		// 飛び道具＋回復.
		case SKILL_TYPE.MANA_PRESENT:	// マナ贈呈.
		case SKILL_TYPE.LOCKED_MAGNET_LINE: // ターゲット風味の方のバーストマグネット.
		{
			// ターゲットを取得
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			
			bool bCtrl = this._chara._type == eCharaType.ENEMY;
			bool bAi = this._chara._type == eCharaType.PLAYER;
			
			// Line shots count every non-null enemy on the line, with no range cut beyond the
			// fixed length of 100.
			List<chUtils.Pair<CharaBehavior,float>> enemyList = this._battleManager.FindLine( this._chara, enemyType, 100.0f, bCtrl, bAi );
			for( int i = 0; i < enemyList.Count; i++ )
			{
				chUtils.Pair<CharaBehavior,float> cpair = enemyList[i];
				CharaBehavior enemy = cpair.Chara;
				if ( enemy == null )
				{
					continue;
				}
				
				get_cnt ++;
			}
		}
		break;
		
		case SKILL_TYPE.ATTACK_FRONT: // ノーマルは横10 × 縦2
		{
			// 射程内にいる敵キャラクターを取得します
			BattleParam bparam = this._chara._param;
			
			// Type 0 faces negative x, so the x offset is flipped to make "ahead" positive for
			// both sides.
			float Rate = (int)this._chara._type == 0 ? -1.0f : 1.0f;
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			List<CharaBehavior> enemyList = this._battleManager.GetMemberList( enemyType, true, false, true );
			for ( int i = 0; i < enemyList.Count; i++ )
			{
				CharaBehavior enemy = enemyList[i];
				UnityEngine.Transform trans = enemy.cachedTransform;
				
				float diffx = ( trans.position.x - this._chara.cachedTransform.position.x ) * Rate;
				float diffz = Mathf.Abs( trans.position.z - this._chara.cachedTransform.position.z );
				float fTargetRange = enemy._param.bodyRadius * enemy._param.statusBodyRadius;
				// Counts enemies inside a box that starts one body radius behind the caster and
				// ends skillparam2 plus the radius ahead, with a half-width of skillparam3 / 2
				// plus the radius. Example: skillparam2 10, skillparam3 2, radius 0.5 give x from
				// -0.5 to 10.5 and |dz| up to 1.5.
				if ( -fTargetRange <= diffx && diffx <= ( bparam.skillparam2 + fTargetRange ) && 
				    diffz <= ( bparam.skillparam3 * 0.5f + fTargetRange ) )
				{
					get_cnt ++;
				}
			}
		}
		break;
		
		case SKILL_TYPE.ATTACK_HIGHJUMP: // ターゲット前方
		{
			BattleParam bparam = this._chara._param;
			Transform mytr = this._chara.cachedTransform;
			
			// 攻撃位置
			float pm = ( (int)this._chara._type == 0 ) ? -bparam.skillparam2 : bparam.skillparam2;
			Vector3 vec = mytr.position;
			vec.x += pm;
			
			float fCameXMin = GroundManager.GetPosXMin();
			float fCameXMax = GroundManager.GetPosXMax();
			if ( vec.x < fCameXMin )
			{
				vec.x = fCameXMin;
			}
			else if ( vec.x > fCameXMax )
			{
				vec.x = fCameXMax;
			}
			
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			// The search radius around the landing point is the caster's own body radius times its
			// status scale.
			List<chUtils.Pair<CharaBehavior,float>> enemyList = this._battleManager.FindNearPosition( this._chara, enemyType, vec, _chara._param.bodyRadius * this._chara._param.statusBodyRadius );
			for( int i = 0; i < enemyList.Count; i++ )
			{
				chUtils.Pair<CharaBehavior,float> cpair = enemyList[i];
				CharaBehavior enemy = cpair.Chara;
				if ( enemy == null )
				{
					continue;
				}
				
				get_cnt ++;
			}
		}
		break;
		
		case SKILL_TYPE.FALL_AREA: // ターゲット周辺
		{
			// 射程内にいる敵キャラクターを取得します
			BattleParam bparam = this._chara._param;
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			
			// The impact center lies skillparam3 ahead, and skillparam2 is the radius counted
			// around it.
			float fRange = ( (int)this._chara._type ==  0  ) ? -bparam.skillparam3 : (float)bparam.skillparam3;
			Vector3 vec = this._chara.cachedTransform.position;
			vec.x += fRange;
			
			List<chUtils.Pair<CharaBehavior,float>> enemyList = this._battleManager.FindNearPosition( this._chara, enemyType, vec, bparam.skillparam2 );
			for( int i = 0; i < enemyList.Count; i++ )
			{
				chUtils.Pair<CharaBehavior,float> cpair = enemyList[i];
				CharaBehavior enemy = cpair.Chara;
				if ( enemy == null )
				{
					continue;
				}
				
				get_cnt ++;
			}
		}
		break;
		
		case SKILL_TYPE.SHOOT_FRONT: // 縦10決められた / 横10決められた
		{
			// 決められた範囲内にいる敵キャラクターを取得します
			BattleParam bparam = this._chara._param;
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			float fRange = ( (int)this._chara._type == 0 ) ? -bparam.skillparam2 : bparam.skillparam2;
			Vector3 vec = this._chara.cachedTransform.position;
			vec.x += fRange;
			
			float center_minz = GroundManager.GetPosZMin();
			float center_maxz = GroundManager.GetPosZMax();
			// The shot's center is moved to the middle of the field's z range, so the count does
			// not depend on the caster's lane.
			vec.z = ( center_minz + center_maxz ) * 0.5f;
			
			List<CharaBehavior> enemyList = this._battleManager.GetMemberList( enemyType, true, false, true );
			for( int i = 0; i < enemyList.Count; i++ )
			{
				CharaBehavior enemy = enemyList[i];
				UnityEngine.Transform mtrans = enemy.cachedTransform;
				
				float fAbsLength_x = Mathf.Abs( mtrans.position.x - vec.x );
				float fAbsLength_z = Mathf.Abs( mtrans.position.z - vec.z );
				// Half the scaled body radius is added to fixed half-sizes of 0.75 in x and 2.25
				// in z. Example: a radius product of 1.0 gives 0.5, so targets within 1.25 in x
				// and 2.75 in z count.
				float fLength_radious = enemy._param.bodyRadius * enemy._param.statusBodyRadius * 0.5f;
				if ( fAbsLength_x < fLength_radious + 0.75f &&
				    fAbsLength_z < fLength_radious + 2.25f )
				{
					get_cnt ++;
				}
			}
		}
		break;
		
		case SKILL_TYPE.SNIPE_AREA: // 10マス範囲攻撃
		{
			// 射程内にいる敵キャラクターを取得します
			BattleParam bparam = this._chara._param;
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			List<CharaBehavior> enemyList = this._battleManager.GetMemberList( enemyType, true, false, true );
			int range = (int)bparam.skillparam2;
			
			Vector3 myPos = this._chara.cachedTransform.position;
			// The caster's grid cell is clamped onto the field before the area mask is built
			// around it.
			int myGridX = Mathf.Clamp( GroundManager.GetGroundX( myPos.x ), 0, GroundManager.groundWidth - 1 );
			int myGridZ = Mathf.Clamp( GroundManager.GetGroundZ( myPos.z ), 0, GroundManager.groundDepth - 1 );
			
			// The mask is indexed [z][x]. The enemy cell below is not clamped, so it is
			// bounds-checked before lookup, and enemies off the grid are not counted.
			bool[][] areaGrid = bhSkillUtil.makeFieldBitArea( range, myGridX, myGridZ, true );
			
			
			for( int i = 0; i < enemyList.Count; i++ )
			{
				
				CharaBehavior enemy = enemyList[i];
				bool inAreaFlag = false;
				Vector3 enemyPos = enemy.cachedTransform.position;
				int enemyGridX = GroundManager.GetGroundX( enemyPos.x );
				int enemyGridZ = GroundManager.GetGroundZ( enemyPos.z );
				if ( enemyGridZ >= 0 &&
				    enemyGridX >= 0 &&
				    enemyGridZ < areaGrid.Length &&
				    enemyGridX < areaGrid[ enemyGridZ ].Length &&
				    areaGrid[ enemyGridZ ][ enemyGridX ] )
				{
					inAreaFlag = true;
				}
				
				if ( inAreaFlag )
				{
					get_cnt ++;
				}
			}
		}
		break;
		
		case SKILL_TYPE.MAGIC_CIRCLE: // バインド１体.
		case SKILL_TYPE.ATTACK_BREATH: // 火炎噴射.
		case SKILL_TYPE.LOCKED_MAGNET:
		{
			// Single-target skills report exactly one target, whatever the field holds.
			get_cnt = 1;
		}
		break;
		
		case SKILL_TYPE.SHOOT_DOUBLE: // ダブルラインキャッチ.
		{
			// ターゲットを取得
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			
			bool bCtrl = this._chara._type == eCharaType.ENEMY;
			bool bAi = this._chara._type == eCharaType.PLAYER;
			
			Vector3 line2vec = this._chara.cachedTransform.position;
			// Two lines are searched, at +1.5 and then -1.5 in z from the caster. An enemy found
			// on both lines is counted once per line.
			line2vec.z += 1.5f;
			
			List<chUtils.Pair<CharaBehavior,float>> enemyList = this._battleManager.FindLine( this._chara, enemyType, line2vec, 100.0f, bCtrl, bAi );
			for( int i = 0; i < enemyList.Count; i++ )
			{
				chUtils.Pair<CharaBehavior,float> cpair = enemyList[i];
				CharaBehavior enemy = cpair.Chara;
				if ( enemy == null )
				{
					continue;
				}
				
				get_cnt ++;
			}
			
			Vector3 lineUvec = line2vec;
			lineUvec.z -= 3.0f;
			List<chUtils.Pair<CharaBehavior,float>> enemyUList = this._battleManager.FindLine( this._chara, enemyType, lineUvec, 100.0f, bCtrl, bAi );
			for( int i = 0; i < enemyUList.Count; i++ )
			{
				chUtils.Pair<CharaBehavior,float> chapair = enemyUList[i];
				CharaBehavior enemy = chapair.Chara;
				if ( enemy == null )
				{
					continue;
				}
				
				get_cnt ++;
			}
		}
		break;

		case SKILL_TYPE.DAMAGE_AREA:	// ダメージ床設置.
		case SKILL_TYPE.PCOMMAND:		// フォーメーション.
		case SKILL_TYPE.BOMB_THROW:		// CS7 爆弾投下
		case SKILL_TYPE.DUAL_SPIRAL:	// ミネルバ アレイの防御
		case SKILL_TYPE.SHOOT_LASER:	// カイザー ろーかぁ せんじょーが眠vじゃなかったら？
		case SKILL_TYPE.TARGET_CURSE:	// CS8 ターゲットデバフ.
		case SKILL_TYPE.LOCKED_TARGET_CURSE: // CS9 低体力対象デバフスキル
		case SKILL_TYPE.FIELD_CHANGE:	// フィールドチェンジ.
		case SKILL_TYPE.MAGIC_RANDOM:	// 魔法陣（ランダム前後）.
		case SKILL_TYPE.MANA_CYCLE:	    // マナ循環（集めて爆発）.
		case SKILL_TYPE.HIGHJUMP_TARGET: // ハイジャンプ（タゲ付き）.
		case SKILL_TYPE.ATTACK_WALL:    // ガンドリ･ウォール（障害物に向かって攻撃）.
		case SKILL_TYPE.MODE_LAUNCHER:  // モードランチャー（変身武器切り替え中.
		case SKILL_TYPE.STEEL_GUARD_MOVE:	// 鉄壁+行動
		case SKILL_TYPE.REFLECTION_BARRIER: // 範囲反射バリア.
		{
			// These types report one target regardless of positions.
			get_cnt = 1;
		}
			break;
		}

		
		return get_cnt;
	}

	// 近距離.
	private void Exec_ATTACK_NORMAL(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			// The util updates the hit flags by reference. The hit sound plays once per start, on
			// the first frame _bAttack is true; skillStartInit resets _bSeHit.
			this._SkillUtil.Exec_ATTACK_NORMAL( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( this._bAttack && !this._bSeHit ){
				this._sePlayer.PlaySE("SE_HISSATSU_HIT_01", this._chara.cachedTransform.position );
				this._bSeHit = true;
			}
		}
	}

	// 近距離リピート.
	private void Exec_ATTACK_REPEAT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_REPEAT( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( !this._bSeHit ){
				// Here the sound is tied to the hit request or the end of the motion instead of
				// _bAttack.
				if ( motionEnd || this._bAttackReq )
				{
					this._sePlayer.PlaySE("SE_HISSATSU_HIT_01", this._chara.cachedTransform.position );
					this._bSeHit = true;
				}
			}
		}
	}

	// 近距離（直線）.
	private void Exec_ATTACK_DASH(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_DASH( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( !this._bSeHit ){
				if ( motionEnd || this._bAttackReq )
				{
					this._sePlayer.PlaySE("SE_HISSATSU_HIT_01", this._chara.cachedTransform.position );
					this._bSeHit = true;
				}
			}
		}
	}

	// 近距離（範囲）.
	private void Exec_ATTACK_AREA(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_AREA( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( this._bAttack && !this._bSeHit ){
				this._sePlayer.PlaySE("SE_HISSATSU_HIT_01", this._chara.cachedTransform.position );
				this._bSeHit = true;
			}
		}
	}

	// 近距離（全体）.
	private void Exec_ATTACK_ALL(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_ALL( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( this._bAttack && !this._bSeHit ){
				this._sePlayer.PlaySE("SE_HISSATSU_HIT_01", this._chara.cachedTransform.position );
				this._bSeHit = true;
			}
		}
	}

	// 遠距離
	private void Exec_SHOOT_NORMAL(bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_NORMAL( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 遠距離（振り返る）.
	private void Exec_SHOOT_BACK(bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			// The request flag is saved before the util call because the util may clear it during
			// the call; the saved value decides whether the shot sound plays.
			bool bSEHit = this._bAttackReq;
			this._SkillUtil.Exec_SHOOT_BACK( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( motionEnd || bSEHit ){
				if ( !this._bSeHit ){
					string soundname = "SE_HISSATSU_HIT_01";
					WeaponKind weapon_type = this._chara._param.WeaponParam != null ? this._chara._param.WeaponParam.type : WeaponKind.OTHER;
					// The Kraken gender type overrides any weapon sound; otherwise guns and rifles
					// choose their own sound, and anything else keeps the default hit sound.
					if ( this._chara._param.genderType == GENDER_TYPE.Kraken ){
						// イカ
						soundname = "SE_IKA_SUMI2";
					}else if ( weapon_type == WeaponKind.GUN ){
						// 銃
						soundname = "SE_GUN_SHOT_01";
					}else if ( weapon_type == WeaponKind.RIFLE ){
						// ライフル.
						soundname = "SE_RIFLE_GUN2";
					}
					this._sePlayer.PlaySE( soundname, this._chara.cachedTransform.position );
					this._bSeHit = true;
				}
			}
		}
	}

	// 遠距離（ランダム移動）.
	private void Exec_SHOOT_RANDOM(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			bool bSEHit = this._bAttackReq;
			this._SkillUtil.Exec_SHOOT_RANDOM( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( motionEnd || bSEHit )
			{
				if ( !this._bSeHit ){
					string soundname = "SE_HISSATSU_HIT_01";
					// Same precedence as above: Kraken first, then the weapon kind, with a
					// different set of sound names.
					if ( this._chara._param.genderType == GENDER_TYPE.Kraken ){
						// イカ
						soundname = "SE_GIANTSQUID_SHOOT_R";
					}else{
						WeaponKind weapon_type = this._chara._param.WeaponParam != null ? this._chara._param.WeaponParam.type : WeaponKind.OTHER;
						// 銃
						if ( weapon_type == WeaponKind.GUN ){
							soundname = "SE_GUN_WAZA";
						}
						// ライフル.
						else if ( weapon_type == WeaponKind.RIFLE ){
							soundname = "SE_RIFLE_WAZA";
						}
					}
					this._sePlayer.PlaySE( soundname, this._chara.cachedTransform.position );
					this._bSeHit = true;
				}
			}
		}
	}


	// エアストライク
	private IEnumerator AirStrike( CharaBehavior target, int atkVal, long atkFlag, float push_power,float delay , string effName, int target_num )
	{
		// Coroutine: it waits the given delay, shows the effect on the target, waits 0.4 seconds
		// more, then deals the skill damage with the given push power plus the caster's long-range
		// push support.
		if ( delay > 0.0f ){
			yield return new WaitForSeconds( delay );
		}

		// エフェクト
		Vector3 effpos = target.cachedTransform.position + GroundManager.GetOffsetEffect();
		Transform effTrans = this._battleEffectManager.SetParticleSystem( true, effName, effpos, Vector3.one );
		if( effTrans != null )
		{
			// Parenting the effect to the target makes it follow the target while it plays.
			effTrans.parent = target.cachedTransform;	// 接地に親子付け
		}
		
		// エフェクトまつ
		yield return new WaitForSeconds( 0.4f );

		float ppower = this._chara._charaStatus.GetSupportAtkPushPower_long();
		this._chara.Attack( eDamageType.Skill, target, atkVal, push_power + ppower, atkFlag, null, false, target_num );
	}

	// エフェクトだけだす.
	private IEnumerator AirStrikePosition( Vector3 pos, int effect_flag,float delay , string effName )
	{
		// Effect-only version: after the delay it shows the effect at a fixed point and deals no
		// damage.
		if ( delay > 0.0f ){
			yield return new WaitForSeconds( delay );
		}

		// エフェクト
		this._battleEffectManager.SetParticleSystem( true, effName, pos, Vector3.one );
	}

	// 障害配置.
	private void Exec_CREATE_WALL(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_CREATE_WALL( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	public static void makeWallObject( BattleManager battleManager, int gridx, int gridz, float wall_time,
	                                  int damage, CharaBehavior attacker )
	{
		// gridx is clamped to the last column of the ground width; gridz is used as given.
		int gdz = GroundManager.groundWidth - 1;
		if ( gridx > gdz )
		{
			gridx = gdz;
		}
		
		// リストから、同じ位置にある箱を削除.
		List<UnityEngine.Transform> wallTrsList = battleManager.getWallTransform();
		// The list is walked backwards so that removing a wall does not skip the next one. Any
		// wall already in the target cell is removed and destroyed before the new one is placed.
		for ( int i=wallTrsList.Count-1; i>=0; i-- )
		{
			UnityEngine.Transform wTrans = wallTrsList[i];
			if ( wTrans != null )
			{
				Vector3 ptWall = wTrans.position;
				if ( GroundManager.GetGroundX( ptWall.x ) == gridx &&
				    GroundManager.GetGroundZ( ptWall.z ) == gridz )
				{
					battleManager.deleteWallTransform( wTrans );
					UnityEngine.Object.Destroy( wTrans.gameObject );
				}
			}
		}
		
		Vector3 pos = GroundManager.GetPos( gridx, gridz );
		UnityEngine.GameObject wall = new UnityEngine.GameObject( "Wall" );
		wall.tag = "Wall";
		UnityEngine.Transform tr = wall.transform;
		tr.position = pos;
		// The wall is parented under the battle manager's group for other objects and tagged
		// "Wall".
		tr.parent = battleManager.Group_Other;
		
		ObjectWall body = wall.AddComponent< ObjectWall >();
		body.Initialize( wall_time );
		
		// 起こすと同時にダメージを受けるか
		bool bBreakWallFlag = false;
		// Every member of both sides within 0.75 of the wall center in both x and z is hit as the
		// wall appears.
		List<CharaBehavior> targetList = battleManager.GetMemberList( eCharaType.ALL, true, false, true );
		float fRadious = 0.75f;
		for ( int i = 0; i < targetList.Count; i++ )
		{
			CharaBehavior target = targetList[i];
			Vector3 tPos = target.cachedTransform.position;
			if ( UnityEngine.Mathf.Abs( pos.x - tPos.x ) <= fRadious &&
			    UnityEngine.Mathf.Abs( pos.z - tPos.z ) <= fRadious )
			{
				// All wall hits ignore the no-push state. Characters with BREAKINWALL take the
				// damage with no push and mark the wall to break; others are pushed with power 2.0
				// and also ignore walls, so they can be pushed out of the cell.
				long atkflag = Constants.AddAttackFlag( 0, ATTACK_FLAG.IGNORENOTPUSH );
				if ( Constants.GetActionFlag(target._param.Aparam, ACTION_FLAG.BREAKINWALL) )
				{
					// 吹っ飛ばされるぞ
					bBreakWallFlag = true;
					
					// Without an attacker, the damage is dealt as Force through the shared
					// AttackOther; with one, it is dealt as the attacker's skill damage.
					if ( attacker == null )
					{
						CharaBehavior.AttackOther( eDamageType.Force, target, damage, 0.0f, atkflag );
					}
					else
					{
						attacker.Attack( eDamageType.Skill, target, damage, 0.0f, atkflag );
					}
				}
				else
				{
					if ( attacker == null )
					{
						CharaBehavior.AttackOther( eDamageType.Force, target, damage, 2.0f, Constants.AddAttackFlag( atkflag, ATTACK_FLAG.IGNOREWALL ) );
					}
					else
					{
						attacker.Attack( eDamageType.Skill, target, damage, 2.0f, Constants.AddAttackFlag( atkflag, ATTACK_FLAG.IGNOREWALL ) );
					}
				}
			}
		}
		
		if ( bBreakWallFlag )
		{
			// A wall that a BREAKINWALL character stood in breaks after a random 1.1 to 2.0
			// seconds.
			float randomTime = UnityEngine.Random.Range( 1.1f, 2.0f );
			body.setBreak(0, randomTime, 0.3f );
		}
	}

	// ダメージ床.
	private void Exec_CREATE_TRAP( bool motionEnd )
	{
		// The trap is placed once per skill; later frames return at once.
		if (_bAttack)
			return;
		
		if( motionEnd || this._bAttackReq )
		{
			BattleParam bparam = this._chara._param;
			
			// Trap damage is the floored product of skill attack, skillparam1, chain rate and
			// status attack. Example: 100 × 1.5 × 1.0 × 1.2 = 180.
			int attack = Mathf.FloorToInt( bparam.skillAtk * bparam.skillparam1 * this._chara._skillChainRate * bparam.statusAtk );
			
			// The trap goes one grid column lower in x than the caster, in the same z row.
			Vector3 pos = GroundManager.GetPos(this._chara.GroundX() - 1, this._chara.GroundZ());
			UnityEngine.GameObject tool = new UnityEngine.GameObject( "Trap");
			tool.transform.parent = this._battleManager.Group_Other;
			tool.transform.position = pos;
			ObjectTrap body = tool.AddComponent< ObjectTrap >();
			// The trap's second value is skillparam2 scaled by the chain rate.
			body.Initialize( this._chara, attack, bparam.skillparam2 * this._chara._skillChainRate );
			
			this._bAttack = true;
			this._bAttackReq = false;
		}
	}

	// HP回復
	internal enum eHealTarget
	{
		Own,		// 自分にスキル
		All,		// 全体にスキル
		Rand,		// ランダムに１体スキル
		Weak,		// もっともHPの少ないキャラ
	}
	// 補助きのうの種類
	internal enum eHealMode
	{
		Life,					// 体力回復
		Support,				// 性質アップ
		Addition,				// ステータスアップ
		Shield,					// ダメージシールド.
		LifeAndSupport_Attack,	// Lifeと攻撃アップ.
		LifeAndSupport_Defense,	// Lifeと防御アップ.
		LifeAndSupport_Strength,// Lifeと筋力アップ.
		SupportTarget,			// ターゲットサポート.
		SupportPlus,			// ターゲットサポートプラス.

	}
	/// <summary>
	/// Heal, support, addition and shield skills all go through here; the target and mode choose
	/// the effect, and the cure sound plays once, on the first frame _bAttack is true.
	/// </summary>
	private void Exec_HEAL(bool motionEnd, eHealTarget target, eHealMode mode, SKILL_TYPE skill_type )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_HEAL( motionEnd, ref this._bAttack, ref this._bAttackReq, target, mode, skill_type );

			// SE.
			if ( this._bAttack && !this._bSeHit ){
				this._sePlayer.PlaySE("SE_MAGIC_CURE_01");
				this._bSeHit = true;
			}
		}
	}

	// キャラクターをおびき寄せる
	private void Exec_GATHER(bool motionEnd)
	{
		if (_bAttack)
			return;
		
		if( motionEnd || this._bAttackReq )
		{
			// 相手キャラクターを取得
			eCharaType enemyType = (this._chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;
			List< CharaBehavior > enemyList = this._battleManager.GetMemberList( enemyType, true, false, true );
			// Every opposing member returned by GetMemberList is told to target this character,
			// once, at the hit request or when the motion ends.
			enemyList.ForEach(chr => chr.RequestEnemyTarget(this._chara, true, false) );
			
			this._bAttack = true;
			this._bAttackReq = false;
		}
	}


	// 天使 召喚
	private void Exec_SUMMON(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SUMMON( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// ダメージを受けていたら近距離.
	private void Exec_DAMAGED_ATTACK(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_DAMAGED_ATTACK( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// ダメージを受けていたら遠距離.
	private void Exec_DAMAGED_SHOOT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_DAMAGED_SHOOT( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 被弾時サポート.
	private void Exec_DAMAGED_SUPPORT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_DAMAGED_SUPPORT( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 近距離.
	private void Exec_ATTACK_FRONT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			bool bSEHit = this._bAttackReq;
			this._SkillUtil.Exec_ATTACK_FRONT( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( !this._bSeHit ){
				if ( motionEnd || bSEHit )
				{
					this._sePlayer.PlaySE("SE_HISSATSU_HIT_01", this._chara.cachedTransform.position );
					this._bSeHit = true;
				}
			}
		}
	}

	// 味方に複数バフ.
	private void Exec_LOCKED_SUPPORT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_LOCKED_SUPPORT( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}
	// 敵に複数デバフ.
	private void Exec_LOCKED_CURSE(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_LOCKED_CURSE( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 継続回復.
	private void Exec_REGENERATION(bool motionEnd, eHealTarget target )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_REGENERATION( motionEnd, ref this._bAttack, ref this._bAttackReq, target );
		}
	}

	// ランダムに画面内に移動して範囲攻撃
	private void Exec_ATTACK_HIGHJUMP(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_HIGHJUMP( motionEnd,
			                                    ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 味方に複数回復.
	private void Exec_LOCKED_HEAL(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			bool bSeStart = false;
			this._SkillUtil.Exec_LOCKED_HEAL( motionEnd,
			                                 ref this._bAttack, ref this._bAttackReq, ref this._bEndReq, ref bSeStart );

			// The routine reports each start through bSeStart. The first plays the start sound,
			// and later ones play the cure sound, because _bSeHit is already set.
			if ( bSeStart ){
				if ( !this._bSeHit ){
					this._sePlayer.PlaySE("SE_HISSATSU_START_01", this._chara.cachedTransform.position );
					this._bSeHit = true;
				}else{
					this._sePlayer.PlaySE("SE_MAGIC_CURE_01");
				}
			}
		}
	}

	// 上空から飛んできてドカンと爆風.
	private void Exec_FALL_AREA(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_FALL_AREA( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 飛び道具（縦）
	private void Exec_SHOOT_FRONT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			// Same request capture as the other shot routines, so the sound follows the request
			// that was present before the util call.
			bool bSEHit = this._bAttackReq;
			this._SkillUtil.Exec_SHOOT_FRONT( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( !this._bSeHit ){
				if ( motionEnd || bSEHit )
				{
					string soundname = "SE_HISSATSU_HIT_01";
					WeaponKind weapon_type = this._chara._param.WeaponParam != null ? this._chara._param.WeaponParam.type : WeaponKind.OTHER;
					if ( this._chara._param.genderType == GENDER_TYPE.Kraken ){
						// イカ
						soundname = "SE_GIANTSQUID_SHOOT_R";
					}else{
						// 銃
						if ( weapon_type == WeaponKind.GUN ){
							soundname = "SE_GUN_WAZA";
						}
						// ライフル.
						else if ( weapon_type == WeaponKind.RIFLE ){
							soundname = "SE_RIFLE_WAZA";
						}
					}
					this._sePlayer.PlaySE( soundname, this._chara.cachedTransform.position );
					this._bSeHit = true;
				}
			}
		}
	}

	// スナイパースナイプ.
	private void Exec_SNIPE_AREA(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			bool bSEHit = this._bAttackReq;
			this._SkillUtil.Exec_SNIPE_AREA( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( !this._bSeHit ){
				if ( motionEnd || bSEHit )
				{
					string soundname = "SE_HISSATSU_HIT_01";
					WeaponKind weapon_type = this._chara._param.WeaponParam != null ? this._chara._param.WeaponParam.type : WeaponKind.OTHER;
					if ( this._chara._param.genderType == GENDER_TYPE.Kraken ){
						// イカ
						soundname = "SE_GIANTSQUID_SHOOT_R";
					}else{
						// 銃
						if ( weapon_type == WeaponKind.GUN ){
							soundname = "SE_GUN_WAZA";
						}
						// ライフル.
						else if ( weapon_type == WeaponKind.RIFLE ){
							soundname = "SE_RIFLE_WAZA";
						}
					}
					this._sePlayer.PlaySE( soundname, this._chara.cachedTransform.position );
					this._bSeHit = true;
				}
			}
		}
	}

	// 鉄壁ガード
	private void Exec_STEEL_GUARD(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_STEEL_GUARD( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 飛び道具＋フラグ攻撃.
	private void Exec_SHOOT_CURSE(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_CURSE( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 近距離＋フラグ攻撃.
	private void Exec_ATTACK_CURSE(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_CURSE( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 近距離＋フラグ攻撃.
	private void Exec_SHOOT_SET(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_SET( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 魔法陣組み 4マスバインド.
	private void Exec_MAGIC_CIRCLE(bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_MAGIC_CIRCLE( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 火炎噴射.
	private void Exec_ATTACK_BREATH(bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_BREATH( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( this._bAttack && !this._bSeHit ){
				this._sePlayer.PlaySE("SE_HISSATSU_HIT_01", this._chara.cachedTransform.position );
				this._bSeHit = true;
			}
		}
	}

	// アーマーブレイク　コンボ攻撃.
	private void Exec_ARMOR_BREAK(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ARMOR_BREAK( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );

			// SE.
			if ( this._bAttack && !this._bSeHit ){
				this._sePlayer.PlaySE("SE_HISSATSU_HIT_01", this._chara.cachedTransform.position );
				this._bSeHit = true;
			}
		}
	}

	// ナックルラッシュ.	
	private void Exec_KNUCKLE_RUSH(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_KNUCKLE_RUSH( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// ランダムターゲット射撃.
	private void Exec_SHOOT_REPEAT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			bool bSENormal = false;
			this._SkillUtil.Exec_SHOOT_REPEAT( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq, ref bSENormal );

			// SE.
			if ( bSENormal ){
				string soundname = "SE_HISSATSU_HIT_01";
				WeaponKind weapon_type = this._chara._param.WeaponParam != null ? this._chara._param.WeaponParam.type : WeaponKind.OTHER;
				if ( this._chara._param.genderType == GENDER_TYPE.Kraken ){
					// イカ
					soundname = "SE_IKA_SUMI2";
				}else if ( weapon_type == WeaponKind.GUN ){
					// 銃
					soundname = "SE_GUN_SHOT_01";
				}else if ( weapon_type == WeaponKind.RIFLE ){
					// ライフル.
					soundname = "SE_RIFLE_GUN2";
				}
				this._sePlayer.PlaySE( soundname, this._chara.cachedTransform.position );
			}
		}
	}

	// 敵が複数のマグネット.
	private void Exec_LOCKED_MAGNET(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_LOCKED_MAGNET( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}


	// 飛び道具リピート.
	private void Exec_SHOOT_SPREAD( bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_SPREAD( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 投げ/崩し.
	private void Exec_ATTACK_THROW(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_THROW( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// シザースクロス.
	private void Exec_SHOOT_DOUBLE( bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_DOUBLE( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 回復液チラシ.
	private void Exec_SHOOT_HEAL( bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_HEAL( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// ダメージ床作成.
	private void Exec_DAMAGE_AREA( bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_DAMAGE_AREA( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// フォーメーション.
	private void Exec_PCOMMAND( bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			// The formation routine only reports its end; it has no hit flags.
			this._SkillUtil.Exec_PCOMMAND( motionEnd, ref this._bEndReq );
		}
	}

	// 爆弾投下.
	private void Exec_BOMB_THROW( bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_BOMB_THROW( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// アレイの防御.
	private void Exec_DUAL_SPIRAL( bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_DUAL_SPIRAL( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// カイザー　ろーかぁ せんじょーが眠c（ｒｙ.
	private void Exec_SHOOT_LASER( bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_LASER( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// デバフ対象CS8 CS9.
	private void Exec_TARGET_CURSE(bool motionEnd)
	{
		this._SkillUtil.Exec_TARGET_CURSE( motionEnd, ref this._bAttack, ref this._bAttackReq );
	}
	private void Exec_LOCKED_TARGET_CURSE(bool motionEnd)
	{
		this._SkillUtil.Exec_LOCKED_TARGET_CURSE( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
	}

	// ターゲット対象射撃.CS10.
	private void Exec_SHOOT_TARGET( bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			bool bSEHit = this._bAttackReq;
			this._SkillUtil.Exec_SHOOT_TARGET( motionEnd, ref this._bAttack, ref this._bAttackReq );

			// SE.
			if ( motionEnd || bSEHit ){
				if ( !this._bSeHit ){
					string soundname = "SE_HISSATSU_HIT_01";
					WeaponKind weapon_type = this._chara._param.WeaponParam != null ? this._chara._param.WeaponParam.type : WeaponKind.OTHER;
					if ( this._chara._param.genderType == GENDER_TYPE.Kraken ){
						// イカ
						soundname = "SE_GIANTSQUID_SHOOT_R";
					}else if ( weapon_type == WeaponKind.GUN ){
						// 銃
						soundname = "SE_GUN_WAZA";
					}else if ( weapon_type == WeaponKind.RIFLE ){
						// ライフル.
						soundname = "SE_RIFLE_WAZA";
					}
					this._sePlayer.PlaySE( soundname, this._chara.cachedTransform.position );
					this._bSeHit = true;
				}
			}
		}
	}

	// マナ贈呈.CSDX.
	private void Exec_MANA_PRESENT( bool motionEnd )
	{
		this._SkillUtil.Exec_MANA_PRESENT( motionEnd, ref this._bAttack, ref this._bAttackReq );
	}

	// ターゲットサポート.CSDX.
	private void Exec_HEAL_TARGET(bool motionEnd, TARGET_TYPE target, eHealMode mode, int target_num, bool jobCheck, int jobparam, bool weaponCheck, long weaponflag, SKILL_TYPE skill_type )
	{
		// SUPPORT_TARGET, SHIELD_TARGET and SUPPORT_PLUS pass their target rules straight through;
		// the cure sound plays once per start.
		this._SkillUtil.Exec_HEAL_TARGET( motionEnd, ref this._bAttack, ref this._bAttackReq, target, mode, target_num, jobCheck, jobparam, weaponCheck, weaponflag, skill_type );

		// SE.
		if ( this._bAttack && !this._bSeHit ){
			this._sePlayer.PlaySE("SE_MAGIC_CURE_01");
			this._bSeHit = true;
		}
	}

	// ターゲットバースト（サポート）.CSDX.
	private void Exec_LOCKED_SUPPORT_TARGET(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_LOCKED_SUPPORT_TARGET( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// ターゲットバースト（磁石）.CSDX.
	private void Exec_LOCKED_MAGNET_LINE(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_LOCKED_MAGNET_LINE( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 反動回復.CSDX.
	private void Exec_REACTIVE_HEAL(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_REACTIVE_HEAL( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// フィールドチェンジ.CSDX.
	private void Exec_FIELD_CHANGE(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_FIELD_CHANGE( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// マジックランダム.CSDX.
	private void Exec_MAGIC_RANDOM(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_MAGIC_RANDOM( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// マナ循環.CSDX.
	private void Exec_MANA_CYCLE(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_MANA_CYCLE( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// ターゲットジャンプ（フォーメーション付き）.CSDX.
	private void Exec_HIGHJUMP_TARGET(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_HIGHJUMP_TARGET( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 障害物を叩く.CSDX.
	private void Exec_ATTACK_WALL(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_WALL( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 警戒と伝令.CSDX.
	private void Exec_SHOOT_ALERT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_ALERT( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 設置・区域.CSDX.
	private void Exec_SET_AREA(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SET_AREA( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 制御（モードランチャー）.CSDX.
	private void Exec_MODE_LAUNCHER(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_MODE_LAUNCHER( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 共鳴 響音（消音）.CSDX.
	private void Exec_ECHO_AREA(bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ECHO_AREA( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 活力充填（強制結合）.CSDX.
	private void Exec_HEAL_UNION(bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_HEAL_UNION( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );

			// SE.
			if ( this._bAttack && !this._bSeHit ){
				this._sePlayer.PlaySE("SE_MAGIC_CURE_01");
				this._bSeHit = true;
			}
		}
	}

	// フィールド移動.CSDX.
	private void Exec_ADD_FUNNEL(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ADD_FUNNEL( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// フォーム変更(特殊強化１).CSDX.
	private void Exec_CHANGE_FORM(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_CHANGE_FORM( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}
	
	// フォーム変更2(特殊強化2）.CSDX.
	private void Exec_CHANGE_FORM2(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_CHANGE_FORM2( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 時間差落下.CSDX.
	private void Exec_INTERVAL_FALL(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_INTERVAL_FALL( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// セムテックス爆発.CSDX.
	private void Exec_SHOOT_SEMTEX(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_SEMTEX( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 高跳躍.CSDX.
	private void Exec_ATTACK_HIGHJUMP2(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ATTACK_HIGHJUMP2( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 同行行動(本体が）.CSDX.
	private void Exec_FLAG_ATTACK(bool motionEnd )
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_FLAG_ATTACK( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// チェインアタック（連続攻撃）.CSDX.
	private void Exec_SHOOT_CHAIN(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_CHAIN( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 妨害射撃.CSDX.
	private void Exec_CHARGE_SHOOT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_CHARGE_SHOOT( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// ヨーヨーアタック.CSDX.
	private void Exec_SHOOT_YOYO(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_YOYO( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// タックル（タゲ付き直線）.CSDX.
	private void Exec_CHARGE_FRONT(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
            this._SkillUtil.Exec_CHARGE_FRONT(motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq);
		}
	}

	// フィールド移動２.CSDX.
	private void Exec_ADD_FUNNEL2(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ADD_FUNNEL2( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 範囲サポート.CSDX.
	private void Exec_SUPPORT_AREA(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SUPPORT_AREA( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 当たり判定単体エンチャント(根性）.CSDX.
	private void Exec_ENCHANT_GUTS(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_ENCHANT_GUTS( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// ダメージ感知エリア.CSDX.
	private void Exec_MAKE_AREA(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_MAKE_AREA( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// デバフ一匹射撃.CSDX.
	private void Exec_SHOOT_PRIORITY(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_SHOOT_PRIORITY( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 被弾時周+範囲攻撃.CSDX.
	private void Exec_DAMAGED_ATTACK_ALL(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_DAMAGED_ATTACK_ALL( motionEnd, ref this._bAttack, ref this._bAttackReq );
		}
	}

	// 妨害射撃(拡散).CSDX.
	private void Exec_CHARGE_SPREAD(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_CHARGE_SPREAD( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 鉄壁＋行動.
	private void Exec_STEEL_GUARD_MOVE(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_STEEL_GUARD_MOVE( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}

	// 反射バリア.
	private void Exec_REFLECTION_BARRIER(bool motionEnd)
	{
		if( this._SkillUtil != null )
		{
			this._SkillUtil.Exec_REFLECTION_BARRIER( motionEnd, ref this._bAttack, ref this._bAttackReq, ref this._bEndReq );
		}
	}
	
	//----------------------------------------------------------
	
	private bool _bAttack;
	/// <summary>
	/// Set when the hit moment has come, from an animation event or from the util; the util clears
	/// it once the effect is applied.
	/// </summary>
	private bool _bAttackReq;
	/// <summary>
	/// Raised by skill routines that decide their own end; Execute completes the skill when it is
	/// set.
	/// </summary>
	private bool _bEndReq;
	/// <summary>
	/// Keeps each start's hit sound to a single play.
	/// </summary>
	private bool _bSeHit;
	
	/// <summary>
	/// Emptied at every skill start.
	/// </summary>
	private List<int> _targetList = new List<int>();
	
	/// <summary>
	/// Set by ExecSkill when a non-looping motion ends.
	/// </summary>
	private bool _inner_finishFlag;
	/// <summary>
	/// Name of the current pattern motion, read by Execute to detect when that motion ends.
	/// </summary>
	private string _skillMotionName = string.Empty;
	
	/// <summary>
	/// Total starts, followed by starts caused by the timer and by damage; the last two switch the
	/// auto triggers from their first-use values to their regular values.
	/// </summary>
	private int _nSkillNum;		// 通常でどのスキルを使ったか
	private int _nSkillNum_time;// 時間でどのスキルを使ったか
	private int _nSkillNum_damage;// ダメージでどのスキルを使ったか

	/// <summary>
	/// Destroyed when the skill completes or the character dies.
	/// </summary>
	private UnityEngine.GameObject	_effectGameObj;
	
	/// <summary>
	/// Elapsed and required charge time; the charge is over when elapsed reaches required.
	/// </summary>
	private float		 _fSkillAccumulatePassTime;
	private float		 _fSkillAccumulateAllTime;
	
	/// <summary>
	/// Result of hitSkill for the current start.
	/// </summary>
	private int _nSkillTargetNum;
	
	/// <summary>
	/// Created per start from the skill type; it does the actual work of each skill type.
	/// </summary>
	private bhSkillUtil _SkillUtil;	// 特殊スキル用.

	private BattleBossPattern _execPattern;	// 実行中のパターン.
	/// <summary>
	/// Indexes the step list of _execPattern; nextPattern ends the pattern when this index reaches
	/// the list count.
	/// </summary>
	private int _execSkillIndex;	// 実行中のパターンを何番目まで実行したか.

	/// <summary>
	/// Seconds left before an enemy's next timed skill; it may go negative until the next start
	/// redraws it.
	/// </summary>
	private float _skillTime;	// スキルタイムのインターバル.
	/// <summary>
	/// Set when the timer caused the current start, and cleared in nextPattern and finishTask.
	/// </summary>
	private bool _bSkillAutoTime; // 時間から自動的に発動した.
	private bool _bSkillDamageAutoTime; // ダメージから自動的に発動した.
}
