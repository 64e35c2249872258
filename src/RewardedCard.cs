/*
 * Drives one reward card on screen. InitCard reads the card's rarity from DataManager, plus attack
 * and HP for character cards. It then requests the card texture from AssetBundleManager, applies
 * rarity-based back and frame textures, and may create a rarity effect panel. A coroutine polls
 * the bundle manager until the texture arrives, and the caller then calls SetCardTexture.
 * SetCardReady and BringCardIn play the In clip and DismissCard plays the Out clip, while IsCardIn
 * and IsCardOut report completion from _animState and a countdown that Update decrements.
 * DestroyCard stops loading, destroys the effect and releases the texture.
 */
using UnityEngine;
using System.Collections;

public class RewardedCard : MonoBehaviour
{
	//-------------------------------------------------------------------------------------------
	//定数定義
	//-------------------------------------------------------------------------------------------
	//アニメーション状態判別用enum
	private enum AnimState
	{
		In = 0,
		Out,
		Info,

		/// <summary>
		/// Max doubles as the idle state: while _animState is Max, Update leaves _counter
		/// untouched.
		/// </summary>
		Max
	}
	//-------------------------------------------------------------------------------------------
	//public定義(インスペクタ)
	//-------------------------------------------------------------------------------------------
	//キャラクターカード画像
	public UITexture _charaCard = null;
	//カード背面画像
	public UITexture _cardBack = null;
	//カード枠画像(レアリティ別)
	public UITexture[] _cardFrame = null;
	//攻撃力ラベル
	public UILabel _txtAtk = null;
	//HPラベル
	public UILabel _txtHP = null;
	//NEWアイコン
	public GameObject _newIcon = null;
	//-------------------------------------------------------------------------------------------
	//private定義
	//-------------------------------------------------------------------------------------------
	//演出アニメーション
	private Animation _effectAnim = null;
	//読み込まれたテクスチャのポインタ
	private Texture2D _loadedTex = null;
	//テクスチャ名
	private string _texName = string.Empty;
	//レアリティ演出オブジェクト
	private GameObject _rarityEffect = null;
	//レアリティ演出で再生中のアニメーション名
	private string _curRareAnim = string.Empty;
	//カード情報
	private CardInfo _cardInfo = null;
	//レアリティ
	private int _rarity = 0;
	//先頭に再生されるドラマ演出有り無し
	private bool _playIntroDrama = false;
	//テクスチャは使用可能になったか
	private bool _isTextureReady = false;
	//状態(アニメーション種別)
	private AnimState _animState = AnimState.Max;
	//アニメーション開始経過時間
	private float _animStartTime = 0f;
	//開始待ちカウンタ
	private float _counter = 0;
	/// <summary>
	/// Indexed directly by _rarity in SetRarityEffect; the first three entries are empty because
	/// InitCard only creates the effect panel for rarity above 2, and rarity 5, for example, plays
	/// CardGet_Rare03.
	/// </summary>
	private readonly string[] _rarityAnimName = new string[]
	{string.Empty, string.Empty, string.Empty,
		"CardGet_Rare00", "CardGet_Rare01", "CardGet_Rare03", "CardGet_Rare02"};

	private void Awake()
	{
		// Cached once and used by every In/Out clip call, so the card object needs an Animation
		// component holding both clips.
		_effectAnim = GetComponent<Animation>();
		_loadedTex = null;
		_texName = string.Empty;
		_rarityEffect = null;
		_animState = AnimState.Max;
	}

	// Update is called once per frame
	void Update ()
	{
		// The countdown only runs after BringCardIn or DismissCard sets a state; InitCard resets
		// to Max, so a freshly prepared card keeps its counter at 1.
		if (_animState != AnimState.Max)
		{
			_counter -= Time.deltaTime;
		}
	}

	void OnDisable()
	{
		if (_effectAnim != null)
		{
			// Stops any running In/Out clip whenever the card is hidden, including through
			// DestroyCard or EnableCard(false).
			_effectAnim.Stop();
		}
	}

	//カード情報を初期化
	public void InitCard(CardInfo cardInfo, GameObject nullRarityEffect, bool isNew, bool playIntro, bool isAlchemy)
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();

		// Activated first because the coroutine started at the end of this method needs an active
		// GameObject.
		gameObject.SetActive(true);

