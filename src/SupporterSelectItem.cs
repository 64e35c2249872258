/*
 * Runs one supporter card entry in a horizontally scrolling selection list. Initialize stores the
 * resource manager and list parent, then SetCardInfo fills the labels, frame sprites, bonus rates
 * and ability popup from a member's card data. SetCardTex and the SetTexture coroutine show a
 * dummy strip texture until the resource manager can return the real one. SetSelectState creates a
 * CardSelectState overlay on first use and greys or restores the card and its select button.
 * Update switches the colliders off and on as the item's world X leaves or re-enters the range
 * given to SetScrollBorder, and taps are passed to the list parent through SendMessage.
 */
using System;
using System.Collections;
using UnityEngine;

public class SupporterSelectItem : MonoBehaviour
{
	/// <summary>
	/// SetCardInfo applies one of these to the X scale of both level labels: 38 when either lv or
	/// maxlv_now is 100 or more, otherwise 50, so three-digit level text is squeezed horizontally.
	/// </summary>
	private const float	Under100LvTextScaleX	= 50f;	// カードレベル100未満の時のレベルテキストの横幅
	private const float	Over100LvTextScaleX		= 38f;	// カードレベル100以上の時のレベルテキストの横幅
	
    /// <summary>
    /// Its activeSelf serves as the "item is shown" flag: SetCardTex and SetTexture only assign a
    /// texture while it is active.
    /// </summary>
    public GameObject   _nullItemRoot;      //!< 中身のアイテム群親
    /// <summary>
    /// The CardSelectState prefab is instantiated under this object on the first non-None state.
    /// </summary>
    public GameObject   _nullSelectState;   //!< 選択状態パーツ親
    public UITexture    _cardTex;           //!< 画像
    public UISprite     _frameTop;          //!< 枠画像（上）
    public UISprite     _frameBtm;          //!< 枠画像（下）
    public UISprite     _jobIcon;           //!< 職ーアイコン
    public UILabel      _txtCost;           //!< コスト
    public UILabel      _txtLv;             //!< レベル
    public UILabel      _txtLvShadow;       //!< レベル（影）
    public UILabel      _txtAbility;        //!< スーパー技能
    public UILabel      _txtName;           //!< キャラ名
    public UILabel      _txtAtk;            //!< 攻撃力補正
    public UILabel      _txtHP;             //!< 体力補正
    public GameObject   _bonusIcon;         //!< ボーナスアイコン
    public Collider     _colAbiBtn;         //!< 技能ボタンアタッチコライダー
    public UISprite     _abiBtnSprite;      //!< 技能ボタンスプライト
    public UILabel      _txtAbilityInfo;    //!< 技能説明
    /// <summary>
    /// Its direction being Forward is read as "ability popup open" by CloseAbilityInfo and
    /// SetStateTxt; Play(false) and Toggle move it between the two ends.
    /// </summary>
    public TweenPosition _tweenAbility;     //!< 技能ウィンドウのトゥイーン
    public TweenScale   _tweenAbilityInfo;  //!< 技能ウィンドウ用スケール値を変更するトゥイーン
    public UISprite     _abiInfoWindowSprite;//!< 技能説明ウィンドウ
    public UIButton     _btnSelect;         //!< 決定ボタン
    public UILabel      _txtSelectBtn;      //!< 決定ボタンテキスト

