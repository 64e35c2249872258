/*
 * Shows a card's weapon as three parameter rows (attack, critical, guard) plus an ability button.
 * Each row has a coloured name plate, a two-bar gauge, a max value and an effect text. Initialize
 * stores the card and display type, lays out the panel with ProcWeaponChange, then loads the
 * weapon for the card's current tab through SetWeaponData; it opens the tween only when a weapon
 * was found. In EnableChange mode the tab buttons pick among the card's reserve weapons, and
 * OnClickTabWeapon reloads the data and sends the new ID to the parent. The lock state is a bit
 * mask indexed by tab.
 */
using UnityEngine;

public class WeaponInfo : MonoBehaviour
{
	public enum DispType
	{
		EnableChange,		// 武器が変えられる
		ParamOnly,			// パラメータだけの表示
		
		Max,
	}
	
	public UITweener _tweener;			// チップ見た目
	public Transform _nullParam;		// パラ表示ゼロ変位用
	public GameObject _nullBtns;		// ボタン類ヌル
	public Transform _baseSprite;		// ベース
	public UIButton[] _btnSelect;		// 武器選択
	public UIButton _btnLock;			// 武器ロック
	public Transform[] _gageAtk;		// 攻撃力ゲージ
	public Transform[] _gageCritical;	// クリティカルゲージ
	public Transform[] _gageGuard;		// 防御力ゲージ
	public UISlicedSprite _plateAtk;		// 攻撃力背景
	public UISlicedSprite _plateCritical;	// クリティカル背景
	public UISlicedSprite _plateGuard;		// 防御力背景
	public UISlicedSprite _plateAbility;	// アビリティ背景
	public UILabel[] _paraName;		// パラメータ名
	public UILabel[] _gageVal;		// ゲージ値
	public UILabel[] _paraDetail;	// パラメータ効果
	public GameObject _nullNoAbility;	// アビリティ存在しないヌル
	public GameObject _btnAbility;		// アビリティボタン
	public UILabel _ablitiyName;		// アビリティ名
	
	private GameObject _parentObj;		// 親オブジェクト
	private CardInfo _cardInfo;			// カード情報
	private int _weaponTabIdx;			// 武器タブインデックス
	private DispType _dispType;			// 表示様式
	/// <summary>
	/// Bit i set means tab i is locked. Copied from the card in Initialize and changed only by
	/// SetLockWeapon.
	/// </summary>
	private int _weaponLocked;			// 武器ロックフラグ（SO_DevelopWeapon）
	/// <summary>
	/// The ability row is rebuilt only when a new ID differs from this one; -1 forces a rebuild.
	/// </summary>
	private int _curWeaponId;			// 前回設定した武器ID
	/// <summary>
	/// When true, every effect text shows "-" instead of its description.
	/// </summary>
	private bool _keyMaterial;
	
	// 段階表示の長さ
	private readonly int _gageSize = 12;
	// テキスト幅
	private readonly float _txtWidthName = 130f;
	private readonly float _txtWidthDetail = 378f;
	private readonly float _txtWidthAbility = 190f;
	// 武器ボタン名
	private readonly string _btnActive = "com_button_base_03";
	private readonly string _btnNormal = "com_button_base_02";
	
