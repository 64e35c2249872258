/*
 * Animates the status window for a created weapon. It shows three bonus parameter names, the
 * maximum attack, critical and guard of the weapon it evolves into, and that weapon's ability
 * name. Initialize fills the labels and starts the sequence at Wait1. Update then reads the
 * CreateStatusWindow clip time and, at each of three steps, plays a sound and later spawns an
 * effect for that bonus if its grade is positive, before advancing. SkipAnimation moves the clip
 * to its end and steps the sequence to Finish at once.
 */
using UnityEngine;

public class PanelWeaponStatus : MonoBehaviour
{
    public UILabel[] _labelBonus;
    public UILabel[] _labelGauge;
    public UILabel   _labelAbillity;
    public GameObject[] _nullEffect;
    public GameObject[] _nullAbillity;

    public enum SequenceType
    {
        None = 0,
        Wait1,
        Wait2,
        Wait3,
        Finish,
        Max,
    }

    private CardInfo _cardInfo;
    private SequenceType _currentType;
    private SequenceType _lastType;
    /// <summary>
    /// One flag per step, so each step's sound plays only once while its effect threshold is
    /// awaited.
    /// </summary>
    bool[] _sound = new bool[3];

    /// <summary>
    /// Widest that a bonus label may render, measured as scale.y times printed width.
    /// </summary>
    private readonly float _maxWidth = 150f;
    /// <summary>
    /// Returns true whenever the clip is not playing, whether it has finished or never started.
    /// </summary>
    public bool IsAnimationEnd()
    {
        string clipName = "CreateStatusWindow";
        return (!gameObject.GetComponent<Animation>().IsPlaying(clipName));
    }
    /// <summary>
    /// Jumps the clip to its end and runs the remaining sequence steps at once, because only time
    /// thresholds are checked.
    /// </summary>
    public void SkipAnimation()
    {
        string clipName = "CreateStatusWindow";
        AnimationClip clip = gameObject.GetComponent<Animation>().GetClip(clipName);
        float time = clip.length;
        if (gameObject.GetComponent<Animation>()[clipName].time < time)
        {
            gameObject.GetComponent<Animation>()[clipName].time = time;
            // Each Update call advances at most one step, so three calls carry Wait1 through Wait3
            // to Finish. Starting from a later step, the extra calls do nothing.
            for (int i = 0; i < 3; i++)
            {
                Update();
            }
        }

    }

	// Use this for initialization
	void Start ()
    {
	}
	
    void Update()
    {
        string clipName = "CreateStatusWindow";
        switch (_currentType)
        {
            case SequenceType.None:
                break;
            case SequenceType.Wait1:
                // Each step plays its sound at an earlier time and spawns its effect and advances
                // at a later one. Wait1 sounds after 0.5 and advances after about 0.667.
                if(!_sound[0] && gameObject.GetComponent<Animation>()[clipName].time > 0.5f)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_ENSEI_SWITCH_01");
                    _sound[0] = true;
                }

                if (gameObject.GetComponent<Animation>()[clipName].time > 0.6666667f)
                {
                    // The effect is added only when the first bonus has a positive grade, but the
                    // step advances either way.
                    if (DataManager.weaponRecipe.GetBonusGrade(_cardInfo.bp[0]) > 0)
                    {
                        _nullEffect[0].SetActive(true);
                        GameObject eff = NGUITools.AddChild(_nullEffect[0], Resources.Load("2D/Prefab/Blacksmith/Create_Slot_Eff1") as GameObject);
                    }
                    ChangeSequence(SequenceType.Wait2, 0);
                }
                break;
            case SequenceType.Wait2:
                if (!_sound[1] && gameObject.GetComponent<Animation>()[clipName].time > 0.5833333f)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_ENSEI_SWITCH_01");
                    _sound[1] = true;
                }

