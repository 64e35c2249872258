/*
 * Blends the colour of every material under the object from a start colour to a target colour over
 * a set time. Time is measured in real time, so Time.timeScale does not affect it. Awake leaves
 * the object transparent and inactive, and FadeStart activates it. Update then advances the fade
 * and finally destroys or hides the object.
 */
using UnityEngine;

/// <summary>
/// フェード用オブジェクト
/// </summary>
public class FadeObject : MonoBehaviour
{
	private Renderer[] m_RendererList;
	private Transform m_myTransform;
	private Collider m_Collider;
	private float m_Time;
	private float m_TimeMax;
	private float m_PreTime;
	private Color m_StartColor;
	private Color m_TargetColor;
	private bool m_EndDestroy;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		m_RendererList = gameObject.GetComponentsInChildren<Renderer>();
		m_myTransform = transform;
		// Awake, FadeStart and the end of a fade toggle this collider together with the object's
		// active state.
		m_Collider = GetComponent<Collider>();
		m_Time = m_TimeMax = 0.0f;
		m_PreTime = Time.realtimeSinceStartup;
		m_StartColor = new Color(0, 0, 0, 0);
		m_TargetColor = new Color(0, 0, 0, 0.5f);
		m_EndDestroy = false;
		SetColor( m_StartColor );
		gameObject.SetActive( false );
		m_Collider.enabled = false;
	}

	/// <summary>
	/// フェード開始
	/// </summary>
	/// <param name="time">フェード時間</param>
	/// <param name="start">なに色からスタートさせるか</param>
	/// <param name="target">なに色になるか</param>
	/// <param name="endDestroy">フェード終了で削除するか</param>
	public void FadeStart(float time, Color start, Color target, bool endDestroy)
	{
		m_Time = m_TimeMax = time;
		// Resetting the reference time keeps time spent before the start out of the first step.
		m_PreTime = Time.realtimeSinceStartup;
		m_StartColor = start;
		m_TargetColor = target;
		m_EndDestroy = endDestroy;
		gameObject.SetActive(true);
		m_Collider.enabled = true;
	}

	/// <summary>
	/// 色設定
	/// </summary>
	/// <param name="col"></param>
	public void SetColor(Color col)
	{
		foreach (Renderer ren in m_RendererList)
		{
			foreach (Material mat in ren.materials)
			{
				mat.color = col;
			}
		}
	}

	/// <summary>
	/// 親登録
	/// </summary>
	/// <param name="parent"></param>
	public void SetParent(GameObject parent, float zpos )
	{
		Vector3 scale = m_myTransform.localScale;
		m_myTransform.parent = parent.transform;
		// Restores the local scale held before reparenting, because assigning parent keeps the
		// world scale instead.
		m_myTransform.localScale = scale;
		m_myTransform.localPosition = new Vector3(0, 0, zpos);
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		if (m_TimeMax > 0.0f)
		{
			// タイマー
			m_Time -= Time.realtimeSinceStartup - m_PreTime;
			m_PreTime = Time.realtimeSinceStartup;

			// タイマー消化割合
			float percent = Mathf.Clamp(1.0f - m_Time / m_TimeMax, 0.0f, 1.0f);

			// 色決定
			Color col = (1.0f - percent) * m_StartColor + percent * m_TargetColor;
			SetColor(col);

			// フェード終了
			if (percent >= 1.0f)
			{
				m_Time = m_TimeMax = 0.0f;
				// A finished fade is destroyed if requested; otherwise it is hidden only when the
				// target alpha is zero or below, and stays visible at the target colour.
				if (m_EndDestroy == true)
				{
					// 削除
					Destroy(gameObject);
				}
				else if (m_TargetColor.a <= 0.0f)
				{
					// フェードアウトでなくなった
					gameObject.SetActive(false);
					m_Collider.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// フェード終了チェック
	/// </summary>
	/// <returns></returns>
	public bool isDone()
	{
		// Also true before any fade starts, since m_TimeMax begins at zero.
		return m_TimeMax <= 0.0f;
	}
}
