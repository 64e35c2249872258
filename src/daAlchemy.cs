/*
 * Data types for weapon alchemy: a base gold table per rarity, timed events that can override it,
 * and special-event presentation data. AlchemyEventData.GetGold tries the event's own gold array
 * and falls back to DataManager.alchemy.GetBaseGold when that gives 0. Both lookups map rarity to
 * array index in reverse order, so index 0 holds the highest rarity. daAlchemy.IsAlchemyOpen gates
 * the feature on main-quest progress.
 */
using UnityEngine;

public class AlchemyData
{
    public int[] gold;        //ルビー   SSR     SR       R
}

public class AlchemySpecialEvent
{
    public bool border_quest_check;     //初回クエスト解放チェック
    public string img_name;             //画像名
    public string first_message;        //錬金メッセージ
    public string hit_message;          //レアUPメッセージ
    public string hit_voice;            //レアUP時ボイス
}

public class AlchemyEventData
{
    public enum EventType
    {
        Rarity = 0,
        WeaponType,
        Content,
        Gold,
        SpecialEvent,
    }

    public int start;
    public int end;
    public int event_type;
    public int[] gold;        //ルビー   SSR     SR       R
    public string text;
    public int event_id;
    public AlchemySpecialEvent collabo;

    //指定した星の出し金額を返す
    public int GetGold(int rarity)
    {
        int gold = 0;

        // The range test depends on the declared order of COMMON_RARITY; rarities outside it
        // return 0. A nonzero event amount wins, and 0 falls through to the base table.
        if(rarity >= (int)COMMON_RARITY.RARITY_SRARE && rarity <= (int)COMMON_RARITY.RARITY_FINESR)
        {
            gold = GetEventGold(rarity);
            if (gold == 0)
            {
                gold = DataManager.alchemy.GetBaseGold(rarity);
            }
        }

        return gold;
    }

    //閲覧可能なイベントかどうか
    public bool IsEvent()
    {
        // The window is half-open: a server time equal to end already counts as over.
        int cur = DataManager.getServerTime();
        if (start <= cur && cur < end)
        {
            return true;
        }

        return false;
    }

    //イベント指定。　**** ORで指定可能 ****
    public bool IsEvent(EventType eventType)
    {
        int cur = DataManager.getServerTime();
        if (start <= cur && cur < end)
        {
            // event_type is a bit mask indexed by EventType values. Example: event_type 17 sets
            // bits 0 and 4, so Rarity and SpecialEvent both test true while Gold does not.
            int check = event_type & (1 << (int)eventType);
            return (check > 0);
        }

        return false;
    }

    public string GetEventText()
    {
        return (text == null ? string.Empty : text);
    }

    public string GetEventEndDateText()
    {
        System.DateTime dt = DataManager.getDateTime(end);
        // Formats the end time as month/day and hour:minute followed by the "until" suffix.
        string textTime = dt.ToString("M/d HH:mm まで！");

        return textTime;
    }

	public int GetEventId(){
		return event_id;
	}

    private int GetEventGold(int rarity)
    {
        if (gold != null)
        {
            switch (rarity) {
            // Reverse mapping matching the array comment: index 3 for the lowest of the four
            // rarities, index 0 for the highest; a null array returns 0 so GetGold uses the base
            // table.
            case (int)COMMON_RARITY.RARITY_SRARE: return gold[3];
            case (int)COMMON_RARITY.RARITY_SSRARE: return gold[2];
            case (int)COMMON_RARITY.RARITY_SSSRARE: return gold[1];
            case (int)COMMON_RARITY.RARITY_FINESR: return gold[0];
            }
        }

        return 0;
    }
}

public class daAlchemy {
	public AlchemyData weapon_compose;
    public int UsableQuestId = 211115;  //錬金レア度変動が使用可能になるクエストID(前章五部変異2クエスト)

    public bool IsAlchemyOpen()
    {
        // With no next main quest, alchemy counts as open.
        QuestDigest quest = DataManager.quest.nextMainQuest;
        if (quest == null)
        {
            return true;
        }

        EpisodeDesc usableDesc = DataManager.episode.getEpisodeDesc(UsableQuestId);
        EpisodeDesc NextDesc = DataManager.episode.getEpisodeDesc(quest.quest_id);
        // If either episode lookup fails, the result is closed.
        if (usableDesc != null && NextDesc != null)
        {
            // Open only when the unlock quest comes strictly before the next main quest, by
            // episode index then step. Example: unlock at index 5 step 2 with next at index 5 step
            // 3 is open; if the next is index 5 step 2, it stays closed.
            if ((usableDesc.index < NextDesc.index) || (usableDesc.index == NextDesc.index && usableDesc.step < NextDesc.step))
            {
                return true;
            }
        }

        return false;
    }

    public int GetBaseGold(int rarity)
    {
        // Same reverse index mapping as AlchemyEventData.GetEventGold; a missing table or an
        // unlisted rarity gives 0.
        if (weapon_compose != null && weapon_compose.gold != null)
        {
            switch(rarity)
            {
                case (int)COMMON_RARITY.RARITY_SRARE: return weapon_compose.gold[3];
                case (int)COMMON_RARITY.RARITY_SSRARE: return weapon_compose.gold[2];
                case (int)COMMON_RARITY.RARITY_SSSRARE: return weapon_compose.gold[1];
                case (int)COMMON_RARITY.RARITY_FINESR: return weapon_compose.gold[0];
            }
        }

        return 0;
    }

	

}
