/*
 * Turns hits on nearby characters into a delayed area blast. initialize must run first: it stores
 * the attacker weakly and the settings, and parents a range marker. OnAttacked keeps the largest
 * qualifying hit within a short window. FixedUpdate counts that window down, calls Attack to hit
 * every living target in reach with a scaled copy, then starts an _interval cooldown. The area
 * unregisters from BattleManager and destroys itself when the attacker is gone or dead, or when a
 * positive time limit runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class EchoArea : MonoBehaviour    // エコーエリア.
{
    // 設定項目.
    public enum ECHO_SETTING
    {
        /// <summary>
        /// The excluded character is the hit character stored in _echoSrcChara, not _attacker.
        /// </summary>
        NOT_SCR = 0,    // 攻撃を発生させた本人は除外する.
        ALL,            // 無差別に攻撃する.

    }

    private Transform  _trasform;
    private WeakReferenceGeneric<CharaBehavior> _attacker;      // 攻撃者.
    private eCharaType _targetType;         // 攻撃対象.
    private long       _atkFlag;            // 攻撃判定フラグ.
    /// <summary>
    /// Multiplies the recorded damage in Attack, then truncates to int: 0.5 with 301 damage gives
    /// 150.
    /// </summary>
    private MemShuffle.ParamS_float _echoRate = new MemShuffle.ParamS_float(0f);// エコーによる攻撃力反映率.
	private eDamageType _kDamageType = eDamageType.Skill;// ダメージ計算式.
    private Vector3    _pos;                // 発生位置.
    private float      _radius;             // 有効半径.（大きさ）.
    private float      _timeLimit;          // 持続時間.（仕様用）.
    private GameObject _rangeMaker;         // 範囲確認用表示.

    /// <summary>
    /// Cooldown after each echo; EnableEcho is true only once it reaches zero.
    /// </summary>
    private float      _waitTime;           // 攻撃を受けた時、攻撃間隔.

    private float      _interval;           // 攻撃待ち時間.
    private long       _echoAtkFlag;        // ターゲットとする攻撃判定フラグ.
    private ECHO_SETTING _echoSetting;      // 攻撃モード.

    /// <summary>
    /// Collection window, started at 0.1 seconds by the first qualifying hit and not extended by
    /// later ones.
    /// </summary>
    private float      _echoWaitTime;       // エコー攻撃用のタイマー.
    private int        _echoDmg;            // エコー攻撃ダメージ量.
    private eDamageType   _echoDmgType;     // エコー攻撃を受けた時のダメージタイプ.
    private WeakReferenceGeneric<CharaBehavior> _echoSrcChara;     // ダメージ発生源.

	private GameObject _cachedGameObject;

	public GameObject cachedGameObject
	{
		get {
			if(_cachedGameObject == null)
			{
				_cachedGameObject = gameObject;
			}
			return _cachedGameObject;
		}
	}

	public Transform cachedTransform
	{
		get {
			if(_trasform == null)
			{
				_trasform = transform;
			}
			return _trasform;
		}
	}

	public CharaBehavior attcker { get { return _attacker == null ? null : _attacker.Target; } }
    public bool EnableEcho { get { return _waitTime <= 0.0f; } }

	/// <summary>
	/// echoSetting is cast straight to ECHO_SETTING; the marker is scaled by the radius on x and z.
	/// </summary>
	public void initialize(CharaBehavior attacker,eDamageType damage_type ,eCharaType targetType,float echoRate, Vector3 pos, float rad, float timeLimit, float interval, long atkFlag, long echoAtkFlag,int echoSetting, string effectName)
	{
		_attacker = new WeakReferenceGeneric<CharaBehavior>(attacker);
        _echoRate.Value = echoRate;
        _radius = rad;
        _kDamageType = damage_type;

        _targetType = targetType;
        _pos        = pos;
        _timeLimit  = timeLimit;
        _interval   = interval;
        _waitTime   = 0.0f;
        _atkFlag    = atkFlag;
		_echoAtkFlag= echoAtkFlag;
		_echoSetting =(ECHO_SETTING)echoSetting;
		_rangeMaker = BattleEffectManager.Get().CreateEffectObject(effectName);
        _rangeMaker.transform.localScale = new Vector3( _radius, 1.0f, _radius );
		_rangeMaker.transform.parent = cachedTransform;
		_rangeMaker.transform.localPosition = _pos;
	}

    public void OnAttacked( CharaBehavior hitChara, int dmg, eDamageType echoDmgType, long atkFlag )
    {
        if( _targetType != hitChara._type ) return;
		// Zero accepts every attack flag; otherwise the flags need a shared bit, so 0b0110 against
		// 0b0100 passes.
		if( _echoAtkFlag != 0 )
		{
			if( ( _echoAtkFlag & atkFlag ) == 0 ) return;
		}

        Vector3 charaPos = hitChara.cachedTransform.position;
        float dis = ( charaPos - _pos ).sqrMagnitude;
        // Reach adds a fifth of the scaled body radius to the area radius: body 2 × status 1.5 ×
        // 0.2 + 3 gives 3.6, compared squared as 12.96.
        float r = hitChara._param.bodyRadius * hitChara._param.statusBodyRadius * 0.2f + _radius;
        if( dis < r * r )
        {
            // Within one window only a larger hit replaces the record: 100 then 80 keeps 100,
            // while 120 would replace it.
            if( _echoWaitTime <= 0.0f || dmg > _echoDmg )
            {
                _echoDmg        = dmg;
                _echoSrcChara   = new WeakReferenceGeneric<CharaBehavior>(hitChara);
                _echoDmgType    = echoDmgType;
                if( _echoWaitTime <= 0.0f ) _echoWaitTime = 0.1f;
            }
        }
    }

	public void FixedUpdate()
	{
		// Needs initialize to have set _attacker, else this dereference fails.
		if(_attacker.Target == null || !_attacker.Target.IsAlive())
		{
			_attacker = null;
			BattleManager.Get().deleteEchoAreaTransform(this);
			Destroy(cachedGameObject);
			return;
		}
		float delta_time = BattleManager.GetDeltaTime();
        if( _waitTime > 0.0f ) _waitTime -= delta_time;

        if( EnableEcho )
		{
            // The window only counts while not cooling down, so a hit recorded during cooldown
            // fires 0.1 seconds after it ends.
            if( _echoWaitTime > 0.0f )
            {
                _echoWaitTime -= delta_time;
                if( _echoWaitTime <= 0.0f )
                {
                    Attack();
                    _echoWaitTime   = 0.0f;
                    _echoDmg        = 0;
                    // _echoSrcChara exists here because the window is only started alongside it in
                    // OnAttacked.
                    _echoSrcChara.Target = null;
                    _waitTime       = _interval;
                }
            }
        }
		// A time limit of zero or less means the area never expires.
		if(_timeLimit > Mathf.Epsilon)
		{
			_timeLimit -= delta_time;
			if(_timeLimit <= 0.0f)
			{
				BattleManager.Get().deleteEchoAreaTransform(this);
				Destroy(cachedGameObject);
				return;
			}
		}
	}

	public void Attack()
	{
		List<CharaBehavior> charaList = BattleManager.Get().GetMemberList( _targetType, true, false, true, false );// 生きているメンバー.
        if( charaList == null || charaList.Count <= 0 )
		{
			return;
		}
        // A dead source is cleared so it matches no member in the exclusion check below.
        if( _echoSrcChara.Target == null || ! _echoSrcChara.Target.IsAlive() ) _echoSrcChara.Target = null;
		CharaBehavior eescr = _echoSrcChara.Target;
		Vector3 centerPos = _pos;
		int effectIndex = 0;
		int dmg = (int)( _echoDmg * _echoRate.Value );
		// Skill-type echoes add the MOVE_WEAK flag to the effect index passed with each hit.
		if( _echoDmgType == eDamageType.Skill ) effectIndex = Constants.AddEffDmgFlag( effectIndex, EFFECT_DAMAGE_FLAG.MOVE_WEAK );

		for( int i = 0; i < charaList.Count; ++i )
		{
			CharaBehavior chara = charaList[i];
			bool attackFlag= false;
			if(chara == null)
			{
				continue;
			}
            if ( !IsEchoAttakToSrcChara() && chara == eescr )
			{
				continue;
			}
			Vector3 pos = chara.cachedTransform.position;
			float dis = (pos - centerPos).sqrMagnitude;
            float r = chara._param.bodyRadius * chara._param.statusBodyRadius * 0.2f + _radius;// 相手の半径も考慮する.
            if(dis < r * r)// 有効半径内である.
			{
				attackFlag = true;
			}
			
		    // 攻撃処理.
			if( attackFlag == true )
			{
				// Damage goes out as Force with the area's _atkFlag, whatever type was recorded.
				CharaBehavior.AttackOther( eDamageType.Force, chara, dmg, 0.0f, _atkFlag,effectIndex);
				
				EffectManager.SetParticleSystem("Prefab/BE_ChainImpact_b", chara.cachedTransform.position + GroundManager.GetOffsetEffect(), chara.BodyTransform.localScale);
				
			}
			
		}
	}

	// 最後に攻撃した敵からの衝撃波でダメージ受けるかどうか返す.
   private bool IsEchoAttakToSrcChara()
   {
		// ALL, or any other cast value, lets the source character be hit too.
		return _echoSetting != ECHO_SETTING.NOT_SCR;
   }


}// class EchoArea : MonoBehaviour
