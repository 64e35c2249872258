/*
 * Checks that FadeObject blends its material color linearly: two 0.25 s frames of a 1 s fade from
 * white to red leave the color halfway, and the fade is not yet done.
 */
using UnityEngine;
using Xunit;

public class EngineMediaTests
{
    [Fact]
    public void FadeObjectBlendsItsMaterialsHalfwayAtHalfTime()
    {
        EngineLoop.Reset();
        var go = new GameObject("fade");
        go.AddComponent<BoxCollider>();
        var renderer = go.AddComponent<MeshRenderer>();
        renderer.material = new Material((Shader)null);
        var fade = go.AddComponent<FadeObject>();

        fade.FadeStart(1f, Color.white, Color.red, false);
        EngineLoop.Run(2, 0.25f);

        Assert.Equal(new Color(1f, 0.5f, 0.5f, 1f), renderer.material.color);
        Assert.False(fade.isDone());
    }
}
