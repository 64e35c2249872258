/*
 * Shows the remaining challenge count in a label and colors it red with NGUI color tags once it
 * reaches or passes the maximum given to Initialize. After Initialize, Update polls the player's
 * challengeKeyNow every frame and redraws only when it differs from the value shown.
 */
using UnityEngine;

public class UzuChallengeNum : MonoBehaviour
{
    /* エディタ設定項目 */
    [SerializeField] private UILabel _challengeNumLabel;

    /* 内部値 */
    private bool _initialized;
    private int _restNum;
    private int _maxNum;

    // Use this for initialization
    void Awake()
    {
        _initialized = false;
    }

    public void Initialize(int restNum, int maxNum)
    {
        _maxNum = maxNum;
        SetValue(restNum);
        _initialized = true;
    }

    void SetValue(int restNum)
    {
        _restNum = restNum;
        string overTag = string.Empty;
        string overTagClose = string.Empty;

        // At or above the maximum, the number is wrapped in the red tag and closed with [-]; for
        // example, 5 with max 5 shows red, while 4 shows as plain text.
        if (restNum >= _maxNum)
        {
            overTag = NGUIFontColorTag.red;
            overTagClose = "[-]";
        }

        string text = overTag + restNum + overTagClose;
        _challengeNumLabel.text = text;
    }

	/// <summary>
    /// 一定間隔で値をチェックして、更新がかかったらUIも更新する
    /// （親が面倒くさかったのと、値をセットしてすぐ参照が同じフレーム内だと使い回しになるので。。）
    /// </summary>
    void Update()
    {
        // Before Initialize, _maxNum is unset, so polling waits until then.
        if (!_initialized) { return; }
        int num = DataManager.user.player.challengeKeyNow;
        if(_restNum != num) { SetValue(num); }
    }
}
