/*
 * Shows the window opened before a raid boss attack. It displays the boss icon, name, clamped HP,
 * soul cost and combo bonuses, and reports the player's choice through a SelectType callback. Each
 * tap handler checks and sets _selected, so only one choice is reported per BringIn. Retire hides
 * the window and opens a yes/no dialog: yes reports Retire, and no brings the window back with the
 * same callback. The Android back key acts as the close button while the window is shown forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PanelCoopRaidFirstWindow : MonoBehaviour
{
	public enum SelectType
	{
		Cancel = 0,
		Normal,
		FullPower,
        Retire,
		Max,
	}

    public UITweener _tweener;

    public UnityEngine.GameObject _touchBlock;

    private System.Action<PanelCoopRaidFirstWindow.SelectType> _callback;

    private bool _destroy;

    private bool _selected;

    public GameObject _nullCommonDialog;

    private PanelCommonDialog _commonDialog;

    private RaidInfo _raidInfo;

    public UITexture _textureBossIcon;

    public UILabel _labelBossName;

    public UILabel _labelHP;

    public UILabel _labelCoopRaidSoulNum;

    public UILabel _labelCoopRaidComboNum;

    public UILabel _labelCoopRaidComboAtk;

    private MapTextureManager _texManager;

    private readonly float _maxWidthName = 220;
    private readonly float _maxWidthDamage = 200;
    private readonly float _maxWidthTime = 140;
    private readonly float _maxWidthHP = 340;

	void Awake()
	{	
        _callback = null;
		_destroy = false;
		_selected = false;
	}

	void Update()
    {
		// Back is ignored while the sequence manager blocks input, before BringIn has set a
		// callback, or after Dismiss has reversed the tween.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
        {
			if (_callback != null &&
				_tweener.direction == AnimationOrTween.Direction.Forward)
            {
				OnTapClose();
			}
		}
	}

    public void Initialize(MapTextureManager mapTexManager, RaidInfo info)
    {
        _texManager = mapTexManager;
        _raidInfo = info;

        // With null info only the manager and info are stored, and every label keeps its previous
        // text.
        if (info == null)
            return;

        BossParam boss = _raidInfo.boss_param;

        //ボスアイコン
        string texName = _texManager.GetIconTexName(boss.boss_eneid);
        // Comparing the texture name avoids replacing an icon that is already correct.
        if (_textureBossIcon.mainTexture != null && _textureBossIcon.mainTexture.name == texName)
        {
            //すでにその種類のアイコンが設定されてる場合は何もしない
            _textureBossIcon.enabled = true;
        }
        else
        {
            _textureBossIcon.enabled = false;
            if (_texManager.IsIconTextureExists(texName))
            {
                _textureBossIcon.mainTexture = _texManager.GetIconTexture(texName);
                _textureBossIcon.enabled = true;
            }
            else
            {
                //ダミーアイコンに差し替える
                _textureBossIcon.mainTexture = _texManager.GetDummyIconTex();
                _textureBossIcon.enabled = true;

                AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", texName);
                // The dummy icon stays visible until LoadBossIcon finds the requested texture and
                // swaps it in.
                StartCoroutine("LoadBossIcon", texName);
            }
        }

        if (_raidInfo.isAnger() == true)
        {
            _labelBossName.text = "暴走" + boss.name;
        }
        else
        {
            _labelBossName.text = boss.name + "　Lv." + boss.lv;
        }

        int hp = boss.hp;
        // A negative HP shows as 0, so a boss with hp -50 and hpMax 1000 reads "0/1000".
        if (hp < 0)
        {
            hp = 0;
        }
        _labelHP.text = hp + "/" + boss.hpMax;
        
        //UIラベルがはみ出ないよう調整
        Vector3 localScale_HP = _labelHP.cachedTransform.localScale;
        Vector2 size_HP = _labelHP.font.CalculatePrintedSize(_labelHP.text, true, UIFont.SymbolStyle.None);
		float local_x_HP = localScale_HP.y * size_HP.x;
        // For example, y scale 24 and printed width 16 give 384, which is over 340, so x becomes
        // 24 × 340 / 384 = 21.25.
        if (local_x_HP > _maxWidthHP)
        {
            localScale_HP.x = localScale_HP.y * (_maxWidthHP / local_x_HP);
        }
        else
        {
            localScale_HP.x = localScale_HP.y;
        }
        _labelHP.cachedTransform.localScale = localScale_HP;

        int power_now = DataManager.user.player.powerNow;
        // Shows the soul count before and after spending one, never going below zero: 3 shows
        // "3→2" and 0 shows "0→0".
        int power_now_sub = Mathf.Max(0, (power_now - 1));
        _labelCoopRaidSoulNum.text = "消費ソウル " + NGUIFontColorTag.red + "1[-](" + power_now + "→" + power_now_sub + ")";
        
        _labelCoopRaidComboNum.text = _raidInfo.combo_num + "コンボ中！";
       _labelCoopRaidComboAtk.text = "味方の攻撃力＋" + _raidInfo.anger_strength + "％\n開始時マナ＋" + _raidInfo.anger_preset_mana_num;
    }

    IEnumerator LoadBossIcon(string texName)
    {
        Texture2D icon = null;
        while (icon == null)
        {
            // Polls once per frame until the bundle manager returns the requested icon.
            icon = AssetBundleManager.Get().GetObject(typeof(Texture2D), texName, null) as Texture2D;

            yield return null;
        }
        // Disabling and re-enabling around the swap makes the widget pick up the new texture.
        _textureBossIcon.enabled = false;
        _textureBossIcon.mainTexture = icon;
        _textureBossIcon.enabled = true;
        yield return null;
    }

    private void OnTapOK1()
    {
        if (_selected) return;
        // Set before the callback, so repeated taps do nothing until BringIn clears it.
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_callback(SelectType.Normal);
    }

    private void OnTapOK2()
    {
        if (_selected) return;
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _callback(SelectType.FullPower);
    }

    private void OnTapRetire()
    {
        if (_selected) return;
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

        // Hides without destroying, so the no branch below can show the same window again.
        Dismiss(false);

        CreateCommonDialog();
        _commonDialog.SetCommonDialog(
            delegate (bool ret2)
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                {
                    return;
                }

                // The dialog is closed and forgotten for either answer, so CreateCommonDialog
                // makes a new one next time.
                _commonDialog.Dismiss(true);
                _commonDialog = null;

                if (ret2)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_FIX");
                    _callback(SelectType.Retire);
                }
                else
                {
                    SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                    // A null callback keeps the one stored earlier, and BringIn clears _selected
                    // so the buttons work again.
                    BringIn(null);
                }
            },
            PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution",
            "暴走魔神に挑むのをあきらめますか？\n" + NGUIFontColorTag.red + "※暴走魔神はいなくなります[-]",
            true, true);

        _commonDialog.SetOKButtonTxt("はい");
        _commonDialog.SetCancelButtonTxt("いいえ");
    }

    private void OnTapClose()
    {
        if (_selected) return;
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
        _callback(SelectType.Cancel);
    }

	public void BringIn(System.Action<PanelCoopRaidFirstWindow.SelectType> callback)
    {

        // Null means keep the current callback; this is how the retire dialog reopens the window.
        if (callback != null)
        {
            _callback = callback;
        }
		_touchBlock.SetActive(true);
		_tweener.ResetForward();
		_tweener.Play(true);

		_selected = false;
	}

	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(false);
		_tweener.Play(false);
		_destroy = destroy;
	}

	private void TweenEventReceiver()
	{
		if (!_destroy) return;

		if (_tweener.direction != AnimationOrTween.Direction.Forward)
		{
            // Dropping the texture manager reference before destroying the panel.
            _texManager = null;
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}

    /// <summary>
    /// Makes one common dialog under the named parent, reusing it while the field is still set.
    /// </summary>
    void CreateCommonDialog()
    {
        if (_nullCommonDialog == null)
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }
        if (_commonDialog == null)
        {
            GameObject go = NGUITools.AddChild(_nullCommonDialog,
                Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _commonDialog = go.GetComponent<PanelCommonDialog>();
        }
    }

}
