/*
 * Loads story text entries from parsed JSON and returns the text for a section and chapter pair.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using MiniJSON;

public class StoryData {
    public int section = 0;
    public int chapter = 0;
    public string text = null;
}

public class daStory
{
    public StoryData[] storyList;

	public void clear()
	{
        storyList = null;
	}

    public void ToObject(object data)
    {
        var dic = data as Dictionary<string, object>;

        // Reads the "story" entry of the parsed dictionary. A null result leaves the existing
        // storyList unchanged.
        var story = Json.ToObjectArray2<StoryData>(dic["story"]);
        if (story == null)
            return;

        storyList = story;
    }

    public string GetText(int section, int chapter)
    {
        // Scans every entry and returns the first match. It returns an empty string when nothing
        // matches, and needs storyList to be set.
        for (int i = 0; i < storyList.Length; ++i)
        {
            if (storyList[i].section == section
                && storyList[i].chapter == chapter)
            {
                return storyList[i].text;
            }
        }

        return String.Empty;
    }
}
