/*
 * Shows one row of a search list: an empty frame, or a running search with character icon, area
 * icon, area name and either a countdown or a result state. The creator calls InitSearchListItem,
 * which stores the row data and then has SetSeachData choose the layout and queue icon loads. Each
 * later UpdateList call applies an icon once its texture is available and refreshes the countdown
 * from DataManager.search.explorer_list against the server time. Clicks are passed to the parent
 * object by SendMessage together with the row index.
 */
using UnityEngine;

/// <summary>
/// Search list item.
/// </summary>
public class SearchListItem : MonoBehaviour
{
	//空枠
	public GameObject	_nullItem;		//アイテム
	public GameObject _nullBrank;
	//通常
	public UITexture	_charaIcon;		//キャラのアイコン
	public UITexture	_areaIcon;		//エリアのアイコン
	public UISprite		_base;			//座布団
	public GameObject	_searchBlank;		//探索中でない時の表示
	public GameObject	_searchList;		//探索中
	public GameObject	_selectButton;	//選択ボタン
	public UnityEngine.GameObject	_btnDetail;
	public UnityEngine.GameObject	_btnResut;
	public UILabel		_txtLeftTime;		//探索中の残り時間
	public UILabel		_txtResult;		//結果折
	public UILabel		_areaName;		//エリア名

	/// <summary>
	/// Fallback area icon names; only the first is used, when no area data is found.
	/// </summary>
	private readonly string[]	_areaIconNameList = new string[4]{
		"search_area_icon_00",
		"search_area_icon_01",
		"search_area_icon_02",
		"search_area_icon_03"
	};

	private readonly string[]	_areaNameList = new string[4]{
		"魔の山",
		"迷宮山脈",
		"古代遺跡",
		"世界樹"
	};

	/// <summary>
	/// Compared with explorer_id to find this row's search; a negative value stops the countdown
	/// refresh.
	/// </summary>
	private int				_listIdx;		//自身の管理番号
	private Transform		_myTrans;
	/// <summary>
	/// Zero leaves the empty-frame visibility untouched; SetListLimitPos sets a positive limit.
	/// </summary>
	private float			_limitBorder;	//リストの位置限界値
	private MapTextureManager _texManager;	//テクスチャ管理クラス
	/// <summary>
	/// Holds a texture name while waiting for it to load and becomes null once the icon is applied.
	/// </summary>
	private string			_spriteName;		//キャラクリップ名
	private string			_areaSpriteName;	//エリアクリップ名
	private bool			_isSearch;		//探索中判定
	private int _cardID;
	private int _areaID;
	private GameObject		_parentObj;		//自身の生成元オブジェクト
	private GameObject		_myGameObject;

	private readonly float	_maxValWidth = 60.0f;			//文字の最大横幅

	public GameObject cachedGameObject
	{
		get
		{
			return _myGameObject;
		}
	}

	public Transform cachedTransform
	{
		get
		{
			return _myTrans;
		}
	}

	/// <summary>
	/// アイテム初期化
	/// </summary>
	private void Awake()
	{
		_listIdx		= 0;
		_myTrans		= this.transform;
		_myGameObject	= this.gameObject;
		_texManager		= null;
		_spriteName		= string.Empty;
		_areaSpriteName = string.Empty;
		_parentObj		= null;
		_limitBorder	= 0.0f;
	}