	// 武器パラメータ名
	private static readonly int _paraWeaponIdx = 4;
	public static readonly string[] _paraNameList = {
		"なし",				// 0
		"攻撃ボーナス",		// 1
		"クリティカル率",
		"防御ボーナス",
		"攻撃ボーナス＋",	// 4
		"クリティカル率＋",
		"防御ボーナス＋",
		"回復量上昇",
		"回復範囲拡大",
		"体力増強",
		"速射",
		"スキルボーナス",
		"軽量化",
		"重量化",
		"対物理防御",
		"対魔法防御",
		"回復量上昇＋",
		"回復範囲拡大＋",
		"体力増強＋",
		"速射＋",
		"スキルボーナス＋",
		"軽量化＋",
		"重量化＋",
		"対物理防御＋",
		"対魔法防御＋",
		"攻撃ボーナス＋＋",	// 25
		"クリティカル率＋＋",
		"防御ボーナス＋＋",
		"回復量上昇＋＋",
		"回復範囲拡大＋＋",
		"体力増強＋＋",
		"速射＋＋",
		"スキルボーナス＋＋",
		"軽量化＋＋",
		"重量化＋＋",
		"対物理防御＋＋",
		"対魔法防御＋＋",	// 36
		"状態異常復帰",
		string.Empty
	};
	// 武器パラメータ詳細
	public static readonly string[] _paraDetailList = {
		"----",						// 0
		"ATKを上昇させる",			// 1
		"クリティカル攻撃発生率が上昇する",
		"受けるダメージが減少する",
		"ATKを上昇させる",			// 4
		"クリティカル攻撃発生率が上昇する",
		"受けるダメージが減少する",
		"通常/スキル/アビリティの回復量が上昇する",
		"通常回復の回復範囲を広げる",
		"戦闘時に最大HPが上昇する",
		"通常遠距離攻撃の攻撃間隔が早まる",
		"スキルの威力が上昇する",
		"移動速度が上昇する",
		"弾き攻撃で弾かれる距離が減少し、受けるダメージが減少する",
		"物理攻撃で受けるダメージが減少する",
		"魔法攻撃で受けるダメージが減少する",
		"通常/スキル/アビリティの回復量が上昇する",	// 16
		"通常回復の回復範囲を広げる",
		"戦闘時に最大HPが上昇する",
		"通常遠距離攻撃の攻撃間隔が早まる",
		"スキルの威力が上昇する",
		"移動速度が上昇する",
		"弾き攻撃で弾かれる距離が減少し、受けるダメージが減少する",
		"物理攻撃で受けるダメージが減少する",
		"魔法攻撃で受けるダメージが減少する",
		"ATKを上昇させる",			// 25
		"クリティカル攻撃発生率が上昇する",
		"受けるダメージが減少する",
		"通常/スキル/アビリティの回復量が上昇する",
		"通常回復の回復範囲を広げる",
		"戦闘時に最大HPが上昇する",
		"通常遠距離攻撃の攻撃間隔が早まる",
		"スキルの威力が上昇する",
		"移動速度が上昇する",
		"弾き攻撃で弾かれる距離が減少し、受けるダメージが減少する",
		"物理攻撃で受けるダメージが減少する",
		"魔法攻撃で受けるダメージが減少する",	// 36
		"状態異常の効果を抑える",
		string.Empty
	};
	
	// 特殊パラメータ用背景色ベース
	private static Color baseNorm = new Color(1f, 1f, 1f, 1f);
	private static Color basePara = new Color(1f, 0f, 0f, 1f);
	
	// 特殊パラメータ用文字色リスト
	private static Color colPara = new Color(1f, 1f, 1f, 1f);
	private static Color colNorm = new Color(1f, 0.82f, 0.41f, 1f);
	
	// 特殊パラメータ用文字縁取り色
	private static Color outlPara = new Color(0f, 0f, 0f, 1f);
	private static Color outlNorm = new Color(0.25f, 0.01f, 0.13f, 1f);
	
	/// <summary>
	/// 特殊パラメータ武器かどうか
	/// </summary>
	/// <returns><c>true</c>, A parameter type is special, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	public static bool isParaWeapon(int id)
	{
		// For example, id 3 is treated as normal and id 4 as special.
		return (id >= _paraWeaponIdx);
	}
	
	/// <summary>
	/// 武器パラメータ名にあった色を設定
	/// </summary>
	/// <param name="spr">Spr.</param>
	public static void setWeaponPlateColor(UISlicedSprite spr, UILabel label, int id)
	{
		label.text = _paraNameList[id];
		// 色の決定
		bool isPara = isParaWeapon(id);
		// Special ids tint the plate red; all other ids leave it white.
		spr.color = isPara ? basePara : baseNorm;
		label.color = isPara ? colPara : colNorm;
		// color takes the col* values and effectColor takes the outl* values, so for a special id
		// the text is white with a black outline.
		label.effectColor = isPara ? outlPara : outlNorm;
	}
	
