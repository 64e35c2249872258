/*
 * Drives the top information bar: stamina (AP) text, two gauges and the time to the next point,
 * player name and level gauge, the mission status icon, and the present counter. Update refreshes
 * only the present badge; the other parts change when their Update methods are called. Each
 * refresh compares against cached values that start at int.MinValue, so the first call always
 * writes the labels, and SetActive resets the present cache to force a redraw.
 */
using UnityEngine;

//UI上部のクエスト情報欄
public class PanelGameInfo : MonoBehaviour {
	public GameObject _nullItems = null;

	// 右上
	public GameObject _btnMission = null;
	public UISprite _missionIcon = null;
	public GameObject _missionIconEffect = null;

	public GameObject _btnName = null;
	public UILabel _playerName = null;
	public UILabel _playerLv = null;
	public UIFilledSprite _lvGage = null;

	// 左上
	public GameObject _nullApTime = null;
	public UILabel _apTime = null;
	
	public UILabel _apVal = null;
	public UILabel _apValShadow = null;
	public UIFilledSprite _apGage1 = null;
	public UIFilledSprite _apGage2 = null;

	//プレゼントアイコン
	public UIButton _presentIcon = null;
	public GameObject _presentAnim;
	public UILabel _presentNum = null;
	public GameObject _presentNumIcon = null;

	private int _dispPresentNum = int.MinValue;

	//------------------------------------------
	//private
	//------------------------------------------
	private int _disp_apNow = int.MinValue;
	private int _disp_apMax = int.MinValue;
	/// <summary>
	/// Last recovery-seconds value shown; the timer label is rebuilt only when it changes.
	/// </summary>
	private int _disp_toFill = int.MinValue;

	private readonly string _iconFlag = "mission_status_icon01a";
	private readonly string _iconClown = "mission_status_icon02a";
	private readonly string _iconStar = "mission_status_icon03";

	//====================================================================
	//mono
	//====================================================================
	private void Update()
	{
		UpdatePresentNum();
	}

	//====================================================================
	//public
	//====================================================================
	/// <summary>
	/// アクティブ設定
	/// </summary>
	/// <param name="active"></param>
	public void SetActive( bool active )
	{
		// Resetting the cache makes the next Update redraw the present badge.
		_nullItems.SetActive(active);
		_dispPresentNum = int.MinValue;
	}

	/// <summary>
	/// マップ影響のない情報パネルのみ表示させる
	/// </summary>
	public void ShowInfoPanelOnly()
	{
		_nullItems.SetActive(true);
		// A disabled name collider also acts as the flag that stops UpdatePresentNum from showing
		// the present icon again.
		_btnName.GetComponent<Collider>().enabled = false;
		_btnMission.SetActive(false);
		_presentIcon.cachedGameObject.SetActive(false);
		_missionIconEffect.SetActive(false);
	}
	/// <summary>
	/// AP状態表示更新
	/// </summary>
	public void UpdateMapDispStatus(int stamina=-1)
	{
		// A stamina argument is used only when above zero; otherwise the current value comes from
		// the player data.
		int nowValue = (stamina>0?stamina:DataManager.user.player.staminaNow);
		int maxValue = DataManager.user.player.staminaMax;

		//AP値が変わったら表示更新
		if( _disp_apNow != nowValue || _disp_apMax != maxValue )
		{
			// Gauge 1 shows up to the maximum and gauge 2 the excess beyond it, both clamped to
			// 0..1: 150/100 fills gauge 1 and half of gauge 2, while 50/100 fills half of gauge 1
			// and none of gauge 2.
			float rate = (float)nowValue / (float)maxValue;
			float over = ((float)nowValue / (float)maxValue) - 1;
			_apVal.text = nowValue + "/" + maxValue;
			_apValShadow.text = nowValue + "/" + maxValue;
			_apGage1.fillAmount = Mathf.Max(0f,Mathf.Min(1f,rate));
			_apGage2.fillAmount = Mathf.Max(0f,Mathf.Min(1f,over));
			
			_disp_apNow = nowValue;
			_disp_apMax = maxValue;
		}
		//MAXの場合はアクティブを落とす
		if ( nowValue >= maxValue )
		{
			// The countdown is hidden at or above the maximum.
			if(_nullApTime.activeSelf)
			{
				_nullApTime.SetActive( false );
			}
		}
		else
		{
			//どっちかちゅうとここだけだ
			if(!_nullApTime.activeSelf)
			{
				_nullApTime.SetActive( true );
			}

			int recoverySec = DataManager.user.player.staminaFillTime;
			if ( _disp_toFill != recoverySec )
			{
				_disp_toFill = recoverySec;

				// The remainder is the seconds to the next single point, and a zero remainder
				// means a full interval. With stamina_recover 180, 400 seconds shows " 0:40" and
				// 360 shows " 3:00".
				int span = recoverySec % DataManager.config.stamina_recover;
				if( span == 0 )
				{
					span = DataManager.config.stamina_recover;
				}
				int min = span / 60;
				int sec = span % 60;
				
				_apTime.text = string.Format( "{0,2}:{1:D2}", min, sec );
			}
		}

	}

