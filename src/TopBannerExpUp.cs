using System.Collections;
using UnityEngine;

/// <summary>
/// The experience bonus campaign's banner on the home banner list: its art, the campaign's time
/// left, and SelectBanner with its info to the parent when tapped. It is limited when it has an end
/// time; the home screen makes it with none.
/// </summary>
public class TopBannerExpUp : MonoBehaviour
{
	public GameObject _nullBanner;
	public UITexture _bannerTex;
	public UILabel _txtTimeLeft;

	private GameObject _parent;
	private BannerInfo _info;

	void OnDestroy()
	{
		StopCoroutine("LoadBanner");
	}

	public void Initialize(GameObject parent, Texture2D dummyTex, BannerInfo info)
	{
		_parent = parent;
		_info = info;
		_bannerTex.mainTexture = dummyTex;
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Banner", info.name);
		StartCoroutine("LoadBanner", info.name);
		Update();
	}

	void Update()
	{
		if (_info == null) {
			return;
		}
		ExpBonus bonus = DataManager.navigation.data.exp_bonus;
		int rest = (bonus != null && bonus.isValid()) ? bonus.diffTime : 0;
		if (rest < 0) {
			rest = 0;
		}
		// Days, then hours, then minutes: 90000 seconds shows "あと1日", 7200 "あと2時間".
		if (rest >= 86400) {
			_txtTimeLeft.text = "あと" + (rest / 86400).ToString() + "日";
		}
		else if (rest >= 3600) {
			_txtTimeLeft.text = "あと" + (rest / 3600).ToString() + "時間";
		}
		else {
			_txtTimeLeft.text = "あと" + (rest / 60).ToString() + "分";
		}
	}

	public bool isLimited()
	{
		return _info.end > 0;
	}

	public void setTextureActive(bool active)
	{
		_bannerTex.enabled = active;
	}

	private IEnumerator LoadBanner(string texName)
	{
		Texture2D tex = null;
		while (tex == null) {
			tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), texName, null) as Texture2D;
			yield return null;
		}
		_bannerTex.mainTexture = tex;
	}

	private void OnClick()
	{
		_parent.SendMessage("SelectBanner", _info, SendMessageOptions.DontRequireReceiver);
	}
}
