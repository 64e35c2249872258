/*
 * A Unity component that keeps the Noah SDK connected through the app's lifecycle and receives the
 * SDK's result callbacks as JSON strings. Awake keeps the object alive across scene loads. Start
 * sets debug mode and then connects, pausing closes the banner and suspends, resuming resumes and
 * reconnects, and OnDestroy suspends and then closes. Each On* callback decodes its argument into
 * a Hashtable, returns quietly if decoding fails or "result" is missing, parses "result" as an int
 * and maps it through Noah.ConvertResultState. The static keys are shared by every Connect call,
 * and OnCommit writes offerActionID.
 */
using UnityEngine;

using System;
using System.Collections;
using NoahUnity;

//==============================================================================
/** Noahを扱うコールバッククラス
*/
public class NoahHandler : MonoBehaviour, NoahHandlerInterface
{
    /// <summary>
    /// Start is the only place this is read, so it must be set before the component's Start runs.
    /// Changing it later does not reach the SDK.
    /// </summary>
    public static bool noahDebug = false;
    
    /// <summary>
    /// These three values are passed together to every Connect call: in Start, on resume and after
    /// DELETE_OK in OnDelete. A change made at runtime takes effect at the next of those
    /// reconnects.
    /// </summary>
    public static string consumer_key = "YOUR_CONSUMER_KEY";		// アプリケーションごとに発行されます
    public static string secret_key = "YOUR_SECRET_KEY";			// アプリケーションごとに発行されます
    public static string action_id = "YOUR_ACTION_ID";			// ポイントを加算する広告の英数字キー
    
    /// <summary>
    /// Only OnCommit writes this. It holds the commit's action_id after CONNECT_PENDING, is cleared
    /// on CONNECT_NG, and is left as it was for any other state. It is static so other code can
    /// read it without a reference to the handler.
    /// </summary>
    public static string offerActionID = string.Empty;                  // オファーウォールアクションID

    //--------------------------------------
    // 初期化
    //--------------------------------------
    public void Awake()
    {
        // The handler must survive scene changes so that pause callbacks and SDK callbacks keep
        // arriving. As a result, OnDestroy, which closes the SDK, runs only when this object
        // itself is destroyed.
        DontDestroyOnLoad(transform.gameObject);
    }

    //--------------------------------------
    // 初期化
    //--------------------------------------
    public void Start()
    {
        // デバッグモード設定(必須)
        Noah.Instance.SetDebugMode(noahDebug);

        // Noah SDKの初期化を行います
        Noah.Instance.Connect(consumer_key, secret_key, action_id);
    }

    //--------------------------------------
    // サスペンド時
    //--------------------------------------
    public void OnApplicationPause(bool flag)
    {
        // Order matters in both branches. On pause, the banner is closed before Suspend. On
        // resume, Resume comes before Connect, which reconnects with the same static keys used in
        // Start.
        if (flag) //サスペンド時
        {
            //OFFER WALLが手前に出ている状態でサスペンドすると
            //復帰時に挙動が不安定になるためバナーと共に強制的に閉じる
            // バナーウォールの表示を閉じる
            Noah.Instance.CloseBanner();
			// サスペンド処理
			Noah.Instance.Suspend();
		}
		else //復帰時
		{
			//サスペンドからの復帰処理(必須)
			Noah.Instance.Resume();
		
			//コネクトを再走(必須)
			Noah.Instance.Connect(consumer_key, secret_key, action_id);
		}
    }

    //--------------------------------------
    // アプリ終了時
    //--------------------------------------
    public void OnDestroy()
    {
        // サスペンド処理
        Noah.Instance.Suspend();

        // Noah SDKの終期化(必須)
        Noah.Instance.Close();
    }

    //--------------------------------------
    // 15分毎のコールバック
    //--------------------------------------
    public void On15minutes()
    {
    }