    /// <summary>
    /// Stays null until SetSelectState receives a state other than None; every reader treats null
    /// as SelectState.None.
    /// </summary>
    private CardSelectState _selectState;
    private Transform   _myTrans;
    private GameObject  _myGameObject;
    /// <summary>
    /// Receives the SelectItem and SelectAbility messages, with this item as the argument.
    /// </summary>
    private GameObject  _listPanel;
    private CardResourceManager _resourceManager;
    private readonly Color _colorRed = new Color(0.96f, 0.32f, 0.23f, 1.0f);
    private readonly Color _colorGreen = new Color(0.18f, 0.93f, 0.22f, 1.0f);
    /// <summary>
    /// Tint applied to the card texture in select states that make the card unselectable.
    /// </summary>
    private readonly Color _colorDisabledCard = new Color(0.392f, 0.392f, 0.392f, 1.0f);
    public static readonly Color _colorDisabledAbiBase = new Color(0.745f, 0.745f, 0.745f, 1.0f);
    public static readonly Color _colorDisabledAbiTxt = new Color(0.235f, 0.235f, 0.235f, 1.0f);
    /// <summary>
    /// Widths above which the name and ability labels are squeezed on X in SetCardInfo.
    /// </summary>
    private readonly float _maxNameWidth = 155.0f;
    private readonly float _maxAbiNameWidth = 153.0f;
    private PartyManager.MemberData _memData;
    /// <summary>
    /// Empty until a character card is set, and SetCardTex does nothing while it is empty; it is
    /// not cleared by HideItem.
    /// </summary>
    private string      _texName;
    /// <summary>
    /// The last character card's sup_cost; only Initialize resets it to 0, so hiding an item keeps
    /// the old cost.
    /// </summary>
    private int         _cost;
    private Transform   _transAbiInfoWindow;    //!< 技能説明ウィンドウの座標変換
    /// <summary>
    /// The ability window keeps these base values for up to _abiTxtLineMin wrapped lines;
    /// AdjustAbilityWindowSize adds one label line height per extra line to both the window height
    /// and the tween target Y.
    /// </summary>
    private readonly float _abiWindowMin = 150.0f;
    private readonly int _abiTxtLineMin = 4;
    private readonly float _abiTweenPosMin = 120f;
    /// <summary>
    /// Ability button sprite, chosen by whether the card's job matches the player's job.
    /// </summary>
    public static readonly String _activeAbi = "main_gui_TextButton01";
    public static readonly String _nonActiveAbi = "main_gui_TextButton02";
    /// <summary>
    /// World X range in which the item is interactive; while both values are zero, Update skips the
    /// check.
    /// </summary>
    private float _scrollBorderLeft;
    private float _scrollBorderRight;

    public GameObject cachedGameObject 
    {
        get 
        {
            return this._myGameObject;
        }
    }

    public Transform cachedTransform 
    {
        get 
        {
            return this._myTrans;
        }
    }

    //====================================================================================
    /*!
	@brief 起動時処理
    @param なし
    @return なし
	*/
    //====================================================================================	

    void Awake()
    {
        // Caches that later code reads without null checks, so Awake must have run before
        // Initialize or any other call.
        this._myTrans = this.transform;
        this._myGameObject = this.gameObject;
        // AdjustAbilityWindowSize and SetStateTxt read the window's local Y scale through this
        // transform.
        this._transAbiInfoWindow = this._abiInfoWindowSprite.cachedTransform;
        this._selectState = null;
        this._listPanel = null;
        this._resourceManager = null;
        this._memData = null;
    }

	void OnDestroy()
	{
		// Stopping by name only affects coroutines started with the string form, which is how
		// SetCardTex starts SetTexture.
		StopCoroutine("SetTexture");
		_memData = null;
		_listPanel = null;
	}

    //====================================================================================
    /*!
	@brief 初期化処理
	@param manager カードリソースマネージャへの参照
	@param parent 親のゲームオブジェクト（自分がタップされたらメッセージを飛ばす）
    @param card カードデータ
	@param baseJobType プレイヤーキャラの職ID
	@param baseHomeId キャラクターの故郷ID
	*/
    //====================================================================================	

    public void Initialize(CardResourceManager manager, GameObject parent, PartyManager.MemberData card
                           ,JOB_TYPE baseJobType, int baseHomeId)
    {
        // Clears the texture name, the cost and the scroll borders before SetCardInfo, so stale
        // values from a reused item cannot leak; Update's border check stays off until
        // SetScrollBorder is called.
        this._resourceManager = manager;
        this._listPanel = parent;
        this._memData = null;
        this._texName = string.Empty;
        this._cost = 0;
        this._scrollBorderLeft = 0.0f;
        this._scrollBorderRight = 0.0f;
        SetCardInfo(card, baseJobType, baseHomeId);
    }

    //====================================================================================
    /*!
	@brief 非表示にする
	*/
    //====================================================================================	
    
    public void HideItem()
    {
        // Hides the contents and then runs DisableItem, which turns off the colliders, resets the
        // select state to None and drops the texture.
        if (this._nullItemRoot.activeSelf == true)
        {
            this._nullItemRoot.SetActive(false);
        }

        DisableItem();
    }

    //====================================================================================
    /*!
	@brief スクロールポジション境界値をセット
    @param left 左境界値
    @param right 右境界値
    */
    //====================================================================================	

