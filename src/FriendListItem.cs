/*
 * Drives one row of the friend list. Initialize stores the FriendInfo and CardResourceManager,
 * asks for icon textures by name, fills the labels, adds the supporter bonus to ATK and HP, and
 * sets buttons and marks by page type. Update polls the manager each frame for the pending icon
 * names and hides the row body when its y position leaves plus or minus _limitBorder. Button
 * handlers play a sound and forward to the owner object through SendMessage, passing this item.
 * The favourite state lives in _myInfo.locked, and _InitIsLocked holds its value at Initialize so
 * a change can be detected.
 */
using UnityEngine;

/**
 * @brief フレンド情報リスト項目スクリプトクラス.
 */  
public class FriendListItem : MonoBehaviour 
{
	public GameObject _nullItem;	// 本体アイテム.
	public UITexture _charaIcon;	// キャラアイコン.
	public UITexture _supporterIcon;// サポーターアイコン.
	public UILabel _friendName;		// フレンド名ラベル.
	public UILabel _friendRank;		// フレンドランクラベル.
	public UILabel _friendMessage;	// フレンドメッセージラベル.
	public UILabel _lastPlayTime;	// 最終プレイ日時.
	public UILabel _statusLabel;	// ステータスラベル.
	public UILabel _statusValue;	// ステータス値.
	public UISprite _jobPanel;		// クラススプライト(パネル).
	public UISprite _jobIcon;		// クラススプライト(アイコン).
	public GameObject[] _buttons;	// ボタンゲームオブジェクト.
	public UILabel[] _buttonLabel;	// ボタンラベル群.
	public GameObject _movieButton;	// 動画再生ボタン.
	public GameObject _nullMovieLastUpdate;	// 動画投稿日付.
	public UILabel _movieLastUpdate;// 動画投稿日付テキスト.
	public GameObject _buttonTeacher;// 「師匠に選ぶ」ボタン
	public GameObject _nullEventAbility;
	public Animation  _eventAbilityAnimation;	// イベントアビリティエフェクトアニメーション.
	public UIButton _btnCharaIcon;			//タッチで拡大
	public UIButton _btnFavorite;			// お気に入り登録
	// プライベート変数.
	private Transform _myTrans;		// 座標データキャッシュ用.
	/// <summary>
	/// Zero or below turns culling off; SetListLimitPos sets a positive world-space y limit.
	/// </summary>
	private float _limitBorder;		// 限界座標(yのみ使用).
	private CardResourceManager _texManager;	// テクスチャ読込管理用.
	private FriendInfo _myInfo;		// フレンド情報.
	/// <summary>
	/// A non-null value means this icon is still loading; Update clears it once the texture has
	/// been applied.
	/// </summary>
	private string _iconTexName;	// 本体アイコン名.
	private string _supIconName;	// 隣接アイコン名.
	private int _atkVal;			// 攻撃力.
	private int _hpVal;				// 体力.
	/// <summary>
	/// Null when the friend has no supporter; CalcStatusParam and CharaInfo.Show read it.
	/// </summary>
	private CardInfo _supporter;	// 隣接キャラ情報.
	
	/// <summary>
	/// Receives the Accept, Reject and Select messages sent by the button handlers.
	/// </summary>
	private GameObject _eventReciever;// イベント受け取りオブジェクト.
	private GameObject _nullCharaInfo;//キャラ情報nullオブジェクト.
	/// <summary>
	/// Non-null only while a CharaInfo panel opened from this row exists; OnClickExit destroys it
	/// and clears the field.
	/// </summary>
	private GameObject _charaInfoObj = null;//キャラ情報オブジェクト.

	private GameObject _root3D;		// 3D表示ルート
	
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
	/// Shares the jobtype index with _jobPanelTable.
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
	private readonly float _maxValWidth = 58f;	// 数値表示の最大横幅.