	/// <summary>
	/// リストの更新処理
	/// </summary>
	public void UpdateList()
	{
		//画面上の位置を見て、空枠の表示を制御している
		if(_limitBorder > 0.0f)
		{
			//リストの垂れ幕境界線の位置を限界として見る
			float currentMarginVal = this.cachedTransform.position.y;
			
			//現在の余白値が境界線を超えているかチェック
			if(currentMarginVal > _limitBorder ||
				currentMarginVal < -_limitBorder)
			{
				//空枠が表示されている場合のみ
				if(_nullItem.activeSelf == true)
				{
					//空枠を非表示にする
					_nullItem.SetActive(false);
				}
			}
			//空枠が非表示である場合のみ
			else if(_nullItem.activeSelf == false)
			{
				//空枠を表示する
				_nullItem.SetActive(true);
			}
		}

		//キャラのアイコン読み込み
		if (_spriteName != null)
		{
			// A null texture leaves the name set, so the lookup is retried on the next call.
			Texture2D texData = null;

			//データ読み込み & 取得
			if(_texManager == null)
			{
				texData = AssetBundleManager.Get().GetObject(typeof(Texture2D),_spriteName ,null) as Texture2D;
			}
			else
			{
				texData = _texManager.GetIconTexture(_spriteName);
			}

			//読み込んだデータのチェック
			if (texData != null)
			{
				_charaIcon.enabled = false;
				_charaIcon.mainTexture = texData;
				_charaIcon.enabled = true;
				// Clearing the name stops further lookups for this icon.
				_spriteName = null;
			}
		}
		//ワールドマップのエリアアイコン読み込み
		if (_areaSpriteName != null)
		{
			Texture2D texData = null;

			//データ読み込み & 取得
			if(_texManager == null)
			{
				// Area icons are fetched only from the asset bundle; with a texture manager
				// texData stays null and the name is kept.
				texData = AssetBundleManager.Get().GetObject(typeof(Texture2D),_areaSpriteName ,null) as Texture2D;
			}

			//読み込んだデータのチェック
			if (texData != null)
			{
				_areaIcon.enabled = false;
				_areaIcon.mainTexture = texData;
				_areaIcon.enabled = true;
				_areaSpriteName = null;
			}
		}

		// Without an explorer list the countdown and buttons keep their current state.
		if(DataManager.search.explorer_list == null)
			return;

		//品物探索リストに現在のアイテム管理IDと同じものがあるかチェック
		for(int i = 0;i < DataManager.search.explorer_list.Length;i++)
		{
			//put safety code to avoid crash
			if(DataManager.search.explorer_list[i] == null)
				continue;
						
			//お題が未登録 or 管理IDが異なっている時はチェックしない
			if(_isSearch == false || _listIdx < 0 || DataManager.search.explorer_list[i].explorer_id != _listIdx)
				continue;

			//残り時間格納
			int timeCounter = DataManager.search.explorer_list[i].end_time - DataManager.getServerTime();

			//時間が0以上かどうか
			if(timeCounter > 0)
			{
				//残り時間計算
				int hour = timeCounter / 3600;
				// Example: 3725 seconds left gives hour 1, min 2, sec 5, shown as " 1:02:05";
				// hours are padded to two characters but not cut off.
				int min = (timeCounter % 3600) / 60;
				int sec = timeCounter % 60;

				//残り時間表示テキストを設定
				_txtLeftTime.text = string.Format("{0,2}:{1:D2}:{2:D2}",hour,min,sec);
				// Countdown shown, result hidden; the buttons are switched only when their state
				// differs.
				_txtLeftTime.cachedGameObject.SetActive(true);
				_txtResult.cachedGameObject.SetActive(false);
				if(!_btnDetail.activeSelf)
					_btnDetail.SetActive(true);
				if(_btnResut.activeSelf)
					_btnResut.SetActive(false);
			}
			else
			{
				// After expiry the largest end time seen is kept in PlayerPrefs under
				// "LastSearchEndTime"; a missing key reads as 0, so any positive end time replaces
				// it.
				int end_time = DataManager.search.getSearchList(_listIdx).end_time;
				int last_search_end_time = PlayerPrefs.GetInt("LastSearchEndTime");

				if (end_time > last_search_end_time)
				{
					PlayerPrefs.SetInt("LastSearchEndTime", end_time);
				}
				_txtLeftTime.cachedGameObject.SetActive(false);
				_txtResult.cachedGameObject.SetActive(true);
				if(_btnDetail.activeSelf)
					_btnDetail.SetActive(false);
				if(!_btnResut.activeSelf)
					_btnResut.SetActive(true);
			}
		}
	}

