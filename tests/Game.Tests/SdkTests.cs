/*
 * Tests the native SDK layer: a binary file written and read back through NativePlugin, a response
 * checksum that leaves out the res field, and NoahHandler keeping or clearing the static offer id
 * according to a commit's result code.
 */
using System.IO;
using NoahUnity;
using UnityEngine;
using Xunit;

public class SdkTests
{
	[Fact]
	public void NativePluginWritesAndReadsAFileBack()
	{
		string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		byte[] data = { 1, 2, 3, 250 };
		NativePlugin.WriteBinary(path, data);
		Assert.Equal(data, NativePlugin.ReadBinary(path));
		File.Delete(path);
	}

	[Fact]
	public void ResponseChecksumLeavesOutTheResField()
	{
		string hash = NativePlugin.GetHashRace("{\"a\":1}");
		// The hash covers only {"a":1}, so this passes despite the added res field, while a
		// changed value fails.
		Assert.True(NativePlugin.CheckHashM(hash, "{\"a\":1,\"res\":-3}"));
		Assert.False(NativePlugin.CheckHashM(hash, "{\"a\":2,\"res\":-3}"));
	}

	[Fact]
	public void NoahCommitKeepsTheOfferIdOfASuccessAndDropsItOnClose()
	{
		NoahHandler handler = new GameObject("NoahHandler").AddComponent<NoahHandler>();
		handler.Start();
		handler.OnCommit("{\"result\":" + (int)Noah.ResultState.K_ERR_NOAH_SUCCESS + ",\"action_id\":\"offer1\"}");
		Assert.Equal("offer1", NoahHandler.offerActionID);
		handler.OnCommit("{\"result\":" + (int)Noah.ResultState.K_ERR_NOAH_CLOSE + ",\"action_id\":\"offer1\"}");
		Assert.Equal(string.Empty, NoahHandler.offerActionID);
		// Clears the engine state, including the handler's GameObject created here, before other
		// tests run.
		EngineLoop.Reset();
	}
}
