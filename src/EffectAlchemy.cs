using UnityEngine;

/// <summary>
/// 錬金演出
/// </summary>
public class EffectAlchemy : MonoBehaviour
{
	/// <summary>
	/// 演出パターン
	/// </summary>
	public enum EffectPattern
	{
		None = 0,
		Pattern_01,
		Pattern_02,
		Pattern_03,
		Pattern_04,
		Pattern_05,
		Pattern_06,
		Pattern_07,
		Pattern_08,
		Pattern_09,
		Pattern_10,
		Pattern_11,
		Pattern_12,
		Pattern_13,
		Pattern_14,
		Pattern_15,
		Pattern_16,
		
		PatternMax,
	}

	/// <summary>
	/// 2択演出タイプ
	/// </summary>
	enum Effect2Type
	{
		Normal,
		Special,
	}

	/// <summary>
	/// 3択演出タイプ
	/// </summary>
	enum Effect3Type
	{
		Normal,
		Special_A,
		Special_B,
	}

	/// <summary>
	/// ステート
	/// </summary>
	enum State
	{
		Wait,
		Playing,
		Finish,
		End,
	}

	#region 演出用ゲームオブジェクト

	public GameObject	_cameraAll			= null;
	public GameObject	_hammer				= null;
	public GameObject _normalHammer		= null;
	public GameObject _specialHammer		= null;
	public GameObject _normalAnvil		= null;
	public GameObject _specialAnvil		= null;
	public GameObject _starParticle		= null;
	public GameObject _normalHammerEffect	= null;
	public GameObject _specialHammerEffect= null;
	public GameObject _normalSparkEffect	= null;
	public GameObject _specialSparkEffect	= null;
	public GameObject _normalBackground	= null;
	public GameObject _specialBackground	= null;
	public GameObject _rainbowEffect		= null;
	public GameObject _fireworkEffect		= null;

	#endregion




	private State _state = State.Wait;

	private Animation _thisAnim		= null;

	private Animation _cameraAnim	= null;

	private Animation _hammerAnim	= null;

	private Effect2Type _specialPattern = Effect2Type.Normal;

	private Effect3Type _sparkPattern	= Effect3Type.Normal;

	private float _timer = 0.0f;

	private string _playCameraName = string.Empty;




	void Awake()
	{
		_state = State.Wait;
	}

	void OnEnable()
	{
		// Subscribed only while enabled, so a disabled object never reacts to taps and no handler
		// stays attached after it is destroyed.
		FingerGestures.OnFingerTap += OnFingerTap_EffectAlchemy;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerTap -= OnFingerTap_EffectAlchemy;
	}

	void Update()
	{
		switch( _state )
		{
		case State.Wait:	break;
		case State.Playing:
			_timer += Time.deltaTime;
			if( _thisAnim != null && _cameraAnim != null && _hammerAnim != null )
			{
				// Playback counts as done only once all three animations have stopped; one that
				// loops or never plays keeps the state in Playing until a tap ends it.
				if( ! _thisAnim.isPlaying && ! _cameraAnim.isPlaying && ! _hammerAnim.isPlaying )
				{
					_state = State.Finish;
				}
			}
			break;
		case State.Finish:
			// Stops every sound effect on the shared player, including any not started by this
			// effect, then stops all animations so a tap skip halts them.
			SoundManager.GetSePlayer().StopAll();
			_thisAnim.Stop();
			_cameraAnim.Stop();
			_hammerAnim.Stop();
			// End is terminal; only another Play call leaves it, and IsFinish reports true only
			// here, one frame after Finish.
			_state = State.End;
			break;
		case State.End:		break;
		}
	}




	/// <summary>
	/// Starts the effect for pattern index intPattern. An index outside 0 to 16 becomes None, and
	/// so does 0 itself: no SetPoint runs, objects keep their last active state, and the camera
	/// clip name stays as it was (empty on the first call).
	/// </summary>
	public void Play( int intPattern )
	{
		EffectPattern pattern = EffectPattern.None;
		// PatternMax is 17, so only 1 to 16 pick a variant, e.g. 5 gives Pattern_05: special
		// background, normal hammer, special rainbow, firework spark.
		if( 0 <= intPattern && intPattern < (int)EffectPattern.PatternMax )
		{
			pattern = (EffectPattern)intPattern;
		}

		// The 16 cases are every mix of A, B and C (special or normal) with D in Special_B,
		// Special_A or Normal, though not every mix appears; A leads, then B, then C, so each half
		// of the list shares its A value.
		switch( pattern )
		{
		case EffectPattern.Pattern_01:

			SetPointA( Effect2Type.Special );
			SetPointB( Effect2Type.Special );
			SetPointC( Effect2Type.Special );
			SetPointD( Effect3Type.Special_B );
			break;
		case EffectPattern.Pattern_02:

			SetPointA( Effect2Type.Special );
			SetPointB( Effect2Type.Special );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Special_B );
			break;
		case EffectPattern.Pattern_03:

			SetPointA( Effect2Type.Special );
			SetPointB( Effect2Type.Special );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Special_A );
			break;
		case EffectPattern.Pattern_04:

