/*
 * Shows a friend's main card and supporter card as two textures, plus a job sprite and one status
 * value. Initialize builds an icon name for each slot from the card ID and the supporter ID, sets
 * the job sprites, and computes ATK and HP raised by the supporter bonus. It then calls
 * RequestAssetBundle, which uses a texture that AssetBundleManager already holds or asks for a
 * load and disables that slot's UITexture. The LoadAssetBundle coroutine waits on the disabled
 * slots and enables each one once its texture arrives. OnDestroy stops this coroutine.
 */
using UnityEngine;
using System.Collections;

public class FriendInfoIcon : MonoBehaviour
{
	/// <summary>
	/// Indexes the parallel arrays _assetBundleName, _assetBundlePath and _AssetBundleTexture; Max
	/// equals the number of slots, two.
	/// </summary>
	private enum AssetBundleType : int
	{
		Chara	= 0,
		Supporter,
		Max,
	};

	public UILabel _statusLabel;	// ステータスラベル.
	public UILabel _statusValue;	// ステータス値.
	public UISprite _jobPanel;		// クラススプライト(パネル).
	public UISprite _jobIcon;		// クラススプライト(アイコン).
	public GameObject _nullEventAbility;
	// プライベート変数.
	private FriendInfo _friendInfo;	// 親アイコン(自分)情報.
	/// <summary>
	/// Starts as the card's raw ATK in Initialize, then CalcStatusParam adds the supporter bonus to
	/// it in place.
	/// </summary>
	private int _atkVal;			// 攻撃力.
	private int _hpVal;				// 体力.
	/// <summary>
	/// Loaded from Resources the first time a slot has no supporter, then reused by later
	/// Initialize calls.
	/// </summary>
	private Texture2D _emptyIconTex;// 空のアイコンテクスチャ.

	// テクスチャの配列.
	public UITexture[] _AssetBundleTexture;
	/// <summary>
	/// Cleared when RequestAssetBundle starts a round of requests and set once LoadAssetBundle has
	/// filled every pending slot.
	/// </summary>
	private bool _assetBundleReady = false;

	// 数値表示の最大横幅.
	private readonly float _maxValWidth = 58f;
	
	// ジョブ用スプライト名群.
	private string[] _jobPanelTable = 
	{ 	
		"main_gui_HelperJobPlate_Red", 
		"main_gui_HelperJobPlate_Yellow", 
		"main_gui_HelperJobPlate_Purple", 
		"main_gui_HelperJobPlate_Green",
		"main_gui_HelperJobPlate_Blue",
		null, 
	};
	/// <summary>
	/// Uses the same jobtype index as _jobPanelTable, so one index picks both the plate and the
	/// icon.
	/// </summary>
	private string[] _jobIconTable = 
	{
		"main_gui_JobIcon00",
		"main_gui_JobIcon01",
		"main_gui_JobIcon02",
		"main_gui_JobIcon03",
		"main_gui_JobIcon04",
		null,
	};

	/// <summary>
	/// Initialize overwrites these per slot; the paths beside them stay fixed.
	/// </summary>
	private string[] _assetBundleName = { "cha_2d_icon_00048", "cha_2d_icon_00048" };
	private string[] _assetBundlePath = { "Bundle/Card_Icon", "Bundle/Card_Icon"};
	
	void Awake()
	{
		// メンバ初期化.
		_atkVal = 0;

		_hpVal = 0;

		_emptyIconTex = null;
	}
	
	// Update.
	void Update ()
	{	
	}
	
