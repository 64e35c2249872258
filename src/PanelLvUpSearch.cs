/*
 * Presents one character's level-up result as a tap-driven sequence of screens. SetLevelUpInfo
 * fills the stat labels and decides whether a support-skill unlock and a new-quest notice follow.
 * Each tap, accepted after a one-second lockout, moves from LevelUp through SupAbiOpen and
 * NewQuest where they apply, possibly via a first-time explanation dialog, to Finish, which IsDone
 * reports. Taps come from FingerGestures.OnFingerTap while the component is enabled. Start fades
 * the BGM out for the jingle; each jingle restarts a 1.5-second countdown after which Update, or
 * Finish if earlier, fades the BGM back in.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レベルアップシーン＋サーチ報告系演出パネル
/// </summary>
public class PanelLvUpSearch : MonoBehaviour
{
	/// <summary>
	/// Steps only move forward through these values; taps in Info are ignored until the explanation
	/// dialog's callback sets Finish.
	/// </summary>
	enum eState
	{
		LevelUp = 0,	// レベルアップ説明
		SupAbiOpen,		// サポート特技開放の演出
		NewQuest,		// 新クエスト発生のお知らせ
		Info,			// 初レベルアップでのクエスト説明
		Finish
	}

	eState _state = eState.LevelUp;
	/// <summary>
	/// Seconds of tap lockout after each step begins, which is also the delay before the touch
	/// prompt is shown.
	/// </summary>
	float _touchTimeMax = 1.0f;

	CharaResultInfo _info = null;
	public UILabel[] _textLevelPre;
	public UILabel[] _textLevelPost;
	public UILabel _textNewQuest;

	public GameObject _nullLvUpLogo;
	public GameObject _nullLimit;
	public GameObject _nullBelt;

	public GameObject _nullInfoLvUp;
	public GameObject _nullInfoNewQuest;

	public GameObject _nullEffectPos;

	/// <summary>
	/// Index 0 marks an HP bonus and index 1 an ATK bonus; each shows only when both the max level
	/// and that stat rose.
	/// </summary>
	public GameObject[] _nullBonus;

	// ジングルを鳴らす時間(0 より大きい間はジングル中で，値は残り時間)
	private float _jingleTime = 0.0f;

	/// <summary>
	/// Counts down in Update; while it is above zero, taps are ignored and the prompt stays hidden.
	/// </summary>
	private float _touchTime;
	private bool _showTouchIcon;

	private bool _isNewQuest = false;
	private bool _isSupAbiOpened = false;			// サポート特技が見えるようになったかどうか
	private PanelSupAbiEffect _supAbiEffect = null;

	public GameObject _nullSupporterEffect;



	// １キャラで何度もクエストを解禁演出が表示されるのを抑止するため，インスタンスを超えて管理する Static List
	public static List<int> _newQuestCharaList = new List<int>();

	private GameObject _nullCommonDialog;//初レベルアップ時のクエストの説明表示用


	/// <summary>
	/// パネルごとの初期化
	/// </summary>
	void Awake()
	{
		_state = eState.LevelUp;
		_touchTime = _touchTimeMax;
		_showTouchIcon = true;
		_isSupAbiOpened = false;
		_supAbiEffect = null;
	}

	/// <summary>
	/// タッチ時のイベントを設定
	/// </summary>
	void OnEnable()
	{
		FingerGestures.OnFingerTap += PanelLevelUp_OnFingerTap;
	}

	/// <summary>
	/// パネルが消されるときのイベントを解除
	/// </summary>
	void OnDisable()
	{
		FingerGestures.OnFingerTap -= PanelLevelUp_OnFingerTap;
	}

	/// <summary>
	/// 初期化時に呼ばれる
	/// </summary>
	void Start()
	{
		SoundManager.GetSePlayer().Stop( "JINGLE_LEVEL_UP" );
        SoundManager.GetSePlayer().PlaySE( "JINGLE_LEVEL_UP" );
		_jingleTime = 1.5f;
		SoundManager.GetBgmPlayer().FadeOut(0.3f, 0.25f);
	}

	/// <summary>
	/// フレームごとに呼ばれる処理
	/// </summary>
	void Update()
	{
		// ジングル再生用のディレイ管理
		if (0.0f < _jingleTime)
		{
			// The fade-in fires on the single frame the countdown crosses zero; afterwards the
			// outer check fails, so it does not repeat.
			_jingleTime -= Time.deltaTime;
			if (_jingleTime <= 0.0f)
            {
				SoundManager.GetBgmPlayer().FadeIn(0.5f);
			}
		}

		if (_touchTime > 0.0f)
		{
			_touchTime -= Time.deltaTime;
			if (_showTouchIcon && _touchTime <= 0.0f)
			{
				SequenceManager.ShowTouchPlease(true);
			}
		}
	}

	/// <summary>
	/// タッチされた時のイベント
	/// </summary>
	/// <param name="fingerIndex">タッチ数</param>
	/// <param name="fingerPos">タッチ座標</param>
	void PanelLevelUp_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if (_touchTime > 0.0f)
		{
			// 連続でタッチされないように
			return;
		}

		switch (_state)
		{
			// After the level-up screen, the support-skill unlock takes priority over the
			// new-quest notice; with neither, the sequence ends.
			case eState.LevelUp:
				if (_isSupAbiOpened)
				{
					// サポート特技が開放された
					SetSupAbiOpenEffect();
				}
				else if (_isNewQuest)
				{
					// 新クエスト発生のお知らせ
					SetNewQuestEffect();
				}
				else
				{
					// 終了
					Finish();
					_state = eState.Finish;
				}
				break;

			case eState.SupAbiOpen:
				// A tap while the unlock animation is still coming in only skips it; _touchTime is
				// not reset, so the very next tap advances.
				if (_supAbiEffect.IsEffecIn() == false)
				{
					// サポート特技 IN アニメをスキップ
					_supAbiEffect.SkipInAnim();
				}
				else if (_isNewQuest)
				{
					// 新クエスト発生のお知らせ
					SetNewQuestEffect();
				}
				else
				{
					// 終了
					Finish();
					_state = eState.Finish;
				}
				break;

			case eState.NewQuest:
				// The explanation appears only while the READ_LVUP_QUEST client flag is unset; its
				// dialog callback, not a tap, finishes the sequence.
				if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_LVUP_QUEST) == false)
				{
					// 初レベルアップ時のクエストの説明
					SetFirstLevelUpQuestInfo();
					_state = eState.Info;
				}
				else
				{
					// 終了
					Finish();
					_state = eState.Finish;
				}
				break;
		}
	}

	/// <summary>
	/// 新クエスト開始のエフェクト
	/// </summary>
	private void SetNewQuestEffect()
	{
		_state = eState.NewQuest;
		_touchTime = _touchTimeMax;
		SequenceManager.ShowTouchPlease(false);
		_nullInfoLvUp.SetActive(false);
		_nullLimit.SetActive(false);
		_nullSupporterEffect.SetActive(false);

		// 新クエスト発生情報をセット
		_nullLvUpLogo.SetActive(true);
		_nullInfoNewQuest.SetActive(true);

		QuestDigest queInfo = _info.newOpenedQuest;
		int areaID = queInfo.area_id;
		int placeID = queInfo.place_id;
		string strText;
		
		daAreaInfo areaInfo = DataManager.map.getAreaInfo( areaID );
		daPlaceInfo placeInfo = areaInfo.getPlace( placeID );

		// Builds three lines, wrapping the area name in the blue colour tag and the place name in
		// the red one; each [-] ends its tag.
		strText = "仲間との絆が深まったことで\n";
		strText += NGUIFontColorTag.blue + "「" + areaInfo.name + "」[-]の\n";
		strText += NGUIFontColorTag.red + "「" + placeInfo.name + "」[-]にて\n";
		strText += "新たなクエストが発生しました！";
		_textNewQuest.text = strText;
		_nullLvUpLogo.GetComponent<Animation>().Play( "Result_Logo_Bonds" );


		SoundManager.GetSePlayer().Stop( "JINGLE_LEVEL_UP" );
        SoundManager.GetSePlayer().PlaySE( "JINGLE_LEVEL_UP" );
		_jingleTime = 1.5f;
	}

	/// <summary>
	/// サポート特技が開放された演出
	/// </summary>
	public void SetSupAbiOpenEffect()
	{
		_state = eState.SupAbiOpen;
		_touchTime = _touchTimeMax;
		SequenceManager.ShowTouchPlease(false);
        _nullLvUpLogo.SetActive(false);
        _nullInfoLvUp.SetActive(false);
        _nullLimit.SetActive(false);
        _nullInfoNewQuest.SetActive(false);
		_nullSupporterEffect.SetActive(true);
		bool isActive = false;

		// サポート能力が開放演出を未取得なら
		if (_supAbiEffect == null)
		{
			GameObject prefab = Resources.Load("2D/Prefab/MaterialSearch/Panel_SearchSupporterActive") as GameObject;
			GameObject obj = NGUITools.AddChild(_nullSupporterEffect, prefab);
			_supAbiEffect = obj.GetComponent<PanelSupAbiEffect>();
		}

		// サポート特技の情報をセット
		charaParameter charaParam = DataManager.chara.get(_info.charaID);
		if (charaParam != null)
		{
			// Shows the character's sup1 ability; missing character or ability data leaves
			// isActive false.
			supAbilityParameter supAbiParm = DataManager.superterAbility.get(charaParam.sup1);
			if (supAbiParm != null)
			{
				_supAbiEffect.InitSupAbiEffect(supAbiParm);
				_supAbiEffect.SetEffectIn();
				isActive = true;
				// 演出再生
				SoundManager.GetSePlayer().Stop("JINGLE_LEVEL_UP");
				SoundManager.GetSePlayer().PlaySE("JINGLE_LEVEL_UP");
				_jingleTime = 1.5f;
			}
		}

		// With nothing to show, the method moves straight on to the new-quest notice or Finish, so
		// no tap is spent on an empty screen.
		if (isActive == false)
		{
			_nullSupporterEffect.SetActive(false);
			if (_isNewQuest)
			{
				SetNewQuestEffect();
			}
			else
			{
				Finish();
				_state = eState.Finish;
			}
		}
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	private void Finish()
	{
		// ジングル終了後の BGM 再生(すでに再生済みの時は，何もしない)
		if (0.0f < _jingleTime)
		{
			SoundManager.GetBgmPlayer().FadeIn(0.5f);
		}

		if (_showTouchIcon)
		{
			SequenceManager.ShowTouchPlease(false);
		}
	}

	/// <summary>
	/// 初レベルアップ時の説明
	/// </summary>
	private void SetFirstLevelUpQuestInfo()
	{
		// The dialog parent is looked up by name once and cached; if no such object exists, the
		// panel's parent is used.
		if (_nullCommonDialog == null)
		{
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
			if (_nullCommonDialog == null)
			{
				_nullCommonDialog = gameObject.transform.parent.gameObject;
			}
		}

		FirstDesc.ShowFirstDesc( () => {
			// The callback can run after this component is destroyed; Unity's overloaded == then
			// reports it as null, and the state is left alone.
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null ) return;
			Finish();
			_state = eState.Finish;
		}, eFirstDescID.LVUP_QUEST, _nullCommonDialog, false);
	}

	/// <summary>
	/// 状態が終わったかどうか
	/// </summary>
	public bool IsDone()
	{
		return (_state == eState.Finish);
	}
	
	/// <summary>
	/// Sets up the sequence for one result: it resets the step to LevelUp, restarts the tap lockout
	/// and decides which later steps apply.
	/// </summary>
	public void SetLevelUpInfo(CharaResultInfo info)
	{
		_info = info;
		_isSupAbiOpened = false;

		CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex(info.cardIdx);
		charaParameter charaParm = (cardInfo != null) ? DataManager.chara.get(cardInfo.ID) : null;

		// MAX is shown only at max level when the card's limit break has reached the character's
		// limit_break value. Otherwise level and max level are shown, each coloured only if it
		// changed; for example, prev 10/40 and now 12/40 colour only the 12.
		if( ((_info.now.lv == _info.now.maxlv) && (cardInfo != null) && (charaParm != null)) && (cardInfo.limit_break >= charaParm.limit_break) )
		{
			// 元々の制限解放の上限にいる場合のみ MAX とする
			_textLevelPre[0].text = NGUIFontColorTag.red + "MAX[-]";
		}
		else
		{
			string strLevel = (_info.now.lv == _info.prev.lv ? _info.now.lv.ToString() : "[14F05A]" +_info.now.lv.ToString() + "[-]") + " / ";
			strLevel += _info.now.maxlv == _info.prev.maxlv ? _info.now.maxlv.ToString() : "[14F05A]" +_info.now.maxlv.ToString() + "[-]";
			_textLevelPre[0].text = strLevel;
		}

		_textLevelPre[1].text = ( _info.now.hp == _info.prev.hp ? string.Empty :  "[14F05A]" ) + _info.now.hp.ToString();
		// The gain is now minus prev, e.g. HP 100 to 130 gives (+30); unchanged stats show (+0)
		// and a plain number.
		_textLevelPost[1].text = _info.now.hp == _info.prev.hp ? "(+0)" : "(+" + (_info.now.hp - _info.prev.hp).ToString() + ")";
		_textLevelPre[2].text = ( _info.now.atk == _info.prev.atk ? string.Empty :  "[14F05A]" ) + _info.now.atk.ToString();
		_textLevelPost[2].text = _info.now.atk == _info.prev.atk ? "(+0)" : "(+" + (_info.now.atk - _info.prev.atk).ToString() + ")";

		_nullBonus[0].SetActive( _info.now.maxlv > _info.prev.maxlv && _info.now.hp > _info.prev.hp );
		_nullBonus[1].SetActive( _info.now.maxlv > _info.prev.maxlv && _info.now.atk > _info.prev.atk );
		_nullInfoLvUp.SetActive(true);
		_nullInfoNewQuest.SetActive(false);
		_nullSupporterEffect.SetActive(false);

		// 新規クエスト表示があるか
		if (_info.newOpenedQuest != null && !_newQuestCharaList.Contains(_info.charaID))
		{
			// The character ID is recorded so this notice is not shown again for it while the
			// static list holds the ID.
			_isNewQuest = true;
			// 一度演出したキャラクターは新規クエスト解禁演出を再生しないように、キャラ ID を記憶
			_newQuestCharaList.Add( _info.charaID );
		}
		else
		{
			_isNewQuest = false;
		}

		// Three cases: a level change plays the level-up logo, a max-level change alone plays the
		// limit-break logo, and neither hides the logo, belt and limit marker.
		if (_info.prev.lv != _info.now.lv)
		{
			// レベルアップしていたら
			GameObject prefab = Resources.Load( "2D/Prefab/Common/Panel_LvUpEffect" ) as GameObject;
			NGUITools.AddChild( _nullEffectPos, prefab );
			_nullLvUpLogo.SetActive( true );
			_nullLvUpLogo.GetComponent<Animation>().Play( "Result_LogoLvUpCha00" );
			_nullBelt.SetActive( true );


			_nullLimit.SetActive( !(_info.prev.maxlv == _info.now.maxlv) );

			// サポート特技が開放されたなら
			if (PartyManager.IsSupporterSkillOpen(false))
			{
				// The unlock applies only when this result crossed the required level. For
				// example, with a required level of 10, prev 9 and now 11 sets it, while prev 10
				// does not.
				if (_info.prev.lv < PartyManager._supporterReqLv && _info.now.lv >= PartyManager._supporterReqLv)
				{
					_isSupAbiOpened = true;
				}
			}
		}
		else if (_info.prev.maxlv != _info.now.maxlv)
		{
			// 限界突破していたら
			GameObject prefab = Resources.Load( "2D/Prefab/Common/Panel_LvUpEffect" ) as GameObject;
			NGUITools.AddChild( _nullEffectPos, prefab );
			_nullLvUpLogo.SetActive( true );
			_nullLvUpLogo.GetComponent<Animation>().Play( "Result_Logo_Genkaitoppa" );
			_nullBelt.SetActive(true);
			_nullLimit.SetActive( false );
		}
		else
		{
			_nullLvUpLogo.SetActive( false );
			_nullBelt.SetActive(false);
			_nullLimit.SetActive(false);
		}
		_state = eState.LevelUp;
		_touchTime = _touchTimeMax;
		_showTouchIcon = true;
		// The prompt is hidden now and shown again by Update once the reset lockout runs out.
		SequenceManager.ShowTouchPlease(false);
	}

	/// <summary>
	/// サポート特技が開放されたかどうか
	/// </summary>
	/// <returns></returns>
	public bool isSupporterOpend()
	{
		return _isSupAbiOpened;
	}
}