	// Use this for initialization
	void Awake()
	{
		// The panel starts hidden; Initialize makes it active only once a weapon is found.
		_tweener.cachedGameObject.SetActive(false);
		
		// 初期化
		_cardInfo = null;
		_weaponTabIdx = 0;
		_weaponLocked = 0;
		_dispType = DispType.ParamOnly;
		// -1 matches no weapon, so the first SetWeaponData call always builds the ability row.
		_curWeaponId = -1;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="parentObj">親オブジェクト</param>
	/// <param name="info">カード情報</param>
	/// <param name="dispType">表示タイプ</param>
	/// <param name="keyMaterial">Key material.</param>
	public void Initialize(GameObject parentObj, CardInfo info, DispType dispType, bool keyMaterial)
	{
		_dispType = dispType;
		_keyMaterial = keyMaterial;
		_cardInfo = info;
		_weaponTabIdx = info.currentWeapon;
		_weaponLocked = info.lockedWeapon;
		_parentObj = parentObj;
		// Layout runs before the data, so the buttons already show the tab taken from the card.
		ProcWeaponChange();
		int weaponId = SetWeaponData(_weaponTabIdx);
		// An ID of zero or below leaves the panel hidden and unanimated.
		if( weaponId > 0 )
		{
			_tweener.cachedGameObject.SetActive(true);
			_tweener.Play(false);		// アニメ再生
		}
		
		// 武器ロック制御
		if( info.type == CardType.Chara )
		{
			_btnLock.cachedGameObject.SetActive(true);
		}
		else
		{
			_btnLock.cachedGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 武器データ設定＆武器ID取得
	/// </summary>
	/// <param name="idx">武器インデックス</param>
	public int SetWeaponData(int idx)
	{
		// Returns the weapon ID shown, or -1 when no weapon data exists. In that case every widget
		// keeps its previous content.
		int id = -1;
		weaponParameter w = null;
		int of_atk = 0;
		int of_crt = 0;
		int of_grd = 0;
		// Evolve cards show the weapon their evolution produces, with zero bonus offsets.
		if( _cardInfo.type == CardType.WeaponEvolve )
		{
			// 進化武器対応
			weaponEvolve we = DataManager.weapon.getEvolve( _cardInfo.ID );
			if( we != null )
			{
				w = DataManager.weapon.get( we.evol_dst );
				id = we.evol_dst;
			}
		}
		else
		{
			// ParamOnly uses the card's equipped weapon and bonuses. EnableChange uses reserve
			// slot idx when that slot exists, and otherwise falls back to the equipped weapon for
			// idx 0 only.
			if( _dispType != DispType.EnableChange )
			{
				id = _cardInfo.weaponid;
				of_atk = _cardInfo.weaponAttack;
				of_crt = _cardInfo.weaponCritical;
				of_grd = _cardInfo.weaponGuard;
			}
			else if( _cardInfo.weaponReserve != null && idx < _cardInfo.weaponReserve.Length )
			{
				id = _cardInfo.weaponReserve[idx].weaponid;
				if( id > 0 )
				{
					of_atk = _cardInfo.weaponReserve[idx].weaponAttack;
					of_crt = _cardInfo.weaponReserve[idx].weaponCritical;
					of_grd = _cardInfo.weaponReserve[idx].weaponGuard;
				}
			}
			else if( idx == 0 )
			{
				id = _cardInfo.weaponid;
			}
			
			// Any ID still at zero or below, such as an empty reserve slot, is replaced by the
			// character's default weapon from the chara data.
			if( id <= 0 )
			{
				// キャラのデフォルト情報
				charaParameter c = DataManager.chara.get( _cardInfo.ID );
				id = c.weaponid;
			}
			// 武器情報
			w = DataManager.weapon.get( id );
		}
		
		if( w == null )
		{
			// 非表示
			_curWeaponId = -1;
			return -1;
		}
		
		// 武器設定
		SetAtk( w.type_atk, w.attackMax, of_atk );
		SetCritical( w.type_cri, w.criticalMax, of_crt );
		SetGuard( w.type_grd, w.guardMax, of_grd );
		
		// Ability widgets are rebuilt only when the weapon ID changed, so reloading the same
		// weapon skips the skill lookup.
		if( _curWeaponId != id )
		{
			// アビリティ
			int skid = w.skill;
			skillParameter s = DataManager.skill.get( skid );
			// An ability is shown only when the skill ID is positive, the skill is found and its
			// ability type isn't NONE. A name that is empty after removing literal "\n" is also
			// treated as no ability.
			if( skid > 0 && s != null && s.ability != ABILITY_TYPE.NONE )
			{
				string name = s.name.Replace("\\n", string.Empty);
				if( name.Length == 0 )
				{
					// ヌル
					_btnAbility.SetActive(false);
					_nullNoAbility.SetActive(true);
				}
				else
				{
					// アビリティ設定
					SetSpEffect(name);
					// D4 pads the skill ID, so 37 gives "3_Ability_0037_T". SelectWeaponAbility
					// later hands this named object to the parent.
					string btnName = string.Format("3_Ability_{0:D4}_T", skid);
					_btnAbility.gameObject.name = btnName;
				}
			}
			else
			{
				// ヌル
				_btnAbility.SetActive(false);
				_nullNoAbility.SetActive(true);
			}
		}
		
		_curWeaponId = id;
		return id;
	}
	
	/// <summary>
	/// 現在表示している武器インデックス取得
	/// </summary>
	/// <returns></returns>
	public int GetCurrentWeaponIdx()
	{
		return _weaponTabIdx;
	}
	
	/// <summary>
	/// 現在表示している武器ID取得
	/// </summary>
	/// <returns></returns>
	public int GetCurrentWeaponId()
	{
		// 正式な武器IDを返す
		if( _cardInfo == null )
		{
			return 0;
		}
		// Unlike SetWeaponData, this ignores the display type and evolution. It returns the
		// reserve slot's ID when that slot exists, the equipped ID otherwise, and 0 before
		// Initialize.
		if( _cardInfo.weaponReserve != null && _cardInfo.weaponReserve.Length > _weaponTabIdx )
		{
			return _cardInfo.weaponReserve[_weaponTabIdx].weaponid;
		}
		return _cardInfo.weaponid;
	}
	
	/// <summary>
	/// 武器が鍵の掛かっている状態か取得する
	/// </summary>
	/// <returns><c>true</c>, 鍵掛かっている, <c>false</c> if set to unlock.</returns>
	public int GetCurrentWeaponLock()
	{
		return _weaponLocked;
	}

	/// <summary>
	/// 攻撃力設定
	/// </summary>
	/// <param name="id">武器パラメータID</param>
	/// <param name="valMax">最大値</param>
	/// <param name="curVal">現在値</param>
	private void SetAtk(int id, int valMax, int curVal)
	{
		// Out-of-range parameter IDs become 0, so both table lookups stay in range.
		if( id < 0 || id >= _paraNameList.Length )
		{
			id = 0;
		}
		
		// 色の決定
		setWeaponPlateColor( _plateAtk, _paraName[0], id );
		AdjustTxtWidth( _paraName[0], _paraName[0].text, _txtWidthName );
		
		// 段階表示
		Vector3 sc = _gageAtk[0].localScale;
		// Bar 0 shows the maximum and bar 1 the current bonus. For example, valMax 5 and curVal 3
		// give X scales 60 and 36; only the maximum is written as text.
		sc.x = _gageSize * valMax;
		_gageAtk[0].localScale = sc;
		sc = _gageAtk[1].localScale;
		sc.x = _gageSize * curVal;
		_gageAtk[1].localScale = sc;
		
		// 値の表示
		_gageVal[0].text = valMax.ToString();
		
		// 効果表示
		_paraDetail[0].text = _keyMaterial ? "-" : _paraDetailList[id];
		AdjustTxtWidth( _paraDetail[0], _paraDetail[0].text, _txtWidthDetail );
	}

	/// <summary>
	/// クリティカル攻撃力設定
	/// </summary>
	/// <param name="id">武器パラメータID</param>
	/// <param name="valMax">最大値</param>
	/// <param name="curVal">現在値</param>
	private void SetCritical(int id, int valMax, int curVal)
	{
		// Same steps as SetAtk, applied to the widgets at index 1.
		if( id < 0 || id >= _paraNameList.Length )
		{
			id = 0;
		}
		
		// 色の決定
		setWeaponPlateColor( _plateCritical, _paraName[1], id );
		AdjustTxtWidth( _paraName[1], _paraName[1].text, _txtWidthName );
		
		// 段階表示
		Vector3 sc = _gageCritical[0].localScale;
		sc.x = _gageSize * valMax;
		_gageCritical[0].localScale = sc;
		sc = _gageCritical[1].localScale;
		sc.x = _gageSize * curVal;
		_gageCritical[1].localScale = sc;
		
		// 値の表示
		_gageVal[1].text = valMax.ToString();
		
		// 効果表示
		_paraDetail[1].text = _keyMaterial ? "-" : _paraDetailList[id];
		AdjustTxtWidth( _paraDetail[1], _paraDetail[1].text, _txtWidthDetail );
	}

	/// <summary>
	/// 防御力設定
	/// </summary>
	/// <param name="id">武器パラメータID</param>
	/// <param name="valMax">最大値</param>
	/// <param name="curVal">現在値</param>
	private void SetGuard(int id, int valMax, int curVal)
	{
		// Same steps as SetAtk, applied to the widgets at index 2.
		if( id < 0 || id >= _paraNameList.Length )
		{
			id = 0;
		}
		
		// 色の決定
		setWeaponPlateColor( _plateGuard, _paraName[2], id );
		AdjustTxtWidth( _paraName[2], _paraName[2].text, _txtWidthName );
		
		// 段階表示
		Vector3 sc = _gageGuard[0].localScale;
		sc.x = _gageSize * valMax;
		_gageGuard[0].localScale = sc;
		sc = _gageGuard[1].localScale;
		sc.x = _gageSize * curVal;
		_gageGuard[1].localScale = sc;
		
		// 値の表示
		_gageVal[2].text = valMax.ToString();
		
		// 効果表示
		_paraDetail[2].text = _keyMaterial ? "-" : _paraDetailList[id];
		AdjustTxtWidth( _paraDetail[2], _paraDetail[2].text, _txtWidthDetail );
	}

	/// <summary>
	/// 特殊効果にテキストをセット
	/// </summary>
	/// <param name="name"></param>
	private void SetSpEffect(string name)
	{
		_btnAbility.SetActive(true);
		_nullNoAbility.SetActive(false);
		_ablitiyName.text = name;
		AdjustTxtWidth( _ablitiyName, name, _txtWidthAbility );
	}
	
	/// <summary>
	/// 外部から強制的に表示タイプを変更する
	/// </summary>
	/// <param name="type"></param>
	public void SetDispType(DispType type)
	{
		if( _dispType == type )
		{
			// Setting the same type again does nothing. A change only redoes the layout and does
			// not reload weapon data.
			return;
		}
		
		_dispType = type;
		ProcWeaponChange();
	}

	/// <summary>
	/// 開閉
	/// </summary>
	public void Toggle()
	{
		// アニメが実行されるとゲームオブジェクトがトグルされる
		if( !_tweener.cachedGameObject.activeSelf )
		{
			// Reactivated first because TweenEnd deactivates this object at the end of a close,
			// and it must be visible to open again.
			_tweener.cachedGameObject.SetActive(true);
		}
		
		_tweener.Toggle();
		ProcWeaponChange();
	}
	
	/// <summary>
	/// ウィンドウが完全に開いているか
	/// </summary>
	/// <returns></returns>
	public bool IsWindowOpen()
	{
		// Also true while the opening tween is still running, since only the direction and active
		// state are checked.
		return (_tweener.cachedGameObject.activeSelf && _tweener.direction == AnimationOrTween.Direction.Forward);
	}
	
	/// <summary>
	/// 武器切り替え制御
	/// </summary>
	private void ProcWeaponChange()
	{
		// 表示を変えない
		Vector3 np = Vector3.zero;
		Vector3 vs = _baseSprite.localScale;
		// ParamOnly hides the buttons, raises the parameters by 57 and shortens the base to 300.
		// The other mode keeps the parameters at 0, sets the base to 380 and refreshes the button
		// states.
		if( _dispType == DispType.ParamOnly )
		{
			// ボタン無し
			_nullBtns.SetActive(false);
			
			// 位置制御
			np.y = 57f;
			vs.y = 300f;
		}
		else
		{
			// ボタン有り
			_nullBtns.SetActive(true);
			
			// 位置制御
			np.y = 0f;
			vs.y = 380f;
			
			// ボタン状態
			SetButtonState();
		}
		_nullParam.localPosition = np;
		_baseSprite.localScale = vs;
	}
	
	/// <summary>
	/// ボタン状態制御
	/// </summary>
	private void SetButtonState()
	{
		UISprite spr = null;
		bool enable = false;
		for( int i = 0; i < _btnSelect.Length; i++ )
		{
			spr = _btnSelect[i].tweenTarget.GetComponent<UISprite>();
			enable = false;
			// The selected tab is highlighted and disabled. Other tabs are enabled only in
			// EnableChange mode.
			if( i == _weaponTabIdx )
			{
				// 選択中武器
				spr.spriteName = _btnActive;
			}
			else
			{
				// 非選択中武器
				spr.spriteName = _btnNormal;
				if( _dispType == DispType.EnableChange )
				{
					enable = true;
				}
			}
			_btnSelect[i].isEnabled = enable;
			_btnSelect[i].UpdateColor( enable, true );
		}
	}
	
	/// <summary>
	/// テキストサイズ調整
	/// </summary>
	/// <param name="label"></param>
	/// <param name="txt"></param>
	/// <param name="maxWidth"></param>
	private void AdjustTxtWidth(UILabel label, string txt, float maxWidth)
	{
		// 文字幅、取得
		Vector3 ls = label.cachedTransform.localScale;
		Vector2 size = label.font.CalculatePrintedSize(txt, false, UIFont.SymbolStyle.None);
		float wid = ls.y * size.x;
		// For example, Y scale 22 and printed width 10 give 220; against maxWidth 190, X becomes
		// 22 × 190/220 = 19. When the text fits, X equals Y.
		if( wid > maxWidth )
		{
			// 横に切り詰める
			ls.x = (ls.y * (maxWidth / wid));
		}
		else
		{
			ls.x = ls.y;
		}
		label.cachedTransform.localScale = ls;
	}
	
	/// <summary>
	/// 開閉アニメの終端レシーバ
	/// </summary>
	void TweenEnd()
	{
		// Only the end of a closing run hides the panel.
		if( _tweener.direction == AnimationOrTween.Direction.Forward )
		{
			// 開く終端では何もしない
		}
		else
		{
			// 閉じる終端で非表示
			_tweener.cachedGameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// アビリティ選択
	/// </summary>
	void SelectWeaponAbility()
	{
		_parentObj.SendMessage("SelectAbility", _btnAbility.gameObject);
	}
	
	/// <summary>
	/// 武器タブ選択
	/// </summary>
	/// <param name="sender"></param>
	void OnClickTabWeapon(GameObject sender)
	{
		// The tab index is the last character of the sender's name, so that name must end in a
		// single digit; a name ending in "2" selects tab 2.
		string last = sender.name.Substring(sender.name.Length -1);
		int ix = int.Parse(last);
		if( ix != _weaponTabIdx )
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_weaponTabIdx = ix;
			SetButtonState();
			int newID = SetWeaponData(ix);
			
			// The parent receives the new ID, which is -1 when no weapon data was found.
			_parentObj.SendMessage("OnClickTabWeapon", newID);
		}
	}
	
	/// <summary>
	/// 武器ロックフラグ設定
	/// </summary>
	public void SetLockWeapon(bool locked)
	{
		if( locked )
		{
			// The tab index is masked to 0–31 so the shift fits an int; tab 2 sets or clears the
			// bit with value 4.
			_weaponLocked |= ( 1 << ( _weaponTabIdx & 0x1f) );
		}
		else
		{
			_weaponLocked &= ~( 1 << ( _weaponTabIdx & 0x1f) );
		}
	}
}
