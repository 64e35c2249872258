using System;
using UnityEngine;
using Xunit;

public class ScreensTests : IDisposable
{
	public ScreensTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	static GameObject FromPrefab(string path)
	{
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path) as GameObject);
	}

	[Fact]
	public void FooterMenuEventPopShowsItsTextAndKeepsItWhenShownWithoutOne()
	{
		FooterMenuItem item = FromPrefab("2D/Prefab/Map/FooterMenuItem").GetComponent<FooterMenuItem>();
		item._eventPop.gameObject.SetActive(false);

		item.SetEventPopActive(true, "イベント");
		Assert.True(item.IsEventPop());
		Assert.Equal("イベント", item._eventPop._txtPop.text);

		item.SetEventPopActive(true);
		Assert.Equal("イベント", item._eventPop._txtPop.text);
		item.SetEventPopActive(false);
		Assert.False(item.IsEventPop());
	}
}
