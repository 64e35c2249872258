/*
 * Shows one quest entry of the stage list: title, icon, stage info, point rate, boss difficulty
 * tag and rewards, with bright and dimmed color sets plus tweens for appearing and selection.
 * Initialize fills the widgets from a master stage, decides playability from cleared levels and
 * caches every child label, sprite and texture. Update keeps retrying the icon texture until it
 * loads. While the open alpha tween runs, Update also copies its alpha onto the cached widgets. A
 * tap reaches the parent as SelectUzuQuest only for a playable entry that is the stored selected
 * stage, after the choice is written to DataManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class UzuListItem : MonoBehaviour
{
    public enum State
    {
        None,
        Hide,
        Show,
    };

    private const float StageDipsCount = 3.0f;

    /// <summary>
    /// Dim color for an unselected entry; the icon uses a lighter grey of 146.
    /// </summary>
    private static readonly Color Gray = new Color( 115.0f / 255.0f, 115.0f / 255.0f, 115.0f / 255.0f);

    [SerializeField] private TweenScale _tweenSelectScale;
    [SerializeField] private TweenPosition _tweenStageOpenPos;
    [SerializeField] private TweenScale _tweenStageOpenScale;
    [SerializeField] private TweenAlpha _tweenStageOpenAlpha;
    [SerializeField] private TweenColor _tweenStageOpenColor;
    [SerializeField] private UISprite _baseSprite;
    [SerializeField] private UITexture _questIcon;
    [SerializeField] private UILabel _questTitle;
    [SerializeField] private QuestStageInfo _stageInfo;
    [SerializeField] private UILabel _pointRateTag;
    [SerializeField] private UILabel _pointRate;
    [SerializeField] private UILabel _pointRateUpTag;
    [SerializeField] private GameObject _bossDiffTag;
    [SerializeField] private UISprite _bossDiffTagBase;
    [SerializeField] private UILabel _bossDiffLabel;
    [SerializeField] private UzuQuestReward _uzuReward;
    [SerializeField] private GameObject _nullEffect;

    // Parent
    private GameObject _parent = null;
    
    // Map texture manager
    private MapTextureManager _mapTexManager;
    private UzuMasterStage _masterStage;
    private UzuStageOpenEffect _bringInEffect;
    private string _questName;
    private string _iconTexName;
    private bool _isPlayable;
    /// <summary>
    /// Set by each BringIn call; the cached effect plays only while it is true.
    /// </summary>
    private bool _isBringInEffect;

    // For effect
    List<UILabel> _childrenLabelList;
    List<UISprite> _childrenSpriteList;
    List<UITexture> _childrenTextureList;
	
    public void Initialize(GameObject parent,  MapTextureManager mapTexManager, string questBaseName, int bossId, UzuMasterStage masterStage, UzuUserData userData, UzuUserData newUserData)
    {
        _mapTexManager = mapTexManager;
        _parent = parent;
        _masterStage = masterStage;
        _questName = masterStage.title;
        _questTitle.text = _questName;
        // Squeezes the title horizontally when it is wider than the label's line width.
        AdjustLabelFontSizeWide(_questTitle);

        //バトル情報からいただく
        string bgName = string.Empty;
        int bgId = 0;

        // The content only gates use of the stage's bg. Without content, bgId stays 0 and
        // GetBgName receives 0.
        UzuMasterContentData content = DataManager.Uzu.GetMasterContent(DataManager.Uzu.NowUzuId, DataManager.Uzu.NowUzuScheduleId);
        if (content != null)
        {
            bgId = masterStage.bg;
        }

        bgName = DataManager.battleinfo.GetBgName(bgId);

        //進行度、敵背景名（戦闘アセット名）はここ
        _stageInfo.Initialize(masterStage.difficulty, bgName, StageDipsCount);

        // Stage icon texture.
        int iconSpNum = 0;
        // Only boss stages use bossId in the icon lookup; other stages use number 0.
        if (masterStage.boss_flag)
        {
            iconSpNum = bossId;
        }
        _iconTexName = mapTexManager.GetUzuIconTexName(MapTextureManager._iconIdUzu, iconSpNum, masterStage.boss_flag);
        // Falls back to number 0 when the computed name is not a known icon, keeping the boss
        // flag.
        if (!mapTexManager.IsUzuIconTextureName(_iconTexName))
        {
            _iconTexName = mapTexManager.GetUzuIconTexName(MapTextureManager._iconIdUzu, 0, masterStage.boss_flag);
        }

        // The icon stays hidden until a texture exists. Update keeps asking the texture manager
        // and shows the icon once it loads.
        _questIcon.enabled = false;
        _questIcon.mainTexture = mapTexManager.GetUzuIconTexture(_iconTexName);
        if (_questIcon.mainTexture != null)
        {
            _questIcon.enabled = true;
        }

        // 巣窟ポイント
        _pointRate.text = masterStage.home_rate + "%";
        AdjustLabelFontSizeWide(_pointRate);

        // Playable when the stage's required cleared level is no higher than the user's: required
        // 3 with user 3 is playable, 4 is not. SetSelected later replaces this flag.
        if (masterStage.cleared_lv <= userData.cleared_lv)
        {
            _isPlayable = true;
        }
        else
        {
            _isPlayable = false;
        }

        //BOSS難易度
        bool hasBossDiffData = false;
        if(masterStage.boss_flag)
        {
            int count = masterStage.df_icon;
            // df_icon picks the boss difficulty set, and the tag is shown only when such a set
            // exists.
            var set = daUzu.GetBossDifficultSet(count);
            if(set != null)
            {
                _bossDiffLabel.text = set._word;
                hasBossDiffData = true;
            }
        }
        _bossDiffTag.SetActive(hasBossDiffData);
		
        // Clear state comes from newUserData, while playability above used userData.
        bool isClear = newUserData.IsClear(masterStage.stage);
        _uzuReward.Initialize(masterStage.reward, isClear);

        // Caching runs after all setup above. Children added later, such as the BringIn effect,
        // are not in the lists. Inactive children are also left out, as GetComponentsInChildren
        // skips them by default.
        SetChildrenForEffect();
	}

    void SetChildrenForEffect()
    {
        _childrenLabelList = new List<UILabel>();
        var labels = gameObject.GetComponentsInChildren<UILabel>();
        if (labels != null)
        {
            foreach (UILabel label in labels)
            {
                _childrenLabelList.Add(label);
            }
        }
        _childrenSpriteList = new List<UISprite>();
        var sprites = gameObject.GetComponentsInChildren<UISprite>();
        if (sprites != null)
        {
            foreach (UISprite sprit in sprites)
            {
                _childrenSpriteList.Add(sprit);
            }
        }
        _childrenTextureList = new List<UITexture>();
        var textures = gameObject.GetComponentsInChildren<UITexture>();
        if (textures != null)
        {
            foreach (UITexture texture in textures)
            {
                _childrenTextureList.Add(texture);
            }
        }
    }

    private void AdjustLabelFontSizeWide(UILabel label)
    {
        // 最大幅
        int maxW = label.lineWidth;
        // Printed width of the text in font units; multiplied by the Y scale it gives the
        // on-screen width.
        Vector2 testV2 = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.None);
        Vector3 newScale = label.cachedTransform.localScale;

        float sssss = newScale.y * testV2.x;
        // If the scaled width passes lineWidth, X shrinks in proportion. For example, Y scale 24
        // and printed width 20 give 480; with lineWidth 360, X becomes 24 * 0.75 = 18. Otherwise X
        // is reset to Y.
        if (sssss > maxW)
        {
            newScale.x = newScale.y * (maxW / sssss);
        }
        else
        {
            newScale.x = newScale.y;
        }

        label.cachedTransform.localScale = newScale;
    }

    void Update()
    {
        if (_questIcon.mainTexture == null)
        {
            Texture2D tempTexture = _mapTexManager.GetUzuIconTexture(_iconTexName);
            if (tempTexture != null)
            {
                _questIcon.mainTexture = tempTexture;
                _questIcon.enabled = true;
            }
        }

        // Follows the open alpha tween while it is active and enabled, so the whole entry fades
        // with it.
        if (_tweenStageOpenAlpha.isActiveAndEnabled)
        {
            float alpha = _tweenStageOpenAlpha.alpha;
            SetChildrenAlpha(alpha);
        }
    }

    void SetChildrenAlpha(float alpha)
    {
        if (_childrenLabelList != null)
        {
            foreach (UILabel label in _childrenLabelList)
            {
                // Labels take the alpha on both the effect color and the main color.
                Color color = label.effectColor;
                color.a = alpha;
                label.effectColor = color;
                color = label.color;
                color.a = alpha;
                label.color = color;
            }
        }
        if (_childrenSpriteList != null)
        {
            foreach (UISprite sprite in _childrenSpriteList)
            {
                Color color = sprite.color;
                color.a = alpha;
                sprite.color = color;
            }
        }
        if (_childrenTextureList != null)
        {
            foreach (UITexture texture in _childrenTextureList)
            {
                Color color = texture.color;
                color.a = alpha;
                texture.color = color;
            }
        }
    }

    /// <summary>
    /// ステートセット
    /// </summary>
    /// <param name="state">Visibility flag.</param>
    public void SetState(State state)
    {
        switch (state)
        {
            case State.None:
                break;

            case State.Hide:
                // Hide and Show differ only in the flag passed to ResetForward on the open scale
                // and alpha tweens; None leaves them untouched.
                _tweenStageOpenScale.ResetForward(true);
                _tweenStageOpenAlpha.ResetForward(true);
                break;

            case State.Show:
                _tweenStageOpenScale.ResetForward(false);
                _tweenStageOpenAlpha.ResetForward(false);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// クエスト選択
    /// </summary>
    void OnTapQuest(GameObject obj)
    {
        if (!_isPlayable)
        {
            return;
        }

        // Only the entry matching DataManager's selected stage number reacts, so a tap on any
        // other entry does nothing here.
        if (_masterStage.stage == DataManager.Uzu.SelectedStageNo && _isPlayable)
        {
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            _mapTexManager.SetSelectedQuestIcon((Texture2D)_questIcon.mainTexture);
            int uzuId = DataManager.Uzu.NowUzuId;
            int areaId = DataManager.Uzu.NowUzuAreaId;
            int scheduleId = DataManager.Uzu.NowUzuScheduleId;
            var master = DataManager.Uzu.GetUzuMaster(uzuId);
            // The area number comes from the map's selected schedule, while the content uses the
            // current schedule. Without that schedule, areaCpNo stays 0.
            var masterSchedule = master.GetMasterSchedule(DataManager.Uzu.MapSelectedScheduleId);
            int areaCpNo = 0;
            if(masterSchedule != null)
            {
                areaCpNo = masterSchedule.data.home;
            }
            var content = DataManager.Uzu.GetMasterContent(uzuId, scheduleId);
            // Without content for the current schedule there is no key setting, so the tap is ignored.
            if (content == null)
            {
                return;
            }
            // The choice, including the key cost use_key, is stored before the parent is told.
            DataManager.Uzu.SetSelectedUzuInfo(uzuId, areaId, scheduleId, _questName, _masterStage.stage, areaCpNo, _masterStage.home_rate, content.use_key);
            _parent.SendMessage("SelectUzuQuest");
        }
    }

    /// <summary>
    /// リストアイテム選択
    /// </summary>
    /// <param name="selected">If set to <c>true</c> selected.</param>
    public void SetSelected(bool selected)
    {
        // Selection also sets _isPlayable, true when selected and false otherwise, replacing the
        // value from Initialize.
        if (selected)
        {
            _baseSprite.color = Color.white;
            _questIcon.color = Color.white;
            _questTitle.color = Color.white;
            _stageInfo.SetColor(QuestStageInfo.ColorMode.Default);
            _bossDiffTagBase.color =  Color.white;
            _pointRateTag.color = new Color(206.0f / 255.0f, 181.0f / 255.0f, 242.0f / 255.0f);
            _pointRate.color = new Color(227.0f / 255.0f, 53.0f / 255.0f, 106.0f / 255.0f);
            _pointRateUpTag.color = new Color(227.0f / 255.0f, 53.0f / 255.0f, 106.0f / 255.0f);
            if(_masterStage.boss_flag)
            {
                int count = _masterStage.df_icon;
                var set = daUzu.GetBossDifficultSet(count);
                if(set != null)
                {
                    // Boss difficulty label colors come from the same set as its text:
                    // _selectedColor here and _hideColor when dimmed.
                    _bossDiffLabel.color = set._selectedColor;
                }
            }
            _uzuReward.SetSelected(selected);

            _isPlayable = true;
        }
        else
        {
            _baseSprite.color = Gray;
            _questIcon.color = new Color(146.0f / 255.0f, 146.0f / 255.0f, 146.0f / 255.0f);
            _questTitle.color = Gray;
            _stageInfo.SetColor(QuestStageInfo.ColorMode.Dark);
            _bossDiffTagBase.color = Gray;
            _pointRateTag.color = new Color(111.0f / 255.0f, 97.0f / 255.0f ,131.0f/ 255.0f);
            _pointRate.color = new Color(104.0f / 255.0f, 24.0f / 255.0f,  48.0f / 255.0f);
            _pointRateUpTag.color = new Color(104.0f / 255.0f, 24.0f / 255.0f, 48.0f / 255.0f);
            if(_masterStage.boss_flag)
            {
                int count = _masterStage.df_icon;
                var set = daUzu.GetBossDifficultSet(count);
                if(set != null)
                {
                    _bossDiffLabel.color = set._hideColor;
                }
            }
            _uzuReward.SetSelected(selected);

            _isPlayable = false;
        }
    }

    /// <summary>
    /// 選択時のスケールアニメ初期化
    /// </summary>
    public void SetScaleTween(bool select)
    {
        // The tween starts from the current scale, so a change mid-animation continues from where
        // the entry is. It heads to 1.1 when selected and 1.0 otherwise; only X and Y are set.
        _tweenSelectScale.from.x = this.transform.localScale.x;
        _tweenSelectScale.from.y = this.transform.localScale.y;

        if (select)
        {
            _tweenSelectScale.to.x = 1.1f;
            _tweenSelectScale.to.y = 1.1f;
        }
        else
        {
            _tweenSelectScale.to.x = 1.0f;
            _tweenSelectScale.to.y = 1.0f;
        }

        _tweenSelectScale.Reset();
    }

    /// <summary>
    /// 選択時のスケールアニメ再生
    /// </summary>
    public void PlayScaleTween(bool forward)
    {
        _tweenSelectScale.Play(forward);
    }
	
    public void BringIn(bool effect, float delay, bool se)
    {
        _isBringInEffect = effect;
        // The effect object is created once and reused by later calls; the boss prefab is chosen
        // only at that first creation.
        if (_bringInEffect == null)
        {
            string prefabPath = "Effect/Prefab/Uzu_OpenStageEffect";
            if (_masterStage != null && _masterStage.boss_flag)
            {
                prefabPath = "Effect/Prefab/Uzu_OpenStageEffect_Boss";
            }
            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            var eff = NGUITools.AddChild(_nullEffect, prefab);
            _bringInEffect = eff.GetComponent<UzuStageOpenEffect>();
        }

        // With effect false, the object is still created but not activated or played, while the
        // open tweens below still run.
        if (_bringInEffect != null && _isBringInEffect)
        {
            _bringInEffect.gameObject.SetActive(true);
            // A null name is passed when se is false; boss stages otherwise get their own opening
            // sound.
            string seName = null;
            if (se)
            {
                if (_masterStage != null && _masterStage.boss_flag)
                {
                    seName = "SE_UZU_STAGE10_OPEN";
                } 
                else
                {
                    seName = "SE_UZU_STAGE_OPEN";
                }
            }
            _bringInEffect.Initialize(seName);
            _bringInEffect.ShowEffect();
        }

        // Scale and alpha share one delay, so the entry grows and fades in together.
        _tweenStageOpenScale.delay = delay;
        _tweenStageOpenScale.Play(true);
        _tweenStageOpenAlpha.delay = delay;
        _tweenStageOpenAlpha.Play(true);
    }

    /// <summary>
    /// スライドアニメーション終了
    /// </summary>
    private void TweenSlideFinish()
    {
    }

    public bool IsEffectPlaying()
    {
        // Reports false until BringIn has created the effect.
        if (_bringInEffect == null)
        {
            return false;
        }
        return _bringInEffect.IsPlaying();
    }
}
