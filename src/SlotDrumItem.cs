/*
 * Drives one slot-reel icon that scrolls down within 30 units of its start height, changing the
 * shown mana type each time it wraps, then settles on a requested type. The caller runs
 * Initialize, then ReqRotate, then SetTarget and ReqStop (or ForceStop), and polls IsStop and
 * GetValue. Update steps the state through Rotate, StopTo and Decide, where the icon pulses in
 * scale, back to Stop. A value of 0 counts as an empty result: the stop plays the miss sound,
 * spawns no effect and gives a smaller pulse.
 */
using UnityEngine;
using System.Collections.Generic;


public class SlotDrumItem : MonoBehaviour
{
	private enum eDrumState {

		Stop = 0,
		Rotate,
		StopTo,
		Decide,

	}
	
	private static string[] _drumItemName = 
	{
			"btl_gui_jem_blue_03",
			"btl_gui_jem_green_03",
			"btl_gui_jem_purple_03",
			"btl_gui_jem_red_03",
			"btl_gui_jem_yellow_03",
			"btl_gui_jem_scrap_01",
			"btl_gui_jem_s_empty",
	};


	/// <summary>
	/// ドラムの数.
	/// </summary>
	private	const	int		_itemNum		= 7;

	private const float NORMAL_SPEED		= 450f;
	private const float SLOW_SPEED			= 300f;
	private const float DIFF_Y				= 30f;
	/// <summary>
	/// 300 / 450 is about 0.667, so the final approach to the rest position runs at two thirds of
	/// the spin speed.
	/// </summary>
	private const float SLOW_SPEED_RATE		= SLOW_SPEED / NORMAL_SPEED;

	private	Transform			_myTransform;
	private eDrumState			_state;

	private ManaIcon			_ManaIcon;

	/// <summary>
	/// イメージの変更があったときのトリガー.
	/// </summary>
	private ELEMENT_TYPE_FLAG	_value;
		
	/// <summary>
	/// 初期位置.
	/// </summary>
	private Vector3	_basePosition;

	/// <summary>
	/// 初期サイズ.
	/// </summary>
	private Vector3	_baseScale;

	/// <summary>
	/// 次回表示するキャラ.
	/// </summary>
	private ELEMENT_TYPE_FLAG	_target;

	/// <summary>
	/// STOPリクエスト.
	/// </summary>
	private	bool	_ReqStop;

	/// <summary>
	/// ものすごくhはやく止まるリクエスト.
	/// </summary>
	private	bool	_StopFast;

