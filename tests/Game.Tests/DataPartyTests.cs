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

    [Fact]
    public void PartyManagerFiltersCardsByJobAndSortsThemByRarity()
    {
        DataManager.CreateInstance();
        var master = new daCharacter_J();
        Json.ToObject(master, Json.Deserialize(
            "{\"charainfo\":[{\"cid\":101,\"jobtype\":2,\"rarity\":3,\"skillid\":[1]}," +
            "{\"cid\":102,\"jobtype\":2,\"rarity\":5,\"skillid\":[1]}," +
            "{\"cid\":103,\"jobtype\":0,\"rarity\":5,\"skillid\":[1]}]}"));
        master.ToObject(DataManager.chara);
        DataManager.chara.SortList();
        DataManager.user.player = new PlayerInfo();
        DataManager.user.player.card = new[] { Card(1, 101), Card(2, 102), Card(3, 103), Card(4, 101) };

        List<PartyManager.MemberData> list = new PartyManager(false).GetAllCards(
            PartyManager.SortType.Rarity_High, PartyManager.FilterCategoryType.Filter_Normal,
            new List<int> { (int)PartyManager.FilterType.Job_Wizard }, null);

        // Wizards only, rarity 5 first, equal rarity newest (highest index) first.
        Assert.Equal(new long[] { 2, 4, 1 }, list.ConvertAll(m => m._cardInfo.idx));
    }

    static CardInfo Card(long idx, int cid)
    {
        var card = new CardInfo(cid, CardType.Chara);
        card.idx = idx;
        return card;
    }
}
