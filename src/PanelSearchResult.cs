/*
 * Runs a search-result presentation as a per-frame state machine. Initialize stores the parent,
 * callback name, card and effect type and opens the window. Update then loads the card's
 * whole-body texture, plays the character, success and item-text animations, fills the experience
 * gauge and, if the level rose, adds a level-up panel. An inner animation state tracks the current
 * step, and a timer that is reset at each step limits how long some steps wait. While the object
 * is enabled, taps on the touch block skip the current step; at the end the parent receives the
 * callback name through SendMessage and isFinishEffect reports true.
 */
using UnityEngine;

public class PanelSearchResult : MonoBehaviour 
{
    public GameObject	_panelWindow;		// windowのオブジェクト ※有効/無効化を行う
	public Collider		_touchBlock;		// 選択防止のオブジェクト
	public GameObject	_nullLvUp;			// レベルアップ用の
	
	// エフェクト用
	public UITexture	_chara1;			// キャラクター画像1(リセット用)
	public UITexture	_chara2;			// キャラクター画像2(エフェクト用)
	public UITexture	_chara3;			// 現状、使ってない(色替え用)
	public Animation	_animSuccess;		// 成功時のEF
	public Animation	_animChara;			// キャラクター登場EF
	public Animation	_animGetText;		// 獲得アイテムの文章が流れるEF
	public UISprite		_boxType;			// 宝箱の種類を表示する
	public UILabel      _getText;			// 獲得したアイテム
	public TweenAlpha	_getEXPTween;		// 1秒後に獲得経験値表示
	public TweenAlpha	_successTween;		// 成功リザルト表示
	public TweenAlpha	_getTextTween;		// 獲得アイテム表示
	public GameObject   _infomation;		// 表示を1/10スケールにするとき
	public GameObject	_superEffect;		// 超レアエフェクト
	public GameObject	_superTileTop;		// 超レアエフェクト(TOPタイル)
	public GameObject	_superTileBottom;	// 超レアエフェクト(BOTTOM)
	public SearchLvGage	_LvGage;			// 経験値ゲージ
	public UILabel		_rewardText;		// 報酬獲得情報表示拡張
	
	// 選択肢用
	private GameObject 	_parent;            // 親
	private string		_callbackName;      // コールバック方式
    private CardInfo	_charaData;			// 対象となるカードのデータ
	private EffectType	_type;				// エフェクトのタイプ

	private PanelLvUpSearch _lvUpSearch;	// レベルアップ表示オブジェクト
    private bool        _decided;           // 決定したか
    private bool        _destroyOnDismiss;  // ディスミスしたらオブジェクト削除するか
    
    /// <summary>
    /// _touchTime is only read here, by the tap handler, which ignores every tap while it is above
    /// zero.
    /// </summary>
    private	float _touchTimeMax		= 1;	    // タイムカウンダ減算開始値
    private float _touchTime;					// タッチされた時間
    
    
	
	// 開始関係
	private readonly string _charaAnimationName = "Special_2";			// キャラクター登場アニメ名
	/// <summary>
	/// Indexed by (int)_type - 1, so NormalSuccess (1) picks entry 0, GreatSuccess (2) entry 1 and
	/// SuperSuccess (3) entry 2; None never reaches this lookup because Initialize sends it
	/// straight to End.
	/// </summary>
	private readonly string[] _successAnimationNameList = new string[]
	{
		"Search_result_00_in",
		"Search_result_01_in",
		"Search_result_02_in"
	};
	private readonly string _getAnimationName = "BattleHissatuJimaku_1";	// 獲得した時のアニメ名
	/// <summary>
	/// Uses the same (int)_type - 1 indexing as the success animation list, so each success type
	/// shows its own box sprite.
	/// </summary>
	private readonly string[] _boxTypeNmae = new string[]
	{
		"btl_gui_tresure_info_01",			// 通常ランク発見
		"btl_gui_tresure_info_02",			// レアランク発見
		"btl_gui_tresure_info_03",			// 超レアランク発見
	};
	
	// 獲得したアイテムの文言
	private readonly string[] _getItemText = new string[]
	{
		"アイテムゲット！",
		"レアアイテムゲット！",
		"超レアアイテムゲット！",
	};
	
	
	
	// アニメーションのステータス
	private enum SearchResultState
	{
		Init,				// 初期化
		Loading,			// ローディング
		Update,				// 成功画像表示
		Result,				// 結果表示
		End,				// 終了
		
