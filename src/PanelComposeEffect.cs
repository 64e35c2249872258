/*
 * Plays a card-composition effect and then an animated experience gauge. StartEffect shows a card
 * back for each resource card by rarity and starts the mix effect. The caller can poll that effect
 * with IsEffectDone or cut it short with StopEffect. StartResult works out how far the gauge must
 * travel and how many times it fills. Update then moves a small state machine from SetExpGage
 * through UpdateGage and ResetGage to Max. StopResult jumps straight to the final gauge, label and
 * level logo, and IsResultDone reports when the state has reached Max.
 */
using UnityEngine;
using System.Linq;

public class PanelComposeEffect : MonoBehaviour
{
	#region PUBLIC_MEMBERS

	// 合成エフェクトオブジェクト
	public GameObject _nullCardEffect;
	// ベースカードのテクスチャ
	public UITexture _baseCardTex;
	// 素材カードのテクスチャ
	public UITexture[] _resourceCardTex;
	// パーティクルのオブジェクト
	public GameObject _nullParticle;
	// ゲージ成功（Null_SuccessEffect）のオブジェクト
	public GameObject _nullSuccessEffect;
	// LvUP!（Null_Logo_LvUP）のオブジェクト
	public GameObject _nullLvUpEffect;
	// 経験値ゲージ（Null_ExpGage）のオブジェクト
	public GameObject _nullExpGage;
	// 経験値ゲージのスプライト
	public UIFilledSprite _expGage;
	// 経験値 %（UI_ExpRate）のラベル
	public UILabel _expRate;
	#endregion

	#region PRIVATE_MEMBERS

	private CharaLvInfo _resultInfo;
	private CharaLvInfo _preInfo;
	/// <summary>
	/// Gauge fill per second, final fill within the last level, full fills still to run, rate shown
	/// on the label so far, and the total rate the label must reach; all are set by StartResult.
	/// </summary>
	private float _expAddSpeed;
	private float _finalRate;
	private int _gageLoopCnt;
	private float _curRate;
	private float _totalChangedRate;

	private EffectState _state;
	private string _successAnimName;

	private enum EffectState
	{
		CardMix = 0,
		SetExpGage,
		UpdateGage,
		ResetGage,
		Max,
	}
	#endregion

	#region MONOBEHAVIOUR_METHODS
	void Awake()
	{
		_nullCardEffect.SetActive( false );
		_nullParticle.SetActive( false );
		_nullSuccessEffect.SetActive( false );
		_nullExpGage.SetActive( false );

		// Max means idle, so Update does nothing until StartResult sets a gauge state.
		_state = EffectState.Max;
		_resultInfo = null;
		_preInfo = null;
	}
	
	void Update ()
	{
		if ( _state == EffectState.Max )
		{
			return;
		}

		switch ( _state )
		{
		// Waits for the gauge's intro animation to finish before filling, then starts the looping
		// experience sound.
		case EffectState.SetExpGage:
			if ( !_nullExpGage.GetComponent<Animation>().isPlaying )
			{
				_state = EffectState.UpdateGage;
				SoundManager.GetSePlayer().PlaySE( "SE_EXP_UP", 1f, true );
			}
			break;
		case EffectState.UpdateGage:
			float val = _expGage.fillAmount + _expAddSpeed * Time.deltaTime;
			// While full fills remain, the gauge runs to 1 and each fill counts as one level;
			// after the last one, it stops at the final rate instead.
			if ( _gageLoopCnt > 0 )
			{
				if ( val >= 1f )
				{
					val = 1f;
					_gageLoopCnt--;
					// If the last fill lands on the maximum level, the gauge stays full with the
					// Lv MAX logo; otherwise Lv UP shows and the gauge empties for the next pass.
					if ( _gageLoopCnt == 0 && _resultInfo.lv == _resultInfo.maxlv)
					{
						SetLvUpEffect( true );
						_state = EffectState.Max;
						SoundManager.GetSePlayer().Stop( "SE_EXP_UP" );
					}
					else
					{
						SetLvUpEffect( false );
						_state = EffectState.ResetGage;
					}
				}
			}
			else
			{
				if ( val > _finalRate )
				{
					val = _finalRate;
					_state = EffectState.Max;
					SoundManager.GetSePlayer().Stop( "SE_EXP_UP" );
				}
			}
			float preGage = _expGage.fillAmount;
			_expGage.fillAmount = val;
			if ( _state == EffectState.Max )
			{
				// Snapping to the total keeps the label exact when clamping cut off part of the
				// last frame's step.
				_curRate = _totalChangedRate;
			}
			else
			{
				_curRate += ( val - preGage );
			}
			// For example, a total of 1.6 shows as 160 %.
			int exp = (int)Mathf.Floor( _curRate * 100f );
			_expRate.text = exp.ToString() + " %";
			break;
		case EffectState.ResetGage:
			// _curRate is left alone, so the label keeps counting up from where the previous fill
			// ended.
			_expGage.fillAmount = 0f;
			_state = EffectState.UpdateGage;
			break;
		}
	}