		_cardInfo = cardInfo;
		int charaID = cardInfo.ID;

		// Only character cards show attack and HP and may play the intro drama; the other types
		// only supply a rarity.
		if (cardInfo.type == CardType.Chara)
		{
			charaParameter charaParam = DataManager.chara.get(charaID);

			//ドラマ演出の有無
			_playIntroDrama = playIntro;

			_rarity = charaParam.rarity;
			
			//攻撃力・HPラベル表記
			_txtAtk.text = charaParam.iniap.ToString();
			_txtHP.text = charaParam.inihp.ToString();
			_txtAtk.cachedGameObject.SetActive(true);
			_txtHP.cachedGameObject.SetActive(true);
		}
		else
		{
			if(cardInfo.type == CardType.CharaReinforce)
			{
				charaReinParam inParam = DataManager.chara.getReinforce(charaID);
				_rarity = inParam.rarity;
			}
			else if(cardInfo.type == CardType.WeaponEvolve)
			{
				weaponEvolve evParam = DataManager.weapon.getEvolve(charaID);
				_rarity = evParam.rarity;
			}
			else if(cardInfo.type == CardType.WeaponReinforce)
			{
				weaponReinforce inParam = DataManager.weapon.getReinforce(charaID);
				_rarity = inParam.rarity;
			}
			else if (cardInfo.type == CardType.CharaLimitBreak)
			{
				charaLimitBreakParam lbParam = DataManager.chara.getLimitBreak(charaID);
				_rarity = lbParam.rarity;
			}

			_playIntroDrama = false;

			_txtAtk.cachedGameObject.SetActive(false);
			_txtHP.cachedGameObject.SetActive(false);
		}
		
		//状態初期化
		_animState = AnimState.Max;
		_animStartTime = 0f;
		// The card waits one second in total from the start of the In clip. BringCardIn subtracts
		// the start offset, so a card started at 0.33 s waits 0.67 s before IsCardIn can return
		// true.
		_counter = 1f;
		
		//テクスチャ読み込みリクエスト
		string bundle = "Bundle/Card_OrgSize";
		// ID 42 gives cha_2d_card_00042; the same name is polled in LoadCharaCard and released in
		// DestroyCard.
		_texName = string.Format("cha_2d_card_{0:D5}", charaID);
		bundleManager.LoadRequest(typeof(Texture2D), bundle, _texName);
		
		//レアリティ毎のカード
		SetRarity(_rarity);
		
		//レアリティ3以上は演出を用意
		//アルケミーの時は再生しない
		if( (_rarity > 2) && !isAlchemy )
		{
			// The effect panel is parented under the given object and stays inactive until
			// SetRarityEffect shows and plays it.
			_rarityEffect = NGUITools.AddChild(nullRarityEffect,
				Resources.Load("2D/Prefab/Reward/Panel_Rare") as GameObject);
			_rarityEffect.SetActive(false);
		}

		_curRareAnim = string.Empty;

		//NEWアイコン表示コントロール
		_newIcon.SetActive(isNew);
		
		// Rewinding both clips and sampling In at time 0 returns a reused card to its starting
		// pose after an earlier Out.
		_effectAnim.Rewind("CardGet01_In");
		_effectAnim.Rewind("CardGet01_Out");
		AnimationClip clip = _effectAnim.GetClip("CardGet01_In");
		clip.SampleAnimation(this.gameObject, 0f);
		
