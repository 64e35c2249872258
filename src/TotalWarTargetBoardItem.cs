/*
 * Fills one difficulty board with star and difficulty markers, a board texture chosen by
 * difficulty index, and one paper item per target slot. The paper items are created with this
 * board as their owner. ExecutePaperItem and OnTapTreasure relay their messages to the owner given
 * to Initialize by SendMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TotalWarTargetBoardItem : MonoBehaviour
{
	public GameObject[] _nullTotalWarTargetPaperItem;
	public GameObject[] _nullDifficulty;
	public GameObject[] _nullStar;

    private GameObject _ownerObject = null;
	private List<TotalWarTargetPaperItem> _targetPaperItems = null;

	enum AssetBundleType
	{
		Board,
		Max
	};
	public UITexture[] _AssetBundleTexture = null;
	
	// Use this for initialization
	void Awake () 
	{

		_targetPaperItems = new List<TotalWarTargetPaperItem>();
	
	}

	
	// Update is called once per frame
	void Update () 
	{

	}

	public void Initialize( GameObject owner, List<TotalWarTargetInfo>infoList, int index )
    {
        _ownerObject = owner;

		int success = DataManager.gameinfo.totalWar.start_cnt[index];

		for( int i=0; i<_nullStar.Length; i++ )
		{
			// Only the star whose position equals start_cnt[index] is shown. A value outside the
			// star range shows none.
			_nullStar[i].SetActive( i == success );
		}

		for (int i=0; i<_nullDifficulty.Length; i++)
		{
			if (index == i)
			{
				_nullDifficulty[i].SetActive(true);
			}
			else
			{
				_nullDifficulty[i].SetActive(false);
			}

		}

		//画像更新
		PanelTotalWar.AssetBundleType type;
		// Textures go in pairs: indices 0–1 use Board1, 2–3 use Board2, and 4 and up use Board3.
		if (index < 2)
		{
			type = PanelTotalWar.AssetBundleType.Board1;
		}
		else if (index < 4)
		{
			type = PanelTotalWar.AssetBundleType.Board2;
		}
		else
		{
			type = PanelTotalWar.AssetBundleType.Board3;
		}

		// The owner must carry PanelTotalWarTargetSelect, which supplies the texture.
		PanelTotalWarTargetSelect targetselect = _ownerObject.GetComponent<PanelTotalWarTargetSelect>();
		Texture2D tex = targetselect.GetTexture (type);

		_AssetBundleTexture[(int)AssetBundleType.Board].mainTexture = tex;
		_AssetBundleTexture[(int)AssetBundleType.Board].enabled = true;
		_AssetBundleTexture[(int)AssetBundleType.Board].MarkAsChangedLite();

		TotalWarTargetPaperItem panel = null;
		
		GameObject prefab = null;
		GameObject obj = null;

		for (int i = 0; i < _nullTotalWarTargetPaperItem.Length; i++)
        {
			// Slots beyond the list's count stay empty. For example, 3 slots with 2 targets fill
			// only slots 0 and 1.
			if (infoList.Count <= i)
			{
				continue;
			}

            if (prefab == null)
            {
                prefab = (GameObject)Resources.Load("2D/Prefab/NetEvent/TotalWarTargetPaperItem");
            }
            obj = NGUITools.AddChild(_nullTotalWarTargetPaperItem[i],prefab);

            int continuousStatus = DataManager.totalwar.data.GetContinuousStatus();

		    // isRare is set before the paper's Initialize reads it for its difficulty icon. Status
		    // 4 marks every target on the board rare.
		    infoList[i].isRare = (continuousStatus == 4 ? true : false);

			panel = obj.GetComponent<TotalWarTargetPaperItem>();
			panel.Initialize(base.gameObject, infoList[i]);
			
			_targetPaperItems.Add(panel);
		}
	}
	
	public void DestroyItem()
	{
		// Destroys the paper items first, then deactivates and destroys this board.
		for (int i = 0; i < _targetPaperItems.Count; i++)
		{
			TotalWarTargetPaperItem item = _targetPaperItems[i];
			item.DestroyItem();
		}
		_targetPaperItems.Clear();
		
		gameObject.SetActive(false);
		NGUITools.Destroy(gameObject);
	}

	void OnDestroy()
	{
	}
	
	public void BringIn()
	{
		gameObject.SetActive(true);
	}
	
	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
	
	public void ExecutePaperItem( TotalWarTargetInfo targetInfo )
	{
		_ownerObject.SendMessage( "ExecutePaperItem", targetInfo);
	}
	
	public void OnTapTreasure()
	{
		_ownerObject.SendMessage( "ShowTreasureDialog" );
	}

}