	/// <summary>
	/// Compared with the live locked flag by IsUpdateFavorite.
	/// </summary>
	private bool _InitIsLocked;
	public UISprite _spriteFavorite;	// ☆フラグ切り替え.

	/**
	 * @brief 師匠の判定
	 */ 
	public GameObject _nullTeacher;

	/**
	 * @brief 弟子の判定
	 */ 
	public GameObject _nullStudent;

	/**
	 * @brief フレンドの判定
	 */ 
	public GameObject _nullFriend;

	/**
	 * @brief	フレンド情報クラスを取得する.
	 * @return	フレンド情報クラス.
	 */ 
	public FriendInfo friendInfo
	{
		get{ return _myInfo;}
	}
	

	/**
	 * @brief	アニメーションのセット.
	 */  
	public void SetAnimation()
	{
		// Rewinding the clip to time zero makes each call replay the effect from its start.
		_eventAbilityAnimation.GetComponent<Animation>()["EventAbilityEff_Party"].time = 0;
		_eventAbilityAnimation.Play();
	}

	/**
	 * @brief 	お気に入りプレイヤーが変更されたかチェック
	 * @return 	変更されてたらtrue
	 */  
	public bool IsUpdateFavorite()
	{
		// True when the flag differs from its value at Initialize, so toggling twice reports no
		// change; it needs _myInfo to be set.
		return ( _InitIsLocked != _myInfo.locked);
	}

	/**
	 * @brief 	FriendInfo情報を取得する
	 * @return 	変更されたFriendInfo情報
	 */  
	public FriendInfo GetFriendInfo()
	{
		return _myInfo;
	}

	/**
	 * @brief 	お気に入りかどうか
	 * @return 	お気に入りフラグTrue お気に入りではない
	 */  
	public bool IsFavorite()
	{
		if ( _myInfo != null )
		{
			return _myInfo.locked;
		}
		return false;
	}



	// Awake.
	void Awake()
	{
		_myTrans = transform;
		_limitBorder = 0f;
		_texManager= null;
		_myInfo = null;
		_eventReciever = null;
		_charaInfoObj = null;
		_iconTexName = null;
		_supIconName = null;
		_atkVal = 0;
		_hpVal = 0;
		_supporter = null;
	}
	
	// Update.
	void Update ()
	{	
		if(_limitBorder > 0)
		{
			// yの座標のみ確認.
			float y = _myTrans.position.y;
			// For example, with a border of 2, y = 2.5 hides the body and y = -1 shows it. The
			// activeSelf checks keep SetActive from being called every frame.
			if(y > _limitBorder || y < -_limitBorder)
			{
				if(_nullItem.activeSelf)
				{
					_nullItem.SetActive(false);
				}
			}
			else
			{
				if(!_nullItem.activeSelf)
				{
					_nullItem.SetActive(true);
				}
			}
		}

		// 本体アイコンテクスチャ読み込み確認.
		if(_iconTexName != null)
		{
			// A null result means the texture is still loading, so the check repeats next frame.
			Texture2D charaTex = _texManager.GetTexture(_iconTexName);
			if(charaTex != null)
			{
				_charaIcon.enabled = false;
				_charaIcon.mainTexture = charaTex;
				_charaIcon.enabled = true;
				// Clearing the name stops further polling for this icon.
				_iconTexName = null;
			}
		}

		// 隣接アイコンテクスチャ読み込み確認.
		if(_supIconName != null)
		{
			Texture2D supTex = _texManager.GetTexture(_supIconName);
			if(supTex != null)
			{
				_supporterIcon.enabled = false;
				_supporterIcon.mainTexture = supTex;
				_supporterIcon.enabled = true;
				_supIconName = null;
			}
		}

		// キャラ情報を開いているときにAndroid戻る.
		if( SequenceManager.IsAndroidBack() && 
			_charaInfoObj != null  && 
			!SequenceManager.GetBlockFlag() && 
			GameObject.Find( "Panel_Common" ) == null &&
			GameObject.Find( "Panel_Common(Clone)" ) == null)
		{
			// This runs only while a CharaInfo panel is open, input is not blocked, and no object
			// named Panel_Common or Panel_Common(Clone) exists.
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			OnClickExit();
		}
	}