	/// <summary>
	/// アイテムにデータを渡して初期化
	/// </summary>
	/// <param name="parent">自身の生成元オブジェクト</param>
	/// <param name="idx">自分に割り当てる管理インデックス</param>
	/// <param name="isSearching">お題が登録済みかどうか</param>
	public void InitSearchListItem(GameObject parent,int idx,bool isSearching)
	{
		// Uses no texture manager and character and area id 0.
		InitSearchListItem(null,parent,idx,isSearching,0,0);
	}

	public void InitSearchListItem(MapTextureManager texManager,
									GameObject parent,
									int idx,
									bool isSearching,
									int charaID,
									int areaID)
	{
		_listIdx		= idx;
		_isSearch		= isSearching;
		_cardID			= charaID;
		_areaID			= areaID;
		_texManager		= texManager;
		_parentObj		= parent;
		// Must come after the assignments, since SetSeachData reads _cardID, _areaID and
		// _texManager.
		SetSeachData(isSearching);
	}

	/// <summary>
	/// リストの位置の最高値を格納
	/// </summary>
	/// <param name="posY">位置</param>
	public void SetListLimitPos(float posY)
	{
		// Shows the empty frame at once; from then on UpdateList hides it while the row's world y
		// lies outside ±posY, e.g. with posY 1.2 a row at 1.5 hides it and one at -0.4 shows it.
		_nullItem.SetActive(true);
		_limitBorder = posY;
	}

