/*
 * Shows a compact supporter row and reports how tall it is. Initialize fills the row from a card,
 * asks the asset bundle to load the icon in the background and shows a blank placeholder until
 * Update finds it loaded. The ability name is shown only when the supporter's job matches the base
 * job; otherwise a short notice takes its place. Clicking the row opens the detail window for the
 * stored card.
 */
using UnityEngine;

public class SupporterInfoController : MonoBehaviour
{
	public CharaInfo _panelCharaInfo;

	public GameObject _nullSupporter;

	public UITexture _iconTex;

	public UILabel _txtCharaName;

	public UILabel _txtLv;

	public UILabel _txtAbilityName;

	public UILabel _nonActiveAbiInfo;

	/// <summary>
	/// Kept for OnClickDetail; it stays null until Initialize is called with a card.
	/// </summary>
	private CardInfo _supporter;

	private Texture2D _dummyIconTex;

	private bool _iconTexDone;

	private string _iconName;

	private readonly float _maxNameWidth = 197f;

	private readonly float _maxAbiNameWidth = 260f;

	private void Awake()
	{
		this._nullSupporter.SetActive(false);
		this._iconName = string.Empty;
		// True at start so Update does no polling before an icon has been requested.
		this._iconTexDone = true;
		this._dummyIconTex = null;
	}

	public float Initialize(CardInfo supporter, JOB_TYPE baseJobType)
	{
		if (supporter == null)
		{
			this._nullSupporter.SetActive(false);
			// A missing supporter hides the row and adds no height.
			return 0f;
		}
		this._supporter = supporter;
		this._nullSupporter.SetActive(true);
		float height = 35f;
		// A fixed row height of 117 (35 + 82) is returned for every supporter that is present.
		height += 82f;
		int iD = supporter.ID;
		this._iconName = MapTextureManager.GetIconTexNameImpl(iD);
		if (this._iconTex.mainTexture == null || this._iconTex.mainTexture.name != this._iconName)
		{
			// Asks the bundle to load in the background; Update picks up the texture once
			// GetObject returns it.
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", this._iconName);
			if (this._dummyIconTex == null)
			{
				this._dummyIconTex = (Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D);
			}
			this._iconTex.mainTexture = this._dummyIconTex;
			this._iconTex.enabled = true;
			this._iconTexDone = false;
		}
		string charaName = string.Empty;
		string lvText = string.Empty;
		string abilityName = string.Empty;
		charaParameter charaParameter = DataManager.chara.get(iD);
		if (charaParameter != null)
		{
			charaName = charaParameter.name;
			lvText = "Lv. " + supporter.lv.ToString();
			// The ability name is filled in only on a job match with a positive sup1 and a found
			// record; in every other case it stays empty.
			if (charaParameter.jobtype == baseJobType)
			{
				supAbilityParameter supAbilityParameter = DataManager.superterAbility.get(charaParameter.sup1);
				if (charaParameter.sup1 > 0 && supAbilityParameter != null)
				{
					abilityName = supAbilityParameter.name;
				}
			}
		}
		this._txtCharaName.text = charaName;
		this._txtLv.text = lvText;
		Vector3 localScale = this._txtCharaName.cachedTransform.localScale;
		Vector2 vector = this._txtCharaName.font.CalculatePrintedSize(charaName, true, UIFont.SymbolStyle.None);
		float printedWidth = localScale.y * vector.x;
		// Same squeeze as the ability name: a name 394 wide in scaled units gets x = y * 197/394,
		// which halves it.
		if (printedWidth > this._maxNameWidth)
		{
			localScale.x = localScale.y * (this._maxNameWidth / printedWidth);
		}
		else
		{
			localScale.x = localScale.y;
		}
		this._txtCharaName.cachedTransform.localScale = localScale;
		if (abilityName.Length > 0)
		{
			this._txtAbilityName.cachedGameObject.SetActive(true);
			this._txtAbilityName.text = abilityName;
			this._nonActiveAbiInfo.cachedGameObject.SetActive(false);
			localScale = this._txtAbilityName.cachedTransform.localScale;
			vector = this._txtAbilityName.font.CalculatePrintedSize(abilityName, true, UIFont.SymbolStyle.None);
			printedWidth = localScale.y * vector.x;
			if (printedWidth > this._maxAbiNameWidth)
			{
				localScale.x = localScale.y * (this._maxAbiNameWidth / printedWidth);
			}
			else
			{
				localScale.x = localScale.y;
			}
			this._txtAbilityName.cachedTransform.localScale = localScale;
		}
		else
		{
			this._nonActiveAbiInfo.cachedGameObject.SetActive(true);
			// With an ability but no job match or record, the "not activated" notice is shown;
			// with no ability, the "none" notice is shown.
			if (charaParameter != null && charaParameter.sup1 > 0)
			{
				this._nonActiveAbiInfo.text = "同職業ボーナス未発動";
			}
			else
			{
				this._nonActiveAbiInfo.text = "同職業ボーナスなし";
			}
			this._txtAbilityName.cachedGameObject.SetActive(false);
		}
		return height;
	}

	private void OnClickDetail()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		this._panelCharaInfo.OpenSupporterDetail(this._supporter);
	}

	private void Update()
	{
		if (!this._iconTexDone)
		{
			AssetBundleManager assetBundleManager = AssetBundleManager.Get();
			Texture2D texture2D = assetBundleManager.GetObject(typeof(Texture2D), this._iconName, null) as Texture2D;
			if (texture2D != null)
			{
				// The texture is swapped while the widget is disabled, then it is enabled again.
				this._iconTex.enabled = false;
				this._iconTex.mainTexture = texture2D;
				this._iconTex.enabled = true;
				this._iconTexDone = true;
			}
		}
	}

	private void OnDestroy()
	{
		// Releases the texture reference when the row is destroyed.
		this._iconTex.enabled = false;
		this._iconTex.mainTexture = null;
	}
}
