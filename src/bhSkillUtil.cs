/*
 * Holds the working state of one skill cast for a character and supplies static helpers that skill
 * code calls. A caller gets an instance from initializeSkillUtil, which returns one only for the
 * SKILL_TYPE values listed in isSupportSkilUitl. It then fills the instance with initialize_param,
 * from the attacker's BattleParam, or with initialize_ExAttack, which takes most values from boss
 * skill data; both reset the per-cast counters last. finish_task detaches the instance from the
 * attacker and releases the objects it spawned. The static helpers choose targets, roll
 * ability-driven attack and heal flags, compute base skill damage as a product of multipliers, and
 * map effect flags to air-strike prefab paths.
 */
using System.Collections.Generic;
using chUtils;

public partial class bhSkillUtil
{
    /// <summary>
    /// Backing store for SkillTargetNum. Neither initializer sets or resets it, so it keeps
    /// whatever a caller last assigned.
    /// </summary>
    private int _nSkillTargetNum;

    private SKILL_TYPE _SkillType;

    /// <summary>
    /// Starts at 1 and is overwritten from the attacker's param.skillAtk by both initializers.
    /// getBasicSkillAttack multiplies it into the damage only when bSkillAtk is true.
    /// </summary>
    private MemShuffle.ParamS_float _skillAtk = new MemShuffle.ParamS_float(1f);

    /// <summary>
    /// The ten skillparam values are copied as raw numbers. initialize_param takes them from the
    /// attacker's BattleParam, and initialize_ExAttack takes them from the boss skill data.
    /// </summary>
    private float _skillparam0;

    private float _skillparam1;

    private float _skillparam2;

    private float _skillparam3;

    private float _skillparam4;

    private float _skillparam5;

    private float _skillparam6;

    private float _skillparam7;

    private float _skillparam8;

    private float _skillparam9;

    /// <summary>
    /// Base attack value. It is the starting factor of getBasicSkillAttack and always comes from
    /// the attacker's BattleParam, even in initialize_ExAttack.
    /// </summary>
    private MemShuffle.ParamS_float _statusAtk = new MemShuffle.ParamS_float(1f);

    /// <summary>
    /// Skill flag words. Their source follows the same split as the skillparam fields, depending on
    /// which initializer ran.
    /// </summary>
    private MemShuffle.ParamS_long _skillflag = new MemShuffle.ParamS_long(0L);

    private MemShuffle.ParamS_long _skillflag1 = new MemShuffle.ParamS_long(0L);

    private int _iparam0;

    private int _iparam1;

    /// <summary>
    /// Always copied from the attacker's BattleParam, including for boss skills.
    /// </summary>
    private MemShuffle.ParamS_long _weaponTypeAttackFlag = new MemShuffle.ParamS_long(0L);

    /// <summary>
    /// A null wrapper stands for an empty string. The str properties create, update or drop these
    /// wrappers.
    /// </summary>
    private MemShuffle.ParamS_string _str0;

    private MemShuffle.ParamS_string _str1;

    private MemShuffle.ParamS_string _str2;

    private MemShuffle.ParamS_string _str3;

    private MemShuffle.ParamS_string _str4;

    private MemShuffle.ParamS_string _str5;

    /// <summary>
    /// The target lists are cleared in place by privateCommonInit rather than replaced, so any
    /// outside reference to them also sees the empty list after a re-init.
    /// </summary>
    private List<int> _targetList = new List<int>();

    private List<CharaBehavior> _targetBehaviorList = new List<CharaBehavior>();

    private CharaBehavior _attacker;

    private eCharaType _type;

    /// <summary>
    /// Leading multiplier of getBasicSkillAttack. initialize_ExAttack forces values at or below 0
    /// up to 1, but initialize_param copies the attacker's value unchanged.
    /// </summary>
    private float _skillChainRate;

    /// <summary>
    /// Per-cast progress state. Every field from here down to _skillStatus, except
    /// _limitTimeCounter, is reset by privateCommonInit.
    /// </summary>
    private float _timeCounter;

    private float _limitTimeCounter;

    private int _numCounter;

    private bool _initFlag;

    private UnityEngine.Vector3 _moveGoal;

    private UnityEngine.Vector3 _backPosition;

    private bool _bSeHit;

    private int _skillStatus;

    private ManaIcon _ManaIcon;

    /// <summary>
    /// finish_task calls End on this object and then drops it.
    /// </summary>
    private MagnetUtil _magnetClass;

    private CharaBehavior _throwCharaBehavior;

    private List<TouchCallbackData> _listTouchCallbackData;

    /// <summary>
    /// The two range markers and _effect are GameObjects owned by this instance. finish_task
    /// destroys each one and nulls the field.
    /// </summary>
    private UnityEngine.GameObject _rangeMaker;

    private UnityEngine.GameObject _activeRangeMaker;

    private UnityEngine.GameObject _effect;

    /// <summary>
    /// finish_task calls OnDestroy on this controller and then drops it.
    /// </summary>
    private btlSkillCtrlBase _skillCtrl;

    /// <summary>
    /// Defaults to 1, a neutral multiplier in getBasicSkillAttack. Neither initializer resets it,
    /// so a value set earlier carries over into later casts.
    /// </summary>
    private float _abilityShorcutAttackRate = 1f;

