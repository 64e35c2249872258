/*
 * Requests card textures from one of three asset bundles (long, original-size and icon) and keeps
 * the requested names in two lists: `_textureList` holds every name asked for since the last
 * unload, and `_requests` holds those not yet fetched. `GetTexture` answers only for names in
 * `_textureList`, and a name leaves `_requests` once `AssetBundleManager` returns a texture for
 * it. Blank placeholder textures come from Resources on first use and are cached. `UnloadResouces`
 * releases every bundle and empties both lists.
 */
using UnityEngine;

public class CardResourceManager : MonoBehaviour
{
    /// <summary>
    /// Gains one entry per Load call, duplicates included; `IsExist` reads it and its count is
    /// compared with `maxCount` when unloading.
    /// </summary>
    private System.Collections.Generic.List<string> _textureList;
    /// <summary>
    /// Names still waiting to be fetched; while it is non-empty, a non-forced unload is skipped.
    /// </summary>
    private System.Collections.Generic.List<string> _requests;

    private UnityEngine.Texture2D _dummyTanzTex;
    private UnityEngine.Texture2D _dummyIconTex;
    private UnityEngine.Texture2D _emptyIconTex;

    private bool _isReady = false;

    private void Awake()
    {
        this._textureList = new System.Collections.Generic.List<string>();
        this._requests = new System.Collections.Generic.List<string>();

        this._dummyTanzTex = null;
        this._dummyIconTex = null;
        this._emptyIconTex = null;

        this._isReady = true;
    }

    public bool IsReady() { return this._isReady; }

    public string LoadTanzakuTexture(string texName)
    {
        //  load bundle file
        string bundle_name = "Bundle/Card_Long";
        // This only queues the load; the texture is read later through `GetTexture`.
        AssetBundleManager.Get().LoadRequest(typeof(UnityEngine.Texture2D), bundle_name, texName);

        //  set request texture
        this._textureList.Add(texName);

        this._requests.Add(texName);

        return texName;
    }

    public string LoadCardTexture(string texName)
    {
        //  load bundle file
        string bundle_name = "Bundle/Card_OrgSize";
        AssetBundleManager.Get().LoadRequest(typeof(UnityEngine.Texture2D), bundle_name, texName);

        //  set request texture
        this._textureList.Add(texName);

        this._requests.Add(texName);

        return texName;
    }

    public string LoadIconTexture(string texName)
    {
        //  load bundle file
        string bundle_name = "Bundle/Card_Icon";
        AssetBundleManager.Get().LoadRequest(typeof(UnityEngine.Texture2D), bundle_name, texName);

        //  set request texture
        this._textureList.Add(texName);

        this._requests.Add(texName);

        return texName;
    }

    public bool IsExist(string texName) { return this._textureList.Contains(texName); }

    public UnityEngine.Texture2D GetTexture(string texName)
    {
        if (this.IsExist(texName) == false) { return null; }

        UnityEngine.Texture2D _retTex = AssetBundleManager.Get().GetObject(typeof(UnityEngine.Texture2D), texName, null) as UnityEngine.Texture2D;
        // A null result means the load is still running, so the name stays pending; `Remove` drops
        // one occurrence per successful fetch.
        if (_retTex != null) { this._requests.Remove(texName); }
        return _retTex;
    }

    public UnityEngine.Texture2D GetDummyTanzTex()
    {
        //  check setting
        if (this._dummyTanzTex == null)
        {
            // Loaded on the first call and reused afterwards; a failed load leaves the field null,
            // so the next call tries again.
            this._dummyTanzTex = UnityEngine.Resources.Load("2D/Texture/Common/cha_2d_tanz_Blank") as UnityEngine.Texture2D;
        }

        return this._dummyTanzTex;
    }

    public UnityEngine.Texture2D GetDummyIconTex()
    {
        //  check setting
        if (this._dummyIconTex == null)
        {
            this._dummyIconTex = UnityEngine.Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as UnityEngine.Texture2D;
        }

        return this._dummyIconTex;
    }

    public UnityEngine.Texture2D GetEmptyIconTex()
    {
        if (this._emptyIconTex == null)
        {
            this._emptyIconTex = UnityEngine.Resources.Load("2D/Texture/Card/cha_2d_icon_empty") as UnityEngine.Texture2D;
        }

        return this._emptyIconTex;
    }

    public void UnloadResouces(int maxCount, bool force)
    {
        // Pending bundle loads block the unload even when `force` is true.
        if (AssetBundleManager.Get().GetLoadRequestNum() > 0) { return; }

        //  check unloadable
        if (force == false && (this._textureList.Count <= maxCount || this._requests.Count > 0)) { return; }

        //  unload
        AssetBundleManager.Get().ReleaseAll(false);
        this._textureList.Clear();
        this._requests.Clear();
    }
}