    public void SetScrollBorder(float left, float right)
    {
        this._scrollBorderLeft = left;
        this._scrollBorderRight = right;
    }

    //====================================================================================
    /*!
    @brief 更新処理
    @param なし
    @return なし
    */
    //====================================================================================	

    void Update()
    {
        // The check is off until a border is set: left counts when it is non-zero, right only when
        // it is positive. Example with left -300 and right 300: at posX 350 with the collider on,
        // the popup closes, the colliders turn off and the method returns; once posX is back at
        // 200, they turn on again.
        if (Mathf.Abs(this._scrollBorderLeft) > 0.0f && this._scrollBorderRight > 0.0f)
        {
            float posX = this._myTrans.position.x;
            if (GetComponent<Collider>().enabled == true)
            {
                if (posX < this._scrollBorderLeft || posX > this._scrollBorderRight)
                {
                    CloseAbilityInfo();
                    EnableCollider(false);
                    return;
                }
            }

            if (GetComponent<Collider>().enabled == false
                && posX >= this._scrollBorderLeft && posX <= this._scrollBorderRight)
            {
                EnableCollider(true);
            }
        }
    }
	
    //====================================================================================
    /*!
	@brief カードセット
    @param memberData メンバーデータ
	@param baseJobType プレイヤーキャラの職ID
	@param baseHomeId 故郷ID
	*/
    //====================================================================================	

