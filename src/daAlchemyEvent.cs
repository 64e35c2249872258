/*
 * Holds the weapon alchemy event schedule, finds the event active at server time, and derives what
 * the alchemy screen shows from it: character image, asset bundle path, messages, voice and
 * anomaly availability. Each getter repeats the lookup, and most act only when the event's mask
 * has the SpecialEvent bit; otherwise they fall back to fixed defaults. The img_name field packs a
 * bundle path and an image name separated by ':', and GetImageName and GetAlchemyBundlePath each
 * read their own part of it.
 */
using UnityEngine;

public class daAlchemyEvent {
    public void ClearMaster()
    {
        // Clears the event array held by DataManager.alchemyEvent, and this instance's flag.
        DataManager.alchemyEvent.weapon_compose_event = null;
        isEventWeapon = false;
    }

    public AlchemyEventData[] weapon_compose_event;
    public bool isEventWeapon;

    public AlchemyEventData GetNowAlchemyEventData()
    {
        if (weapon_compose_event != null)
        {
            foreach (var eventData in weapon_compose_event)
            {
                // Returns the first entry whose half-open window holds the current server time, so
                // if windows overlap, the array order decides which one applies.
                if (eventData.start <= DataManager.getServerTime() && DataManager.getServerTime() < eventData.end)
                {
                    return eventData;
                }
            }
        }

        return null;
    }

    //歪み武器の出現(装備ガチャへの出現)
    public bool IsAnomalyOpen()
    {
        AlchemyEventData nowData = GetNowAlchemyEventData();
        // Needs both the SpecialEvent bit and border_quest_check on its special-event data.
        if (nowData != null && nowData.IsEvent(AlchemyEventData.EventType.SpecialEvent))
        {
            AlchemySpecialEvent nowEvent = nowData.collabo;
            if (nowEvent != null && nowEvent.border_quest_check)
            {
                return true;
            }
        }

        return false;
    }

    //レアアップメッセージを表示するかどうか
    public bool IsEventCharaComment()
    {
        AlchemyEventData nowData = GetNowAlchemyEventData();
        if (nowData != null && nowData.IsEvent(AlchemyEventData.EventType.SpecialEvent))
        {
            // The contents getter falls back to a fixed non-empty text, so an empty first_message
            // still yields true here.
            string strText = GetEventCharaCommentContents();
            if (!string.IsNullOrEmpty(strText))
            {
                return true;
            }
        }

        return false;
    }

	public int GetEventCharaCommentNo() {
		AlchemyEventData nowData = GetNowAlchemyEventData();
		if (nowData != null) {
			// Returns the id of the current event whatever its type bits are, and 0 when no event
			// is active.
			return nowData.event_id;
		}
		return 0;
	}

	// レアアップメッセージ(武器錬金時登場キャラメッセージ)
	public string GetEventCharaCommentContents()
    {
        string strText = "武器錬金イベント実施中！";

        AlchemyEventData nowData = GetNowAlchemyEventData();
        if (nowData != null && nowData.IsEvent(AlchemyEventData.EventType.SpecialEvent))
        {
            AlchemySpecialEvent nowEvent = nowData.collabo;
            if (nowEvent != null && nowEvent.first_message != string.Empty)
            {
                // Turns the two-character sequence backslash-n in the data into real line breaks.
                strText = nowEvent.first_message.Replace("\\n", "\n");
            }
        }

        return strText;
    }

    // 武器錬金時登場キャラ
    public string GetEventCharaCommentTextureName()
    {
        string strName = "cha_2d_whole_13001";          // デフォルトキャラ

        string strImgName = GetImageName();
        // Uses the part of img_name after the last ':' when a special event supplies one;
        // otherwise the default texture.
        if (strImgName != null)
        {
            strName = strImgName;
        }

        return strName;
    }