	/// <summary>
	/// ミッションステータス更新
	/// </summary>
	public void UpdateMissionStatus()
	{
		//アイコン描画
		_missionIconEffect.SetActive(false);
		//クリア済みがあったら表示(クリア報酬未受取)
		bool isAllCleared = DataManager.missionlist.CompleteAllMission() ;
		// Shows the star when every mission is complete, otherwise the _iconClown sprite with its
		// effect when any mission is cleared, and otherwise the flag; the effect is turned off
		// first so only that middle case shows it.
		if(isAllCleared)
		{
			_missionIcon.spriteName = _iconStar;
		}
		else
		{
			//取得可能なミッションが一つでもあったら
			bool isClear = DataManager.missionlist.IsExistClearedMission();
			if(isClear)
			{
				_missionIcon.spriteName = _iconClown;
				_missionIconEffect.SetActive(true);
			}
			else
			{
				_missionIcon.spriteName = _iconFlag;
			}
		}
		// Resizes the sprite to its image size, since the three icons may differ.
		_missionIcon.MakePixelPerfect();
	}

	/// <summary>
	/// プレヤー情報の表示更新
	/// </summary>
	public void UpdatePlayerInfo()
	{
		if( DataManager.user != null && DataManager.user.player != null )
		{
			//プレーヤー名
			string disp = DataManager.user.player.name;
			_playerName.text = disp;
			//レベル
			int lv = DataManager.user.player.lv;
			_playerLv.text = lv.ToString();
			//レベルゲージ
			float rate = (float)DataManager.user.player.disp_exp / (float)DataManager.user.player.next_exp;
			// The level gauge is disp_exp / next_exp, so 30 of 120 gives 0.25; the value is not
			// clamped.
			_lvGage.fillAmount = rate;
		}
	}

	/// <summary>
	/// プレゼントの数の表示更新
	/// </summary>
	void UpdatePresentNum()
	{
		//非表示フラグが立っている時以外は、無条件で表示する
		if (_presentIcon.cachedGameObject.activeSelf == false &&
			_btnName.GetComponent<Collider>().enabled == true)
		{
			// Shows the present icon again each frame unless ShowInfoPanelOnly has disabled the
			// name collider.
			_presentIcon.cachedGameObject.SetActive(true);
		}

		int newPresentNum = DataManager.user.player.presentCnt;
		if (_dispPresentNum != newPresentNum)
		{
			if (newPresentNum > 0)
			{
				// The animation is only started while its object is active in the hierarchy.
				if (_presentAnim.activeInHierarchy == true)
				{
					//常に回しておく
					if ( _presentAnim.GetComponent<Animation>().isPlaying == false )
					{
						_presentAnim.GetComponent<Animation>().Play();
					}
				}

				_presentIcon.isEnabled = true;
				_presentNumIcon.SetActive(true);
				_presentNum.text = newPresentNum.ToString();
				Vector3 p = _presentNum.cachedTransform.localScale;
				// Counts of 100 or more use scale 15 instead of 20 so three digits fit.
				if (newPresentNum < 100)
				{
					p.x = p.y = 20;
				}
				else
				{
					//文字数が多い場合は表示を小さく
					p.x = p.y = 15;
				}
				_presentNum.cachedTransform.localScale = p;
			}
			else
			{
				if (_presentAnim.activeInHierarchy == true)
				{
					if (_presentNumIcon.activeSelf == true)
					{
						// Stopping and sampling frame 0 returns the icon to its rest pose; the
						// badge is hidden only while the animation object is active in the
						// hierarchy.
						_presentAnim.GetComponent<Animation>().Stop();
						_presentAnim.GetComponent<Animation>().clip.SampleAnimation( _presentAnim, 0 );
					}
					_presentNumIcon.SetActive(false);
				}
			}

			_dispPresentNum = newPresentNum;
		}
	}

	/// <summary>
	/// プレゼントアイコンをゲットする
	/// </summary>
	public GameObject GetPresentIcon()
	{
		return _presentIcon.cachedGameObject;
	}

	/// <summary>
	/// プレゼント選択
	/// </summary>
	private void SelectPresent()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

		// Clears any present filter before switching to the Present sequence.
		SeqPresent.ClearFilterList();
		SequenceManager.ChangeSequence( "Present" );
	}

}