	#endregion

	#region PUBLIC_METHODS
	public void SetCardTexture( Texture2D baseCardTex )
	{
		// The texture stays hidden until StartEffect checks that one was given.
		_baseCardTex.enabled = false;
		_baseCardTex.mainTexture = baseCardTex;
	}

	/// <summary>
	/// 　合成エフェクトを開始する
	/// </summary>
	public void StartEffect()
	{
		if ( _baseCardTex.mainTexture != null )
		{
			_baseCardTex.enabled = true;
		}
		else
		{
			_baseCardTex.enabled = false;
		}

		// One cached card back per rarity index, so cards of the same rarity share a single load;
		// the index must lie in 0 to 2.
		Texture2D[] cardTexs = new Texture2D[ 3 ];
		for ( int i = 0; i < 3; i++ )
		{
			cardTexs[ i ] = null;
		}

		int index = 0;
		for ( int i = 0; i < _resourceCardTex.Length; i++ )
		{
			_resourceCardTex[ i ].enabled = false;
			// Slots beyond the resource count stay disabled.
			if ( i >= SeqComposeResult._resourceCharaNum )
			{
				// 素材カードが無い時
				continue;
			}

			index = CardInfo.GetRarityIndex( SeqComposeResult._resourceCharaRarity[ i ] );
			if ( cardTexs[ index ] == null )
			{
				string path = string.Format( "2D/Texture/Card/card_reverse_v00_{0:D2}", index );
				cardTexs[ index ] = Resources.Load( path ) as Texture2D;
			}

			_resourceCardTex[ i ].mainTexture = cardTexs[ index ];
			_resourceCardTex[ i ].enabled = true;
		}

		SoundManager.GetSePlayer().PlaySE( "SE_GOUSEI_01" );
		_nullCardEffect.SetActive( true );
		_nullParticle.SetActive( true );

		_state = EffectState.CardMix;
	}

	/// <summary>
	/// ボタン押下で動画を停止する
	/// </summary>
	public void StopEffect()
	{
		_nullCardEffect.GetComponent<Animation>().Stop();
		// Sampling the clip at its length leaves the effect in its last pose rather than wherever
		// it stopped.
		_nullCardEffect.GetComponent<Animation>().clip.SampleAnimation( _nullCardEffect, _nullCardEffect.GetComponent<Animation>().clip.length );
		SoundManager.GetSePlayer().Stop( "SE_GOUSEI_01" );
	}

	/// <summary>
	/// 　合成エフェクトが終了しているかを返す
	/// </summary>
	public bool IsEffectDone()
	{
		return !( _nullCardEffect.GetComponent<Animation>().isPlaying );
	}

