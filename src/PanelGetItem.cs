/*
 * Plays the item-get effect for one reward and holds until the player dismisses it. The caller
 * runs InitEffect, which fills the name and icon, prepares an optional message panel and stays
 * hidden, and then SetEffect, which shows both and starts Playing. The caller then polls
 * IsEffectEnd and finally calls DestroyEffect. Update and Tap move _state from Playing to TapWait,
 * passing through FirstMsg when a first-time description is due, and a tap in TapWait reaches
 * Done.
 */
using UnityEngine;

public class PanelGetItem : MonoBehaviour
{
	//ステート
	private enum EffectState {
		/// <summary>
		/// Max marks an effect that is not yet initialised and StandBy one that InitEffect has
		/// prepared; only Playing and TapWait respond to taps.
		/// </summary>
		StandBy,    // スタンバイ
		Playing,    // アニメーション中
		FirstMsg,	// 初回メッセージ表示中
		TapWait,    // エフェクト止めてど待機中
		Done,       // エフェクトアニメーション終了
		Max,
	};

	public CommonItemIcon _commonItemIcon = null;
	public UILabel[] _txtItemName = null;

	//------------------------------------------
	//serialized
	//------------------------------------------
	public BoxCollider _collider = null;

	//------------------------------------------
	//private
	//------------------------------------------
	private GameObject	_itemInfo;
	private string		_msg;
	private float		_counter;
	private EffectState	_state;

	bool _showFirstMsg = false;

	//====================================================================
	//mono
	//====================================================================
	void Awake()
	{
		_itemInfo = null;
		_msg = string.Empty;
		_counter = 0;
		_showFirstMsg = false;
		_commonItemIcon.gameObject.SetActive(false);
		_txtItemName[0].text = string.Empty;
		_txtItemName[1].text = string.Empty;
		_state = EffectState.Max;	// 何もない状態
	}
	
