using UnityEngine;

/// <summary>
/// Scrolls one material's texture offset each physics step using a private time counter instead of
/// Time.time, so scrolling starts from zero when the component first runs.
/// </summary>
public class UVAnimation2 : MonoBehaviour
{
    public int targetId = 0;
    public float scrollSpeedU = -0.2f;
    public float scrollSpeedV = 0.03f;
    public string targetName = "_MainTex";

    private Material[] animatedMaterial;
    private Vector2 offset;
    private float _timeCount;

    public void Start()
    {
        animatedMaterial = GetComponent<Renderer>().materials;
    }

    public void FixedUpdate()
    {
        offset.x = (_timeCount * scrollSpeedU) % 1;
        offset.y = (_timeCount * scrollSpeedV) % 1;

        animatedMaterial[targetId].SetTextureOffset(targetName, offset);

        // Advanced after the write, so the first step sets the offset to the starting zero.
        _timeCount += Time.fixedDeltaTime;
    }
}
