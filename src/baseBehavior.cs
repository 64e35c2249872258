using UnityEngine;

//! キャラの振舞い(bh～)の基底クラス
/*!
キャラは振舞いを順に CheckEntry で調べ、入れたものを Execute する。
Execute が false を返すと終わりで finishTask、途中で別の振舞いに替わると Interrupted、
キャラが退場すると Terminate が呼ばれる。
*/
public class baseBehavior
{
	public eBehaviorMode mode = eBehaviorMode.Base;		//!< 振舞いの種類

	protected CharaBehavior _chara;				//!< 振舞うキャラ
	protected BattleManager _battleManager;		//!< バトルマネージャ
	protected GroundManager _groundManager;		//!< 地面マネージャ
	protected BattleEffectManager _battleEffectManager;	//!< エフェクトマネージャ
	protected SePlayer _sePlayer;				//!< SE再生
	protected bool _onProcess;					//!< 実行中か
	protected float _animetionTime;				//!< 再生中モーションの残り時間

	public baseBehavior(CharaBehavior chr)
	{
		_chara = chr;
		// The managers are taken once when the behavior is constructed.
		_battleManager = BattleManager.Get();
		_groundManager = GroundManager.Get();
		_battleEffectManager = BattleEffectManager.Get();
		_sePlayer = SoundManager.GetSePlayer();
	}

	//! 振舞いに入れるか。入れるなら true
	public virtual bool CheckEntry()
	{
		// By default a behavior never enters.
		return false;
	}

	//! 1フレーム分の処理。続けるなら true
	public virtual bool Execute()
	{
		// By default a behavior ends on its first frame.
		_onProcess = false;
		return false;
	}

	//! モーションのアクションイベント(攻撃の当たりなど)
	public virtual void ExecActionEvent()
	{
	}

	//! 処理完了時に呼ばれる
	public virtual void finishTask()
	{
		_onProcess = false;
	}

	//! 他の振舞いに割り込まれた。割り込みを受けるなら true
	public virtual bool Interrupted()
	{
		_onProcess = false;
		// By default a behavior accepts any interruption.
		return true;
	}

	//! コンティニュー時に状態を戻す
	public virtual void continueReset()
	{
	}

	//! キャラ退場時の後片付け
	public virtual int Terminate()
	{
		_onProcess = false;
		return 0;
	}

	//! 参照を外す
	public virtual void ClearBaseBehavior()
	{
		// After this, any method that uses _chara or the managers will fail, so call it only when
		// the behavior is done.
		_chara = null;
		_battleManager = null;
		_groundManager = null;
		_battleEffectManager = null;
		_sePlayer = null;
	}
}
