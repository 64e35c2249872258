/*
 * Shows a tinted marker effect under one character. It also draws ground overlays that preview the
 * character's normal attack or heal range and its active skill's range. Awake spawns the marker
 * and colors it by job, and Update makes it shrink in and pulse while SetBlink is on. DispJobRange
 * and DispSkillRange first clear every overlay, then instantiate the square or circle prefabs
 * passed in and tag them "RangeMark". DispSkillRange stores the chosen skill in the static
 * s_lastSkillUtil, and DispSkillRange_Update later uses it to move or rebuild those overlays as
 * the character moves. Overlay bookkeeping lives in static fields that every instance shares: one
 * single marker, a marker list and a grid of per-cell squares. As a result only one skill preview
 * exists at a time, and ClearRangeMark resets all of it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaMarker : MonoBehaviour {

	/// <summary>
	/// The CharaBehavior on the same GameObject. Nearly every method reads its _param,
	/// _charaStatus, _type and cachedTransform, so the component must exist before Awake runs.
	/// </summary>
	private CharaBehavior _myBehavior;
	/// <summary>
	/// The spawned marker effect, parented to the character so it follows it. SetVisible toggles
	/// this object, not the character.
	/// </summary>
	private Transform _markerTransform;
	/// <summary>
	/// Material of the marker's renderer. Update changes its color on every blinking frame, and
	/// SetBlink(false) puts the base color back.
	/// </summary>
	private Material _markerMaterial;
	/// <summary>
	/// The job tint applied in Awake. It is the color the blink pulses away from and returns to.
	/// </summary>
	private Color _baseColor;
	/// <summary>
	/// The marker's local scale, captured after parenting. Every blink scale is a multiple of it,
	/// so resetting to it undoes any blink frame.
	/// </summary>
	private Vector3 _baseScale;
	/// <summary>
	/// Seconds left in the current blink phase. It counts down from _blinkTime + _scaleTime. Values
	/// above _blinkTime are the shrink-in phase and values at or below it are the pulse phase.
	/// </summary>
	private float _blinkCounter;
	private bool _blinkFlag;

	/// <summary>
	/// Length in seconds of one pulse cycle. It is also the value the counter reloads to, so pulses
	/// repeat at this period.
	/// </summary>
	private const float _blinkTime = 0.5f;
	/// <summary>
	/// Length in seconds of the shrink-in phase that only the first cycle after SetBlink(true)
	/// plays.
	/// </summary>
	private const float _scaleTime = 0.2f;


	/// <summary>
	/// Needs _myBehavior._param to be filled by the time Awake runs, because the color switch below
	/// reads jobType from it.
	/// </summary>
	public void Awake () {

		_myBehavior = GetComponent<CharaBehavior> ();

		Vector3 pos = transform.position;
		// The effect prefab is loaded by path from Resources and spawned at the character's
		// current world position with no rotation.
		GameObject effectObj = Instantiate(Resources.Load("Effect/Prefab/eff_framemarker") , pos , Quaternion.identity) as GameObject;

		_markerTransform = effectObj.transform;
		// Setting the parent through Transform.parent keeps the world position. The marker
		// therefore stays where it was spawned and moves with the character from then on.
		_markerTransform.parent = _myBehavior.cachedTransform;

		Renderer renderer = effectObj.GetComponent<Renderer>();
		_markerMaterial = renderer.material;
		// Fallback red, kept only when jobType matches none of the five cases in the switch below.
		_baseColor = new Color (1.0f, 0.0f, 0.0f, 1.0f);

		// Read after reparenting, so this is the scale relative to the character's transform.
		// Every blink frame multiplies this value.
		_baseScale = _markerTransform.localScale;

		switch (_myBehavior._param.jobType) {
			case JOB_TYPE.WARRIOR:
				_baseColor = new Color(0.902f, 0.176f, 0.176f, 1.0f);
				break;
			case JOB_TYPE.ARCHERY:
				_baseColor = new Color(0.804f, 0.725f, 0.118f, 1.0f);
				break;
			case JOB_TYPE.WIZARD:
				_baseColor = new Color(0.588f, 0.275f, 0.843f, 1.0f);
				break;
			case JOB_TYPE.HEALER:
				_baseColor = new Color(0.255f, 1.0f, 0.255f, 1.0f);
				break;
			case JOB_TYPE.SHIELD:
				_baseColor = new Color(0.0f, 0.176f, 1.0f, 1.0f);
				break;
		}

		// Assigned once here. Update overrides the color only while blinking, and SetBlink(false)
		// restores this value.
		_markerMaterial.color = _baseColor;

		// s_lastSkillUtil is static, so creating any marker drops the skill selection that
		// DispSkillRange_Update would otherwise keep tracking for another character.
		s_lastSkillUtil = null;
	}

	// Use this for initialization
	public virtual void Start () {
		// Blinking starts off. Only SetBlink(true) arms the counter.
		_blinkCounter = 0.0f;
		_blinkFlag = false;

		Vector3 pos = _markerTransform.position;

		// Lifts each character's marker by its index so overlapping markers sit at distinct
		// heights. For example, index 0 gives y = 0.01 and index 3 gives y = 0.04.
		pos.y = 0.01f * ( _myBehavior._index + 1);
		_markerTransform.position = pos;

		{
			// The shared cell grid is indexed [z][x]: depth rows, each of width columns. This
			// matches the GetPos(j, i) calls in the area-flag methods.
			int ground_depth = GroundManager.groundDepth;
			int ground_width = GroundManager.groundWidth;

			if (s_AreaMarker == null) {
				s_AreaMarker = new GameObject[ground_depth][];

				for (int i = 0; i < s_AreaMarker.Length; ++i) {
					s_AreaMarker[i] = new GameObject[ground_width];
				}
			} else {
				// The grid is reallocated only when the ground size has changed, so markers
				// already recorded survive another character's Start. Only row 0 is compared
				// because every row is allocated with the same width.
				if (s_AreaMarker.Length != ground_depth ||
					s_AreaMarker[0].Length != ground_width) {
					s_AreaMarker = new GameObject[ground_depth][];

					for (int i = 0; i < s_AreaMarker.Length; ++i) {
						s_AreaMarker[i] = new GameObject[ground_width];
					}
				}
			}
		}
	}

	/// <summary>
	/// Drops this instance's references. It does not destroy the overlays, which only
	/// ClearRangeMark removes.
	/// </summary>
	public void OnDestroy () {
		_myBehavior = null;
		_markerTransform = null;
		_markerMaterial = null;

		// Both fields are static. Destroying any one marker therefore drops the current skill
		// preview and the cell grid for every character, and the next Start or ClearRangeMark
		// allocates a fresh grid.
		s_lastSkillUtil = null;
		s_AreaMarker = null;
	}

	// Update is called once per frame
	public void Update () {

		// Trace after SetBlink(true): the counter starts at 0.7. While it is between 0.7 and 0.5,
		// rate falls from 1 to 0, so the marker shrinks from 4× to 1× its base scale. From 0.5
		// down to 0, rate = sin(counter / 0.5 · π) rises to 1 at 0.25 and falls back to 0. During
		// that time the color brightens and the scale dips by up to 10%.
		if( _blinkFlag ){
			_blinkCounter -= Time.deltaTime;

			if( _blinkCounter > 0.0f ){
				if (_blinkCounter > _blinkTime) {
					// For example, with the counter at 0.6, rate = (0.6 − 0.5) / 0.2 = 0.5, so the
					// scale is 2.5 × base.
					float rate = (_blinkCounter - _blinkTime) / _scaleTime;
					_markerTransform.localScale = _baseScale * (1.0f + rate * 3.0f);
				} else {
					float rate = Mathf.Sin(_blinkCounter / _blinkTime * Mathf.PI);
					// Unity Color addition is per component and includes alpha. For the healer
					// tint, the peak gives (0.755, 1.5, 0.755) with alpha 1.5, so channels can
					// exceed 1.
					_markerMaterial.color = _baseColor + Color.white * rate * 0.5f;
					_markerTransform.localScale = _baseScale * (1.0f - rate * 0.1f );
				}
			}else{
				// The counter reloads to _blinkTime, not _blinkTime + _scaleTime, so later cycles
				// pulse without the shrink-in. Nothing is drawn on this frame, so the previous
				// frame's color and scale carry over.
				_blinkCounter = _blinkTime;
			}
		}
	}

	/// <summary>
	/// Calling it with true while already blinking restarts the shrink-in from 0.7.
	/// </summary>
	public void SetBlink( bool flag ){
		_blinkFlag = flag;

		if( _blinkFlag ){
			_blinkCounter = _blinkTime + _scaleTime;
		}else{
			_blinkCounter = 0.0f;
			_markerMaterial.color = _baseColor;
			_markerTransform.localScale = _baseScale;
		}
	}

	/// <summary>
	/// Blinking is stopped first, so a marker hidden mid-pulse shows its base look when it is shown
	/// again. Range overlays are not touched.
	/// </summary>
	public void SetVisible( bool flag ){
		SetBlink( false );
		_markerTransform.gameObject.SetActive( flag );
	}

	/// <summary>
	/// Previews the character's normal attack or heal area. pos is used only when snapGrid is true.
	/// When time &gt; 0, each overlay plays "grid_fadeout" and is destroyed after time seconds;
	/// otherwise it stays until ClearRangeMark. These overlays are found later only through their
	/// tag, because they are not added to the static lists.
	/// </summary>
	public void DispJobRange( Vector3 pos
								, GameObject ResourceSquare
								, GameObject ResourceCircle
								, bool snapGrid
								, float time
							)
	{
		// ClearRangeMark is static. It removes every RangeMark overlay in the scene, including
		// other characters' overlays and any skill preview.
		ClearRangeMark();

		Vector3 disp_position = Vector3.zero;
		Transform parent = _myBehavior.cachedTransform;
		// With snapping, the overlay sits at the centre of the ground cell containing pos and has
		// no parent. localPosition then acts as a world position, and the overlay stays put when
		// the character moves. Without snapping, it is centred on the character and follows it.
		if (snapGrid) {
			int grid_x = GroundManager.GetGroundX (pos.x);
			int grid_z = GroundManager.GetGroundZ (pos.z);

			disp_position = GroundManager.GetPos (grid_x, grid_z);

			parent = null;
		}

		JOB_TYPE attack_attri = JOB_TYPE.WARRIOR;

		// battleType decides the shape first: short attack uses the circle, long attack the strip
		// and heal the healer area. Any other battle type falls back to the job type.
		switch( _myBehavior._param.battleType ){
		case BATTLE_TYPE.SHORT_ATTACK:
			attack_attri = JOB_TYPE.WARRIOR;
			break;
		case BATTLE_TYPE.LONG_ATTACK:
			attack_attri = JOB_TYPE.ARCHERY;
			break;
		case BATTLE_TYPE.HEAL:
			attack_attri = JOB_TYPE.HEALER;
			break;
		default:
			attack_attri = _myBehavior._param.jobType;
			break;
		}

		// Warrior and shield use a fixed circle of radius 1.8, drawn with a scale of 3.6 on x and
		// z.
		switch (attack_attri)
		{
		case JOB_TYPE.WARRIOR:
		case JOB_TYPE.SHIELD:
			{
				float _damage_radius = 1.8f; 

				GameObject instCircle = GameObject.Instantiate( ResourceCircle );

				Transform splash_transform = instCircle.transform;
				splash_transform.parent = parent;
				splash_transform.localPosition = disp_position;
				// A y scale of 0 flattens the prefab onto the ground, which every overlay in this
				// class does.
				splash_transform.localScale = new Vector3(_damage_radius*2, 0, _damage_radius*2);

				Renderer splash_renderer = instCircle.GetComponent<Renderer>();
				// Dark red at 0.8 alpha marks attack ranges here. The healer branch uses dark
				// green instead.
				splash_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.8f);

				instCircle.tag = "RangeMark";

				if( time > 0.0f ){
					// Expects the prefab to carry an Animation component with a "grid_fadeout"
					// clip. Destroy is timed to the same duration as the fade.
					instCircle.GetComponent<Animation>().Play("grid_fadeout");
					Destroy( instCircle , time);
				}
			}
			break;
		// Archer and wizard get a horizontal strip running from the character toward −x along the
		// ground width.
		case JOB_TYPE.ARCHERY:
		case JOB_TYPE.WIZARD:
			{
				GameObject instSquare = GameObject.Instantiate( ResourceSquare ) as GameObject;

				Transform effect_transform = instSquare.transform;
				effect_transform.parent = parent;

				float range_rate_x = 1.0f;
				float range_rate_y = 1.0f;

				// When the body-size status is at its minimum or maximum, the strip is adjusted by
				// statusBodyRadius. Parented strips divide their x by it, and world-placed strips
				// multiply their depth by it. For example, with rate 2, a parented strip uses an x
				// factor of 0.5, and a snapped strip uses a depth factor of 2.
				bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
				if (parent != null && rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate_x = 1.0f / rate;
					range_rate_y = 1.0f;
				} else if (parent == null  && rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate_x = 1.0f;
					range_rate_y = rate;
				}
				
				// For a ground width of 6, disp_distance = 9. Unsnapped and with no body rate, the
				// centre is at x = 0 − 4.5 + 0.75 = −3.75, the length is 9 and the depth is 1.5.
				float disp_distance = GroundManager.groundWidth * 1.5f;

				effect_transform.localPosition = new Vector3 (( disp_position.x - (disp_distance*0.5f) + 0.75f ) * range_rate_x, disp_position.y, disp_position.z);
				effect_transform.localScale = new Vector3 ( disp_distance * range_rate_x, 0, 1.5f * range_rate_y);

				Renderer effect_renderer = instSquare.GetComponent<Renderer>();
				effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.8f);

				instSquare.tag = "RangeMark";

				if( time > 0.0f ){
					instSquare.GetComponent<Animation>().Play("grid_fadeout");
					Destroy( instSquare , time);
				}
			}
			break;
		// Healer area values come from the base healer parameters. When the add flag is set, range
		// type, width and depth are replaced, while offset and radius are summed. For example, a
		// base radius of 2 plus an add radius of 1 gives 3.
		case JOB_TYPE.HEALER:
			{
				BattleParam.sHealerParam sHealParam = _myBehavior._param.getHealerParam();

				bool add_flag = _myBehavior._param.isHealerParamAdd();

				HEAL_RANGE_TYPE range_type	= sHealParam._healRangeType;
				float offsetX				= sHealParam._healRangeOffsetX;
				float radius				= sHealParam._healRadius;

				float width = sHealParam._healRangeWidth;
				float depth = sHealParam._healRangeDepth;

				if( add_flag ){
					BattleParam.sHealerParam sHealParamAdd = _myBehavior._param.getHealerParamAdd();
					range_type	 = sHealParamAdd._healRangeType;

					offsetX		+= sHealParamAdd._healRangeOffsetX;
					radius		+= sHealParamAdd._healRadius;

					width = sHealParamAdd._healRangeWidth;
					depth = sHealParamAdd._healRangeDepth;
				}
			
				// Only CIRCLE and SQUARE draw anything. Any other range type leaves the area
				// empty.
				switch( range_type ){
					case HEAL_RANGE_TYPE.CIRCLE:
					{
						GameObject instCircle = GameObject.Instantiate( ResourceCircle );
					
						if( instCircle != null ){
							// The circle radius is scaled by the ability heal range. For example,
							// radius 3 at a rate of 1.2 gives 3.6, drawn as a scale of 7.2.
							float rangeRate = _myBehavior._param.GetAbilityNormalHealRange();

							// 個人ヒールの規定値設定
							float _damage_radius = radius * rangeRate;

							Transform effect_transform = instCircle.transform;

							// offsetX shifts the centre toward −x. For example, an offset of 1.5
							// moves it 1.5 units from the character or cell centre.
							disp_position.x = disp_position.x - offsetX;

							effect_transform.parent = parent;
							effect_transform.localPosition = disp_position;
							effect_transform.localScale = new Vector3( _damage_radius * 2.0f , 0, _damage_radius * 2.0f );

							Renderer effect_renderer = instCircle.GetComponent<Renderer>();
							effect_renderer.material.color = new Color( 0.0f, 0.17f, 0.0f, 0.8f );

							instCircle.tag = "RangeMark";

							if( time > 0.0f ){
								instCircle.GetComponent<Animation>().Play("grid_fadeout");
								Destroy( instCircle , time);
							}
						}
					}
					break;

					case HEAL_RANGE_TYPE.SQUARE:
					{
						GameObject instSquare = GameObject.Instantiate( ResourceSquare );

						if( instSquare != null ){
							// The square uses the width and depth as given, without the ability
							// heal-range rate the circle applies.
							float disp_width = width;
							float disp_depth = depth;

							Transform effect_transform = instSquare.transform;

							disp_position.x = disp_position.x - offsetX;

							effect_transform.parent = parent;
							effect_transform.localPosition = disp_position;
							effect_transform.localScale = new Vector3( disp_width , 0 , disp_depth );

							Renderer effect_renderer = instSquare.GetComponent<Renderer>();
							effect_renderer.material.color = new Color( 0.0f, 0.17f, 0.0f, 0.8f );

							instSquare.tag = "RangeMark";

							if( time > 0.0f ){
								instSquare.GetComponent<Animation>().Play("grid_fadeout");
								Destroy( instSquare , time);
							}
						}
					}
					break;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Picks the skill to preview. First it asks bhExAttack.think_attack for a pattern. If none
	/// comes back, it uses the character's atvSkillID; otherwise it takes the first non-null boss
	/// skill entry whose skillid0 is not PCOMMAND. The result goes into s_lastSkillUtil for
	/// DispSkillRange_Update, and then the shapes are drawn.
	/// </summary>
	public void DispSkillRange (
							GameObject ResourceSquare
							, GameObject ResourceCircle
							)
	{
		ClearRangeMark();

		s_lastSkillUtil = null;

		BattleParam battle_param = _myBehavior._param;

		bhSkillUtil skill_util = null;
		BattleBossPattern up_pattern = bhExAttack.think_attack(battle_param, true, false, false, true, true);
		if (up_pattern == null) {
			SKILL_TYPE skill_type = battle_param.atvSkillID;
			// initializeSkillUtil may give null for this skill type, in which case nothing is
			// drawn and the method returns below.
			skill_util = bhSkillUtil.initializeSkillUtil(skill_type);
			if (skill_util != null) {
				skill_util.initialize_param(skill_type, _myBehavior);
			}
		} else {
			List<BattleBossSkill> boss_skill = up_pattern.getListBattleBossSkill();
			// The loop stops at the first usable entry. If every entry is null or PCOMMAND,
			// skill_util stays null and nothing is shown.
			if (boss_skill.Count > 0) {
				for (int ii = 0; ii < boss_skill.Count; ++ii) {
					BattleBossSkill data = boss_skill[ii];
					if (data != null) {
						SKILL_TYPE skill_type = (SKILL_TYPE)data.skillid0;
						if (skill_type != SKILL_TYPE.PCOMMAND) {
							skill_util = bhSkillUtil.initializeSkillUtil(skill_type);
							skill_util.initialize_ExAttack(_myBehavior, data);
							break;
						}
					}
				}
			}
		}
		// With no skill chosen, the method returns after the overlays have already been cleared
		// and s_lastSkillUtil is null, so DispSkillRange_Update does nothing.
		if (skill_util == null) {
			return;
		}

		// Stored before drawing so that DispSkillRange_Update can look up the skill type and
		// parameters for the overlays built next.
		s_lastSkillUtil = skill_util;
		internal_disp_skill_range(this, ref ResourceCircle, ref ResourceSquare, ref battle_param, ref skill_util);
	}


	/// <summary>
	/// Builds the overlay for one skill type. A single shape is recorded in s_skillRangeMarker;
	/// several shapes, such as per-target circles or per-cell squares, go into
	/// s_skillRangeMarkerList. Which field a case fills matters, because DispSkillRange_Update
	/// moves the single marker or diffs the list. Skill types with no case draw nothing.
	/// </summary>
	private void internal_disp_skill_range(	MonoBehaviour behavior
											, ref GameObject resource_circle
											, ref GameObject resource_square
											, ref BattleParam battle_param
											, ref bhSkillUtil skill_util )
	{
		// These checks only write to the log. Execution continues into the switch either way.
		if (skill_util == null) {
			Debug.Log("!!!!!! skill_util is null.");
		}

		if (s_lastSkillUtil == null) {
			Debug.Log("!!!!!! s_lastSkillUtil is null.");
		}

		if (resource_square == null) {
			Debug.Log("!!!!!! resource_square is null.");
		}

		if (resource_circle == null) {
			Debug.Log("!!!!!! resource_circle is null.");
		}

		if (battle_param == null) {
			Debug.Log("!!!!!! battle_param is null.");
		}
		if (skill_util == null) {
			Debug.Log("!!!!!! skill_util is null.");
		}

		switch (skill_util.SkillType)
		{
		case SKILL_TYPE.SUMMON:
			// The three parameters are ORed into one bitmask, and bit n marks cell n, with x = n %
			// groundWidth and z = n / groundWidth. With width 6 and a mask of 129 (bits 0 and 7),
			// squares appear at (0,0) and (1,1). The loop ends when no bits remain or every cell
			// index has been visited.
			for (int cursor = (int)skill_util.skillparam2 | (int)skill_util.skillparam4 | (int)skill_util.skillparam6, index = 0; cursor != 0 && index < GroundManager.groundWidth * GroundManager.groundDepth; ++index) {
				int check = cursor & 1;
				cursor = cursor >> 1;
				if (check != 0) {
					GameObject instSquare = GameObject.Instantiate( resource_square );

					Transform split_transform = instSquare.transform;
					int ground_x = index % GroundManager.groundWidth;
					int ground_z = index / GroundManager.groundWidth;
					// The squares are placed in world space with no parent, so they do not follow
					// the character.
					split_transform.position = GroundManager.GetPos ( ground_x, ground_z );
					split_transform.localScale = new Vector3 (1.5f, 0, 1.5f);

					Renderer split_renderer = instSquare.GetComponent<Renderer>();
					split_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

					instSquare.tag = "RangeMark";

					s_skillRangeMarkerList.Add(split_transform);
				}
			}

			break;
		// Melee skills draw a circle on the character with radius attackRadius × statusAtkRadius.
		// For example, 1.5 × 1.2 = 1.8, drawn as a scale of 3.6.
		case SKILL_TYPE.ATTACK_NORMAL:
		case SKILL_TYPE.ATTACK_REPEAT:
		case SKILL_TYPE.ATTACK_CURSE:
		case SKILL_TYPE.ARMOR_BREAK:
		case SKILL_TYPE.KNUCKLE_RUSH:
		case SKILL_TYPE.ATTACK_THROW:
			{
				GameObject instCircle = GameObject.Instantiate( resource_circle );

				Transform splash_transform = instCircle.transform;
				splash_transform.parent = _myBehavior.cachedTransform;
				splash_transform.localPosition = Vector3.zero;

				float damage_radius = battle_param.attackRadius * battle_param.statusAtkRadius; 
				splash_transform.localScale = new Vector3(damage_radius*2, 0, damage_radius*2);

				Renderer splash_renderer = instCircle.GetComponent<Renderer>();
				splash_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				instCircle.tag = "RangeMark";

				s_skillRangeMarker = splash_transform;
			}
			break;
		// Dash draws a strip of length (skillparam2 + 1.5) × range_rate, centred at minus half
		// that length. For example, skillparam2 = 4.5 and rate 1 give length 6 centred at x = −3.
		case SKILL_TYPE.ATTACK_DASH:
			{
				float range_rate = 1.0f;

				bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
				if (rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate = 1.0f / rate;

				}

				GameObject instSquare = GameObject.Instantiate( resource_square ) as GameObject;

				Transform effect_transform = instSquare.transform;
				effect_transform.parent = _myBehavior.cachedTransform;
				float disp_distance = skill_util.skillparam2;
				float disp_distance_rate = (disp_distance + 1.5f) * range_rate;

				effect_transform.localPosition = new Vector3 (-(disp_distance_rate*0.5f), 0, 0);
				effect_transform.localScale = new Vector3 (disp_distance_rate, 0, 1.5f);

				Renderer effect_renderer = instSquare.GetComponent<Renderer>();
				effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				instSquare.tag = "RangeMark";

				s_skillRangeMarker = effect_transform;
			}
			break;
		// A circle of radius skillparam2 × range_rate, placed skillparam4 toward −x from the
		// character. The offset itself is not scaled by range_rate.
		case SKILL_TYPE.ATTACK_AREA:
			{
				float range_rate = 1.0f;
				bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
				if (rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate = 1.0f / rate;
				}

				GameObject instCircle = GameObject.Instantiate(resource_circle);
				Transform effect_transform = instCircle.transform;

				effect_transform.parent = _myBehavior.cachedTransform;
				effect_transform.localPosition = Vector3.left * skill_util.skillparam4;

				float range_width = skill_util.skillparam2;
				float range_width_rate = range_width * 2.0f * range_rate;
				effect_transform.localScale = new Vector3( range_width_rate, 0, range_width_rate);

				Renderer effect_renderer = instCircle.GetComponent<Renderer>();
				effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				instCircle.tag = "RangeMark";

				s_skillRangeMarker = effect_transform;
			}
			break;
		// Same circle as ATTACK_AREA, but centred on the character.
		case SKILL_TYPE.DAMAGED_ATTACK:
			{
				float range_rate = 1.0f;

				bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
				if (rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate = 1.0f / rate;

				}

				GameObject instCircle = GameObject.Instantiate( resource_circle ) as GameObject;

				Transform effect_transform = instCircle.transform;
				effect_transform.parent = _myBehavior.cachedTransform;
				effect_transform.localPosition = Vector3.zero;

				float range_width = skill_util.skillparam2;
				float range_width_rate = range_width * 2.0f * range_rate;
				effect_transform.localScale = new Vector3( range_width_rate, 0, range_width_rate);

				Renderer effect_renderer = instCircle.GetComponent<Renderer>();
				effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				instCircle.tag = "RangeMark";

				s_skillRangeMarker = effect_transform;
			}
			break;

		// All these shooting and support types share one full-width strip, 1.5 deep, through the
		// character's row.
		case SKILL_TYPE.SHOOT_NORMAL:			// 敵単体
		case SKILL_TYPE.SHOOT_BACK:
		case SKILL_TYPE.DAMAGED_SHOOT:
		case SKILL_TYPE.SHOOT_CURSE:
		case SKILL_TYPE.MAGIC_CIRCLE:
		case SKILL_TYPE.SHOOT_REPEAT:
		case SKILL_TYPE.SHOOT_SPREAD:			// 敵複数
		case SKILL_TYPE.SHOOT_HEAL:				// ヒール
		case SKILL_TYPE.MANA_PRESENT:
		case SKILL_TYPE.LOCKED_MAGNET_LINE:
		case SKILL_TYPE.SHOOT_SEMTEX:
		case SKILL_TYPE.SHOOT_CHAIN:
		case SKILL_TYPE.CHARGE_SHOOT:
		case SKILL_TYPE.CHARGE_SPREAD:
			// The 1.5 depth passed here is multiplied by range_rate inside the helper, and 0 means
			// no x offset.
			internal_disp_skill_range_ShootNormalType(resource_square, resource_circle, 1.5f, 0.0f, new Color( 0.54f, 0.08f, 0.08f, 0.5f));
			break;
		// Draws a small green circle under each character BattleManager returns for the PLAYER
		// side with these flags. Each circle is parented to its character and kept in the list.
		case SKILL_TYPE.HEAL_ALL:				// 全体回復
		case SKILL_TYPE.SUPPORT_ALL:			// アビリティ強化
		case SKILL_TYPE.SHIELD_ALL:
		case SKILL_TYPE.ADDITION_ALL:
		case SKILL_TYPE.REGENERATION_ALL:
		case SKILL_TYPE.HEAL_POWER:
		case SKILL_TYPE.HEAL_DEFENSE:
		case SKILL_TYPE.HEAL_STRENGTH:
			{
				List<CharaBehavior> player_behaviours = BattleManager.Get().GetMemberList(eCharaType.PLAYER, true, false, true);

				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				Vector3 instance_scale = new Vector3(1.5f, 0, 1.5f);

				for (int i = 0; i < player_behaviours.Count; ++i) {
					CharaBehavior player_behaviour = player_behaviours[i];

					GameObject instCircle = GameObject.Instantiate( resource_circle );

					Transform splash_transform = instCircle.transform;
					splash_transform.parent = player_behaviour.cachedTransform;
					splash_transform.localPosition = Vector3.zero;
					splash_transform.localScale = instance_scale;

					Renderer splash_renderer = instCircle.GetComponent<Renderer>();
					splash_renderer.material.color = attack_range_color;

					instCircle.tag = "RangeMark";

					s_skillRangeMarkerList.Add(splash_transform);
				}
			}
			break;
		// Same as the group-heal case, except that the caster's own character is skipped.
		case SKILL_TYPE.LOCKED_SUPPORT:
		case SKILL_TYPE.LOCKED_HEAL:
			{
				List<CharaBehavior> player_behaviours = BattleManager.Get().GetMemberList(eCharaType.PLAYER, true, false, true);

				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				Vector3 instance_scale = new Vector3(1.5f, 0, 1.5f);

				for (int i = 0; i < player_behaviours.Count; ++i) {
					CharaBehavior player_behaviour = player_behaviours[i];
					if (player_behaviour != _myBehavior) {
						GameObject instCircle = GameObject.Instantiate( resource_circle );

						Transform splash_transform = instCircle.transform;
						splash_transform.parent = player_behaviour.cachedTransform;
						splash_transform.localPosition = Vector3.zero;
						splash_transform.localScale = instance_scale;

						Renderer splash_renderer = instCircle.GetComponent<Renderer>();
						splash_renderer.material.color = attack_range_color;

						instCircle.tag = "RangeMark";

						s_skillRangeMarkerList.Add(splash_transform);
					}
				}
			}
			break;
		// Self-targeted skills draw one fixed-size green circle under the caster.
		case SKILL_TYPE.HEAL_OWN:				// 個人回復
		case SKILL_TYPE.SUPPORT_OWN:			// 個人アビリティ強化
		case SKILL_TYPE.SHIELD_OWN:
		case SKILL_TYPE.DAMAGED_SUPPORT:
		case SKILL_TYPE.ADDITION_OWN:
		case SKILL_TYPE.MANA_CYCLE:
		case SKILL_TYPE.ADD_FUNNEL:
		case SKILL_TYPE.CHANGE_FORM:
		case SKILL_TYPE.ADD_FUNNEL2:
		case SKILL_TYPE.CHANGE_FORM2:
			{
				GameObject instCircle = GameObject.Instantiate( resource_circle );

				Transform splash_transform = instCircle.transform;
				splash_transform.parent = _myBehavior.cachedTransform;
				splash_transform.localPosition = Vector3.zero;
				splash_transform.localScale = new Vector3(1.5f, 0, 1.5f);

				Renderer splash_renderer = instCircle.GetComponent<Renderer>();
				splash_renderer.material.color = new Color(0.0f, 0.5f, 0.0f, 0.8f);

				instCircle.tag = "RangeMark";

				s_skillRangeMarker = splash_transform;
			}
			break;
		// A rectangle skillparam2 wide along x and skillparam3 deep along z, both scaled by
		// range_rate. Its centre is at −width/2, so it extends from the character toward −x.
		case SKILL_TYPE.ATTACK_FRONT:
			{
				float range_rate = 1.0f;

				bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
				if (rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate = 1.0f / rate;
				}

				GameObject instCircle = GameObject.Instantiate( resource_square );

				Transform effect_transform = instCircle.transform;
				effect_transform.parent = _myBehavior.cachedTransform;

				float range_width = skill_util.skillparam2 * range_rate;
				float range_depth = skill_util.skillparam3 * range_rate;
				Vector3 instance_position = new Vector3 (-range_width / 2.0f, 0.0f, 0.0f);
				Vector3 instance_scale = new Vector3 (range_width, 0.0f, range_depth);
				effect_transform.localPosition = instance_position;
				effect_transform.localScale = instance_scale;

				Renderer effect_renderer = instCircle.GetComponent<Renderer>();
				effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				instCircle.tag = "RangeMark";

				s_skillRangeMarker = effect_transform;
			}
			break;
		// Whole-enemy attacks use a fixed area mask, expanded around the caster's cell by
		// makeFieldBitArea, with edge mode on.
		case SKILL_TYPE.ATTACK_ALL:			//敵全体
		case SKILL_TYPE.DAMAGED_ATTACK_ALL:
			{
				int grid_flag = 262143;
				Transform my_transform = _myBehavior.cachedTransform;
				Vector3 world_position = my_transform.position;
				// Clamping maps a character standing just off the grid to the nearest edge cell,
				// so the mask always has a valid origin.
				int grid_x = Mathf.Clamp( GroundManager.GetGroundX(world_position.x), 0, GroundManager.groundWidth - 1);
				int grid_z = Mathf.Clamp (GroundManager.GetGroundZ(world_position.z), 0, GroundManager.groundDepth - 1);
				internal_disp_skill_range_area_flag(resource_square, resource_circle, grid_flag, grid_x, grid_z, true);
			}
			break;
		// Random or targeted drops draw one square covering the whole field.
		case SKILL_TYPE.SHOOT_RANDOM:
		case SKILL_TYPE.SHOOT_TARGET:
		case SKILL_TYPE.INTERVAL_FALL:
			internal_disp_skill_range_AllField(resource_square, resource_circle, new Color(0.54f, 0.08f, 0.08f, 0.5f));
			break;
		case SKILL_TYPE.SNIPE_AREA:			//狙撃
			{
				// The mask comes from skillparam2 truncated to int, and is expanded around the
				// caster's clamped cell.
				int flags = (int)skill_util.skillparam2;
				Transform my_transform = _myBehavior.cachedTransform;
				Vector3 world_position = my_transform.position;
				int grid_x = Mathf.Clamp (GroundManager.GetGroundX (world_position.x), 0, GroundManager.groundWidth - 1);
				int grid_z = Mathf.Clamp (GroundManager.GetGroundZ (world_position.z), 0, GroundManager.groundDepth - 1);
				internal_disp_skill_range_area_flag (resource_square, resource_circle, flags, grid_x, grid_z, true);
			}
			break;

		case SKILL_TYPE.LOCKED_MAGNET:
			// A skillparam5 of zero means the whole field. Any other value is used as the circle
			// radius, scaled by range_rate.
			if (Mathf.Abs(skill_util.skillparam5) < Mathf.Epsilon) {
				internal_disp_skill_range_AllField(resource_square, resource_circle, new Color(0.54f, 0.08f, 0.08f, 0.5f));
			} else {
				float range_rate = 1.0f;

				bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
				if (rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate = 1.0f / rate;
				}

				GameObject instCircle = GameObject.Instantiate(resource_circle);

				Transform effect_transform = instCircle.transform;
				effect_transform.parent = _myBehavior.cachedTransform;
				effect_transform.localPosition = Vector3.zero;

				float range_width = skill_util.skillparam5;
				float range_width_rate = range_width * range_rate;
				Vector3 instance_scale = new Vector3(range_width_rate * 2.0f, 0.0f, range_width_rate * 2.0f);
				effect_transform.localScale = instance_scale;

				Color effect_color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
				Renderer effect_renderer = instCircle.GetComponent<Renderer>();
				effect_renderer.material.color = effect_color;

				instCircle.tag = "RangeMark";

				s_skillRangeMarker = effect_transform;
			}
			break;
		case SKILL_TYPE.LOCKED_CURSE:
			{
				// Draws a red circle under each enemy BattleManager returns, parented to that
				// enemy.
				List<CharaBehavior> enemy_behaviours = BattleManager.Get().GetMemberList(eCharaType.ENEMY, true, false, true);

				Color attack_range_color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
				Vector3 instance_scale = new Vector3(1.5f, 0, 1.5f);

				for (int i = 0; i < enemy_behaviours.Count; ++i) {
					CharaBehavior enemy_behaviour = enemy_behaviours[i];

					GameObject instCircle = GameObject.Instantiate( resource_circle );

					Transform splash_transform = instCircle.transform;
					splash_transform.parent = enemy_behaviour.cachedTransform;
					splash_transform.localPosition = Vector3.zero;
					splash_transform.localScale = instance_scale;

					Renderer splash_renderer = instCircle.GetComponent<Renderer>();
					splash_renderer.material.color = attack_range_color;

					instCircle.tag = "RangeMark";

					s_skillRangeMarkerList.Add(splash_transform);
				}
			}
			break;

		case SKILL_TYPE.CREATE_WALL:
		case SKILL_TYPE.ATTACK_WALL:
			{
				// A skillparam3 of zero previews a single cell one column toward −x from the
				// caster, kept as the single marker so DispSkillRange_Update can move it. Any
				// other value is an area mask, and only ATTACK_WALL reads the edge flag from
				// skillparam4.
				int create_flag = (int)skill_util.skillparam3;

				if( create_flag == 0 )
				{
					// The column is not clamped here, unlike the mask branch. A GroundX() of 0
					// passes column −1 to GetPos.
					int grid_x = _myBehavior.GroundX() - 1;
					int grid_z = _myBehavior.GroundZ();

					Vector3 pos = GroundManager.GetPos(grid_x, grid_z);

					GameObject instSquare = GameObject.Instantiate(resource_square) as GameObject;

					Transform effect_transform = instSquare.transform;
					effect_transform.position = pos;
					effect_transform.localScale = new Vector3(1.5f, 0, 1.5f);

					Renderer effect_renderer = instSquare.GetComponent<Renderer>();
					effect_renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);

					instSquare.tag = "RangeMark";

					s_skillRangeMarker = effect_transform;
				}else{
					bool bEdge = false;
					if( skill_util.SkillType == SKILL_TYPE.ATTACK_WALL )
					{
						bEdge = ((int)skill_util.skillparam4) != 0;
					}
					Transform my_transform = _myBehavior.cachedTransform;
					Vector3 world_position = my_transform.position;
					int grid_x = Mathf.Clamp (GroundManager.GetGroundX (world_position.x), 0, GroundManager.groundWidth - 1);
					int grid_z = Mathf.Clamp (GroundManager.GetGroundZ (world_position.z), 0, GroundManager.groundDepth - 1);
					internal_disp_skill_range_area_flag(resource_square, resource_circle, create_flag, grid_x, grid_z, bEdge);
				}
			}
			break;
		
		case SKILL_TYPE.CREATE_TRAP:
			{
				// The trap preview uses the same one-cell-ahead rule as the wall's single-cell
				// branch.
				int grid_x = _myBehavior.GroundX() - 1;
				int grid_z = _myBehavior.GroundZ();

				Vector3 pos = GroundManager.GetPos (grid_x, grid_z);

				GameObject instSquare = GameObject.Instantiate (resource_square) as GameObject;

				Transform effect_transform = instSquare.transform;
				effect_transform.position = pos;
				effect_transform.localScale = new Vector3 (1.5f, 0, 1.5f);

				Renderer effect_renderer = instSquare.GetComponent<Renderer> ();
				effect_renderer.material.color = new Color (0.54f, 0.08f, 0.08f, 0.5f);

				instSquare.tag = "RangeMark";

				s_skillRangeMarker = effect_transform;

			}
			break;
		
			// Chooses the member with the lowest hp ratio, breaking ties by the smaller world x.
			// For example, ratios 0.5 at x = 3, 0.3 at x = 5 and 0.3 at x = 2 select the last. The
			// first non-null member is taken unconditionally, so the 1.0 starting ratio never
			// excludes anyone.
			case SKILL_TYPE.HEAL_WEAK:		// HPが最も低い味方を編成順で先の方から選択、その味方に続けて攻撃
			{
				List<CharaBehavior> target_behaviors = BattleManager.Get().GetMemberList(eCharaType.PLAYER, true, false, true, false);

				CharaBehavior selected = null;
				float select_hp_rate = 1.0f;
				for( int i = 0; i < target_behaviors.Count ; i++ ){
					CharaBehavior target_behavior = target_behaviors[i];
					if (target_behavior == null) {
						continue;
					}

					bool select_flag = selected == null;
					// The ratio is hp multiplied by the stored reciprocal of max hp. Ties use
					// exact float equality.
					float check_hp_rate = target_behavior._param.hp * target_behavior._param.inv_hpMax;
					if (!select_flag) {
						if( check_hp_rate < select_hp_rate ){
							select_flag = true;
						}
					}

					if (!select_flag) {
						if (check_hp_rate == select_hp_rate) {
							if (target_behavior.cachedTransform.position.x < selected.cachedTransform.position.x) {
								select_flag = true;
							}
						}
					}

					if( select_flag ){
						selected = target_behavior;
						select_hp_rate = check_hp_rate;
					}
				}

				// With no member returned, no circle is drawn and the single marker stays null.
				if (selected != null) {
					Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
					Vector3 instance_scale = new Vector3(1.5f, 0, 1.5f);

					GameObject instCircle = GameObject.Instantiate(resource_circle);

					Transform splash_transform = instCircle.transform;
					splash_transform.parent = selected.cachedTransform;
					splash_transform.localPosition = Vector3.zero;
					splash_transform.localScale = instance_scale;

					Renderer splash_renderer = instCircle.GetComponent<Renderer>();
					splash_renderer.material.color = attack_range_color;

					instCircle.tag = "RangeMark";

					s_skillRangeMarker = splash_transform;
				}
			}
			break;
			// The landing point is skillparam2 away from the caster: toward −x for players and
			// toward +x otherwise, clamped to the field's x limits. For example, a player at x = 6
			// with skillparam2 = 4 lands at 2.
			case SKILL_TYPE.ATTACK_HIGHJUMP:	// 1体のみ
			case SKILL_TYPE.ATTACK_HIGHJUMP2:	// 指定位置範囲
			{
				Transform myTrans = _myBehavior.cachedTransform;
				float move_distance = _myBehavior._type == eCharaType.PLAYER ? -skill_util.skillparam2 : skill_util.skillparam2;
				Vector3 highjump_pos = myTrans.position;
				highjump_pos.x += move_distance;
				float xMin = GroundManager.GetPosXMin();
				float xMax = GroundManager.GetPosXMax();
				if (highjump_pos.x < xMin) {
					highjump_pos.x = xMin;
				} else if (highjump_pos.x > xMax) {
					highjump_pos.x = xMax;
				}

				GameObject instCircle = GameObject.Instantiate(resource_circle);

				Transform splash_transform = instCircle.transform;
				splash_transform.position = highjump_pos;
				float range_width = skill_util.skillparam4;
				// A skillparam4 below Epsilon falls back to attackRadius. Both branches multiply
				// by statusAtkRadius, so a radius of 2 at 1.1 draws a scale of 4.4.
				float range_width_rate = (range_width < Mathf.Epsilon) ? _myBehavior._param.attackRadius * _myBehavior._param.statusAtkRadius : range_width * _myBehavior._param.statusAtkRadius;
				splash_transform.localScale = new Vector3(range_width_rate * 2.0f, 0, range_width_rate * 2.0f);

				Renderer splash_renderer = instCircle.GetComponent<Renderer>();
				splash_renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);

				instCircle.tag = "RangeMark";

				s_skillRangeMarker = splash_transform;
			}
			break;
			// The drop point is offset by skillparam3 in the side-dependent direction. The circle
			// radius is skillparam2, stretched by skillparam4 on x and skillparam5 on z.
			case SKILL_TYPE.FALL_AREA:		// 範囲ダメージ
			{
				Transform myTrans = _myBehavior.cachedTransform;
				float move_distance = _myBehavior._type == eCharaType.PLAYER ? -skill_util.skillparam3 : skill_util.skillparam3;
				Vector3 fall_pos = myTrans.position;
				fall_pos.x += move_distance;
				float xMin = GroundManager.GetPosXMin();
				float xMax = GroundManager.GetPosXMax();
				if (fall_pos.x < xMin) {
					fall_pos.x = xMin;
				} else if (fall_pos.x > xMax) {
					fall_pos.x = xMax;
				}

				// A zero stretch factor is treated as 1. For example, radius 1.5, width 2 and
				// depth 0 give a scale of (6, 0, 3).
				float rangeWidth = skill_util.skillparam4;
				float rangeDepth = skill_util.skillparam5;
				if (Mathf.Abs(rangeWidth) <= Mathf.Epsilon) {
					rangeWidth = 1.0f;
				}
				if (Mathf.Abs(rangeDepth) <= Mathf.Epsilon) {
					rangeDepth = 1.0f;
				}

				GameObject instCircle = GameObject.Instantiate(resource_circle);

				Transform splash_transform = instCircle.transform;
				splash_transform.position = fall_pos;
				float circrle_radius = skill_util.skillparam2;
				splash_transform.localScale = new Vector3(circrle_radius * 2.0f * rangeWidth, 0, circrle_radius * 2.0f * rangeDepth);

				Renderer splash_renderer = instCircle.GetComponent<Renderer>();
				splash_renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);

				instCircle.tag = "RangeMark";

				s_skillRangeMarker = splash_transform;
			}
			break;
			// Draws a strip skillparam2 ahead of the caster, centred on the field's mid z and 1.5
			// × groundDepth deep, so it spans every row.
			case SKILL_TYPE.SHOOT_FRONT:	// 全部のラインの前列を攻撃
			{
				Transform my_transform = _myBehavior.cachedTransform;
				float move_distance = _myBehavior._type == eCharaType.PLAYER ? -skill_util.skillparam2 : skill_util.skillparam2;
				Vector3 target_pos = my_transform.position;
				target_pos.x += move_distance;
				float depth_min = GroundManager.GetPosZMin ();
				float depth_max = GroundManager.GetPosZMax ();
				target_pos.z = ( depth_min + depth_max ) * 0.5f;

				// A width below Epsilon, including any negative value, is replaced by 1.5.
				float range_width = skill_util.skillparam4 < Mathf.Epsilon ? 1.5f : skill_util.skillparam4;

				float xMin = GroundManager.GetPosXMin();
				float xMax = GroundManager.GetPosXMax();
				if (target_pos.x < xMin) {
					target_pos.x = xMin;
				} else if (target_pos.x > xMax) {
					target_pos.x = xMax;
				}

				GameObject instSquare = GameObject.Instantiate( resource_square ) as GameObject;

				Transform effect_transform = instSquare.transform;
				effect_transform.position = target_pos;
				effect_transform.localScale = new Vector3(range_width, 0, 1.5f * GroundManager.groundDepth);

				Renderer effect_renderer = instSquare.GetComponent<Renderer>();
				effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				instSquare.tag = "RangeMark";

				s_skillRangeMarker = effect_transform;
			}
			break;
		// The blast circle has radius skillparam1 and is centred skillparam2 ahead of the caster,
		// clamped to the field's x range.
		case SKILL_TYPE.BOMB_THROW:
			{
				Transform my_transform = _myBehavior.cachedTransform;
				float move_distance = _myBehavior._type == eCharaType.PLAYER ? -skill_util.skillparam2 : skill_util.skillparam2;
				float bomb_radius = skill_util.skillparam1;
				Vector3 target_pos = my_transform.position;
				target_pos.x += move_distance;
				float xMin = GroundManager.GetPosXMin();
				float xMax = GroundManager.GetPosXMax();
				if (target_pos.x < xMin) {
					target_pos.x = xMin;
				} else if (target_pos.x > xMax) {
					target_pos.x = xMax;
				}

				GameObject instCircle = GameObject.Instantiate(resource_circle);

				Transform splash_transform = instCircle.transform;
				splash_transform.position = target_pos;
				splash_transform.localScale = new Vector3(bomb_radius * 2.0f, 0, bomb_radius * 2.0f);

				Renderer splash_renderer = instCircle.GetComponent<Renderer>();
				splash_renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);

				instCircle.tag = "RangeMark";

				s_skillRangeMarker = splash_transform;
			}
			break;
		case SKILL_TYPE.TARGET_CURSE:	// 攻撃範囲指定
		case SKILL_TYPE.LOCKED_TARGET_CURSE:
			{
				Color attack_range_color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
				// The target side is the eCharaType with underlying value 1 for a player caster
				// and value 0 otherwise.
				eCharaType target_type = (eCharaType)((_myBehavior._type == eCharaType.PLAYER) ? 1 : 0);
				// Target kind comes from skillparam1 and the count limit from skillparam4, with no
				// job, weapon or home filtering.
				internal_disp_skill_range_target(resource_square, resource_circle, target_type, (TARGET_TYPE)skill_util.skillparam1, (int)skill_util.skillparam4, false, 0, false, 0, attack_range_color);
			}
			break;
		case SKILL_TYPE.SUPPORT_TARGET:	// アビ強化範囲
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				internal_disp_skill_range_target(resource_square, resource_circle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam6, (int)skill_util.skillparam5, false, 0, false, 0, attack_range_color);
			}
			break;
		case SKILL_TYPE.SHIELD_TARGET:	// シールド範囲
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				internal_disp_skill_range_target(resource_square, resource_circle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam4, (int)skill_util.skillparam3, false, 0, false, 0, attack_range_color);
			}
			break;
		case SKILL_TYPE.LOCKED_SUPPORT_TARGET:
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				// A target count of −1 removes the limit. Members are filtered by the job
				// parameter in iparam0.
				internal_disp_skill_range_target(resource_square, resource_circle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam0, -1, true, skill_util.iparam0, false, 0, attack_range_color);
			}
			break;

		case SKILL_TYPE.REACTIVE_HEAL:
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				internal_disp_skill_range_target(resource_square, resource_circle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam3, -1, true, skill_util.iparam0, false, 0, attack_range_color);
			}
			break;

		case SKILL_TYPE.SHOOT_LASER:			// 敵方向レーザー
		case SKILL_TYPE.DUAL_SPIRAL:
			{
				// A laser's depth is skillparam4, and DUAL_SPIRAL doubles it. A laser whose depth
				// does not exceed skillparam5 uses skillparam5 instead. For example, skillparam4 =
				// 1 and skillparam5 = 1.5 give 1.5.
				float depth = (skill_util.SkillType == SKILL_TYPE.SHOOT_LASER) ? skill_util.skillparam4 : skill_util.skillparam4 * 2.0f;
				float depth_rate = (skill_util.SkillType == SKILL_TYPE.SHOOT_LASER && depth <= skill_util.skillparam5) ? skill_util.skillparam5 : depth;
				Color instance_color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);
				// The strip is shifted an extra two body radii toward −x.
				float pos_x = -_myBehavior._param.bodyRadius * 2.0f;
				internal_disp_skill_range_ShootNormalType(resource_square, resource_circle, depth_rate, pos_x, instance_color);
			}
			break;

		case SKILL_TYPE.SUPPORT_PLUS:
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				// At most one target, filtered by both job (iparam0) and weapon flags (skillflag).
				internal_disp_skill_range_target(resource_square, resource_circle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam6, 1, true, skill_util.iparam0, true, skill_util.skillflag, attack_range_color);
			}
			break;
		case SKILL_TYPE.FIELD_CHANGE:
			{
				internal_disp_skill_range_AllField(resource_square, resource_circle, new Color(0.0f, 0.5f, 0.0f, 0.8f));
			}
			break;
		case SKILL_TYPE.MAGIC_RANDOM:
			{
				int flags = (int)skill_util.skillparam5;
				// A zero skillparam5 means the whole field. Otherwise its decimal digits are read
				// in pairs, each divided by 10.
				if (flags == 0) {
					internal_disp_skill_range_AllField(resource_square, resource_circle, new Color(0.54f, 0.08f, 0.08f, 0.5f));
				} else {
					// Worked example: 251530 gives an offset of 30 → 3.0 toward −x, a depth of 15
					// → 1.5 and a width of 25 → 2.5. Abs is applied only to width and depth, so a
					// negative value can flip the offset's sign.
					float width = flags % 100 * 0.1f;
					float charge_width = Mathf.Abs((flags / 10000) % 100 * 0.1f);
					float charge_depth = Mathf.Abs((flags / 100) % 100 * 0.1f);

					GameObject instSquare = GameObject.Instantiate(resource_square);

					Transform range_transform = instSquare.transform;
					range_transform.parent = _myBehavior.cachedTransform;
					range_transform.localPosition = new Vector3(-width, 0.0f, 0.0f);
					range_transform.localScale = new Vector3(charge_width, 0, charge_depth);

					Renderer shoot_renderer = instSquare.GetComponent<Renderer>();
					shoot_renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);

					instSquare.tag = "RangeMark";

					s_skillRangeMarker = range_transform;
				}
			}
			break;
		case SKILL_TYPE.HIGHJUMP_TARGET:
			{
				int flags = (int)skill_util.skillparam5;
				if (flags == 0) {
					internal_disp_skill_range_AllField(resource_square, resource_circle, new Color(0.54f, 0.08f, 0.08f, 0.5f));
				} else {
					Transform myTrans = _myBehavior.cachedTransform;
					// The last two digits over 10 give the forward distance, and the next two give
					// the radius. For example, 1530 gives a distance of 3.0 and a radius of 1.5,
					// drawn as a scale of 3.0.
					float range_width = (flags / 100) % 100 * 0.1f;
					float charge_depth = flags % 100 * 0.1f;
					float move_distance = _myBehavior._type == eCharaType.PLAYER ? -charge_depth : charge_depth;
					Vector3 highjump_pos = myTrans.position;
					highjump_pos.x += move_distance;
					float xMin = GroundManager.GetPosXMin();
					float xMax = GroundManager.GetPosXMax();
					if (highjump_pos.x < xMin) {
						highjump_pos.x = xMin;
					} else if (highjump_pos.x > xMax) {
						highjump_pos.x = xMax;
					}

					GameObject instCircle = GameObject.Instantiate(resource_circle);

					Transform splash_transform = instCircle.transform;
					splash_transform.position = highjump_pos;
					splash_transform.localScale = new Vector3(range_width * 2.0f, 0, range_width * 2.0f);

					Renderer splash_renderer = instCircle.GetComponent<Renderer>();
					splash_renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);

					instCircle.tag = "RangeMark";

					s_skillRangeMarker = splash_transform;
				}
			}
			break;
			case SKILL_TYPE.SHOOT_ALERT:	//全レーン攻撃
			{
				// The area mask comes from skillparam1 and is expanded around the caster's clamped
				// cell, as in SNIPE_AREA.
				int flags = (int)skill_util.skillparam1;
				Transform my_transform = _myBehavior.cachedTransform;
				Vector3 world_position = my_transform.position;
				int grid_x = Mathf.Clamp (GroundManager.GetGroundX (world_position.x), 0, GroundManager.groundWidth - 1);
				int grid_z = Mathf.Clamp (GroundManager.GetGroundZ (world_position.z), 0, GroundManager.groundDepth - 1);
				internal_disp_skill_range_area_flag (resource_square, resource_circle, flags, grid_x, grid_z, true);
			}
			break;
		case SKILL_TYPE.SET_AREA:
			{
				// These three types share the packed radius-and-distance circle and differ only in
				// which parameter holds the packed value.
				internal_disp_skill_range_circle_XXYY( resource_circle, skill_util.skillparam2);
			}
			break;
		case SKILL_TYPE.MODE_LAUNCHER:
			{
				internal_disp_skill_range_circle_XXYY( resource_circle, skill_util.skillparam0);
			}
			break;

		case SKILL_TYPE.ECHO_AREA:			// スキル使用 リングエフェクト表示
			{
				internal_disp_skill_range_circle_XXYY( resource_circle, skill_util.skillparam2);
			}
			break;

		case SKILL_TYPE.HEAL_UNION:
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				internal_disp_skill_range_target(resource_square, resource_circle, _myBehavior._type, TARGET_TYPE.GROUP_ALL, -1, false, 0, false, 0, attack_range_color);
			}
			break;
			case SKILL_TYPE.FLAG_ATTACK:		// 旗
			{
				// A non-zero skillparam5 is a packed circle value. Zero means the whole field.
				if (Mathf.Abs(skill_util.skillparam5) > Mathf.Epsilon) {
					internal_disp_skill_range_circle_XXYY( resource_circle, skill_util.skillparam5);
				}else{
					internal_disp_skill_range_AllField(resource_square, resource_circle, new Color(0.54f, 0.08f, 0.08f, 0.5f));
				}
			}
			break;
		case SKILL_TYPE.SHOOT_YOYO:
			{
				// The strip's x scale is skillparam7 as given. range_rate applies only to its
				// offset and its 1.5 depth.
				float range_width = skill_util.skillparam7;

				float range_rate = 1.0f;

				bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
				if (rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate = 1.0f / rate;
				}

				GameObject instSquare = GameObject.Instantiate(resource_square);

				Transform range_transform = instSquare.transform;
				range_transform.parent = _myBehavior.cachedTransform;
				range_transform.localPosition = new Vector3(-range_width * range_rate * 0.5f, 0.0f, 0.0f);
				range_transform.localScale = new Vector3(range_width, 0, 1.5f * range_rate);

				Renderer shoot_renderer = instSquare.GetComponent<Renderer>();
				shoot_renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);

				instSquare.tag = "RangeMark";

				s_skillRangeMarker = range_transform;
			}
			break;
		case SKILL_TYPE.CHARGE_FRONT:	//前方範囲突進
			{
				// The packed rectangle value is handed to BattleHitUtil to turn into a ground
				// rectangle around the caster.
				int rangeXXYYZZV = (int)skill_util.skillparam0;
				internal_disp_skill_range_Rect_XXYYZZV( resource_square, rangeXXYYZZV, _myBehavior.cachedTransform);
			}
			break;
		case SKILL_TYPE.SUPPORT_AREA:
			{
				// The int cast happens before the multiply, which appends a zero digit. For
				// example, 123456 becomes 1234560.
				int rangeXXYYZZV = (int)skill_util.skillparam9 * 10;
				internal_disp_skill_range_Rect_XXYYZZV(resource_square, rangeXXYYZZV, _myBehavior.cachedTransform);
			}
			break;
		case SKILL_TYPE.ENCHANT_GUTS:
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				// Target kind comes from skillparam3 and the count from skillparam2, with no
				// filters.
				internal_disp_skill_range_target(resource_square, resource_circle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam3, (int)skill_util.skillparam2, false, 0, false, 0, attack_range_color);
			}
			break;
		case SKILL_TYPE.MAKE_AREA:
			{
				// Like the wall, but the single cell's row is clamped to the ground depth, and its
				// column goes through Exec_MAKE_AREA_sub_PositionAdjust. The mask branch uses
				// area_flag2, which applies the same column adjustment to every cell.
				int create_flag = (int)skill_util.skillparam3;

				if( create_flag == 0 )
				{
					int my_x = _myBehavior.GroundX() - 1;
					int my_z = _myBehavior.GroundZ();

					if( my_z < 0 )
					{
						my_z = 0;
					} else if (my_z >= GroundManager.groundDepth) {
						my_z = GroundManager.groundDepth - 1;
					}

					my_x = bhSkillUtil.Exec_MAKE_AREA_sub_PositionAdjust( my_x, my_z );
					Vector3 pos = GroundManager.GetPos(my_x, my_z);

					GameObject instSquare = GameObject.Instantiate(resource_square) as GameObject;

					Transform effect_transform = instSquare.transform;
					effect_transform.position = pos;
					effect_transform.localScale = new Vector3(1.5f, 0, 1.5f);

					Renderer effect_renderer = instSquare.GetComponent<Renderer>();
					effect_renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);

					instSquare.tag = "RangeMark";

					s_skillRangeMarker = effect_transform;
				}else{
					bool bEdge = (((int)skill_util.skillparam4)!=0);
					Transform my_transform = _myBehavior.cachedTransform;
					Vector3 world_position = my_transform.position;
					int grid_x = Mathf.Clamp (GroundManager.GetGroundX (world_position.x), 0, GroundManager.groundWidth - 1);
					int grid_z = Mathf.Clamp (GroundManager.GetGroundZ (world_position.z), 0, GroundManager.groundDepth - 1);
					internal_disp_skill_range_area_flag2(resource_square, resource_circle, create_flag, grid_x, grid_z, bEdge);
				}
			}
			break;
		case SKILL_TYPE.STEEL_GUARD_MOVE:	// ディフェンダー増援S移動攻撃
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				// Targets are filtered by both job and weapon flags, with a count from
				// skillparam1.
				internal_disp_skill_range_target(resource_square, resource_circle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam3, (int)skill_util.skillparam1, true, skill_util.iparam0, true, skill_util.skillflag, attack_range_color);
			}
			break;
		case SKILL_TYPE.REFLECTION_BARRIER:	// リフレクションT攻撃
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				// This is the only case that uses the home filter, taken from skillparam5, through
				// the longer overload.
				internal_disp_skill_range_target(resource_square, resource_circle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam6, (int)skill_util.skillparam4, true, skill_util.iparam0, false, 0, true, (int)skill_util.skillparam5, attack_range_color);
			}
			break;
		case SKILL_TYPE.STEEL_GUARD:	// ディフェンダー増援S
			{
				// A non-zero skillparam2 puts a green circle under every player member. Those
				// circles are neither the single marker nor in the list, so DispSkillRange_Update
				// returns early and only ClearRangeMark's tag search removes them.
				bool add_inc = ((int)skill_util.skillparam2) != 0;

				if (add_inc)
				{
					List<CharaBehavior> player_behaviours = BattleManager.Get().GetMemberList(eCharaType.PLAYER, true, false, true);

					Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
					Vector3 instance_scale = new Vector3(1.5f, 0, 1.5f);

					for (int i = 0; i < player_behaviours.Count; ++i) {
						CharaBehavior player_behaviour = player_behaviours[i];

						GameObject instCircle = GameObject.Instantiate(resource_circle);

						Transform splash_transform = instCircle.transform;
						splash_transform.parent = player_behaviour.cachedTransform;
						splash_transform.localPosition = Vector3.zero;
						splash_transform.localScale = instance_scale;

						Renderer splash_renderer = instCircle.GetComponent<Renderer>();
						splash_renderer.material.color = attack_range_color;

						instCircle.tag = "RangeMark";
					}
				} else {
					GameObject instCircle = GameObject.Instantiate(resource_circle);

					Transform splash_transform = instCircle.transform;
					splash_transform.parent = _myBehavior.cachedTransform;
					splash_transform.localPosition = Vector3.zero;
					splash_transform.localScale = new Vector3(1.5f, 0, 1.5f);

					Renderer splash_renderer = instCircle.GetComponent<Renderer>();
					splash_renderer.material.color = new Color(0.0f, 0.5f, 0.0f, 0.8f);

					instCircle.tag = "RangeMark";

					s_skillRangeMarker = splash_transform;
				}
			}
			break;
		case SKILL_TYPE.SHOOT_SET:
			{
				float range_rate = 1.0f;

				bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
				if (rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate = 1.0f / rate;
				}

				// Width (skillparam2 + 0.75) × range_rate, anchored at the caster and extending
				// toward −x.
				float width = (skill_util.skillparam2 + 0.75f) * range_rate;

				GameObject instSquare = GameObject.Instantiate( resource_square ) as GameObject;

				Transform effect_transform = instSquare.transform;
				effect_transform.parent = _myBehavior.cachedTransform;
				effect_transform.localPosition = new Vector3 (-width * 0.5f, 0, 0);
				effect_transform.localScale = new Vector3 (width, 0, 1.5f);

				Renderer effect_renderer = instSquare.GetComponent<Renderer>();
				effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				instSquare.tag = "RangeMark";

				s_skillRangeMarker = effect_transform;
			}
			break;
		case SKILL_TYPE.ATTACK_BREATH:
			// Selected, but nothing is drawn. Both marker fields stay empty, so
			// DispSkillRange_Update returns early.
			break;
		case SKILL_TYPE.SHOOT_DOUBLE:
			{
				float range_rate = 1.0f;

				bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
				if (rate_flag) {
					float rate = _myBehavior._param.statusBodyRadius;
					range_rate = 1.0f / rate;
				}

				// An empty parent tagged RangeMark holds both strips. Destroying it through
				// ClearRangeMark also takes its children, which carry no tag themselves.
				GameObject instTag = new GameObject(string.Empty);
				instTag.tag = "RangeMark";
				Transform tag_transform = instTag.transform;

				tag_transform.parent = _myBehavior.cachedTransform;
				tag_transform.localPosition = Vector3.zero;
				tag_transform.localScale = Vector3.one;

				// プレイヤー目線
				GameObject instSquare = GameObject.Instantiate( resource_square ) as GameObject;

				Transform front_effect_transform = instSquare.transform;
				front_effect_transform.parent = tag_transform;

				// With ground width 6 and rate 1, the centre x is −(1.5 × 5 × 0.5) = −3.75 and the
				// width is 9. This strip sits one row toward +z, and the next sits one row toward
				// −z.
				front_effect_transform.localPosition = new Vector3(-((1.5f * (GroundManager.groundWidth-1)) * range_rate * 0.5f), 0, 1.5f * range_rate);
				front_effect_transform.localScale = new Vector3(GroundManager.groundWidth * 1.5f * range_rate, 0, 1.5f);

				Renderer front_effect_renderer = instSquare.GetComponent<Renderer>();
				front_effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				// 敵目線
				GameObject behindSquare = GameObject.Instantiate( resource_square ) as GameObject;

				Transform behind_effect_transform = behindSquare.transform;
				behind_effect_transform.parent = tag_transform;
				behind_effect_transform.localPosition = new Vector3(-((1.5f * (GroundManager.groundWidth-1)) * range_rate * 0.5f), 0, -1.5f * range_rate);
				behind_effect_transform.localScale = new Vector3(GroundManager.groundWidth * 1.5f * range_rate, 0, 1.5f);

				Renderer behind_effect_renderer = behindSquare.GetComponent<Renderer>();
				behind_effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				// The container becomes the single marker, so the pair can be handled as one
				// object.
				s_skillRangeMarker = tag_transform;
			}
			break;

		case SKILL_TYPE.DAMAGE_AREA:
			{
				float param = skill_util.skillparam2;
				// Packed like MAGIC_RANDOM. For example, 302010 gives a distance of 10 → 1.0, a
				// height of 20 → 2.0 and a width of 30 → 3.0.
				float range_distance = ((int)param % 100) * 0.1f;
				float range_width = Mathf.Abs(((int)param / 10000) % 100 * 0.1f);
				float range_height = Mathf.Abs(((int)param / 100) % 100 * 0.1f);


				GameObject instSquare = GameObject.Instantiate( resource_square ) as GameObject;

				Transform effect_transform = instSquare.transform;
				effect_transform.parent = _myBehavior.cachedTransform;
				effect_transform.localPosition = new Vector3(-range_distance, 0, 0);
				effect_transform.localScale = new Vector3 (range_width, 0, range_height);

				Renderer effect_renderer = instSquare.GetComponent<Renderer>();
				effect_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

				instSquare.tag = "RangeMark";

				s_skillRangeMarker = effect_transform;
			}
			break;
		}
	}

	/// <summary>
	/// A strip as long as the whole ground width, parented to the caster and extending toward −x.
	/// With width 6, rate 1 and offset 0, its centre is at −3.75, its length is 9 and its depth is
	/// depth × range_rate.
	/// </summary>
	private void internal_disp_skill_range_ShootNormalType(GameObject ResourceSquare
		, GameObject ResourceCircle
		, float depth
		, float offsetx
		, Color col
		)
	{
		float range_rate = 1.0f;

		bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
		if (rate_flag) {
			float rate = _myBehavior._param.statusBodyRadius;
			range_rate = 1.0f / rate;
		}

		GameObject instSquare = GameObject.Instantiate( ResourceSquare ) as GameObject;

		Transform shoot_transform = instSquare.transform;
		shoot_transform.parent = _myBehavior.cachedTransform;

		shoot_transform.localPosition = new Vector3(-(1.5f * (GroundManager.groundWidth-1)) * range_rate * 0.5f + offsetx, 0, 0);
		shoot_transform.localScale = new Vector3(1.5f * GroundManager.groundWidth * range_rate , 0, depth * range_rate);

		Renderer shoot_renderer = instSquare.GetComponent<Renderer>();
		shoot_renderer.material.color = col;

		instSquare.tag = "RangeMark";

		s_skillRangeMarker = shoot_transform;
	}

	/// <summary>
	/// Covers the whole field. No parent is set, so localPosition is the world position. For width
	/// 6 and depth 3, the centre is (3.75, 0, 2.25) and the scale is (10.5, 0, 4.5).
	/// </summary>
	private void internal_disp_skill_range_AllField(GameObject ResourceSquare
		, GameObject ResourceCircle
		, Color col
		)
	{
		GameObject instSquare = GameObject.Instantiate( ResourceSquare ) as GameObject;

		Transform shoot_transform = instSquare.transform;

		shoot_transform.localPosition = new Vector3(1.5f * (GroundManager.groundWidth-1) * 0.5f, 0, 1.5f * GroundManager.groundDepth * 0.5f );
		shoot_transform.localScale = new Vector3(1.5f * (GroundManager.groundWidth+1) , 0, 1.5f * GroundManager.groundDepth);

		Renderer shoot_renderer = instSquare.GetComponent<Renderer>();
		shoot_renderer.material.color = col;

		instSquare.tag = "RangeMark";

		s_skillRangeMarker = shoot_transform;
	}

	/// <summary>
	/// Expands the area mask around (my_x, my_z) into a [z][x] bool grid and puts a square on each
	/// true cell. Each grid slot is cleared, then refilled with the square placed there.
	/// DispSkillRange_Update compares against this record to decide whether to rebuild.
	/// </summary>
	private void internal_disp_skill_range_area_flag(GameObject ResourceSquare
		, GameObject ResourceCircle
		, int area, int my_x, int my_z, bool bEdge )
	{
		Transform splash_transform = null;

		// The loop bounds come from s_AreaMarker, so the returned grid must be at least that large
		// in both dimensions.
		bool[][] area_flags = bhSkillUtil.makeFieldBitArea(area, my_x, my_z, bEdge);
		for (int i = 0; i < s_AreaMarker.Length; ++i) {
			for (int j = 0; j < s_AreaMarker[i].Length; ++j) {

				s_AreaMarker [i] [j] = null;

				if (area_flags [i] [j]) {
					GameObject instSquare = GameObject.Instantiate( ResourceSquare ) as GameObject;

					splash_transform = instSquare.transform;
					splash_transform.position = GroundManager.GetPos(j, i);
					splash_transform.localScale = new Vector3 (1.5f, 0, 1.5f);

					Renderer splash_renderer = instSquare.GetComponent<Renderer>();
					splash_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

					instSquare.tag = "RangeMark";

					s_skillRangeMarkerList.Add(splash_transform);

					s_AreaMarker [i] [j] = instSquare;
				}
			}
		}
	}

	/// <summary>
	/// Same as area_flag, except that each true cell's column goes through
	/// Exec_MAKE_AREA_sub_PositionAdjust. Results outside 0 to frontLine − 1 are skipped, and the
	/// square is recorded under the adjusted column.
	/// </summary>
	private void internal_disp_skill_range_area_flag2(GameObject ResourceSquare
		, GameObject ResourceCircle
		, int area, int my_x, int my_z, bool bEdge )
	{
		Transform splash_transform = null;

		bool[][] area_flags = bhSkillUtil.makeFieldBitArea(area, my_x, my_z, bEdge);
		for (int i = 0; i < s_AreaMarker.Length; ++i) {
			for (int j = 0; j < s_AreaMarker[i].Length; ++j) {

				s_AreaMarker [i] [j] = null;

				if (area_flags [i] [j]) {
					int judge_x = bhSkillUtil.Exec_MAKE_AREA_sub_PositionAdjust(j, i);
					if( judge_x < 0 || judge_x >= GroundManager.frontLine ){
						continue;
					}

					GameObject instSquare = GameObject.Instantiate( ResourceSquare ) as GameObject;

					splash_transform = instSquare.transform;
					splash_transform.position = GroundManager.GetPos(judge_x, i);
					splash_transform.localScale = new Vector3 (1.5f, 0, 1.5f);

					Renderer splash_renderer = instSquare.GetComponent<Renderer>();
					splash_renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f);

					instSquare.tag = "RangeMark";

					s_skillRangeMarkerList.Add(splash_transform);

					s_AreaMarker [i] [judge_x] = instSquare;
				}
			}
		}
	}


	/// <summary>
	/// Decodes a packed XXYY value. Integer division gives the radius from the leading digits and
	/// the distance from the last two, each divided by 10. For example, 1530 gives radius 1.5 and
	/// distance 3.0, both scaled by range_rate. The circle is parented to the caster, placed that
	/// distance toward −x and clamped to the field.
	/// </summary>
	private void internal_disp_skill_range_circle_XXYY( GameObject ResourceCircle
		, float rangeXXYY
		)
	{
		float range_rate = 1.0f;

		bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
		if (rate_flag) {
			float rate = _myBehavior._param.statusBodyRadius;
			range_rate = 1.0f / rate;
		}

		GameObject instCircle = GameObject.Instantiate( ResourceCircle );

		Transform effect_transform = instCircle.transform;
		effect_transform.parent = _myBehavior.cachedTransform;

		// The cast and the /100 are integer operations, so a fraction in the parameter is dropped
		// before /10.0f.
		float range_width = (int)rangeXXYY / 100 / 10.0f * range_rate;
		float range_distance = (int)rangeXXYY % 100 / 10.0f * range_rate;
		Vector3 instance_scale = new Vector3 (range_width * 2.0f, 0.0f, range_width * 2.0f);
		effect_transform.localScale = instance_scale;
		Vector3 instance_position = _myBehavior.cachedTransform.position;
		instance_position.x -= range_distance;
		instance_position.x = GroundManager.ClampPosX(instance_position.x);
		// The parent is set first and the world position second, so the clamped x holds at this
		// moment. The position is then kept relative to the caster until the update call moves it
		// again.
		effect_transform.position = instance_position;

		instCircle.tag = "RangeMark";

		s_skillRangeMarker = effect_transform;
	}
	/// <summary>
	/// Repositions the existing single marker with the same distance rule. Its size is left alone,
	/// so the computed width goes unused.
	/// </summary>
	private void internal_disp_skill_range_circle_XXYY_update( float rangeXXYY )
	{
		float range_rate = 1.0f;

		bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
		if (rate_flag) {
			float rate = _myBehavior._param.statusBodyRadius;
			range_rate = 1.0f / rate;
		}

		float range_width = (int)rangeXXYY / 100 / 10.0f * range_rate;
		float range_distance = (int)rangeXXYY % 100 / 10.0f * range_rate;
		Vector3 instance_position = _myBehavior.cachedTransform.position;
		instance_position.x -= range_distance;
		instance_position.x = GroundManager.ClampPosX(instance_position.x);
		s_skillRangeMarker.position = instance_position;
	}

	/// <summary>
	/// Converts the packed rectangle to a Rect around the parent's position. Its size, scaled by
	/// range_rate, becomes the x and z scale, and its x and y become world x and z at height 0.
	/// </summary>
	private void internal_disp_skill_range_Rect_XXYYZZV( GameObject ResourceSquare
		, float rangeXXYYZZV
		, Transform parent
	)
	{
		float range_rate = 1.0f;

		bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
		if (rate_flag) {
			float rate = _myBehavior._param.statusBodyRadius;
			range_rate = 1.0f / rate;
		}

		Rect convert_rect = BattleHitUtil.ConvXXYYZZVtoRect((int)rangeXXYYZZV, parent.position, true);

		GameObject instSquare = GameObject.Instantiate( ResourceSquare );

		Transform effect_transform = instSquare.transform;
		effect_transform.localScale = new Vector3 (convert_rect.width * range_rate, 0, convert_rect.height * range_rate);
		Vector3 top_left_position = Vector3.zero;
		top_left_position.x = convert_rect.x;
		top_left_position.z = convert_rect.y;
		effect_transform.position = top_left_position;
		// Assigning the parent after the world position keeps that world position, so the
		// rectangle then follows the parent.
		effect_transform.parent = parent;

		instSquare.tag = "RangeMark";

		s_skillRangeMarker = effect_transform;
	}
	/// <summary>
	/// Recomputes the rectangle around the caster's current position and moves the single marker
	/// there. Size is not updated.
	/// </summary>
	private void internal_disp_skill_range_Rect_XXYYZZV_update( float rangeXXYYZZV )
	{
		float range_rate = 1.0f;

		bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
		if (rate_flag) {
			float rate = _myBehavior._param.statusBodyRadius;
			range_rate = 1.0f / rate;
		}

		Rect convert_rect = BattleHitUtil.ConvXXYYZZVtoRect((int)rangeXXYYZZV, _myBehavior.cachedTransform.position, true);

		Vector3 top_left_position = Vector3.zero;
		top_left_position.x = convert_rect.x;
		top_left_position.z = convert_rect.y;
		s_skillRangeMarker.position = top_left_position;
	}

	/// <summary>
	/// Puts a circle on the caster with the given radius at local x = depth. No color is set, so
	/// the prefab's own material color shows.
	/// </summary>
	private void internal_disp_skill_range_circle (GameObject ResourceCircle
		, float radius
		, float depth )
	{
		float range_rate = 1.0f;

		bool rate_flag = _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum();
		if (rate_flag) {
			float rate = _myBehavior._param.statusBodyRadius;
			range_rate = 1.0f / rate;
		}

		GameObject instCircle = GameObject.Instantiate( ResourceCircle );

		Transform splash_transform = instCircle.transform;
		splash_transform.parent = _myBehavior.cachedTransform;
		splash_transform.localScale = new Vector3(radius*2, 0, radius*2);
		splash_transform.localPosition = new Vector3 (depth, 0, 0);

		instCircle.tag = "RangeMark";

		s_skillRangeMarker = splash_transform;
	}

	/// <summary>
	/// Forwards to the full overload with the home filter off.
	/// </summary>
	private void internal_disp_skill_range_target (GameObject ResourceSquare, GameObject ResourceCircle, eCharaType target_chara_type, TARGET_TYPE target_type, int target_num, bool jobCheck, int jobparam, bool weaponCheck, long weaponflag, Color col) {
		internal_disp_skill_range_target(ResourceSquare, ResourceCircle, target_chara_type, target_type, target_num, jobCheck, jobparam, weaponCheck, weaponflag, false, 0, col);
	}

	private void internal_disp_skill_range_target (GameObject ResourceSquare, GameObject ResourceCircle
									, eCharaType target_chara_type
									, TARGET_TYPE target_type
									, int target_num
									, bool jobCheck
									, int jobparam
									, bool weaponCheck
									, long weaponflag
									, bool homeCheck
									, int home
									, Color col
									)
	{
		// Random target kinds cannot be shown per character, so the whole field is drawn instead.
		if (Constants.isRandomTargetType (target_type)) {
			internal_disp_skill_range_AllField(ResourceSquare, ResourceCircle, col);
			return;
		}

		Transform splash_transform = null;

		bool ignore_target_num;
		// BattleManager returns the candidates along with a flag saying whether the count limit
		// should be ignored. The job, weapon and home filters then trim the list by reference.
		List<CharaBehavior> target_behaviors = BattleManager.Get().GetMemberList(target_chara_type, target_type, _myBehavior, null, out ignore_target_num);

		if (jobCheck) {
			bhSkillUtil.checkJobFlag(ref target_behaviors, jobparam);
		}

		if (weaponCheck) {
			bhSkillUtil.checkWeaponFlag(ref target_behaviors, weaponflag);
		}

		if (homeCheck) {
			bhSkillUtil.checkHome(ref target_behaviors, home);
		}

		if (ignore_target_num) {
			target_num = -1;
		}

		Vector3 instance_scale = new Vector3(1.5f, 0, 1.5f);

		int target_count = 0;
		for (int i = 0; i < target_behaviors.Count; ++i) {
			CharaBehavior target_behavior = target_behaviors [i];

			GameObject instCircle = GameObject.Instantiate( ResourceCircle );

			splash_transform = instCircle.transform;
			splash_transform.parent = target_behavior.cachedTransform;
			splash_transform.localPosition = Vector3.zero;
			splash_transform.localScale = instance_scale;

			Renderer splash_renderer = instCircle.GetComponent<Renderer>();
			splash_renderer.material.color = col;

			instCircle.tag = "RangeMark";

			s_skillRangeMarkerList.Add(splash_transform);

			// The count is checked after drawing, so a target_num of 0 still draws one circle. For
			// example, target_num 2 with five candidates draws two, and −1 draws all five.
			if (!ignore_target_num && target_num >= 0) {
				target_count += 1;

				if (target_count >= target_num) {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Keeps the last skill preview in line with the caster's movement. Single-marker skills are
	/// moved, grid skills are rebuilt only when the cells change, and target skills reuse circles
	/// already on the right characters. It returns when nothing was drawn or no skill is stored.
	/// Types without a case keep their parented overlays, which already follow the caster.
	/// </summary>
	public void DispSkillRange_Update (
		GameObject ResourceSquare
		, GameObject ResourceCircle
		)
	{
		if( s_skillRangeMarker == null && s_skillRangeMarkerList.Count <= 0 ){
			return;
		}

		if( s_lastSkillUtil == null ){
			return;
		}

		bhSkillUtil skill_util = s_lastSkillUtil;

		switch( skill_util.SkillType )
		{

			case SKILL_TYPE.ATTACK_WALL:
			case SKILL_TYPE.CREATE_WALL:
				{
					int create_flag = (int)skill_util.skillparam3;

					if( create_flag==0 )
					{
						int grid_x = _myBehavior.GroundX() - 1;
						int grid_z = _myBehavior.GroundZ();

						Vector3 pos = GroundManager.GetPos(grid_x, grid_z);

						// The single-cell branch only moves the square drawn by DispSkillRange, so
						// it needs that branch to have run for the same skill.
						s_skillRangeMarker.position = pos;
					}else{
						bool bEdge = false;
						if( skill_util.SkillType == SKILL_TYPE.ATTACK_WALL )
						{
							bEdge = ((int)skill_util.skillparam4)!=0;
						}
						Transform my_transform = _myBehavior.cachedTransform;
						Vector3 world_position = my_transform.position;
						int grid_x = Mathf.Clamp (GroundManager.GetGroundX (world_position.x), 0, GroundManager.groundWidth - 1);
						int grid_z = Mathf.Clamp (GroundManager.GetGroundZ (world_position.z), 0, GroundManager.groundDepth - 1);
						Color grid_color = new Color (0.54f, 0.08f, 0.08f, 0.5f);
						// The mask branch goes through the diff-based rebuild, so the squares
						// change only when the covered cells differ.
						internal_DispSkillRange_Update_area_flag(ResourceSquare, ResourceCircle, create_flag, grid_x, grid_z, grid_color, bEdge);
					}
				}
				break;
			case SKILL_TYPE.CREATE_TRAP:
				{
					if( s_skillRangeMarker != null ){
						int grid_x = _myBehavior.GroundX() - 1;
						int grid_z = _myBehavior.GroundZ();

						Vector3 pos = GroundManager.GetPos (grid_x, grid_z);

						s_skillRangeMarker.position = pos;
					}
				}
				break;

			case SKILL_TYPE.ATTACK_HIGHJUMP:	// 1体のみ
			case SKILL_TYPE.ATTACK_HIGHJUMP2:	// 指定位置範囲
				{
					if (s_skillRangeMarker != null) {
						// The same side-dependent offset and x clamp as in the drawing case,
						// applied to the existing circle.
						float move_distance = _myBehavior._type == eCharaType.PLAYER ? -skill_util.skillparam2 : skill_util.skillparam2;
						Transform myTrans = _myBehavior.cachedTransform;
						Vector3 highjump_pos = myTrans.position;
						highjump_pos.x += move_distance;
						float xMin = GroundManager.GetPosXMin();
						float xMax = GroundManager.GetPosXMax();
						if (highjump_pos.x < xMin) {
							highjump_pos.x = xMin;
						} else if (highjump_pos.x > xMax) {
							highjump_pos.x = xMax;
						}
						s_skillRangeMarker.position = highjump_pos;
					}
				}
				break;
			case SKILL_TYPE.FALL_AREA:		// 範囲ダメージ
				{
					if (s_skillRangeMarker != null) {
						Transform myTrans = _myBehavior.cachedTransform;
						float move_distance = _myBehavior._type == eCharaType.PLAYER ? -skill_util.skillparam3 : skill_util.skillparam3;
						Vector3 fall_pos = myTrans.position;
						fall_pos.x += move_distance;
						float xMin = GroundManager.GetPosXMin();
						float xMax = GroundManager.GetPosXMax();
						if (fall_pos.x < xMin) {
							fall_pos.x = xMin;
						} else if (fall_pos.x > xMax) {
							fall_pos.x = xMax;
						}
						s_skillRangeMarker.position = fall_pos;
					}
				}
				break;
			case SKILL_TYPE.SHOOT_FRONT:	// 全部のラインの前列を攻撃
				{
					if (s_skillRangeMarker != null) {
						Transform my_transform = _myBehavior.cachedTransform;
						float move_distance = _myBehavior._type == eCharaType.PLAYER ? -skill_util.skillparam2 : skill_util.skillparam2;
						Vector3 target_pos = my_transform.position;
						target_pos.x += move_distance;
						float depth_min = GroundManager.GetPosZMin ();
						float depth_max = GroundManager.GetPosZMax ();
						target_pos.z = ( depth_min + depth_max ) * 0.5f;
						float xMin = GroundManager.GetPosXMin();
						float xMax = GroundManager.GetPosXMax();
						if (target_pos.x < xMin) {
							target_pos.x = xMin;
						} else if (target_pos.x > xMax) {
							target_pos.x = xMax;
						}
						s_skillRangeMarker.position = target_pos;
					}
				}
				break;
			case SKILL_TYPE.ARMOR_BREAK:
				{
					if (s_skillRangeMarker != null) {
						// Builds per-target rectangles, sized from the character's own _param
						// skillparam3 and skillparam4 rather than the skill util. With the
						// MULTIHIT flag, every nearby enemy is a target; otherwise only the one
						// from GetTargetEnemy is. A null entry in the nearby list ends the update
						// with nothing changed.
						long skill_flg = _myBehavior._param.skillflag | _myBehavior._param.weaponTypeAttackFlag;

						List<CharaBehavior> target_behaviors = new List<CharaBehavior>();
						if (_myBehavior._nearEnemyList.Count > 0) {
							if (Constants.GetAttackFlag (skill_flg, ATTACK_FLAG.MULTIHIT)) {
								for (int i = 0; i < _myBehavior._nearEnemyList.Count; i++) {
									chUtils.Pair<CharaBehavior, float> target_enemy_pair = _myBehavior._nearEnemyList[i];
									CharaBehavior target_enemy_behavior = target_enemy_pair.Chara;
									if (target_enemy_behavior == null) {
										return;
									}

									target_behaviors.Add(target_enemy_behavior);
								}
							} else {
								CharaBehavior target_enemy_behavior = bhSkillUtil.GetTargetEnemy(_myBehavior);
								target_behaviors.Add(target_enemy_behavior);
							}
						}

						if (target_behaviors.Count > 0) {
							List<Transform> joint_list = new List<Transform>(); 

							float depth = _myBehavior._param.skillparam3;
							float width = _myBehavior._param.skillparam4;

							for (int i = 0; i < target_behaviors.Count; i++) {
								CharaBehavior target_behavior = target_behaviors[i];
								Transform instance_position = null;
								for (int j = 0; j < s_skillRangeMarkerList.Count; ++j) {
									Transform check_transform = s_skillRangeMarkerList [j];
									if (check_transform == null) {
										continue;
									}

									if (check_transform.gameObject == null) {
										continue;
									}

									// There is no break, so when several list entries hang under
									// the same target, the last match is reused.
									if (check_transform.parent == target_behavior.cachedTransform) {
										instance_position = check_transform;
									}
								}

								if (instance_position == null) {
									GameObject instSquare = GameObject.Instantiate( ResourceSquare ) as GameObject;

									Renderer effect_renderer = instSquare.GetComponent<Renderer>();
									effect_renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);

									instSquare.tag = "RangeMark";

									instance_position = instSquare.transform;

									instance_position.parent = target_behavior.cachedTransform;
								} else {
									// A reused rectangle is taken out of the old list so that the
									// sweep below does not destroy it.
									s_skillRangeMarkerList.Remove (instance_position);
								}

								float pos_x = target_behavior._param.bodyRadius * target_behavior._param.statusBodyRadius;

								float depth_length = depth;
								float width_length = width;

								// The rectangle starts one scaled body radius toward −x from the
								// target's origin.
								instance_position.localPosition = new Vector3(-pos_x, 0, 0);
								instance_position.localScale = new Vector3(depth_length, 0, width_length);

								joint_list.Add (instance_position);
							}

							// Anything left in the old list belonged to characters that are no
							// longer targets, so it is destroyed before the new list replaces it.
							if (s_skillRangeMarkerList.Count > 0) {
								for (int i = 0; i < s_skillRangeMarkerList.Count; ++i) {
									Transform destroy_area_transform = s_skillRangeMarkerList [i];
									if (destroy_area_transform == null) {
										continue;
									}
									if (destroy_area_transform.gameObject == null) {
										continue;
									}
									Destroy (destroy_area_transform.gameObject);
								}
								s_skillRangeMarkerList.Clear ();
							}

							s_skillRangeMarkerList = joint_list;
						}
					}
				}
				break;
			case SKILL_TYPE.BOMB_THROW:
				{
					if (s_skillRangeMarker != null) {
						float move_distance = _myBehavior._type == eCharaType.PLAYER ? -skill_util.skillparam2 : skill_util.skillparam2;
						float xMin = GroundManager.GetPosXMin();
						float xMax = GroundManager.GetPosXMax();

						Transform my_transform = _myBehavior.cachedTransform;
						Vector3 target_pos = my_transform.position;
						target_pos.x += move_distance;
						if (target_pos.x < xMin) {
							target_pos.x = xMin;
						} else if (target_pos.x > xMax) {
							target_pos.x = xMax;
						}
						s_skillRangeMarker.position = target_pos;
					}
				}
				break;
			case SKILL_TYPE.TARGET_CURSE:	// 攻撃範囲指定
			case SKILL_TYPE.LOCKED_TARGET_CURSE:
				{
					eCharaType target_type = (eCharaType)((_myBehavior._type == eCharaType.PLAYER) ? 1 : 0);
					Color attack_range_color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					internla_DispSkillRange_Update_target(ResourceSquare, ResourceCircle, target_type, (TARGET_TYPE)skill_util.skillparam1, (int)skill_util.skillparam4, false, 0, false, 0, attack_range_color);
				}
				break;
			case SKILL_TYPE.SUPPORT_TARGET:	// アビ強化範囲
				{
					Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
					internla_DispSkillRange_Update_target(ResourceSquare, ResourceCircle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam6, (int)skill_util.skillparam5, false, 0, false, 0, attack_range_color);
				}
				break;

			case SKILL_TYPE.ATTACK_ALL:			//敵全体
			case SKILL_TYPE.DAMAGED_ATTACK_ALL:
				{
					int grid_flag = 262143;
					Transform my_transform = _myBehavior.cachedTransform;
					Vector3 world_position = my_transform.position;
					int grid_x = Mathf.Clamp( GroundManager.GetGroundX(world_position.x), 0, GroundManager.groundWidth - 1);
					int grid_z = Mathf.Clamp (GroundManager.GetGroundZ(world_position.z), 0, GroundManager.groundDepth - 1);
					Color grid_color = new Color (0.54f, 0.08f, 0.08f, 0.5f);
					internal_DispSkillRange_Update_area_flag(ResourceSquare, ResourceCircle, grid_flag, grid_x, grid_z, grid_color, true);
				}
				break;
			case SKILL_TYPE.SNIPE_AREA:			//狙撃
				{
					int flags = (int)skill_util.skillparam2;
					Transform my_transform = _myBehavior.cachedTransform;
					Vector3 world_position = my_transform.position;
					int grid_x = Mathf.Clamp (GroundManager.GetGroundX (world_position.x), 0, GroundManager.groundWidth - 1);
					int grid_z = Mathf.Clamp (GroundManager.GetGroundZ (world_position.z), 0, GroundManager.groundDepth - 1);
					Color grid_color = new Color (0.54f, 0.08f, 0.08f, 0.5f);
					internal_DispSkillRange_Update_area_flag(ResourceSquare, ResourceCircle, flags, grid_x, grid_z, grid_color, true);
				}
				break;
			case SKILL_TYPE.REACTIVE_HEAL:
				{
					Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
					internla_DispSkillRange_Update_target(ResourceSquare, ResourceCircle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam3, -1, true, skill_util.iparam0, false, 0, attack_range_color);
				}
				break;
			case SKILL_TYPE.SHIELD_TARGET:	// シールド範囲
				{
					Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
					internla_DispSkillRange_Update_target(ResourceSquare, ResourceCircle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam4, (int)skill_util.skillparam3, false, 0, false, 0, attack_range_color);
				}
				break;
		case SKILL_TYPE.LOCKED_SUPPORT_TARGET:
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				internla_DispSkillRange_Update_target(ResourceSquare, ResourceCircle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam0, -1, true, skill_util.iparam0, false, 0, attack_range_color);
			}
			break;
		case SKILL_TYPE.SUPPORT_PLUS:
			{
				Color attack_range_color = new Color(0.0f, 0.5f, 0.0f, 0.8f);
				internla_DispSkillRange_Update_target(ResourceSquare, ResourceCircle, _myBehavior._type, (TARGET_TYPE)skill_util.skillparam6, 1, true, skill_util.iparam0, true, skill_util.skillflag, attack_range_color);
			}
			break;
			case SKILL_TYPE.HIGHJUMP_TARGET:
			{
				int flags = (int)skill_util.skillparam5;
				if( flags != 0 ){
					// The landing circle moves only while the caster is not acting out a skill.
					// The distance comes from the last two digits, as in the drawing case.
					if( s_skillRangeMarker != null && !_myBehavior.isSkillAction ){
						Transform myTrans = _myBehavior.cachedTransform;
						float charge_depth = flags % 100 * 0.1f;
						float move_distance = _myBehavior._type == eCharaType.PLAYER ? -charge_depth : charge_depth;
						Vector3 highjump_pos = myTrans.position;
						highjump_pos.x += move_distance;
						float xMin = GroundManager.GetPosXMin();
						float xMax = GroundManager.GetPosXMax();
						if (highjump_pos.x < xMin) {
							highjump_pos.x = xMin;
						} else if (highjump_pos.x > xMax) {
							highjump_pos.x = xMax;
						}

						s_skillRangeMarker.position = highjump_pos;
					}
				}
			}
			break;
			case SKILL_TYPE.SHOOT_ALERT:	//全レーン攻撃
			{
				int flags = (int)skill_util.skillparam1;
				Transform my_transform = _myBehavior.cachedTransform;
				Vector3 world_position = my_transform.position;
				int grid_x = Mathf.Clamp (GroundManager.GetGroundX (world_position.x), 0, GroundManager.groundWidth - 1);
				int grid_z = Mathf.Clamp (GroundManager.GetGroundZ (world_position.z), 0, GroundManager.groundDepth - 1);
				Color grid_color = new Color (0.54f, 0.08f, 0.08f, 0.5f);
				internal_DispSkillRange_Update_area_flag (ResourceSquare, ResourceCircle, flags, grid_x, grid_z, grid_color, true);
			}
			break;
			case SKILL_TYPE.SET_AREA:
			{
				internal_disp_skill_range_circle_XXYY_update( skill_util.skillparam2 );
			}
			break;
			case SKILL_TYPE.MODE_LAUNCHER:
			{
				internal_disp_skill_range_circle_XXYY_update( skill_util.skillparam0 );

			}
			break;
			case SKILL_TYPE.ECHO_AREA:			// スキル使用 リングエフェクト表示
			{
				internal_disp_skill_range_circle_XXYY_update( skill_util.skillparam2 );
			}
			break;
			case SKILL_TYPE.FLAG_ATTACK:		// 旗
			{
				if (Mathf.Abs(skill_util.skillparam5) > Mathf.Epsilon) {
					internal_disp_skill_range_circle_XXYY_update( skill_util.skillparam5 );
				}
			}
			break;
			case SKILL_TYPE.CHARGE_FRONT:		//前方範囲突進
			{
				int rangeXXYYZZV = (int)skill_util.skillparam0;
				internal_disp_skill_range_Rect_XXYYZZV_update( rangeXXYYZZV );
			}
			break;
			case SKILL_TYPE.MAKE_AREA:
			{
				int create_flag = (int)skill_util.skillparam3;

				if( create_flag == 0 )
				{
					int my_x = _myBehavior.GroundX() - 1;
					int my_z = _myBehavior.GroundZ();

					if( my_z < 0 )
					{
						my_z = 0;
					} else if (my_z >= GroundManager.groundDepth) {
						my_z = GroundManager.groundDepth - 1;
					}

					my_x = bhSkillUtil.Exec_MAKE_AREA_sub_PositionAdjust( my_x, my_z );

					Vector3 pos = GroundManager.GetPos(my_x, my_z);

					s_skillRangeMarker.position = pos;
				}else{
					bool bEdge = (((int)skill_util.skillparam4)!=0);
					Transform my_transform = _myBehavior.cachedTransform;
					Vector3 world_position = my_transform.position;
					int grid_x = Mathf.Clamp (GroundManager.GetGroundX (world_position.x), 0, GroundManager.groundWidth - 1);
					int grid_z = Mathf.Clamp (GroundManager.GetGroundZ (world_position.z), 0, GroundManager.groundDepth - 1);
					Color grid_color = new Color (0.54f, 0.08f, 0.08f, 0.5f);
					internal_DispSkillRange_Update_area_flag2(ResourceSquare, ResourceCircle, create_flag, grid_x, grid_z, grid_color, bEdge);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Rebuilds grid squares only when the new mask differs from s_AreaMarker. For example, if the
	/// caster steps one cell and the covered cells shift, every square in the list is destroyed and
	/// recreated; if nothing changed, no objects are touched.
	/// </summary>
	private void internal_DispSkillRange_Update_area_flag(GameObject ResourceSquare
		, GameObject ResourceCircle
		, int area, int my_x, int my_z, Color col
		, bool bEdge
		)
	{
		bool[][] area_flags = bhSkillUtil.makeFieldBitArea(area, my_x, my_z, bEdge);
		bool create_area_transform = false;
		for (int i = 0; i < s_AreaMarker.Length; ++i) {
			for (int j = 0; j < s_AreaMarker[i].Length; ++j) {
				GameObject charge_instance = s_AreaMarker [i] [j];
				if (charge_instance != null) {
					if (!area_flags [i] [j]) {
						create_area_transform = true;
						break;
					}
				} else {
					if (area_flags [i] [j]) {
						create_area_transform = true;
						break;
					}
				}
			}
			if (create_area_transform) {
				break;
			}
		}
		if (create_area_transform) {
			for (int i = 0; i < s_skillRangeMarkerList.Count; ++i) {
				Transform destroy_transform = s_skillRangeMarkerList [i];
				if (destroy_transform == null) {
					// A null entry stops the method without clearing or rebuilding, leaving both
					// the list and the grid as they were.
					return;
				}
				if (destroy_transform.gameObject == null) {
					return;
				}
				Destroy (destroy_transform.gameObject);
			}
			s_skillRangeMarkerList.Clear ();

			Transform splash_transform = null;
			for (int i = 0; i < s_AreaMarker.Length; ++i) {
				for (int j = 0; j < s_AreaMarker[i].Length; ++j) {

					s_AreaMarker [i] [j] = null;

					if (area_flags [i] [j]) {
						GameObject instSquare = GameObject.Instantiate( ResourceSquare ) as GameObject;

						splash_transform = instSquare.transform;
						splash_transform.position = GroundManager.GetPos(j, i);
						splash_transform.localScale = new Vector3 (1.5f, 0, 1.5f);

						Renderer splash_renderer = instSquare.GetComponent<Renderer>();
						splash_renderer.material.color = col;

						instSquare.tag = "RangeMark";

						s_skillRangeMarkerList.Add(splash_transform);

						s_AreaMarker [i] [j] = instSquare;
					}
				}
			}
		}
	}

	private void internal_DispSkillRange_Update_area_flag2(GameObject ResourceSquare
		, GameObject ResourceCircle
		, int area, int my_x, int my_z, Color col
		, bool bEdge
		)
	{
		// The mask is remapped in place through the column adjustment, with out-of-range cells
		// dropped, so it can be compared directly with the record kept by area_flag2.
		bool[][] area_flags = bhSkillUtil.makeFieldBitArea(area, my_x, my_z, bEdge);

		for (int i = 0; i < s_AreaMarker.Length; ++i) {
			for (int j = 0; j < s_AreaMarker[i].Length; ++j) {
				if (area_flags [i] [j]) {
					area_flags [i] [j] = false;
					int judge_x = bhSkillUtil.Exec_MAKE_AREA_sub_PositionAdjust(j, i);
					if( judge_x < 0 || judge_x >= GroundManager.frontLine ){
						continue;
					}
					area_flags [i] [judge_x] = true;
				}
			}
		}

		bool create_area_transform = false;
		for (int i = 0; i < s_AreaMarker.Length; ++i) {
			for (int j = 0; j < s_AreaMarker[i].Length; ++j) {
				GameObject charge_instance = s_AreaMarker [i] [j];
				if (charge_instance != null) {
					if (!area_flags [i] [j]) {
						create_area_transform = true;
						break;
					}
				} else {
					if (area_flags [i] [j]) {
						create_area_transform = true;
						break;
					}
				}
			}
			if (create_area_transform) {
				break;
			}
		}
		if (create_area_transform) {
			for (int i = 0; i < s_skillRangeMarkerList.Count; ++i) {
				Transform destroy_transform = s_skillRangeMarkerList [i];
				if (destroy_transform == null) {
					return;
				}
				if (destroy_transform.gameObject == null) {
					return;
				}
				Destroy (destroy_transform.gameObject);
			}
			s_skillRangeMarkerList.Clear ();

			Transform splash_transform = null;
			for (int i = 0; i < s_AreaMarker.Length; ++i) {
				for (int j = 0; j < s_AreaMarker[i].Length; ++j) {

					s_AreaMarker [i] [j] = null;

					if (area_flags [i] [j]) {
						GameObject instSquare = GameObject.Instantiate( ResourceSquare ) as GameObject;

						splash_transform = instSquare.transform;
						splash_transform.position = GroundManager.GetPos(j, i);
						splash_transform.localScale = new Vector3 (1.5f, 0, 1.5f);

						Renderer splash_renderer = instSquare.GetComponent<Renderer>();
						splash_renderer.material.color = col;

						instSquare.tag = "RangeMark";

						s_skillRangeMarkerList.Add(splash_transform);

						s_AreaMarker [i] [j] = instSquare;
					}
				}
			}
		}
	}

	/// <summary>
	/// Reconciles per-target circles. Each current target reuses a list entry already parented to
	/// it, or else gets a new circle. Leftover entries are destroyed and the list is replaced.
	/// Random target kinds return without changes, leaving the whole-field square from the drawing
	/// step. Unlike the drawing path, no home filter is applied.
	/// </summary>
	private void internla_DispSkillRange_Update_target (GameObject ResourceSquare, GameObject ResourceCircle, eCharaType target_chara_type, TARGET_TYPE target_type, int target_num, bool jobCheck, int jobparam, bool weaponCheck, long weaponflag, Color col) {
		if( Constants.isRandomTargetType( target_type ) ){
			return;
		}

		bool ignore_target_num;
		List<CharaBehavior> target_behaviors = BattleManager.Get().GetMemberList(target_chara_type, target_type, _myBehavior, null, out ignore_target_num);

		if (jobCheck) {
			bhSkillUtil.checkJobFlag(ref target_behaviors, jobparam);
		}

		if (weaponCheck) {
			bhSkillUtil.checkWeaponFlag(ref target_behaviors, weaponflag);
		}

		if (ignore_target_num) {
			target_num = -1;
		}

		Vector3 instance_scale = new Vector3(1.5f, 0, 1.5f);

		int target_count = 0;

		List<Transform> joint_list = new List<Transform>(); 
		for (int i = 0; i < target_behaviors.Count; ++i) {
			CharaBehavior target_behavior = target_behaviors [i];

			bool create_instance = false;
			Transform instance_position = null;
			for (int j = 0; j < s_skillRangeMarkerList.Count; ++j) {
				Transform check_transform = s_skillRangeMarkerList [j];
				if (check_transform == null) {
					continue;
				}

				if (check_transform.gameObject == null) {
					continue;
				}

				if (check_transform.parent == target_behavior.cachedTransform) {
					create_instance = true;
					instance_position = check_transform;
					break;
				}
			}

			// The name is inverted: true means an existing circle was found and is kept.
			if (create_instance) {
				s_skillRangeMarkerList.Remove (instance_position);
				joint_list.Add (instance_position);
			} else {
				GameObject instCircle = GameObject.Instantiate (ResourceCircle);

				Transform splash_transform = instCircle.transform;
				splash_transform.parent = target_behavior.cachedTransform;
				splash_transform.localPosition = Vector3.zero;
				splash_transform.localScale = instance_scale;

				Renderer splash_renderer = instCircle.GetComponent<Renderer> ();
				splash_renderer.material.color = col;

				instCircle.tag = "RangeMark";

				joint_list.Add (splash_transform);
			}

			if (!ignore_target_num && target_num >= 0) {
				target_count += 1;

				if (target_count >= target_num) {
					break;
				}
			}
		}

		for (int j = 0; j < s_skillRangeMarkerList.Count; ++j) {
			Transform destroy_area_transform = s_skillRangeMarkerList [j];
			if (destroy_area_transform == null) {
				continue;
			}
			if (destroy_area_transform.gameObject == null) {
				continue;
			}
			Destroy (destroy_area_transform.gameObject);
		}
		s_skillRangeMarkerList = joint_list;
	}

	/// <summary>
	/// Static so that any caller can reset the shared preview state. It destroys listed markers,
	/// then every object tagged RangeMark, which also catches job-range overlays, the single marker
	/// and untracked circles. Next it reallocates the grid if it is missing or the ground size has
	/// changed, and finally it nulls every cell, the single marker and the stored skill.
	/// </summary>
	public static void ClearRangeMark() {
		for (int i = 0; i < s_skillRangeMarkerList.Count; ++i) {
			Transform skill_range_marker = s_skillRangeMarkerList[i];
			if (skill_range_marker == null) {
				continue;
			}
			if (skill_range_marker.gameObject == null) {
				continue;
			}
			Destroy (skill_range_marker.gameObject);
		}

		// Unity's tag search returns only active objects, so an inactive overlay that is not in
		// the list would survive.
		GameObject[] objs = GameObject.FindGameObjectsWithTag("RangeMark");
		foreach ( GameObject obj in objs ) {
			Destroy(obj);
		}

		int ground_depth = GroundManager.groundDepth;
		int ground_width = GroundManager.groundWidth;


		if (s_AreaMarker == null) {
			s_AreaMarker = new GameObject[ground_depth][];

			for (int i = 0; i < s_AreaMarker.Length; ++i) {
				s_AreaMarker[i] = new GameObject[ground_width];
			}
		} else {
			if (s_AreaMarker.Length != ground_depth ||
				s_AreaMarker[0].Length != ground_width) {
				s_AreaMarker = new GameObject[ground_depth][];

				for (int i = 0; i < s_AreaMarker.Length; ++i) {
					s_AreaMarker[i] = new GameObject[ground_width];
				}
			}
		}

		// Cells are nulled even when the grid was just reused, so the next diff starts from an
		// empty record.
		for (int i = 0; i < s_AreaMarker.Length; ++i) {
			for (int j = 0; j < s_AreaMarker[i].Length; ++j) {
				s_AreaMarker[i][j] = null;
			}
		}

		s_skillRangeMarker = null;
		s_skillRangeMarkerList.Clear();

		s_lastSkillUtil = null;
	}

	/// <summary>
	/// The one overlay moved by DispSkillRange_Update for single-shape skills. Being static, it is
	/// shared by all characters.
	/// </summary>
	private static Transform s_skillRangeMarker = null;
	/// <summary>
	/// Overlays tracked in groups, such as per-target circles and per-cell squares. The update
	/// methods may replace the list object entirely.
	/// </summary>
	private static List<Transform> s_skillRangeMarkerList = new List<Transform>();
	/// <summary>
	/// The skill behind the current preview. It is null when nothing should be updated.
	/// </summary>
	private static bhSkillUtil s_lastSkillUtil = null;
	/// <summary>
	/// Record of which ground cells hold a square, indexed [z][x]. The area update methods compare
	/// new masks against it.
	/// </summary>
	private static GameObject[][] s_AreaMarker = null;
}
