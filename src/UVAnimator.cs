/*
 * Sets a fixed texture offset and scale on one of the renderer's materials every frame from the
 * public fields, so changes made in the inspector or from code apply on the next Update. The
 * material is looked up once, in Awake; call ResetMaterial again after the renderer, its materials
 * or targetId change.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
    /// <summary>target ?延?ý UVAnimator ?延????矱?慣?Index</summary>
    public int targetId = 0;
    /// <summary>target ?延?ý UVAnimator ?延????矱?慣NAME.</summary>
    public string targetName = "_MainTex";
    /// <summary>Scroll?延賡?燦?廻覧?刻 u</summary>
    public float offsetU = 0;
    /// <summary>Scroll?延賡?燦?廻覧?刻 v</summary>
    public float offsetV = 0;
    /// <summary>Scale Uv.</summary>
    public float scaleU = 1;
    /// <summary>Scale V.</summary>
    public float scaleV = 1;

    private Material _material;

    /// <summary>
    /// Logs and returns null when there is no renderer or when index is at or past the material
    /// count.
    /// </summary>
    private Material GetMaterial(int index)
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer == null)
        {
            DebugUtils.LogError("Renderer not found.");
            return null;
        }

        Material[] materials = renderer.materials;
        if (materials == null)
        {
            DebugUtils.LogError("Material not found.");
            return null;
        }

        if (materials.Length <= index)
        {
            DebugUtils.LogError("Material index " + index + " is out of range.");
            return null;
        }

        return materials[index];
    }

    /// <summary>
    /// Reset Material, When Renderer has changed.
    /// </summary>
    public void ResetMaterial()
    {
        _material = GetMaterial(targetId);
    }

    void Awake()
    {
        // ?舑兟?潔?????The call before awake may be amiss.
        ResetMaterial();
        // Applies the fields immediately so the first rendered frame already uses them.
        Update();
    }

    void Update()
    {
        // A failed lookup leaves _material null, so Update does nothing until ResetMaterial
        // succeeds.
        if (_material == null)
        {
            return;
        }

        Vector2 offset = new Vector2(offsetU, offsetV);
        Vector2 scale = new Vector2(scaleU, scaleV);
        _material.SetTextureOffset(targetName, offset);
        _material.SetTextureScale(targetName, scale);
    }
}
