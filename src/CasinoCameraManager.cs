/*
 * Shakes the attached camera up and down with a fading motion around the position it had at Awake,
 * and converts points between this world camera and a separate GUI camera. Awake registers the
 * first instance as the one Get returns, caches the default pose and rescales the field of view by
 * screen aspect. Update rebuilds the position every frame from the cached default plus the shake
 * offset, so any other movement of this transform is overwritten. SetShake starts a shake that
 * Update counts down.
 */
using UnityEngine;

public class CasinoCameraManager : MonoBehaviour {

	private Camera				m_Camera;
	private Transform			m_Transform;
	private Vector3				m_DefaultPosition;
	private Vector3				m_DefaultForward;
	private NGUIRootCustom		m_RootCustom;

	static private CasinoCameraManager _mgr = null;

	public bool	m_ShakeFlag;
	public float m_ShakeCount;
	public float m_ShakeCountMax = 1.0f;
	public float m_ShakeScale = 1.0f;
	public float m_ShakePower = 0.2f;
	public float m_ShakeCycle1 = 5000.0f;
	public float m_ShakeCycle2 = 13000.0f;
	public float m_ShakeCycle2Scale = 0.1f;

	public Camera					m_GuiCamera;

	//シングルトン化
	private void Awake()
	{
		// Only the first instance is registered; a later one still initializes itself, but Get
		// keeps returning the first until OnDestroy clears it.
		if( _mgr == null )
		{
			_mgr = this;
		}

		m_Camera = GetComponent<Camera>();
		m_Transform = transform;
		m_DefaultPosition = m_Transform.position;
		m_DefaultForward = m_Transform.forward;
		// The factor is height/width*1.5, e.g. 1920x1080 gives 0.5625*1.5 = 0.84375, so 60 becomes
		// 50.625; a 960x640 screen keeps it unchanged.
		float w = (float) Screen.height / (float) Screen.width * 1.5f * m_Camera.fieldOfView;
		m_Camera.fieldOfView = w;

		// Needs m_GuiCamera assigned with a parent transform; if that parent lacks NGUIRootCustom,
		// GetGUIWidth returns 0.
		m_RootCustom = m_GuiCamera.transform.parent.GetComponent<NGUIRootCustom>();
	}

	static public CasinoCameraManager Get()
	{
		return _mgr;
	}

	void Update()
	{
		Vector3		offset = Vector3.zero;

		//シェイク
		if( m_ShakeFlag )
		{
			m_ShakeCount -= Time.deltaTime;
			if( m_ShakeCount > 0.0f )
			{
				// The amplitude fades linearly, e.g. time 1 and 0.25 s elapsed gives count 0.75,
				// so the first wave peaks at 0.2*0.75 = 0.15 times m_ShakeScale.
				float scale = m_ShakeCount / m_ShakeCountMax;
				// Both waves are sines of the remaining time with the cycle converted from degrees
				// to radians; the second is weighted by m_ShakeCycle2Scale, and only y moves.
				offset.y += ( m_ShakePower * scale ) * Mathf.Sin( m_ShakeCycle1 * 0.017453292f * m_ShakeCount ) * m_ShakeScale;
				offset.y += ( m_ShakePower * scale ) * m_ShakeCycle2Scale * Mathf.Sin( m_ShakeCycle2 * 0.017453292f * m_ShakeCount ) * m_ShakeScale;
			}
			else
			{
				m_ShakeFlag = false;
			}
		}

		m_Transform.position = m_DefaultPosition + offset;
	}

	void OnDestroy()
	{
		//シングルトン化
		_mgr = null;
	}


	//揺れ設定
	public void SetShake( float time, float scale )
	{
		m_ShakeFlag = true;
		// A time of zero or less ends the shake on the next Update without moving the camera, so
		// the division never sees a zero maximum.
		m_ShakeCountMax = m_ShakeCount = time;
		m_ShakeScale = scale;
	}

	public Camera GetCamera()
	{
		return m_Camera;
	}

	public Camera GetGuiCamera()
	{
		return m_GuiCamera;
	}

	//GUI座標系からワールド座標系へ変換
	public Vector3 GetPositionGuiToWorld( Vector3 pos )
	{
		// The screen z from the GUI camera is used by the world camera as the distance in front of
		// it.
		Vector3		screenPos = m_GuiCamera.WorldToScreenPoint( pos );
		Vector3		worldPos = m_Camera.ScreenToWorldPoint( screenPos );
		return worldPos;
	}
	//ワールド座標系へ変換
	public Vector3 GetPositionScreenToWorld( Vector3 pos )
	{
		Vector3		worldPos = m_Camera.ScreenToWorldPoint( pos );
		return worldPos;
	}
	//ワールド座標系からGUI座標系へ変換
	public Vector3 GetPositionWorldToGui( Vector3 pos )
	{
		Vector3		screenPos = m_Camera.WorldToScreenPoint( pos );
		Vector3		worldPos = m_GuiCamera.ScreenToWorldPoint( screenPos );
		return worldPos;
	}

	//GUIの基準サイズ
	public float GetGUIWidth()
	{
		float width = 0.0f;
		if( m_RootCustom )
		{
			width = m_RootCustom.manualWidth;
		}
		return width;
	}
}