    //--------------------------------------
    public void OnCommit(string arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        // The cast uses 'as', so anything that does not decode to a JSON object ends up null here,
        // for example an array or malformed text. The callback then does nothing.
        if (data == null)
        {
            return;
        }

        // Missing keys leave these as empty strings, which the check below then rejects. For
        // example, {"result":"…"} with no action_id returns early and leaves offerActionID
        // untouched.
        string resultState = string.Empty;
        if (data.Contains("result"))
        {
            resultState = data["result"].ToString();
        }

        string actionID = string.Empty;
        if(data.Contains("action_id"))
        {
            actionID = data["action_id"].ToString();
        }

        // Both fields are required, and an empty value counts as missing. This ensures int.Parse
        // never sees an empty string in this method.
        if (resultState.Length == 0 || actionID.Length == 0)
        {
            return;
        }

        // The result must be a decimal integer string, because int.Parse accepts no other form.
        // ConvertResultState then turns the number into the enum used for the cases.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.CONNECT_OK:
                break;

            case Noah.ResultState.CONNECT_NG:
                // A failed connect clears any offer action ID stored by an earlier pending commit.
                offerActionID = string.Empty;
                break;

            case Noah.ResultState.CONNECT_PENDING:
                // オファーウォールのアクションIDを取得
                offerActionID = actionID;
                break;

            case Noah.ResultState.COMMIT_OK:
                break;
        }
    }

    //--------------------------------------
    public void OnConnect(string arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        // Only the presence of the key is checked here. Whatever value it holds is converted with
        // ToString and passed straight to int.Parse.
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.CONNECT_OK:
                break;
                
            case Noah.ResultState.CONNECT_NG:
                break;
                
            case Noah.ResultState.CONNECT_PENDING:
                // Registration happens only while the session's sid differs from the literal
                // "INVALID". When the session has no noahID yet, the SDK's ID is sent through
                // DataManager.accessor first. The user's uid is then set as the SDK GUID in either
                // case.
                if (DataManager.session.sid != "INVALID")
                {
                    if (DataManager.session.noahID == null)
                    {
                        // The response callback is an empty lambda, so nothing in this method
                        // reacts to the outcome of sending the ID.
                        DataManager.accessor.sendNoahID((res) => { },Noah.Instance.GetNoahID());
                    }
                    // SDKにGUIDを設定します(必須)
                    Noah.Instance.SetGUID(DataManager.session.uid.ToString());
                }
                break;
        }
    }

    //--------------------------------------
    public void OnDelete(string arg)
    {
        //------------------------------------------
        // 結果取得
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.CONNECT_OK:
                break;
            case Noah.ResultState.CONNECT_NG:
                break;
            // After a delete succeeds, Connect runs again with the same static keys used by Start
            // and by resume.
            case Noah.ResultState.DELETE_OK:
                //レビューウォール解除後に再度コネクトを走らせる
                Noah.Instance.Connect(consumer_key, secret_key, action_id);
                break;
        }
    }

    //----------------------------------
    public void OnGetPoint(string arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        // OnGetPoint needs both "result" and "point" to be present and non-empty. The point value
        // is kept as a string and is never parsed.
        string resultState = string.Empty;
        if (data.Contains("result"))
        {
            resultState = data["result"].ToString();
        }
        string point = string.Empty;
        if (data.Contains("point"))
        {
            point = data["point"].ToString();
        }
        if (resultState.Length == 0 || point.Length == 0)
        {
            return;
        }

        // As in the other callbacks, a state with no matching case leaves the switch without any
        // effect.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.GET_POINT_OK:
                break;
            case Noah.ResultState.GET_POINT_NG:
                break;
            case Noah.ResultState.GET_POINT_PENDING:
                break;
        }
    }

    //----------------------------------
    public void OnGUID(string arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        // The GUID result follows the same decode, check and parse steps as the other callbacks,
        // and takes no action for any listed state.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.GUID_SET_OK:
                break;
            case Noah.ResultState.GUID_SET_NG:
                break;
            case Noah.ResultState.GUID_SET_PENDING:
                break;
        }
    }


    //----------------------------------
    public void OnPurchased(string arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        // The purchase result is mapped the same way, and none of its cases change state.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.PURCHASED_OK:
                break;
            case Noah.ResultState.PURCHASED_NG:
                break;
            case Noah.ResultState.PURCHASED_PENDING:
                break;
        }
    }

    //----------------------------------
    public void OnUsedPoint(string arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        // The used-point result has five listed cases, and none of them change state or call the
        // SDK.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.USED_POINT_OK:
                break;
            case Noah.ResultState.GET_POINT_NG:
                break;
            case Noah.ResultState.USED_POINT_PENDING:
                break;
            case Noah.ResultState.USED_POINT_NOT_ENOUGH:
                break;
            case Noah.ResultState.USED_POINT_NG:
                break;
        }
    }

    //----------------------------------
    public void OnBannerView(string arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        // The banner view result has six listed states, and none of them trigger further calls.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.BANNER_VIEW_OK:
                break;
            case Noah.ResultState.BANNER_VIEW_NG:
                break;
            case Noah.ResultState.BANNER_VIEW_PENDING:
                break;
            case Noah.ResultState.BANNER_VIEW_NOT_FOUND:
                break;
            case Noah.ResultState.BANNER_VIEW_NOT_ENOUGH:
                break;
            case Noah.ResultState.BANNER_VIEW_CLOSE:
                break;
        }
    }

    //----------------------------------
    public void OnReview(string arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        // The review result is handled the same way. OnDelete, not this method, is the one that
        // reconnects.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.REVIEW_POINT_OK:
                break;
            case Noah.ResultState.REVIEW_POINT_NG:
                break;
            case Noah.ResultState.REVIEW_POINT_PENDING:
                break;
            case Noah.ResultState.REVIEW_POINT_NOT_FOUND:
                break;
            case Noah.ResultState.REVIEW_POINT_NOT_ENOUGH:
                break;
        }
    }

    //----------------------------------
    public void OnRewardView(String arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        // Video reward view results are parsed and matched, but they do not change any fields.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.VIDEO_REWARDS_VIEW_OK:
                break;
            case Noah.ResultState.VIDEO_REWARDS_VIEW_NG:
                break;
            case Noah.ResultState.VIDEO_REWARDS_VIEW_PENDING:
                break;
        }
    }

    //----------------------------------
    public void OnOffer(String arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        // Offer wall results arrive here, and only the pending and close states are listed.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.OFFERWALL_VIEW_PENDING:
                break;
            case Noah.ResultState.OFFERWALL_VIEW_CLOSE:
                break;
        }
    }

    //----------------------------------
    public void OnShop(String arg)
    {
        //------------------------------------------
        // 結果取得(必須)
        //------------------------------------------
        Hashtable data = NewJSON.JsonDecode(arg) as Hashtable;
        if (data == null)
        {
            return;
        }
        if (!data.Contains("result"))
        {
            return;
        }
        string resultState = data["result"].ToString();

        // Shop results are parsed the same way, and the listed states take no action.
        switch (Noah.ConvertResultState(int.Parse(resultState)))
        {
            case Noah.ResultState.SHOP_PENDING:
                break;
            case Noah.ResultState.OFFERWALL_VIEW_CLOSE:
                break;
        }
    }

    //--------------------------------------
    public void NoahBannerWallViewControllerDidFnish(string arg)
    {

    }

    //--------------------------------------
    public void NoahOfferViewControllerDidDisappear(string arg)
    {

    }

}