	// キャラ情報NULLオブジェクト受け取り.
	public void SetNullCharaInfo( GameObject obj ) 
	{
		// Initialize resets this to the owner, so it must be called after Initialize to take
		// effect.
		_nullCharaInfo = obj;
	}
	
	// 時間のみアップデート.
	public void UpdateTime(FriendInfo info)
	{
		// A null info keeps the stored info and only refreshes the time label.
		if(info != null)
		{
			_myInfo = info;
		}
		UpdateTime();
	}
	
	// 時間のみアップデート.
	public void UpdateTime()
	{
		if(_myInfo != null)
		{
			// 最終プレイ日時.
			_lastPlayTime.text = DataManager.getDiffTime(_myInfo.lasttime, false);
		}
	}

	/// <summary>
	/// 情報を設定する.
	/// </summary>
	/// <param name='info'>
	/// フレンド情報(IDが-1の場合はサポーター無し表記になります)
	/// </param>
	/// <param name='owner'>
	/// レスポンスを貰うゲームオブジェクト
	/// </param>
	/// <param name='type'>
	/// 表示種類
	/// </param>
	/// <param name='texManager'>
	/// カードリソースマネージャ
	/// </param>
	public void Initialize(FriendInfo info , GameObject owner, SeqFriend.PageType type, CardResourceManager texManager, GameObject root3D)
	{
		// These fields are stored before the null checks, so an early return leaves them set while
		// the labels stay unchanged.
		_texManager = texManager;
		_myInfo = info;
		_root3D = root3D;
		
		if(_texManager == null)
		{
			return;
		}
		if(_myInfo == null)
		{
			return;
		}
		
		// 送信先.
		_eventReciever = owner;
		_nullCharaInfo = owner;
		_supporter = null;
		// アイコン読み込む空でテクスチャを生成
		Texture2D dummyTex = texManager.GetDummyIconTex();
		
		// info.card must be non-null; it is read here and again for the stats and the event
		// ability.
		int cid = info.card.ID;		
		// アイコン画像読み込みリクエスト.
		_iconTexName = string.Format("cha_2d_icon_{0:D5}", cid);
		texManager.LoadIconTexture(_iconTexName);
		_charaIcon.mainTexture = dummyTex;
		
		// サポーターアイコンのロード.
		if ( info.sup_cid > 0 )
		{
			_supIconName = string.Format("cha_2d_icon_{0:D5}", info.sup_cid);
			texManager.LoadIconTexture(_supIconName);
			_supporterIcon.mainTexture = dummyTex;
			_supporter = new CardInfo(info.sup_cid, CardType.Chara);
			_supporter.lv = info.sup_lv;
		}
		else
		{//サポートがいない場合当てはめるデフォ画像
			// Clearing the name stops Update from applying a supporter icon still pending from an
			// earlier Initialize.
			_supIconName = null;
			_supporterIcon.mainTexture = texManager.GetEmptyIconTex();
		}
		
		// フレンドネーム.
		_friendName.text = info.name;
		
		// フレンドメッセージ.
		if(info.comment == null)
		{
			_friendMessage.text = PlayerInfo.INIT_COMMENT;
		}
		else
		{
			_friendMessage.text = info.comment;
		}
		
		// フレンドランク.
		_friendRank.text = info.lv.ToString();

		// 最終プレイ日時.
		UpdateTime();
		
		//攻撃力/体力をセット.
		_atkVal = info.card.ATK;
		_hpVal = info.card.HP;
		
		//ステータス計算.
		CalcStatusParam(cid);

		//遷移元が、検索した場合ともなっていない場合で、処理を分ける		
		if(type == SeqFriend.PageType.Search
		   || type == SeqFriend.PageType.TeacherInfo
		   || type == SeqFriend.PageType.TeacherRegist
		   || type == SeqFriend.PageType.SearchTeacher)
		{
			//モード(Lv/Atk/Hp)をセット.
			SetParamStatus(SeqFriend.SortType.Level);
		}
		
		//親アイコンの属性によって、背景のスプライトを変更.
		charaParameter chara = DataManager.chara.get(cid);
		int jobCID = (int)(chara.jobtype);
		_jobPanel.spriteName = _jobPanelTable[jobCID];
		_jobIcon.spriteName = _jobIconTable[jobCID];
		_jobIcon.MakePixelPerfect();
		
		// 表示種類に応じてボタンを切り替える
		switch (type)
		{
		// Manage shows only the first button, labelled 解除, plus the movie button when
		// lobi_last_update is positive.
		case SeqFriend.PageType.Manage://! お仲間の管理(ボタンの配置が違う).
			_buttons[1].SetActive(false);
			_buttons[0].SetActive(true);
			_buttonLabel[0].text = "解除";
			if(info.lobi_last_update > 0)
			{
				_movieButton.SetActive(true);
				_nullMovieLastUpdate.SetActive(true);
				_movieLastUpdate.text = DataManager.getDiffTime(info.lobi_last_update, false);
			}
			else
			{
				_movieButton.SetActive(false);
				_nullMovieLastUpdate.SetActive(false);
			}

			if ( _buttonTeacher != null )
			{
				//仲間管理に師匠ボタンは必要ない
				_buttonTeacher.SetActive(false);
			}
			break;
		case SeqFriend.PageType.Notice://! 申請の管理(ボタンの配置が違う).
			_buttons[1].SetActive(true);
			_buttons[0].SetActive(true);
			_buttonLabel[0].text = "拒否";
			_buttonLabel[1].text = "承認";
			
			_movieButton.SetActive(false);
			_nullMovieLastUpdate.SetActive(false);

			if ( _buttonTeacher != null )
			{
				_buttonTeacher.SetActive(false);
			}
			break;
		case SeqFriend.PageType.Search://! ID検索(ボタンの配置が違う).
			_buttons[1].SetActive(true);//!申請ボタン
			_buttons[0].SetActive(true);//!戻るボタン
			_buttonLabel[0].text = "戻る";
			_buttonLabel[1].text = "申請";
			
			_movieButton.SetActive(false);
			_nullMovieLastUpdate.SetActive(false);
			
			//ドラッグを無効にする.	
			UIDragPanelContents[] contentsArray = GetComponentsInChildren<UIDragPanelContents>();
			foreach(UIDragPanelContents contents in contentsArray)
			{
				contents.enabled = false;
			}

			if ( _buttonTeacher != null )
			{
				//ID検索に師匠ボタンは必要ない
				_buttonTeacher.SetActive(false);
			}

			break;
		case SeqFriend.PageType.TeacherRegist:
		case SeqFriend.PageType.TeacherInfo: //! 師匠検索(活動報告書表示も行っているが…)		
			_buttons[1].SetActive(false);
			_buttons[0].SetActive(false);
			
			_movieButton.SetActive(false);
			_nullMovieLastUpdate.SetActive(false);

			if ( _buttonTeacher != null )
			{
				//ボタンは必要ない
				_buttonTeacher.SetActive(false);
			}
			break;
		case SeqFriend.PageType.SearchTeacher://! 師匠検索 id入力で一人結果表示しかしてない。さらにいうと　活動報告書表示の為に使用。
			_buttons[1].SetActive(false);
			_buttons[0].SetActive(false);
			
			_movieButton.SetActive(false);
			_nullMovieLastUpdate.SetActive(false);

			if ( _buttonTeacher != null )
			{
				_buttonTeacher.SetActive(true);
			}
			break;
		}

		//! 師匠関連のPrefab遷移先によって切り替える部分
		if( _nullTeacher != null &&
			_nullStudent != null)
		{
			_nullTeacher.SetActive(false);
			_nullStudent.SetActive(false);
			if ( type == SeqFriend.PageType.Notice ||  // 申請マネージット
				 type == SeqFriend.PageType.Search )  // 仲間検索
			{
				if ( info.isTeacher )
				{
					_nullTeacher.SetActive(true);
					_nullStudent.SetActive(false);
				}
				else if ( info.isStudent )
				{
					_nullTeacher.SetActive(false);
					_nullStudent.SetActive(true);
				}
			}
		}

		//! フレンドマーク
		if( _nullFriend != null )
		{
			// The friend mark appears only on the SearchTeacher page, and only when isFriend is
			// set.
			_nullFriend.SetActive(false);
			if ( type == SeqFriend.PageType.SearchTeacher )
			{ //! 師匠検索画面
				_nullFriend.SetActive(info.isFriend);
			}
		}

		if ( info.card.IsEventAbility() ){
			_nullEventAbility.SetActive(true);
		}
		else{
			_nullEventAbility.SetActive(false);
		}

		// The starting flag is recorded before SetFavorite applies it to the heart sprite and the
		// first button.
		_InitIsLocked = _myInfo.locked; // 初期値.
		SetFavorite(_InitIsLocked);
	}
	