	//更新
	void Update () 
	{
		//エフェクトステート監視
		switch( _state )
		{
		case EffectState.Playing:
			
			// _counter measures time since SetEffect and gates early taps in Tap.
			_counter += Time.deltaTime;
			//エフェクトが再生終了したら解放待ち状態にする・・・Update()を止めようとしたがチカラ入れすぎでやめ
			if(this.gameObject.GetComponent<Animation>().isPlaying == false)
			{
				// The animation ending moves the state on even without a tap; the first-time flag
				// is cleared before the description is shown, so it appears once.
				if(_showFirstMsg)
				{
					_state = EffectState.FirstMsg;
					_showFirstMsg = false;
					SetFistMsg();

				}
				else
				{
					_state = EffectState.TapWait;
				}
			}
			break;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void InitEffect( ItemDetail item, string msg )
	{
		string fname;
		string name;
		
		ItemTreasureBox.GetIconName( item, out fname, out name );
		// The label reads the item name, then " x " and the amount, and is written to every entry
		// of _txtItemName.
		name += " x " + item.val;

		for ( int i = 0; i < _txtItemName.Length; i++ )
		{
			_txtItemName[i].text = name;
		}

		_commonItemIcon.gameObject.SetActive(false);
		// The icon appears only when a file name was found.
		if ( fname.Length > 0 )
		{
			_commonItemIcon.gameObject.SetActive(true);
			_commonItemIcon.Initialize( item.type, item.id, null, null);
		}

		//ポップアップを生成せずに、イベントで命令をする
		_msg = string.Empty;
		if( msg!=null && msg.Length>0 )
		{
			// The message panel is created as a sibling under the same parent, moved to z -1 to
			// draw in front, and hidden until SetEffect.
			Transform parent = gameObject.transform.parent;
			_itemInfo = NGUITools.AddChild( parent.gameObject, Resources.Load( "2D/Prefab/Map/Panel_GetItem_Info" ) as GameObject );
			//描画の都合上こうしておく。でなくとも問題。なくとも問題
			Vector3 lp = _itemInfo.transform.localPosition;
			lp.z = -1;
			_itemInfo.transform.localPosition = lp;

			_msg = msg;
			_itemInfo.SetActive( false );
		}
		gameObject.SetActive( false );

		// The first-time description is queued for item type item with id 3 while the
		// READ_REVIVAL_ITEM client flag is unset.
		if(item.type == TreasureKind.item && 
			item.id == 3 && 
			DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_REVIVAL_ITEM) == false)
		{
			_showFirstMsg = true;
		}
		else
		{
			_showFirstMsg = false;
		}

		
		_state = EffectState.StandBy;
		_counter = 0f;
	}

	/// <summary>
	/// エフェクトを設定
	/// </summary>
	public void SetEffect()
	{
		gameObject.SetActive( true );
		if ( _itemInfo != null )
		{
			_itemInfo.SetActive( true );
			//必要な時に発動する
			UILabel lb = _itemInfo.GetComponentInChildren<UILabel> ();
			if ( lb != null )
			{
				lb.text = _msg;
			}
		}

		_counter = 0f;
		_state = EffectState.Playing;

		_collider.enabled = true;

		// チュートリアル演出中は、特別にZの値を下げる（パネル系を画面手前に出すチュートリアルで、ボックスをタップ出来なくするため）
		if ( SequenceManager.IsTutorial() == true )
		{
			// During tutorials the collider centre is moved to z -20.
			Vector3 p = _collider.center;
			p.z = -20.0f;
			_collider.center = p;
		}

		// SE
		SoundManager.GetSePlayer().PlaySE( "SE_ITEM_GET" );
	}

	/// <summary>
	/// エフェクト終了しているかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsEffectEnd()
	{
		return ( _state == EffectState.Done );
	}

	/// <summary>
	/// エフェクトを解放
	/// </summary>
	public void DestroyEffect()
	{
		gameObject.SetActive( false );

		if ( _itemInfo != null )
		{
			NGUITools.Destroy( _itemInfo );
			_itemInfo = null;
		}

		// The message panel is a sibling, not a child, so it is destroyed separately before this
		// object.
		NGUITools.Destroy( gameObject );
	}

	//---------------------------------------
	// コールバック
	//---------------------------------------

	//タップ
	private void Tap()
	{
		switch( _state )
		{
		// Taps in the first 0.2 s after SetEffect are ignored, so the animation is known to have
		// started before it is cut short.
		case EffectState.Playing:

			// タップが速すぎるとアニメーションがまだ開始してない場合もある（このままだとずっとエフェクトが終わらず詰むことがあるので、ちゃんとエフェクトが最後まで終了するのが解っている状態で、消すかどうか選択出来るようにしておく）
			if ( _counter > 0.2f )
			{
				// エフェクト時間短縮
				gameObject.GetComponent<Animation>().Stop();

				//最終フレームに移動0ばっかだった。
				AnimationClip clip = gameObject.GetComponent<Animation>().clip;
				// Stopping alone leaves the pose part-way, so the clip is sampled at its length to
				// show the final frame.
				clip.SampleAnimation( gameObject, clip.length );

				if ( _itemInfo != null )
				{
					_itemInfo.GetComponent<Animation>().Stop();

					clip = _itemInfo.GetComponent<Animation>().clip;
					clip.SampleAnimation( _itemInfo, clip.length );
				}

				//アニメーションの止め方変えたのでタップ待ちにする。
				_counter = 1f;

				// ステート変更

				//ここでもう一つチェックを入れる
				if(_showFirstMsg)
				{
					_state = EffectState.FirstMsg;
					_showFirstMsg = false;
					SetFistMsg();

				}
				else
				{
					_state = EffectState.TapWait;
				}

			}
			break;

		// A tap while waiting ends the effect; taps in StandBy, FirstMsg or Done are ignored.
		case EffectState.TapWait:
			_state = EffectState.Done;
			break;
		}
	}

	/// <summary>
	/// 初回の復帰アイテム入手時のメッセージ
	/// </summary>
	void SetFistMsg()
	{
		//初回メッセージの表示
		FirstDesc.ShowFirstDesc( delegate()
		{
			// The callback only returns the state to TapWait, leaving the final tap to the player.
			DebugUtils.Assert ( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if (this == null) { return; }
			//直接隠さずにタップ待ちへ

			_state = EffectState.TapWait;

		}, eFirstDescID.REVIVAL_ITEM, transform.parent.gameObject, false );
	}

}
