/*
 * Drives a world-selection panel: a "book" of world entries slides into view, the player pages
 * through worlds with up/down buttons or a vertical flick, and confirming a world plays a
 * background swipe animation before the home panel is told to switch. Three state machines work
 * side by side. _bookState follows the book springing in and out through spring callbacks,
 * _switchState steps a page flip across successive Update frames, and _swipeState follows the
 * background animation. Initialize sets the world count, the saved pressed sprite and the flip
 * flag array that the later paths read. Banner and mini-map textures are requested from the asset
 * bundle manager on first use, polled by coroutines, and cached in lists searched by texture name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelWorldList : MonoBehaviour
{
	#region types
	// list世界観
	private enum BookState
	{
		In = 0,
		Stay,
		Out,
		Max
	};

	// 背景スワイプ
	public enum SwipeState
	{
		Out_Left = 0,
		In,
		Stay,
		Out,
		Out_Right,
		Max
	};

	// バナーテクスチャ情報受渡し用
	private struct BannerTexData
	{
		public DetailType type;
		public string texName;
	};

	/// <summary>
	/// Indexes the parallel slot arrays (_bannerTex, _homeName, _homeDetail, _tweenDetail,
	/// _nextWorldIcon, _tweenListFlg). Main is the centre entry; Top and Btm are the entries that
	/// flip in above or below it.
	/// </summary>
	private enum DetailType
	{
		Top = 0,
		Main,
		Btm,
		Max
	};

	/// <summary>
	/// Max means idle, and paging is allowed only then. Open lasts until the Main open tween ends.
	/// Wait, SetData and Switch advance one per Update frame, and SwitchWait holds until a Top or
	/// Btm tween callback returns to Max.
	/// </summary>
	private enum ListSwitchState
	{
		Open = 0,
		Wait,
		SetData,
		Switch,
		SwitchWait,
		Max
	};
	#endregion

	#region inspector members
	public PanelHome _panelHome;

	public SpringPosition _tweenTab;
	public GameObject _nullTabNext;
	public GameObject _nullTabTxt;

	public UIImageButton _btnGo;

	public UITexture[] _miniMapTex;
	public UITexture[] _bannerTex;
	public UILabel[] _homeName;
	public UILabel[] _homeNameShadow;
	public UILabel[] _homeDetail;
	public GameObject[] _nextWorldIcon;
	public UILabel _homeNo;

	public TweenAlpha[] _tweenMiniMap;
	public TweenScale[] _tweenDetail;

	public GameObject _nullArrows;
	public GameObject _backFade;

	public SpringPosition _springBook;
	public TweenScale _tweenItems;
	public TweenAlpha _tweenItemsAlpha;

	public Animation _swipeAnim;
	public ParticleSystem _cloudParticle;
	#endregion

	#region private members
	private SwipeState _swipeState;

	/// <summary>
	/// World ids are 1-based here: SwitchWorldList converts to a 0-based index for wrapping and
	/// adds 1 back.
	/// </summary>
	private int _selectedWorld;
	private int _lastSelectedWorld;
	private bool _isWorldOpen;
	/// <summary>
	/// Alternates between 0 and 1 so one mini-map slot can fade out while the other fades in.
	/// </summary>
	private int _curMapTexIdx;

	/// <summary>
	/// Set when the In swipe ends; Update consumes it once to forward the selection to _panelHome.
	/// </summary>
	private bool _changeWorld;

	/// <summary>
	/// One flag per DetailType slot giving the direction its tween plays during a flip: true for
	/// Main and for the slot the new page enters from.
	/// </summary>
	private bool[] _tweenListFlg;
	private ListSwitchState _switchState;
	private BookState _bookState;

	private bool _enableFlick;
	private Vector2 _flickDelta;

	private Texture2D _dummyBanner;
	private List<Texture2D> _miniMapTexList;
	private List<Texture2D> _bannerTexList;

	private int _maxWorldNum;
	private int _nextWorldId;
	/// <summary>
	/// Holds the button's original pressed sprite so SetGoButtnState can restore it after a locked
	/// world has replaced it.
	/// </summary>
	private string _goBtnSpritePressed;

	/// <summary>
	/// Off-screen rest position of the book; ResetTweens snaps it here and Dismiss springs it here.
	/// </summary>
	private readonly Vector3 _outPos = new Vector3( 0.0f, 600.0f, 0.0f );
	/// <summary>
	/// Scale with zero height, the collapsed start pose of an entry that flips open.
	/// </summary>
	private readonly Vector3 _detailClose = new Vector3( 1.0f, 0.0f, 1.0f );
	/// <summary>
	/// Index 0 is the clip used for the In and Stay states, index 1 the clip played for Out.
	/// </summary>
	private readonly string[] _swipeAnimName =
	{
		"FadeEffect01",
		"FadeEffect02"
	};
	#endregion

	void Awake() {
		_dummyBanner = null;
		_curMapTexIdx = 0;
		_enableFlick = false;
		_flickDelta = Vector2.zero;

		_miniMapTexList = new List<Texture2D>();
		_bannerTexList = new List<Texture2D>();

		_nullTabTxt.SetActive(true);
		_nullTabNext.SetActive(false);
		for( int i = 0; i < _nextWorldIcon.Length; i++ ) {
			_nextWorldIcon[i].SetActive(false);
		}

		// Max here means nothing is shown, so IsPanelIn reports false until BringIn runs.
		_bookState = BookState.Max;
	}

	void OnEnable() {
		// Paired with the removals in OnDisable, so every enable adds exactly one handler per
		// event.
		FingerGestures.OnFingerDragBegin += WorldList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += WorldList_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += WorldList_OnFingerDragEnd;
	}

	void OnDisable() {
		FingerGestures.OnFingerDragBegin -= WorldList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= WorldList_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd -= WorldList_OnFingerDragEnd;
	
		// A disabled panel is treated as hidden, so IsPanelIn is false and Dismiss does nothing.
		_bookState = BookState.Max;
	}

	void OnDestroy() {
		StopCoroutines();
	}

	#region public functions
	// 外部からの初期化
	public void Initialize( int curWorldId, int nextMainWorldId ) {
		// Puts the panel into its hidden resting state. The world count becomes 0 when there is no
		// world data, and SwitchHome then ignores paging.
		_nextWorldId = nextMainWorldId;

		ResetTweens();

		daWorldInfo[] worlds = DataManager.map.getWorlds();
		if( worlds != null ) {
			_maxWorldNum = worlds.Length;
		} else {
			_maxWorldNum = 0;
		}

		_springBook.cachedGameObject.SetActive( false );
		_bookState = BookState.Max;
		_backFade.SetActive( false );
		_homeNo.text = string.Empty;

		// 最初の選択位置を設定
		_selectedWorld = curWorldId;
		// -1 means no previous page has been shown yet.
		_lastSelectedWorld = -1;
		_isWorldOpen = IsWorldActive( _selectedWorld );

		_goBtnSpritePressed = _btnGo.pressedSprite;
		_curMapTexIdx = 0;

		_changeWorld = false;
		_tweenListFlg = new bool[3] { false, false, false };

		_switchState = ListSwitchState.Max;

		_enableFlick = false;
		_flickDelta = Vector2.zero;

		_tweenTab.cachedTransform.localPosition = Vector3.zero;
		_tweenTab.enabled = false;

		// Indexes _nextWorldIcon with the bounds of _tweenDetail, so that array needs at least as
		// many entries.
		for( int i = 0; i < _tweenDetail.Length; i++ ) {
			if( i == (int)DetailType.Main ) {
				_tweenDetail[i].cachedGameObject.SetActive( true );
			} else {
				_tweenDetail[i].cachedGameObject.SetActive( false );
			}
			_nextWorldIcon[i].SetActive( false );
		}

		SetNextIconOnTab( _selectedWorld );

		// Samples frame 0 of the first swipe clip and hides the background, ready for a later
		// Swipe(In).
		Swipe( SwipeState.Out_Left );
	}

	// メインルーチン
	void Update() {
		// While the book is shown, opening the quick info panel dismisses the book and skips the
		// rest of this frame.
		if( _bookState == BookState.Stay ) {
			if( PanelQuickInfo.onShow ) {
				// ちょいクイックインフォ弾き反応しすぎるので…
				Dismiss();
				return;
			}
		}

		// 本棚出没フェーズ
		switch( _swipeState ) {
		// Polls the Animation component and, once the clip has stopped, lets FinishSpringSwipe
		// move to the next swipe state.
		case SwipeState.In:
		case SwipeState.Out:
			// 背景フラッシュ移行
			if( !_swipeAnim.isPlaying ) {
				FinishSpringSwipe();
			}
			break;

		case SwipeState.Stay:
			if( _changeWorld ) {
				// The flag is cleared right after use, so _panelHome.SelectWorld runs once per
				// completed In swipe, and only for a positive id.
				if( _selectedWorld > 0 ) {
					_panelHome.SelectWorld( _selectedWorld );
				}
				_changeWorld = false;
			}
			break;
		}

		// 本棚中身リスト遷移フェーズ
		switch( _switchState ) {
		case ListSwitchState.Wait:
			// 押した直後のちらつき防止
			_switchState = ListSwitchState.SetData;
			break;
		case ListSwitchState.SetData:
			// 押して半周分位のところからモデルを実体物に
			SetSwitchListData();
			_switchState = ListSwitchState.Switch;
			break;
		// Main is hidden here; it was reset to full scale showing the old world. The edge slots
		// then play in the directions stored in _tweenListFlg, starting from the scales
		// SetSwitchListData gave them.
		case ListSwitchState.Switch:
			// 押して一周で元の板状に戻す
			for( int i = 0; i < _tweenListFlg.Length; i++ ) {
				if( i == (int)DetailType.Main ) {
					_tweenDetail[i].cachedGameObject.SetActive( false );
				} else {
					_tweenDetail[i].enabled = true;
					_tweenDetail[i].ResetForward( _tweenListFlg[i] );
					_tweenDetail[i].Play( _tweenListFlg[i] );
				}
			}
			_switchState = ListSwitchState.SwitchWait;
			break;
		}
	}

	public void BringIn( int curWorldId ) {
		// Pending loaders are stopped first because they write into whichever mini-map slot is
		// current when they finish, and this call resets that slot.
		StopCoroutines();

		_selectedWorld = curWorldId;
		_lastSelectedWorld = -1;
		_isWorldOpen = IsWorldActive( _selectedWorld );

		// Tween系の強制初期化
		_tweenTab.GetComponent<Collider>().enabled = false;
		_tweenTab.target = new Vector3( 0.0f, 120.0f, 0.0f );
		_tweenTab.enabled = true;

		_backFade.SetActive( true );

		_nullArrows.SetActive( false );
		for( int i = 0; i < _tweenDetail.Length; i++ ) {
			if( i == (int)DetailType.Main ) {
				_tweenDetail[i].cachedGameObject.SetActive( true );
			} else {
				_tweenDetail[i].cachedGameObject.SetActive( false );
			}
		}

		_springBook.cachedGameObject.SetActive( true );
		// The spring to the origin ends in FinishSpringBook, which fills the Main entry and moves
		// the book to Stay.
		_springBook.target = Vector3.zero;
		_springBook.enabled = true;
		_tweenItems.cachedGameObject.SetActive( true );
		_tweenItems.enabled = true;
		_tweenItems.Play( true );
		_tweenItemsAlpha.enabled = true;
		_tweenItemsAlpha.Play( true );

		SetGoButtnState();
		_homeNo.text = string.Empty;

		_curMapTexIdx = 0;
		SetMiniMapTex();

		// Input handlers that need Stay stay inactive until the spring callback fires.
		_bookState = BookState.In;
	}

	public void Dismiss() {
		// Works only from Stay, so repeated calls and calls during the entry spring are ignored;
		// FinishSpringBook completes the exit.
		if( _bookState != BookState.Stay ) {
			return;
		}
		_bookState = BookState.Out;
		_backFade.SetActive( false );
		_nullArrows.SetActive( false );

		_tweenTab.target = Vector3.zero;
		_tweenTab.enabled = true;
		_springBook.target = _outPos;
		_springBook.enabled = true;
	}

	public bool IsPanelIn() {
		// False while the book is leaving or hidden.
		return _bookState == BookState.In || _bookState == BookState.Stay;
	}
	#endregion

	#region private functions
	// 海域開放状態でGOボタンの色を切り替え
	private void SetGoButtnState() {
		// For a locked world, hover and pressed use the normal sprite so the button gives no press
		// feedback; an open world gets back the sprite saved in Initialize.
		if( !_isWorldOpen ) {
			_btnGo.target.color = Color.gray;
			string normal = _btnGo.normalSprite;
			_btnGo.hoverSprite = normal;
			_btnGo.pressedSprite = normal;
		} else {
			_btnGo.target.color = Color.white;
			_btnGo.hoverSprite = _goBtnSpritePressed;
			_btnGo.pressedSprite = _goBtnSpritePressed;
		}
	}

	// 本棚が見えない位置に移動後リセットしてないTweenを初期化
	private void ResetTweens() {
		// 本棚本体は初期位置に強制移動
		_springBook.cachedTransform.localPosition = _outPos;
		// Snaps the book off-screen and rewinds its tweens so the next BringIn always starts from
		// the same pose.
		_springBook.enabled = false;

		// 本棚中身リセット
		_tweenItems.ResetForward();
		_tweenItems.enabled = false;
		_tweenItemsAlpha.ResetForward();
		_tweenItemsAlpha.enabled = false;

		_tweenDetail[(int)DetailType.Main].ResetForward();
		_tweenDetail[(int)DetailType.Main].enabled = false;

		// The fixed count 2 matches the two mini-map slots that _curMapTexIdx alternates between.
		for( int i = 0; i < 2; i++ ) {
			_miniMapTex[i].enabled = false;
			_tweenMiniMap[i].ResetForward();
			_tweenMiniMap[i].enabled = false;
		}
	}

	// タブについてる小さい海図を制御
	private void SetNextIconOnTab( int curWorldId ) {
		// The tab shows the next-world marker only when a next world exists (id above 0) and it is
		// not the world passed in.
		if( _nextWorldId > 0 && curWorldId != _nextWorldId ) {
			// 次のエリアが特定ナンバーの海域の時限定
			_nullTabNext.SetActive( true );
			_nullTabTxt.SetActive( false );
		} else {
			_nullTabNext.SetActive( false );
			_nullTabTxt.SetActive( true );
		}
	}

	// 各リストについてる小さい海図を制御
	private void SetNextIconOnList( DetailType type, int worldId ) {
		if( worldId == _nextWorldId ) {
			_nextWorldIcon[(int)type].SetActive( true );
		} else {
			_nextWorldIcon[(int)type].SetActive( false );
		}
	}

	// 各リストにバナーと世界情報テキストを設定(初期化フラグON以外は切替時)
	private void SetBookContents( int worldId, DetailType type, bool init ) {
		// バナーテクスチャを先に表示
		string texName = string.Format( "Home_BannerPic_{0:D2}", worldId );
		// The D2 format pads to two digits, so world 7 asks for "Home_BannerPic_07" and world 123
		// for "Home_BannerPic_123".
		int texIdx = GetBannerTexIdx( texName );
		int target = (int)type;
		// On a cache miss the blank banner, loaded once from Resources, is shown at once;
		// LoadBanner replaces it when the bundle texture arrives. The coroutine is started by name
		// so StopCoroutines can stop it.
		if( texIdx < 0 ) {
			if( _dummyBanner == null ) {
				_dummyBanner = Resources.Load( "2D/Texture/Common/banner_Blank" ) as Texture2D;
			}
			_bannerTex[target].mainTexture = _dummyBanner;
			_bannerTex[target].MarkAsChangedLite();

			// 画像のDLとコルーチン起動と
			AssetBundleManager bm = AssetBundleManager.Get();
			bm.LoadRequest( typeof(Texture2D), "Bundle/HomeSelect", texName );
			BannerTexData data;
			data.texName = texName;
			data.type = type;
			StartCoroutine( "LoadBanner", data );
		} else {
			_bannerTex[target].mainTexture = _bannerTexList[texIdx];
			_bannerTex[target].MarkAsChangedLite();
		}

		bool wldActive = IsWorldActive( worldId );
		if( wldActive ) {
			_bannerTex[target].color = Color.white;
		} else {
			_bannerTex[target].color = Color.gray;
		}

		int mainId = (int)DetailType.Main;
		// init is true only from FinishSpringBook. It plays the Main open tween after a 0.2 s
		// delay and sets Open, which blocks paging until TweenListItem returns to Max.
		if( init ) {
			_tweenDetail[mainId].enabled = true;
			_tweenDetail[mainId].ResetForward();
			_tweenDetail[mainId].delay = 0.2f;
			_tweenDetail[mainId].Play( true );

			_switchState = ListSwitchState.Open;
		}

		// 世界名と解説テキストを先に表示
		daWorldInfo info = DataManager.map.getWorldInfo( worldId );
		// A locked world shows placeholder text even when its info exists, matching the gray
		// banner set above.
		if( info != null && wldActive ) {
			_homeName[target].text = info.name;
			_homeNameShadow[target].text = info.name;
			_homeDetail[target].text = info.text;
		} else {
			_homeName[target].text = "？？？";
			_homeNameShadow[target].text = "？？？";
			_homeDetail[target].text = "まだ見ぬ海域";
		}

		SetNextIconOnList( type, worldId );
	}

	// No表示
	private void SetPageNo() {
		// For example, world 3 of 12 shows "3/12".
		int max = _maxWorldNum;

		_homeNo.text = _selectedWorld.ToString() + "/" + max.ToString();
	}

	// 左右のミニマップを切り替え
	private void SetMiniMapTex() {
		// Writes into slot _curMapTexIdx. A cache hit fades in at once; a miss leaves the fade to
		// LoadMiniMap once the texture is available.
		string texName = string.Format( "Home_Minimap_{0:D2}", _selectedWorld );
		int texIdx = GetMiniMapTexIdx( texName );
		if( texIdx < 0 ) {
			AssetBundleManager bm = AssetBundleManager.Get();
			bm.LoadRequest( typeof(Texture2D), "Bundle/HomeSelect", texName );
			StartCoroutine( "LoadMiniMap", texName );
		} else {
			_miniMapTex[_curMapTexIdx].mainTexture = _miniMapTexList[texIdx];
			_miniMapTex[_curMapTexIdx].MarkAsChangedLite();

			PlayMiniMap();
		}
	}

	// 海域が開放されてるかを世界IDで判定
	private bool IsWorldActive( int worldId ) {
		// A world counts as open if any of its areas is enabled. An area that is both enabled and
		// capped must also have an open time of 0 or more that is not later than the server time,
		// and a rank no higher than the player level. With no area data the result is false.
		daAreaInfo[] areas = DataManager.map.getAreas();
		if( areas == null ) {
			return false;
		}

		bool enable = false;
		bool isCapped = false;

		for( int i = 0; i < areas.Length; i++ ) {
			if( areas[i].worldId != worldId ) {
				continue;
			}

			enable = areas[i].enable;
			isCapped = areas[i].isCapped;

			if( areas[i].enable && areas[i].isCapped ) {
				if( areas[i].open < 0 || areas[i].open > DataManager.getServerTime() ) {
					enable = false;
				}
				if( areas[i].rank > DataManager.user.player.lv ) {
					enable = false;
				}
			}

			if( enable ) {
				return true;
			}
		}

		return false;
	}

	// 左右のミニマップ表示をごにょごにょ
	private void PlayMiniMap() {
		_miniMapTex[_curMapTexIdx].enabled = true;
		// The tint follows _isWorldOpen of the selected world, not the world the texture belongs
		// to.
		if( _isWorldOpen ) {
			_miniMapTex[_curMapTexIdx].color = Color.white;
		} else {
			_miniMapTex[_curMapTexIdx].color = Color.gray;
		}

		_tweenMiniMap[_curMapTexIdx].enabled = true;
		_tweenMiniMap[_curMapTexIdx].from = 0f;
		_tweenMiniMap[_curMapTexIdx].to = 1f;
		_tweenMiniMap[_curMapTexIdx].Play( true );
	}

	// ミニマップのキャッシュ参照用
	private int GetMiniMapTexIdx( string name ) {
		// Linear search by Texture2D name; a hit requires the loaded texture's name to equal the
		// requested name. Returns -1 on a miss.
		for( int i = 0; i < _miniMapTexList.Count; i++ ) {
			if( _miniMapTexList[i].name == name ) {
				return i;
			}
		}
		return -1;
	}

	// バナーのキャッシュ参照用
	private int GetBannerTexIdx( string name ) {
		for( int i = 0; i < _bannerTexList.Count; i++ ) {
			if( _bannerTexList[i].name == name ) {
				return i;
			}
		}
		return -1;
	}

	// リストを1ページ送る
	private void SwitchWorldList( int direction ) {
		// Any state other than Max, including Open during the first reveal, rejects the request.
		if( _switchState != ListSwitchState.Max ) {
			// 切り替わり処理中は処理停止
			return;
		}
		StopCoroutines();

		// 表示切り替え中リンゴ
		_lastSelectedWorld = _selectedWorld;

		int maxWorldNum = _maxWorldNum;
		// Wraps in 0-based form. With 5 worlds, moving forward from world 5 gives (4+1)%5=0, which
		// is world 1; moving back from world 1 gives (5+(0-1))%5=4, which is world 5.
		int newWorldId = _selectedWorld - 1;
		DetailType newDetail;
		if( direction > 0 ) {
			newWorldId += 1;
			newWorldId = newWorldId % maxWorldNum;
			newDetail = DetailType.Btm;
		} else {
			newWorldId = ( maxWorldNum + ( newWorldId - 1 ) ) % maxWorldNum;
			newDetail = DetailType.Top;
		}

		// 新しい選択リンゴ
		_selectedWorld = newWorldId + 1;
		_isWorldOpen = IsWorldActive( _selectedWorld );
		SetGoButtnState();

		for( int i = 0; i < _tweenDetail.Length; i++ ) {
			if( i == (int)DetailType.Main ) {
				_tweenDetail[i].cachedGameObject.SetActive( true );
				_tweenDetail[i].enabled = false;

				_tweenDetail[i].cachedTransform.localScale = Vector3.one;
				_tweenListFlg[i] = true;
			} else {
				if( i == (int)newDetail ) {
					_tweenListFlg[i] = true;
				} else {
					_tweenListFlg[i] = false;
				}
			}
		}
		// Main keeps showing the previous world at full scale until the Switch step hides it.
		SetBookContents( _lastSelectedWorld, DetailType.Main, false );

		_switchState = ListSwitchState.Wait;
		SetPageNo();

		// ミニマップ切り替え
		_miniMapTex[_curMapTexIdx].enabled = true;
		// The old slot fades out in reverse while the index toggles between 0 and 1, and the new
		// mini-map goes into the other slot.
		_tweenMiniMap[_curMapTexIdx].Play( false );
		_curMapTexIdx++;
		_curMapTexIdx = _curMapTexIdx % 2;
		SetMiniMapTex();
	}

	// リスト切り替え時の中身入れ替え(板の途中で呼ばれる)
	private void SetSwitchListData() {
		for( int i = 0; i < _tweenListFlg.Length; i++ ) {
			if( i == (int)DetailType.Main ) {
				continue;
			}
			// 一旦板状の各リストは隠されるので表示させて、反転してる板は旧ページの状態で表示。
			// 可視状態に戻った板は現在ページの状態で表示。
			_tweenDetail[i].cachedGameObject.SetActive( true );

			// Moving forward sets the Btm flag, so Btm starts collapsed and shows the new world
			// while Top stays at full size with the previous world.
			if( _tweenListFlg[i] ) {
				_tweenDetail[i].cachedTransform.localScale = _detailClose;
				SetBookContents( _selectedWorld, (DetailType)i, false );
			} else {
				_tweenDetail[i].cachedTransform.localScale = Vector3.one;
				SetBookContents( _lastSelectedWorld, (DetailType)i, false );
			}
		}
	}
	#endregion

	#region ui event
	// リスト入れ替えボタン上下どちらか
	private void SwitchHome( GameObject obj ) {
		// Ignored when there are no worlds. A sender named "ButtonUp" pages back (-1); any other
		// sender pages forward.
		if( _maxWorldNum == 0 ) {
			return;
		}

		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		
		int direction = 1;
		if( obj.name == "ButtonUp" ) {
			direction = -1;
		}

		SwitchWorldList( direction );
	}
		
	// 現在リストが指してるページ位置が変わる際、中央に移動した場合
	private void TweenListItem() {
		// Tween-finished callback for Main that acts only after a forward, opening play: it ends
		// Open, shows the arrows and writes the page number. During exit it does nothing.
		if( _bookState == BookState.Out ) {
			return;
		}

		if( _tweenDetail[(int)DetailType.Main].direction == AnimationOrTween.Direction.Forward ) {
			_switchState = ListSwitchState.Max;

			_nullArrows.SetActive( true );

			_tweenDetail[(int)DetailType.Main].enabled = false;

			SetPageNo();
		}
	}
	// 現在リストが指してるページ位置が変わる際、上に移動した場合
	private void TweenListTop() {
		// When Top finishes opening, the flip is over, so paging is re-enabled and the unused Btm
		// slot is hidden.
		if( _tweenDetail[(int)DetailType.Top].direction == AnimationOrTween.Direction.Forward ) {
			_switchState = ListSwitchState.Max;
			_tweenDetail[(int)DetailType.Btm].cachedGameObject.SetActive( false );
		}
	}
	// 現在リストが指してるページ位置が変わる際、下に移動した場合
	private void TweenListBtm() {
		// Mirror of TweenListTop for a flip that opened Btm.
		if( _tweenDetail[(int)DetailType.Btm].direction == AnimationOrTween.Direction.Forward ) {
			_switchState = ListSwitchState.Max;
			_tweenDetail[(int)DetailType.Top].cachedGameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Ignored for locked worlds, during exit, during a flip, and for a release on the list base
	/// while a flick is armed, so a drag is not taken as a tap.
	/// </summary>
	private void SelectWorld( GameObject obj ) {
		if( !_isWorldOpen ) {
			// 開示情報じゃなかったら何もせず戻る
			return;
		}

		// 左右スワイプの最中も落とす
		if( _bookState == BookState.Out ) {
			return;
		}

		// リスト切り替え途中or途中からのフリックには反応しない
		if( _switchState != ListSwitchState.Max || ( obj.name == "HomeListBase" && _enableFlick ) ) {
			return;
		}

		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		Dismiss();

		// The book closes even when the chosen world is already current; only a different world
		// stores the new id and starts the swipe.
		int curWorldId = SeqMap._currentWorldID;
		if( curWorldId == _selectedWorld ) {
			// 現在海域と同じなら何もしない
			return;
		}
		SeqMap._currentWorldID = _selectedWorld;
		SetNextIconOnTab( _selectedWorld );

		// The actual world change happens later, in Update, once the In clip has finished.
		Swipe( SwipeState.In );
	}

	// あるシーンから海域切り替えシーンへの遷移用背景アニメ
	public void Swipe( SwipeState nextState ) {
		// Out_Left and Stay take effect at once. In and Out start clips that Update polls until
		// they stop.
		switch( nextState ) {
		case SwipeState.Out_Left:
			// 背景を最初の状態を表示しておく
			_swipeAnim.GetClip( _swipeAnimName[0] ).SampleAnimation( _swipeAnim.gameObject, 0.0f );
			_swipeAnim.gameObject.SetActive( false );
			break;
		case SwipeState.In:
			// 背景を出してフラッシュ
			SoundManager.GetBgmPlayer().FadeOut( 0.1f, 0.5f );
			SoundManager.GetSePlayer().PlaySE( "SE_TOP_CHANGE" );
			_swipeAnim.gameObject.SetActive( true );
			_swipeAnim.Play( _swipeAnimName[0] );
			_cloudParticle.Play();
			break;
		case SwipeState.Stay:
			// 背景を表示で止めておく＆雲一旦止まる
			if( !_swipeAnim.gameObject.activeSelf ) {
				_swipeAnim.gameObject.SetActive( true );
				_cloudParticle.Play();
			}
			_swipeAnim.Stop();
			AnimationClip clip = _swipeAnim.GetClip( _swipeAnimName[0] );
			clip.SampleAnimation( _swipeAnim.gameObject, clip.length );
			break;
		case SwipeState.Out:
			// 背景フラッシュユーゴー
			if( _swipeState != SwipeState.Stay ) {
				return;
			}
			_cloudParticle.Stop();
			_swipeAnim.Stop();
			_swipeAnim.Play( _swipeAnimName[1] );
			break;
		}
		_swipeState = nextState;
	}

	// HOMEに戻るボタン
	private void SelectExit() {
		// Goes through Dismiss, so it works only while the book is in Stay.
		Dismiss();
	}
	#endregion

	#region springbook callback
	// 本棚が動き終わったら呼ばれる
	private void FinishSpringBook() {
		// Called when the book spring settles. In fills the Main entry and enters Stay; Out
		// rewinds the tweens, re-enables the tab collider and hides the book. Other states are
		// ignored.
		if( _bookState == BookState.In ) {
			// 本棚登場
			SetBookContents( _selectedWorld, DetailType.Main, true );
			_springBook.enabled = false;
			_bookState = BookState.Stay;

		} else if( _bookState == BookState.Out ) {
			// 本棚退場
			ResetTweens();
			_tweenTab.GetComponent<Collider>().enabled = true;
			_springBook.cachedGameObject.SetActive( false );
			_bookState = BookState.Max;
		}
	}

	// 背景のスワイプが終わったら呼ばれる
	private void FinishSpringSwipe() {
		switch( _swipeState ) {
		// Sets the state directly rather than calling Swipe(Stay), so the background stays on
		// whatever frame the clip ended on.
		case SwipeState.In:
			_swipeState = SwipeState.Stay;
			_changeWorld = true;
			break;
		case SwipeState.Out:
			SoundManager.GetBgmPlayer().FadeIn( 0.2f );
			_swipeAnim.Stop();
			_swipeAnim.gameObject.SetActive( false );
			// Update has no case for Out_Right, so polling stops here.
			_swipeState = SwipeState.Out_Right;
			break;
		}
	}
	#endregion

	#region finger gestures event
	// フリックでリストスイッチ
	private void WorldList_OnFingerDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos ) {
		// A flick is armed only when the book is shown, no flip is running, the arrows are visible
		// (the open tween has finished), and the last UI raycast hit the "HomeListBase" collider.
		if( _bookState != BookState.Stay ) {
			return;
		}
		if( _switchState != ListSwitchState.Max || !_nullArrows.activeSelf ) {
			_enableFlick = false;
			return;
		}

		RaycastHit hit = UICamera.lastHit;
		if( hit.collider != null && hit.collider.name == "HomeListBase" ) {
			_enableFlick = true;
			_flickDelta = Vector2.zero;
		} else {
			_enableFlick = false;
		}
	}

	private void WorldList_OnFingerDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta ) {
		if( !_enableFlick ) {
			return;
		}
		// Motion adds up across move events. For a total of (5, -25), absY 25 exceeds 20 and 5, so
		// direction is -1 and the list pages back; a positive total pages forward.
		_flickDelta += delta;
		float absY = Mathf.Abs( _flickDelta.y );
		float absX = Mathf.Abs( _flickDelta.x );
		if( absY > 20.0f && absY > absX ) {
			int direction = 1;
			if( _flickDelta.y < 0.0f ) {
				direction = -1;
			}
			SwitchWorldList( direction );

			// 操作無効にしてダブルスイッチ防止
			_enableFlick = false;
			_flickDelta += delta;
		}
	}

	private void WorldList_OnFingerDragEnd( int fingerIndex, Vector2 fingerPos ) {
		if( !_enableFlick ) {
			return;
		}
		// Clears the armed state so the next drag starts from zero.
		_enableFlick = false;
		_flickDelta = Vector2.zero;
	}
	#endregion

	#region coroutine
	// コルーチンが残ってたら停止
	private void StopCoroutines() {
		// The string form of StopCoroutine matches the string form used to start both loaders.
		StopCoroutine( "LoadMiniMap" );
		StopCoroutine( "LoadBanner" );
	}

	// ミニマップの切り替え
	private IEnumerator LoadMiniMap( string texName ) {
		AssetBundleManager bundleManager = AssetBundleManager.Get();

		Texture2D tex = null;
		// Polls the bundle manager once per frame and keeps polling until the texture exists.
		while( tex == null ) {
			tex = bundleManager.GetObject( typeof(Texture2D), texName ) as Texture2D;
			yield return null;
		}

		// Writes into the slot current at completion; BringIn and SwitchWorldList stop pending
		// loaders before they change that slot.
		_miniMapTex[_curMapTexIdx].mainTexture = tex;
		_miniMapTex[_curMapTexIdx].MarkAsChangedLite();
		PlayMiniMap();
		yield return null;

		// The texture is cached only after it is displayed, so SetMiniMapTex finds it on later
		// pages.
		_miniMapTexList.Add( tex );
		yield return null;

		yield break;
	}

	// バナーの差し替え
	private IEnumerator LoadBanner( BannerTexData data ) {
		AssetBundleManager bundleManager = AssetBundleManager.Get();

		Texture2D tex = null;
		while( tex == null ) {
			tex = bundleManager.GetObject( typeof(Texture2D), data.texName ) as Texture2D;
			yield return null;
		}

		int target = (int)data.type;
		// The target slot comes from the data passed in when the coroutine started, not from
		// current state.
		_bannerTex[target].mainTexture = tex;
		_bannerTex[target].MarkAsChangedLite();
		yield return null;

		// Cached by name for GetBannerTexIdx on later pages.
		_bannerTexList.Add( tex );
		yield return null;

		yield break;
	}
	#endregion
}