    internal int SkillTargetNum
    {
        get
        {
            return _nSkillTargetNum;
        }
        set
        {
            _nSkillTargetNum = value;
        }
    }

    /// <summary>
    /// Setting null or "" drops the wrapper, so the getter then returns string.Empty. A non-empty
    /// value updates the existing wrapper, or creates one if none exists. Example: assigning "a"
    /// creates a wrapper, assigning "b" reuses it, and assigning "" removes it.
    /// </summary>
    internal string str0
    {
        get
        {
            return (_str0 != null) ? _str0.Value : string.Empty;
        }
        set
        {
            if (value == null || value.Length == 0)
            {
                _str0 = null;
            }
            else if (_str0 != null)
            {
                _str0.Value = value;
            }
            else if (_str0 == null)
            {
                _str0 = new MemShuffle.ParamS_string(value);
            }
        }
    }

    /// <summary>
    /// Same create/update/drop rules as str0, applied to _str1.
    /// </summary>
    internal string str1
    {
        get
        {
            return (_str1 != null) ? _str1.Value : string.Empty;
        }
        set
        {
            if (value == null || value.Length == 0)
            {
                _str1 = null;
            }
            else if (_str1 != null)
            {
                _str1.Value = value;
            }
            else if (_str1 == null)
            {
                _str1 = new MemShuffle.ParamS_string(value);
            }
        }
    }

    /// <summary>
    /// Same rules as str0, applied to _str2.
    /// </summary>
    internal string str2
    {
        get
        {
            return (_str2 != null) ? _str2.Value : string.Empty;
        }
        set
        {
            if (value == null || value.Length == 0)
            {
                _str2 = null;
            }
            else if (_str2 != null)
            {
                _str2.Value = value;
            }
            else if (_str2 == null)
            {
                _str2 = new MemShuffle.ParamS_string(value);
            }
        }
    }

    /// <summary>
    /// Same rules as str0, applied to _str3.
    /// </summary>
    internal string str3
    {
        get
        {
            return (_str3 != null) ? _str3.Value : string.Empty;
        }
        set
        {
            if (value == null || value.Length == 0)
            {
                _str3 = null;
            }
            else if (_str3 != null)
            {
                _str3.Value = value;
            }
            else if (_str3 == null)
            {
                _str3 = new MemShuffle.ParamS_string(value);
            }
        }
    }

    /// <summary>
    /// Same rules as str0, applied to _str4.
    /// </summary>
    internal string str4
    {
        get
        {
            return (_str4 != null) ? _str4.Value : string.Empty;
        }
        set
        {
            if (value == null || value.Length == 0)
            {
                _str4 = null;
            }
            else if (_str4 != null)
            {
                _str4.Value = value;
            }
            else if (_str4 == null)
            {
                _str4 = new MemShuffle.ParamS_string(value);
            }
        }
    }

    /// <summary>
    /// Same rules as str0, applied to _str5.
    /// </summary>
    internal string str5
    {
        get
        {
            return (_str5 != null) ? _str5.Value : string.Empty;
        }
        set
        {
            if (value == null || value.Length == 0)
            {
                _str5 = null;
            }
            else if (_str5 != null)
            {
                _str5.Value = value;
            }
            else if (_str5 == null)
            {
                _str5 = new MemShuffle.ParamS_string(value);
            }
        }
    }

    /// <summary>
    /// These read-only accessors expose values that only the two initializers write. The wrapped
    /// fields are read back through .Value.
    /// </summary>
    internal SKILL_TYPE SkillType => _SkillType;

    internal float skillAtk => _skillAtk.Value;

    internal float skillparam0 => _skillparam0;

    internal float skillparam1 => _skillparam1;

    internal float skillparam2 => _skillparam2;

    internal float skillparam3 => _skillparam3;

    internal float skillparam4 => _skillparam4;

    internal float skillparam5 => _skillparam5;

    internal float skillparam6 => _skillparam6;

    internal float skillparam7 => _skillparam7;

    internal float skillparam8 => _skillparam8;

    internal float skillparam9 => _skillparam9;

    internal float statusAtk => _statusAtk.Value;

    internal long skillflag => _skillflag.Value;

    internal long skillflag1 => _skillflag1.Value;

    internal int iparam0 => _iparam0;

    internal int iparam1 => _iparam1;

    internal long weaponTypeAttackFlag => _weaponTypeAttackFlag.Value;

    /// <summary>
    /// The only multiplier of getBasicSkillAttack that callers can set directly.
    /// </summary>
    internal float abilityShorcutAttackRate
    {
        get
        {
            return _abilityShorcutAttackRate;
        }
        set
        {
            _abilityShorcutAttackRate = value;
        }
    }

