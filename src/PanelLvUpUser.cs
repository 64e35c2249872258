/*
 * Shows the player rank-up result. SetLevelUpInfo writes the rank change, lists any rise in party
 * cost, max AP and max friends, always ends with the AP-recovered line, and spawns the level-up
 * effect. The same tap-lockout and jingle timers as the character panel apply. After the lockout,
 * a tap either opens a one-time tutorial description (Info state, finished by its callback) or
 * finishes at once. The caller polls IsDone for the Finish state.
 */
using UnityEngine;


public class PanelLvUpUser : MonoBehaviour
{
	private enum eState {
		Display = 0,
		Info,
		Finish,
	}
	private eState _state;
	
	private float _jingleTime;
	private float _touchTime;
	private float _touchTimeMax = 1.0f;
	
	public UILabel _textLevel;
	public UILabel _textCenter;
	public GameObject _nullEffectPos;
	
	void Awake()
	{
		_state = eState.Display;
		_touchTime = _touchTimeMax;
	}
	
	void OnEnable()
	{
        FingerGestures.OnFingerTap += new FingerGestures.FingerTapEventHandler( PanelLevelUp_OnFingerTap );
	}
	
	void OnDisable()
	{
        FingerGestures.OnFingerTap -= new FingerGestures.FingerTapEventHandler( PanelLevelUp_OnFingerTap );
	}
	
	// Use this for initialization
	void Start () 
	{
		// The BGM fade-in waits a fixed 4 seconds whatever value PlaySE returns.
		_jingleTime = SoundManager.GetSePlayer().PlaySE( "JINGLE_PLAYER_LEVEL_UP" );
		_jingleTime = 4.0f;
		
		SoundManager.GetBgmPlayer().FadeOut( 0.3f, 0.00f );
	}
	
	// Update is called once per frame
	void Update ()
	{		
		if ( _jingleTime > 0.0f )
		{
			_jingleTime -= Time.deltaTime;
			if ( _jingleTime <= 0.0f )
			{				
				SoundManager.GetBgmPlayer().FadeIn( 0.5f );
			}
		}
		
		if ( _touchTime > 0.0f )
		{
			_touchTime -= Time.deltaTime;
			if ( _touchTime <= 0.0f )
			{			
				SequenceManager.ShowTouchPlease( true );
			}
		}
	}
	
	private void PanelLevelUp_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		// Taps are dropped until the 1-second lockout has run out.
		if ( _touchTime > 0.0f )
		{
			return;
		}
		
		switch ( _state )
		{
		// Only Display reacts to taps; Info waits for the description callback.
		case eState.Display:
			if ( !DataManager.user.player.CheckClientFlag( AppCoreConst.USER_FLAGS.READ_USER_LVUP ) )
			{
				SetFirstUserLevelUpInfo();
				_state = eState.Info;
			}
			else
			{
				Finish();
				_state = eState.Finish;
			}
			break;
		}
	}
	
	private void Finish()
	{	
		if ( _jingleTime > 0.0f )
		{
			SoundManager.GetBgmPlayer().FadeIn( 0.5f );
		}
		SequenceManager.ShowTouchPlease( false );		
	}
	
	private void SetFirstUserLevelUpInfo()
	{
		FirstDesc.ShowFirstDesc
		(
			() => 
			{
				// Unity's == reports a destroyed panel as null, so the callback does nothing once
				// the panel is gone.
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if ( this == null ) { return; }
				
				Finish();
				_state = eState.Finish;
			},
			eFirstDescID.USER_LVUP,
			transform.parent.gameObject
		, false);
	}
	
	public bool IsDone()
	{
		return _state == eState.Finish;
	}
	
	public void SetLevelUpInfo( daBattleEarning earning )
	{
		// For example, going from rank 5 to 6 gives "Rank 5 → 6" with the 6 in green.
		_textLevel.text = "Rank " + earning.prevLv + " → " + NGUIFontColorTag.green + earning.nowLv + "[-]";
		
		string text = string.Empty;
		// Each difference gets a line only when it is positive; zero or negative changes are left
		// out.
		int diffCost = earning.nowCost - earning.prevCost;
		int diffStamina = earning.nowStamina - earning.prevStamina;
		int diffFriendMax = earning.nowFriendMax - earning.prevFriendMax;
		
		if ( diffCost > 0 )
		{
			text += "パーティコストが" + NGUIFontColorTag.green + diffCost + "[-]上がった！\n";
		}
		if ( diffStamina > 0 )
		{
			text += "最大APが" + NGUIFontColorTag.green + diffStamina + "[-]上がった！\n";
		}
		if ( diffFriendMax > 0 )
		{
			text += "最大フレンド数が" + NGUIFontColorTag.green + diffFriendMax + "[-]上がった！\n";
		}
		text += "APが" + NGUIFontColorTag.green + "全回復[-]した！";
		
		_textCenter.text = text;
		
		// レベルアップ演出
		NGUITools.AddChild( _nullEffectPos, Resources.Load( "2D/Prefab/Common/Panel_LvUpEffect" ) as GameObject );
				
		// Restarts the lockout so a tap right after the data is set is ignored.
		_touchTime = _touchTimeMax;
		SequenceManager.ShowTouchPlease( false );
	}
}