    public bool IsEventChara()
    {
        AlchemyEventData nowData = GetNowAlchemyEventData();
        if (nowData != null && nowData.IsEvent(AlchemyEventData.EventType.SpecialEvent))
        {
            AlchemySpecialEvent nowEvent = nowData.collabo;
            if (nowEvent != null)
            {
                // Tests the raw img_name, not the part that GetImageName splits out.
                string strImgName = nowEvent.img_name;
                if (!string.IsNullOrEmpty(strImgName))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public string GetEventCharaTextureName()
    {
        string strName = "cha_2d_whole_13001";          // デフォルトキャラ

        string strImgName = GetImageName();
        if (strImgName != null)
        {
            strName = strImgName;
        }

        return strName;
    }

    // レアアップ時登場キャラ
    public string GetEventRareTextureName()
    {
        string strName = "cha_2d_whole_13001";          // デフォルトキャラ

        string strImgName = GetImageName();
        if (strImgName != null)
        {
            strName = strImgName;
        }

        return strName;
    }

    // レアアップメッセージ
    public string GetEventRareCommentContents()
    {
        string strText = "こ、これはっ！";

        AlchemyEventData nowData = GetNowAlchemyEventData();
        if (nowData != null && nowData.IsEvent(AlchemyEventData.EventType.SpecialEvent))
        {
            AlchemySpecialEvent nowEvent = nowData.collabo;
            if (nowEvent != null && nowEvent.hit_message != string.Empty)
            {
                strText = nowEvent.hit_message.Replace("\\n", "\n");
            }
        }

        return strText;
    }

    // レアアップボイスのボイス再生
    public string GetEventRareVoiceName()
    {
        string strName = null;

        AlchemyEventData nowData = GetNowAlchemyEventData();
        if (nowData != null && nowData.IsEvent(AlchemyEventData.EventType.SpecialEvent))
        {
            AlchemySpecialEvent nowEvent = nowData.collabo;
            if (nowEvent != null)
            {
                // May return null, either with no special event or when hit_voice is unset.
                strName = nowEvent.hit_voice;
            }
        }

        return strName;
    }

    public bool IsEventRare()
    {
        // This class only ever clears the flag, in ClearMaster; it is a public field.
        return isEventWeapon;
    }

    // 装備錬金ガチャのキャライメージ画像名取得
    private string GetImageName()
    {
        string strName = null;

        AlchemyEventData nowData = GetNowAlchemyEventData();
        if (nowData != null && nowData.IsEvent(AlchemyEventData.EventType.SpecialEvent))
        {
            AlchemySpecialEvent nowEvent = nowData.collabo;
            if (nowEvent != null && !string.IsNullOrEmpty(nowEvent.img_name))
            {
                char[] separator = { ':' };
                string[] strNames = nowEvent.img_name.Split(separator);
                if (strNames.Length > 0)
                {
                    // Takes the last ':' segment, so "A:B" gives "B" and a name without ':' is
                    // used whole.
                    strName = strNames[strNames.Length - 1];
                }
            }
        }

        return strName;
    }

    public string GetAlchemyBundlePath(bool isLong)
    {
        // Default bundle path, with the longer form prefixed by "Bundle/".
        string strBundlePath = (isLong) ? "Bundle/Blacksmith" : "Blacksmith";

        // 錬金バンドルのパス取得
        AlchemyEventData nowData = GetNowAlchemyEventData();
        if (nowData != null && nowData.IsEvent(AlchemyEventData.EventType.SpecialEvent))
        {
            AlchemySpecialEvent nowEvent = nowData.collabo;
            if (nowEvent != null && !string.IsNullOrEmpty(nowEvent.img_name))
            {
                char[] separator = { ':' };
                string[] strNames = nowEvent.img_name.Split(separator);
                // A bundle path is taken from img_name only when it has at least one ':'.
                if (strNames.Length > 1)
                {
                    strBundlePath = string.Empty;
                    for (int i = 0; i < strNames.Length - 1; i++)
                    {
                        // Joins every segment but the last with no separator: "A:B" gives "A", and
                        // "A:B:C" gives "AB".
                        strBundlePath += strNames[i];
                    }
                }
            }
        }

        return strBundlePath;
    }
}