	private	float	_counter;

	
	public void setPanelWaveBonusEffectPrefab(GameObject obj) {
		_objPanelWaveBonusEffectPrefab = obj;
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		this._myTransform = this.transform;
		this._state = eDrumState.Stop;
		this._ManaIcon = this.GetComponent<ManaIcon>();
		this._valueIndex = 0;
		this._value = 0;
		this._target = 0;

		this._basePosition = this._myTransform.localPosition;
		this._baseScale = this._myTransform.localScale;

		this._ReqStop = false;
		this._StopFast = false;

		this._ManaIcon.chageManaType( this._value );
		
		_slotSpeed = NORMAL_SPEED;
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy() {
		this._myTransform = null;
		this._ManaIcon = null;
		
		_objPanelWaveBonusEffectPrefab = null;
	}
	
	private	List<ELEMENT_TYPE_FLAG>	_flagList;
	private	int						_valueIndex;
	private float					_slotSpeed;
	
	GameObject						_objPanelWaveBonusEffectPrefab; 
	
	public void setSpeedRate(float speed_rate){
		// For example, a rate of 2 gives 900 units per second, and the slow approach then runs at
		// 600.
		_slotSpeed = NORMAL_SPEED * speed_rate;
	}
	
	public void Initialize ( List<ELEMENT_TYPE_FLAG> flag, ELEMENT_TYPE_FLAG initVal, int index) {
		_flagList = flag;
		_value = initVal;
		_valueIndex = index;
		_ManaIcon.chageManaType( _value );
		// ゲーム開始時に止まっていると怖いので、ちょっとずらしておく
		Vector3	pos = _myTransform.localPosition;
		// The float overload of Random.Range gives an offset between -30 and +30, so reels start
		// at different heights.
		pos.y = _basePosition.y + Random.Range(-30, +DIFF_Y );
		_myTransform.localPosition = pos;
	}

	private void Update() {

		switch( this._state ) {
		case eDrumState.Stop:
			// 止まっていたいよー?
			break;

		case eDrumState.Rotate:
			// 回してー?
			Vector3 Rotate = this._myTransform.localPosition;
			
			Rotate.y -= _slotSpeed * Time.deltaTime;

			if( Rotate.y <= (this._basePosition.y - DIFF_Y) ) {
				// 最大Yまで来たら最小Yに戻し、表示を変える
				Rotate.y = Mathf.Max( (this._basePosition.y + DIFF_Y), Rotate.y + (DIFF_Y*2));
				this.NextValue();

				// With a fast stop, NextValue jumps straight to the target, so the match happens
				// on the first wrap. Otherwise the reel keeps cycling through the list until it
				// shows the target.
				if( this._ReqStop && ( this._value == this._target ) ) {
					// リクエストがあって、自分の番が来たら、止まる作業をお膳立てする
					this._state = eDrumState.StopTo;
				}
			}
			
			this._myTransform.localPosition = Rotate;
			break;

		case eDrumState.StopTo:
			// 止まって?

			Vector3 StopTo = this._myTransform.localPosition;
			
			StopTo.y -= ((this._StopFast)?_slotSpeed:( _slotSpeed * SLOW_SPEED_RATE )) * Time.deltaTime;

			if( StopTo.y <= this._basePosition.y ) {
				// 定位置についたらストップして、大きさを変えるモードに移行する
				StopTo.y = this._basePosition.y;
				
				// Length of the pulse in seconds, matched by the divisor in the Decide branch.
				this._counter = 0.2f;
				
				this._state = eDrumState.Decide;

				ExecStopEffect();
			}
			
			this._myTransform.localPosition = StopTo;
			break;

		case eDrumState.Decide:
			this._counter -= Time.deltaTime;
			if( this._counter > 0f ) {
				// The sine rises from 0 to 1 and falls back over the 0.2 s. At 0.1 s left the
				// scale peaks at twice the base, or 1.3 times for value 0.
				float scl = Mathf.Sin( ( this._counter / 0.2f ) * Mathf.PI );
				
				//効果を絞る
				if(_value==0)	this._myTransform.localScale = _baseScale * (1+scl*0.30f);
				else								this._myTransform.localScale = _baseScale * (1+scl*1.00f);
				
			} else {
				this._myTransform.localScale = this._baseScale;
				this._state = eDrumState.Stop;
			}
			break;

		default:
			//何もしないよ
			break;
		}

	}

	/// <summary>
	/// イメージの更新を行う.
	/// </summary>
	private	void NextValue() {
		
		if(_StopFast) {
			this._value = this._target;
		} else {
			int index = _valueIndex+1;
			
			// Wraps to the start of the list, so a list of 3 runs through index 0, 1, 2, 0.
			if (index>=_flagList.Count) index=0;
			
			this._value = _flagList[index];
			_valueIndex = index;
		}
		
		this._ManaIcon.chageManaType( this._value );
	}
	
	/// <summary>
	/// ドラムが止まるタイミングの処理
	/// </summary>
	private void	ExecStopEffect() {
		
		// 画面を揺らす
		CameraManager.Get().SetShake( 0.2f, 0.5f );
		
		// エフェクト生成処理
		if(this._value!=0) {
			// The effect is created as a child to pick up this reel's position, then detached so
			// it stays in place. It is destroyed after its duration plus particle lifetime.
			GameObject		spawnObj	= NGUITools.AddChild( this._myTransform.gameObject, _objPanelWaveBonusEffectPrefab );
			Transform	trans		= spawnObj.transform;
			
			trans.localPosition = new Vector3(0.0f,0.0f,-500.0f);
			
			trans.parent = null;
			ParticleSystem	particle = spawnObj.GetComponent<ParticleSystem>();
			Destroy( spawnObj, particle.duration + particle.startLifetime );
			
			SoundManager.GetSePlayer().PlaySE( "SE_SLOT_HIT" );
		} else {
			SoundManager.GetSePlayer().PlaySE( "SE_SLOT_NONE" );
		}
	}

	/// <summary>
	/// 回し始める
	/// </summary>
	public void ReqRotate() {
		this._state = eDrumState.Rotate;
		this._ReqStop = false;
		this._StopFast = false;
	}

	/// <summary>
	/// 次に止まる目標を決める
	/// </summary>
	public void SetTarget( ELEMENT_TYPE_FLAG target ) {

		this._target = target;
	}

	/// <summary>
	/// 止める
	/// </summary>
	public void ReqStop( bool fast ) {

		this._ReqStop = true;
		this._StopFast = fast;
	}

	/// <summary>
	/// 強制停止
	/// </summary>
	public void ForceStop() {
		// 止まる前にそれっぽい見た目に変更しておく
		if( this._state == eDrumState.Rotate || this._state == eDrumState.StopTo ) {
			// Moves an empty reel off 0 once before snapping. This lands on the target only when a
			// fast stop is already set, and on the next list entry otherwise.
			if(this._value == 0 && this._target != 0)
				NextValue();
			Vector3 StopTo = this._myTransform.localPosition;
			StopTo.y = this._basePosition.y;
			
			this._myTransform.localPosition = StopTo;

			this._counter = 0.2f;
			
			this._state = eDrumState.Decide;
			ExecStopEffect();
			
			// Marks the stop as fast, so IsStop reports true during the pulse.
			this._StopFast = true;
		}
	}

	/// <summary>
	/// ドラムが止まっているか否か.
	/// </summary>
	/// <returns><c>true</c>, if stop was ised, <c>false</c> otherwise.</returns>
	public bool IsStop() {
		bool IsReady = false;
		if( this._state == eDrumState.Stop ) {
			IsReady = true;
		}
		
		// A fast or forced stop counts as stopped while the pulse still plays.
		if( this._state == eDrumState.Decide && this._StopFast ) {
			IsReady = true;
		}
		
		return IsReady;
	}

	/// <summary>
	/// 現在の箱に入っているMana属性の取得.
	/// </summary>
	/// <returns>The value.</returns>
	public ELEMENT_TYPE_FLAG GetValue() {
		return this._value;
	}

	/// <summary>
	/// リクエストされた属性の取得.
	/// </summary>
	/// <returns>The value.</returns>
	public ELEMENT_TYPE_FLAG GetTarget() {
		return this._target;
	}
}