    /// <summary>
    /// Returns true only for the SKILL_TYPE values listed below; any other value falls to default
    /// and returns false. A new skill type that needs an instance must be added here, or
    /// initializeSkillUtil will return null for it.
    /// </summary>
    internal static bool isSupportSkilUitl(SKILL_TYPE type)
    {
        bool result = false;
        switch (type)
        {
            case SKILL_TYPE.ATTACK_NORMAL:
            case SKILL_TYPE.ATTACK_REPEAT:
            case SKILL_TYPE.ATTACK_DASH:
            case SKILL_TYPE.ATTACK_AREA:
            case SKILL_TYPE.ATTACK_ALL:
            case SKILL_TYPE.SHOOT_NORMAL:
            case SKILL_TYPE.SHOOT_BACK:
            case SKILL_TYPE.SHOOT_RANDOM:
            case SKILL_TYPE.CREATE_WALL:
            case SKILL_TYPE.HEAL_OWN:
            case SKILL_TYPE.HEAL_ALL:
            case SKILL_TYPE.SUPPORT_OWN:
            case SKILL_TYPE.SUPPORT_ALL:
            case SKILL_TYPE.SUPPORT_RANDOM:
            case SKILL_TYPE.SHIELD_OWN:
            case SKILL_TYPE.SHIELD_ALL:
            case SKILL_TYPE.SUMMON:
            case SKILL_TYPE.DAMAGED_ATTACK:
            case SKILL_TYPE.DAMAGED_SHOOT:
            case SKILL_TYPE.DAMAGED_SUPPORT:
            case SKILL_TYPE.ATTACK_FRONT:
            case SKILL_TYPE.LOCKED_SUPPORT:
            case SKILL_TYPE.LOCKED_CURSE:
            case SKILL_TYPE.ADDITION_OWN:
            case SKILL_TYPE.ADDITION_ALL:
            case SKILL_TYPE.REGENERATION_ALL:
            case SKILL_TYPE.HEAL_WEAK:
            case SKILL_TYPE.ATTACK_HIGHJUMP:
            case SKILL_TYPE.LOCKED_HEAL:
            case SKILL_TYPE.HEAL_POWER:
            case SKILL_TYPE.HEAL_DEFENSE:
            case SKILL_TYPE.FALL_AREA:
            case SKILL_TYPE.SHOOT_FRONT:
            case SKILL_TYPE.SNIPE_AREA:
            case SKILL_TYPE.STEEL_GUARD:
            case SKILL_TYPE.SHOOT_CURSE:
            case SKILL_TYPE.ATTACK_CURSE:
            case SKILL_TYPE.SHOOT_SET:
            case SKILL_TYPE.MAGIC_CIRCLE:
            case SKILL_TYPE.ATTACK_BREATH:
            case SKILL_TYPE.ARMOR_BREAK:
            case SKILL_TYPE.KNUCKLE_RUSH:
            case SKILL_TYPE.SHOOT_REPEAT:
            case SKILL_TYPE.LOCKED_MAGNET:
            case SKILL_TYPE.HEAL_STRENGTH:
            case SKILL_TYPE.SHOOT_SPREAD:
            case SKILL_TYPE.ATTACK_THROW:
            case SKILL_TYPE.SHOOT_DOUBLE:
            case SKILL_TYPE.SHOOT_HEAL:
            case SKILL_TYPE.DAMAGE_AREA:
            case SKILL_TYPE.PCOMMAND:
            case SKILL_TYPE.BOMB_THROW:
            case SKILL_TYPE.DUAL_SPIRAL:
            case SKILL_TYPE.SHOOT_LASER:
            case SKILL_TYPE.TARGET_CURSE:
            case SKILL_TYPE.LOCKED_TARGET_CURSE:
            case SKILL_TYPE.SHOOT_TARGET:
            case SKILL_TYPE.MANA_PRESENT:
            case SKILL_TYPE.SUPPORT_TARGET:
            case SKILL_TYPE.SHIELD_TARGET:
            case SKILL_TYPE.LOCKED_SUPPORT_TARGET:
            case SKILL_TYPE.LOCKED_MAGNET_LINE:
            case SKILL_TYPE.REACTIVE_HEAL:
            case SKILL_TYPE.SUPPORT_PLUS:
            case SKILL_TYPE.FIELD_CHANGE:
            case SKILL_TYPE.MAGIC_RANDOM:
            case SKILL_TYPE.MANA_CYCLE:
            case SKILL_TYPE.HIGHJUMP_TARGET:
            case SKILL_TYPE.ATTACK_WALL:
            case SKILL_TYPE.SHOOT_ALERT:
            case SKILL_TYPE.SET_AREA:
            case SKILL_TYPE.MODE_LAUNCHER:
            case SKILL_TYPE.ECHO_AREA:
            case SKILL_TYPE.HEAL_UNION:
            case SKILL_TYPE.ADD_FUNNEL:
            case SKILL_TYPE.CHANGE_FORM:
            case SKILL_TYPE.INTERVAL_FALL:
            case SKILL_TYPE.SHOOT_SEMTEX:
            case SKILL_TYPE.ATTACK_HIGHJUMP2:
            case SKILL_TYPE.FLAG_ATTACK:
            case SKILL_TYPE.SHOOT_CHAIN:
            case SKILL_TYPE.CHARGE_SHOOT:
            case SKILL_TYPE.SHOOT_YOYO:
            case SKILL_TYPE.CHARGE_FRONT:
            case SKILL_TYPE.ADD_FUNNEL2:
            case SKILL_TYPE.SUPPORT_AREA:
            case SKILL_TYPE.ENCHANT_GUTS:
            case SKILL_TYPE.MAKE_AREA:
            case SKILL_TYPE.SHOOT_PRIORITY:
            case SKILL_TYPE.DAMAGED_ATTACK_ALL:
            case SKILL_TYPE.CHARGE_SPREAD:
            case SKILL_TYPE.CHANGE_FORM2:
            case SKILL_TYPE.STEEL_GUARD_MOVE:
            case SKILL_TYPE.REFLECTION_BARRIER:
                result = true;
                break;
            default:
                result = false;
                break;
        }
        return result;
    }

