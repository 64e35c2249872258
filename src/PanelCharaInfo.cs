/*
 * Shows the selected character's special skill in a battle panel: name, mana element and cost, the
 * skill button's state and sprite, a silence marker and the face icon. BringPanelIn fills a
 * SelectInfo snapshot via SetCharaInfo, snaps the panel on-screen and forces a button check.
 * Update then re-reads the skill pattern each frame, redraws on name or cost changes and syncs the
 * button with the mana gauge through CheckSpSkillActiveState. DismissPanel slides the panel off
 * and resets the snapshot, which stops that work. Face icons load through a polling coroutine, and
 * setChangeAnimation starts a flip between corner icons that Update advances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelCharaInfo : MonoBehaviour
{
	/// <summary>
	/// Starts with an empty snapshot and the panel parked off-screen at x 1000, so nothing shows
	/// until BringPanelIn. The panel node is the tween's transform, used here only for its
	/// position.
	/// </summary>
	private void Awake()
	{
		this._skillName.text = string.Empty;
		this._currentChara = default(PanelCharaInfo.SelectInfo);
		this._currentChara.Init();
		this._charaInfoNode = this._tween.cachedTransform;
		this._isPanelIn = false;
		this.forceCharaInfoOut();
	}

	/// <summary>
	/// The managers are fetched here rather than in Awake, so BringPanelIn, DismissPanel and the
	/// button checks, which all use them, need to run after Start.
	/// </summary>
	private void Start()
	{
		this._playerManager = PlayerManager.Get();
		this._interfaceManager = InterfaceManager.Get();
	}

	private void Update()
	{
		// While a slide runs, x moves linearly from the start X to the end X over the duration.
		// For example, sliding from 1000 to 0 over 0.3 s gives x 500 after 0.15 s. Progress is
		// clamped at 1, so the last frame lands exactly on the end and stops the slide.
		if (this._bCharaInfoAnim)
		{
			this._fCharaInfo_PassTime += Time.deltaTime;
			float slideProgress = this._fCharaInfo_PassTime / this._fCharaInfo_AllTime;
			if (slideProgress >= 1f)
			{
				slideProgress = 1f;
				this._bCharaInfoAnim = false;
			}
			Vector3 nodePos = this._charaInfoNode.localPosition;
			nodePos.x = this._fCharaInfo_StartX + (this._fCharaInfo_EndX - this._fCharaInfo_StartX) * slideProgress;
			this._charaInfoNode.localPosition = nodePos;
		}
		else if (this._isPanelIn)
		{
			// When no slide runs, x is pinned every frame to 0 or 1000 by _isPanelIn, so any other
			// change to the node's x is overwritten.
			Vector3 nodePos = this._charaInfoNode.localPosition;
			nodePos.x = 0f;
			this._charaInfoNode.localPosition = nodePos;
		}
		else
		{
			Vector3 nodePos = this._charaInfoNode.localPosition;
			nodePos.x = 1000f;
			this._charaInfoNode.localPosition = nodePos;
		}
		CharaBehavior behavior = this._currentChara._behavior;
		bool forceCheck = false;
		// Everything below runs only while the panel is in and has a character. This also means
		// the icon flip animation advances only in that state.
		if (behavior == null || !this._isPanelIn)
		{
			return;
		}
		// A dead, inactive or switching character closes the panel by itself.
		if (behavior == null || !behavior.IsAlive() || !behavior._isActive || this._playerManager.IsSwitch(behavior))
		{
			this.DismissPanel();
			return;
		}
		if (behavior != null)
		{
			BattleParam param = behavior._param;
			string name = this._currentChara._defSkillName;
			int skillCost = param.skillCost;
			// The current attack pattern can override the default skill name and cost. An empty
			// name, or a cost of zero or less, keeps the defaults.
			BattleBossPattern battleBossPattern = bhExAttack.think_attack(param, true, false, false, true, true);
			if (battleBossPattern != null)
			{
				if (!string.IsNullOrEmpty(battleBossPattern.skillname))
				{
					name = battleBossPattern.skillname;
				}
				if (battleBossPattern.skillcost > 0)
				{
					skillCost = battleBossPattern.skillcost;
				}
			}
			// When the cost or the ability cut changes, the label is redrawn and forceCheck forces the
			// button check below to reapply its state.
			if (this._currentChara._requiredManaNum != skillCost || this._currentChara._manaCutNum != param.GetAbilityManaCostCut())
			{
				this._currentChara._requiredManaNum = param.skillCost;
				this._currentChara._manaCutNum = param.GetAbilityManaCostCut();
				this.SetManaCost(this._currentChara._requiredManaNum, this._currentChara._manaCutNum);
				forceCheck = true;
			}
			// A differing name or cost rebuilds the whole snapshot through SetCharaInfo, which
			// also re-reads the pattern.
			if (name != this._currentChara._skillName || skillCost != this._currentChara._requiredManaNum)
			{
				forceCheck = true;
				this.SetCharaInfo(behavior);
			}
			// The SSKILL_FULL flag swaps the button to the alternate sprite; otherwise the
			// snapshot's default sprite is used. The sprite is written only when it differs.
			string btnSpriteName = this._currentChara._defBtnSpriteName;
			if (battleBossPattern != null && Constants.HasBossPatternFlag(battleBossPattern.flag, BOSS_PATTERN_FLAG.SSKILL_FULL))
			{
				btnSpriteName = this._sskillBtbSpriteName;
			}
			if (this._skillBtnSprite.spriteName != btnSpriteName)
			{
				this._skillBtnSprite.spriteName = btnSpriteName;
			}
		}
		// The effect object mirrors the button's enabled state as this check has just set it.
		this.CheckSpSkillActiveState(forceCheck);
		this._skillBtnEffect.SetActive(this._nullSkillButton.isEnabled);
		// The silence marker is toggled only when its active state disagrees with the status, so
		// SetActive is not called every frame.
		if (behavior._charaStatus.isSilent())
		{
			if (!this._SilentSprite.activeSelf)
			{
				this._SilentSprite.SetActive(true);
			}
		}
		else if (this._SilentSprite.activeSelf)
		{
			this._SilentSprite.SetActive(false);
		}
		// One frame after a flip finishes, all four corner icons are hidden, leaving only the main
		// icon that the finishing frame re-enabled.
		if (this._bChangeAnimFinish)
		{
			this._bChangeAnimFinish = false;
			this._charaIconTL.enabled = false;
			this._charaIconTR.enabled = false;
			this._charaIconBL.enabled = false;
			this._charaIconBR.enabled = false;
		}
		else if (this._bChangeAnim)
		{
			this._fChangeAnimPassTime += Time.deltaTime;
			// The main icon is hidden on the first animated frame, so the corner icons set up by
			// setChangeAnimation show in its place.
			if (this._bChangeAnimFirst)
			{
				this._charaIcon.enabled = false;
				this._bChangeAnimFirst = false;
			}
			float flipProgress = this._fChangeAnimPassTime / this._fChangeAnimAllTime;
			// On completion the main icon comes back and one corner icon is left at its full 260
			// size. These corner settings last one frame before the finish branch above hides
			// them.
			if (flipProgress >= 1f)
			{
				this._bChangeAnim = false;
				this._bChangeAnimFinish = true;
				this._charaIcon.enabled = true;
				switch (this._kChangeAnimDir)
				{
				case PanelCharaInfo.eAnimDir.kDIR_RIGHT:
					if (this._charaIconTL.enabled)
					{
						this._charaIconTR.enabled = false;
						this._charaIconBL.enabled = false;
						this._charaIconBR.enabled = false;
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
					}
					else
					{
						this._charaIconTR.enabled = true;
						this._charaIconBL.enabled = false;
						this._charaIconBR.enabled = false;
						this._charaIconTR.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
					}
					break;
				case PanelCharaInfo.eAnimDir.kDIR_LEFT:
					if (this._charaIconTR.enabled)
					{
						this._charaIconTL.enabled = false;
						this._charaIconBL.enabled = false;
						this._charaIconBR.enabled = false;
						this._charaIconTR.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
					}
					else
					{
						this._charaIconTL.enabled = true;
						this._charaIconBL.enabled = false;
						this._charaIconBR.enabled = false;
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
					}
					break;
				case PanelCharaInfo.eAnimDir.kDIR_UP:
					if (this._charaIconBL.enabled)
					{
						this._charaIconTL.enabled = false;
						this._charaIconTR.enabled = false;
						this._charaIconBR.enabled = false;
						this._charaIconBL.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
					}
					else
					{
						this._charaIconTL.enabled = true;
						this._charaIconTR.enabled = false;
						this._charaIconBR.enabled = false;
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
					}
					break;
				case PanelCharaInfo.eAnimDir.kDIR_DOWN:
					if (this._charaIconTL.enabled)
					{
						this._charaIconTR.enabled = false;
						this._charaIconBL.enabled = false;
						this._charaIconBR.enabled = false;
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
					}
					else
					{
						this._charaIconTR.enabled = false;
						this._charaIconBL.enabled = true;
						this._charaIconBR.enabled = false;
						this._charaIconBL.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
					}
					break;
				}
			}
			else
			{
				// Mid-flip, when the incoming icon is enabled, the outgoing icon shrinks along the
				// flip axis while the incoming one grows; at progress 0.25 they are 195 and 65
				// wide. With no incoming icon, the outgoing one instead dips by up to 20 percent
				// and recovers: 260 × (1 + 0.2 × sin(−180° × p)) is 208 at p 0.5 and 260 again at
				// p 1.
				switch (this._kChangeAnimDir)
				{
				case PanelCharaInfo.eAnimDir.kDIR_RIGHT:
					if (this._charaIconTL.enabled)
					{
						this._charaIconTR.cachedTransform.localScale = new Vector3(260f * (1f - flipProgress), 260f, 1f);
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f * flipProgress, 260f, 1f);
					}
					else
					{
						this._charaIconTR.cachedTransform.localScale = new Vector3(260f * (1f + 0.2f * Mathf.Sin(0.017453292f * flipProgress * -180f)), 260f, 1f);
					}
					break;
				case PanelCharaInfo.eAnimDir.kDIR_LEFT:
					if (this._charaIconTR.enabled)
					{
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f * (1f - flipProgress), 260f, 1f);
						this._charaIconTR.cachedTransform.localScale = new Vector3(260f * flipProgress, 260f, 1f);
					}
					else
					{
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f * (1f + 0.2f * Mathf.Sin(0.017453292f * flipProgress * -180f)), 260f, 1f);
					}
					break;
				case PanelCharaInfo.eAnimDir.kDIR_UP:
					if (this._charaIconBL.enabled)
					{
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f, 260f * (1f - flipProgress), 1f);
						this._charaIconBL.cachedTransform.localScale = new Vector3(260f, 260f * flipProgress, 1f);
					}
					else
					{
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f, 260f * (1f + 0.2f * Mathf.Sin(0.017453292f * flipProgress * -180f)), 1f);
					}
					break;
				case PanelCharaInfo.eAnimDir.kDIR_DOWN:
					if (this._charaIconTL.enabled)
					{
						this._charaIconBL.cachedTransform.localScale = new Vector3(260f, 260f * (1f - flipProgress), 1f);
						this._charaIconTL.cachedTransform.localScale = new Vector3(260f, 260f * flipProgress, 1f);
					}
					else
					{
						this._charaIconBL.cachedTransform.localScale = new Vector3(260f, 260f * (1f + 0.2f * Mathf.Sin(0.017453292f * flipProgress * -180f)), 1f);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only drops the list's references to the loaded face textures.
	/// </summary>
	private void OnDestroy()
	{
		this._cacheTextureList.Clear();
	}

	public CharaBehavior GetCurrentChara()
	{
		return this._currentChara._behavior;
	}

	public int GetCurrentSpSkillID()
	{
		return this._currentChara._spSkillID;
	}

	public ELEMENT_TYPE GetSpSkillMana()
	{
		return this._currentChara._requiredMana;
	}

	public int GetSpSkillManaNum()
	{
		return this._currentChara._requiredManaNum;
	}

	/// <summary>
	/// Ignores null and switching characters. Otherwise it cancels any icon flip, shows the main
	/// icon, starts its face texture load and fills the snapshot. If the panel was out, it snaps
	/// on-screen without sliding. It then forces the button check, so the button state and gauge
	/// effect are reapplied.
	/// </summary>
	public void BringPanelIn(CharaBehavior chara)
	{
		if (chara == null)
		{
			return;
		}
		if (this._playerManager.IsSwitch(chara))
		{
			return;
		}
		this._bChangeAnim = false;
		this._bChangeAnimFinish = false;
		this._charaIcon.enabled = true;
		this._charaIconTL.enabled = false;
		this._charaIconTR.enabled = false;
		this._charaIconBL.enabled = false;
		this._charaIconBR.enabled = false;
		PanelCharaInfo.SetCharacterIconOption setCharacterIconOption = new PanelCharaInfo.SetCharacterIconOption();
		setCharacterIconOption._id = chara._param.cid;
		setCharacterIconOption._texture = this._charaIcon;
		setCharacterIconOption._loadedTex = null;
		base.StartCoroutine("SetCharacterIcon", setCharacterIconOption);
		this.SetCharaInfo(chara);
		if (!this._isPanelIn)
		{
			this._isPanelIn = true;
			this.forceCharaInfoIn();
		}
		this.CheckSpSkillActiveState(true);
	}

	/// <summary>
	/// Slides out only if the panel is in, but always clears the gauge effect and resets the
	/// snapshot. The null character then makes Update skip its per-frame checks.
	/// </summary>
	public void DismissPanel()
	{
		if (this._isPanelIn)
		{
			this._isPanelIn = false;
			this.startCharaInfoOut();
		}
		this._interfaceManager.GetManaGagePanel().ClearActiveEffect();
		this._currentChara.Init();
	}

	/// <summary>
	/// Sets up a 0.3 s slide from the current x to 0, which Update then runs.
	/// </summary>
	private void startCharaInfoIn()
	{
		this._bCharaInfoAnim = true;
		this._fCharaInfo_StartX = this._charaInfoNode.localPosition.x;
		this._fCharaInfo_EndX = 0f;
		this._fCharaInfo_PassTime = 0f;
		this._fCharaInfo_AllTime = 0.3f;
	}

	/// <summary>
	/// Like startCharaInfoIn, but the slide goes toward x 1000.
	/// </summary>
	private void startCharaInfoOut()
	{
		this._bCharaInfoAnim = true;
		this._fCharaInfo_StartX = this._charaInfoNode.localPosition.x;
		this._fCharaInfo_EndX = 1000f;
		this._fCharaInfo_PassTime = 0f;
		this._fCharaInfo_AllTime = 0.3f;
	}

	/// <summary>
	/// Snaps into place without animation and cancels any running slide.
	/// </summary>
	private void forceCharaInfoIn()
	{
		this._isPanelIn = true;
		this._bCharaInfoAnim = false;
		Vector3 localPosition = this._charaInfoNode.localPosition;
		localPosition.x = 0f;
		this._charaInfoNode.localPosition = localPosition;
	}

	private void forceCharaInfoOut()
	{
		this._isPanelIn = false;
		this._bCharaInfoAnim = false;
		Vector3 localPosition = this._charaInfoNode.localPosition;
		localPosition.x = 1000f;
		this._charaInfoNode.localPosition = localPosition;
	}

	public bool IsPanelIn()
	{
		return this._isPanelIn;
	}

	/// <summary>
	/// Returns whether the skill button is usable. Unless forced, it returns early when SP input is
	/// disabled and leaves the button as it was. The button and the gauge's active effect are
	/// rewritten only when forced or when the enabled state actually flips, so per-frame calls
	/// don't reapply the gauge effect each frame.
	/// </summary>
	private bool CheckSpSkillActiveState(bool forceCheck)
	{
		if (!forceCheck && !this._interfaceManager.IsEnableInputSPButton())
		{
			return false;
		}
		PanelManaGage manaGagePanel = this._interfaceManager.GetManaGagePanel();
		CharaBehavior behavior = this._currentChara._behavior;
		if (behavior == null)
		{
			return false;
		}
		BattleParam param = behavior._param;
		if (param == null)
		{
			return false;
		}
		this.checkManaAbility(manaGagePanel);
		// Every condition must hold: enough mana of the required element and count, SP input
		// enabled, skill usable, not silenced or steel-guarded, no pending skill request, not in a
		// changed form whose skill is form-only, alive and not mid-skill.
		if (manaGagePanel.IsExistEnoughMana(this._currentChara._behavior, this._currentChara._requiredMana, this._currentChara._requiredManaNum) && this._interfaceManager.IsEnableInputSPButton() && param.IsEnableUseSkill && !behavior._charaStatus.isSilent() && !behavior._charaStatus.isSteelGuard() && !behavior._skillRequest && (!behavior._charaStatus.isChangedForm || !behavior._param.IsOnlyChangeFormSkill()) && behavior.IsAlive() && !behavior.isSkillAction)
		{
			if (forceCheck || !this._nullSkillButton.isEnabled)
			{
				this._nullSkillButton.isEnabled = true;
				manaGagePanel.SetActiveEffect(this._currentChara._behavior, this._currentChara._requiredMana, this._currentChara._requiredManaNum);
			}
			return true;
		}
		if (forceCheck || this._nullSkillButton.isEnabled)
		{
			this._nullSkillButton.isEnabled = false;
			manaGagePanel.ClearActiveEffect();
		}
		return false;
	}

	/// <summary>
	/// Clears the gauge's animation effect on every call. It reapplies the effect only for
	/// characters with HoldMana abilities, passing that ability list.
	/// </summary>
	public void checkManaAbility(PanelManaGage manaGage)
	{
		CharaBehavior behavior = this._currentChara._behavior;
		if (behavior == null)
		{
			return;
		}
		BattleParam param = behavior._param;
		if (param == null)
		{
			return;
		}
		manaGage.ClearAnimEffect();
		bool flag = param.haveAbility(ABILITY_TYPE.HoldMana);
		if (!flag)
		{
			return;
		}
		List<skillParameter> abilityList = param.GetAbilityList(ABILITY_TYPE.HoldMana);
		manaGage.setAnimEffect(abilityList);
	}

	private void TweenEventReceiver()
	{
	}

	/// <summary>
	/// Rebuilds the snapshot from the character's parameters, using the first skill id. An id of -1
	/// leaves the name empty, the mana at its Init value and the cost at 0. For usable skills, the
	/// attack pattern may override the name and cost and pick the SSKILL_FULL sprite, as Update
	/// does. _defSkillName keeps the unmodified name that Update starts from.
	/// </summary>
	private void SetCharaInfo(CharaBehavior chara)
	{
		this._currentChara.Init();
		charaParameter charaParam = chara._param.getCharaParameter();
		this._currentChara._behavior = chara;
		this._currentChara._spSkillID = charaParam.skillid[0];
		this._currentChara._requiredManaNum = 0;
		string btnSpriteName = this._defaultBtbSpriteName;
		if (this._currentChara._spSkillID != -1)
		{
			this._currentChara._skillName = charaParam.skillname;
			this._currentChara._defSkillName = charaParam.skillname;
			this._currentChara._requiredMana = Constants.GetJobMana(charaParam.jobtype);
			this._currentChara._requiredManaNum = chara._param.skillCost;
			this._currentChara._manaCutNum = chara._param.GetAbilityManaCostCut();
			if (this._currentChara._behavior._param.IsEnableUseSkill)
			{
				BattleBossPattern battleBossPattern = bhExAttack.think_attack(chara._param, true, false, false, true, true);
				if (battleBossPattern != null)
				{
					if (!string.IsNullOrEmpty(battleBossPattern.skillname))
					{
						this._currentChara._skillName = battleBossPattern.skillname;
					}
					if (battleBossPattern.skillcost > 0)
					{
						this._currentChara._requiredManaNum = battleBossPattern.skillcost;
					}
					if (Constants.HasBossPatternFlag(battleBossPattern.flag, BOSS_PATTERN_FLAG.SSKILL_FULL))
					{
						btnSpriteName = this._sskillBtbSpriteName;
					}
				}
			}
		}
		// Text wider than _defWordNum is squeezed horizontally. With the defaults 8 and 36, a
		// width of 10 gives scale x 36 × 8 / 10 = 28.8, while any width under 8 keeps 36.
		this._skillName.text = this._currentChara._skillName;
		float wordNum = this._skillName.relativeSize.x;
		float scaleX = (wordNum < this._defWordNum) ? this._fontScale : (this._fontScale * this._defWordNum / wordNum);
		this._skillName.cachedTransform.localScale = new Vector3(scaleX, this._fontScale, 1f);
		this._manaIcon.spriteName = PanelCharaInfo._manaIconName[(int)this._currentChara._requiredMana];
		this.SetManaCost(this._currentChara._requiredManaNum, this._currentChara._manaCutNum);
		// When the skill can't be used, both the default and the current button sprite become the
		// off sprite, so Update's sprite check falls back to it.
		if (this._currentChara._behavior._param.IsEnableUseSkill)
		{
			this._currentChara._defBtnSpriteName = this._defaultBtbSpriteName;
			this._skillBtnSprite.spriteName = btnSpriteName;
		}
		else
		{
			this._currentChara._defBtnSpriteName = "btl_gui_hissatu_jem_off_01";
			this._skillBtnSprite.spriteName = "btl_gui_hissatu_jem_off_01";
		}
	}

	private void SetManaCost(int manaCost, int cutCost)
	{
		int num = Mathf.Max(1, manaCost - cutCost);
		this._manaNumLabel.text = "×　" + num.ToString();
		if (this._currentChara._manaCutNum > 0)
		{
			this._manaNumLabel.color = new Color(1f, 0.64705884f, 0f);
		}
		else
		{
			this._manaNumLabel.color = Color.white;
		}
	}

	/// <summary>
	/// Runs only when this object's name is non-empty. It polls the texture manager once per frame
	/// until the face texture for the id is available, then assigns it and records it once in the
	/// cache list. The option object carries the target texture, so several loads can run at once.
	/// </summary>
	private IEnumerator SetCharacterIcon(PanelCharaInfo.SetCharacterIconOption opt)
	{
		int id = opt._id;
		if (base.name.Length > 0)
		{
			CharaTexManager charaTexManager = this._interfaceManager.GetCharaTexManager();
			opt._loadedTex = charaTexManager.GetFaceTexture(id);
			while (opt._loadedTex == null)
			{
				yield return null;
				opt._loadedTex = charaTexManager.GetFaceTexture(id);
			}
			opt._texture.mainTexture = opt._loadedTex;
			if (!this._cacheTextureList.Contains(opt._loadedTex))
			{
				this._cacheTextureList.Add(opt._loadedTex);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Prepares a 0.2 s flip. For each direction it picks the outgoing and incoming corner icons,
	/// shows the outgoing one at full 260 size and collapses the incoming one to 0 along the flip
	/// axis. It then loads each character's face into its icon. A null next character hides the
	/// incoming icon, which makes Update wobble the outgoing icon instead of swapping.
	/// </summary>
	public void setChangeAnimation(CharaBehavior now_chara, CharaBehavior next_chara, PanelCharaInfo.eAnimDir dir)
	{
		this._bChangeAnim = true;
		this._bChangeAnimFirst = true;
		this._bChangeAnimFinish = false;
		this._fChangeAnimPassTime = 0f;
		this._fChangeAnimAllTime = 0.2f;
		this._kChangeAnimDir = dir;
		this._charaIcon.enabled = true;
		this._charaIconTL.enabled = false;
		this._charaIconTR.enabled = false;
		this._charaIconBL.enabled = false;
		this._charaIconBR.enabled = false;
		UITexture nowTexture = null;
		UITexture nextTexture = null;
		switch (dir)
		{
		case PanelCharaInfo.eAnimDir.kDIR_RIGHT:
			nowTexture = this._charaIconTR;
			nextTexture = this._charaIconTL;
			nowTexture.enabled = true;
			nextTexture.enabled = true;
			nowTexture.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
			nextTexture.cachedTransform.localScale = new Vector3(0f, 260f, 1f);
			break;
		case PanelCharaInfo.eAnimDir.kDIR_LEFT:
			nowTexture = this._charaIconTL;
			nextTexture = this._charaIconTR;
			nowTexture.enabled = true;
			nextTexture.enabled = true;
			nowTexture.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
			nextTexture.cachedTransform.localScale = new Vector3(0f, 260f, 1f);
			break;
		case PanelCharaInfo.eAnimDir.kDIR_UP:
			nowTexture = this._charaIconTL;
			nextTexture = this._charaIconBL;
			nowTexture.enabled = true;
			nextTexture.enabled = true;
			nowTexture.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
			nextTexture.cachedTransform.localScale = new Vector3(260f, 0f, 1f);
			break;
		case PanelCharaInfo.eAnimDir.kDIR_DOWN:
			nowTexture = this._charaIconBL;
			nextTexture = this._charaIconTL;
			nowTexture.enabled = true;
			nextTexture.enabled = true;
			nowTexture.cachedTransform.localScale = new Vector3(260f, 260f, 1f);
			nextTexture.cachedTransform.localScale = new Vector3(260f, 0f, 1f);
			break;
		}
		if (now_chara != null)
		{
			PanelCharaInfo.SetCharacterIconOption option = new PanelCharaInfo.SetCharacterIconOption();
			option._id = now_chara._param.cid;
			option._texture = nowTexture;
			option._loadedTex = null;
			base.StartCoroutine("SetCharacterIcon", option);
		}
		else
		{
			nowTexture.enabled = false;
		}
		if (next_chara != null)
		{
			PanelCharaInfo.SetCharacterIconOption option = new PanelCharaInfo.SetCharacterIconOption();
			option._id = next_chara._param.cid;
			option._texture = nextTexture;
			option._loadedTex = null;
			base.StartCoroutine("SetCharacterIcon", option);
			return;
		}
		nextTexture.enabled = false;
	}

	/// <summary>
	/// One sprite per element, looked up by ELEMENT_TYPE's integer value, so the order must match
	/// that enum.
	/// </summary>
	private static readonly string[] _manaIconName = new string[]
	{
		"btl_gui_jem_blue_03",
		"btl_gui_jem_green_03",
		"btl_gui_jem_purple_03",
		"btl_gui_jem_red_03",
		"btl_gui_jem_yellow_03"
	};

	public UITweener _tween;

	public UITexture _charaIcon;

	public UITexture _charaIconTL;

	public UITexture _charaIconTR;

	public UITexture _charaIconBL;

	public UITexture _charaIconBR;

	public UISprite _manaIcon;

	public UILabel _manaNumLabel;

	public UILabel _skillName;

	/// <summary>
	/// Width in label units above which the skill name is squeezed horizontally.
	/// </summary>
	public float _defWordNum = 8f;

	/// <summary>
	/// Base scale of the skill name label on both axes.
	/// </summary>
	public float _fontScale = 36f;

	/// <summary>
	/// Its enabled state is the skill button's usable state; CheckSpSkillActiveState writes it.
	/// </summary>
	public UIButton _nullSkillButton;

	public UISprite _skillBtnSprite;

	public GameObject _skillBtnEffect;

	public GameObject _SilentSprite;

	private string _defaultBtbSpriteName = "btl_gui_hissatu_jem_01";

	private string _sskillBtbSpriteName = "btl_gui_hissatu_jem_02";

	/// <summary>
	/// Snapshot of the shown character and skill. Init resets it, and a null _behavior means no
	/// character is shown.
	/// </summary>
	private PanelCharaInfo.SelectInfo _currentChara;

	private bool _isPanelIn;

	/// <summary>
	/// Position target for both the slide and the snap: x 0 is on-screen and x 1000 is off-screen.
	/// </summary>
	private Transform _charaInfoNode;

	private bool _bCharaInfoAnim;

	private float _fCharaInfo_StartX;

	private float _fCharaInfo_EndX;

	private float _fCharaInfo_PassTime;

	private float _fCharaInfo_AllTime;

	private PlayerManager _playerManager;

	private InterfaceManager _interfaceManager;

	/// <summary>
	/// Face textures assigned by SetCharacterIcon, each added once.
	/// </summary>
	private List<Texture2D> _cacheTextureList = new List<Texture2D>();

	/// <summary>
	/// Flip animation state: _bChangeAnimFirst marks the first animated frame, and
	/// _bChangeAnimFinish marks the frame after completion.
	/// </summary>
	private bool _bChangeAnim;

	private bool _bChangeAnimFirst;

	private bool _bChangeAnimFinish;

	private float _fChangeAnimPassTime;

	private float _fChangeAnimAllTime;

	private PanelCharaInfo.eAnimDir _kChangeAnimDir;

	public enum eAnimDir
	{
		kDIR_NONE,
		kDIR_RIGHT,
		kDIR_LEFT,
		kDIR_UP,
		kDIR_DOWN
	}

	/// <summary>
	/// Init sets -1 as the no-skill id and ELEMENT_TYPE.MAX as the required mana.
	/// </summary>
	private struct SelectInfo
	{
		public void Init()
		{
			this._behavior = null;
			this._spSkillID = -1;
			this._requiredManaNum = 0;
			this._manaCutNum = 0;
			this._requiredMana = ELEMENT_TYPE.MAX;
			this._skillName = string.Empty;
			this._defSkillName = string.Empty;
			this._defBtnSpriteName = "btl_gui_hissatu_jem_01";
		}

		public CharaBehavior _behavior;

		public int _spSkillID;

		public int _requiredManaNum;

		public int _manaCutNum;

		public string _skillName;

		public string _defSkillName;

		public ELEMENT_TYPE _requiredMana;

		public string _defBtnSpriteName;
	}

	/// <summary>
	/// Passed to the SetCharacterIcon coroutine, which fills in _loadedTex.
	/// </summary>
	private class SetCharacterIconOption
	{
		public int _id;

		public UITexture _texture;

		public Texture2D _loadedTex;
	}
}
