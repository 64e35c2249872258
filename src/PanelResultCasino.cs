/*
 * Displays the casino clear time and picks which roulette tier (gold, silver or bronze) the player
 * earned. SetResult compares the play time against the reward thresholds, formats the time, and
 * sets the tier's text, icons, effect, animation and sound, and it flags a new record. Taps
 * fast-forward the running animations. After two seconds of scene time, a tap made while the tier
 * animation has already stopped sets the done flag that IsDone reports.
 */
using UnityEngine;

public class PanelResultCasino : MonoBehaviour
{
	public UILabel _timeText;
	public UILabel _labelText;
	public UISprite _rankSprite;
	public UISprite _rankSpriteEff;
	public UISprite _rouletteSpriteA;

	public GameObject _rouletteEffectGold;
	public GameObject _rouletteEffectSilver;
	public Animation _animNode;
	public Animation _animNodeResult;
	public GameObject _newrecText;
	public GameObject _newrecEffect;
	public GameObject _touchScreen;

	enum RouletteType
	{
		kGold,
		kSilver,
		kBronze,
	};

	private bool _bDone;
	private int _playTime;
	RouletteType _RouletteType;

	float _sceneTimer;

	void OnEnable()
	{
		FingerGestures.OnFingerTap += OnFingerTap;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerTap -= OnFingerTap;
	}

	public void Awake()
	{
		_bDone = false;
	}

	internal void SetResult(CasinoRewardData reward, int playTime, int bestTime)
	{
		_touchScreen.SetActive(false);

		_playTime = playTime;

		// Bronze is the fallback, and it also applies when no reward data is given.
		_RouletteType = RouletteType.kBronze;
		if (reward != null)
		{
			// A lower time is better: with gold_time 3000 and silver_time 5000, a time of 4000
			// gets silver. The tier uses the time before it is clamped.
			if (reward.gold_time >= playTime)
			{
				_RouletteType = RouletteType.kGold;
			}
			else if (reward.silver_time >= playTime)
			{
				_RouletteType = RouletteType.kSilver;
			}
			else
			{
				_RouletteType = RouletteType.kBronze;
			}
		}

		// The clamp affects only the displayed time and the record check.
		if(_playTime > 99999) {
			_playTime = 99999;
		} else if(_playTime < 0) {
			_playTime = 0;
		}

		_newrecText.SetActive(false);
		_newrecEffect.SetActive(false);

		bool isBestScore = false;
		// A bestTime of 0 is treated as no previous record, so no new-record badge appears.
		if(bestTime != 0 && _playTime < bestTime) { isBestScore = true; }

		// Time is kept in hundredths of a second: 12345 shows as 123.45.
		int beforeDot = _playTime / 100;
		int underDot = _playTime % 100;
		_timeText.text = string.Format("クリアタイム：{0}.{1:D2}", beforeDot, underDot);

		switch (_RouletteType)
		{
			case RouletteType.kGold:
			{
				_labelText.text = "「金のルーレット」に挑戦！";
				_rankSprite.spriteName = "TxtGold";
				_rankSpriteEff.spriteName = "TxtGold";
				_rouletteSpriteA.spriteName = "ResultIcon1";
				_rouletteEffectGold.SetActive(true);
				if(isBestScore) {
					_newrecText.SetActive(true);
					_newrecEffect.SetActive(true);
				} 
				_animNode.Play("CasinoResultGold");
				SoundManager.GetSePlayer().PlaySE("SE_csn_time_gold");
			}
			break;

		case RouletteType.kSilver:
		  	{
				_labelText.text = "「銀のルーレット」に挑戦！";
				_rankSprite.spriteName = "TxtSilver";
				_rankSpriteEff.spriteName = "TxtSilver";
				_rouletteSpriteA.spriteName = "ResultIcon2";
				_rouletteEffectSilver.SetActive(true);
				if(isBestScore) {
					_newrecText.SetActive(true);
					_newrecEffect.SetActive(true);
				} 
				_animNode.Play("CasinoResultSilver");
				SoundManager.GetSePlayer().PlaySE("SE_csn_time_silver");
			}
			break;

		case RouletteType.kBronze:
			{
				_labelText.text = "「銅のルーレット」に挑戦！";
				_rankSprite.spriteName = "TxtBronze";
				_rankSpriteEff.spriteName = "TxtBronze";
				_rouletteSpriteA.spriteName = "ResultIcon3";
				if(isBestScore) {
					_newrecText.SetActive(true);
					_newrecEffect.SetActive(true);
				} 
				_animNode.Play("CasinoResultBronze");
				SoundManager.GetSePlayer().PlaySE("SE_csn_time_copper");
			}
			break;
		}
	}

	void OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if (!_bDone)
		{
			bool IsPlaying = false;
			string name = string.Empty;

			switch (_RouletteType)
			{
				case RouletteType.kGold:
					name = "CasinoResultGold";
					break;
				case RouletteType.kSilver:
					name = "CasinoResultSilver";
					break;
				case RouletteType.kBronze:
					name = "CasinoResultBronze";
					break;
			}

			if (!string.IsNullOrEmpty(name))
			{
				// Setting the time to the clip length ends the clip, but IsPlaying keeps its value
				// from before the jump, so a tap that skips never also finishes the screen.
				IsPlaying = _animNode.IsPlaying(name);
				if (IsPlaying)
				{
					AnimationState anim = _animNode[name];
					anim.time = anim.length;
				}
			}

			bool IsPlayingResult = _animNodeResult.IsPlaying("Result_LogoResult00");
			if (IsPlayingResult)
			{
				AnimationState anim = _animNodeResult["Result_LogoResult00"];
				anim.time = anim.length;
			}

			// Both conditions are needed: the tier animation has stopped and more than 2 s have
			// passed since the panel started.
			if (!IsPlaying && _sceneTimer > 2.0f)
			{
				_bDone = true;
			}
		}
	}

	internal bool IsDone()
	{
		return _bDone;
	}

	public void Update()
	{
		float dt = Time.deltaTime;

		_sceneTimer += dt;

		// The touch prompt appears at the same 2 s mark after which taps can finish the screen;
		// _sceneTimer starts at 0 when the component is created.
		if (_sceneTimer > 2.0f && !_touchScreen.activeSelf)
		{
			_touchScreen.SetActive(true);
		}
	}
}
