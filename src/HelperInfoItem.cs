using UnityEngine;
using System.Collections;

/// <summary>
/// 助っ人一覧の１行（キャラクターとサポーターのアイコン、名前、職業、Lv/攻撃力/HP）.
/// 押されると親に OnClickHelper(FriendInfo) か OnClickSpGuest(FixedHelperData)、アイコンなら OnClickIcon を送る.
/// </summary>
public class HelperInfoItem : MonoBehaviour
{
	public UITexture _charaIcon;
	public UITexture _supporterIcon;
	public UILabel _txtName;
	public UILabel _txtComment;
	public UILabel _statusLabel;
	public UILabel _statusValue;
	public UISprite _jobIcon;
	public GameObject _friendMark;
	public GameObject _nullEventAbility;
	public Animation _animation;

	private GameObject _parent;
	private MapTextureManager _texManager;
	private FriendInfo _helperInfo;
	private FixedHelperData _spGuest;
	private bool _isResult;
	private int _atkVal;
	private int _hpVal;
	private string _charaTexName;
	private string _supTexName;
	private float _listLimitPos;
	private Transform _myTrans;
	private GameObject _myGameObject;

	private static readonly string[] _jobIconTable = {
		"main_gui_JobIcon00", "main_gui_JobIcon01", "main_gui_JobIcon02", "main_gui_JobIcon03", "main_gui_JobIcon04", null,
	};

	public GameObject cachedGameObject {
		get { return _myGameObject; }
	}

	void Awake()
	{
		_myTrans = transform;
		_myGameObject = gameObject;
		_charaTexName = string.Empty;
		_supTexName = string.Empty;
		_listLimitPos = 0f;
	}

	/// <summary>
	/// 戦闘結果のフレンド申請などで、テクスチャ管理をシーンから探して使う
	/// </summary>
	public void InitHelperItem(GameObject parent, FriendInfo info, bool isResult)
	{
		GameObject go = GameObject.Find("MapTextureManager");
		InitHelperItem((go != null) ? go.GetComponent<MapTextureManager>() : null, parent, info, isResult);
	}

	public void InitHelperItem(MapTextureManager texManager, GameObject parent, FriendInfo info, bool isResult)
	{
		if (_myGameObject == null) {
			Awake();
		}
		_texManager = texManager;
		_parent = parent;
		_helperInfo = info;
		_spGuest = null;
		_isResult = isResult;
		CardInfo card = (info != null) ? info.card : null;
		_atkVal = (card != null) ? card.ATK : 0;
		_hpVal = (card != null) ? card.HP : 0;
		// サポーターがいればその分を足す
		if (card != null && info.sup_cid > 0) {
			CardInfo sup = new CardInfo(info.sup_cid, CardType.Chara);
			sup.lv = info.sup_lv;
			charaParameter charaMaster = DataManager.chara.get(card.ID);
			charaParameter supMaster = DataManager.chara.get(info.sup_cid);
			float atkRate;
			float hpRate;
			PartyManager.GetSupParaUpRate(sup, charaMaster != null && supMaster != null && charaMaster.home == supMaster.home, out atkRate, out hpRate);
			_atkVal += (int)((float)_atkVal * (int)atkRate / 100f);
			_hpVal += (int)((float)_hpVal * (int)hpRate / 100f);
		}
		_txtName.text = (info != null) ? info.name : string.Empty;
		_txtComment.text = (info != null) ? info.comment : string.Empty;
		_friendMark.SetActive(info != null && info.isFriend);
		_nullEventAbility.SetActive(card != null && card.IsEventAbility());
		SetCard(card, (info != null) ? info.sup_cid : 0);
		SetHelperStatus(PanelHelperSelect.eInfoType.Level);
	}

	/// <summary>
	/// SPゲスト（固定の助っ人）
	/// </summary>
	public void InitHelperItem(MapTextureManager texManager, GameObject parent, FixedHelperData data)
	{
		if (_myGameObject == null) {
			Awake();
		}
		_texManager = texManager;
		_parent = parent;
		_helperInfo = null;
		_spGuest = data;
		_isResult = false;
		CardInfo card = data.makeCardInfo();
		_atkVal = data.atk;
		_hpVal = data.hp;
		charaParameter chara = DataManager.chara.get(data.cid);
		_txtName.text = (chara != null) ? chara.name : string.Empty;
		_txtComment.text = data.helper_comment;
		_friendMark.SetActive(false);
		_nullEventAbility.SetActive(false);
		SetCard(card, 0);
		SetHelperStatus(PanelHelperSelect.eInfoType.Level);
	}

