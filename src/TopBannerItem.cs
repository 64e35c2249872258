using System.Collections;
using UnityEngine;

/// <summary>
/// A banner of the home and world map banner lists. It shows the placeholder texture until the
/// banner art named by the info is loaded (an info without a name keeps the texture it is given),
/// and sends SelectBanner with its info to the parent when tapped. A banner with an end time is a
/// limited one. The navigation banner takes its page from the navigation data and shows the event
/// notice at its left end when the navigation data asks for it.
/// </summary>
public class TopBannerItem : MonoBehaviour
{
	public GameObject _nullBanner;
	public UITexture _bannerTex;
	public GameObject _eventNotice;

	private GameObject _parent;
	private BannerInfo _info;
	private bool _isTextureReady;

	void OnDestroy()
	{
		StopCoroutine("LoadBanner");
	}

	public void Initialize(GameObject parent, Texture2D dummyTex, BannerInfo info)
	{
		Initialize(parent, dummyTex, info, false);
	}

	public void Initialize(GameObject parent, Texture2D dummyTex, BannerInfo info, bool isNavigation)
	{
		_parent = parent;
		_info = info;
		if (isNavigation) {
			_eventNotice.SetActive(DataManager.navigation.data.isEvent);
			if (!string.IsNullOrEmpty(DataManager.navigation.data.url)) {
				info.url = DataManager.navigation.data.url;
			}
		}
		_bannerTex.mainTexture = dummyTex;
		_isTextureReady = string.IsNullOrEmpty(info.name);
		if (!_isTextureReady) {
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Banner", info.name);
			StartCoroutine("LoadBanner", info.name);
		}
	}

	public BannerType getBannerType()
	{
		return _info.type;
	}

	public bool isLimited()
	{
		return _info.end > 0;
	}

	public bool isTextureReady()
	{
		return _isTextureReady;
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
		_isTextureReady = true;
	}

	private void OnClick()
	{
		_parent.SendMessage("SelectBanner", _info, SendMessageOptions.DontRequireReceiver);
	}
}
