/*
 * Drives one row of a material-selection list, where the user picks how many of one material to
 * use in one slot. Initialize takes the owner object, the material data and the slot index. It
 * works out how many can still be used as inventory minus what other slots already use, which it
 * asks of the owner's PanelSelectNormalMaterial. Taps or held presses on the add and sub buttons
 * change _useNum. Each change refreshes the label and the button states, then sends
 * "UpdateMaterialNum" to the owner. The owner pushes back its kind and total caps through
 * SetKindMax and SetTotalMax.
 */
using UnityEngine;

//ノーマル進化素材項目制御用クラス
public class NormalMaterialListItem : MonoBehaviour {
	
	//テクスチャ
	public UITexture _texture;
	
	//アイテム名
	public UILabel _labelName;
	
	//所持数
	public UILabel _labelNum;

	//ボーナス
	public UILabel[] _labelBonus;
	
	//使用数
	public UILabel _labelUseNum;
	
	//追加ボタン
	public UIButton _buttonAdd;
	
	//削除ボタン
	public UIButton _buttonSub; 
	
	private int         _useNum;
    private int         _ownedNum;

    /// <summary>
    /// When true, add is blocked only for rows still at zero, so rows already in use can keep
    /// growing while new kinds are refused.
    /// </summary>
    private bool        _kindMax;
    private bool        _totalMax;

	private int			_slot;
	
	private WeaponMaterialData _weaponMaterialData;
	
	//加算用変数
	private readonly float INIT_RESET_COUNTER = 0.8f;
	private float	_timePress;
	private bool	_isPressAdd;
	private bool	_isPressSub;
	private float	_counter;
	
	//親データ
	private GameObject _owner;
	
	//ネームの最大幅
	private readonly float _maxNameWidth = 200.0f;

    //外部から数値を変更された場合に
    public void SetKindMax(bool kindMax) {

        // Refreshes only on a real change, because UpdateButtonStatus also cancels any press being
        // held.
        if (_kindMax != kindMax) {
            _kindMax = kindMax;
            UpdateButtonStatus();
        }
    }
    public void SetTotalMax(bool totalMax) {

        if (_totalMax != totalMax) {
            _totalMax = totalMax;
            UpdateButtonStatus();
        }
    }
	
	void Start () {
	
	}
	
	//更新
	void Update () {
		//2回目以降の加算
		if(Time.realtimeSinceStartup - _timePress > _counter) {
			// Hold repeat: after a press, a step fires once the elapsed time passes _counter,
			// which drops by 0.5 per step down to 0.1, giving gaps of 0.8, 0.3, then 0.1 seconds;
			// add and sub share the timer.
			if(_isPressAdd) {
				OnTapAdd ();
				_timePress = Time.realtimeSinceStartup;
				_counter-= 0.5f;
				_counter = Mathf.Max (_counter,0.1f);
			}
			if(_isPressSub) {
				OnTapSub();
				_timePress = Time.realtimeSinceStartup;
				_counter-= 0.5f;
				_counter = Mathf.Max (_counter,0.1f);
			}
		}
	}
	
	//初期化
	public void Initialize(GameObject owner, WeaponMaterialData data, int slot) {

		_owner = owner;

		_weaponMaterialData = data;
		
		_slot = slot;
		
		//ボタンのアサイン
		int item_id = data.item_id;
		// With item_id -1 no labels are set and _ownedNum keeps its previous value, which is 0 on
		// a fresh row, so add stays disabled.
		if(item_id != -1) {
            // Subtracts uses in the other slots so one stock isn't counted twice; e.g. 5 in
            // inventory with 2 used elsewhere leaves 3 for this slot.
            _ownedNum = DataManager.user.player.GetItemNum((ItemCode)item_id) - GetUseMaterialNumExceptSlot(data.material_id, _slot);
			string iconName, name;
			ItemTreasureBox.GetIconName(TreasureKind.item, item_id, _ownedNum, out iconName, out name);
			

            Texture2D iconTex = Resources.Load(data.GetFilePath()) as Texture2D;
			_texture.mainTexture = iconTex;
			_labelName.text = name;
			
			//所持数
			_labelNum.text = "×" + _ownedNum;
			
			//ネームの幅を調整
			Vector3 scale = _labelName.cachedTransform.localScale;
			Vector2 namelen = _labelName.font.CalculatePrintedSize (_labelName.text, true, UIFont.SymbolStyle.None);
			float nameWidth = scale.y * namelen.x;
			if(nameWidth > _maxNameWidth) {
				// Squeezes only the width to fit 200; e.g. scale.y 20 and printed width 15 give
				// 300, so scale.x becomes 20 * 200 / 300 ≈ 13.3.
				scale.x = scale.y * (_maxNameWidth / nameWidth);
			}
			else {
				scale.x = scale.y;
			}
			_labelName.cachedTransform.localScale = scale;
			
			//ボーナス
			for(int i = 0 ; i < _labelBonus.Length ; i++) {
				// bp_id is read with the label index, so it needs at least as many entries as
				// _labelBonus.
				MaterialBonusParam bonus_param = DataManager.weaponRecipe.GetBonusParam (data.bp_id[i]);
				if(bonus_param != null) {
					_labelBonus[i].text = WeaponInfo._paraNameList[bonus_param.grade[0]];
				}
				else {
					_labelBonus[i].text = "-";
				}
			}
		}
		
		//初期化されるので再性
		_useNum = GetUseMaterialNum( data.material_id, _slot );
		UpdateUseNum();
	}
	
