/*
 * Shows one party slot as seven character icons. Initialize fills in plates, job icons and levels
 * at once, using a blank placeholder texture, and records each character ID in _idList.
 * SetCharaIcon then starts the SetTexture coroutine. The coroutine asks the MapTextureManager for
 * each icon texture frame by frame until it is available, then swaps it in. Initialize must run
 * before SetCharaIcon because the coroutine reads _idList and _texManager. OnDestroy stops the
 * coroutine by its name.
 */
using UnityEngine;
using System.Collections;

public class PartySelItem : MonoBehaviour
{
	//--------------------------------------------
	// Inspecter params
	//--------------------------------------------
	private const int _iconNum = 7;		// 各パーティスロットのアイコン数
	public UITexture[] _charaIcon = new UITexture[_iconNum];		// 表示アイコン
	public UISprite[] _charaPlate = new UISprite[_iconNum];			// 表示プレート
	public UISprite[] _charaJob = new UISprite[_iconNum];			// 表示ジョブアイコン
	public UILabel[] _charaLevel = new UILabel[_iconNum];			// 表示レベル
	public UILabel[] _charaStat = new UILabel[_iconNum];			// 表示ステータス
	public UILabel[] _txtPartyNo;		// 表示パーティ番号
	public GameObject _friendInfo;		// 友達キャラ情報
	public GameObject _helperInfo;		// ヘルパー情報

	//--------------------------------------------
	// Member
	//--------------------------------------------
	private readonly string[] _jobPanelTable = new string[]		// ジョブ判別用プレートテーブル
	{
		"main_gui_HelperJobPlate_Red",
		"main_gui_HelperJobPlate_Yellow",
		"main_gui_HelperJobPlate_Purple",
		"main_gui_HelperJobPlate_Green",
		"main_gui_HelperJobPlate_Blue",
	};
	private readonly string _jobPanelBlank = "main_gui_HelperJobPlate_White";	// ジョブ判別用プレートブランク時
	private readonly string[] _jobIconTable = new string[]		// ジョブ判別用アイコンテーブル
	{
		"main_gui_JobIcon00",
		"main_gui_JobIcon01",
		"main_gui_JobIcon02",
		"main_gui_JobIcon03",
		"main_gui_JobIcon04"
	};

	private MapTextureManager _texManager;		// テクスチャマネージャー
	/// <summary>
	/// -1 marks an empty slot, and SetTexture skips it.
	/// </summary>
	private int[] _idList;						// セットされているcharaID
	private Texture2D _texBlank;		// ブランクキャラ時の表示
	private Texture2D _texEmpty;		// 空のアイコン
	private int _partyIdx;						// セットされているパーティインデックス

	//--------------------------------------------
	// Unity base functions
	//--------------------------------------------
	void Awake()
	{
		_texBlank = null;
		_texEmpty = null;
		_idList = new int[_iconNum];
		_partyIdx = 0;
	}

	//--------------------------------------------
	// Unity base functions
	//--------------------------------------------
	void Start()
	{
	}

	//--------------------------------------------
	// Unity base functions
	//--------------------------------------------
	void Update()
	{
	}

	//--------------------------------------------
	// Unity base functions
	//--------------------------------------------
	void OnDestroy()
	{
		// Stopping by name matches the string form used in StartCoroutine("SetTexture").
		StopCoroutine("SetTexture");
	}

