/*
 * Base class for the category panels that PanelScenario loads and switches between. PanelScenario
 * calls Initialize once after loading, then uses BringIn and Dismiss to show and hide the panel.
 * It drives the clear effect through SetCurrentEffect, IsEffectDone and SetNextEffect. The Unity
 * Start and Update messages are forwarded to OnStart and OnUpdate for subclasses to override. With
 * the default overrides, a clear sequence moves straight to Menu_Next and exits to the map.
 */
using UnityEngine;
public abstract class PanelScenarioBase : MonoBehaviour
{
    public enum MenuType
    {
        SelectEpisode,
        SelectQuest,
        Max,
    }

    //--------------------------------------------------------
    //	Serialize
    //--------------------------------------------------------
    /// <summary>左ページの表示・非表示用オブジェクト</summary>
    public GameObject _nullLeftPages;
    //--------------------------------------------------------
    //	Local Variable
    //--------------------------------------------------------
    protected PanelScenario _panelScenario;
    /// <summary>
    /// Returned by GetMenuType. PanelScenario.ChangeScenario picks its flip side by checking for
    /// SelectQuest.
    /// </summary>
    protected MenuType _type;
    //--------------------------------------------------------
    //	Function Behavior
    //--------------------------------------------------------
    void Start()
    {
        OnStart();
    }
    void Update()
    {
        OnUpdate();
    }

    void OnDestroy()
    {
        // Stops any coroutines this panel started once its object is destroyed.
        StopAllCoroutines();
    }

    //--------------------------------------------------------
    //  継承メソッド
    //--------------------------------------------------------
    /// <summary>親元を設定</summary>
    public virtual void Initialize(PanelScenario panelScenario)
    {
        _panelScenario = panelScenario;
    }

    /// <summary>画面に呼ばれる</summary>
    public virtual void BringIn()
    {
        // The object is activated before SetScenarioPage runs, so the layout code works on an
        // active hierarchy.
        this.gameObject.SetActive(true);
        SetScenarioPage() ;
    }

    /// <summary>画面から消える</summary>
    public virtual void Dismiss()
    {
        // The panel is reset before it is deactivated.
        ResetPanel();
        this.gameObject.SetActive(false);
    }

    /// <summary>レイアウト変更</summary>
    public virtual void SetScenarioPage()
    {
    }

    /// <summary>戻れるか</summary>
    public virtual bool Back()
    {
        // By default the panel dismisses itself and reports that it could go back.
        Dismiss();
        return true;
    }

    /// <summary>左ページの表示切替</summary>
	public virtual void HideLeftPages(bool hide)
    {
        _nullLeftPages.SetActive(!hide);
    }

    /// <summary>右ページスクロールバー非表示</summary>
    public virtual void HideScrollBar()
    {
        // スクロールするものはオーバーライド
    }


    /// <summary>クリックイベント取得用</summary>
	public virtual void SelectMenu(GameObject menuItem)
    {    
    }

    /// <summary>ドラマ再生のイベント取得</summary>
    public virtual void PlayDrama(int index)
    {
    }

    /// <summary>リセット処理</summary>
    public virtual void ResetPanel()
    {
    }

    /// <summary>クリア演出開始</summary>
    public virtual void SetCurrentEffect()
    {
    }

    /// <summary>クリア演出進行</summary>
    public virtual bool SetNextEffect()
    {
        // true means another effect step was started, which PanelScenario handles by moving to
        // Menu_Next.
        return true;
    }

    /// <summary>演出完了チェック</summary>
    public virtual bool IsEffectDone()
    {
        return true;
    }

    /// <summary>メニュー取得</summary>
    public virtual MenuType GetMenuType()
    {
        return _type;
    }

    /// <summary>Start処理</summary>
    protected virtual void OnStart()
    {
    }
    /// <summary>Update処理</summary>
    protected virtual void OnUpdate()
    {
    }
}