    public void SetCardInfo(PartyManager.MemberData memberData, JOB_TYPE baseJobType, int baseHomeId)
    {
        // An empty or missing card hides the item, but control still falls through to store
        // memberData and close the popup at the end.
        if (memberData == null || memberData._cardInfo == null)
        {
            // 空のカードデータの場合は非表示
            HideItem();
        }
        else
        {
            CardInfo cardData = memberData._cardInfo;
            int		id = cardData.ID;
            // A non-positive ID is treated the same as an empty card.
            if (id <= 0)
            {
                HideItem();
            }
            else
            {
                // Made active before SetCardTex and before any label work; the label sizing below
                // reads printed sizes.
                this._nullItemRoot.SetActive(true);
                if (cardData.type == CardType.Chara)
                {
                    charaParameter chara = DataManager.chara.get(id);
                    if (chara == null)
                    {
                        DebugUtils.Assert(false, "charaParameter == NULL! id = " + id);
                    }

                    SetRarity(chara.rarity);
                    this._jobIcon.cachedGameObject.SetActive(true);
                    // The job type is zero-padded to two digits, for example jobtype 3 gives
                    // main_gui_icon_type_03.
                    this._jobIcon.spriteName = String.Format("main_gui_icon_type_{0:D2}", (int)(chara.jobtype));
                    this._jobIcon.MakePixelPerfect();
                    this._cost = chara.sup_cost;
                    this._txtCost.text = "+" + this._cost.ToString();
                    this._txtName.text = memberData._cardName;
                    this._txtLv.text = cardData.LevelPerMaxText(true);
                    this._txtLvShadow.text = cardData.LevelPerMaxText(false);
                    // Both labels get the same X scale, so the shadow stays aligned with the level
                    // text.
                    if(cardData.lv >= 100 || cardData.maxlv_now >= 100)
                    {
                        Vector3	sc	= this._txtLv.cachedTransform.localScale;
                        sc.x		= Over100LvTextScaleX;
                        this._txtLv.cachedTransform.localScale	= sc;
                        sc			= this._txtLvShadow.cachedTransform.localScale;
                        sc.x		= Over100LvTextScaleX;
                        this._txtLvShadow.cachedTransform.localScale	= sc;
                    }
                    else
                    {
                        Vector3	sc	= this._txtLv.cachedTransform.localScale;
                        sc.x		= Under100LvTextScaleX;
                        this._txtLv.cachedTransform.localScale	= sc;
                        sc			= this._txtLvShadow.cachedTransform.localScale;
                        sc.x		= Under100LvTextScaleX;
                        this._txtLvShadow.cachedTransform.localScale	= sc;
                    }

                    string abilityName = "なし";
                    string abilityText = "なし";
                    // The first supporter ability (sup1) is shown only when its parameter exists
                    // and has a positive ability_id; otherwise the ability button is hidden and
                    // the popup texts are not rebuilt.
                    supAbilityParameter abilityParam = DataManager.superterAbility.get(chara.sup1);
                    if (abilityParam != null && abilityParam.ability_id > 0)
                    {
                        this._abiBtnSprite.cachedGameObject.SetActive(true);
                        abilityName = abilityParam.name;
                        // Turns the two-character sequence backslash-n stored in the data into
                        // real line breaks.
                        abilityText = abilityParam.text.Replace("\\n", "\n");
                        this._txtAbility.text = abilityName;

                        // Active needs both the required level and a job match, while visible
                        // needs only the level. This gives three texts: below the level, a red
                        // level notice and a grey button; level met but different job, a red job
                        // notice; both met, the plain ability text.
                        bool bAbilityActive = (cardData.lv >= PartyManager._supporterReqLv)
                                              && chara.jobtype == baseJobType;
                        bool bAbilityVisible = (cardData.lv >= PartyManager._supporterReqLv);

                        // Reset on every call because the width may have been widened below for a
                        // previous card.
                        this._txtAbilityInfo.lineWidth = 150;
                        string addText = string.Empty;
                        if (bAbilityVisible == true)
                        {
                            if (bAbilityActive == false)
                            {
                                addText = NGUIFontColorTag.red + "職業が異なるため\n    効果未発動[-]\n";
                                addText += abilityText;
                            }
                            else
                            {
                                addText = abilityText;
                            }
                            this._abiBtnSprite.color = Color.white;
                        }
                        else
                        {
                            addText = NGUIFontColorTag.red + "    レベル40で\n      効果覚醒[-]\n";
                            addText += abilityText;
                            this._abiBtnSprite.color = Color.gray;
                        }
                        this._txtAbilityInfo.text = addText;

                        //技能の後ろの半角・全角スペースを半角１、全角２の半角スペースに直す
                        string strProcessedText = this._txtAbilityInfo.processedText;
                        strProcessedText = StringExtensions.ReProcessText(strProcessedText);
                        // When ReProcessText changes the wrapped text, the label is widened by 0.7
                        // of its X scale before the processed text is assigned. For example, an X
                        // scale of 20 adds 14, giving a line width of 164.
                        if (this._txtAbilityInfo.processedText != strProcessedText) {
                            this._txtAbilityInfo.lineWidth += (int)(this._txtAbilityInfo.cachedTransform.localScale.x*0.7f);//1行目が省略されないよう調整
                            this._txtAbilityInfo.text = strProcessedText;
                        }

                        // Must run after the final text is assigned, because it counts the lines
                        // of processedText.
                        AdjustAbilityWindowSize();
                        // The button sprite depends only on the job match, while the window
                        // colours below depend on bAbilityActive, which also needs the level.
                        if (chara.jobtype == baseJobType)
                        {
                            this._abiBtnSprite.spriteName = _activeAbi;
                        }
                        else
                        {
                            this._abiBtnSprite.spriteName = _nonActiveAbi;
                        }

                        if (bAbilityActive == true)
                        {
                            this._abiInfoWindowSprite.color = Color.white;
                            this._txtAbilityInfo.color = Color.black;
                        }
                        else
                        {
                            this._abiInfoWindowSprite.color = _colorDisabledAbiBase;
                            this._txtAbilityInfo.color = _colorDisabledAbiTxt;
                        }
                    }
                    else
                    {
                        this._abiBtnSprite.cachedGameObject.SetActive(false);
                    }

                    bool bHomeMatch = (chara.home == baseHomeId);
                    float charaAtk = 0.0f;
                    float charaHp = 0.0f;
                    // The rates are fetched whatever the level, but they are shown only from level
                    // 40. The int casts truncate, so 12.8 is shown as +12%.
                    PartyManager.GetSupParaUpRate(memberData._cardInfo, bHomeMatch, out charaAtk, out charaHp);

                    // The bonus icon needs both the home match and level 40 or more.
                    if (bHomeMatch == true && cardData.lv >= 40)
                    {
                        this._bonusIcon.SetActive(true);
                    }
                    else
                    {
                        this._bonusIcon.SetActive(false);
                    }

                    int atk = (int)charaAtk;
                    int hp = (int)charaHp;

                    if (cardData.lv < 40)
                    {
                        this._txtAtk.text = "-";
                        this._txtHP.text = "-";
                    }
                    else
                    {
                        this._txtAtk.text = "+" + atk.ToString() + "%";
                        this._txtHP.text = "+" + hp.ToString() + "%";
                    }

                    Vector3 scale;
                    Vector2 textSize;
                    // Rendered width is scale.y times the printed width. For example, with scale.y
                    // 20 and a printed width of 10, the width is 200, which exceeds 155, so
                    // scale.x becomes 20 × 155 / 200 = 15.5. Narrower names get scale.x equal to
                    // scale.y.
                    scale = this._txtName.cachedTransform.localScale;
                    textSize = this._txtName.font.CalculatePrintedSize(this._txtName.text, true, UIFont.SymbolStyle.None);
                    float nameWidth = scale.y * textSize.x;
                    if (nameWidth > this._maxNameWidth)
                    {
                        scale.x = scale.y * (this._maxNameWidth / nameWidth);
                    }
                    else
                    {
                        scale.x = scale.y;
                    }
                    this._txtName.cachedTransform.localScale = scale;

                    // Same fitting as the name, with a 153 limit for the ability label.
                    scale = this._txtAbility.cachedTransform.localScale;
                    textSize = this._txtAbility.font.CalculatePrintedSize(this._txtAbility.text, true, UIFont.SymbolStyle.None);
                    float abiWidth = scale.y * textSize.x;
                    if (abiWidth > this._maxAbiNameWidth)
                    {
                        scale.x = scale.y * (this._maxAbiNameWidth / abiWidth);
                    }
                    else
                    {
                        scale.x = scale.y;
                    }
                    this._txtAbility.cachedTransform.localScale = scale;

                    // Both popup tweens are reset and played in reverse, so a newly set card
                    // starts with its ability popup closed.
                    this._tweenAbility.ResetForward(true);
                    this._tweenAbility.Play(false);
                    this._tweenAbilityInfo.ResetForward(true);
                    this._tweenAbilityInfo.Play(false);
                    // The texture name pads the ID to five digits, for example 42 gives
                    // cha_2d_tanz_00042. Loading is left to a later SetCardTex(true), such as from
                    // EnableItem.
                    this._texName = String.Format("cha_2d_tanz_{0:D5}", id);
                    SetCardTex(false);
                }
                else
                {
                    // 通常カード以外は非表示
                    HideItem();
                }
            }
        }

        // Stored even for hidden or null data, so GetMemberData returns whatever was passed last.
        this._memData = memberData;
        // Acts only when the popup tween is currently Forward.
        CloseAbilityInfo();
    }

