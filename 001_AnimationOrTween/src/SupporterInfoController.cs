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
		this._iconTexDone = true;
		this._dummyIconTex = null;
	}

	/// <summary>
	/// Returns the height the block takes: 117 (35 + 82) with a supporter, 0 without one.
	/// </summary>
	public float Initialize(CardInfo supporter, JOB_TYPE baseJobType)
	{
		if (supporter == null)
		{
			this._nullSupporter.SetActive(false);
			return 0f;
		}
		this._supporter = supporter;
		this._nullSupporter.SetActive(true);
		float num = 35f;
		num += 82f;
		int iD = supporter.ID;
		// The icon name is derived from the card ID, which is also used as the chara lookup key.
		this._iconName = MapTextureManager.GetIconTexNameImpl(iD);
		if (this._iconTex.mainTexture == null || this._iconTex.mainTexture.name != this._iconName)
		{
			AssetBundleManager assetBundleManager = AssetBundleManager.Get();
			// Asynchronous request; Update picks up the result once it is available.
			assetBundleManager.LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", this._iconName);
			if (this._dummyIconTex == null)
			{
				this._dummyIconTex = (Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D);
			}
			this._iconTex.mainTexture = this._dummyIconTex;
			this._iconTex.enabled = true;
			this._iconTexDone = false;
		}
		string text = string.Empty;
		string text2 = string.Empty;
		string text3 = string.Empty;
		charaParameter charaParameter = DataManager.chara.get(iD);
		if (charaParameter != null)
		{
			text = charaParameter.name;
			text2 = "Lv. " + supporter.lv.ToString();
			// The ability name is filled only when the jobs match. Otherwise the block below shows
			// the inactive or none message.
			if (charaParameter.jobtype == baseJobType)
			{
				supAbilityParameter supAbilityParameter = DataManager.superterAbility.get(charaParameter.sup1);
				if (charaParameter.sup1 > 0 && supAbilityParameter != null)
				{
					text3 = supAbilityParameter.name;
				}
			}
		}
		this._txtCharaName.text = text;
		this._txtLv.text = text2;
		Vector3 localScale = this._txtCharaName.cachedTransform.localScale;
		Vector2 vector = this._txtCharaName.font.CalculatePrintedSize(text, true, UIFont.SymbolStyle.None);
		float num2 = localScale.y * vector.x;
		if (num2 > this._maxNameWidth)
		{
			localScale.x = localScale.y * (this._maxNameWidth / num2);
		}
		else
		{
			localScale.x = localScale.y;
		}
		this._txtCharaName.cachedTransform.localScale = localScale;
		if (text3.Length > 0)
		{
			this._txtAbilityName.cachedGameObject.SetActive(true);
			this._txtAbilityName.text = text3;
			this._nonActiveAbiInfo.cachedGameObject.SetActive(false);
			localScale = this._txtAbilityName.cachedTransform.localScale;
			vector = this._txtAbilityName.font.CalculatePrintedSize(text3, true, UIFont.SymbolStyle.None);
			num2 = localScale.y * vector.x;
			if (num2 > this._maxAbiNameWidth)
			{
				localScale.x = localScale.y * (this._maxAbiNameWidth / num2);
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
			// Distinguishes an existing but inactive ability from having no ability at all.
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
		return num;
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
				// Disables and re-enables the texture around the swap so the widget redraws with
				// the new texture.
				this._iconTex.enabled = false;
				this._iconTex.mainTexture = texture2D;
				this._iconTex.enabled = true;
				this._iconTexDone = true;
			}
		}
	}

	private void OnDestroy()
	{
		// Drops the texture reference when this object is destroyed.
		this._iconTex.enabled = false;
		this._iconTex.mainTexture = null;
	}
}
