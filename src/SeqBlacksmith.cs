/*
 * Drives the blacksmith screen through a small state machine: Awake selects Start, the first
 * Update initializes the panel and moves to Wait, and End hands control to the "Map" sequence.
 * Taps are handled only while the object is enabled, and a tap moves to End only from the None
 * state. Back moves to End directly.
 */
using UnityEngine;

public class SeqBlacksmith : MonoBehaviour {

	public PanelBlacksmith		_panelBlacksmith;
	public GameObject			_nullCommonDialog;


	private PanelCommonDialog	_commonDialog;

	private Sequense			_seq;			// シーケンス
	/// <summary>
	/// Seconds spent in the current state; SetSequence resets it.
	/// </summary>
	private float 				_sequenseTime;	// シーケンスタイマ

	private enum Sequense
	{
		None = 0,
		Start,			// パネル初期化
		Wait,			// 入力待ち
		End,			// ショートカット、シーケンス終了
		Max,
	}


	// シーケンス設定
	private void SetSequence( Sequense seq )
	{
		_seq = seq;
		_sequenseTime = 0.0f;
	}


	/// <summary>
	/// 初期化
	/// </summary>
	void Awake () {
		// シーケンス初期化
		SetSequence( Sequense.Start );

	}


	//ボタンアクションを設定
	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps taps from reaching a disabled
		// object.
		FingerGestures.OnFingerTap += Reward_OnFingerTap;
	}

	//ボタンアクションを解除
	void OnDisable()
	{
		FingerGestures.OnFingerTap -= Reward_OnFingerTap;
	}


	/// <summary>
	/// 更新
	/// </summary>
	void Update () {

		_sequenseTime += Time.deltaTime;

		switch( _seq )
		{
		case Sequense.None:
			break;
		case Sequense.Start:
			_panelBlacksmith.Initialize(  );
			SetSequence( Sequense.Wait );
			break;
		case Sequense.Wait:
			break;
		case Sequense.End:
			// The state stays End, so these calls repeat each frame while this object updates.
			SequenceManager.ShowTouchPlease( false );
			SequenceManager.ChangeSequence( "Map" );
			break;
		}
	}



	// 画面タップ時処理
	void Reward_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		switch( _seq )
		{
		case Sequense.None:
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			SetSequence( Sequense.End );
			break;
		case Sequense.End:
			break;

		}
	}

	void Back(){
			SetSequence( Sequense.End );
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
	}
}