    /// <summary>
    /// Returns null for unsupported types, so callers must null-check the result. The new instance
    /// is empty and must be filled by initialize_param or initialize_ExAttack before use, because
    /// finish_task and getBasicSkillAttack both dereference _attacker.
    /// </summary>
    internal static bhSkillUtil initializeSkillUtil(SKILL_TYPE type)
    {
        bhSkillUtil result = null;
        bool flag = isSupportSkilUitl(type);
        if (flag)
        {
            result = new bhSkillUtil();
        }
        return result;
    }

    /// <summary>
    /// Resets per-cast progress so a reused instance starts fresh. It leaves _limitTimeCounter,
    /// _ManaIcon, _listTouchCallbackData and the objects released by finish_task as they are.
    /// </summary>
    private void privateCommonInit()
    {
        _timeCounter = 0f;
        _numCounter = 0;
        _initFlag = false;
        _moveGoal = UnityEngine.Vector3.zero;
        _targetList.Clear();
        _backPosition = UnityEngine.Vector3.zero;
        _bSeHit = false;
        _skillStatus = 0;
        _targetBehaviorList.Clear();
    }

    /// <summary>
    /// Binds this instance to the attacker and copies every skill value from attacker._param. It
    /// registers itself as attacker.skillUtil and clears the attacker's last-normal-attack flag and
    /// damage sound. The chain rate is copied without the clamp that initialize_ExAttack applies,
    /// so an attacker chain rate of 0 makes getBasicSkillAttack return 0.
    /// </summary>
    internal void initialize_param(SKILL_TYPE type, CharaBehavior attacker)
    {
        _SkillType = type;
        _type = attacker._type;
        _attacker = attacker;
        _skillChainRate = attacker._skillChainRate;
        _attacker.skillUtil = this;
        _attacker._isLastNormalAttack = false;
        _attacker._damageSE = null;
        BattleParam param = attacker._param;
        _skillAtk.Value = param.skillAtk;
        _skillparam0 = param.skillparam0;
        _skillparam1 = param.skillparam1;
        _skillparam2 = param.skillparam2;
        _skillparam3 = param.skillparam3;
        _skillparam4 = param.skillparam4;
        _skillparam5 = param.skillparam5;
        _skillparam6 = param.skillparam6;
        _skillparam7 = param.skillparam7;
        _skillparam8 = param.skillparam8;
        _skillparam9 = param.skillparam9;
        _statusAtk.Value = param.statusAtk;
        _skillflag.Value = param.skillflag;
        _skillflag1.Value = param.skillflag1;
        _iparam0 = param.iparam0;
        _iparam1 = param.iparam1;
        _weaponTypeAttackFlag.Value = param.weaponTypeAttackFlag;
        // These assignments go through the str setters, so empty parameter strings leave the
        // wrappers null instead of storing "".
        str0 = param.str0;
        str1 = param.str1;
        str2 = param.str2;
        str3 = param.str3;
        str4 = param.str4;
        str5 = param.str5;
        // Runs after all the parameters are copied; it resets only progress state, never
        // parameters.
        privateCommonInit();
    }

    /// <summary>
    /// Sets up a boss special attack. The skill type is cast from skill_data.skillid0 and is not
    /// checked against isSupportSkilUitl. skillAtk, statusAtk and weaponTypeAttackFlag still come
    /// from the attacker's BattleParam, while the skillparams, flags, iparams and strings come from
    /// skill_data.
    /// </summary>
    internal void initialize_ExAttack(CharaBehavior attacker, BattleBossSkill skill_data)
    {
        SKILL_TYPE sKILL_TYPE = (SKILL_TYPE)skill_data.skillid0;
        _SkillType = sKILL_TYPE;
        _type = attacker._type;
        _attacker = attacker;
        _skillChainRate = attacker._skillChainRate;
        // A chain rate of 0 or less would zero or negate every damage result from
        // getBasicSkillAttack. It is therefore replaced by 1; for example, 0 becomes 1 and 0.8
        // stays 0.8.
        if (_skillChainRate <= 0f)
        {
            _skillChainRate = 1f;
        }
        _attacker.skillUtil = this;
        _attacker._isLastNormalAttack = false;
        _attacker._damageSE = null;
        BattleParam param = attacker._param;
        _skillAtk.Value = param.skillAtk;
        _skillparam0 = skill_data.skillparam0;
        _skillparam1 = skill_data.skillparam1;
        _skillparam2 = skill_data.skillparam2;
        _skillparam3 = skill_data.skillparam3;
        _skillparam4 = skill_data.skillparam4;
        _skillparam5 = skill_data.skillparam5;
        _skillparam6 = skill_data.skillparam6;
        _skillparam7 = skill_data.skillparam7;
        _skillparam8 = skill_data.skillparam8;
        _skillparam9 = skill_data.skillparam9;
        _statusAtk.Value = param.statusAtk;
        _skillflag.Value = skill_data.skillflag;
        _skillflag1.Value = skill_data.skillflag1;
        _iparam0 = skill_data.iparam0;
        _iparam1 = skill_data.iparam1;
        _weaponTypeAttackFlag.Value = param.weaponTypeAttackFlag;
        str0 = skill_data.str0;
        str1 = skill_data.str1;
        str2 = skill_data.str2;
        str3 = skill_data.str3;
        str4 = skill_data.str4;
        str5 = skill_data.str5;
        privateCommonInit();
    }