	/// <summary>
	/// 　経験値ゲージ増加を開始する
	/// </summary>
	public void StartResult( CharaLvInfo before, CharaLvInfo after )
	{
		_preInfo = before;
		_resultInfo = after;

		_expGage.fillAmount = before.expRate;
		_finalRate = after.expRate;
		_curRate = 0f;

		// ゲージのループ回数
		int lvDif = after.lv - before.lv;
		// Example: before at level 3 with rate 0.6, after at level 5 with rate 0.2, gives loopRate
		// 2.2, total 1.6, speed 0.64 per second and two full fills: 0.6 to 1, 0 to 1, then 0 to
		// 0.2.
		float loopRate = lvDif + _finalRate;
		_totalChangedRate = loopRate - before.expRate;

		// ゲージの増加速度を計算
		_expAddSpeed = _totalChangedRate / 2.5f;
		// The speed aims for about 2.5 seconds overall but is capped at 2 fills per second.
		if ( _expAddSpeed > 2f )
		{
			// 上限は 2f
			_expAddSpeed = 2f;
		}

		_gageLoopCnt = (int)loopRate;
		// A zero or negative change skips the animation and leaves the state at Max.
		if ( _expAddSpeed > 0f )
		{
			if ( DataManager.user.player.composeInfo.successMode > 0 )
			{
				_successAnimName = "CardMix_Success02";
			}
			else
			{
				_successAnimName = "CardMix_Success01";
			}

			_nullSuccessEffect.SetActive( true );
			_nullSuccessEffect.GetComponent<Animation>().Play( _successAnimName );
			_nullExpGage.SetActive( true );
			_nullExpGage.GetComponent<Animation>().Play();

			_state = EffectState.SetExpGage;
		}
		else
		{
			_state = EffectState.Max;
		}
	}

	/// <summary>
	/// ボタン押下で動画を停止する
	/// </summary>
	public void StopResult()
	{
		SoundManager.GetSePlayer().StopAll();
		_nullSuccessEffect.GetComponent<Animation>().Stop();
		AnimationClip clip = _nullSuccessEffect.GetComponent<Animation>().GetClip( _successAnimName );
		clip.SampleAnimation( _nullSuccessEffect, clip.length );
		_nullExpGage.GetComponent<Animation>().Stop();
		clip = _nullExpGage.GetComponent<Animation>().clip;
		clip.SampleAnimation( _nullExpGage, clip.length );

		int exp = (int)Mathf.Floor( _totalChangedRate * 100f );
		_expRate.text = exp.ToString() + " %";

		// A remaining fill count means Update had not reached its last fill, so the matching level
		// logo is spawned here.
		if ( _resultInfo.lv == _resultInfo.maxlv )
		{
			if ( _gageLoopCnt > 0 )
			{
				SetLvUpEffect( true );
			}
			_expGage.fillAmount = 1f;
		}
		else
		{
			if ( _gageLoopCnt > 0 && _resultInfo.lv > _preInfo.lv )
			{
				SetLvUpEffect( false );
			}
			_expGage.fillAmount = _finalRate;
		}
		_state = EffectState.Max;
	}

	/// <summary>
	/// 　合成エフェクトが終了しているかを返す
	/// </summary>
	public bool IsResultDone()
	{
		return ( _state == EffectState.Max );
	}
	#endregion

	#region PROTECTED_METHODS
	/// <summary>
	/// レベルアップエフェクトを設定する
	/// </summary>
	private void SetLvUpEffect( bool isLvMax )
	{
		// レベルアップエフェクトのオブジェクトを作る
		GameObject objEffect = NGUITools.AddChild( _nullLvUpEffect, (GameObject)Resources.Load( "2D/Prefab/Compose/Null_Logo_LvUP" ) );
		// Only the first sprite found is renamed, and the instance destroys itself after its
		// animation clip's length.
		UISprite[] spriteArray = objEffect.GetComponentsInChildren<UISprite>();

		string labelName;
		if ( isLvMax )
		{
			labelName = "CardMix_gui_LvMAX";
		}
		else
		{
			labelName = "CardMix_gui_LvUP";
		}
		spriteArray[ 0 ].spriteName = labelName;
		spriteArray[ 0 ].MakePixelPerfect();

		GameObject.Destroy( objEffect, objEffect.GetComponent<Animation>().clip.length );
	}
	#endregion

}
