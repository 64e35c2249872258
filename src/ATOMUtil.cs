/*
 * Reads an Android launch intent for an ATOM URL, keeps the URL in PlayerPrefs under "AtomScheme",
 * and later sends the part after the scheme head to the server to check for a reward. CheckScheme
 * must record the key before CheckReward can succeed. CheckReward shows a waiting dialog and then
 * a result dialog, and the caller's callback runs only when that dialog closes.
 */
using System;
using UnityEngine;

public class ATOMUtil : MonoBehaviour
{
  static Action<bool> rewardCallback = null;

  public ATOMUtil()
  {
  }

  public static bool CheckScheme()
  {
    AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject activityObject = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
    AndroidJavaObject intentObject = activityObject.Call<AndroidJavaObject>("getIntent");
    if (null != intentObject)
    {
      // URLスキームから呼ばれた場合は、PlayerPrefにURLの情報を保存しておきます
      // Record URL information to PlayerPref.
      string action = intentObject.Call<string>("getAction");
      if ("android.intent.action.VIEW" == action)
      {
        AndroidJavaObject uri = intentObject.Call<AndroidJavaObject>("getData");
        if (null != uri)
        {
          string url = uri.Call<string>("toString");
          // URLがATOMのスキームか確認します
          // Check whether the URL uses the ATOM scheme.
          if (url.Contains("atom://"))
          {
            PlayerPrefs.SetString("AtomScheme", url);
            // Clearing the action stops a later call in the same activity from matching VIEW and
            // storing the URL again.
            intentObject.Call<AndroidJavaObject>("setAction", string.Empty);
          }
        }
      }
    }
    // Also true for a URL stored on an earlier launch that showDialog has not yet deleted.
    return PlayerPrefs.HasKey("AtomScheme");
  }

  public static void CheckReward(PanelCommonDialog dlg, Action<bool> callback)
  {
    dlg.SetCommonDialog((_) => { }, PanelCommonDialog.TitleType.TextOnly, "リワード情報の確認", "新しいリワード情報があります。\nデータを確認しています。しばらくお待ちください。", false, false);
    string rewardError = "リワード情報が正しく取得できませんでした。\nもう一度試してみてください";

    string atomScheme = PlayerPrefs.GetString("AtomScheme");
    string schemeHead = "com.dorbetor.chronicle.atom://";
    if (atomScheme.Contains(schemeHead))
    {
      // Substring assumes the head sits at the start, since Contains matches anywhere; for
      // example, head followed by "abc" yields "abc".
      string atomReward = atomScheme.Substring(schemeHead.Length);
      DataManager.accessor.checkATOMReward((res, msg) => {
        SequenceManager.ShowProgressIcon(false);
        if (res == DP_RESULT.OK && msg != null)
        {
          showDialog(dlg, callback, msg);
        }
        else
        {
          showDialog(dlg, callback, rewardError + "\n(Err: " + (int)res + ")");
        }
      }, atomReward);
    }
    else
    {
      SequenceManager.ShowProgressIcon(false);
      showDialog(dlg, callback, rewardError);
    }
  }

  static void showDialog(PanelCommonDialog dlg, Action<bool> callback, string msg)
  {
    dlg.SetCommonDialog((ret) =>
    {
      // The key is removed on success or failure, so a failed reward check is not retried on the
      // next launch.
      PlayerPrefs.DeleteKey("AtomScheme");
      dlg.Dismiss();
      dlg = null;
      callback(ret);
    }, PanelCommonDialog.TitleType.TextOnly, "リワード情報の確認", msg, true, false);
    dlg.SetOKButtonTxt("OK");
  }
}
