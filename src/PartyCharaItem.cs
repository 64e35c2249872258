/*
 * Drives one character slot in a party list. Initialize fills in the background plate, job icon,
 * level text and optional supporter slot, using placeholder textures. SetCharaIcon then starts
 * coroutines that ask the texture manager each frame until the real textures exist. While a card
 * is set, Update refreshes an experience-boost countdown, shown only after setDispExpUpInfo(true)
 * and never in Uzu battles. CheckEventAbility shows event-bonus and Uzu marks. After setUseItem
 * assigns an item, a tap opens a confirmation dialog that sends the item-use request and reports
 * back to the parent object through SendMessage.
 */
using System.Collections;
using UnityEngine;

public class PartyCharaItem : MonoBehaviour {
    public UISprite _baseSprite;// 背景
    public UISprite _jobIcon;// 職アイコン
    public UILabel _txtLv;// レベル
    public UILabel _txtLvShadow;// 後ろのレベル(陰影部分)
    public GameObject _nullSupporter;// パートナー付きの場合だけ表示するオブジェクト
    public UITexture _charaIconLong;// キャラクタのアイコン（縦長の方）
    public UITexture _supporterIcon;// サポーターのアイコン
    public Collider _selectItem; // 対象ボタン
    public UILabel _txtUseItemInfo; // 対象ボタンの文言
    public GameObject _nullExpUp; // 経験値上昇の表示
    public UILabel _expUpTime; // 経験値上昇の残り時間
    public GameObject _nullEventAbility; // イベント補正付きの場合、マーク表示
    public GameObject _nullSelectState; // 選択されているかどうか
    public GameObject _nullUzuAppeal; // うず限定の表示
    GameObject _parent;// 親のオブジェクト.メッセージでの送り元
    private GameObject _nullCommonDialog;// 親になるオブジェクト
    /// <summary>
    /// Non-null only while a confirmation dialog is open; isSelectItem reports exactly this.
    /// </summary>
    PanelUseItemDialog _commonDialog;	// experience 用　確認ダイアログ
    MapTextureManager _texManager;
    /// <summary>
    /// An empty name means there is no texture to load; SetCharaIcon checks the length, so this
    /// must not be null when it is called.
    /// </summary>
    string _charaTexName;
    string _supporterTexName;

    CardInfo _cardInfo;
    bool _bHelper;
    bool _isDisp;
    StrengthItem _useItem;

    //ジョブ毎の背景panel
    readonly string[] _jobPanelTable ={
		"gui_job_window_red",	// TankB
		"gui_job_window_yellow",	// AttackB
		"gui_job_window_purple",	// ShootB
		"gui_job_window_green",	// SupportB
		"gui_job_window_blue",	// MagicB
		null
	};

    //ジョブ毎のアイコン
    readonly string[] _jobIconTable ={
		"com_JobIconBig_00",	// TankB
		"com_JobIconBig_01",	// AttackB
		"com_JobIconBig_02",	// ShootB
		"com_JobIconBig_03",	// SupportB
		"com_JobIconBig_04",	// MagicB
		null
	};

    /// <summary>
    /// Plate shown when the slot has no valid character.
    /// </summary>
    readonly string _jobPanelBlank = "main_gui_HelperJobPlate_White";
    readonly Color _colorGray = new Color(0.5f,0.5f,0.5f,1f);