    //====================================================================================
    /*!
	@brief メンバーデータを取得
    @param なし
    @return メンバーデータ
	*/
    //====================================================================================	

    public PartyManager.MemberData GetMemberData()
    {
        return this._memData;
    }
    
    //====================================================================================
    /*!
	@brief カードデータを取得
    @param なし
    @return カードデータ
	*/
    //====================================================================================	

    public CardInfo GetCardInfo()
    {
        // Returns null when no member data is stored.
        if (this._memData == null)
        {
            return null;
        }
        return this._memData._cardInfo;
    }

    //====================================================================================
    /*!
	@brief キャラクタータイプを取得
    @param なし
    @return キャラクタータイプ
	*/
    //====================================================================================	

    public PartyManager.CharacterType GetCharaType()
    {
        if (this._memData == null)
        {
            return PartyManager.CharacterType.None;
        }
        return this._memData._type;
    }

    //====================================================================================
    /*!
	@brief コスト値を取得
    @param なし
    @return コスト値
	*/
    //====================================================================================	

    public int GetCost()
    {
        return this._cost;
    }
    
    //====================================================================================
    /*!
	@brief 選択状態を取得
    @param なし
    @return 選択状態
	*/
    //====================================================================================	

    public CardSelectState.SelectState GetSelectState()
    {
        // With no overlay yet, the item reports None.
        if (this._selectState == null)
        {
            return CardSelectState.SelectState.None;
        }
        return this._selectState.GetSelectState();
    }

    //====================================================================================
    /*!
	@brief 選択ボタンの状態をセット
    @param isSelectedItem 選択済みアイテムかどうか
    @return なし
	*/
    //====================================================================================	

