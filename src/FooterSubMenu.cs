/*
 * Sets up the sub menu buttons and, outside the tutorial, shows event badges on them from the
 * current event badge list.
 */
using UnityEngine;

public class FooterSubMenu : MonoBehaviour
{
	public FooterSubMenuItem[] _items;

	public void Initialize(GameObject mapObj)
	{
		foreach (FooterSubMenuItem item in _items)
		{
			if (item != null)
			{
				item.Initialize(mapObj, SceneSwitchButton.LabelColorType.MapSubMenu);
				item.SetEventPopActive(false);
			}
		}

		if (!SequenceManager.IsTutorial())
		{
			DisplayFooterMenuEventPop();
		}
	}
	
	public void SetButtonEnable(bool enable)
	{
		if (_items != null)
		{
			foreach (FooterSubMenuItem item in _items)
			{
				if (item != null)
				{
					item.SetEnable(enable);
				}
			}
		}
	}

	private void DisplayFooterMenuEventPop()
	{
		System.Collections.Generic.List<EventBadgeData> datas
			= DataManager.eventBadge.GetNowEventBadgeList();
		if (datas != null)
		{
			foreach(EventBadgeData data in datas)
			{
				int no = -1;
				// Party, Compose and Sell badges map to slots 0, 1 and 2, so _items needs at least
				// three entries. Other badge kinds and empty texts are skipped, and a later badge
				// for the same slot replaces the earlier text.
				switch (data.GetMenuNo())
				{
				case EventBadgeData.BadgeNo.Arcana_Party:
					no = 0;
					break;
				case EventBadgeData.BadgeNo.Arcana_Compose:
					no = 1;
					break;
				case EventBadgeData.BadgeNo.Arcana_Sell:
					no = 2;
					break;
				default:
					break;
				}
				if (no != -1 && !string.IsNullOrEmpty(data.text))
				{
					_items[no].SetEventPopActive(true, data.text);
				}
			}
		}
	}
}
