using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// Records that the server sends, taken in and shown by the map's screens: the user's party in a
// quest's party check.
public class RecordsTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	static object Get(object target, string field)
	{
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	static string MapState(string field)
	{
		return StartTests.Field<SeqMap>(field).ToString();
	}

	// Closes what the login's notice chain puts up, as a person taps them away (the news page's
	// close, the dialogs' OK, the info panels' buttons), until the chain is done or `until` holds.
	static void TapThroughNotices(Func<bool> until)
	{
		for (int i = 0; i < 30 && !until() && MapState("_notifyMode") != "None"; i++)
		{
			PanelWebDialog web = Object.FindObjectOfType<PanelWebDialog>();
			if (web != null && web.gameObject.activeInHierarchy)
			{
				web.SendMessage("OnClose", web._closeButton.gameObject);
			}
			PanelCommonDialog dialog = (PanelCommonDialog)StartTests.Field<SeqMap>("_commonDialog");
			if (dialog != null)
			{
				dialog.OK();
			}
			foreach (PanelUzuOpenInfo uzu in Object.FindObjectsOfType<PanelUzuOpenInfo>())
			{
				uzu.SendMessage("OnTapOK");
			}
			foreach (PanelTeacherOpenInfo teacher in Object.FindObjectsOfType<PanelTeacherOpenInfo>())
			{
				teacher.SendMessage("OnTapCancel");
			}
			StartTests.RunFrames(60, until);
		}
	}

	// Boots to the map, taps the login's notices away and opens town `town` of area 1 as the
	// world map's area and the area map's landmark are tapped.
	void OpenTown(int town)
	{
		StartTests.Boot("Map", out server);
		TapThroughNotices(() => false);
		((PanelHome)StartTests.Field<SeqMap>("_panelWorldMap")).SelectArea(1);
		StartTests.RunFrames(600, () => MapState("_state") == "AreaMap");
		foreach (LandmarkIcon landmark in Object.FindObjectOfType<PanelAreaMap>().GetComponentsInChildren<LandmarkIcon>(true))
		{
			if (landmark.GetID() == town)
			{
				landmark.SendMessage("Tap");
			}
		}
		StartTests.RunFrames(600, () => MapState("_state") == "SelectQuest" && StartTests.Field<PanelTown>("_state").ToString() == "Update");
		Assert.Equal("SelectQuest", MapState("_state"));
	}

	[Fact]
	public void ThePartyFromTheUserDataGoesIntoAQuestsPartyCheck()
	{
		OpenTown(1);
		GameObject.Find("0000_00_QuestListItem_211116").SendMessage("Execute");

		StartTests.RunFrames(300, () => Object.FindObjectOfType<HelperInfoItem>() != null);
		Object.FindObjectOfType<PanelHelperSelect>().SendMessage("OnClickHelper", DataManager.battle.helperMaster[0]);
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelPartyCheck>() != null);

		// Party 0 of the user's deck: cards 1, 2 and 3 in the main slots, the fourth empty.
		PartyCheckItem party = GameObject.Find("PartySelItem_0").GetComponent<PartyCheckItem>();
		List<PartyCharaItem> main = (List<PartyCharaItem>)Get(party, "_mainPartyItem");
		long[] shown = main.ConvertAll(item => Get(item, "_cardInfo") is CardInfo card ? card.idx : -1).ToArray();
		Assert.Equal(new long[] { 1, 2, 3, -1 }, shown);
	}
}
