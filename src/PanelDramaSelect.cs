/*
 * Builds a small menu of story replays for one character and reports the chosen entry to a parent
 * object. Initialize fills the menu buttons in slot order: first a meeting entry from the
 * character's first quest, then one entry for each known quest of each of the character's
 * episodes. It records each quest ID in _questID at the same index as its button. BringIn shows
 * the panel, Dismiss plays it out, and the tween callback hides it and re-enables the outside
 * drama button. Select maps a pressed button back to that index and sends PlayNewComerDrama or
 * PlayQuestDrama with the quest ID.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///   ドラマ再生　選択パネル
/// </summary>
public class PanelDramaSelect : MonoBehaviour
{
	public UITweener		 _panelTweener;
	public Transform		 _transBase;
	public UIButton[]		 _menuButton;
	public UILabel[]		 _txtMenu;

	/// <summary>
	/// Receiver of the SendMessage calls made by Select; it is replaced on every Initialize call,
	/// even when the character is unchanged.
	/// </summary>
	private GameObject _parentObj;
	/// <summary>
	/// Outside button that BringIn disables and the backward tween callback re-enables; it may be
	/// null.
	/// </summary>
	private	UIButton		 _btnDrama;

	private	int					 _charaID;				// 現在のキャラID
	/// <summary>
	/// Index i holds the quest played by menu button i, because every Add here is paired with
	/// filling button setNum and then incrementing it.
	/// </summary>
	private	List<int>		 _questID;				// 出会いイベントとドラゴンイベント
	private bool				 _playDrama;			// ドラマを再生したか

	/// <summary>
	/// When true, entry 0 is the meeting entry, and Select sends it through PlayNewComerDrama
	/// instead of PlayQuestDrama.
	/// </summary>
	private	bool					_hasNewComer;			// 出会いイベントが見つかったか


	// Use this for initialization
	void Awake ()
	{
		_parentObj		=	null;
		_btnDrama			= null;

		_charaID			=	0;
		_questID			= new List<int>();
		_playDrama		= false;

		_hasNewComer	= false;
	}


	/*----------------------------------------------------------------------*/
	/*!
	 	* パネルの初期化
	 	* キャラが変わっている時はエピソードを探してボタンを設定
	 */
	/*----------------------------------------------------------------------*/
	public void	Initialize( GameObject parentObj, int charaID, UIButton btnDrama )
	{
		_parentObj	= parentObj;
		_btnDrama		= btnDrama;

		// The menu is rebuilt only when the ID differs from the last one stored, and the stored
		// value starts at 0.
		if ( _charaID == charaID)		return;										// 同じキャラならスキップ

		_charaID			= charaID;												// キャラIDを保存し直してイベント情報を作り直し
		_questID.Clear();
		_hasNewComer	= false;

		int	setNum		= 0;
		charaParameter	charaInfo = DataManager.chara.get( charaID );
		if ( charaInfo != null )
		{
			int questID = charaInfo.first_quest;
			if( questID > 9 && questID != 40 )					// ID X/イブリスは除く
			{
				_questID.Add( questID );												// IDをリストに登録

				_menuButton[setNum].cachedGameObject.SetActive( true );

				_txtMenu[setNum].text			= "出会い\n「" + charaInfo.name + "」";

				// The meeting entry is always pressable, unlike episode entries, which need their
				// quest cleared.
				_menuButton[setNum].cachedGameObject.GetComponent<Collider>().enabled = true;
				_menuButton[setNum].UpdateColor( true, true );

				_hasNewComer	= true;

				setNum++;
			}
		}

		EpisodeInfo[]			info	= DataManager.episode.getCharaEpisode( charaID );			// エピソード一覧を入手
		if( info != null )
		{
			foreach( EpisodeInfo episode in info )
			{
				if ( setNum >= _menuButton.Length )		break;													// あふれたら打ち止め

				int[]				 questIDList	= episode.quest;													// そのエピソードが持つクエストIDリストを入手
				if ( questIDList == null )	continue;

				for ( int i = 0; i < questIDList.Length; i++ )
				{
					if ( setNum >= _menuButton.Length )		break;												// あふれたら打ち止め

					QuestDigest		digest	= DataManager.quest.findDigest( questIDList[i] );		// IDでクエストをデータベースから調べて
					if ( digest == null )		continue;														// 該当するクエストが見つからなかったら(該当クエ無しなら)スキップ

					_questID.Add( questIDList[i] );													// クエストIDをリストに登録
					_menuButton[setNum].cachedGameObject.SetActive( true );

					string txt = episode.name + "\n";
					txt				+= "「" + digest.name + "」";
					_txtMenu[setNum].text		= txt;

					bool flag	= DataManager.quest.isCleared( questIDList[i] );				// クリア済みかどうか判定してボタンの色を変える
					// Uncleared quests stay listed, but their collider is disabled, so they show
					// and cannot be pressed.
					_menuButton[setNum].cachedGameObject.GetComponent<Collider>().enabled = flag;
					_menuButton[setNum].UpdateColor( flag, true );						// ボタンはUpdateColorを通してから

					setNum++;
				}
			}
		}

		// 余ったボタンは非表示
		for ( int i = setNum; i < _menuButton.Length; i++ )
		{
			_menuButton[i].cachedGameObject.SetActive( false );
		}

		// パネルの大きさ調整
		Vector3		scale		= _transBase.localScale;
		// Height grows by 89 units per entry from 137 for one entry; three entries give 137 + 89*2
		// = 315. With no entries it comes to 48, but BringIn then never shows the panel.
		scale.y					= 137 + 89*(setNum - 1);
		_transBase.localScale		= scale;
	}


	/*----------------------------------------------------------------------*/
	/*!
	 	* 演出
	 */
	/*----------------------------------------------------------------------*/
	// アクティブを切り替えて、登場用の演出
	public void	BringIn()
	{
		if ( _questID.Count == 0 )			return;														// 対象となるクエストがなければ表示しません :-(
		gameObject.SetActive( true );
		_panelTweener.Play( true );																		// 登場
		if ( _btnDrama != null )_btnDrama.isEnabled	= false;								// 一旦ドラマボタンは隠す

		_playDrama							= false;														// ドラマ再生フラグを元に戻しておく		
	}

	// 退場演出を動かす
	public void	Dismiss()
	{
		_panelTweener.Play( false );																	// 退場
	}


	/*----------------------------------------------------------------------*/
	/*!
	 	* 情報の取得
	 */
	/*----------------------------------------------------------------------*/
	// ウィンドウ状態の取得
	public bool	IsWindowOpen() { return	_panelTweener.direction == AnimationOrTween.Direction.Forward; }
	// 表示状態の取得
	public bool	IsWindowActive() { return gameObject.activeSelf; }

	// ドラマ再生を行ったか
	public bool	IsDramaPlayed() { return _playDrama; }


	/*----------------------------------------------------------------------*/
	/* パネルを隠す・隠れなくする                                                */
	/*----------------------------------------------------------------------*/
	public void			Hide( bool hide )
	{
		// 隠したいときはパネルの active を false にします
		gameObject.SetActive( !hide );
	}


	/*----------------------------------------------------------------------*/
	/*!
	 	* 実行
	 */
	/*----------------------------------------------------------------------*/
	// 見たいドラマを選択した時
	private void	Select( GameObject obj )
	{
		string		name		= obj.name;														// ボタンの名前から
		// For a button named e.g. Menu_2, the text after the last underscore is 2; a name with no
		// underscore is parsed whole.
		name				= name.Substring( name.LastIndexOf( '_' ) + 1 );				// IDを切り分けて
		int	id				= 0;	int.TryParse( name, out id );							// IDを取得
		// Keeps the index within _questID, which has one entry per shown button.
		if ( id < 0 || id >= _questID.Count )				return;							// エラー防止で一応

		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// 新キャラ加入で先頭のクエストIDの時は特別処理の設定
		if ( id == 0 && _hasNewComer)
		{
			_parentObj.SendMessage( "PlayNewComerDrama", _questID[id], SendMessageOptions.DontRequireReceiver );		// ドラマ再生の伝達
		}
		else
		{
			_parentObj.SendMessage( "PlayQuestDrama", _questID[id], SendMessageOptions.DontRequireReceiver );		// ドラマ再生の伝達
		}

		// Callers read this through IsDramaPlayed; BringIn clears it each time the panel is shown.
		_playDrama				= true;																						// ドラマ再生を行った時にフラグを設定
	}
	

	/*----------------------------------------------------------------------*/
	/*!
	 	* トゥイーンイベント
	 */
	/*----------------------------------------------------------------------*/
	private void	TweenEventReceiver()
	{
		// Only the backward direction, reached after Dismiss, has work: the panel deactivates and
		// the outside drama button that BringIn disabled is enabled again.
		if ( _panelTweener.direction == AnimationOrTween.Direction.Forward )				// 表示状態になったら
		{

		}
		else
		{
			gameObject.SetActive( false );																// 退場したら表示を消す
			if ( _btnDrama != null )_btnDrama.isEnabled	= true;								// ドラマボタンも見えるように
		}
	}
}
