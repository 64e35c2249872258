/*
 * Fills in and animates a supporter detail window. Initialize writes the name, level, home, stat
 * bonuses and supporter ability from a card and its character data, and sets the window's height.
 * If the icon texture is not loaded yet, a blank icon is shown and Update keeps checking the asset
 * bundle until the real one arrives. BringIn, Toggle and TweenEnd open and close the window
 * through one tweener. BringIn only works after Initialize has filled in data.
 */
using System;
using UnityEngine;

public class SupporterDetailController : MonoBehaviour
{
	/// <summary>
	/// Sprite names looked up by casting charaParam.jobtype to an index, so the order must match
	/// the JOB_TYPE values; the last entry is null.
	/// </summary>
	private static readonly string[] _jobIconTable = new string[]
	{
		"main_gui_JobIcon00",
		"main_gui_JobIcon01",
		"main_gui_JobIcon02",
		"main_gui_JobIcon03",
		"main_gui_JobIcon04",
		null
	};

	public UITweener _tweener;

	public GameObject _nullAbility;

	public Transform _baseTrans;

	public UITexture _charaIcon;

	public UILabel _labelName;

	public UILabel _labelLv;

	public UILabel _labelAtk;

	public UILabel _labelHP;

	public UILabel _labelHome;

	public UILabel _labelHomeBonus;

	public UILabel _labelAbilityName;

	public UILabel _labelAbilityExplaination;

	public UILabel _labelAbiActiveState;

	public UISprite _abiActiveIconBase;

	public UISprite _jobIcon;

	/// <summary>
	/// Set only at the end of a full Initialize; BringIn checks it and does nothing if the window
	/// has no data.
	/// </summary>
	private bool _isDataExist;

	private string _iconTexName;

	/// <summary>
	/// Blank placeholder loaded from Resources on first need, then reused across calls.
	/// </summary>
	private Texture2D _dummyIconTex;

	/// <summary>
	/// False while the real icon is missing; Update polls the bundle until this becomes true.
	/// </summary>
	private bool _iconTexDone;

	private readonly float _maxHomeNameWidth = 80f;

	private readonly float _maxAbiNameWidth = 245f;

	private readonly Color _homeBonusCol = new Color(0.33f, 1f, 0.31f, 1f);

	private readonly Color _activeAbiCol = new Color(0.996f, 0.608f, 0f, 1f);

	private readonly Color _activeAbiIconCol = new Color(1f, 0.984f, 0.369f, 1f);

	private readonly Color _nonActiveAbiIconCol = new Color(0.455f, 0.447f, 0.129f, 1f);

	private void Awake()
	{
		// Starts the window hidden so it only appears through BringIn.
		this._tweener.cachedGameObject.SetActive(false);
	}