		Max,
	}
	
	// 成功をさせた判断
	public enum EffectType
	{
		None,				// 何もなし
		NormalSuccess,		// 通常成功
		GreatSuccess,		// 大成功
		SuperSuccess,		// 超成功
		
		MAX,
	}
	

	// アニメーションの状態
	private enum AnimationState
	{
		Idle,
		CharaIn,
		SuccessIn,
		TextIn,
		GetEXP,
		LevelUp,
		End,
		
		MAX,
	}

	/// <summary>
	/// Each flag records that its animation has been started, so a later "not playing" check means
	/// finished rather than not yet begun.
	/// </summary>
	private bool _isAnimChara;
	private bool _isAnimSuccess;
	private bool _isAnimText;
	private bool _isAnimTextEnd;
	
	private bool _isPlaySE;
	
	
	/// <summary>
	/// Set by a tap during GetEXP so that Update leaves that step on the next frame instead of
	/// waiting two seconds.
	/// </summary>
	private bool _getExpSkip;
	private bool _lvUpSkip;

	/// <summary>
	/// The default value is Init, and Init reads _charaData.ID, so Initialize has to run before the
	/// first Update.
	/// </summary>
	private SearchResultState _state;	// 演出の状態
	private AnimationState _animState;		// 演出の状態
	
