using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PanelAlchemy : MonoBehaviour {

	public SeqAlchemy _seqAlchemy;
	public AlchemyBase _alchemyBase;
	public UITexture _background;
	public CardResourceManager _cardManager;
	public GameObject[] _cardListItem;
	public GameObject[] _cardListEmpty;
	public GameObject _effectFrame;
	public GameObject _nullEventDispPos;
	public UILabel _needMoneyLabel;
	public UILabel _currentMoneyLabel;
	public UIButton _alchemyExecButton;
	public UIButton _notEnoughMaterialButton;
	public UIButton _notEnoughMoneyButton;
	public UILabel _notEnoughMaterialLabel;
	public UILabel[] _rarityNumLabel;
	public GameObject _selectTouchArea;
	public UITweener _nullCharaSpeak;
	public UILabel _charaSpeakLabel;
	public GameObject _nullCharacter;
	public UIButton _mapButton;
	public GameObject _nullSetEffect;
	public UITexture _assetBundleTexture;
	public UIButton _helpButton;
	public UILabel _helpButtonLabel;

	private PartyManager _partyManager;
	private List<AlchemyMaterialItem> _materialItemList;
	private GameObject _eventEffect;
	private Animation _characterAnimation;
	private State _state;
	private bool _assetBundleReady = false;
	private Texture2D _texture = null;
	private AlchemyEventData _alchemyEventData = null;
	private bool _isWebOpen = false;
	private string _bundleLoadTextureName = null;

	const string AssetBundleCharaDefaultName = "cha_2d_whole_13001";
	const string AssetBundlePath = "Bundle/Blacksmith";
	const string AssetBundleShortPath = "Blacksmith";

	public int NeedMoney{get; private set;}

	enum State
	{
		None,
		Exec,
		End
	}

	//==================================================================================
	// UnityMonoBehaviourメソッド
	void Awake()
	{
		this.NeedMoney = 0;
		this._state = State.None;

		// 初期表示
		this._mapButton.cachedGameObject.SetActive(true);
		this._helpButton.cachedGameObject.SetActive(false);
		this._nullCharaSpeak.cachedGameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
		if (this._texture == null) {
			this._bundleLoadTextureName = null;
			this._texture = new Texture2D(1, 1);
			this.RequestAssetBundle();
		}

		// 選択エリアのみ初期値では当たり判定をoffに
		var boxCollider = this._selectTouchArea.GetComponent<BoxCollider>();
		boxCollider.enabled = false;
		this._mapButton.isEnabled = false;
		this._helpButton.isEnabled = false;
		this._alchemyExecButton.isEnabled = false;
		this._notEnoughMaterialButton.isEnabled = false;
		this._notEnoughMoneyButton.isEnabled = false;

		// キャラクターを初期化
		this._characterAnimation = this._nullCharacter.GetComponent<Animation>();
		this._nullCharacter.SetActive(false);
	}

	void OnDestroy()
	{
		// 記憶している参照をクリア
		this._eventEffect = null;
		if (this._materialItemList != null) {
			this._materialItemList.Clear();
		}
	}
	
	void Update ()
	{
		switch( this._state )
		{
		case State.None:
			break;
			
		case State.Exec:

			break;
		default:
			break;
		}
	}

	// マップに戻るボタン
	void OnTapMap()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		this._seqAlchemy.EndAlchemy();
	}

	void OnTapExec()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		this._alchemyBase.ConfirmAlchemy(this._materialItemList);
	}
	
	// 強化ヘルプボタン
	void OnTapHelp()
	{
		if (this._isWebOpen) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string fileUrl = "?v=" + DataManager.getServerTimeMsec().ToString();
		string eventFileName = "help/about_weapon.html" + fileUrl;

		this.OpenWeb(eventFileName);
	}

	// アセットバンドルからキャラクターテクスチャの読み込み
	void RequestAssetBundle()
	{
		this._assetBundleReady = false;
		this._assetBundleTexture.cachedGameObject.SetActive(false);
		daAlchemyEvent alchemyEvent = DataManager.alchemyEvent;

		// ロードするアセットバンドルのパスと、テクスチャ名の指定。nullなら初期設定に
		string bundlePath = PanelAlchemy.AssetBundleShortPath;
		string assetBundlePath = PanelAlchemy.AssetBundlePath;
		if (alchemyEvent != null) {
			bundlePath = alchemyEvent.GetAlchemyBundlePath(false);
			assetBundlePath = alchemyEvent.GetAlchemyBundlePath(true);
			if (alchemyEvent.IsEventChara()) {
				this._bundleLoadTextureName = alchemyEvent.GetEventCharaTextureName();
			}
		}

		// ダウンロードされているかで、タスクを追加するか決める
		if (string.IsNullOrEmpty(this._bundleLoadTextureName) == false && DataManager.file.isServerFileExists(bundlePath, this._bundleLoadTextureName)) {
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), assetBundlePath, this._bundleLoadTextureName, AssetBundleManager.ePriority.High, false, true);
			this.StartCoroutine("LoadAssetBundle");	// 読み込み待ちしてから表示
		} else {
			// ダウンロードされていないキャラクターなので、イベントキャラではあるがデフォルトキャラ表示になる
			if (string.IsNullOrEmpty(this._bundleLoadTextureName) == false) {
#if UNITY_IOS || UNITY_ANDROID
				if (DataManager.file.useAbsolutePath) {
					// 絶対パス設定がカットならキャラ表示無しで
					this._assetBundleReady = true;
					return;
				}
#endif
			}

			// デフォルトテクスチャの表示指定
			this._bundleLoadTextureName = PanelAlchemy.AssetBundleCharaDefaultName;

			// デフォルトが無い場合もあるので、キャラ無し表示のスキップも行うように
			if (DataManager.file.isServerFileExists(PanelAlchemy.AssetBundleShortPath, this._bundleLoadTextureName)) {
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), PanelAlchemy.AssetBundlePath, this._bundleLoadTextureName, AssetBundleManager.ePriority.High, false, true);
				this.StartCoroutine("LoadAssetBundle");
			} else {
				this._assetBundleReady = true;
			}
		}
	}

	// 合成ガチャキャラクターモデルの読み込みを待つ
	IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		this._texture = null;
		while( this._texture == null )
		{
			this._texture = bundleManager.GetObject( typeof( Texture2D ), this._bundleLoadTextureName, null) as Texture2D;
			yield return null;
		}

		// 表示
		if (this._assetBundleTexture != null) {
			this._assetBundleTexture.mainTexture = this._texture;
			this._assetBundleTexture.enabled = true;
			this._assetBundleTexture.MarkAsChangedLite();
			this._assetBundleTexture.cachedGameObject.SetActive(true);
		}
		this._assetBundleReady = true;
	}

	//==================================================================================
	// パネルメソッド
	public void Initialize(PartyManager partyManager, Texture2D tex)
	{
		this._partyManager = partyManager;
		this._materialItemList = new List<AlchemyMaterialItem>();
		this._eventEffect = null;
		this._isWebOpen = false;
		this._background.mainTexture = tex;
	}

	// メインイベントデータを記憶
	public void SetEventData(AlchemyEventData alchemyEventData)
	{
		this._alchemyEventData = alchemyEventData;
	}

	public int GetEventId()
	{
		int eventId = 0;
		if (this._alchemyEventData != null) {
			eventId = this._alchemyEventData.GetEventId();
		}
		return eventId;
	}

	public void SetUsableActive(bool active)
	{
		this._nullSetEffect.SetActive(active);
		this._nullEventDispPos.SetActive(active);
		this._nullCharacter.SetActive(active);
	}

	public void StartExec(bool charaEnter = false)
	{
		// キャラクター入場
		this._nullCharacter.SetActive(true);
		if (charaEnter) {
			this._characterAnimation.Play("Alchemy_Character_In");
		}

		this._helpButton.cachedGameObject.SetActive(true);	// ヘルプボタンを表示
		var boxCollider = this._selectTouchArea.GetComponent<BoxCollider>();
		boxCollider.enabled = true;
		this._mapButton.isEnabled = true;
		this._helpButton.isEnabled = true;
		this._alchemyExecButton.isEnabled = true;
		_state = State.Exec;
	}

	public void ResetAlchemyPanelDisplay(bool updateEvent)
	{
		this._cardManager.UnloadResouces(0, false);

		PartyManager.MemberData[] memberDataArray = this._partyManager.GetComposeResources();
		int setNum = (memberDataArray != null) ? memberDataArray.Length : 0;

		// 選択切り替えエリアのリセット
		this.ResetAlchemyPanel_SelectArea(setNum, memberDataArray);
		
		// それ以外
		this.ResetAlchemyPanel_Others(setNum, memberDataArray);

		// 更新設定あり
		if (updateEvent) {
			// キャラクター関係
			this.ResetAlchemyPanel_Event();
		}
	}

	// 選択切り替えエリアのリセット
	void ResetAlchemyPanel_SelectArea(int selectNum, PartyManager.MemberData[] materials)
	{
		int nowNum = this._materialItemList.Count;
		GameObject itemPrefab = null;
		for (int i = 0; i < selectNum; ++i) {
			if (i >= nowNum) {
				// 不足分を追加
				if (itemPrefab == null) {
					itemPrefab = Resources.Load("2D/Prefab/Alchemy/MaterialListItem") as GameObject;
				}
				GameObject itemChild = NGUITools.AddChild(this._cardListItem[i], itemPrefab);
				itemChild.name = string.Format("MaterialListItem_{0:D3}", i);
				AlchemyMaterialItem materialItem = itemChild.GetComponent<AlchemyMaterialItem>();
				if (materials != null) {
					materialItem.Initialize(this, this.gameObject, this._cardManager, this.gameObject, materials[i]);
				}
				this._materialItemList.Add(materialItem);
			} else {
				AlchemyMaterialItem materialItem = this._materialItemList[i];
				if (materials != null) {
					materialItem.SetCardInfo(materials[i]);
				}
			}

			if (this._cardListEmpty[i] != null) {
				this._cardListEmpty[i].SetActive(false);
			}
		}
		for (int j = nowNum-1; j >= selectNum; --j) {
			if (this._materialItemList[j] != null && this._materialItemList[j].cachedGameObject != null) {
				this._materialItemList[j].cachedGameObject.SetActive(false);
				NGUITools.Destroy(this._materialItemList[j].cachedGameObject);
				this._materialItemList.RemoveAt(j);
			}

			if (this._cardListEmpty[j] != null) {
				this._cardListEmpty[j].SetActive(true);
			}
		}

		if (selectNum < AlchemyBase._maxAlchemyMaterialNum) {
			// エフェクトフレームを有効化
			this._effectFrame.SetActive(true);
			if (this._effectFrame.activeSelf) {
				if (!this._effectFrame.GetComponent<Animation>().isPlaying) {
					this._effectFrame.GetComponent<Animation>().Play();
				}
			}
		} else {
			// エフェクトを殺して待機
			if (this._effectFrame.activeSelf) {
				if (this._effectFrame.GetComponent<Animation>().isPlaying) {
					this._effectFrame.GetComponent<Animation>().Stop();
					this._effectFrame.GetComponent<Animation>().clip.SampleAnimation(this._effectFrame, 0f);

					this._effectFrame.SetActive(false);
				}
			}
		}
	}

	// イベントの再確認
	void ResetAlchemyPanel_Event()
	{
		GameObject item = null;

		// イベント内容
		if (this._alchemyEventData != null) {
			if (this._eventEffect != null) {
				NGUITools.Destroy(this._eventEffect);
				this._eventEffect = null;
			}

			if (this._alchemyEventData.IsEvent()) {
				if (item == null) {
					item = Resources.Load("2D/Prefab/Alchemy/Null_AlchemyEventInfo") as GameObject;
				}
				string eventText = this._alchemyEventData.GetEventText();
				string eventEndText = this._alchemyEventData.GetEventEndDateText();
				DebugUtils.Assert(eventText != string.Empty, "イベント内容が記述されていません");
				DebugUtils.Assert(eventEndText != string.Empty, "イベント内容の終了日時が設定されていません");
				if (eventText != string.Empty && eventEndText != string.Empty) {
					this._eventEffect = NGUITools.AddChild(this._nullEventDispPos, item);
					AlchemyEventLabel alchemyEvent = this._eventEffect.GetComponent<AlchemyEventLabel>();
					alchemyEvent.Initialize(this.gameObject);
					alchemyEvent.SetText(eventText);
					alchemyEvent.SetDateText(eventEndText);
				}
			}
		}
	}

	// それ以外
	void ResetAlchemyPanel_Others(int selectNum, PartyManager.MemberData[] materials)
	{
		// 必要金額
		this.NeedMoney = this.CalcNeedMoney(materials);
		string moneyStr = this.NeedMoney.ToString("#,0") + "G";
		if ( (this._alchemyEventData != null) &&
		     (this._alchemyEventData.IsEvent(AlchemyEventData.EventType.Gold)) &&
		     (this.NeedMoney > 0) ) {
			moneyStr = "[FFF92B]" + moneyStr + "[-]";
		}
		this._needMoneyLabel.text = moneyStr;

		// 所持金額
		int holdingMoney = DataManager.user.player.money;
		string holdingMoneyStr = holdingMoney.ToString("#,0") + "G";
		if (holdingMoney < this.NeedMoney) {
			holdingMoneyStr = NGUIFontColorTag.red + holdingMoneyStr + "[-]";
		}
		this._currentMoneyLabel.text = holdingMoneyStr;

		// 選択レアリティ数
		Dictionary<int, int> elements = new Dictionary<int, int>{ {5,0}, {4,0}, {3,0}, {2,0}	};
		if (materials != null) {
			foreach (var member in materials) {
				var rarity = member.GetRarity();
				if (elements.ContainsKey(rarity)) {
					elements[rarity]++;
				}
			}
		}
		// マテリアルラベルへの反映
		this._rarityNumLabel[0].text = elements[5] + " 枚";
		this._rarityNumLabel[1].text = elements[4] + " 枚";
		this._rarityNumLabel[2].text = elements[3] + " 枚";
		this._rarityNumLabel[3].text = elements[2] + " 枚";

		// 合成ボタン無効ボタン有効
		if (selectNum == AlchemyBase._maxAlchemyMaterialNum) {
			// 合成
			if (holdingMoney >= this.NeedMoney) {
				this._alchemyExecButton.isEnabled = true;
				this._alchemyExecButton.cachedGameObject.SetActive(true);
				this._notEnoughMaterialButton.cachedGameObject.SetActive(false);
				this._notEnoughMoneyButton.cachedGameObject.SetActive(false);
			} else {
				this._alchemyExecButton.isEnabled = false;
				this._alchemyExecButton.cachedGameObject.SetActive(false);
				this._notEnoughMaterialButton.cachedGameObject.SetActive(false);
				this._notEnoughMoneyButton.cachedGameObject.SetActive(true);
			}
		} else {
			// 素材不足
			this._notEnoughMaterialLabel.text = "あと" + (AlchemyBase._maxAlchemyMaterialNum - selectNum) + "枚必要です";
			this._notEnoughMaterialButton.cachedGameObject.SetActive(true);
			this._alchemyExecButton.cachedGameObject.SetActive(false);
			this._notEnoughMoneyButton.cachedGameObject.SetActive(false);
		}
	}

	// 合成に必要な金額
	int CalcNeedMoney(PartyManager.MemberData[] materials)
	{
		int needMoney = 0;
		if (materials != null) {
			foreach (var member in materials) {
				var rarity = member.GetRarity();
				int rarityGold;
				if (this._alchemyEventData != null) {
					rarityGold = this._alchemyEventData.GetGold(rarity);
				} else {
					rarityGold = DataManager.alchemy.GetBaseGold(rarity);
				}
				needMoney += rarityGold;
			}
		}
		return needMoney;
	}

	public void RemoveSelectedMaterial(long idx)
	{
		CardInfo info = DataManager.user.player.GetCardInfoByIndex(idx);
		// 同じ素材が複数あった場合はswipelistだけ更新してほしいが辞めた
		this._partyManager.ChangeTypeCompose(info, PartyManager.ComposeType.None);
		this.ResetAlchemyPanelDisplay(false);
	}

	public bool IsAssetBundleReady()
	{
		return this._assetBundleReady;
	}

	public bool IsWebOpen()
	{
		return this._isWebOpen;
	}

	void CallEventWeb()
	{
		// webが開いているときは、開けない
		if (this._isWebOpen) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string fileUrl = "?v=" + DataManager.getServerTimeMsec().ToString();
		string eventFileName = "weapon_compose_event.html" + fileUrl;
		
		this.OpenWeb(eventFileName);
	}

	void OpenWeb(string url)
	{
		if (this._isWebOpen) {
			return;
		}
		this._isWebOpen = true;

		// Webビューワーを起動
		GameObject webDialog = UnityEngine.Object.Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		webDialog.name = "Panel_Web";
		PanelWebDialog webSc = webDialog.GetComponent<PanelWebDialog>();
		string fileName = string.Empty;
		webSc.SetWebViewDialog((sel) => {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) { return; }
			if(webSc == null) { return; }

			webSc.Dismiss(true);
			webSc = null;
			this._isWebOpen = false;
		}, fileName, DataManager.accessor.getWebURL2(url));
	}
}
