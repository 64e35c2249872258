/*
 * Shows a texture banner with an optional caption. Initialize requests the texture from
 * AssetBundleManager and starts LoadBanner, which polls each frame until the texture arrives.
 * LoadBanner then applies it pixel perfect, enables it, and reveals the caption if its text is
 * non-empty.
 */
using UnityEngine;
using System.Collections;

public class SimpleTexBanner : MonoBehaviour {

	public UITexture	_bannerTex;
	
	public UILabel		_txtInfo;

	#region MonoBehaviour functions

	private void Awake() {
		_bannerTex.enabled = false;
		_txtInfo.cachedGameObject.SetActive(false);
	}

	private void OnDestroy() {
		StopCoroutine("LoadBanner");
	}

	#endregion


	#region Public functions

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public void Initialize(string texPath, string texName, string text) {
		_bannerTex.enabled = false;
		_txtInfo.cachedGameObject.SetActive(false);

		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), texPath, texName);
		StartCoroutine("LoadBanner", texName);

		// An empty text leaves the label's previous text in place, and LoadBanner shows the label
		// whenever that text is non-empty.
		if (0 < text.Length) {
			_txtInfo.text	= text;
		}
	}


	/// <summary>
	/// [_txtInfo]座標をセット
	/// </summary>
	public void SetTextPosition(Vector2 pos) {
		// Only x and y are replaced; z keeps its current value.
		Vector3 vec = _txtInfo.cachedTransform.localPosition;
		vec.x = pos.x;
		vec.y = pos.y;
		_txtInfo.cachedTransform.localPosition = vec;
	}

	/// <summary>
	/// [_txtInfo]色変更
	/// </summary>
	public void SetTextColor(Color baseCol, Color effectCol) {
		_txtInfo.color = baseCol;
		_txtInfo.effectColor = effectCol;
	}

	#endregion


	#region Coroutine functions

	/// <summary>
	/// バナーのロードをループ
	/// </summary>
	private IEnumerator LoadBanner(string texName) {
		
		Texture2D tex = null;
		while (tex == null) {
			tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), texName, null) as Texture2D;
			yield return null;
		}

		_bannerTex.mainTexture	= tex;
		yield return null;

		_bannerTex.MakePixelPerfect();
		_bannerTex.enabled	= true;
		yield return null;

		// テキストが入力されている場合は表示
		if (0 < _txtInfo.text.Length) {
			_txtInfo.cachedGameObject.SetActive(true);
		}

		yield return null;
	}

	#endregion
}
