/*
 * Shows one search area as a tappable icon. Initialize stores the parent and the area data.
 * SetAreaData requests the icon texture and shows a blank placeholder, and Update polls each frame
 * until the texture arrives. Whether the area can be chosen comes from IsSearchAreaOpen, which
 * compares quest progress held by DataManager. Selection lives in _isSelected and is tied to the
 * button, so a selected item has its button disabled. Taps toggle selection and report the area
 * location to the parent through SendMessage, and the parent can push a new state back with
 * updateAreaIcon.
 */
using UnityEngine;

/// <summary>
/// 探索エリアアイテム.
/// </summary>
public class SearchAreaItem : MonoBehaviour
{
	public UITexture _areaIcon = null;
	public UISprite _base = null;
	public UIButton _button = null;
	public UILabel _areaName = null;
	public GameObject _selectingArea = null;
	public GameObject _eventEffect = null;

	/// <summary>
	/// 状態表示テキスト.
	/// </summary>
	public UILabel _infoLabel = null;

	// 探索エリアデータ.
	private SearchAreaData _searchAreaData = null;

	private string _spriteName = string.Empty;
	/// <summary>
	/// Name of the texture Update is still waiting for. It is set to null once the texture has been
	/// applied, which ends the polling.
	/// </summary>
	private string _areaSpriteName = string.Empty;
	private GameObject _parentObj = null;
	/// <summary>
	/// Icon used when the item was initialized without area data.
	/// </summary>
	readonly string _defaultIconName = "search_area_icon_00";

	// 選択されているかどうか.
	private bool _isSelected = false;


	private void Awake()
	{
		_spriteName = string.Empty;
		_areaSpriteName = string.Empty;
		_parentObj = null;
		_isSelected = false;
	}


	// Update is called once per frame
	void Update ()
	{
		if ( _areaSpriteName != null )
		{
			Texture2D spObj = null;
			// GetObject gives null until the load requested in SetAreaData has finished, so this
			// retries every frame.
			spObj = AssetBundleManager.Get ().GetObject ( typeof(Texture2D),  _areaSpriteName, null ) as Texture2D;
			if ( spObj != null )
			{
				_areaIcon.enabled = false;
				_areaIcon.mainTexture = spObj;
				_areaIcon.enabled = true;
				_areaSpriteName = null;
			}
		}
	}


	/// <summary>
	/// 各種情報表示.
	/// </summary>
	/// <param name="parent"></param>
	public void Initialize( GameObject parent, SearchAreaData areaData )
	{
		_parentObj = parent;
		_searchAreaData = areaData;

		SetAreaData();
	}


	// ================================================================ //

	/// <summary>
	/// 各種セット.
	/// </summary>
	private void SetAreaData()
	{
		// アイコン.
		if ( _searchAreaData != null )
		{
			_areaSpriteName = _searchAreaData.img_id;
		}
		else
		{
			_areaSpriteName = _defaultIconName;
		}
		// The request is only queued here and collected by Update. Until then the blank texture
		// below is shown.
		AssetBundleManager.Get().LoadRequest( typeof(Texture2D), "Bundle/MaterialSearch", _areaSpriteName  );
		_areaIcon.mainTexture = Resources.Load( "2D/Texture/Common/cha_2d_icon_Blank" ) as Texture2D;

		// エリア名.
		if ( _searchAreaData != null )
		{
			_areaName.text = _searchAreaData.name;
		}
		else
		{
			_areaName.text = string.Empty;
		}

		// イベントエリアか判定.
		if ( _searchAreaData != null && _searchAreaData.isEventArea() )
		{
			// イベントエリアならエフェクト表示🌟
			_eventEffect.SetActive( true );
		}
		else
		{
			// イベントエリユ以外はエフェクト非表示.
			_eventEffect.SetActive( false );
		}

		// エリアデータ無しは選択不可.
		if ( _searchAreaData == null )
		{
			// Without data the item is shown empty and cannot be tapped. The early return also
			// keeps the code below, which reads _searchAreaData, from running.
			_isSelected = false;
			_button.isEnabled = false;
			_infoLabel.cachedGameObject.SetActive( false );
			_infoLabel.text = string.Empty;
			_selectingArea.SetActive( false );
			return;
		}


		// 探索解放済みなら選択できるようにする..
		if ( IsSearchAreaOpen(_searchAreaData.quest_type, _searchAreaData.quest_id) )
		{
			// setButtonEnable only changes state when the button flag differs. Enabling a disabled
			// button also clears _isSelected, so a newly shown open area starts unselected.
			setButtonEnable( true );
			if ( _isSelected )
			{
				_infoLabel.cachedGameObject.SetActive( true );
				_infoLabel.text = "\n選択中\n";
				_selectingArea.SetActive( true );
			}
			else
			{
				_infoLabel.cachedGameObject.SetActive( false );
				_infoLabel.text = string.Empty;
				_selectingArea.SetActive( false );
			}
		}
		// 未解放区域向けテキスト.
		else
		{
			setButtonEnable( false );
			// Line breaks in the area text are the two characters backslash and n. For example,
			// stored A\nB splits into A and B and is shown on two lines.
			string[] texts = { "\\n" };
			string[] strAry = _searchAreaData.text.Split( texts, System.StringSplitOptions.None );
			if ( strAry != null && strAry.Length > 0 )
			{
				// 選択解除中表示.
				_infoLabel.cachedGameObject.SetActive( true );
				_infoLabel.text = string.Empty;
				for ( int i = 0; i < strAry.Length; i++ )
				{
					if ( i == 0 )
					{
						_infoLabel.text = strAry[i];
					}
					else
					{
						_infoLabel.text += "\n" + strAry[i];
					}
				}
			}
			else
			{
				_infoLabel.text = string.Empty;
			}
		}
	}