	// フレンド情報をセットして反映.
	public void Initialize(FriendInfo info)
	{
		// A null info returns before any field changes, so the icon keeps whatever it showed
		// before.
		if(info == null)
		{
			return;
		}
		
		_friendInfo = info;
		
		// アイコン画像読み込みリクエスト.
		int charaID = 0;
		int supportID = 0;
		if(_friendInfo != null)
		{
			if(_friendInfo.card != null)
			{
				charaID = _friendInfo.card.ID;
			}
			supportID = _friendInfo.sup_cid;
		}
		
		// The name pads the ID to five digits, for example ID 48 gives "cha_2d_icon_00048".
		if( charaID > 0)
		{
			//実際には、キャラ/サポーター それぞれに別のPathでロードするもの
			_assetBundleName[(int)AssetBundleType.Chara] =  string.Format("cha_2d_icon_{0:D5}", charaID);
		}
		else
		{
			//キャラが生成されていないケースでは、NULLが張り付けられる予定。。。とはなっているけど、まあ、やっぱりおかしいよね
			_assetBundleName[(int)AssetBundleType.Chara] = string.Empty;
			// The slot stays enabled because LoadAssetBundle waits only on disabled slots and must
			// not wait on an empty name.
			_AssetBundleTexture[(int)AssetBundleType.Chara].enabled = true;
			_AssetBundleTexture[(int)AssetBundleType.Chara].cachedGameObject.SetActive(true);
		}

		if( supportID > 0)
		{
			_assetBundleName[(int)AssetBundleType.Supporter] =  string.Format("cha_2d_icon_{0:D5}", supportID);
		}
		else
		{
			//キャラが生成されていないケースでは、NULLが張り付けられる予定。。。とはなっているけど、まあ、やっぱりおかしいよね
			_assetBundleName[(int)AssetBundleType.Supporter] = string.Empty;
			_AssetBundleTexture[(int)AssetBundleType.Supporter].enabled = true;
			_AssetBundleTexture[(int)AssetBundleType.Supporter].cachedGameObject.SetActive(true);

			// The placeholder goes onto the supporter slot at once; RequestAssetBundle keeps it
			// because an empty name gets no texture.
			if(_emptyIconTex == null)
			{
				_emptyIconTex = Resources.Load("2D/Texture/Card/cha_2d_icon_empty") as Texture2D;
			}
			_AssetBundleTexture[(int)AssetBundleType.Supporter].mainTexture = _emptyIconTex;
		}

		//ID更新.
		if( info.card != null )
		{
			//親アイコンの属性によって、背景のスプライトを変更.
			charaParameter chara = DataManager.chara.get(info.card.ID);
			// jobtype, cast to int, indexes both sprite tables.
			int jobCID = (int)(chara.jobtype);
			_jobPanel.spriteName = _jobPanelTable[jobCID];
			_jobIcon.spriteName = _jobIconTable[jobCID];
			_jobIcon.MakePixelPerfect();
			
			//攻撃力/体力をセット.
			_atkVal = info.card.ATK;
			_hpVal = info.card.HP;
			
			//ステータス計算.
			CalcStatusParam(_friendInfo);

			//モード(Lv/Atk/Hp)をセット.
			SetParamStatus(SeqFriend.SortType.Level);

			// The event ability node is hidden only when a card is present.
			_nullEventAbility.SetActive(false);			
		}

		// Runs even without a card, so the supporter placeholder and any supporter icon still
		// show.
		RequestAssetBundle();
	}