    /// <summary>
    /// Detaches from the attacker and releases owned resources. Every field is nulled after
    /// release, so a second call skips the already-released parts. _attacker must be set by an
    /// initializer first, or the first line throws.
    /// </summary>
    internal void finish_task()
    {
        _attacker.skillUtil = null;
        if (_magnetClass != null)
        {
            _magnetClass.End();
            _magnetClass = null;
        }
        _throwCharaBehavior = null;
        // UnityEngine.Object overloads ==, so a GameObject already destroyed elsewhere compares
        // equal to null here and is not destroyed a second time.
        if (_rangeMaker != null)
        {
            UnityEngine.Object.Destroy(_rangeMaker);
            _rangeMaker = null;
        }
        if (_activeRangeMaker != null)
        {
            UnityEngine.Object.Destroy(_activeRangeMaker);
            _activeRangeMaker = null;
        }
        if (_effect != null)
        {
            UnityEngine.Object.Destroy(_effect);
            _effect = null;
        }
        if (_skillCtrl != null)
        {
            _skillCtrl.OnDestroy();
            _skillCtrl = null;
        }
    }

    /// <summary>
    /// Defaults to the first entry of the attacker's near-enemy list. If the attacker has an
    /// _enemyTarget that also appears in that list, that target is returned instead. An empty list
    /// returns null. Aliveness is not checked here.
    /// </summary>
    internal static CharaBehavior GetTargetEnemy(CharaBehavior attacker)
    {
        CharaBehavior result = null;
        if (attacker._nearEnemyList.Count > 0)
        {
            result = attacker._nearEnemyList[0].Chara;
            if (attacker._enemyTarget != null)
            {
                for (int i = 0; i < attacker._nearEnemyList.Count; i++)
                {
                    Pair<CharaBehavior, float> pair = attacker._nearEnemyList[i];
                    if (!(pair.Chara == null) && pair.Chara == attacker._enemyTarget)
                    {
                        result = attacker._enemyTarget;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Picks uniformly among the near enemies that are non-null and alive. It returns null when the
    /// list is empty or none of them are alive.
    /// </summary>
    internal static CharaBehavior GetTargetEnemyRandom(CharaBehavior attacker)
    {
        CharaBehavior result = null;
        if (attacker._nearEnemyList.Count > 0)
        {
            List<CharaBehavior> list = new List<CharaBehavior>();
            for (int i = 0; i < attacker._nearEnemyList.Count; i++)
            {
                Pair<CharaBehavior, float> pair = attacker._nearEnemyList[i];
                if (!(pair.Chara == null) && pair.Chara.IsAlive())
                {
                    list.Add(pair.Chara);
                }
            }
            if (list.Count > 0)
            {
                // The int overload of Random.Range excludes its maximum. With 3 live enemies,
                // index is 0, 1 or 2.
                int index = UnityEngine.Random.Range(0, list.Count);
                result = list[index];
            }
        }
        return result;
    }

    /// <summary>
    /// Builds the attack flags for a skill hit. A null chara or param returns skill_flag unchanged.
    /// If an override flag set exists, it replaces skill_flag outright and skips both the rolls and
    /// the OR at the end. Otherwise, when bCheckArtsFlag is true, ArtsFlag and then ManaArtsFlag
    /// abilities can each add MULTIHIT. Finally the ability attack flags are ORed in.
    /// </summary>
    internal static long AttackSkill_AttackFlag(CharaBehavior chara, long skill_flag, bool bCheckArtsFlag)
    {
        long flags = skill_flag;
        if (chara == null || chara._param == null)
        {
            return flags;
        }
        BattleParam param = chara._param;
        if (param.isAbilityAttackFlagSkill_OW())
        {
            flags = param.getAbilityAttackFlagSkill_OW();
            return flags;
        }
        if (bCheckArtsFlag)
        {
            List<skillParameter> artsList = param.GetAbilityList(ABILITY_TYPE.ArtsFlag);
            if (artsList != null && artsList.Count > 0)
            {
                for (int i = 0; i < artsList.Count; i++)
                {
                    skillParameter artsAbility = artsList[i];
                    // Only abilities carrying MULTIHIT roll. param0 is the chance, and the float
                    // Random.Range includes both ends, so a param0 of 1 always succeeds. The first
                    // success adds the flag and stops the loop.
                    if (artsAbility != null && Constants.GetAttackFlag(artsAbility.flag, ATTACK_FLAG.MULTIHIT) && UnityEngine.Random.Range(0f, 1f) <= artsAbility.param0)
                    {
                        flags = Constants.AddAttackFlag(flags, ATTACK_FLAG.MULTIHIT);
                        break;
                    }
                }
            }
            List<skillParameter> manaArtsList = param.GetAbilityList(ABILITY_TYPE.ManaArtsFlag);
            if (manaArtsList != null && manaArtsList.Count > 0)
            {
                for (int j = 0; j < manaArtsList.Count; j++)
                {
                    skillParameter manaAbility = manaArtsList[j];
                    if (manaAbility != null && Constants.GetAttackFlag(manaAbility.flag, ATTACK_FLAG.MULTIHIT))
                    {
                        // iParam0 and param2 name two mana jobs. A param3 of 0 means either job
                        // being current is enough; any other value requires both.
                        int jobA = manaAbility.iParam0;
                        int jobB = (int)manaAbility.param2;
                        bool eitherJob = (int)manaAbility.param3 == 0;
                        PanelManaGage manaGagePanel = InterfaceManager.Get().GetManaGagePanel();
                        bool jobsCurrent = eitherJob ? manaGagePanel.isCurrentManaJob_or(jobA, jobB) : manaGagePanel.isCurrentManaJob_and(jobA, jobB);
                        if (jobsCurrent && UnityEngine.Random.Range(0f, 1f) <= manaAbility.param0)
                        {
                            flags = Constants.AddAttackFlag(flags, ATTACK_FLAG.MULTIHIT);
                            break;
                        }
                    }
                }
            }
        }
        // Applied on every path that reaches this point, whether or not any roll succeeded.
        flags |= param.getAbilityAttackFlagSkill();
        return flags;
    }

    /// <summary>
    /// Rolls heal-flag abilities. Unlike the attack version it has no null guard: chara, its _param
    /// and both ability lists must be non-null. Every ability rolls independently, with no break,
    /// and each success ORs its flag into the result. heal_reg_time ends as the largest time among
    /// the successful rolls, or 0 if none succeeded; for example, successes with times 3 and 5 give
    /// 5.
    /// </summary>
    internal static long HealSkill_HealFlag(CharaBehavior chara, long skill_flag, out float heal_reg_time)
    {
        long result = skill_flag;
        heal_reg_time = 0f;
        BattleParam param = chara._param;
        List<skillParameter> artsList = param.GetAbilityList(ABILITY_TYPE.ArtsHealFlag);
        for (int i = 0; i < artsList.Count; i++)
        {
            skillParameter artsAbility = artsList[i];
            if (artsAbility != null && UnityEngine.Random.Range(0f, 1f) <= artsAbility.param0)
            {
                // Arts abilities keep their time in param1, while mana arts abilities use param4.
                float regTime = artsAbility.param1;
                result |= artsAbility.flag;
                if (heal_reg_time < regTime)
                {
                    heal_reg_time = regTime;
                }
            }
        }
        List<skillParameter> manaArtsList = param.GetAbilityList(ABILITY_TYPE.ManaArtsHealFlag);
        for (int j = 0; j < manaArtsList.Count; j++)
        {
            skillParameter manaAbility = manaArtsList[j];
            if (manaAbility != null)
            {
                // Same job rule as in AttackSkill_AttackFlag: param3 equal to 0 means either job,
                // any other value means both jobs.
                int jobA = manaAbility.iParam0;
                int jobB = (int)manaAbility.param2;
                bool eitherJob = (int)manaAbility.param3 == 0;
                PanelManaGage manaGagePanel = InterfaceManager.Get().GetManaGagePanel();
                bool jobsCurrent = eitherJob ? manaGagePanel.isCurrentManaJob_or(jobA, jobB) : manaGagePanel.isCurrentManaJob_and(jobA, jobB);
                if (jobsCurrent && UnityEngine.Random.Range(0f, 1f) <= manaAbility.param0)
                {
                    float regTime = manaAbility.param4;
                    result |= manaAbility.flag;
                    if (heal_reg_time < regTime)
                    {
                        heal_reg_time = regTime;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Computes damage as chain rate × statusAtk × ability rate × shortcut rate × support rate ×
    /// (weaponSkillAtk + 1), times skillAtk when bSkillAtk is true. Example: chain 1, status 100,
    /// ability 1.2, shortcut 1, support 1, weapon 0.5 and skillAtk 2 gives 100 × 1.2 × 1.5 × 2 =
    /// 360. Mana abilities can then scale the result further. _attacker must be set.
    /// </summary>
    internal float getBasicSkillAttack(bool bSkillAtk = true)
    {
        BattleParam param = _attacker._param;
        CharaStatus charaStatus = _attacker._charaStatus;
        // Paired with resetAbilityChargeAttack below, so the rate reads placed between the two
        // calls see whatever it sets. Keep any new rate reads inside that pair.
        param.calcAbilityChargeAttack();
        // Adding 1 turns the weapon bonus into a multiplier, so a bonus of 0 leaves the damage
        // unchanged.
        float weaponRate = param.weaponSkillAtk + 1f;
        float supportRate = charaStatus.GetSupportAttackSkill2();
        float abilityRate = param.getAbilitySkillAttackRate();
        float baseAtk = statusAtk;
        float damage = _skillChainRate * baseAtk * abilityRate * abilityShorcutAttackRate * supportRate * weaponRate;
        if (bSkillAtk)
        {
            damage *= _skillAtk.Value;
        }
        param.resetAbilityChargeAttack();
        skillParameter bugManaAbility = param.GetAbility(ABILITY_TYPE.BugManaAttack, null);
        if (bugManaAbility != null)
        {
            float bugMinRate = bugManaAbility.param2;
            float bugMaxRate = bugManaAbility.param3;
            PanelManaGage manaGagePanel = InterfaceManager.Get().GetManaGagePanel();
            float jobManaNum = manaGagePanel.GetCurrnetJobManaNum();
            // Mana count is capped at 8, so the 0.125 factor maps 0–8 mana onto 0–1 of the range
            // between the min and max rates.
            if (jobManaNum > 8f)
            {
                jobManaNum = 8f;
            }
            // Linear interpolation between the min and max rates: with min 1, max 2 and 4 mana,
            // the rate is 1 + 1 × 0.5 = 1.5. At 10 mana the count caps at 8, so the rate is 2.
            float bugManaRate = bugMinRate + (bugMaxRate - bugMinRate) * (jobManaNum * 0.125f);
            damage *= bugManaRate;
        }
        // Both the bug-mana and the mana abilities can be present, in which case their rates
        // multiply together.
        skillParameter manaAbility = param.GetAbility(ABILITY_TYPE.ManaAttack, null);
        if (manaAbility != null)
        {
            float manaMinRate = manaAbility.param2;
            float manaMaxRate = manaAbility.param3;
            PanelManaGage manaGagePanel = InterfaceManager.Get().GetManaGagePanel();
            float jobManaNum = manaGagePanel.GetCurrnetJobManaNum();
            if (jobManaNum > 8f)
            {
                jobManaNum = 8f;
            }
            float manaRate = manaMinRate + (manaMaxRate - manaMinRate) * (jobManaNum * 0.125f);
            damage *= manaRate;
        }
        return damage;
    }

    private static int randomLine()
    {
        // The max is exclusive, so the result ranges from 0 to groundDepth − 1.
        int result = UnityEngine.Random.Range(0, GroundManager.groundDepth);
        return result;
    }

    /// <summary>
    /// Z coordinate of a randomly chosen ground line.
    /// </summary>
    private static float randomLinePosZ()
    {
        int line = randomLine();
        float posZ = GroundManager.GetPosZ(line);
        return posZ;
    }

    /// <summary>
    /// Prefab choice follows a fixed priority: Kraken gender first, then Gel, then gun or rifle
    /// weapons or Metal gender, then the generic arrow set. Within a branch, the first matching
    /// effect flag wins. The Kraken branch checks only ICE then POISON. The generic arrows react
    /// only to ICE or FIRE, so BLIND, SLOW or POISON fall back to the default prefab.
    /// </summary>
    internal static string getAirStrike_ArrowEffName(BattleParam chara_param)
    {
        int effectFlag = chara_param.effectFlag;
        // Stays ALL when the weapon ID has no data, which skips the gun/rifle check unless the
        // gender is Metal.
        WeaponKind weaponKind = WeaponKind.ALL;
        weaponParameter weaponParameter = DataManager.weapon.get(chara_param.weaponID);
        if (weaponParameter != null)
        {
            weaponKind = weaponParameter.type;
        }
        string result = "Prefab/BtEffect_SP_ArrowRainNml";
        if (chara_param.genderType == GENDER_TYPE.Kraken)
        {
            result = "Prefab/BtEffect_SP_ikasumiRain_Nml";
            if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.ICE))
            {
                result = "Prefab/BtEffect_SP_ikasumiRain_Ice";
            }
            else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.POISON))
            {
                result = "Prefab/BtEffect_SP_ikasumiRain_Poison";
            }
        }
        else if (chara_param.genderType == GENDER_TYPE.Gel)
        {
            if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.BLIND))
            {
                result = "Prefab/BtEffect_SP_DorrowRain_Dark";
            }
            else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.SLOW))
            {
                result = "Prefab/BtEffect_SP_DorrowRain_Slow";
            }
            else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.POISON))
            {
                result = "Prefab/BtEffect_SP_DorrowRain_Poison";
            }
            else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.ICE))
            {
                result = "Prefab/BtEffect_SP_DorrowRain_Ice";
            }
            else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.FIRE))
            {
                result = "Prefab/BtEffect_SP_DorrowRain_Fire";
            }
            else
            {
                result = "Prefab/BtEffect_SP_DorrowRain_Nml";
            }
        }
        else if (weaponKind == WeaponKind.GUN || weaponKind == WeaponKind.RIFLE || chara_param.genderType == GENDER_TYPE.Metal)
        {
            if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.BLIND))
            {
                result = "Prefab/BtEffect_SP_GunRain_Dark";
            }
            else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.SLOW))
            {
                result = "Prefab/BtEffect_SP_GunRain_Slow";
            }
            else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.POISON))
            {
                result = "Prefab/BtEffect_SP_GunRain_Poison";
            }
            else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.ICE))
            {
                result = "Prefab/BtEffect_SP_GunRain_Ice";
            }
            else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.FIRE))
            {
                result = "Prefab/BtEffect_SP_GunRain_Fire";
            }
            else
            {
                result = "Prefab/BtEffect_SP_GunRain_Nml";
            }
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.ICE))
        {
            result = "Prefab/BtEffect_SP_ArrowRainIce";
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.FIRE))
        {
            result = "Prefab/BtEffect_SP_ArrowRainFire";
        }
        return result;
    }

    /// <summary>
    /// The first matching flag wins, in the order BLIND, SLOW, POISON, ICE, FIRE; with no match the
    /// default prefab is kept.
    /// </summary>
    internal static string getAirStrike_BombMagicEffName(int flag)
    {
        string result = "Prefab/BtEffect_SP_MagicRain_c_Nml";
        if (Constants.GetEffectFlag(flag, EFFECT_FLAG.BLIND))
        {
            result = "Prefab/BtEffect_SP_MagicRain_c_Dark";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.SLOW))
        {
            result = "Prefab/BtEffect_SP_MagicRain_c_Slow";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.POISON))
        {
            result = "Prefab/BtEffect_SP_MagicRain_c_Poison";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.ICE))
        {
            result = "Prefab/BtEffect_SP_MagicRain_c_Ice";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.FIRE))
        {
            result = "Prefab/BtEffect_SP_MagicRain_c_Fire";
        }
        return result;
    }

    /// <summary>
    /// Same flag priority as the bomb-magic rain above, applied to the explosion prefabs.
    /// </summary>
    internal static string getAirStrike_BombMagicExplosionEffName(int flag)
    {
        string result = "Prefab/BtEffect_SP_MagicExplosion_a_Nml";
        if (Constants.GetEffectFlag(flag, EFFECT_FLAG.BLIND))
        {
            result = "Prefab/BtEffect_SP_MagicExplosion_a_Dark";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.SLOW))
        {
            result = "Prefab/BtEffect_SP_MagicExplosion_a_Slow";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.POISON))
        {
            result = "Prefab/BtEffect_SP_MagicExplosion_a_Poison";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.ICE))
        {
            result = "Prefab/BtEffect_SP_MagicExplosion_a_Ice";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.FIRE))
        {
            result = "Prefab/BtEffect_SP_MagicExplosion_a_Fire";
        }
        return result;
    }

    /// <summary>
    /// Only ICE and then FIRE are checked; every other flag keeps the default prefab.
    /// </summary>
    internal static string getAirStrike_MagicEffName(int flag)
    {
        string result = "Prefab/BtEffect_SP_MagicFall_Nml";
        if (Constants.GetEffectFlag(flag, EFFECT_FLAG.ICE))
        {
            result = "Prefab/BtEffect_SP_MagicFall_Ice";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.FIRE))
        {
            result = "Prefab/BtEffect_SP_MagicFall_Fire";
        }
        return result;
    }

    /// <summary>
    /// Same five-flag priority as the bomb-magic rain, applied to the thunderbolt prefabs.
    /// </summary>
    internal static string getAirStrike_MagicEffNameThunderbolt(int flag)
    {
        string result = "Prefab/BtEffect_SP_Thunderbolt_02_Nml";
        if (Constants.GetEffectFlag(flag, EFFECT_FLAG.BLIND))
        {
            result = "Prefab/BtEffect_SP_Thunderbolt_02_Dark";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.SLOW))
        {
            result = "Prefab/BtEffect_SP_Thunderbolt_02_Slow";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.POISON))
        {
            result = "Prefab/BtEffect_SP_Thunderbolt_02_Poison";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.ICE))
        {
            result = "Prefab/BtEffect_SP_Thunderbolt_02_Ice";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.FIRE))
        {
            result = "Prefab/BtEffect_SP_Thunderbolt_02_Fire";
        }
        return result;
    }

    /// <summary>
    /// Same five-flag priority, applied to the slash prefabs.
    /// </summary>
    internal static string getAirStrike_SlashEffName(int flag)
    {
        string result = "Prefab/BtEffect_SP_SlashRainNml";
        if (Constants.GetEffectFlag(flag, EFFECT_FLAG.BLIND))
        {
            result = "Prefab/BtEffect_SP_SlashRainDark";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.SLOW))
        {
            result = "Prefab/BtEffect_SP_SlashRainSlow";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.POISON))
        {
            result = "Prefab/BtEffect_SP_SlashRainPoison";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.ICE))
        {
            result = "Prefab/BtEffect_SP_SlashRainIce";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.FIRE))
        {
            result = "Prefab/BtEffect_SP_SlashRainFire";
        }
        return result;
    }

    /// <summary>
    /// Same five-flag priority, applied to the spear prefabs.
    /// </summary>
    internal static string getAirStrike_SpearEffName(int flag)
    {
        string result = "Prefab/BtEffect_SP_SpearRainNml";
        if (Constants.GetEffectFlag(flag, EFFECT_FLAG.BLIND))
        {
            result = "Prefab/BtEffect_SP_SpearRainDark";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.SLOW))
        {
            result = "Prefab/BtEffect_SP_SpearRainSlow";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.POISON))
        {
            result = "Prefab/BtEffect_SP_SpearRainPoison";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.ICE))
        {
            result = "Prefab/BtEffect_SP_SpearRainIce";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.FIRE))
        {
            result = "Prefab/BtEffect_SP_SpearRainFire";
        }
        return result;
    }
}