	//--------------------------------------------
	// パーティ選択スロットの初期化
	//--------------------------------------------
	public void Initialize(MapTextureManager texManager, int partyIdx, FriendInfo helper)
	{
		_texManager = texManager;
		_partyIdx = partyIdx;

		if (_texBlank == null)
		{
			_texBlank = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		}

		if (_texEmpty == null)
		{
			_texEmpty = Resources.Load("2D/Texture/Card/cha_2d_icon_empty") as Texture2D;
		}

		//----------------------------------------------------
		// テクスチャ情報なしならBlankテクスチャを指定
		//----------------------------------------------------
		_txtPartyNo[0].text = "Party " + PartyManager._noStr[partyIdx];
		_txtPartyNo[1].text = "Party " + PartyManager._noStr[partyIdx];

		int mainNum = 4;	// メインメンバーパーティ数
		int subNum = 2;		// サブメンバーパーティ数

		int charaIndex = -1;

		CardInfo cInfo = null;
		charaParameter cData = null;
		PartyForm formInfo = DataManager.user.player.GetPartyForm(partyIdx);
		for(int i=0; i< mainNum; i++)
		{
			charaIndex = -1;
			// A missing form array, a shorter array, or a card that cannot be found all leave
			// charaIndex at -1, and the slot is shown as empty.
			if (formInfo.mainForm != null && formInfo.mainForm.Length > i)
			{
				cInfo = DataManager.user.player.GetCardInfoByIndex(formInfo.mainForm[i]);
				if (cInfo != null)
				{
					charaIndex = cInfo.ID;
					cData = DataManager.chara.get(cInfo.ID);
					_charaPlate[i].spriteName = _jobPanelTable[(int)cData.jobtype];
					_charaJob[i].spriteName = _jobIconTable[(int)cData.jobtype];
					_charaJob[i].MakePixelPerfect();
					_charaLevel[i].text = cInfo.lv.ToString();
					_charaJob[i].gameObject.SetActive(true);
					_charaLevel[i].gameObject.SetActive(true);
					_charaStat[i].gameObject.SetActive(true);
					// The blank texture stays until SetTexture puts in the real icon.
					_charaIcon[i].mainTexture = _texBlank;
				}
			}
			if (charaIndex == -1)
			{
				_charaPlate[i].spriteName = _jobPanelBlank;
				_charaJob[i].gameObject.SetActive(false);
				_charaLevel[i].gameObject.SetActive(false);
				_charaStat[i].gameObject.SetActive(false);
				_charaIcon[i].mainTexture = _texEmpty;
			}
			_idList[i] = charaIndex;
		}

		// Sub members are placed after the main members, so sub 0 goes to slot 4 and sub 1 to slot
		// 5.
		for(int i=0; i< subNum; i++)
		{
			charaIndex = -1;
			if (formInfo.subForm != null && formInfo.subForm.Length > i)
			{
				cInfo = DataManager.user.player.GetCardInfoByIndex(formInfo.subForm[i]);
				if (cInfo != null)
				{
					charaIndex = cInfo.ID;
					cData = DataManager.chara.get(cInfo.ID);
					_charaPlate[i+mainNum].spriteName = _jobPanelTable[(int)cData.jobtype];
					_charaJob[i+mainNum].spriteName = _jobIconTable[(int)cData.jobtype];
					_charaJob[i+mainNum].MakePixelPerfect();
					_charaLevel[i+mainNum].text = cInfo.lv.ToString();
					_charaJob[i+mainNum].gameObject.SetActive(true);
					_charaLevel[i+mainNum].gameObject.SetActive(true);
					_charaStat[i+mainNum].gameObject.SetActive(true);
					_charaIcon[i+mainNum].mainTexture = _texBlank;
				}
			}
			if (charaIndex == -1)
			{
				_charaPlate[i+mainNum].spriteName = _jobPanelBlank;
				_charaJob[i+mainNum].gameObject.SetActive(false);
				_charaLevel[i+mainNum].gameObject.SetActive(false);
				_charaStat[i+mainNum].gameObject.SetActive(false);
				_charaIcon[i+mainNum].mainTexture = _texEmpty;
			}
			_idList[i+mainNum] = charaIndex;
		}

		// The helper slot has no empty case, so helper and its card must not be null.
		_idList[_iconNum-1] = helper.card.ID;
		cData = DataManager.chara.get(helper.card.ID);
		_charaPlate[_iconNum-1].spriteName = _jobPanelTable[(int)cData.jobtype];
		_charaJob[_iconNum-1].spriteName = _jobIconTable[(int)cData.jobtype];
		_charaJob[_iconNum-1].MakePixelPerfect();
		_charaLevel[_iconNum-1].text = helper.card.lv.ToString();
		_charaIcon[_iconNum-1].mainTexture = _texBlank;

		// Exactly one of the friend and helper badges is shown.
		_friendInfo.SetActive(helper.isFriend);
		_helperInfo.SetActive(!helper.isFriend);
	}

	//--------------------------------------------
	// SetCharaIcon
	//--------------------------------------------
	public void SetCharaIcon()
	{
		StartCoroutine("SetTexture");
	}

	//--------------------------------------------
	// パーティインデックス返却
	//--------------------------------------------
	public int GetPartyIdx()
	{
		return _partyIdx;
	}

	//--------------------------------------------
	// テクスチャセット
	//--------------------------------------------
	IEnumerator SetTexture()
	{
		Texture2D tex = null;
		for(int i=0; i < _idList.Length; i++)
		{
			if (_idList[i] < 0)
			{
				continue;
			}

			tex = null;
			// The texture manager is polled once per frame until it returns this icon. Later slots
			// wait until this one resolves.
			while (tex == null)
			{
				tex = _texManager.GetIconTexture(_texManager.GetIconTexName(_idList[i]));
				yield return null;
			}

            _charaIcon[i].enabled = false;
			_charaIcon[i].mainTexture = tex;
            _charaIcon[i].enabled = true;

			// Waiting one frame after each swap spreads the icon updates over several frames.
			yield return null;
		}
		yield return null;
	}
}
