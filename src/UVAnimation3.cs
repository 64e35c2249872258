using UnityEngine;

/// <summary>
/// Scrolls one material's texture offset each physics step from a starting offset. It holds still
/// for delayTime seconds, then advances for playTime seconds, and a playTime of 0 means no limit.
/// </summary>
public class UVAnimation3 : MonoBehaviour
{
    public int targetId = 0;
    public float offsetU = 0;
    public float offsetV = 0;
    public float scrollSpeedU = 0;
    public float scrollSpeedV = 0;

    public string targetName = "_MainTex";

    public float delayTime = 0;
    public float playTime = 0;

    private Material[] animatedMaterial;
    private Vector2 offset;
    private float _sumCount = 0;
    private float _timeCount;

    public void Start()
    {
        animatedMaterial = GetComponent<Renderer>().materials;
    }

    public void FixedUpdate()
    {
        offset.x = ((_timeCount * scrollSpeedU) + offsetU) % 1;
        offset.y = ((_timeCount * scrollSpeedV) + offsetV) % 1;

        animatedMaterial[targetId].SetTextureOffset(targetName, offset);

        _sumCount += Time.fixedDeltaTime;

        if (_sumCount > delayTime)
        {
            // The check comes before adding, so the counter can pass playTime by one step.
            if (_timeCount < playTime || playTime == 0)
            {
                _timeCount += Time.fixedDeltaTime;
            }
        }
    }
}