	//お題の登録無し時の状態
	void SetSeachData(bool isSearching)
	{
		// Used only in the texture manager branch.
		int iconID = _cardID;
		// slotIndex is never read.
		int slotIndex = -1;

		if(_texManager == null)
		{
			//お題があるかどうかのみで表示を切り替える
			if(isSearching == false)
			{
				//お題無しの時のみ考慮
				_searchBlank.SetActive(true);
				_searchList.SetActive(false);
			}
			else
			{
				//お題ありの時
				_searchBlank.SetActive(false);
				_searchList.SetActive(true);

				//お題があればお題のIDをキーに設定
				if(DataManager.search.getCurrentAreaData(_areaID) != null)
				{
					// Looks up the area data for _areaID; if there is none, the first fallback
					// icon name is used.
					_areaSpriteName = DataManager.search.getCurrentAreaData(_areaID).img_id;
				}
				else
				{
					//設定しないとバグが起きるので仮にデフォルトを設定
					_areaSpriteName = _areaIconNameList[0];
				}

				//エリアアイコン読み込み
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D),"Bundle/MaterialSearch", _areaSpriteName);

				//お題があればお題のIDをキーに設定
				_spriteName = string.Format("cha_2d_icon_{0:D5}",_cardID);

				//カードアイコン読み込み
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D),"Bundle/Card_Icon", _spriteName);
				// Blank placeholders stay until UpdateList swaps in the loaded textures.
				_charaIcon.mainTexture = ( Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D );
				_areaIcon.mainTexture = ( Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D );

				//エリア名取得
				if(DataManager.search.getCurrentAreaData(_areaID) != null)
				{
					_areaName.text = DataManager.search.getCurrentAreaData(_areaID).name;
				}
				else
				{
					_areaName.text = string.Empty;
				}

				//下部のテキスト表示用
				for(int i = 0;i < DataManager.search.explorer_list.Length;i++)
				{
					// Sets only the initial countdown and result visibility, for the first
					// matching entry; the time text and buttons are set by UpdateList.
					if(DataManager.search.explorer_list[i] == null || DataManager.search.explorer_list[i].explorer_id != _listIdx)
						continue;

					//残り時間格納
					int timeCounter = DataManager.search.explorer_list[i].end_time - DataManager.getServerTime();

					//時間が0以上かどうか
					if(timeCounter > 0)
					{
						_txtLeftTime.cachedGameObject.SetActive(true);//残り時間で表示非表示を制御するので、非表示のIsActive()の確認記述をしない
						_txtResult.cachedGameObject.SetActive(false);
					}
					else
					{
						_txtLeftTime.cachedGameObject.SetActive(false);
						_txtResult.cachedGameObject.SetActive(true);
					}
					break;
				}
			}
		}	
		else
		{
			// With a texture manager, the character icon name comes from the character id and a dummy
			// texture is shown until it is ready.
			_spriteName = _texManager.GetIconTexName(iconID);
			//取得できない場合は真っ白のテクスチャを貼る
			this._charaIcon.mainTexture = _texManager.GetDummyIconTex();
		}

		
	}

	/// <summary>
	/// 自分をDestory
	/// </summary>
	public void DestroyItem()
	{
		// DestroyImmediate removes the object within this call, so the cached references point to
		// a destroyed object afterwards.
		this.cachedGameObject.SetActive(false);
		GameObject.DestroyImmediate(this.cachedGameObject);
	}

	/// <summary>
	/// 探索中かどうかをチェック
	/// </summary>
	/// <param name="flag">true:探索中以外の時に表示,false:探索中の時に表示 </param>
	public void hideItem(bool flag)
	{
		//!flagを入れることにして返り値を逆転させる
		if(!flag)
		{
			//再探索中アイテム表示して解析中アイテム非表示
			if(_isSearch)
			{
				// With flag false, a searching row shows its list and hides the blank, and a row
				// without a search does the reverse.
				hideListItem(flag);
				hideBrankItem(!flag);
			}
			//解析中アイテム表示して再探索アイテム非表示
			else
			{
				hideListItem(!flag);
				hideBrankItem(flag);
			}
		}
		else
		{
			//三項演算子は乱用すると何しているのか分かりにくくなる
			hideListItem(flag);
			// With flag true, both panels are hidden.
			hideBrankItem( flag);
		}
	}

	/// <summary>
	/// 再探索アイテムの表示・非表示
	/// </summary>
	/// <param name="flag">表示する場合はtrue</param>
	public void hideListItem(bool flag)
	{
		// true hides the panel and false shows it.
		_searchList.SetActive(!flag);
	}

	/// <summary>
	/// 解析中アイテムの表示・非表示
	/// </summary>
	/// <param name="flag">表示する場合はtrue</param>
	public void hideBrankItem(bool flag)
	{
		_searchBlank .SetActive(!flag);
	}

	/// <summary>
	/// ボタンのEnableを切り替え
	/// </summary>
	/// <param name="flag">切り替え対象とする値</param>
	public void setButtonEnable(bool flag)
	{
		// Each of the three buttons is switched only if it carries a UIButton.
		UIButton btn = _selectButton.GetComponent<UIButton>();
		if ( btn != null )
		{
			btn.isEnabled = flag;
		}
		btn = _btnDetail.GetComponent<UIButton>();
		if ( btn != null )
		{
			btn.isEnabled = flag;
		}
		btn = _btnResut.GetComponent<UIButton>();
		if ( btn != null )
		{
			btn.isEnabled = flag;
		}
	}

	/// <summary>
	/// リストアイテム選択時
	/// </summary>
	private void OnClickPanel()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// _parentObj must have been given to InitSearchListItem; the receiver gets this row's
		// index.
		_parentObj.SendMessage("OnClickPanel",_listIdx);
	}

	/// <summary>
	/// 詳細ボタン選択時
	/// </summary>
	private void OnClickDetail()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_parentObj.SendMessage("OnClickDetail",_listIdx);
	}

	/// <summary>
	/// 結果ボタン選択時
	/// </summary>
	private void OnClickResult()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// SendMessage runs the handler at once, so the flag is already set when the parent's
		// OnClickResult runs.
		PanelSearchMaterial._isTapListResult=true;
		_parentObj.SendMessage("OnClickResult",_listIdx);
	}
}
