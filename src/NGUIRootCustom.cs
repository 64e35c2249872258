/*
 * Recomputes the UIRoot's fixed-size height whenever the screen resolution changes, checked every
 * frame.
 */
using UnityEngine;

public class NGUIRootCustom : MonoBehaviour {
	
    public int minimumWidth = 960;
    public int maximumWidth = 1136;
    public int manualWidth=960;
    
    private UIRoot _uiRoot;
    private int setting_width = -1;
    private int setting_height = -1;
 
	private void Awake() {
        _uiRoot = GetComponent<UIRoot>();
	}

	private void Update() {
        CalcUIScale();
	}
    
    /// <summary>
    /// UIRootのスケール設定を変更
    /// </summary>
    public void CalcUIScale() {
        if (_uiRoot != null)
        {
            int h = Screen.height;
            int w = Screen.width;

            // The -1 starting values make the first call always compute.
            if (setting_width != w || setting_height != h)
            {
                setting_width = w;
                setting_height = h;
                // E.g. 1920x1080: width clamps to 1136, height becomes 1080/1920*1136 = 639 unless
                // minimumHeight is larger, and manualWidth comes back to about 1136.
                int widthTemp = Mathf.Clamp(w, minimumWidth, maximumWidth);
                _uiRoot.manualHeight = Mathf.Max((int)((float)h / w * widthTemp), _uiRoot.minimumHeight);
                this.manualWidth=(int)(((float)Screen.width/(float)Screen.height)*(float)_uiRoot.manualHeight);
                _uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
            }
        }
    }
}