	// limitBorderの値を更新.
	public void SetListLimitPos(float posY)
	{
		// The body is reactivated because Update may have hidden it under the old limit.
		_nullItem.SetActive(true);
		_limitBorder = posY;
	}

	// ステータスを親(割合)+子で計算.
	private void CalcStatusParam(int baseCid)
	{
		// Uses the same percentage rule as the icon: for example, HP 2000 with a rate of 15 adds
		// 300, giving 2300. It relies on Initialize having just reset _atkVal and _hpVal from the
		// card.
		if(_supporter != null)
		{
			//ステータスの上昇割合を計算.
			float atkUpRate = 1f;
			float lifeUpRate = 1f;

			bool bySameElem = false;
			charaParameter charaMaster = DataManager.chara.get(baseCid);
			charaParameter supMaster = DataManager.chara.get(_supporter.ID);
			if(supMaster != null && charaMaster != null)
			{
				if(supMaster.home == charaMaster.home)
				{
					bySameElem = true;
				}
			}
			
			PartyManager.GetSupParaUpRate(_supporter, bySameElem, out atkUpRate, out lifeUpRate);
			// The rates are cut to whole percents, and each bonus is cut to an int after the
			// division.
			int atkSupUpRate = (int)atkUpRate;
			int lifeSupUpRate = (int)lifeUpRate;
			
			//ステータスを計算して設定.
			float atk = (float)_atkVal * (float)atkSupUpRate / 100.0f;
			float life = (float)_hpVal * (float)lifeSupUpRate / 100.0f;
			_atkVal += (int)atk;
			_hpVal += (int)life;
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
			if(_myInfo.sup_cid > 0)
			{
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
			if(_myInfo.sup_cid > 0)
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
			// Level reads _myInfo.card, so this needs Initialize to have run with a card.
			_statusValue.text = _myInfo.card.lv.ToString();
			break;			
		default:
			_statusLabel.text = "Lv.";
			_statusValue.text =  _myInfo.card.lv.ToString(); 
			break;			
		}
		
		Vector3 scale = _statusValue.cachedTransform.localScale;
		Vector2 size = _statusValue.font.CalculatePrintedSize(_statusValue.text, true, UIFont.SymbolStyle.None);
		// The text is shrunk horizontally to at most 58 wide, for example a printed width of 116
		// gives x = y * 0.5.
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

	/// <summary>
	/// 協力友情ポイントボタン"サポートカード攻撃力"を取得
	/// </summary>
	public int GetFriendAtkVal()
	{
		// Returns ATK including the supporter bonus.
		return _atkVal;
	}

	/// <summary>
	/// 協力友情ポイントボタン"サポートカード体力"を取得
	/// </summary>
	/// <returns>The friend hp value.</returns>
	public int GetFriendHpVal()
	{
		return _hpVal;
	}


	// 承認ボタン押下.
	private void OnClickAccept()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// SendMessage calls any method named Accept on the owner's components, passing this item.
		_eventReciever.SendMessage("Accept", this);
	}

	// 拒否ボタン押下.
	private void OnClickReject()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_eventReciever.SendMessage("Reject", this);
	}
	// 動画ボタン押下.
	private void OnClickMovie()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// Playback starts only when the friend has a non-empty lobi_exid.
		if(_myInfo.lobi_exid != null && _myInfo.lobi_exid.Length > 0)
		{
			RecWrapper recWrapper = DataManager.record.getRecWrapper();
			recWrapper.PresentLobiPlay(_myInfo.lobi_exid, string.Empty, false, string.Empty);
		}
	}

	// 「師匠に〜」ボタン押下.
	private void OnClickTeacher()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_eventReciever.SendMessage("Select", this);
	}
	
	// アイコンタッチ.
	private void OnClickIcon()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// The panel uses the object named Camera.
		GameObject obj = GameObject.Find("Camera");
		Camera camera = obj.GetComponent<Camera>();
		//! create
		_charaInfoObj = NGUITools.AddChild(_nullCharaInfo, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
		_charaInfoObj.transform.localPosition = new Vector3(0f,0f,-30.0f);
		
		// Renaming drops the suffix Unity adds to instantiated copies.
		_charaInfoObj.name = "UI_Root_CharaInfo";	   
		
		CharaInfo charaInfo = _charaInfoObj.GetComponentInChildren<CharaInfo>();
		// This row is passed as the panel's event target, with the Helper side menu.
		charaInfo.Initialize( camera, this.gameObject, CharaInfo.SideMenuType.Helper , _root3D);
		
		//! キャラ状態を見ているタイプの画面へ
		charaInfo.Show(_myInfo.card, CharaInfo.SideMenuType.Helper, _supporter);
	}
	
	// キャラ情報を閉じる.
	private void OnClickExit()
	{
		if(_charaInfoObj != null)
		{
			CharaInfo charaInfo = _charaInfoObj.GetComponentInChildren<CharaInfo>();
			if(charaInfo != null)
			{
				// CharaInfo's own Destroy runs before its root object is destroyed.
				charaInfo.Destroy();
			}
			Destroy(_charaInfoObj);
			_charaInfoObj = null;
		}
	}

	/**
	 * @brief	お気に入りのセット
	 * @param	locked	セットするお気にい入りフラグ
	 */ 
	private void SetFavorite(bool locked )
	{
		if ( _myInfo == null )
		{
			return;
		}
		// The flag is written into the shared FriendInfo, so any holder of the same object sees
		// the change.
		_myInfo.locked = locked;

		// 表示を更新.
		if( locked )
		{
			if( _spriteFavorite )
			{
				_spriteFavorite.spriteName = "main_gui_friend_heart";
			}
		}
		else
		{
			if( _spriteFavorite )
			{
				_spriteFavorite.spriteName = "main_gui_friend_heart_gray";
			}
		}
		// A favourite disables the first button, which is 解除 on the Manage page.
		if( _buttons[0] != null )
		{
			UIButton but = _buttons[0].GetComponent<UIButton>();
			if( but )
			{
				but.isEnabled = !locked;
			}
		}
	}

	/**
	 * @brief	お気に入りボタンを切り替えたら呼び出し
	 */ 
	public void OnClickFavorite()
	{
		if ( _myInfo == null )
		{
			return;
		}

		// SE.
		if( _myInfo.locked )
		{
			// The cancel sound plays when the favourite is being removed.
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}

		SetFavorite(!_myInfo.locked);

	}

}