	private void RequestAssetBundle()
	{
		// The cache is checked first; only a name with no texture yet gets a load request, and its
		// UITexture is disabled to mark it pending.
		_assetBundleReady = false;

		AssetBundleManager abManager = AssetBundleManager.Get();

		for(int i=0; i<_assetBundleName.Length; i++)
		{
			Texture2D texture = abManager.GetObject(typeof(Texture2D), _assetBundleName[i]) as Texture2D;

			if(texture == null && _assetBundleName[i] != null && _assetBundleName[i].Length > 0 )
			{
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), _assetBundlePath[i], _assetBundleName[i], AssetBundleManager.ePriority.High, false, true);

				_AssetBundleTexture[i].enabled = false;
				_AssetBundleTexture[i].cachedGameObject.SetActive(false);
			}
			else
			{
				if( texture != null )
				{
					// texture is null here only for an empty name, so the slot keeps its current
					// texture, such as the empty icon.
					_AssetBundleTexture[i].mainTexture = texture;
				}
				_AssetBundleTexture[i].enabled = true;
				_AssetBundleTexture[i].MarkAsChangedLite();
				_AssetBundleTexture[i].cachedGameObject.SetActive(true);
			}
		}

		// Started by its string name so that OnDestroy can stop it by the same name.
		StartCoroutine("LoadAssetBundle");
	}


	/// <summary>
	/// Slots are handled in order, and each pending slot is polled once per frame until the manager
	/// returns its texture. A later slot therefore waits for the earlier one, and nothing limits
	/// how long the polling goes on.
	/// </summary>
	IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();

		Texture2D texture = null;
		for(int i=0;i<_assetBundleName.Length;i++)
		{
			if(!_AssetBundleTexture[i].enabled )
			{
				texture=null;
				while(texture == null)
				{
					texture = bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i]) as Texture2D;
					yield return (null);
				}
				_AssetBundleTexture[i].mainTexture = texture;
				_AssetBundleTexture[i].enabled = true;
				//AssetBundleのテクスチャを貼り付けた時点で、まだダウンロードができていない場合、
				//テクスチャは真っ白のままになるが、反映タイミングを逃していても、次のアップデートで、
				//写真が更新されないから、こんな感じで、更新をかけてしまう。
				_AssetBundleTexture[i].MarkAsChangedLite();
				
				_AssetBundleTexture[i].cachedGameObject.SetActive(true);
			}
		}		
		_assetBundleReady = true;
		yield return null;
	}

	// OBJが削除される場合はコルーチンとめる
	void OnDestroy()
	{
		// StopCoroutine by name matches the string form used in RequestAssetBundle.
		StopCoroutine("LoadAssetBundle");
	}

	// ステータスを親(割合)+子で計算.
	private void CalcStatusParam(FriendInfo info)
	{
		// A supporter adds a percentage of the current ATK and HP. For example, ATK 1000 with a
		// rate of 20.7 becomes 20 after the cast, and 1000 * 20 / 100 gives 200, so _atkVal
		// becomes 1200.
		if(info == null)
		{
			return;
		}
		
		if(info.sup_cid > 0)
		{
			//------------------------------
			// 子アイコンのステータスを取得.
			//------------------------------
			CardInfo cardInfo = new CardInfo(info.sup_cid, CardType.Chara);
			// The supporter's level goes into GetSupParaUpRate through this CardInfo.
			cardInfo.lv = info.sup_lv;
			if(cardInfo != null)
			{
				//ステータスの上昇割合を計算.
				float atkUpRate = 1f;
				float lifeUpRate = 1f;
				bool bySameElem = false;
				// info.card is non-null here because Initialize calls this only inside its card
				// check.
				charaParameter charaMaster = DataManager.chara.get(info.card.ID);
				charaParameter supMaster = DataManager.chara.get(cardInfo.ID);
				if(supMaster != null && charaMaster != null)
				{
					// A matching home sets the same-element flag; if either master entry is
					// missing the flag stays false.
					if(supMaster.home == charaMaster.home)
					{
						bySameElem = true;
					}
				}
			
				PartyManager.GetSupParaUpRate(cardInfo, bySameElem, out atkUpRate, out lifeUpRate);
				// Both rates are cut to whole percents before they are used.
				int atkSupUpRate = (int)atkUpRate;
				int lifeSupUpRate = (int)lifeUpRate;
				
				//ステータスを計算して設定.
				float atk = (float)_atkVal * (float)atkSupUpRate / 100.0f;
				float life = (float)_hpVal * (float)lifeSupUpRate / 100.0f;
				// Each bonus is cut to an int, for example HP 333 at 10 percent adds 33. Because
				// the bonus is added in place, the fields must be reset from the card before each
				// call.
				_atkVal += (int)atk;
				_hpVal += (int)life;
			}
		}
	}

	// ステータスを変更する.
	public void SetParamStatus(SeqFriend.SortType type)
	{	
		// 種類に応じて表示を変更.
		switch (type)
		{
		// HP.
		case SeqFriend.SortType.Hp:
			_statusLabel.text = "HP";
			
			//オリジナルのステータスに隣接カードのステータス値を加算した
			//値を採用
			if(_friendInfo.sup_cid > 0)
			{
				// With a supporter the value is tinted green, and "[-]" closes the NGUI colour
				// tag.
				_statusValue.text = NGUIFontColorTag.green + _hpVal.ToString() + "[-]"; 
			}
			else
			{
				_statusValue.text =  _hpVal.ToString(); 
			}
			break;
		// 攻撃.
		case SeqFriend.SortType.Attack:
			_statusLabel.text = "Atk";
			
			//オリジナルのステータスに隣接カードのステータス値を加算した
			//値を採用
			if(_friendInfo.sup_cid > 0)
			{
				_statusValue.text = NGUIFontColorTag.green + _atkVal.ToString() + "[-]"; 
			}
			else
			{
				_statusValue.text =  _atkVal.ToString(); 
			}
			break;		
		// Lv
		case SeqFriend.SortType.Level:
			_statusLabel.text = "Lv.";
			// The Level and default cases read _friendInfo.card, so they need a card; Initialize
			// calls this only when one is present.
			_statusValue.text = _friendInfo.card.lv.ToString();
			break;			
		default:
            _statusLabel.text = "Lv.";
			_statusValue.text =  _friendInfo.card.lv.ToString(); 
			break;			
		}

		Vector3 scale = _statusValue.cachedTransform.localScale;
		Vector2 size = _statusValue.font.CalculatePrintedSize(_statusValue.text, true, UIFont.SymbolStyle.None);
		// The printed width is scaled by the vertical scale. If it exceeds 58, x is shrunk so the
		// text fits, for example a width of 70 at scale 1 gives x about 0.83. Otherwise x is reset
		// to match y.
		float width = scale.y * size.x;
		if(width > _maxValWidth)
		{
			scale.x = scale.y * (_maxValWidth / width);
		}
		else
		{
			scale.x = scale.y;
		}
		_statusValue.cachedTransform.localScale = scale;
	}
}