    public void SetSelectButtonState(bool isSelectedItem)
    {
        // Already-selected items get a red remove button, and others get a green confirm button;
        // UpdateColor is given the current isEnabled so the new default colour shows at once.
        if (isSelectedItem == true)
        {
            this._btnSelect.defaultColor = this._colorRed;
            this._txtSelectBtn.text = "はずす";
        }
        else
        {
            this._btnSelect.defaultColor = this._colorGreen;
            this._txtSelectBtn.text = "決定";
        }
        this._btnSelect.UpdateColor(this._btnSelect.isEnabled, false);
    }

    //====================================================================================
    /*!
	@brief 短冊テクスチャをセットする
    @param show テクスチャ表示フラグ（true:表示する false:表示しない）
    @return なし
	*/
    //====================================================================================	

    public void SetCardTex(bool show)
    {
        // Needs a texture name and a visible root. If the right texture is already assigned, it is
        // just re-enabled; otherwise the dummy strip is shown, a load is requested if the manager
        // lacks the name, and SetTexture polls until the real texture arrives.
        if (show == true)
        {
            if (this._texName.Length > 0 && this._nullItemRoot.activeSelf == true)
            {
                // Relies on the loaded texture's name equalling _texName to detect that it is
                // already in place.
                if (this._cardTex.mainTexture != null && this._cardTex.mainTexture.name == this._texName)
                {
                    this._cardTex.enabled = true;
                }
                else
                {
                    this._cardTex.enabled = false;
                    this._cardTex.mainTexture = _resourceManager.GetDummyTanzTex();
                    this._cardTex.enabled = true;
                    if (_resourceManager.IsExist(this._texName) == false)
                    {
                        _resourceManager.LoadTanzakuTexture(this._texName);
                    }
                    StartCoroutine("SetTexture");
                }
            }
        }
        else
        {
            // Only disables drawing; the assigned texture stays, so a later SetCardTex(true) for
            // the same name can reuse it.
            this._cardTex.enabled = false;
        }
    }

    //====================================================================================
    /*!
	@brief 技能表示が開いていたら閉じる
    @param なし
    @return なし
	*/
    //====================================================================================	

    public void CloseAbilityInfo()
    {
        // Returns unless the popup tween is Forward. SetStateTxt runs while the direction is still
        // Forward, so the overlay texts are restored before both tweens play back.
        if (this._tweenAbility.direction != AnimationOrTween.Direction.Forward)
        {
            return;
        }
        SetStateTxt();
        this._tweenAbility.Play(false);
        this._tweenAbilityInfo.Play(false);
    }

    //====================================================================================
    /*!
	@brief X座標を取得
    @param なし
    @return X座標
	*/
    //====================================================================================	

    public float GetCurrentPosX()
    {
        return this._myTrans.position.x;
    }

    //====================================================================================
    /*!
	@brief ローカルX座標を取得
    @param なし
    @return ローカルX座標
	*/
    //====================================================================================	

    public float GetLocalPositionX()
    {
        return this._myTrans.localPosition.x;
    }

    //====================================================================================
    /*!
	@brief ローカルX座標をセット
    @param posX ローカルX座標
    @return なし
	*/
    //====================================================================================	

    public void SetLocalPositionX(float posX)
    {
        // localPosition returns a copy, so the vector is changed and then written back.
        Vector3 localPos = this._myTrans.localPosition;
        localPos.x = posX;
        this._myTrans.localPosition = localPos;
    }

    //====================================================================================
    /*!
	@brief レアリティセット
	@param rarity レアリティ
	*/
    //====================================================================================	

    private void SetRarity(int rarity)
    {
        // The sprite number counts down as GetRarityIndex counts up; for example, index 1 gives
        // the suffix 02.
        int index = 3 - CardInfo.GetRarityIndex(rarity);

        this._frameTop.spriteName = String.Format("main_gui_CharaPlateU_{0:D2}", index);
        this._frameBtm.spriteName = String.Format("main_gui_CharaPlateD_{0:D2}", index);
    }

	public void SetSelectState(CardSelectState.SelectState state)
	{
		// Forwards with an empty message.
		SetSelectState(state, string.Empty);
	}
    //====================================================================================
    /*!
	@brief 選択状況チェック
	@param state		選択状態
	@param msg			選択状態メッセージ
	*/
    //====================================================================================	

