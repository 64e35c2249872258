/*
 * Scrolls the texture offset of one of the renderer's materials each physics step, using Time.time
 * times each axis speed.
 */
using UnityEngine;

public class UVAnimation : MonoBehaviour
{
    public int targetId = 0;
    public float scrollSpeedU = -0.2f;
    public float scrollSpeedV = 0.03f;
    public string targetName = "_MainTex";

    private Material[] animatedMaterial;
    private Vector2 offset;

    private void Start()
    {
        animatedMaterial = GetComponent<Renderer>().materials;
    }

    private void FixedUpdate()
    {
        // C# % keeps the sign, so at 6 s the U speed -0.2 gives -1.2 % 1 = -0.2.
        offset.x = (Time.time * scrollSpeedU) % 1;
        offset.y = (Time.time * scrollSpeedV) % 1;

        animatedMaterial[targetId].SetTextureOffset(targetName, offset);
    }
}
