/*
 * Builds treasure boxes for a battle's first-clear and point rewards, lays them out by count and
 * then runs a per-frame state machine that opens them. Initialize spawns up to ten boxes under a
 * container, positions and scales them, shows the band text and starts the sequence. Update then
 * staggers the box animations, lets a tap from TapScreen skip them, holds for 1.5 seconds and,
 * unless this is the last result, waits for the band animation. Callers poll IsFinished until the
 * sequence reaches End.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelGetUzuReward : MonoBehaviour
{
	private const int OneRowBoxNumMax = 5;
	[SerializeField]
	private GameObject _nullTreasureBoxes;
	private List<UzuTreasureBox> _uzuTreasureBoxList;
	/// <summary>
	/// X offsets for five boxes in a row, 170 units apart. The other arrays follow the same spacing
	/// or spread to stay centred for fewer boxes.
	/// </summary>
	private static readonly float[] BoxSSNum5PosX = new float[5]
	{
		-340f,
		-170f,
		0f,
		170f,
		340f
	};

	private static readonly float[] BoxSSNum4PosX = new float[4]
	{
		-255f,
		-85f,
		85f,
		255f
	};

	private static readonly float[] BoxSSNum3PosX = new float[3]
	{
		-170f,
		0f,
		170f
	};

	private static readonly float[] BoxSSNum2PosX = new float[2]
	{
		-85f,
		85f
	};

	private static readonly float BoxSSNum1PosX = 0f;

	private static readonly float[] BoxSNum4PosX = new float[4]
	{
		-315f,
		-105f,
		105f,
		315f
	};

	private static readonly float[] BoxMNum3PosX = new float[3]
	{
		-250f,
		0f,
		250f
	};

	private static readonly float[] BoxMNum2PosX = new float[2]
	{
		-140f,
		140f
	};

	private static readonly float BoxLNum1PosX = 0f;

	/// <summary>
	/// Y for the single-row layout; TwoRowPosY holds the upper and lower row heights used when
	/// there are more than five boxes.
	/// </summary>
	private static readonly float OneRowPosY = -30f;

	private static readonly float[] TwoRowPosY = new float[2]
	{
		72f,
		-156f
	};

	private Sequense _seq;

	private PanelGetUzuBand _getBand;

	/// <summary>
	/// When true, the panel ends after the reward pause without waiting on the band's animation.
	/// </summary>
	private bool _isResultLast;

	private float _timer;

	private bool _isTouch;

	private void SetSequence(Sequense seq)
	{
		_seq = seq;
	}

	public void Initialize(PanelGetUzuBand getBand, UzuBattleResultData resultData, bool isResultLast)
	{
		_isResultLast = isResultLast;
		_getBand = getBand;
		int treasureBoxNum = resultData.GetTreasureBoxNum();
		_uzuTreasureBoxList = new List<UzuTreasureBox>();
		int boxCount = 0;
		// Ten boxes fit two rows of five, so point rewards are asked for only in the room that
		// first rewards leave.
		List<UzuResultReward> firstRewardList = resultData.GetFirstRewardList(10);
		List<UzuResultReward> pointRewardList = resultData.GetPointRewardList(10 - ((firstRewardList != null) ? firstRewardList.Count : 0));
		// Layout and scale below use this reward count rather than the number of boxes that were
		// actually created.
		int totalDropCount = ((firstRewardList != null) ? firstRewardList.Count : 0) + ((pointRewardList != null) ? pointRewardList.Count : 0);
		// Point-reward boxes are added first, so they take the earlier slots and open before the
		// first-clear boxes.
		if (pointRewardList != null)
		{
			for (int i = 0; i < pointRewardList.Count; i++)
			{
				UzuResultReward reward = pointRewardList[i];
				GameObject boxObj = NGUITools.AddChild(_nullTreasureBoxes, Resources.Load("2D/Prefab/Uzu/UzuTreasureBox") as GameObject);
				if (!(boxObj == null))
				{
					UzuTreasureBox box = boxObj.GetComponent<UzuTreasureBox>();
					if (!(box == null))
					{
						box.Initialize(reward, false);
						_uzuTreasureBoxList.Add(box);
						boxCount++;
					}
				}
			}
		}
		if (firstRewardList != null)
		{
			for (int j = 0; j < firstRewardList.Count; j++)
			{
				UzuResultReward reward = firstRewardList[j];
				GameObject boxObj = NGUITools.AddChild(_nullTreasureBoxes, Resources.Load("2D/Prefab/Uzu/UzuTreasureBox") as GameObject);
				if (!(boxObj == null))
				{
					UzuTreasureBox box = boxObj.GetComponent<UzuTreasureBox>();
					if (!(box == null))
					{
						box.Initialize(reward, true);
						_uzuTreasureBoxList.Add(box);
						boxCount++;
					}
				}
			}
		}
		if (_uzuTreasureBoxList != null)
		{
			int boxNo = 0;
			using (List<UzuTreasureBox>.Enumerator enumerator = _uzuTreasureBoxList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UzuTreasureBox current = enumerator.Current;
					SetTreasureBoxPos(current.gameObject, totalDropCount, boxNo);
					// One box is shown at 1.3, five or more at 0.9, and two to four at 1.1.
					if (totalDropCount == 1)
					{
						Vector3 localScale = current.transform.localScale;
						localScale.x = 1.3f;
						localScale.y = 1.3f;
						current.transform.localScale = localScale;
					}
					else if (totalDropCount >= 5)
					{
						Vector3 localScale = current.transform.localScale;
						localScale.x = 0.9f;
						localScale.y = 0.9f;
						current.transform.localScale = localScale;
					}
					else
					{
						Vector3 localScale = current.transform.localScale;
						localScale.x = 1.1f;
						localScale.y = 1.1f;
						current.transform.localScale = localScale;
					}
					boxNo++;
				}
			}
		}
		// With no treasure boxes the panel is finished at once and the band text is never shown.
		if (treasureBoxNum == 0)
		{
			SetSequence(Sequense.End);
			return;
		}
		_getBand.ShowGetText();
		SetSequence(Sequense.StartReward);
	}

	/// <summary>
	/// Picks a slot from the total and the box index. For 7 boxes, indexes 0–4 sit at y 72 with x
	/// from -340 to 340; indexes 5 and 6 fall in row 1, where 7 % 5 = 2 gives x -85 and 85 at y
	/// -156. For 3 boxes in one row, x is -250, 0 and 250 at y -30.
	/// </summary>
	private void SetTreasureBoxPos(GameObject obj, int boxNum, int boxNo)
	{
		float x = 0f;
		float y = 0f;
		if (boxNum > 5)
		{
			int row = boxNo / 5;
			int col = boxNo % 5;
			if (row == 0)
			{
				y = TwoRowPosY[0];
				x = BoxSSNum5PosX[col];
			}
			else if (row == 1)
			{
				int bottomRowNum = boxNum % 5;
				y = TwoRowPosY[1];
				switch (bottomRowNum)
				{
				case 0:
					x = BoxSSNum5PosX[col];
					break;
				case 1:
					x = BoxSSNum1PosX;
					break;
				case 2:
					x = BoxSSNum2PosX[col];
					break;
				case 3:
					x = BoxSSNum3PosX[col];
					break;
				case 4:
					x = BoxSSNum4PosX[col];
					break;
				}
			}
		}
		else
		{
			y = OneRowPosY;
			int col = boxNo % 5;
			// Five boxes give a remainder of 0, so they use the five-slot table.
			switch (boxNum % 5)
			{
			case 0:
				x = BoxSSNum5PosX[col];
				break;
			case 1:
				x = BoxLNum1PosX;
				break;
			case 2:
				x = BoxMNum2PosX[col];
				break;
			case 3:
				x = BoxMNum3PosX[col];
				break;
			case 4:
				x = BoxSNum4PosX[col];
				break;
			}
		}
		Vector3 localPosition = obj.transform.localPosition;
		localPosition.x = x;
		localPosition.y = y;
		obj.transform.localPosition = localPosition;
	}

	public bool IsFinished()
	{
		if (_seq == Sequense.End)
		{
			return true;
		}
		return false;
	}

	private void Update()
	{
		switch (_seq)
		{
		case Sequense.None:
			break;
		case Sequense.StartReward:
		{
			bool isFirstFound = false;
			int boxIdx = 0;
			foreach (UzuTreasureBox box in _uzuTreasureBoxList)
			{
				float delay = 0f;
				if (box.IsFirst && !isFirstFound)
				{
					isFirstFound = true;
					delay = 0f;
				}
				// Delay is always zero here, so each box starts 0.1 seconds after the one before;
				// the fourth box starts at 0.3.
				box.StartAnimation(delay + 0.1f * boxIdx);
				boxIdx++;
			}
			SoundManager.GetSePlayer().PlaySE("SE_HOUSHU_OPEN_01");
			// Clears any earlier tap so that only taps made while boxes are opening can skip them.
			_isTouch = false;
			SetSequence(Sequense.ExecReward);
			break;
		}
		case Sequense.ExecReward:
		{
			// A tap skips every box at once; the check below then usually finds them all ended on
			// the same frame.
			if (_isTouch)
			{
				foreach (UzuTreasureBox box in _uzuTreasureBoxList)
				{
					box.SkipAnimation();
				}
			}
			bool allEnded = true;
			foreach (UzuTreasureBox box in _uzuTreasureBoxList)
			{
				if (!box.IsAnimationEnd())
				{
					allEnded = false;
					break;
				}
			}
			if (allEnded)
			{
				_timer = 0f;
				SetSequence(Sequense.WaitReward);
			}
			break;
		}
		case Sequense.WaitReward:
			// Holds the opened boxes on screen for 1.5 seconds before the panel moves on.
			_timer += Time.deltaTime;
			if (_timer > 1.5f)
			{
				if (_isResultLast)
				{
					SetSequence(Sequense.End);
				}
				else
				{
					SetSequence(Sequense.WaitAnimation);
				}
			}
			break;
		case Sequense.WaitTouch:
			if (_isTouch)
			{
				// A tap here hides the touch prompt before leaving this state.
				SequenceManager.ShowTouchPlease(false);
				if (_isResultLast)
				{
					SetSequence(Sequense.End);
				}
				else
				{
					SetSequence(Sequense.WaitAnimation);
				}
			}
			break;
		case Sequense.WaitAnimation:
			// Stays in this state until the band finishes its animation.
			if (!_getBand.IsAnimationPlay())
			{
				SetSequence(Sequense.End);
			}
			break;
		case Sequense.End:
			break;
		}
	}

	public void TapScreen()
	{
		// Only a tap during ExecReward is recorded; taps in any other state are dropped.
		switch (_seq)
		{
		case Sequense.None:
		case Sequense.StartReward:
			break;
		case Sequense.ExecReward:
			_isTouch = true;
			break;
		case Sequense.WaitReward:
			break;
		case Sequense.WaitTouch:
			break;
		case Sequense.WaitAnimation:
			break;
		case Sequense.End:
			break;
		}
	}

	private enum Sequense
	{
		None,
		StartReward,
		ExecReward,
		WaitReward,
		WaitTouch,
		WaitAnimation,
		End,
		Max
	}
}
