/*
 * Drives one card in the casino high-and-low game. InitCard records the card id and type, requests
 * the character texture from the asset bundle manager and picks a back texture by rarity. For the
 * HighAndLow types, a coroutine polls for the texture and sets a flag that Update consumes to show
 * it. Opening and closing chain tween pairs whose finish handlers update _isOpen and _animState.
 * BringCardIn and DismissCard play legacy Animation clips timed by _counter, which Update counts
 * down. DestroyCard stops the polling and hands the texture back to the bundle manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class CasinoCard : MonoBehaviour
{
	#region Description

	/// <summary>
	/// InitCard scales this placeholder per card type: 0.8 for Open and Close, 0.1 for Under, and 1
	/// for anything else.
	/// </summary>
	public GameObject		_nullCharaCard;

	// カード情報
	public UITexture		_charaCard;
	public UITexture		_cardBack;
	public UITexture		_cardSecret;
	public UITexture[]		_cardFrame;
	public UILabel			_txtAtk;
	public UILabel			_txtHP;

	public TweenScale		_cardAnimation;

	public TweenScale		_cardBackAnimation;
	public TweenScale		_cardBaseAnimation;

	// カードオープン
	public TweenScale		_cardSecretTurnAnimation;

	// カードステルス
	public TweenAlpha		_cardStealthAnimation;

	// ボタン関連
	public BoxCollider		_btnCollider;
	public UIButtonMessage	_btnMessage;
	public UIButtonScale	_btnScale;
	public UIButtonColor	_btnColor;

	private GameObject		_parent;

	private CasinoCardType	_cardType;
	private int				_cardNumber;
	private bool			_isOpen;

	private int				_rarity;

	private Animation							_effectAnim;
	private Texture2D							_loadedTex;
	private string								_texName;
	private GameObject							_rarityEffect;
	private string								_curRareAnim;
	private CardInfo							_cardInfo;
	/// <summary>
	/// Indexed directly by _rarity, so valid rarities are 0 to 6; rarities 0 to 2 map to an empty
	/// clip name and only 3 through 6 name a clip.
	/// </summary>
	private readonly string[]					_rarityAnimName		= { "", "", "", "CardGet_Rare00", "CardGet_Rare01", "CardGet_Rare03", "CardGet_Rare02" };

	// とりあえずここにテクスチャパスを書く
	private readonly string[]					_cardbackTextureName	= {
		"card_reverse_v00_00",				// Nシリーズ更新前
		"card_reverse_v00_01",				// Rシリーズ更新前
		"card_reverse_v00_02",				// SRシリーズ更新前
	};
	// 伏せている方のカードテクスチャ
	private readonly string				_cardBackHideTextureName	=
		"csino_card_back_l";
	
	/// <summary>
	/// In this class only LoadCharaCard sets this to true, once the texture has arrived; Update
	/// consumes it a single time.
	/// </summary>
	private bool	_isTextureReady;

	/// <summary>
	/// Max means idle; the open/close and bring-in/dismiss methods set In and Out, and Update only
	/// runs _counter while the state is not Max.
	/// </summary>
	private AnimState						_animState;
	private float							_animStartTime;
	/// <summary>
	/// Countdown in seconds: InitCard starts it at 1.0, BringCardIn subtracts the start offset, and
	/// DismissCard replaces it with the wait time. IsCardIn and IsCardOut report completion once it
	/// reaches zero or below.
	/// </summary>
	private float							_counter;

	// カードのアニメーションデフォルトの状態 
	private enum	AnimState {
		In,
		Out,
		Info,
		Max,
	}

	#endregion

	#region Unity Methods
	//-----------------------------------------------------------------------------------------------
	//   Unity Methods
	//-----------------------------------------------------------------------------------------------
	private void Awake()
	{
		_parent = null;

		// The legacy Animation on this same object plays the CardGet01 clips; OnDisable checks it
		// for null before stopping it.
		_effectAnim = GetComponent<Animation>();
		_loadedTex	= null;
		_texName	= string.Empty;
		_rarityEffect = null;

		_isOpen	= false;

		// MAX marks the type as unset, so SetCardBack and SetInitCardBack adopt the type passed to
		// them until one is stored.
		_cardType = CasinoCardType.MAX;

		_animState	= AnimState.Max;
	}

	private void Update()
	{
		// While idle the counter is frozen, so the 1.0 second budget from InitCard is only spent
		// after a state change.
		if (_animState != AnimState.Max)
			_counter -= Time.deltaTime;

		// テクスチャが用意できているかどうか
		if (IsTextureReady())
		{
			// The texture is applied on the frame after the coroutine finds it; clearing the flag
			// stops it being reapplied every frame.
			SetCardTexture();

			_isTextureReady = false;
		}
	}

	private void OnDisable()
	{
		// エフェクトを止める
		if (_effectAnim != null)
			_effectAnim.Stop();
	}
	#endregion

	#region Public Methods
	//-----------------------------------------------------------------------------------------------
	//   Public Methods
	//-----------------------------------------------------------------------------------------------
	/**
	 * @brief	初期化
	 *  card   ... 所持していないカードのプレースフォルダにもidを
	     設定しておく必要があるので、存在チェックは行いません。
	 */
	public void InitCard(GameObject parent, int card_id, GameObject nullRarityEffect, CasinoCardType type)
	{
		_parent = parent;

		AssetBundleManager manager = AssetBundleManager.Get();

		gameObject.SetActive(true);

		_cardNumber = card_id;
		_cardType = type;

		// For id 0 or below no request is sent and _texName keeps its previous value (empty after
		// Awake), which LoadCharaCard and DestroyCard then use. For example, id 42 becomes
		// "cha_2d_card_00042" through the D5 format.
		if (card_id > 0)
		{
			string bundleName	= "Bundle/Card_OrgSize";
			_texName	= string.Format("cha_2d_card_{0:D5}", card_id);

			// テクスチャはリクエストを出しているのでそれを待つ
			manager.LoadRequest(typeof(Texture2D),
				bundleName,
				_texName);
		}

		// ナル専用
		_txtAtk.cachedGameObject.SetActive(false);
		_txtHP.cachedGameObject.SetActive(false);

		_animState = AnimState.Max;
		_animStartTime = 0.0f;
		_counter = 1.0f;

		charaParameter charaParam = DataManager.chara.get(card_id);

		int backTextureIndex = 0;

		// レアリティを取得
		if (charaParam.rarity == 3)
		{
			// Rシリーズ
			backTextureIndex = 1;
		}
		else if (charaParam.rarity >= 4)
		{
			// SRシリーズ
			backTextureIndex = 2;
		}

		// Kept for GetRarity and as the index into _rarityAnimName.
		_rarity = charaParam.rarity;

		// カードバック
		SetCardBack(charaParam.rarity, this._cardType);

		// カードは新フォーマットしか使っていないので処理なし

		_curRareAnim = string.Empty;

		// Only Open, Close and Under start the polling coroutine. For any other type _charaCard
		// stays disabled, because nothing else in this class sets _isTextureReady.
		if (_cardType == CasinoCardType.HighAndLow_Close ||
			_cardType == CasinoCardType.HighAndLow_Open)
		{
			_nullCharaCard.transform.localScale	 = new Vector3(0.8f, 0.8f, 1f);

			// 最初は非表示
			_charaCard.enabled = false;

			_isTextureReady = false;

			StartCoroutine("LoadCharaCard");
		}
		else if (_cardType == CasinoCardType.HighAndLow_Under)
		{
			_nullCharaCard.transform.localScale = new Vector3(0.1f, 0.1f, 1f);

			_charaCard.enabled = false;

			_isTextureReady = false;

			StartCoroutine("LoadCharaCard");
		}
		else
		{
			_nullCharaCard.transform.localScale = new Vector3(1f, 1f, 1f);

			_charaCard.enabled = false;

			_isTextureReady = false;
		}
	}

	/**
	 * @brief 保持しているテクスチャを破棄する
	 */
	public void DestroyCard()
	{
		// The coroutine was started by name in InitCard, so it is stopped by the same name.
		StopCoroutine("LoadCharaCard");

		gameObject.SetActive(false);

		// テクスチャ
		_loadedTex	= null;

		// エフェクト
		if (_rarityEffect != null)
		{
			_rarityEffect.SetActive(false);

			NGUITools.Destroy(_rarityEffect);

			_rarityEffect = null;
		}

		if (_charaCard != null)
			_charaCard.mainTexture	= null;

		// The release uses _texName, so a card initialized with id 0 or below releases whichever
		// name was last set.
		if (AssetBundleManager.Get() != null)
			AssetBundleManager.Get().ReleaseObject(typeof(Texture2D),
				_texName);
	}

	/**
	 * @brief テクスチャが準備できているかをチェックします
	 */
	public bool IsTextureReady()
	{
		return _isTextureReady;
	}

	/**
	 * @brief カード用のテクスチャをセットアップします
	 * 
	 * 画像の準備ができていない場合何もしません。
	 */
	public void SetCardTexture()
	{
		if (_loadedTex == null)
			return;

		_charaCard.enabled	= true;

		// Comparing names avoids reassigning mainTexture when the same texture is already shown.
		if (_charaCard.mainTexture == null || _charaCard.mainTexture.name != _loadedTex.name)
			_charaCard.mainTexture	= _loadedTex;
	}

	/**
	 * @brief カード用のテクスチャを取得します
	 */
	public Texture2D GetCardTexture()
	{
		return _loadedTex;
	}

	/**
	 * @brief カードのIDを取得
	 */
	public int GetCardNumber()
	{
		return _cardNumber;
	}

	/**
	 * @brief ドラゴンカード登場演出に備えてカードが登場した姿勢にします
	 */
	public void SetCardReady()
	{
		if (!this.gameObject.activeSelf)
			this.gameObject.SetActive(true);

		// Samples the pose 0.33 s into CardGet01_In without playing the clip. BringCardIn later
		// starts playback at this time and subtracts it from _counter, so with a counter of 1.0
		// the card counts as in after 0.67 s.
		_animStartTime	= 0.33f;

		_effectAnim.GetClip("CardGet01_In").SampleAnimation(
			this.gameObject,
			_animStartTime);
	}

	/**
	 * @brief カードを登場させます
	 */
	public void BringCardIn()
	{
		if (!this.gameObject.activeSelf)
			this.gameObject.SetActive(true);

		// In を再生
		_effectAnim.Play("CardGet01_In");

		_effectAnim["CardGet01_In"].time	= _animStartTime;

		_animState = AnimState.In;

		_counter -= _animStartTime;
	}

	/**
	 * @brief カードを退場させます
	 */
	public void DismissCard(float waitTime)
	{
		// Out を再生
		_effectAnim.Play("CardGet01_Out");

		if (_rarityEffect != null)
			_rarityEffect.SetActive(false);

		_animState = AnimState.Out;
		// Out completion depends only on this wait time, not on the length of the Out clip.
		_counter = waitTime;
	}

	/**
	 * @brief カード登場演出をスキップする
	 */
	public void SkipEffect()
	{
		if (_animState != AnimState.In)
			return;

		// カードの処理

		AnimationState	animState	= _effectAnim["CardGet01_In"];

		// A first skip jumps the In clip to 0.5 s. A later skip, past 0.5 s, moves the rarity clip
		// to 0.5 s before its end (a 2.0 s clip jumps to 1.5 s). It then clears _curRareAnim so
		// this happens only once.
		if (animState.time < 0.5f)
			animState.time = 0.5f;
		// レアリティ
		else if (_rarityEffect != null && _curRareAnim.Length > 0)
		{
			AnimationClip	clip	= _rarityEffect.GetComponent<Animation>().GetClip(_curRareAnim);

			float			maxTime	= clip.length - 0.5f;

			if (_rarityEffect.GetComponent<Animation>()[_curRareAnim].time < maxTime)
				_rarityEffect.GetComponent<Animation>()[_curRareAnim].time = maxTime;

			_curRareAnim = string.Empty;
		}
	}

	/**
	 * @brief カード登場完了
	 */
	public bool IsCardIn()
	{
		if (_animState == AnimState.In && _counter <= 0.0f)
		{
			// Even after the counter has run out, the card is not reported as in while a rarity
			// effect is still playing.
			if (_rarityEffect != null && _rarityEffect.GetComponent<Animation>().isPlaying)
				return false;

			return true;
		}

		return false;
	}

	/**
	 * @brief カード退場完了
	 */
	public bool IsCardOut()
	{
		if (_animState == AnimState.Out && _counter <= 0.0f)
			return true;

		return false;
	}

	/**
	 * @brief カードの登場アニメが完了しているか
	 */
	public bool IsAnimEnd()
	{
		// Also true when no clip has been started yet.
		return ! _effectAnim.isPlaying;
	}

	/**
	 * @brief カードの有効無効設定 GameObjectActive をショートカット
	 */
	public void EnableCard(bool enable)
	{
		this.gameObject.SetActive(enable);
	}

	/**
	 * @brief レア度を取得する 
	 */
	public int GetRarity()
	{
		return _rarity;
	}

	/**
	 * @brief キャラクターかを判定します 
	 */
	public bool isCharacterCard()
	{
		// _cardInfo is never assigned in this class, so a casino card counts as no character card.
		return _cardInfo != null && _cardInfo.type == CardType.Chara;
	}
	#endregion

	#region private Method
	//-----------------------------------------------------------------------------------------------
	//   Privateメソッド
	//-----------------------------------------------------------------------------------------------
	private void PlaySE()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CHARA_GET_01");
	}

	private void SetRarityEffect()
	{
		if (_rarityEffect == null)
			return;

		// For example, rarity 4 plays CardGet_Rare01 and rarity 5 plays CardGet_Rare03.
		string animName = _rarityAnimName[_rarity];

		_rarityEffect.SetActive(true);
		_rarityEffect.GetComponent<Animation>().Play(animName);

		_curRareAnim = animName;

		SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");
	}

	private IEnumerator LoadCharaCard()
	{
		AssetBundleManager	bundleManager	= AssetBundleManager.Get();

		_loadedTex	= null;

		// Checks once per frame and keeps looping for as long as GetObject returns no Texture2D
		// under _texName.
		while (_loadedTex == null)
		{
			_loadedTex	= bundleManager.GetObject(typeof(Texture2D),
													_texName,
													null) as Texture2D;

			yield return null;
		}

		_isTextureReady = true;

		yield return null;
	}

	private void FinishCardBackAnimation()
	{
		// A forward finish starts the face tween forward and the base tween in reverse. A reverse
		// finish either ends an opening (In becomes Max) or marks the card closed.
		if (_cardBackAnimation.direction == AnimationOrTween.Direction.Forward)
		{
			_cardAnimation.Play(true);
			_cardBaseAnimation.Play(false);
		}
		else
		{
			if ( _animState == AnimState.In )
				_animState	= AnimState.Max;
			else
				_isOpen	= false;
		}
	}

	private void FinishCardAnimation()
	{
		// Out means CloseAnimation started this; the base and back tweens then reverse, in the
		// opposite order from opening.
		if (_animState == AnimState.Out)
		{
			_cardBaseAnimation.Play(false);
			if (_cardType == CasinoCardType.HighAndLow_Close)
			{
				// 伏せた状態のカードが見える状態だったら 伏せた状態でクローズする.
				if (_cardBack.cachedGameObject.activeSelf)
				{
					// A visible face-down back is reset to full alpha and zero x scale, so the
					// reverse tween grows it back from flat.
					_cardBack.alpha = 1.0f;

					Vector3 scale = _cardBack.transform.localScale;
					scale.x = 0;

					_cardBack.transform.localScale = scale;

					_cardBackAnimation.Play(false);
				}
			}
			else
			{
				_cardBackAnimation.Play(false);
			}

			_animState = AnimState.Max;
		}
		else
		{
			_isOpen = true;
		}
	}

	#endregion // Private Method

	#region Button Extensions
	/**
	 * @brief カードオープンアニメーション
	 */
	public void OpenAnimation()
	{
		// Ignored while an opening is already running; CloseAnimation likewise ignores a repeated
		// close.
		if (_animState == AnimState.In)
			return;

		// Under cards turn over without the open sound.
		if (_cardType != CasinoCardType.HighAndLow_Under)
			SoundManager.GetSePlayer().PlaySE("SE_HL_CARD_OPEN");

		if (_cardType == CasinoCardType.HighAndLow_Close)
		{
			// 伏せた状態のカードが見える状態だったら開始座標をずらす
			if (_cardBack.cachedGameObject.activeSelf)
			{
				Vector3	scale =  _cardBack.transform.localScale;
				// Forcing x scale to 320 gives the forward tween the same starting width wherever
				// an earlier tween stopped; _cardSecret gets the same treatment below.
				scale.x = 320;

				_cardBack.transform.localScale = scale;
				_cardBackAnimation.Play(true);
			}

			// 裏返した後のカードが見える状態だったら同様に開始座標をずらす
			if (_cardSecret.cachedGameObject.activeSelf)
			{
				Vector3	secretScale =  _cardSecret.transform.localScale;
				secretScale.x = 320;

				_cardSecret.transform.localScale = secretScale;
				_cardSecretTurnAnimation.Reset();
				_cardSecretTurnAnimation.Play(true);
			}
		}
		else
		{
			_cardBackAnimation.Play(true);
		}

		_cardBaseAnimation.Play(true);

		_animState = AnimState.In;
	}

	/**
	 * @brief カードクローズアニメーション
	 */
	public void CloseAnimation()
	{
		if (_animState == AnimState.Out)
			return;

		// Closing reverses the face tween first; FinishCardAnimation then reverses the back tween.
		_cardAnimation.Play(false);

		_cardBaseAnimation.Play(true);

		_animState = AnimState.Out;
	}

	/**
	 * @brief カードの開閉に必請負入力を無効化する
	 */
	public void SetButtonEnabled(bool enabled)
	{
		// All four are toggled together, so a disabled card neither receives taps nor shows press
		// feedback.
		_btnCollider.enabled	= enabled;
		_btnMessage.enabled		= enabled;
		_btnColor.enabled		= enabled;
		_btnScale.enabled		= enabled;
	}

	/**
	 * @brief カードの状態を取得します
	 */
	public bool IsCardOpen()
	{
		return _isOpen;
	}

	/**
	 * @brief カードバックの設定 
	 */
	public void SetCardBack( int rarity, CasinoCardType type )
	{
		// The argument only counts while no type is stored; after InitCard the stored type wins.
		if (_cardType == CasinoCardType.MAX)
			_cardType = type;

		// Rarity 3 gives index 1, rarity 4 and above gives 2, and anything else, including 0,
		// gives 0.
		int backTextureIndex = 0;
		
		// レアリティを取得
		if (rarity == 3)
		{
			// Rシリーズ
			backTextureIndex = 1;
		}
		else if (rarity >= 4)
		{
			// SRシリーズ
			backTextureIndex = 2;
		}


		// Close cards show the hidden back and preload the rarity back into _cardSecret for the
		// reveal. Other types show the rarity back directly and keep _cardSecret hidden.
		if (_cardType == CasinoCardType.HighAndLow_Close)
		{
			// 表示のテクスチャを設定
			_cardBack.cachedGameObject.SetActive(true);
			// The name check skips a Resources reload when the texture is already set, so
			// mainTexture must not be null here.
			if (_cardBack.mainTexture.name != _cardBackHideTextureName)
			{
				_cardBack.mainTexture =
					Resources.Load("2D/Texture/CasinoRoulette/" +
						_cardBackHideTextureName) as Texture2D;
			}

			// 裏返した後のテクスチャを設定
			if (_cardSecret.mainTexture.name != _cardbackTextureName[backTextureIndex])
			{
				_cardSecret.mainTexture = Resources.Load("2D/Texture/Card/" +
					_cardbackTextureName[backTextureIndex]) as Texture2D;
			}
		}
		else
		{
			// 裏返した状態が最初から見えているのでアクティブにする
			_cardBack.cachedGameObject.SetActive(true);
			_cardSecret.cachedGameObject.SetActive(false);

			if (_cardBack.mainTexture.name != _cardbackTextureName[backTextureIndex])
			{
				_cardBack.mainTexture = Resources.Load("2D/Texture/Card/" +
					_cardbackTextureName[backTextureIndex]) as Texture2D;
			}
		}
	}

	/// <summary>
	/// カードタップ
	/// </summary>
	private void OnTapCard()
	{
		//パラメータ表示用モーダル情報
		_parent.SendMessage("OnTapCard", _cardNumber);
	}
	#endregion

	#region Button Extensions
	/**
     * @brief カードバックの設定
	 * @note  OpenAnimation()を通さずに裏面の初期化を行いたい時に使う
     */
	public void SetInitCardBack(int rarity, CasinoCardType type)
	{
		// Unlike SetCardBack, this hides _cardSecret and resets back alpha for Close cards,
		// restoring the face-down look after a reveal or a stealth fade.
		if (_cardType == CasinoCardType.MAX)
			_cardType = type;

		int backTextureIndex = 0;

		// レアリティを取得
		if (rarity == 3)
		{
			// Rシリーズ
			backTextureIndex = 1;
		}
		else if (rarity >= 4)
		{
			// SRシリーズ
			backTextureIndex = 2;
		}


		if (_cardType == CasinoCardType.HighAndLow_Close)
		{
			// 表示のテクスチャを設定
			_cardBack.cachedGameObject.SetActive(true);
			_cardSecret.cachedGameObject.SetActive(false);
			// アルファリセット
			_cardBack.alpha = 1.0f;
			if (_cardSecret.mainTexture.name != _cardBackHideTextureName)
			{
				_cardBack.mainTexture =
					Resources.Load("2D/Texture/CasinoRoulette/" +
						_cardBackHideTextureName) as Texture2D;
			}

			// 裏返した後のテクスチャを設定
			if (_cardSecret.mainTexture.name != _cardbackTextureName[backTextureIndex])
			{
				_cardSecret.mainTexture = Resources.Load("2D/Texture/Card/" +
					_cardbackTextureName[backTextureIndex]) as Texture2D;
			}
		}
		else
		{
			// 裏返した状態が最初から見えているのでアクティブにする
			_cardBack.cachedGameObject.SetActive(true);
			_cardSecret.cachedGameObject.SetActive(false);

			if (_cardBack.mainTexture.name != _cardbackTextureName[backTextureIndex])
			{
				_cardBack.mainTexture = Resources.Load("2D/Texture/Card/" +
					_cardbackTextureName[backTextureIndex]) as Texture2D;
			}
		}
	}

	/// <summary>
	/// ステルスアニメーション再生
	/// </summary>
	public void SecretAnimation()
	{
		//変数初期化
		Vector3 scale = _cardSecret.transform.localScale;
		// Restores the full width and rewinds the alpha tween before showing the secret face, so
		// the fade always starts from its beginning.
		scale.x = 320;
		_cardSecret.transform.localScale = scale;
		//アルファアニメーション再生
		_cardStealthAnimation.Reset();
		_cardSecret.cachedGameObject.SetActive(true);
		_cardStealthAnimation.Play(true);
	}
	#endregion

	#region Type
	//カードの種類（ハイアンドローで使われている種類）
	public enum CasinoCardType
	{
		HighAndLow_Open,			//ハイアンドロー表裏どちらも見えている状態
		HighAndLow_Close,			//ハイアンドロー裏を向いている状態
		HighAndLow_Under,			//伏せられている状態
		/// <summary>
		/// Unset marker from Awake, not a real card type.
		/// </summary>
		MAX
	}
	#endregion
}