	/// <summary>
	/// ボタンの有効/無効切り替え.
	/// </summary>
	/// <param name="flag"></param>
	public void setButtonEnable( bool flag )
	{
		// 探索解放済みなら選択できるようにする..
		if ( IsSearchAreaOpen(_searchAreaData.quest_type, _searchAreaData.quest_id) )
		{
			// Selection is kept as the inverse of the button state. Disabling the button (flag
			// false) marks the item selected, and enabling it clears the selection. When the
			// button already matches, _isSelected is left untouched.
			if ( _button.isEnabled != flag )
			{
				_button.isEnabled = flag;
				_isSelected = !flag;
			}
		}
		// 探索未解放の場合は選択不可に制御( OnTapAreaIcon()で弾けるので、基本的にはボタン無効化で制御する想定だが、念のため呼び出し元の制御を入れておく.
		else
		{
			_isSelected = false;
			_button.isEnabled = false;
		}
	}


	/// <summary>
	/// 探索が解放済みか判定.
	/// </summary>
	/// <param name="questType"></param>
	/// <param name="questID"></param>
	/// <returns></returns>
	private bool IsSearchAreaOpen( QuestType questType, int questID )
	{
		bool isOpen = false;
		// Main quests open by story progress. Every other quest type opens only once that quest is
		// cleared.
		if ( questType == QuestType.Main )
		{
			int srvTime = DataManager.getServerTime();
			QuestDigest qDigMain = DataManager.quest.nextMainQuest;
			// With no next main quest, every main area counts as open.
			if ( qDigMain == null )
			{
				isOpen = true;
			}

			if ( !isOpen && ( qDigMain != null ) )
			{
				// The area opens when its quest comes strictly before the next main quest, ordered
				// by episode index and then step. For example, a next quest at index 3 step 2
				// opens an area at index 3 step 1 but not one at step 2.
				EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc( qDigMain.quest_id );
				EpisodeDesc questDesc = DataManager.episode.getEpisodeDesc( questID );

				if ( episodeDesc == null || questDesc == null)
				{
					// If either episode cannot be found, the area stays closed.
					return false;
				}

				// 次メインクエストの手前まで通っていればOK.
				if ( episodeDesc.index > questDesc.index )
				{
					isOpen = true;
				}
				// インデックスが同じ場合、更にステップで判定.
				else if( episodeDesc.index == questDesc.index && episodeDesc.step > questDesc.step )
				{
					isOpen = true;
				}
				// ルートクエストの最終話なら探索解放対象.
				else if ( isClearedRouteQuest(questID) )
				{
					isOpen = true;
				}

			}
		}
		else
		{
			isOpen = DataManager.quest.isCleared(questID);
		}
		return isOpen;
	}


	/// <summary>
	/// ルートクエスト判定.
	/// </summary>
	/// <param name="quest_id"></param>
	/// <returns></returns>
	private bool isClearedRouteQuest( int quest_id )
	{
		QuestDigest digest = DataManager.quest.findDigest(quest_id);
		if (digest == null)
		{
			return false;
		}
		// True only for a route quest whose digest reports the last chapter. An unknown quest id
		// gives false.
		return digest.isRouteQuest && digest.isLastChapter();
	}


	/// <summary>
	/// アイコンタップ時.
	/// </summary>
	private void OnTapAreaIcon()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// Selecting disables the button through setButtonEnable, so a selected item cannot be
		// tapped again until updateAreaIcon re-enables it.
		_isSelected = !_isSelected;
		setButtonEnable( !_isSelected );
		if ( _isSelected )
		{
			_infoLabel.cachedGameObject.SetActive( true );
			_infoLabel.text = "\n選択中\n";
			_selectingArea.SetActive( true );
		}
		else
		{
			_infoLabel.cachedGameObject.SetActive( false );
			_infoLabel.text = string.Empty;
			_selectingArea.SetActive( false );
		}

		// The parent's OnTapAreaIcon receives the area location, the same value getAreaID returns.
		_parentObj.SendMessage( "OnTapAreaIcon", _searchAreaData.location );
	}


	/// <summary>
	/// 情報を更新して表示.
	/// </summary>
	public void updateAreaIcon( bool selected )
	{
		// 未解放の探索は選択してはいけないので、ただひたすら確認.
		_isSelected = selected;
		// Passing the inverse keeps the button matched to the selection. For a closed area,
		// setButtonEnable forces both off regardless.
		setButtonEnable( !_isSelected );
		// Closed areas keep the label SetAreaData wrote, so their unlock text is not replaced by
		// the selection label.
		if ( IsSearchAreaOpen(_searchAreaData.quest_type, _searchAreaData.quest_id) )
		{
			if ( _isSelected )
			{
				_infoLabel.cachedGameObject.SetActive( true );
				_infoLabel.text = "\n選択中\n";
				_selectingArea.SetActive( true );
			}
			else
			{
				_infoLabel.cachedGameObject.SetActive( false );
				_infoLabel.text = string.Empty;
				_selectingArea.SetActive( false );
			}
		}
	}


	public int getAreaID()
	{
		// 0 when the item was initialized without area data.
		int area = 0;
		if ( _searchAreaData != null )
		{
			area = _searchAreaData.location;
		}
		return area;
	}


	public bool isSelected()
	{
		return _isSelected;
	}
}