                if (gameObject.GetComponent<Animation>()[clipName].time > 0.75f )
                {
                    if (DataManager.weaponRecipe.GetBonusGrade(_cardInfo.bp[1]) > 0)
                    {
                        _nullEffect[1].SetActive(true);
                        GameObject eff = NGUITools.AddChild(_nullEffect[1], Resources.Load("2D/Prefab/Blacksmith/Create_Slot_Eff1") as GameObject);
                    }
                    ChangeSequence(SequenceType.Wait3, 0);
                }
                break;
            case SequenceType.Wait3:
                if (!_sound[2] && gameObject.GetComponent<Animation>()[clipName].time > 0.6666667f)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_ENSEI_SWITCH_01");
                    _sound[2] = true;
                }

                if (gameObject.GetComponent<Animation>()[clipName].time > 0.8333333f)
                {
                    if (DataManager.weaponRecipe.GetBonusGrade(_cardInfo.bp[2]) > 0)
                    {
                        _nullEffect[2].SetActive(true);
                        GameObject eff = NGUITools.AddChild(_nullEffect[2], Resources.Load("2D/Prefab/Blacksmith/Create_Slot_Eff1") as GameObject);
                    }
                    ChangeSequence(SequenceType.Finish, 0);
                }
                break;
            case SequenceType.Finish:
                break;
            case SequenceType.Max:
                break;
            default:
                break;
        }
        
    }

    public void Initialize(CardInfo info)
    {
        _cardInfo = info;

        for (int i = 0; i < _nullEffect.Length; i++)
        {
            _nullEffect[i].SetActive(false);
        }

        if (info.bp != null)
        {
            for (int i = 0; i < _labelBonus.Length; i++)
            {
                // A bonus of None shows entry i + 1 instead, so label 0 falls back to entry 1.
                // info.bp is indexed by label, so it needs at least as many entries as there are
                // labels.
                _labelBonus[i].text = info.bp[i] != (int)WeaponParamType.None ? WeaponInfo._paraNameList[info.bp[i]] : WeaponInfo._paraNameList[i+1];

                // Squeezes wide labels horizontally. With scale.y 20 and a printed width of 10,
                // resetX is 200, which is over 150, so scale.x becomes 20 * 150 / 200 = 15.
                // Narrower text gets scale.x equal to scale.y.
                Vector3 scale = _labelBonus[i].cachedTransform.localScale;
                Vector2 size = _labelBonus[i].font.CalculatePrintedSize(_labelBonus[i].text, true, UIFont.SymbolStyle.None);
                float resetX = scale.y * size.x;
                if (resetX > _maxWidth)
                {
                    scale.x = scale.y * (_maxWidth / resetX);
                }
                else
                {
                    scale.x = scale.y;
                }
                _labelBonus[i].cachedTransform.localScale = scale;
            }
        }

		// The gauges and ability show the evolution target, evol_dst, rather than the card itself.
		// Without evolve or parameter data those labels keep their previous text.
		weaponEvolve data = DataManager.weapon.getEvolve(info.ID);
		if (data != null)
		{
			weaponParameter param = DataManager.weapon.get(data.evol_dst);
			if (param != null)
			{
				_labelGauge[0].text = param.attackMax.ToString();
				_labelGauge[1].text = param.criticalMax.ToString();
				_labelGauge[2].text = param.guardMax.ToString();
				// A skill of 0 shows the second ability node instead. Otherwise the name has each
				// literal backslash-n removed, and the label is set only when skillid is positive.
				if (param.skill != 0)
				{
					_nullAbillity[0].SetActive(true);
					_nullAbillity[1].SetActive(false);

					skillParameter skillData = DataManager.skill.get(param.skill);
					if (skillData != null)
					{
						if (skillData.skillid > 0)
						{
							_labelAbillity.text = skillData.name.Replace("\\n", string.Empty);
						}
					}
				}
				else
				{
					_nullAbillity[1].SetActive(true);
					_nullAbillity[0].SetActive(false);
				}
			}
		}

        // The sequence starts here, so Update does nothing before Initialize.
        ChangeSequence(SequenceType.Wait1 ,0);
    }

    /// <summary>
    /// Switching to the current type is ignored, so _lastType always holds the state before the
    /// last real change.
    /// </summary>
    public void ChangeSequence(SequenceType type, int param)
    {
        if (_currentType == type)
            return;
        _lastType = _currentType;
        _currentType = type;
    }
}
