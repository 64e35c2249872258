using System.Collections.Generic;
using MiniJSON;
using Xunit;

public class DataPartyTests
{
    [Fact]
    public void TipsManagerIsFilledFromServerReply()
    {
        var reply = (Dictionary<string, object>)Json.Deserialize(
            "{\"tips\":[{\"index\":3,\"raid\":true,\"disp_block\":[1,2],\"text\":\"t\"},null]}");
        var tips = new daTips();
        tips.FromObject(reply["tips"]);

        Assert.Equal(2, tips.tipsList.Length);
        Assert.Equal(3, tips.tipsList[0].index);
        Assert.True(tips.tipsList[0].raid);
        Assert.False(tips.tipsList[0].cover);
        Assert.Equal(new[] { 1, 2 }, tips.tipsList[0].disp_block);
        Assert.Equal("t", tips.tipsList[0].text);
        // A non-object entry still gets a blank tip.
        Assert.Equal(0, tips.tipsList[1].index);
        Assert.Null(tips.tipsList[1].text);
    }
}
