/*
 * Checks that server-shaped JSON fills the game's data classes, and that PartyManager filters,
 * sorts and edits parties over a small card set. SetUpCards refills the static DataManager with
 * three character masters and four user cards, so every test that needs cards calls it first. Slot
 * and Put act as the party list does: a slot item tagged with its position becomes the change
 * target, then ChangeTypeParty puts the given card into that slot.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using Xunit;

public class DataPartyTests
{
    [Fact]
    public void TipsManagerIsFilledFromServerReply()
    {
        // The list holds one full tip object and one null entry.
        var reply = (Dictionary<string, object>)Json.Deserialize(
            "{\"tips\":[{\"index\":3,\"raid\":true,\"disp_block\":[1,2],\"text\":\"t\"},null]}");
        var tips = new daTips();
        tips.FromObject(reply["tips"]);

        // The null entry still counts toward the length, so the array matches the reply's list one
        // for one.
        Assert.Equal(2, tips.tipsList.Length);
        Assert.Equal(3, tips.tipsList[0].index);
        Assert.True(tips.tipsList[0].raid);
        // "cover" is absent from the reply and stays false.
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
        SetUpCards();
        // Cards 1 and 4 use cid 101 (jobtype 2, rarity 3), card 2 uses 102 (jobtype 2, rarity 5)
        // and card 3 uses 103 (jobtype 0). The Job_Wizard filter keeps cards 1, 2 and 4, which
        // gives the order below.
        List<PartyManager.MemberData> list = new PartyManager(false).GetAllCards(
            PartyManager.SortType.Rarity_High, PartyManager.FilterCategoryType.Filter_Normal,
            new List<int> { (int)PartyManager.FilterType.Job_Wizard }, null);

        // Wizards only, rarity 5 first, equal rarity newest (highest index) first.
        Assert.Equal(new long[] { 2, 4, 1 }, list.ConvertAll(m => m._cardInfo.idx));
    }

    [Fact]
    public void PartyEditSwapsAMemberWithinThePartyAndRemovalPacksTheSlots()
    {
        SetUpCards();
        var manager = new PartyManager(false);
        Put(manager, 0, 1);
        Put(manager, 1, 2);
        // The main party has four slots, and -1 marks an empty one.
        Assert.Equal(new long[] { 1, 2, -1, -1 }, manager.GetMainMemberArray(0));

        // Card 2 is already in slot 1: putting it in slot 0 swaps the two members.
        Put(manager, 0, 2);
        Assert.Equal(new long[] { 2, 1, -1, -1 }, manager.GetMainMemberArray(0));

        // Slot 0 must be the change target before RemoveFromParty(0) acts on it.
        manager.SetChangeTarget(Slot(0));
        Assert.True(manager.RemoveFromParty(0));
        Assert.Equal(new long[] { 1, -1, -1, -1 }, manager.GetMainMemberArray(0));
        // All of the edits above count as a change of formation.
        Assert.True(manager.IsFormationChanged());
    }

    [Fact]
    public void ConquestDeckFromServerReplyFillsTheConquestParties()
    {
        SetUpCards();
        var deck = new ConquestPartyDeck();
        Json.ToObject(deck, Json.Deserialize(
            "{\"nowFormIdx\":1,\"mainForm1\":[2,1,-1,-1],\"subForm1\":[-1,-1]," +
            "\"supportersMain1\":[-1,-1,-1,-1],\"supportersSub1\":[-1,-1]}"));
        // update(true) copies the deck into DataManager.conquest, which the asserts then read.
        deck.update(true);

        Assert.Equal(1, DataManager.conquest.CurrentPartyIdx());
        // GetParty returns only the filled members of mainForm1, without the -1 slots.
        Assert.Equal(new long[] { 2, 1 }, DataManager.conquest.GetParty(1));
        // Party 0 is absent from the reply, so it is not enabled.
        Assert.False(DataManager.conquest.GetPartyForm(0).isEnable);
    }

    static void SetUpCards()
    {
        DataManager.CreateInstance();
        var master = new daCharacter_J();
        Json.ToObject(master, Json.Deserialize(
            "{\"charainfo\":[{\"cid\":101,\"jobtype\":2,\"rarity\":3,\"skillid\":[1]}," +
            "{\"cid\":102,\"jobtype\":2,\"rarity\":5,\"skillid\":[1]}," +
            "{\"cid\":103,\"jobtype\":0,\"rarity\":5,\"skillid\":[1]}]}"));
        // The masters go into DataManager.chara and are then sorted, and the cards below are
        // looked up by their cid there.
        master.ToObject(DataManager.chara);
        DataManager.chara.SortList();
        DataManager.user.player = new PlayerInfo();
        // Cards 1 and 4 share a cid, so they tie on rarity, and the sort tests have to break the
        // tie between them.
        DataManager.user.player.card = new[] { Card(1, 101), Card(2, 102), Card(3, 103), Card(4, 101) };
    }

    // A party slot as the party list shows it: an empty main slot tagged with its position.
    static CardListItem Slot(int pos)
    {
        var item = NGUITools.AddChild(null, Resources.Load("2D/Prefab/Party/CardListItem") as GameObject).GetComponent<CardListItem>();
        // A MemberData with no card, marked as a Party slot at index -1, stands for an empty slot.
        item.Initialize(null, null, new PartyManager.MemberData(null, PartyManager.CharacterType.Party, -1), true);
        item.SetPartyTag(PartyManager.CharacterType.Party, pos, false);
        return item;
    }

    static void Put(PartyManager manager, int pos, long cardIdx)
    {
        // ChangeTypeParty has no slot argument, so the change target set here decides where the
        // card goes.
        manager.SetChangeTarget(Slot(pos));
        manager.ChangeTypeParty(0, new PartyManager.MemberData(DataManager.user.player.GetCardInfoByIndex(cardIdx), PartyManager.CharacterType.None, -1));
    }

    static CardInfo Card(long idx, int cid)
    {
        // The constructor takes only the cid. idx is the user's own card number, the value the
        // asserts compare.
        var card = new CardInfo(cid, CardType.Chara);
        card.idx = idx;
        return card;
    }
}