			SetPointA( Effect2Type.Special );
			SetPointB( Effect2Type.Special );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Normal );
			break;
		case EffectPattern.Pattern_05:

			SetPointA( Effect2Type.Special );
			SetPointB( Effect2Type.Normal );
			SetPointC( Effect2Type.Special );
			SetPointD( Effect3Type.Special_B );
			break;
		case EffectPattern.Pattern_06:

			SetPointA( Effect2Type.Special );
			SetPointB( Effect2Type.Normal );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Special_B );
			break;
		case EffectPattern.Pattern_07:

			SetPointA( Effect2Type.Special );
			SetPointB( Effect2Type.Normal );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Special_A );
			break;
		case EffectPattern.Pattern_08:

			SetPointA( Effect2Type.Special );
			SetPointB( Effect2Type.Normal );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Normal );
			break;
		case EffectPattern.Pattern_09:

			SetPointA( Effect2Type.Normal );
			SetPointB( Effect2Type.Special );
			SetPointC( Effect2Type.Special );
			SetPointD( Effect3Type.Special_B );
			break;
		case EffectPattern.Pattern_10:

			SetPointA( Effect2Type.Normal );
			SetPointB( Effect2Type.Special );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Special_B );
			break;
		case EffectPattern.Pattern_11:

			SetPointA( Effect2Type.Normal );
			SetPointB( Effect2Type.Special );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Special_A );
			break;
		case EffectPattern.Pattern_12:

			SetPointA( Effect2Type.Normal );
			SetPointB( Effect2Type.Special );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Normal );
			break;
		case EffectPattern.Pattern_13:

			SetPointA( Effect2Type.Normal );
			SetPointB( Effect2Type.Normal );
			SetPointC( Effect2Type.Special );
			SetPointD( Effect3Type.Special_B );
			break;
		case EffectPattern.Pattern_14:

			SetPointA( Effect2Type.Normal );
			SetPointB( Effect2Type.Normal );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Special_B );
			break;
		case EffectPattern.Pattern_15:

			SetPointA( Effect2Type.Normal );
			SetPointB( Effect2Type.Normal );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Special_A );
			break;
		case EffectPattern.Pattern_16:

			SetPointA( Effect2Type.Normal );
			SetPointB( Effect2Type.Normal );
			SetPointC( Effect2Type.Normal );
			SetPointD( Effect3Type.Normal );
			break;
		}

		// Components are fetched here, so Update only reaches Finish after Play has run; until
		// then the null check keeps the state in Playing.
		_thisAnim	= this.GetComponent<Animation>();
		_cameraAnim	= _cameraAll.GetComponent<Animation>();
		_hammerAnim	= _hammer.GetComponent<Animation>();
		_thisAnim.Play();
		// _playCameraName is set by SetSparkEffect through SetPointD, so the pattern switch must
		// run before this call.
		_cameraAnim.Play( _playCameraName );
		_hammerAnim.Play();

		_timer = 0.0f;

		_state = State.Playing;
	}

	/// <summary>
	/// Stays false in Wait, Playing and Finish, so callers polling this see the cleanup in Update
	/// finish before it turns true.
	/// </summary>
	public bool IsFinish()
	{
		return _state == State.End;
	}




	/// <summary>
	/// 背景・パーティクル
	/// </summary>
	private void SetPointA( Effect2Type type )
	{
		SetBackground( type );
		SetParticle( type );
	}

	/// <summary>
	/// 金床・ハンマー・ハンマーエフェクト
	/// </summary>
	private void SetPointB( Effect2Type type )
	{
		SetHammerAnvil( type );
		SetHammerEffect( type );
	}

	/// <summary>
	/// レインボーエフェクト
	/// </summary>
	private void SetPointC( Effect2Type type )
	{
		SetRainbowRingEffect( type );
	}

	/// <summary>
	/// 火花エフェクト
	/// </summary>
	private void SetPointD( Effect3Type type )
	{
		SetSparkEffect( type );
	}

	/// <summary>
	/// 背景を裏に差し替える
	/// </summary>
	private void SetBackground( Effect2Type type )
	{
		bool is_special = type == Effect2Type.Special ? true : false;

		_specialBackground.SetActive( is_special );
		_normalBackground. SetActive( !is_special );
	}

	/// <summary>
	/// 金床・ハンマーを裏に差し替える
	/// </summary>
	private void SetHammerAnvil( Effect2Type type )
	{
		bool is_special = type == Effect2Type.Special ? true : false;

		_specialHammer.SetActive( is_special );
		_specialAnvil.SetActive( is_special );
		_normalHammer.SetActive( !is_special );
		_normalAnvil.SetActive( !is_special );
	}

	/// <summary>
	/// パーティクルを裏に差し替える
	/// </summary>
	private void SetParticle( Effect2Type type )
	{
		bool is_special = type == Effect2Type.Special ? true : false;

		_starParticle.SetActive( is_special );
	}

	/// <summary>
	/// ハンマーエフェクトを裏に差し替える
	/// </summary>
	private void SetHammerEffect( Effect2Type type )
	{
		bool is_special = type == Effect2Type.Special ? true : false;

		_specialHammerEffect.SetActive( is_special );
		_normalHammerEffect. SetActive( !is_special );
	}

	/// <summary>
	/// レインボーエフェクトを裏に差し替える
	/// </summary>
	private void SetRainbowRingEffect( Effect2Type type )
	{
		// Stored for EventPlaySE_Rainbow, which plays its sound only for the special rainbow.
		_specialPattern = type;

		bool is_special = type == Effect2Type.Special ? true : false;

		_rainbowEffect.SetActive( is_special );
	}

	/// <summary>
	/// 火花エフェクトを裏に差し替える
	/// </summary>
	private void SetSparkEffect( Effect3Type type )
	{
		// The normal spark always shows; Special_A adds the special spark, Special_B adds both it
		// and the firework.
		_normalSparkEffect. SetActive( true );
		_specialSparkEffect.SetActive( type == Effect3Type.Special_A || type == Effect3Type.Special_B );
		_fireworkEffect.	SetActive( type == Effect3Type.Special_B );

		// Stored so EventPlaySE_Spark picks the louder hit sound for either special type.
		_sparkPattern = type;

		// Both special types share the luck camera clip, so Special_A and Special_B differ only by
		// the firework.
		_playCameraName = type == Effect3Type.Special_A || type == Effect3Type.Special_B ? "luck_camera" : "normal_camera";
	}




	/// <summary>
	/// The EventPlaySE methods have no callers here; they are meant as animation event targets, so
	/// renaming them breaks the events that name them.
	/// </summary>
	private void EventPlaySE_Start()		{ SoundManager.GetSePlayer().PlaySE( "SE_HAMMER_BG" );				}

	private void EventPlaySE_Hammer()		{ SoundManager.GetSePlayer().PlaySE( "SE_HAMMER_FLASH_01" );		}

	private void EventPlaySE_Rainbow()
	{
		if( _specialPattern == Effect2Type.Special )
		{
			SoundManager.GetSePlayer().PlaySE( "SE_HAMMER_FLASH_02" );			}
	}

	private void EventPlaySE_Spark()
	{
		string se_name = "SE_HAMMER_HIT_01";
		if( _sparkPattern == Effect3Type.Special_A || _sparkPattern == Effect3Type.Special_B )
		{
			se_name = "SE_HAMMER_HIT_02";
		}
		SoundManager.GetSePlayer().PlaySE( se_name );
	}




	/// <summary>
	/// 画面をタップした場合、再生開始から1.5秒経過していれば演出を終了する
	/// </summary>
	private void OnFingerTap_EffectAlchemy( int fingerIndex, Vector2 fingerPos )
	{
		// Taps are ignored for the first 1.5 seconds of play time so the opening hits cannot be
		// skipped by accident; the timer only grows while Playing.
		if( _state == State.Playing && _timer >= 1.5f )
		{
			_state = State.Finish;
		}
	}
}