    /// <summary>
    /// Runs every frame, so the countdown text follows the current expUpTime of the card.
    /// </summary>
    void Update() {
        if (_cardInfo != null) {
            ClientData.BattleType battleType = DataManager.clientData.battleType;

            //==========================================================
            //【追加】ウズチャット用フリーバトル/UZUの場合は経験値のタイマーを停止.
            //==========================================================
            if (battleType == ClientData.BattleType.Uzu) return;

            // レベルが上限値に達している場合は表示しない
            if (_cardInfo.isExpUp && _isDisp && _cardInfo.lv < _cardInfo.maxlv_limit) {
                if (_nullExpUp.activeInHierarchy == false) _nullExpUp.SetActive(true);
                // Example: 125 seconds gives minute 2 and sec 5, shown as " 2:05". Minutes are not
                // wrapped at 60, so 3725 seconds shows as "62:05".
                int timeSec = _cardInfo.expUpTime;
                int hour = timeSec / (60 * 60);
                int minute = timeSec / 60;
                int sec = timeSec % 60;
                // A negative remaining time is shown as " 0:00".
                if (timeSec < 0) {
                    hour = 0;
                    minute = 0;
                    sec = 0;
                }

                _expUpTime.text = string.Format("{0,2}:{1:D2}", minute, sec);
            } else {
                if (_nullExpUp.activeInHierarchy == true) _nullExpUp.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Stores the card and helper flag, which CheckEventAbility, Update and OnCardTap read later. A
    /// null card passes -1 ids, so the private overload takes its blank branch.
    /// </summary>
    public void Initialize(GameObject parent, MapTextureManager texManager, CardInfo info, int supporterCid, bool showSupporter, bool bHelper) {
        _nullEventAbility.SetActive(false);
        _cardInfo = info;
        _bHelper = bHelper;

        if (info == null) {
            this.Initialize(parent, texManager, -1, -1, -1, false);
        } else {
            this.Initialize(parent, texManager, info.ID, info.lv, supporterCid, showSupporter);
        }
    }

    void Initialize(
        GameObject parent,
        MapTextureManager texManager,
        int cid, int lv, int supporterCid, bool showSupporter) {
        // Clears both texture names so SetCharaIcon only loads what this call sets up.
        _nullEventAbility.SetActive(false);
        _parent = parent;
        _texManager = texManager;
        _charaTexName = string.Empty;
        _supporterTexName = string.Empty;

        charaParameter define = DataManager.chara.get(cid);

        // Starts the tap target disabled; setButtonEnable turns it back on.
        _selectItem.enabled = false;
        // Clears any tint that CheckEventAbility may have applied earlier.
        _charaIconLong.color = Color.white;

        // An id of 0 or less, or an id with no definition, gives a blank plate, an empty portrait,
        // no level and no supporter slot.
        if (cid <= 0 || define == null) {
            _baseSprite.spriteName = _jobPanelBlank;
            _jobIcon.gameObject.SetActive(false);
            _nullSupporter.SetActive(false);
            _charaIconLong.mainTexture = _texManager.GetEmptyLongTex();
            _charaIconLong.MarkAsChangedLite();

            _txtLv.text = string.Empty;
            _txtLvShadow.text = string.Empty;
        } else {
            // jobtype is used directly as an index into both tables, so it must be within their
            // length.
            int type = (int)define.jobtype;
            _baseSprite.spriteName = _jobPanelTable[type];
            _jobIcon.spriteName = _jobIconTable[type];
            _jobIcon.MakePixelPerfect();

            // The dummy portrait stays until SetCharaTexture swaps in the real one.
            _charaIconLong.mainTexture = _texManager.GetDummyLongTex();
            _charaIconLong.MarkAsChangedLite();
            _charaTexName = _texManager.GetLongTexName(cid);

            if (lv > 0) {
                _txtLv.text = "Lv." + lv;
                _txtLvShadow.text = "Lv." + lv;
            } else {
                _txtLv.text = string.Empty;
                _txtLvShadow.text = string.Empty;
            }

            if (showSupporter == false) {
                _nullSupporter.SetActive(false);
            } else {
                _nullSupporter.SetActive(true);

                // A supporter id of 0 or less shows the empty icon and leaves the name empty, so
                // no load is started.
                if (supporterCid <= 0) {
                    _supporterIcon.mainTexture = _texManager.GetEmptyIconTex();
                } else {
                    _supporterTexName = _texManager.GetIconTexName(supporterCid);
                    _supporterIcon.mainTexture = _texManager.GetDummyIconTex();
                }
                _supporterIcon.MarkAsChangedLite();
            }
        }

        // Runs after the level text is final, because the scale is worked out from the printed
        // width of that text.
        this.AdjustLabelFontSizeWide(_txtLv);
        this.AdjustLabelFontSizeWide(_txtLvShadow);
    }

    public void CheckEventAbility() {
        if (_cardInfo == null) {
            _nullEventAbility.SetActive(false);
            return;
        }

        ClientData.BattleType battleType = DataManager.clientData.battleType;

        // A card at level 0 or below never gets the event mark. Otherwise the mark is shown only
        // when the current battle type matches the ability check for that type.
        if (_cardInfo.lv > 0) {		// Lv1以下はイベント補正付加判定を行わない
            if ((battleType == ClientData.BattleType.Raid && _cardInfo.IsRaidAbility()) ||
                (battleType == ClientData.BattleType.Cover && _cardInfo.IsCoverAbility()) ||
                (battleType == ClientData.BattleType.Conquest && _cardInfo.IsConquestAbility())
            ) {
                // 超古戦場・激神・神出現イベント補正付加キャラの場合
                _nullEventAbility.SetActive(true);
            } else {
                _nullEventAbility.SetActive(false);
            }
        } else {
            _nullEventAbility.SetActive(false);
        }

        //==========================================================
        //【追加】うず選抜用の表示追加.
        //==========================================================
        if (battleType == ClientData.BattleType.Uzu) {
            // The Uzu marks depend on a selected Uzu; with none selected, this block changes
            // nothing.
            UzuSelectedInfo selectedInfo = DataManager.Uzu.GetSelectedUzuInfo();
            if (selectedInfo != null) {
                charaParameter define = DataManager.chara.get(_cardInfo.ID);

                // 選んでいるうずと同じ色.
                bool sameHome = false;
                if (define != null && define.home == selectedInfo._home) {
                    sameHome = true;
                }

                bool showAppeal = false;
                // A non-helper character from a different home gets the selection-state object and
                // a purple tint. Helpers keep their normal look.
                if (!sameHome) {
                    // うず色ではないキャラ.
                    if (!_bHelper) {
                        _nullSelectState.SetActive(true);
                        _charaIconLong.color = new Color(136.0f/255.0f, 104.0f/255.0f, 161.0f/255.0f);
                    }
                } else if (selectedInfo._homeRate > 0.0f) {
                    // うず色の補正が存在する.
                    showAppeal = true;
                }

                // それ以外は特性で判定.
                if (!showAppeal) {
                    // A same-home character with no positive home rate, or any character from a
                    // different home, can still get the appeal mark through its own Uzu ability.
                    showAppeal = _cardInfo.IsUzuAbility();
                }

                // This method only switches the Uzu marks on; nothing here switches them back off.
                if (showAppeal) {
                    _nullUzuAppeal.SetActive(true);
                    _nullEventAbility.SetActive(true);
                }
            }
        }
    }
    // シーン終了
    void OnDestroy() {
        // The coroutines were started by name, so they can be stopped by the same strings.
        this.StopCoroutine("SetCharaTexture");
        this.StopCoroutine("SetSupporterTexture");
    }

    public void SetCharaIcon() {
        // Must follow Initialize, which sets both names to non-null strings.
        if (_charaTexName.Length > 0) this.StartCoroutine("SetCharaTexture");
        if (_supporterTexName.Length > 0) this.StartCoroutine("SetSupporterTexture");
    }

    public bool isSetCharaIcon() {
        if (_charaTexName.Length > 0) {
            return true;
        } else {
            return false;
        }
    }

    IEnumerator SetCharaTexture() {
        Texture2D tex = null;

        // Asks once per frame and keeps waiting until the manager returns a texture. If none ever
        // comes, it waits until the object is destroyed.
        while (tex == null) {
            tex = _texManager.GetLongIconTexture(_charaTexName);
            yield return null;
        }

        _charaIconLong.mainTexture = tex;
        _charaIconLong.MarkAsChangedLite();

        yield return null;
    }

    public void setUseItem(StrengthItem item) {
        _useItem = item;
    }

    public void resetUseItem() {
        if (_useItem != null) {
            _useItem = null;
        }
    }

    public bool isSelectItem() {
        bool bFlag = false;
        if (_commonDialog != null) {
            bFlag = true;
        }
        return bFlag;
    }

    public void setButtonEnable(bool flag) {
        _selectItem.enabled = flag;
    }

    IEnumerator SetSupporterTexture() {
        Texture2D tex = null;

        while (tex == null) {
            tex = _texManager.GetIconTexture(_supporterTexName);
            yield return null;
        }

        _supporterIcon.mainTexture = tex;
        _supporterIcon.MarkAsChangedLite();

        yield return null;
    }

    //ダイアログ表示
    void OnCardTap() {
        // Taps do nothing until setUseItem has assigned an item.
        if (_useItem == null) return;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        charaParameter define = DataManager.chara.get(_cardInfo.ID);

        string strTitle = string.Empty;
        string strItemName = string.Empty;
        // Item ID 21 takes the first name and any other ID the second. The same rule names the
        // item already in use below.
        if(_useItem.GetItemId() == 21) {
            strItemName = "祝福の像";
        } else {
            strItemName = "超祝福の像";
        }

        string strText = string.Empty;
        strText += "２時間、APを消費するクエストの\n";
        strText += "キャラクター経験値が上昇する不思議な像。\n\n";
        strText += NGUIFontColorTag.green + strItemName + "[-]を使用しますか？\n\n";
        strText += "対象キャラクター\n";

        PanelUseItemDialog.TitleType titleType = PanelUseItemDialog.TitleType.None;
        // When a boost is already running, adds a warning that it will be overwritten and switches
        // to the caution title.
        if (_cardInfo.isExpUp) {     // 現在、これが使われているか否か
            string strOldItemName = string.Empty;
            if (_cardInfo.exp_up_id == 21) {
                strOldItemName = "祝福の像";
            } else {
                strOldItemName = "超祝福の像";
            }
            strText += "\n";
            strText += NGUIFontColorTag.red + "※現在使用中の" + strOldItemName + "の効果が上書きされます。[-]";
            titleType = PanelUseItemDialog.TitleType.WithCaution;
        }

        this.CreateCommonDialog();

        // Unity's == reports a destroyed object as null, so each callback returns early if this
        // slot was destroyed meanwhile.
        _commonDialog.SetCommonDialog((result) => {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) return;
            if (result) {
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                // The parent is notified as soon as "yes" is chosen, before the server replies.
                _parent.SendMessage("resetCharaItems");

                DataManager.accessor.useItem(res => {
                    SequenceManager.ShowProgressIcon(false);
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null) return;

                    if (res == DP_RESULT.OK) {

                        // On success the button is disabled and the item cleared, so further taps
                        // do nothing until a new item is set.
                        _selectItem.enabled = false;
                        _useItem = null;
                        //更新
                        _parent.SendMessage("selectUseItem", false);

                    } else {
                        // On failure an error window shows the item name from the dialog and asks
                        // the user to choose again.
                        string msgTemp = "エラーが発生しました。\n再度選択してみてください\n(Err:" + (int)res + ")";
                        string itemName = _useItem.GetItemName();
                        if (itemName.Length == 0) itemName = "アイテム";
                        msgTemp = strItemName + "を使用できませんでした" + "。" + "\n";
                        msgTemp += "もう一度選択してください";

                        SequenceManager.SetErrorWindow(isOK => {
                            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                            if (this == null) return;
                        }, msgTemp, "OK", null);
                    }
                }, _useItem.GetItemId(), _cardInfo.idx);

                // The progress icon is shown right after the request is sent and hidden in its
                // callback.
                SequenceManager.ShowProgressIcon(true);
            }

            // Runs for both yes and no, so the dialog closes at once. Clearing the field makes
            // isSelectItem false and lets the next tap create a new dialog.
            if (_commonDialog != null) {
                _commonDialog.Dismiss(true);
                _commonDialog = null;
            }
        }, _texManager, titleType, string.Empty, strText, true, true, _cardInfo.ID);
        _commonDialog.SetOKButtonTxt("はい");
        _commonDialog.SetCancelButtonTxt("いいえ");
    }

    //共通ダイアログ作成
    void CreateCommonDialog() {
        // The dialog parent is found by name once and then cached.
        if (_nullCommonDialog == null) {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }

        // An already open dialog is reused instead of creating another.
        if (_commonDialog == null) {
            GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_ItemUseWindow") as GameObject);
            _commonDialog = obj.GetComponent<PanelUseItemDialog>();
        }
    }

    //起動条件(アイテム使うだけだったらいらない)
    public bool enableUseExpItem() {
        bool bFlag = false;
        return bFlag;
    }

    public CardInfo getCardInfo() {
        return _cardInfo;
    }

    public void setDispExpUpInfo(bool flag){
        _isDisp = flag;
    }
    
    /// <summary>
    /// ビューワイドでの文字サイズ調整
    /// </summary>
    /// <param name="label">対象のUILabel</param>
    private void AdjustLabelFontSizeWide(UILabel label) {
        // Scales the label horizontally only, so its text fits the line width while the height
        // stays the same. Example: lineWidth 100 and y scale 2 with a printed width of 80 gives
        // 160, which is over 100, so x becomes 2 × 100 / 160 = 1.25. A printed width of 50 gives
        // 100, which fits, so x is reset to 2.
        int rectWidth = label.lineWidth;
        Vector2 printedSize = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.None);
        var labelTransformScale = label.cachedTransform.localScale;

        var printedWidth = labelTransformScale.y * printedSize.x;
        if (printedWidth > (float)rectWidth) {
            labelTransformScale.x = labelTransformScale.y * ((float)rectWidth / (float)printedWidth);
        } else {
            labelTransformScale.x = labelTransformScale.y;
        }
        label.cachedTransform.localScale = labelTransformScale;
    }
}
