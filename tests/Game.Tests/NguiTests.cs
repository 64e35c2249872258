/*
 * Steps the engine loop frame by frame to check two interface components: a sprite fader that
 * holds full alpha through a delay, then fades to zero and disables its sprite, and a colour
 * button whose disabling tweens its frame sprites to gray. The loop is reset both before and after
 * each test.
 */
using System;
using UnityEngine;
using Xunit;

public class NguiTests : IDisposable
{
	public NguiTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void SpriteFaderFadesOutAfterItsDelayAndHidesTheSprite()
	{
		GameObject go = new GameObject("fader", typeof(UISprite));
		NGUISpriteFader fader = go.AddComponent<NGUISpriteFader>();
		UISprite sprite = go.GetComponent<UISprite>();

		fader.FadeOut(0.5f, 0.2f);
		EngineLoop.Run(6);
		// Six frames in, the fader is still fading yet alpha has not moved, so its delay has not
		// yet run out.
		Assert.Equal(1f, sprite.alpha);
		Assert.True(fader.IsFading());

		Assert.True(EngineLoop.RunUntil(() => !fader.IsFading(), 30));
		Assert.Equal(0f, sprite.alpha);
		Assert.False(sprite.enabled);
	}

	[Fact]
	public void ColorButtonTweensItsFramesToTheDisabledColour()
	{
		GameObject go = new GameObject("button");
		CommonColorButton button = go.AddComponent<CommonColorButton>();
		button.tweenTarget = NGUITools.AddChild(go);
		button.tweenTarget.AddComponent<UISprite>();
		UISprite frame = NGUITools.AddChild(go).AddComponent<UISprite>();
		button._sprites = new[] { frame };

		button.SetEnable(false);
		Assert.False(button.isEnabled);
		// Two frames in, the frame lies between white and gray, so the colour is tweened, not set
		// at once.
		EngineLoop.Run(2);
		Assert.NotEqual(Color.white, frame.color);
		Assert.NotEqual(Color.gray, frame.color);

		EngineLoop.Run(5);
		Assert.Equal(Color.gray, frame.color);
		Assert.False(frame.GetComponent<TweenColor>().enabled);
	}
}