    public void SetSelectState(CardSelectState.SelectState state, string msg)
    {
        // The overlay prefab is loaded and parented only once; later calls, including None, reuse
        // the same overlay.
        if (state != CardSelectState.SelectState.None && this._selectState == null)
        {
            GameObject temp = NGUITools.AddChild(this._nullSelectState,
                                      Resources.Load("2D/Prefab/Party/SelectState") as GameObject);
            temp.name = "SelectState";
            this._selectState = temp.GetComponent<CardSelectState>();
        }

        if (this._selectState != null)
        {
            // After each state change the popup is forced closed and the overlay texts are shown
            // again.
            this._selectState.SetState(state, msg, false);
            this._tweenAbility.ResetForward(true);
            this._tweenAbility.Play(false);
            this._tweenAbilityInfo.ResetForward(true);
            this._tweenAbilityInfo.Play(false);
            SetStateTxt(true);

            // カードが有効な場合は色や状態を戻す
            if (state == CardSelectState.SelectState.IsSupporter
                || state == CardSelectState.SelectState.InOtherParty
                || state == CardSelectState.SelectState.InOtherPartySupporter
				|| state == CardSelectState.SelectState.InExpeditionrParty
                || state == CardSelectState.SelectState.Max
                || state == CardSelectState.SelectState.NowSearching)
            {
                // These states keep the card selectable: full colour and an enabled select button.
                this._cardTex.color = Color.white;
                this._txtSelectBtn.color = Color.white;
                this._btnSelect.isEnabled = true;
                this._btnSelect.UpdateColor(true, true);
            }
            else if (state != CardSelectState.SelectState.None && state != CardSelectState.SelectState.Max)
            {
                // Every other state except None greys the card and disables the select button; Max
                // never reaches here because the first branch handles it.
                this._cardTex.color = this._colorDisabledCard;
                this._txtSelectBtn.color = Color.gray;
                this._btnSelect.isEnabled = false;
                this._btnSelect.UpdateColor(false, true);
            }
        }

        // Runs even without an overlay, so None always restores the colours and the button; for
        // Max with an overlay this repeats the restore done above.
        if (state == CardSelectState.SelectState.None || state == CardSelectState.SelectState.Max)
        {
            this._cardTex.color = Color.white;
            this._txtSelectBtn.color = Color.white;
            this._btnSelect.isEnabled = true;
            this._btnSelect.UpdateColor(true, true);
        }
    }

    //====================================================================================
    /*!
	@brief 技能説明ウィンドウをスケールに合わせて整形する
    @param なし
    @return なし
	*/
    //====================================================================================	

    private void AdjustAbilityWindowSize()
    {
        // Counts non-empty wrapped lines. For example, with 6 lines and a line height of 20, the
        // offset is 40, the window height becomes 190 and the tween target Y becomes 160. With 4
        // or fewer lines, the values stay at 150 and 120.
        char[] split = {'\r', '\n'};
        string[] strArray = this._txtAbilityInfo.processedText.Split(split, StringSplitOptions.RemoveEmptyEntries);
        Vector3 sc = this._transAbiInfoWindow.localScale;
        float offset = 0.0f;
        if (strArray.Length > this._abiTxtLineMin)
        {
            float lineHeight = this._txtAbilityInfo.cachedTransform.localScale.y;
            offset = (strArray.Length - this._abiTxtLineMin) * lineHeight;
            sc.y = this._abiWindowMin + offset;
        }
        else
        {
            sc.y = this._abiWindowMin;
        }
        this._transAbiInfoWindow.localScale = sc;
        Vector3 tweenPos = this._tweenAbility.to;
        tweenPos.y = this._abiTweenPosMin + offset;
        this._tweenAbility.to = tweenPos;
    }

    public void EnableCollider(bool enable)
    {
        // The item collider and the ability button collider always follow enable. The select
        // button collider follows only in the IsSupporter, Max or None states (None includes
        // having no overlay), so a button disabled by SetSelectState stays untouched.
        CardSelectState.SelectState state = CardSelectState.SelectState.None;
        if (this._selectState != null)
        {
            state = this._selectState.GetSelectState();
        }
        
        this.GetComponent<Collider>().enabled = enable;
        if (state == CardSelectState.SelectState.IsSupporter || state == CardSelectState.SelectState.Max
            || state == CardSelectState.SelectState.None
            || state == CardSelectState.SelectState.Max)
        {
            this._btnSelect.GetComponent<Collider>().enabled = enable;
        }
        this._colAbiBtn.enabled = enable;
    }

