/*
 * Gives static access to the persistent BGM and SE player objects and their saved user volumes.
 * The getters find the named scene object, or instantiate its prefab from Resources, and cache its
 * component; the volume methods use them and mirror values in PlayerPrefs.
 */
using UnityEngine;

/// <summary>
/// Used only through static members; the base class gives them unqualified access to Instantiate
/// and DontDestroyOnLoad.
/// </summary>
public class SoundManager : ScriptableObject {

    /// <summary>
    /// Unity's null comparison treats a destroyed component as null, so the getters look the object
    /// up again after destruction.
    /// </summary>
    private static BgmPlayer _bgmPlayer = null;
    private static SePlayer _sePlayer = null;

    /// <summary>
    /// Resets all three volumes to 1.0, updating each player and its keys only when that player is
    /// obtained.
    /// </summary>
    public static void SetDefaultVolume()
    {
        BgmPlayer player = GetBgmPlayer();
        SePlayer se = GetSePlayer();
        if (player != null)
        {
            player.SetUserBGMVolume(1.0f);
            PlayerPrefs.SetFloat("BGMVol", 1.0f); 
        }
        if (se != null)
        {
            se.SetUserSEVolume(1.0f);
            se.SetUserVoiceVolume(1.0f);
            PlayerPrefs.SetFloat("SEVol", 1.0f);
            PlayerPrefs.SetFloat("VoiceVol", 1.0f);
        }
    }
    /// <summary>
    /// Applies stored volumes, writing 1.0 for any missing key so that later reads find it.
    /// </summary>
    public static void SetSavedVolume()
    {
        BgmPlayer player = GetBgmPlayer();
        SePlayer se = GetSePlayer();
        float vol = 0.0f;

        // BGM
        if (PlayerPrefs.HasKey("BGMVol"))
        {
            vol = PlayerPrefs.GetFloat("BGMVol");
        }
        else
        {
            vol = 1.0f;
            PlayerPrefs.SetFloat("BGMVol", vol);
        }
        player.SetUserBGMVolume(vol);
        // SE
        if (PlayerPrefs.HasKey("SEVol"))
        {
            vol = PlayerPrefs.GetFloat("SEVol");
        }
        else
        {
            vol = 1.0f;
            PlayerPrefs.SetFloat("SEVol", vol);
        }
        se.SetUserSEVolume(vol);
        // Voice
        if (PlayerPrefs.HasKey("VoiceVol"))
        {
            vol = PlayerPrefs.GetFloat("VoiceVol");
        }
        else
        {
            vol = 1.0f;
            PlayerPrefs.SetFloat("VoiceVol", vol);
        }
        se.SetUserVoiceVolume(vol);
    }

    // BGMプレイヤー取得
    public static BgmPlayer GetBgmPlayer()
    {
        if (_bgmPlayer == null)
        {
            var bgmPlayerGo = GameObject.Find("BGMPlayer");
            if (bgmPlayerGo == null)
            {
                bgmPlayerGo = Instantiate(Resources.Load("Sound/BGMPlayer")) as GameObject;
                bgmPlayerGo.name = "BGMPlayer";

                // シーンを切り替わっても破棄されないようにする
                DontDestroyOnLoad(bgmPlayerGo);
            }

            _bgmPlayer = bgmPlayerGo.GetComponent<BgmPlayer>();
        }
        return _bgmPlayer;
    }
    // SEプレイヤー取得
    public static SePlayer GetSePlayer()
    {
        if (_sePlayer == null)
        {
            var sePlayerGo = GameObject.Find("SEPlayer");
            if (sePlayerGo == null)
            {
                string s = "Sound/SEPlayer";
                sePlayerGo = Instantiate(Resources.Load(s)) as GameObject;
                sePlayerGo.name = "SEPlayer";

                // シーンを切り替わっても破棄されないようにする
                DontDestroyOnLoad(sePlayerGo);
            }

            _sePlayer = sePlayerGo.GetComponent<SePlayer>();
        }
        return _sePlayer;
    }
    /// <summary>
    /// Returns the cache without searching or creating, so it is null until GetSePlayer has run.
    /// </summary>
    public static SePlayer GetSePlayerNoMake()
    {
        return _sePlayer;
    }
}
