/*
 * Loads textures from local file paths one at a time and keeps them for lookup by name or index.
 * LoadTexture records a path's file name without its extension and queues the path. Each frame,
 * Update starts one LoadLocal coroutine, which reads the file through WWW and appends the decoded
 * texture to a separate list. The index returned by LoadTexture counts recorded names, while
 * GetTexture(int) and GetIndex count textures in the order their loads finished. UnloadAll clears
 * all three collections, and OnDestroy calls it before dropping them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TextureManager : MonoBehaviour
{
    /// <summary>
    /// Paths waiting to be started; Update takes one per frame.
    /// </summary>
    private Queue<string> _loadWait;
    /// <summary>
    /// Textures in the order their loads completed; a failed load adds nothing here.
    /// </summary>
    private List<Texture2D> _textureList;
    /// <summary>
    /// Names without extensions for every path given to LoadTexture since the last UnloadAll; used
    /// to catch repeats.
    /// </summary>
    private List<string> _loadingList;

    // Use this for initialization
    void Awake()
    {
        _loadWait = new Queue<string>();
        _textureList = new List<Texture2D>();
        _loadingList = new List<string>();
    }

    void Update()
    {
        if (_loadWait.Count > 0)
        {
            string path = _loadWait.Dequeue();
            // Starting the coroutine by method name passes path as LoadLocal's single argument.
            StartCoroutine("LoadLocal", path);
        }
    }

    void OnDestroy()
    {
        UnloadAll();
        _loadWait = null;
        _loadingList = null;
        _textureList = null;
    }

    public int LoadTexture(string path)
    {
        // Strips folders and extension, so "a/b/icon.png" gives "icon"; a name without a dot makes
        // LastIndexOf return -1 and the second Substring throw.
        string checkPath = path.Substring(path.LastIndexOf('/') + 1);
        checkPath = checkPath.Substring(0, checkPath.LastIndexOf('.'));

        if (_loadingList.Contains(checkPath))
        {
            // A repeated name returns its earlier position and is not queued again.
            int numbering = _loadingList.IndexOf(checkPath);
            return numbering;
        }
        _loadWait.Enqueue(path);
        _loadingList.Add(checkPath);

        return _loadingList.Count - 1;
    }

    public Texture2D GetTexture(string name)
    {
        foreach (Texture2D item in _textureList)
        {
            if (item.name == name)
            {
                return item;
            }
        }
        return null;
    }

    public Texture2D GetTexture(int index)
    {
        if ((index < 0) || (index >= _textureList.Count))
        {
            return null;
        }
        Texture2D texture = _textureList[index];
        return texture;
    }

    public int GetIndex(string texName)
    {
        int count = 0;
        foreach (Texture2D item in _textureList)
        {
            if (item.name == texName)
            {
                return count;
            }
            count++;
        }
        return -1;
    }

    public bool IsExist(string texName)
    {
        // Checks recorded names, so this is true while a load is pending and stays true if the
        // load failed.
        return _loadingList.Contains(texName);
    }

    public void UnloadAll()
    {
        if (_loadWait != null)
        {
            _loadWait.Clear();
        }
        if (_loadingList != null)
        {
            _loadingList.Clear();
        }
        if (_textureList != null)
        {
            _textureList.Clear();
        }
    }

    IEnumerator LoadLocal(string path)
    {
        string url = "file://" + path;
        WWW wwwLoader = new WWW(url);
        yield return wwwLoader;

        // Bundle files load the texture asset named after the file, .png and .jpg bytes are
        // decoded directly, and other names add nothing.
        if (!wwwLoader.hasError() && wwwLoader.isDone)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (name.Contains(AssetBundleManager.BundleExt))
            {
                AssetBundle bundle = wwwLoader.assetBundle;
                if (bundle == null)
                {
                    DebugUtils.Assert(bundle != null, "AssetBundle == null ( " + name + ")\n");
                    wwwLoader.Dispose();
                    yield break;
                }

                string texName = name.Substring(0, name.LastIndexOf('.'));
                AssetBundleRequest req = bundle.LoadAssetAsync(texName, typeof(Texture2D));
                yield return req;

                Texture2D data = req.asset as Texture2D;
                if (data != null)
                {
                    data.name = texName;
                    _textureList.Add(data);
                }

                // Unload(false) frees the bundle but keeps the texture already loaded from it.
                bundle.Unload(false);
            }
            else if (name.Contains(".png") || name.Contains(".jpg"))
            {
                byte[] binData = wwwLoader.bytes;
                // LoadImage replaces the 1x1 size with the decoded image's size.
                Texture2D data = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                data.LoadImage(binData);

                string texName = name.Substring(0, name.LastIndexOf('.'));
                data.name = texName;
                _textureList.Add(data);
            }
        }
        else
        {
            DebugUtils.Assert(false, wwwLoader.error);
        }

        wwwLoader.Dispose();
        wwwLoader = null;
    }
}