    public void EnableItem()
    {
        // The root is activated before SetCardTex, which does nothing while the root is inactive.
        if (this._nullItemRoot.activeSelf == false)
        {
            this._nullItemRoot.SetActive(true);
        }
        EnableCollider(true);
        SetCardTex(true);
    }

    public void DisableItem()
    {
        EnableCollider(false);
        // Resetting to None restores the card colour and the select button. Clearing mainTexture
        // means the next SetCardTex(true) takes the load path again.
        this.SetSelectState(CardSelectState.SelectState.None);
        this._cardTex.enabled = false;
        this._cardTex.mainTexture = null;
    }
    //====================================================================================
    /*!
	@brief 選択ボタンタップ（NGUIイベント）
    @param なし
    @return なし
	*/
    //====================================================================================	
    private void OnButtonSelect()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        // Passes this item to the parent's SelectItem; with DontRequireReceiver, a parent without
        // that method raises no error.
        this._listPanel.SendMessage("SelectItem", this, SendMessageOptions.DontRequireReceiver);
    }

    //====================================================================================
    /*!
	@brief 技能ボタンタップ（NGUIイベント）
    @param なし
    @return なし
	*/
    //====================================================================================	
    private void SelectAbilirtyBtn()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        // SetStateTxt reads the direction before Toggle. Opening hides the overlay's info text,
        // and also its caption if the window is taller than 175; closing shows them again.
        SetStateTxt();
        this._tweenAbility.Toggle();
        this._tweenAbilityInfo.Toggle();
        this._listPanel.SendMessage("SelectAbility", this, SendMessageOptions.DontRequireReceiver);
    }

   /// <summary>
   /// Acts only when an overlay exists whose state is neither None nor Max. An open popup shows
   /// both texts; otherwise the info text is hidden, and the caption is hidden too when the window
   /// height exceeds 175. For example, 6 lines (190) hide it and 4 lines (150) keep it.
   /// </summary>
   private void SetStateTxt()
   {
       bool nowCard = false;
       if (this._selectState != null)
       {
           CardSelectState.SelectState state = this._selectState.GetSelectState();
           nowCard = (state != CardSelectState.SelectState.None
               && state != CardSelectState.SelectState.Max);
       }

       if (this._tweenAbility.direction == AnimationOrTween.Direction.Forward && nowCard == true)
       {
           this._selectState.HideInfoText(false);
           this._selectState.HideCaptionText(false);
       }
       else if (this._tweenAbility.direction != AnimationOrTween.Direction.Forward && nowCard == true)
       {
           this._selectState.HideInfoText(true);
           if (this._transAbiInfoWindow.localScale.y > 175.0f)
           {
               this._selectState.HideCaptionText(true);
           }
       }
   }

   /// <summary>
   /// Same rules as the overload above, with disp standing in for "popup is open".
   /// </summary>
   private void SetStateTxt(bool disp)
   {
       bool nowCard = false;
       if (this._selectState != null)
       {
           CardSelectState.SelectState state = this._selectState.GetSelectState();
           nowCard = (state != CardSelectState.SelectState.None
               && state != CardSelectState.SelectState.Max);
       }

       if (disp == true && nowCard == true)
       {
           this._selectState.HideInfoText(false);
           this._selectState.HideCaptionText(false);
       }
       else if (disp == false && nowCard == true)
       {
           this._selectState.HideInfoText(true);
           if (this._transAbiInfoWindow.localScale.y > 175.0f)
           {
               this._selectState.HideCaptionText(true);
           }
       }
   }

    //====================================================================================
    /*!
	@brief 短冊テクスチャをロード完了し次第表示
    @param なし
    @return なし
	*/
    //====================================================================================
    private IEnumerator SetTexture()
    {
        // Asks the resource manager once per frame until it returns the texture, then assigns it
        // only if the item is still shown; an item hidden meanwhile keeps no texture.
        Texture2D tex = null;
        while (tex == null)
        {
            tex = this._resourceManager.GetTexture(this._texName);
            yield return null;
        }

        if (this._nullItemRoot.activeSelf == true)
        {
            this._cardTex.enabled = false;
            this._cardTex.mainTexture = tex;
            this._cardTex.enabled = true;
        }
        yield return null;
    }
}