	//使用している数取得(全てのスロット)
	int GetUseMaterialNum(int material_id) {

		PanelSelectNormalMaterial panel = _owner.GetComponent<PanelSelectNormalMaterial>();
		if(panel != null) {
			return panel.GetUseMaterialNum( material_id );
		}
		return 0;
	}
	
	//使用している数取得(指定スロット)
	int GetUseMaterialNum(int material_id, int slot) {

		PanelSelectNormalMaterial panel = _owner.GetComponent<PanelSelectNormalMaterial>();
		if(panel != null) {
			return panel.GetUseMaterialNum( material_id, slot );
		}
		return 0;
	}
	
	//使用している数取得(指定スロット以外)
	int GetUseMaterialNumExceptSlot(int material_id, int slot) {

		PanelSelectNormalMaterial panel = _owner.GetComponent<PanelSelectNormalMaterial>();
		if(panel != null) {
			return panel.GetUseMaterialNumExceptSlot( material_id, slot );
		}
		return 0;
	}
	
	//ボタンの有効状態を更新、UseNumの値によって有効かどうかを更新
	void UpdateButtonStatus() {

		// Disabling also releases the hold, so Update stops repeating the moment a cap is reached.
		if(_useNum >= _ownedNum || _totalMax || (_kindMax && _useNum == 0)) {
			_buttonAdd.isEnabled = false;
			OnReleaseAdd();
		}
		else {
			_buttonAdd.isEnabled = true;
		}
		
		if(_useNum <= 0) {
			_buttonSub.isEnabled = false;
			OnReleaseSub();
		}
		else {
			_buttonSub.isEnabled = true;
		}
	}
	
	//使用数更新
	public void UpdateUseNum() {

		_labelUseNum.text = string.Empty + _useNum;

		//ボタンの有効状態を更新
		UpdateButtonStatus();
		
		//親に更新報告
		_owner.SendMessage("UpdateMaterialNum");
	}
	
	//数アップ（タッチ時）
	public void OnTapAdd() {

        //所持数を超えていたら使えない
		if(_useNum >= _ownedNum){
			return;
		}
		
		if(!_buttonAdd.isEnabled){
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		_useNum++;
		UpdateUseNum();
	}
	
	
	//数ダウン（タッチ時）
	public void OnTapSub() {

		if(_useNum <= 0) {
			return;
		}
		
		if(!_buttonSub.isEnabled) {
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_useNum--;
		UpdateUseNum();
	}
	
	//押し時間取得
	public void OnPressAdd() {
		_isPressAdd = true;
		// Restarts the repeat timing at the 0.8-second first gap on every new press.
		_timePress =Time.realtimeSinceStartup;
		_counter = INIT_RESET_COUNTER;
	}
	
	//押し時間解除（離した時に呼ぶ）
	public void OnReleaseAdd() {
		_isPressAdd = false;
	}
	
	
	//押し時間取得
	public void OnPressSub() {
		_isPressSub = true;
		_timePress =Time.realtimeSinceStartup;
		_counter = INIT_RESET_COUNTER;
	}

	//押し時間解除（離した時に呼ぶ）
	public void OnReleaseSub() {
		_isPressSub = false;
	}
	
	//使用数取得
	public int GetUseNum() {
		return _useNum;
	}

    //使用数リセット
    public void ResetNum() {
        _useNum = 0;
        UpdateUseNum();
    }

	public WeaponMaterialData GetMaterialData() {
		return _weaponMaterialData;
	}
}