	public void Initialize(CardInfo supporter, charaParameter charaParam, int baseHomeId, JOB_TYPE baseJobType)
	{
		// Cleared first so that an early return on null input leaves BringIn disabled.
		this._isDataExist = false;
		if (supporter == null || charaParam == null)
		{
			return;
		}
		this._labelName.text = charaParam.name;
		this._labelLv.text = "Lv. " + supporter.lv.ToString();
		string homeName = string.Empty;
		if (DataManager.home != null)
		{
			homeName = DataManager.home.GetName(charaParam.home);
		}
		this._labelHome.text = homeName;
		Vector3 localScale = this._labelHome.cachedTransform.localScale;
		Vector2 vector = this._labelHome.font.CalculatePrintedSize(homeName, false, UIFont.SymbolStyle.None);
		// Printed width in scaled units; the label is squeezed horizontally to fit 80. Example: y
		// scale 20 and font width 5 give 100, so x becomes 20 * 80/100 = 16, and shorter names get
		// x = y.
		float printedWidth = localScale.y * vector.x;
		if (printedWidth > this._maxHomeNameWidth)
		{
			localScale.x = localScale.y * (this._maxHomeNameWidth / printedWidth);
		}
		else
		{
			localScale.x = localScale.y;
		}
		this._labelHome.cachedTransform.localScale = localScale;
		this._iconTexName = MapTextureManager.GetIconTexNameImpl(charaParam.cid);
		// Skips loading when the icon already shows the texture with this name.
		if (this._charaIcon.mainTexture == null || this._charaIcon.mainTexture.name != this._iconTexName)
		{
			// Only reads a bundle object that is already loaded; if it is missing, the blank icon
			// is shown and Update fills in the real one later.
			Texture2D texture2D = AssetBundleManager.Get().GetObject(typeof(Texture2D), this._iconTexName, null) as Texture2D;
			if (texture2D != null)
			{
				this._charaIcon.mainTexture = texture2D;
				this._iconTexDone = true;
			}
			else
			{
				if (this._dummyIconTex == null)
				{
					this._dummyIconTex = (Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D);
				}
				this._charaIcon.mainTexture = this._dummyIconTex;
				this._iconTexDone = false;
			}
		}
		else
		{
			this._iconTexDone = true;
		}
		this._charaIcon.enabled = true;
		// The home bonus and the bonus rates below both depend on the supporter sharing the base
		// character's home.
		bool isSameHome = charaParam.home == baseHomeId;
		if (isSameHome)
		{
			this._labelHomeBonus.text = "所属BONUS発動中";
			this._labelHomeBonus.color = this._homeBonusCol;
		}
		else
		{
			this._labelHomeBonus.text = "所属BONUS未発動";
			this._labelHomeBonus.color = Color.gray;
		}
		float atkRate = 0f;
		float hpRate = 0f;
		PartyManager.GetSupParaUpRate(supporter, isSameHome, out atkRate, out hpRate);
		// The int cast drops the fraction, so a rate of 12.9 is shown as "+12%".
		int atkPercent = (int)atkRate;
		int hpPercent = (int)hpRate;
		this._labelAtk.text = "+" + atkPercent + "%";
		this._labelHP.text = "+" + hpPercent + "%";
		Vector3 baseScale = this._baseTrans.localScale;
		// A positive sup1 means the character has a supporter ability. The window is then made
		// taller (395) to hold the ability section; without one it is 225.
		if (charaParam.sup1 > 0)
		{
			this._nullAbility.SetActive(true);
			baseScale.y = 395f;
			this._jobIcon.spriteName = SupporterDetailController._jobIconTable[(int)charaParam.jobtype];
			this._jobIcon.MakePixelPerfect();
			bool isSameJob = charaParam.jobtype == baseJobType;
			if (isSameJob)
			{
				this._abiActiveIconBase.color = Color.white;
				this._labelAbiActiveState.text = "発動中";
				this._labelAbiActiveState.color = this._activeAbiIconCol;
			}
			else
			{
				this._abiActiveIconBase.color = Color.gray;
				this._labelAbiActiveState.text = "未発動";
				this._labelAbiActiveState.color = this._nonActiveAbiIconCol;
			}
			string abilityName = "なし";
			string abilityText = "なし";
			// If no ability record is found, both labels keep their default placeholder text.
			supAbilityParameter supAbilityParameter = DataManager.superterAbility.get(charaParam.sup1);
			if (supAbilityParameter != null)
			{
				abilityName = supAbilityParameter.name;
				if (isSameJob)
				{
					abilityText = supAbilityParameter.text.Replace("\\n", "\n");
					this._labelAbilityName.color = this._activeAbiCol;
				}
				else
				{
					// A job mismatch replaces the description with a red notice, closed by the
					// "[-]" color tag.
					abilityText = NGUIFontColorTag.red + "職業が異なるため\n効果未発動[-]";
					this._labelAbilityName.color = Color.gray;
				}
			}
			this._labelAbilityName.text = abilityName;
			// Resets the width before each layout so that earlier widening does not build up
			// across calls.
			this._labelAbilityExplaination.lineWidth = 345;
			this._labelAbilityExplaination.text = abilityText;
			string processedText = this._labelAbilityExplaination.processedText;
			processedText = StringExtensions.ReProcessText(processedText);
			// If re-processing the wrapped text changes it, the line width grows by 70% of the
			// label's x scale and the processed text is set directly.
			if (this._labelAbilityExplaination.processedText != processedText)
			{
				this._labelAbilityExplaination.lineWidth += (int)(this._labelAbilityExplaination.cachedTransform.localScale.x * 0.7f);
				this._labelAbilityExplaination.text = processedText;
			}
			localScale = this._labelAbilityName.cachedTransform.localScale;
			// Measured with encoding enabled, unlike the home name, because the name text may hold
			// color markup.
			vector = this._labelAbilityName.font.CalculatePrintedSize(this._labelAbilityName.text, true, UIFont.SymbolStyle.None);
			printedWidth = localScale.y * vector.x;
			if (printedWidth > this._maxAbiNameWidth)
			{
				localScale.x = localScale.y * (this._maxAbiNameWidth / printedWidth);
			}
			else
			{
				localScale.x = localScale.y;
			}
			this._labelAbilityName.cachedTransform.localScale = localScale;
		}
		else
		{
			this._nullAbility.SetActive(false);
			baseScale.y = 225f;
		}
		this._baseTrans.localScale = baseScale;
		this._isDataExist = true;
	}

	private void Update()
	{
		if (!this._iconTexDone)
		{
			AssetBundleManager assetBundleManager = AssetBundleManager.Get();
			// Polls every frame until the bundle returns the texture, then stops by setting
			// _iconTexDone.
			Texture2D texture2D = assetBundleManager.GetObject(typeof(Texture2D), this._iconTexName, null) as Texture2D;
			if (texture2D != null)
			{
				this._charaIcon.mainTexture = texture2D;
				this._charaIcon.enabled = true;
				this._iconTexDone = true;
			}
		}
	}

	public void BringIn()
	{
		// A window that Initialize did not complete never opens.
		if (!this._isDataExist)
		{
			return;
		}
		if (!this._tweener.cachedGameObject.activeSelf)
		{
			this._tweener.cachedGameObject.SetActive(true);
		}
		// Rewinds before playing so the window always opens from its start state, even in the
		// middle of a tween.
		this._tweener.ResetForward();
		this._tweener.Play(true);
	}

	public void Toggle()
	{
		// A hidden window is left alone, so Toggle cannot open it.
		if (!this._tweener.cachedGameObject.activeSelf)
		{
			return;
		}
		this._tweener.Toggle();
	}

	public bool IsWindowOpen()
	{
		// Counts as open only while active and set to play forward; a closing tween counts as
		// closed.
		return this._tweener.cachedGameObject.activeSelf && this._tweener.direction == AnimationOrTween.Direction.Forward;
	}

	private void TweenEnd()
	{
		// Hides the object only after a reverse (closing) play ends; a finished forward play
		// leaves it visible.
		if (this._tweener.direction == AnimationOrTween.Direction.Forward)
		{
			return;
		}
		this._tweener.cachedGameObject.SetActive(false);
	}
}
