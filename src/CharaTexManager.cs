/*
 * Requests and looks up a character's 2D textures (face, whole body, icon) for a battle.
 * LoadBattleCharaTexture gathers cards from the current party's main and sub slots plus one
 * helper. For each distinct character ID, it asks the AssetBundleManager to load the three
 * textures and records the ID and texture name in one of three lists. The Get methods scan the
 * matching list by ID and fetch the object from the bundle manager. Awake must run before any
 * other call, because it creates the lists. The lists are never cleared, so later loads append
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaTexManager : MonoBehaviour {

    //──────────────────────────────────────────────────
    private struct CharaTexData
    {
        /// <summary>
        /// The character ID used as the lookup key by the Get methods.
        /// </summary>
        public int     _cid;
        /// <summary>
        /// The asset name passed to AssetBundleManager.GetObject when this entry is looked up.
        /// </summary>
        public string  _texName;

        public CharaTexData( int id, string name )
        {
            _cid = id;
            _texName = name;
        }
    }


    //──────────────────────────────────────────────────
    private List<CharaTexData> _faceData;
    private List<CharaTexData> _bodyData;
    private List<CharaTexData> _iconData;
    /// <summary>
    /// Fetched once in Awake; every load request and texture lookup goes through it.
    /// </summary>
    private AssetBundleManager _pAssetBundleManager;


    //──────────────────────────────────────────────────
    private void Awake()
    {
        _faceData = new List<CharaTexData>();
        _bodyData = new List<CharaTexData>();
        _iconData = new List<CharaTexData>();
        _pAssetBundleManager = AssetBundleManager.Get();
    }

    //──────────────────────────────────────────────────
    private void OnDestroy()
    {
        // Nulling the lists means any load or Get call made after destruction throws on the null
        // list.
        _pAssetBundleManager = null;
        _faceData = null;
        _bodyData = null;
        _iconData = null;
    }

    //──────────────────────────────────────────────────
    public void LoadBattleCharaTexture()
    {
        PartyForm partyForm = null;
        // Conquest battles take their party from the conquest data; every other mode uses the
        // player's own parties, both indexed by DataManager.battle.partyIdx.
        if( DataManager.battle.getBattleMode() == BattleMode.Conquest )
        {
            partyForm = DataManager.conquest.GetPartyForm( DataManager.battle.partyIdx );
        }
        else
        {
            partyForm = DataManager.user.player.GetPartyForm( DataManager.battle.partyIdx );
        }
        
        // partyForm is assumed non-null for the current partyIdx.
        long[] mainList = partyForm.mainForm;
        long[] subList = partyForm.subForm;

        // May hold several cards with the same character ID; duplicates are dropped in the loop
        // below.
        List<CardInfo> CheckList = new List<CardInfo>();

        for ( int i = 0; i < mainList.Length; i++ )
        {
            // Negative indices mark empty slots and are skipped.
            if(mainList[i] >= 0)
            {
                // Main-slot values are card indices, resolved against the player's cards;
                // unresolvable ones are dropped.
                CardInfo ci = DataManager.user.player.GetCardInfoByIndex(mainList[i]);
                if (ci == null) continue;
                CheckList.Add(ci);
            }
        }

        for ( int i = 0; i < subList.Length; i++ )
        {
            if(subList[i] >= 0)
            {
                CardInfo ci = DataManager.user.player.GetCardInfoByIndex(subList[i]);
                if(ci == null) continue;
                CheckList.Add(ci);
            }
        }

        FixedHelperData fhData = null;
        // A fixed helper can only be found when a quest has been played, since the lookup uses
        // that quest's ID.
        if (DataManager.quest.lastPlayedQuest != null)
        {
            fhData = DataManager.quest.GetFixedHelperData(DataManager.quest.lastPlayedQuest.quest_id);
        }
        // A quest's fixed helper takes priority over the player-selected helper. Only one helper
        // is loaded.
        if (fhData != null)
        {
            CardInfo ci = fhData.makeCardInfo();
            CheckList.Add(ci);
        }
		else if( DataManager.battle.selectedHelper != null )
		{
			CardInfo ci = DataManager.battle.selectedHelper.card;
			CheckList.Add(ci);
		}

        // Records IDs already requested during this call only; IDs from an earlier call are not
        // checked, so their entries are added again.
        List<int> CheckCidList = new List<int>();
        int cid = 0;
        string texName = string.Empty;

        foreach ( CardInfo ci in CheckList )
        {
            cid = ci.ID;
			// Several cards can share a character ID, so each ID is requested only once.
			if ( CheckCidList.Contains(cid) ) continue;

			CheckCidList.Add(cid);

            // IDs are zero-padded to 5 digits. For example, cid 42 becomes "cha_2d_face_00042".
            texName = string.Format( "cha_2d_face_{0:D5}", cid );
            // Loading is only requested here. The getters can return null until the bundle manager
            // has the object.
            _pAssetBundleManager.LoadRequest(typeof(Texture2D), "Bundle/Trimmed_BustUp" , texName);
            _faceData.Add( new CharaTexData(cid, texName ) );

            // The same padding applies, so cid 42 gives "cha_2d_whole_00042" from the
            // Trimmed_Whole bundle and "cha_2d_icon_00042" from Card_Icon.
            texName = string.Format( "cha_2d_whole_{0:D5}", cid );
            _pAssetBundleManager.LoadRequest(typeof(Texture2D), "Bundle/Trimmed_Whole" , texName);
            _bodyData.Add( new CharaTexData(cid, texName ) );

            texName = string.Format( "cha_2d_icon_{0:D5}", cid );
            _pAssetBundleManager.LoadRequest( typeof(Texture2D), "Bundle/Card_Icon", texName );
            _iconData.Add( new CharaTexData(cid, texName ) );
        }
    }

    /// <summary>
    /// 追加で載せるキャラのテクスチャを読み込む
    /// まだバンドルマネージャ側で取得してるかチェックしてないので、
    /// 別で顔か、体をもう一度読み込みしても問題はない
    /// ただのリロード
    /// </summary>
    /// <param name="cid"></param>
    public void LoadExtraCharaFaceAndBody(int cid)
    {
        // No icon is requested here, so GetIconTexture returns null for characters added only this
        // way.
        string texName = string.Format("cha_2d_face_{0:D5}", cid);
        // A texture the bundle manager already holds is not requested again. The entry is still
        // added, so a repeated ID gets a second entry with the same name.
        Texture2D pTexObj = _pAssetBundleManager.GetObject(typeof(Texture2D), texName) as Texture2D;
        if (pTexObj == null)
        {
            _pAssetBundleManager.LoadRequest(typeof(Texture2D), "Bundle/Trimmed_BustUp", texName);
        }
        _faceData.Add(new CharaTexData(cid, texName));

        texName = string.Format("cha_2d_whole_{0:D5}", cid);
        pTexObj = _pAssetBundleManager.GetObject(typeof(Texture2D), texName) as Texture2D;
        if (pTexObj == null)
        {
            _pAssetBundleManager.LoadRequest(typeof(Texture2D), "Bundle/Trimmed_Whole", texName);
        }
        _bodyData.Add(new CharaTexData(cid, texName));
    }

    /// <summary>
    /// 顔を書くテクスチャを渡す
    /// </summary>
    /// <param name="cid"></param>
    /// <returns></returns>
    public Texture2D GetFaceTexture( int cid )
    {
        // This is a linear scan that returns on the first matching ID, so duplicate entries never
        // change the result.
        for ( int i = 0; i < _faceData.Count; i++ )
        {
            CharaTexData tmp = _faceData[i];
            if (tmp._cid == cid)
            {
                string texName = tmp._texName;
                // This returns null while the requested texture is not yet available from the
                // bundle manager.
                return _pAssetBundleManager.GetObject(typeof(Texture2D), texName) as Texture2D;
            }
        }
        // Reached when no load method registered this ID.
        return null;
    }
    /// <summary>
    /// 体を描くテクスチャを渡す
    /// </summary>
    /// <param name="cid"></param>
    /// <returns></returns>
    public Texture2D GetBodyTexture( int cid )
    {
        // Works like GetFaceTexture, but over the whole-body entries.
        for ( int i = 0; i < _bodyData.Count; i++ )
        {
            CharaTexData tmp = _bodyData[i];
            if ( tmp._cid == cid )
            {
                string texName = tmp._texName ;
                return _pAssetBundleManager.GetObject( typeof(Texture2D), texName ) as Texture2D;
            }
        }
        return null;
    }
    /// <summary>
    /// アイコンを描くテクスチャを渡す
    /// </summary>
    /// <param name="cid"></param>
    /// <returns></returns>
    public Texture2D GetIconTexture( int cid )
    {
        // Only LoadBattleCharaTexture adds icon entries, so this loop finds nothing for IDs
        // registered only by LoadExtraCharaFaceAndBody.
        for ( int i = 0; i < _iconData.Count; i++ )
        {
            CharaTexData tmp = _iconData[i];
            if ( tmp._cid == cid )
            {
                string texName = tmp._texName;
                return _pAssetBundleManager.GetObject( typeof(Texture2D), texName ) as Texture2D;
            }
        }
        // Reached when the ID has no icon entry.
        return null;
    }
}
