/*
 * Checks that MiniJSON parses server text, and how data classes read the result: number strings
 * become numbers and missing keys take defaults. Further tests cover the card and map texture
 * managers, which share textures with AssetBundleManager, and the text helpers used for display
 * and for names sent to the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void JsonReplyFillsTotalWarTargets()
    {
        // "level" arrives as the string "12", and eneset_text holds escaped quotes.
        var reply = Json.Deserialize("{\"res\":0,\"target\":[[{\"target_id\":7,\"level\":\"12\",\"eneset_text\":\"a \\\"b\\\"\",\"isRare\":true}],"
            + "[{\"target_id\":8,\"bg\":3},{\"target_id\":9}]]}") as Dictionary<string, object>;
        Assert.Equal(0, (int)reply["res"]);

        var data = new TotalWarTargetData();
        data.setData(reply["target"] as List<object>);

        TotalWarTargetInfo first = data.targetInfo[0][0];
        Assert.Equal(7, first.target_id);
        Assert.Equal(12, first.level);
        Assert.Equal("a \"b\"", first.eneset_text);
        Assert.False(first.isRare);
        Assert.Equal(2, data.targetInfo[1].Length);
        Assert.Equal(3, data.targetInfo[1][0].bg);
        // The third target has no "difficulty" key and reads as 1.
        Assert.Equal(1, data.targetInfo[1][1].difficulty);
    }

    [Fact]
    public void AreaMapFileFillsNestedLandmarksAndPaths()
    {
        var map = new AreaMapInfo();
        // sizey is fractional, and "dist" is the string "7.5". Both must come back as floats.
        map.CreateAreaInfo(3, "{\"AreaMapInfo\":[{\"id\":3,\"maptex\":\"map_03\",\"sizex\":1024,\"sizey\":512.5,"
            + "\"landmarks\":[{\"placeid\":31,\"xpos\":-10,\"ypos\":20.25}],\"path\":[{\"fromid\":31,\"toid\":32,\"dist\":\"7.5\",\"rot\":90}]}]}");

        Assert.Equal("map_03", map.GetMapTextureName());
        Assert.Equal(new Vector3(1024f, 512.5f, 1f), map.GetMapSize());
        float dist, rot;
        // GetPathInfo returns the position of landmark 31, where the path starts, with z set to 0.
        Assert.Equal(new Vector3(-10f, 20.25f, 0f), map.GetPathInfo(31, 32, out dist, out rot));
        Assert.Equal(7.5f, dist);
        Assert.Equal(90f, rot);
    }

    [Fact]
    public void JsonRejectsBrokenTextAndKeepsLargeNumbers()
    {
        Assert.Null(Json.Deserialize("{\"res\":0"));
        // Unfinished text and text with trailing characters both give null rather than a partial
        // result.
        Assert.Null(Json.Deserialize("{\"res\":0} x"));
        var big = Json.Deserialize("[3000000000,1.5,-2]") as List<object>;
        // 3000000000 is too large for an int, so it comes back as a long. 1.5 comes back as a
        // float and -2 as an int.
        Assert.Equal(new object[] { 3000000000L, 1.5f, -2 }, big.ToArray());
    }

    [Fact]
    public void CardTexturesComeFromTheBundleManagerUntilUnloaded()
    {
        var manager = new GameObject("cards").AddComponent<CardResourceManager>();
        manager.LoadIconTexture("cha_2d_icon_00042");
        Texture2D icon = manager.GetTexture("cha_2d_icon_00042");
        Assert.NotNull(icon);
        // The manager holds the same texture object that the bundle manager gives out under
        // "Bundle/Card_Icon".
        Assert.Same(icon, AssetBundleManager.Get().GetObject(typeof(Texture2D), "cha_2d_icon_00042", "Bundle/Card_Icon"));

        manager.UnloadResouces(0, true);
        Assert.Null(manager.GetTexture("cha_2d_icon_00042"));
        // UnloadResouces clears the texture from both the manager and the bundle manager.
        Assert.Null(AssetBundleManager.Get().GetObject(typeof(Texture2D), "cha_2d_icon_00042"));
    }

    [Fact]
    public void MapIconsNotAskedForAgainAreReleased()
    {
        var manager = new GameObject("map").AddComponent<MapTextureManager>();
        // Icon id 7 is found as "cha_2d_icon_00007" and the casino id as "QI_casino01".
        manager.CreateIconTextures(new List<int> { 7, MapTextureManager._iconIdCasino }, null);
        Assert.NotNull(manager.GetIconTexture("cha_2d_icon_00007"));
        Assert.NotNull(manager.GetIconTexture("QI_casino01"));

        // Each call keeps only the icons it names, so id 7 is released. The second list names
        // textures directly.
        manager.CreateIconTextures(new List<int> { MapTextureManager._iconIdCasino }, new List<string> { "QI_000123" });
        Assert.Null(manager.GetIconTexture("cha_2d_icon_00007"));
        Assert.NotNull(manager.GetIconTexture("QI_casino01"));
        Assert.NotNull(manager.GetIconTexture("QI_000123"));
    }

    [Fact]
    public void LineStartPunctuationMovesUpALine()
    {
        // A 。 that starts a line moves to the end of the line before it.
        Assert.Equal("攻撃力が上がる。\n効果", StringExtensions.ReProcessText("攻撃力が上がる\n。効果"));
        Assert.Equal("あいう", StringExtensions.ReProcessText("あいう"));
    }

    [Fact]
    public void NamesGoToTheServerFullWidth()
    {
        // Half-width kana with their voicing marks become single full-width kana. Letters, digits
        // and the space become full-width as well.
        Assert.Equal("ガイド　Ａ１パ", "ｶﾞｲﾄﾞ A1ﾊﾟ".ToZenkaku());
    }

    [Fact]
    public void MissingSubjugationMasterIsLogged()
    {
        TextWriter before = Console.Error;
        var log = new StringWriter();
        // Console.Error is redirected into a buffer so the logged message can be checked, and the
        // finally block puts it back.
        Console.SetError(log);
        try
        {
            Assert.Null(new ConquestExpenditionData().findStageData(0));
        }
        finally
        {
            Console.SetError(before);
        }
        Assert.Contains("subjugation master == null", log.ToString());
    }
}
