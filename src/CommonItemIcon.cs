/*
 * Shows an item's icon either as an atlas sprite or as a texture, chosen in Initialize from the
 * treasure kind and item id. Card-like kinds show the dummy texture first and store the name of a
 * character icon texture. Update then polls the given CardResourceManager each frame: it asks the
 * manager to load the icon when the manager does not have it, and swaps the texture in once it is
 * returned. Items with ids 5000 to 6999 take a texture from Resources, and other kinds use a
 * sprite from one of two atlases. Depth, color and pixel-perfect sizing are applied to the sprite
 * and the texture together.
 */
using UnityEngine;

public class CommonItemIcon : MonoBehaviour {
    public UISprite _spriteIcon = null;
    public UITexture _textureIcon = null;
    public UIAtlas _iconAtlas1 = null;
    public UIAtlas _iconAtlas2 = null;

    private CardResourceManager _texManager = null;
    private Texture2D _dummyIcon = null;

    /// <summary>
    /// Name of the texture still awaited from the manager. Null means nothing is pending, and
    /// Update clears it once the texture arrives.
    /// </summary>
    private string _charaTexName = null;

    void Start()
    {

    }

    void Update()
    {
        // Only the card-like branch of Initialize sets the name, and only when the manager is
        // non-null, so _texManager is set whenever this runs.
        if (_charaTexName != null)
        {
            Texture2D tex = _texManager.GetTexture(_charaTexName);

            if(tex != null)
            {
                _textureIcon.enabled = false;
                _textureIcon.mainTexture = tex;
                _textureIcon.enabled = true;

                _charaTexName = null;
            }else
            {
                // A miss with no texture held starts the load again; otherwise the poll waits for
                // the next frame.
                if(! _texManager.IsExist(_charaTexName))
                {
                    _texManager.LoadIconTexture(_charaTexName);
                }
            }
        }
    }

    public void Initialize(TreasureKind kind, int item_id , CardResourceManager texManager, Texture2D dummyIcon)
    {
        this._texManager = texManager;
        this._dummyIcon = dummyIcon;

        string iconPrefix = string.Empty;
        string iconSerial = string.Empty;

        ItemTreasureBox.GetIconName(kind, item_id, 0, out iconPrefix, out iconSerial);

        if (_texManager != null &&
        (kind == TreasureKind.card || kind == TreasureKind.chara_rf
         || kind == TreasureKind.weapon_ev || kind == TreasureKind.weapon_rf || kind == TreasureKind.chara_lb))
        {
            _spriteIcon.gameObject.SetActive(false);
            _textureIcon.gameObject.SetActive(true);
            _textureIcon.mainTexture = _dummyIcon;

            // アセットバンドル名と素材名が違っているため、ここで対処
            _charaTexName = string.Format("cha_2d_icon_{0:D5}", item_id);

            if (!_texManager.IsExist(_charaTexName))
            {
                _texManager.LoadIconTexture(_charaTexName);
            }
        }
        else if (kind == TreasureKind.item && 5000 <= item_id && item_id <= 6999)
        {
            // Reached for the item kind with ids from 5000 to 6999 inclusive. When no material
            // data matches, the texture keeps whatever it showed before.
            _spriteIcon.gameObject.SetActive(false);
            _textureIcon.gameObject.SetActive(true);

            // 秘伝書用処理
            //シルエットテクスチャ取り出し

            WeaponMaterialData data = DataManager.weaponRecipe.GetMaterialDataByItemID(item_id);

            if (data != null)
            {
                Texture2D tex = Resources.Load(data.GetFilePath()) as Texture2D;

                _textureIcon.mainTexture = tex;
            }
        }
        else
        {
            _spriteIcon.gameObject.SetActive(true);
            _textureIcon.gameObject.SetActive(false);

            // The second atlas wins when it has a sprite named by the prefix. Otherwise the first
            // atlas is used without checking that it holds the name.
            if (_iconAtlas2.GetSprite(iconPrefix) != null)
            {
                _spriteIcon.atlas = _iconAtlas2;
            }
            else
            {
                _spriteIcon.atlas = _iconAtlas1;
            }
                     
            _spriteIcon.spriteName = iconPrefix;
            MakePixelPerfect(_spriteIcon);
        }
    }

    public void MakePixelPerfect()
    {
        MakePixelPerfect(_spriteIcon);
        MakePixelPerfect(_textureIcon);
    }

    public void SetDepth( int depth )
    {
        _spriteIcon.depth = depth;
        _textureIcon.depth = depth;
    }

    /// <summary>
    /// Puts the old z back after NGUI's MakePixelPerfect may have moved the widget, so only x and y
    /// can change. For example, a widget at z -5 stays at -5.
    /// </summary>
    private void MakePixelPerfect(UISprite sprite)
    {
        Vector3 oldPosition = sprite.cachedGameObject.transform.localPosition;

        sprite.MakePixelPerfect();

        Vector3 newPosition = sprite.cachedGameObject.transform.localPosition;
        newPosition.z = oldPosition.z;
        sprite.cachedGameObject.transform.localPosition = newPosition;
    }

    private void MakePixelPerfect(UITexture texture)
    {
        Vector3 oldPosition = texture.cachedGameObject.transform.localPosition;

        texture.MakePixelPerfect();

        Vector3 newPosition = texture.cachedGameObject.transform.localPosition;
        newPosition.z = oldPosition.z;
        texture.cachedGameObject.transform.localPosition = newPosition;
    }

    public void SetColor(Color color)
    {
        _spriteIcon.color = color;
        _textureIcon.color = color;
    }
}
