using System.Collections.Generic;
using MiniJSON;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void JsonReplyFillsTotalWarTargets()
    {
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
        Assert.Equal(1, data.targetInfo[1][1].difficulty);
    }

    [Fact]
    public void JsonRejectsBrokenTextAndKeepsLargeNumbers()
    {
        Assert.Null(Json.Deserialize("{\"res\":0"));
        Assert.Null(Json.Deserialize("{\"res\":0} x"));
        var big = Json.Deserialize("[3000000000,1.5,-2]") as List<object>;
        Assert.Equal(new object[] { 3000000000L, 1.5f, -2 }, big.ToArray());
    }
}