	/// <summary>
	/// Advanced only while the outer state is Update (at the bottom of that case); each step sets
	/// it back to 0 when it moves on, so each wait is measured from the start of its own step.
	/// </summary>
	private float _animationCounter;	// 時間を計るカウンダ
	
	
	// タップイベントの登録
	void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable means a hidden or destroyed panel
		// receives no tap events.
		FingerGestures.OnFingerTap += PanelSearchResult_OnFingerTap;
	}
	
	// タップイベントの解除
	void OnDisable()
	{
		FingerGestures.OnFingerTap -= PanelSearchResult_OnFingerTap;
	}
	
	// Inspectorで指定したオブジェクトを反映する前の処理
	void Awake()
	{
		// Everything starts hidden, so nothing is visible until Initialize opens the window and
		// Update begins the effects.
		_panelWindow.SetActive(false);
		_touchBlock.enabled = false;
		_decided = false;
		_destroyOnDismiss = true;
		_animSuccess.gameObject.SetActive(false);
		_animGetText.gameObject.SetActive(false);
		_superEffect.SetActive(false);
		_superTileTop.SetActive(false);
		_superTileBottom.SetActive(false);
		
	}

	// より後に呼ばれるるもの．Awakeの後
    void Update()
    {
		switch(_state)
		{
			// 初期化
		case SearchResultState.Init:
			{
				// キャラクター画像のロード
				string charaImg = string.Format("cha_2d_whole_{0:D5}", _charaData.ID);
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Trimmed_Whole", charaImg);
				// The load request is sent once; moving to Loading stops it from being sent again
				// on the next frame.
				_state = SearchResultState.Loading;
				break;
			}
			
			// ロード中
		case SearchResultState.Loading:
			{
				// キャラクター画像のロード完了判定
				string charaImg = string.Format("cha_2d_whole_{0:D5}", _charaData.ID);
				Texture2D texture = AssetBundleManager.Get().GetObject(typeof(Texture2D), charaImg, null) as Texture2D;
				if (texture != null)
				{
					_chara1.mainTexture = texture;
					_chara2.mainTexture = texture;
					_chara2.mainTexture = texture;
					
					// ロガウトを消す
					SequenceManager.FinishTransition();

					// 画面上下からタイルが降りてくる演出
					BringIn();
					_state = SearchResultState.Update;
				}
			
				break;
			}
		case SearchResultState.Update:
			{
				switch (_animState)
				{
					// 休息
				case AnimationState.Idle:
					{
						// 0.1秒止める
						if (_animationCounter > 0.1f)
						{
							_animState = AnimationState.CharaIn;
							_animationCounter = 0;
						}
						break;
					}
					
					// キャラクター登場
				case AnimationState.CharaIn:
					{
						// アニメーション再生
						if (!_animChara.isPlaying && !_isAnimChara)
						{
							SoundManager.GetSePlayer().PlaySE("SE_SUCCESS_SLIDE");
							_animChara.Play();
							_isAnimChara = true;
							// GreatSuccess and SuperSuccess also show the top and bottom tiles;
							// NormalSuccess does not.
							if (_type != EffectType.NormalSuccess)
							{
								_superTileTop.SetActive(true);
								_superTileBottom.SetActive(true);
							}
						}
						// 再生が終わったら次の演出
						else if (!_animChara.isPlaying && _isAnimChara)
						{
							_animationCounter = 0;
							_animState = AnimationState.SuccessIn;
						}
						else if (_animationCounter > 1.0f)
						{
							_animationCounter = 0;
							_animState = AnimationState.SuccessIn;
						}
					
						break;
					}
					
					// 成功画像表示
				case AnimationState.SuccessIn:
					{
						var index = ((int)_type -1);
						var animationName = _successAnimationNameList[index];
					
						// Awake deactivated the success object, so an inactive object together
						// with a false flag means this step has not started yet.
						if (!_animSuccess.gameObject.activeSelf && !_isAnimSuccess)
						{
							//ノイズが乗らないようにBGM落とそう
							SoundManager.GetBgmPlayer().FadeOut(0.2f, 0.3f);
						
							// エフェクトを再生
							_animSuccess.gameObject.SetActive(true);
							// アニメを再生
							_animSuccess.Play(animationName);
							_isAnimSuccess = true;
						}
						// アニメ再生が終わっていたら次の
						else if (!_animSuccess.isPlaying && _isAnimSuccess)
						{
							_animationCounter = 0;
							_isPlaySE = false;
							_animState = AnimationState.TextIn;
						
							//下げたボリュームを上げる
							SoundManager.GetBgmPlayer().FadeIn(0.2f);
						
						}

						else if(!_isPlaySE)
						{// 流れ始めと同時に鳴らす
							
							AnimationClip clip = _animSuccess.GetClip(animationName);
							if(clip != null && _animSuccess[animationName] != null && _animSuccess[animationName].time > 0.28f)
							{
								var index2 = ((int)_type);
								string se = string.Format("SE_SUCCESS_0{0:D1}", index2);
								SoundManager.GetSePlayer().PlaySE(se);
								_isPlaySE = true;
							}
						}
						break;
					}
					
					// 宝箱のメニバー表示
				case AnimationState.TextIn:

					// Setup for this step runs once; the active state and _isAnimText stop it from
					// running again.
					if (!_animGetText.gameObject.activeSelf && !_isAnimText)
					{
						SoundManager.GetSePlayer().PlaySE("SE_ITEM_GET_MANY");
						
						// 超成功時に上にエフェクトを表示
						if(_type == EffectType.SuperSuccess)
						{
							_superEffect.SetActive(true);
						}
						
						
						// 宝箱の種類を表示
						var boxIndex = ((int)_type -1);
						_boxType.spriteName = _boxTypeNmae[boxIndex];
						
						// 拡張があるなら表示
						if(DataManager.search._rewardText != null
						   && DataManager.search._rewardText.Length > 0)
						{// テキスト設定
							_rewardText.cachedGameObject.SetActive(true);
							string rewardText = DataManager.search._rewardText;
							if(rewardText != null && rewardText.Length > 0)
							{
								_rewardText.text = DataManager.search._rewardText;
							}
						}
						
						_animGetText.gameObject.SetActive(true);
						_isAnimText = true;
					}
					else if (
						(_animGetText.isPlaying == false && _isAnimText && _animationCounter > 3.0f) || _isAnimTextEnd)
					{
						// 獲得経験値 主にちょいっと左から右にスライド
						_getTextTween.Play(true);
						_animationCounter = 0;
						_animState = AnimationState.GetEXP;
					}
				
					break;
					
					//  獲得経験値
				case AnimationState.GetEXP:
					// 経験値ゲージの制御
					if (!_LvGage.cachedGameObject.activeSelf)
					{
						_LvGage.cachedGameObject.SetActive(true);

						CharaResultInfo charaResult = DataManager.search._charaResult;
						
						// リボンの判定
						bool saikyoritsu = false;
						string ribonStr = string.Empty;
						// Level and expRate are summed into a single progress value; if that value
						// did not change and the current level equals the max level, the
						// max-strength flag is set.
						if(charaResult.prev.lv + charaResult.prev.expRate == charaResult.now.lv + charaResult.now.expRate
							&& charaResult.now.maxlv == charaResult.now.lv)
						{// もし、最強力だった
							saikyoritsu = true;
						}
						
						// リボンの表示情報
						ribonStr = "EXP+" + DataManager.search._expData.exp;
						
						_LvGage.SetExperience(
							charaResult.prev.lv + charaResult.prev.expRate, 
							charaResult.now.lv + charaResult.now.expRate, 
							ribonStr,
							saikyoritsu);
					}
					
					// Ends after 2 seconds, or sooner after a tap; a tap also jumps the gauge to
					// its final value before the next step.
					if (_animationCounter > 2.0f || _getExpSkip)
					{
						CharaResultInfo charaResult = DataManager.search._charaResult;
						_animationCounter = 0;
						
						// 経験値ゲージをスキップ
						if(_getExpSkip)
						{
							_LvGage.SkipExperience();
						}
						
						// レベルが上がっていたらレベルアップ表示へ
						if(charaResult.prev.lv < charaResult.now.lv)
						{
							_LvGage.resetLevelUp();
							_animState = AnimationState.LevelUp;
						}
						else
						{
							_LvGage.resetLevelUp();
							_animState = AnimationState.End;
						}
					}
					
					break;
					
					// レベルアップ
				case AnimationState.LevelUp:
					
					// テーブルの用意
					if (_lvUpSearch == null)
					{
						GameObject obj = 
							NGUITools.AddChild(_nullLvUp, Resources.Load("2D/Prefab/MaterialSearch/Panel_LvUpSearch") as GameObject);
						_lvUpSearch = obj.GetComponent<PanelLvUpSearch>();
						_lvUpSearch.SetLevelUpInfo(DataManager.search._charaResult);
					}
					// レベルアップ判定を行っているか
					else if (_lvUpSearch.IsDone())
					{
						_animState = AnimationState.End;
					}
					// サポーターが開いたら経験値ゲージを隠す
					else if (_lvUpSearch.isSupporterOpend() && _LvGage.cachedGameObject.activeSelf)
					{
							_LvGage.cachedGameObject.SetActive(false);
					}
					
					break;
					
					
					
				// Ends the inner sequence; _animState stays at End afterwards, and the tap handler
				// uses that to route taps to Touch.
				case AnimationState.End:
					_state = SearchResultState.Result;
					break;
				}	
				
				_animationCounter += Time.deltaTime;
			
				break;
			}
		// 演出終了
		case SearchResultState.Result:
	        // With a callback name, the parent is told once and the state becomes End; with no
	        // name, the state stays at Result.
	        if (_callbackName != null && _callbackName.Length > 0)
	        {   // コールバックメソッドが指定されていたらメッセージ送信
	            _parent.SendMessage(_callbackName);
				
				// コールバックして、演出終了させ宝箱や敵削除させる
				_state = SearchResultState.End;
	        }
            break;

		case SearchResultState.End:
			break;
		}
	}
	
	/*
	 * 初期化
	 * コールバック指定版
     * @param 	parent			親オブジェクト
     * @param	callbackMethod	完了時のコールバックメソッド
	 * @param   card			対象となるカードのデータ
	 * @param	type			どんな効果化
	 * 
	 */
	public void Initialize(GameObject parent, string callbackMethod, CardInfo card, EffectType type)
	{
		// For type None no texture is loaded, the state goes straight to End and Update sends no
		// callback; isFinishEffect is true at once.
		this._parent 		= parent;
		this._callbackName 	= callbackMethod;
		this._charaData		= card;
		this._type 			= type;
		
		
		_panelWindow.SetActive(true);
		_touchBlock.enabled = true;
		
		// エフェクトなしの場合一瞬で終了
		if(_type == EffectType.None)
		{
			_state = SearchResultState.End;
		}
		else
		{
			_state = SearchResultState.Init;
		}
	}
	
	/// <summary>
	/// Window登場処理
	/// </summary>
	public void BringIn()
	{
		// Called from Loading once the texture is ready; clearing _decided lets Touch act again.
		_panelWindow.SetActive(true);
		_touchBlock.enabled = true;

		_decided = false;
	}

	
	/// <summary>
	/// Window退場処理
	/// </summary>
	/// <param name="destroy">破棄するかどうか</param>
	public void Dismiss(bool destroy)
	{
	}
	
	
	/// <summary>
	/// 破棄
	/// </summary>
	public void DestroyWindow()
	{
		// The object is deactivated first, so it is hidden and its tap handler is removed through
		// OnDisable before the destroy.
		gameObject.SetActive(false);
		NGUITools.Destroy(gameObject);
	}
    
	/// <summary>
	/// 終了しているかを確認する
	/// </summary>
	/// <returns></returns>
	public bool isFinishEffect()
	{
		return (_state == SearchResultState.End);
	}
	
	
	// タッチ範囲に触れたらイベント発生
	void PanelSearchResult_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		// セーフティ
		if(_touchTime > 0) return;
		
		// レイに当たったコライダーの取得
		var hit = UICamera.lastHit;
		if(hit.collider == null) return;
		
		// タッチ限定
		if(hit.collider.name == "SearchTouchBlock")
		{
			switch(_animState)
			{
			// In CharaIn and SuccessIn a skip happens only while the animation is playing; once it
			// stops, Update moves on by itself.
			case AnimationState.CharaIn:
				{
					if(_animChara.isPlaying)
					{
						skipAnimation(_animState);
					}
					break;
				}
				
			case AnimationState.SuccessIn:
				{
					if(_animSuccess.isPlaying)
					{
						skipAnimation(_animState);
					}
					break;
				}
				
			// TextIn skips even when nothing is playing, and it sets _isAnimTextEnd so that Update
			// leaves this step on the next frame.
			case AnimationState.TextIn:
				{
					skipAnimation(_animState);
					
					// フラグを立たせる
					_isAnimTextEnd = true;
					break;
				}
			
			case AnimationState.GetEXP:
				{
					// 経験値の表示をスキップ
					if(_getExpSkip == false)
					{
						_getExpSkip = true;
					}
					break;
				}
				
			case AnimationState.LevelUp:
				{
					// レベルアップをスキップ
					if(_lvUpSkip == false)
					{
						_lvUpSkip = true;
					}
					break;
				}	
			
			// _animState remains End while the outer state goes through Result to End, so taps
			// here go to Touch, which acts only at outer End.
			case AnimationState.End:
				{
					Touch();
					break;
				}
				
			default:
				break;
			}
		}
	}
	
	
	// スキップ
	private void Touch()
    {
		// セーフティ
        if (_decided || _state != SearchResultState.End) return;
        
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
        
        
        
        _decided = true;

        if (_callbackName != null && _callbackName.Length > 0)
        {	// コールバックメソッドが指定されていたらメッセージ送信
            _parent.SendMessage(_callbackName);
        }
        else
        {	// 指定されていなかったら Window だけ消す
            Dismiss(true);
			DestroyWindow();
		}
    }
	
	// アニメーションをスキップする
	private void skipAnimation(AnimationState state)
	{
		// 再生中のアニメーション名
		string animationName = string.Empty;
		Animation animation = null;
		
		
		if(state == AnimationState.CharaIn)
		{
			animationName = _charaAnimationName;
			animation = _animChara;
		}
		else if(state == AnimationState.SuccessIn)
		{
			var index = ((int)_type -1);
			animationName = _successAnimationNameList[index];
			animation = _animSuccess;
		}
		else if(state == AnimationState.TextIn)
		{
			animationName = _getAnimationName;
			animation = _animGetText;
		}
		
		
		// 再生中のアニメーションを終了させる
		AnimationClip	clip = animation.GetClip(animationName);
						
		// アニメーションタイムを終了させる
		if(clip != null)
		{
			// A clip that is already at or past its length is left unchanged.
			float endTime = clip.length;
			
			// 再生しているタイムが終了時間を満たしていない場合
			if(animation[animationName] != null && animation[animationName].time < endTime)
			{
				animation[animationName].time = endTime;
			}
		}
	}
	
	
	// レア度の高い物が入っていた場合
    bool isRareEffect()
	{
		bool ret = false;
		if(	DataManager.search.explorer_reward != null
		   && DataManager.search.explorer_reward.Length > 0)
		{
			// The loop stops at the first null reward entry.
			for(int i = 0; i < DataManager.search.explorer_reward.Length; i ++)
			{
				if(DataManager.search.explorer_reward[i] == null)
				{
					break;
				}
			}
		}

		return ret;
	}
	
	// 超レア度の高い物が入っていた場合
	bool isSuperRareEffect()
	{
		bool ret = false;
		
		return ret;
	}
}