		//テクスチャの用意ができるまで非表示
		_charaCard.enabled = false;
		_isTextureReady = false;
		// Started by name so that StopCoroutine("LoadCharaCard") in DestroyCard can stop it.
		StartCoroutine("LoadCharaCard");
	}
	
	//カード情報を破棄
	public void DestroyCard()
	{
		//読み込み途中なら中止
		StopCoroutine("LoadCharaCard");

		// Deactivating also triggers OnDisable, which stops the card animation.
		gameObject.SetActive(false);

		_loadedTex = null;
		
		//レアリティ演出破棄。アニメ中にオブジェクトを消すのは怖いので念のため
		if (_rarityEffect != null)
		{
			_rarityEffect.SetActive(false);
			NGUITools.Destroy(_rarityEffect);
			_rarityEffect = null;
		}
		
		if (_charaCard != null)
		{
			_charaCard.mainTexture = null;
		}
		
		//テクスチャは解除
		if (AssetBundleManager.Get() != null)
		{
			// Releases the texture named by the most recent InitCard.
			AssetBundleManager.Get().ReleaseObject(typeof(Texture2D), _texName);
		}
	}
	
	//カード情報取得
	public CardInfo GetCardInfo()
	{
		return _cardInfo;
	}
	
	//カードの番号を取得
	public int GetCharaID()
	{
		return _cardInfo.ID;
	}
	
	//カード種別取得
	public CardType GetCardType()
	{
		return _cardInfo.type;
	}
	
	//ドラマ演出は再生されるか
	public bool PlayIntroDrama()
	{
		return _playIntroDrama;
	}
	
	//テクスチャは使用可能か
	public bool IsTextureReady()
	{
		return _isTextureReady;
	}

	/// <summary>
	/// Call only after IsTextureReady returns true; until LoadCharaCard finishes, _loadedTex is
	/// still null.
	/// </summary>
	public void SetCardTexture()
	{
		_charaCard.enabled = true;
		_charaCard.mainTexture = _loadedTex;
	}

	//テクスチャを取得
	public Texture2D GetCardTexture()
	{
		return _loadedTex;
	}

	//初期位置にカードを残したまま次のカードを用意
	public void SetCardReady()
	{
		//非表示の場合があるのでイネーブルにする
		if (!this.gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		// SetCardReady holds the card at this pose 0.33 s into the In clip, and BringCardIn
		// resumes the clip from the same time.
		_animStartTime = 0.33f;
		AnimationClip clip = _effectAnim.GetClip("CardGet01_In");
		clip.SampleAnimation(this.gameObject, _animStartTime);
	}

	//飛び出しから動かす
	public void BringCardIn()
	{
		//非表示の場合があるのでイネーブルにする
		if(!this.gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		_effectAnim.Play("CardGet01_In");
		// The time is set after Play so playback starts at _animStartTime: 0 for a normal card, or
		// 0.33 after SetCardReady.
		_effectAnim["CardGet01_In"].time = _animStartTime;
		_animState = AnimState.In;
		
		_counter -= _animStartTime;
	}
	
	//カードを引っ込める。次以降のカードは戻り時間を渡す
	public void DismissCard(float waitTime)
	{
		_effectAnim.Play("CardGet01_Out");

		//レアリティ演出は出てたら終了処理
		if (_rarityEffect != null)
		{
			_rarityEffect.SetActive(false);
		}

		_animState = AnimState.Out;
		// The counter is replaced rather than reduced, so IsCardOut becomes true after waitTime
		// seconds, or at the next check if waitTime is 0.
		_counter = waitTime;
	}

	//カード演出をスキップする
	public void SkipEffect()
	{
		AnimationState animState = null;

		// Only the In state can be skipped; Out, Info and idle ignore the call.
		switch (_animState)
		{
			case AnimState.In:
				//カードが飛び出してくるまで待てたら終了
				animState = _effectAnim["CardGet01_In"];
				// The first skip jumps the In clip to 0.5 s. Once the clip is past that point, a
				// skip moves the rarity animation to near its end, and this happens once per card.
				if (animState.time < 0.5f)
				{
					animState.time = 0.5f;
				}
				//レアリティ演出飛ばし
				else if (_rarityEffect != null && _curRareAnim.Length > 0)
				{
					AnimationClip clip = _rarityEffect.GetComponent<Animation>().GetClip(_curRareAnim);

					// A 3.0 s rarity clip, for example, is moved to 2.5 s unless it is already
					// past that time.
					float waitTime = clip.length - 0.5f;
					if(_rarityEffect.GetComponent<Animation>()[_curRareAnim].time < waitTime)
					{
						_rarityEffect.GetComponent<Animation>()[_curRareAnim].time = waitTime;
					}

					//レアリティ演出一度飛ばしたので飛ばさないようにする
					_curRareAnim = string.Empty;
				}
				break;
		}
	}
	
	//カードが飛び出すアニメーション待ち
	public bool IsCardIn()
	{
		// True only after the In countdown has run out and any rarity effect animation has stopped
		// playing.
		if ((_animState == AnimState.In) && (_counter <= 0f))
		{
			//レアリティ演出中は待つ
			if(_rarityEffect != null && _rarityEffect.GetComponent<Animation>().isPlaying)
			{
				return false;
			}

			return true;
		}

		return false;
	}
	
	//カードが引っ込むアニメーション待ち
	public bool IsCardOut()
	{
		if (_animState == AnimState.Out && (_counter <= 0f))
		{
			return true;
		}

		return false;
	}
	
	//演出が全て終了したかを調べる
	public bool IsAnimEnd()
	{
		// Checks only the card's own Animation, not the rarity effect.
		return !_effectAnim.isPlaying;
	}

	//カードを表示するか
	public void EnableCard(bool enable)
	{
		gameObject.SetActive(enable);
	}

	//レアリティ取得
	public int GetRarity()
	{
		return _rarity;
	}
	
	public bool isCharacterCard()
	{
		if (_cardInfo.type == CardType.Chara)
		{
			return true;
		}
		
		return false;
	}

	//レアリティカードの切り替え
	private void SetRarity(int rarity)
	{
		//レアリティ番号に直してからテクスチャ名を生成
		int rarityID = CardInfo.GetRarityIndex(rarity);
		// An index of 3, for example, loads card_reverse_v00_03; the frame below uses the same
		// index.
		string resPath = string.Format("2D/Texture/Card/card_reverse_v00_{0:D2}", rarityID);
		Texture2D tex = Resources.Load(resPath) as Texture2D;
		
		//背面
		_cardBack.enabled = false;
		_cardBack.mainTexture = tex;
		_cardBack.enabled = true;
		
		//キャラのレアリティフレーム
		resPath = string.Format("2D/Texture/Card/card_base_v00_{0:D2}", rarityID);
		tex = Resources.Load(resPath) as Texture2D;
		// Every frame image receives the same rarity texture.
		for (int i = 0; i < _cardFrame.Length; ++i)
		{
			_cardFrame[i].enabled = false;
			_cardFrame[i].mainTexture = tex;
			_cardFrame[i].enabled = true;
		}
	}
	
	//SE再生
	private void PlaySE()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CHARA_GET_01");
	}
	
	//レアリティ演出
	private void SetRarityEffect()
	{
		if (_rarityEffect == null)
		{
			return;
		}

		string animName = _rarityAnimName[_rarity];
		_rarityEffect.SetActive(true);
		_rarityEffect.GetComponent<Animation>().Play(animName);
		_curRareAnim = animName;

		SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");
	}
	
	//テクスチャ読み込み
	private IEnumerator LoadCharaCard()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		_loadedTex = null;

		//テクスチャが読み込めるまで待つ
		while(_loadedTex == null)
		{
			_loadedTex = bundleManager.GetObject(typeof(Texture2D), _texName) as Texture2D;
			yield return null;
		}

		//テクスチャレディ
		_isTextureReady = true;

		yield return null;
	}
	
	public void SetFirstWeaponEvolveInfo()
	{
		// While _animState is Info, IsCardIn and SkipEffect ignore the card. The callback sets In
		// again and shows the touch prompt, and the null check covers a component destroyed before
		// the description closes.
		FirstDesc.ShowFirstDesc(() =>
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				// Unity's overloaded equality makes a destroyed component compare equal to null.
				if (this == null)
					return;
				_animState = AnimState.In;
                SequenceManager.ShowTouchPlease(true);
			}
		,eFirstDescID.WEAPON_EVOLVE, transform.parent.gameObject, true);

		_animState = AnimState.Info;
	}
	
	public void SetFirstWeaponReinforceInfo()
	{
		// Same flow as the weapon evolve description, using the weapon reinforce entry.
		FirstDesc.ShowFirstDesc(() =>
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
					return;
				_animState = AnimState.In;
                SequenceManager.ShowTouchPlease(true);
			}
		,eFirstDescID.WEAPON_REINFORCE, transform.parent.gameObject, true);

		_animState = AnimState.Info;
	}
	
	public void SetFirstLimitBreakInfo()
	{
		// Same flow as the other descriptions, using the limit break entry.
		FirstDesc.ShowFirstDesc(() =>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
				return;
			_animState = AnimState.In;
            SequenceManager.ShowTouchPlease(true);
		}
		, eFirstDescID.LIMIT_BREAK_CARD, transform.parent.gameObject, true);

		_animState = AnimState.Info;
	}
}