	private void SetCard(CardInfo card, int supCid)
	{
		charaParameter chara = (card != null) ? DataManager.chara.get(card.ID) : null;
		_jobIcon.cachedGameObject.SetActive(chara != null);
		if (chara != null) {
			_jobIcon.spriteName = _jobIconTable[(int)chara.jobtype];
		}
		_charaTexName = (card != null && _texManager != null) ? _texManager.GetIconTexName(card.ID) : string.Empty;
		_supTexName = (supCid > 0 && _texManager != null) ? _texManager.GetIconTexName(supCid) : string.Empty;
		_supporterIcon.cachedGameObject.SetActive(supCid > 0);
		StopCoroutine("LoadIcons");
		if (_texManager != null) {
			_charaIcon.mainTexture = _texManager.GetDummyIconTex();
			_supporterIcon.mainTexture = _texManager.GetDummyIconTex();
			StartCoroutine("LoadIcons");
		}
	}

	private IEnumerator LoadIcons()
	{
		Texture2D chara = null;
		Texture2D sup = null;
		while ((_charaTexName.Length > 0 && chara == null) || (_supTexName.Length > 0 && sup == null)) {
			if (_charaTexName.Length > 0 && chara == null) {
				chara = _texManager.GetIconTexture(_charaTexName);
			}
			if (_supTexName.Length > 0 && sup == null) {
				sup = _texManager.GetIconTexture(_supTexName);
			}
			yield return null;
		}
		if (chara != null) { _charaIcon.mainTexture = chara; }
		if (sup != null) { _supporterIcon.mainTexture = sup; }
	}

	/// <summary>
	/// 表示する値（Lv・HP・攻撃力）を切り替える. サポーターの分を足した値は緑
	/// </summary>
	public void SetHelperStatus(PanelHelperSelect.eInfoType type)
	{
		CardInfo card = GetCard();
		bool boosted = _helperInfo != null && _helperInfo.sup_cid > 0;
		switch (type) {
		case PanelHelperSelect.eInfoType.Hp:
			_statusLabel.text = "HP";
			_statusValue.text = boosted ? NGUIFontColorTag.green + _hpVal + "[-]" : _hpVal.ToString();
			break;
		case PanelHelperSelect.eInfoType.Attack:
			_statusLabel.text = "Atk";
			_statusValue.text = boosted ? NGUIFontColorTag.green + _atkVal + "[-]" : _atkVal.ToString();
			break;
		default:
			_statusLabel.text = "Lv.";
			_statusValue.text = (card != null) ? card.lv.ToString() : string.Empty;
			break;
		}
	}

	private CardInfo GetCard()
	{
		if (_helperInfo != null) { return _helperInfo.card; }
		return (_spGuest != null) ? _spGuest.makeCardInfo() : null;
	}

	/// <summary>
	/// スクロールでこの高さより外に出たら押せなくする（0 なら制限なし）
	/// </summary>
	public void SetListLimitPos(float posY)
	{
		_listLimitPos = posY;
	}

	void Update()
	{
		if (_listLimitPos > 0f) {
			Collider col = GetComponent<Collider>();
			if (col != null) {
				col.enabled = Mathf.Abs(_myTrans.position.y) <= _listLimitPos;
			}
		}
	}

	/// <summary>
	/// 押せるかどうか（選んだ後の二度押しを防ぐ）
	/// </summary>
	public void SetEnabledButtons(bool enable)
	{
		foreach (Collider col in GetComponentsInChildren<Collider>(true)) {
			col.enabled = enable;
		}
	}

	public void SetAnimation()
	{
		_animation.Play();
	}

	public FriendInfo GetHelperInfo()
	{
		return _helperInfo;
	}

	public int GetHelperAtkVal()
	{
		return _atkVal;
	}

	public int GetHelperHpVal()
	{
		return _hpVal;
	}

	public void DestroyItem()
	{
		StopCoroutine("LoadIcons");
		_helperInfo = null;
		_spGuest = null;
		Destroy(_myGameObject);
	}

	private void OnClickItem()
	{
		if (_parent == null || _isResult) {
			return;
		}
		if (_spGuest != null) {
			_parent.SendMessage("OnClickSpGuest", _spGuest, SendMessageOptions.DontRequireReceiver);
		}
		else if (_helperInfo != null) {
			_parent.SendMessage("OnClickHelper", _helperInfo, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnClickIcon()
	{
		if (_parent == null) {
			return;
		}
		if (_spGuest != null) {
			_parent.SendMessage("OnClickIcon", _spGuest.makeCardInfo(), SendMessageOptions.DontRequireReceiver);
		}
		else if (_helperInfo != null) {
			_parent.SendMessage("OnClickIcon", _helperInfo, SendMessageOptions.DontRequireReceiver);
		}
	}
}
