/*
 * Holds ten conquest formation slots of four long arrays each and writes them into
 * DataManager.conquest.forms. update runs every slot through overwriteDeck, which clears the slot
 * to -1 arrays and then copies the inputs that pass its checks. It then copies nowFormIdx and sets
 * the player's party type to 1. remove clears one slot without copying, and -1 marks an empty
 * position throughout.
 */
using UnityEngine;

/// <summary>
/// 侵略編成シートパラメータ
/// </summary>
public class ConquestPartyDeck
{
	public int nowFormIdx;

	public long[] mainForm0;
	public long[] subForm0;
	public long[] supportersMain0;
	public long[] supportersSub0;

	public long[] mainForm1;
	public long[] subForm1;
	public long[] supportersMain1;
	public long[] supportersSub1;

	public long[] mainForm2;
	public long[] subForm2;
	public long[] supportersMain2;
	public long[] supportersSub2;

	public long[] mainForm3;
	public long[] subForm3;
	public long[] supportersMain3;
	public long[] supportersSub3;

	public long[] mainForm4;
	public long[] subForm4;
	public long[] supportersMain4;
	public long[] supportersSub4;

	public long[] mainForm5;
	public long[] subForm5;
	public long[] supportersMain5;
	public long[] supportersSub5;

	public long[] mainForm6;
	public long[] subForm6;
	public long[] supportersMain6;
	public long[] supportersSub6;

	public long[] mainForm7;
	public long[] subForm7;
	public long[] supportersMain7;
	public long[] supportersSub7;

	public long[] mainForm8;
	public long[] subForm8;
	public long[] supportersMain8;
	public long[] supportersSub8;

	public long[] mainForm9;
	public long[] subForm9;
	public long[] supportersMain9;
	public long[] supportersSub9;

	public ConquestPartyDeck() { }

	/// <summary>
	/// Slots are written in order 0 to 9 before nowFormIdx is stored, and isReplace decides how a
	/// null main array, or one led by -1, is treated in each slot.
	/// </summary>
	public void update(bool isReplace)
	{
		overwriteDeck(0, this.mainForm0, this.subForm0, this.supportersMain0, this.supportersSub0, isReplace);
		overwriteDeck(1, this.mainForm1, this.subForm1, this.supportersMain1, this.supportersSub1, isReplace);
		overwriteDeck(2, this.mainForm2, this.subForm2, this.supportersMain2, this.supportersSub2, isReplace);
		overwriteDeck(3, this.mainForm3, this.subForm3, this.supportersMain3, this.supportersSub3, isReplace);
		overwriteDeck(4, this.mainForm4, this.subForm4, this.supportersMain4, this.supportersSub4, isReplace);
		overwriteDeck(5, this.mainForm5, this.subForm5, this.supportersMain5, this.supportersSub5, isReplace);
		overwriteDeck(6, this.mainForm6, this.subForm6, this.supportersMain6, this.supportersSub6, isReplace);
		overwriteDeck(7, this.mainForm7, this.subForm7, this.supportersMain7, this.supportersSub7, isReplace);
		overwriteDeck(8, this.mainForm8, this.subForm8, this.supportersMain8, this.supportersSub8, isReplace);
		overwriteDeck(9, this.mainForm9, this.subForm9, this.supportersMain9, this.supportersSub9, isReplace);

		DataManager.conquest.nowFormIdx = this.nowFormIdx;
		DataManager.user.player.curPartyType = 1;
	}

	/// <summary>
	/// Clears slot idx to -1 arrays of sizes 4, 2, 4 and 2, the same as the reset in overwriteDeck.
	/// </summary>
	public void remove(int idx)
	{
		DataManager.conquest.forms[idx].mainForm = new long[] { -1, -1, -1, -1 };
		DataManager.conquest.forms[idx].subForm = new long[] { -1, -1 };
		DataManager.conquest.forms[idx].supMainForm = new long[] { -1, -1, -1, -1 };
		DataManager.conquest.forms[idx].supSubForm = new long[] { -1, -1 };
	}

	private void overwriteDeck(int idx, long[] main, long[] sub, long[] supMain, long[] supSub, bool isReplace)
	{
		// With isReplace false, a null main array leaves the slot untouched, while with isReplace
		// true the slot is cleared.
		if (main == null && !isReplace) return;

		// Clearing comes first, so every later early return leaves the slot holding only -1
		// values.
		DataManager.conquest.forms[idx].mainForm = new long[] { -1, -1, -1, -1 };
		DataManager.conquest.forms[idx].subForm = new long[] { -1, -1 };
		DataManager.conquest.forms[idx].supMainForm = new long[] { -1, -1, -1, -1 };
		DataManager.conquest.forms[idx].supSubForm = new long[] { -1, -1 };

		// A main array that is not 4 long leaves the slot cleared; for example, a 3-element main
		// with isReplace true gives all -1.
		if (main == null || DataManager.conquest.forms[idx].mainForm.Length != main.Length)
		{
			return;
		}

		// -1で更新しない
		if (!isReplace && main[0] == -1) return;

		for (int i = 0; i < DataManager.conquest.mainForm.Length; i++)
		{
			DataManager.conquest.forms[idx].mainForm[i] = main[i];
		}

		// サブフォーム
		if (sub != null && DataManager.conquest.subForm.Length == sub.Length)
		{
			for (int i = 0; i < DataManager.conquest.subForm.Length; i++)
			{
				DataManager.conquest.forms[idx].subForm[i] = sub[i];
			}
		}

		// サポートメイン
		if (supMain != null)
		{
			// Support copies read as many entries as the DataManager.conquest supporter arrays
			// hold.
			for (int i = 0; i < DataManager.conquest.supportersMain.Length; i++)
			{
				DataManager.conquest.forms[idx].supMainForm[i] = supMain[i];
			}
		}

		// サポートサブ
		if (supSub != null)
		{
			for (int i = 0; i < DataManager.conquest.supportersSub.Length; i++)
			{
				DataManager.conquest.forms[idx].supSubForm[i] = supSub[i];
			}
		}
	}
}
