/*
 * Keeps the main camera's field of view matched to the screen shape and moves the camera by shake
 * and zoom offsets. The first instance to wake becomes the shared instance returned by Get. Every
 * Update recomputes the field of view when the resolution changes, then builds one offset from
 * shake and zoom. It places the camera at the stored default position plus that offset and passes
 * the offset to GroundManager. Other members convert points between GUI, screen and world space
 * through the main camera and m_GuiCamera.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	public float	m_ShakeCountMax = 1.0f;
	public float	m_ShakeScale = 1.0f;
	public float	m_ShakePower = 0.2f;
	public float	m_ShakeCycle1 = 5000.0f;
	public float	m_ShakeCycle2 = 13000.0f;
	public float	m_ShakeCycle2Scale = 0.1f;
	/// <summary>
	/// Screen size the current field of view was computed for. Update recomputes the field of view
	/// whenever Screen.width or Screen.height differs from these values.
	/// </summary>
	private int FovSettingWidth = -1;
    private int FovSettingHeight = -1;

	private Camera		m_Camera;
	private Transform	m_Transform;
	private GameObject	m_myGameObject;

	/// <summary>
	/// Base that each Update adds offsets to. The transform position is overwritten from it every
	/// frame, so a camera moved any other way snaps back unless resetDefaultPosition is called.
	/// </summary>
	private Vector3		m_DefaultPosition;
	private Vector3		m_DefaultForward;

	public Camera	m_GuiCamera;

	public bool		m_ShakeFlag;
	public float	m_ShakeCount;

	/// <summary>
	/// Inspector field of view scaled by 1.5. The field of view actually applied is height divided
	/// by width, times this value.
	/// </summary>
	private float m_orgFov;
	public float	m_ZoomTime;
	/// <summary>
	/// Zoom blend weight applied to m_ZoomVector. SetZoom starts it at 0, and it eases toward 1
	/// while m_ZoomTime is positive.
	/// </summary>
	public float	m_ZoomRate = 1.0f;
	public Vector3	m_ZoomVector;

	private bool	 m_bCameraMove;
	private static CameraManager _mgr = null;

    private NGUIRootCustom m_RootCustom;

    private static Vector3 basic_camera_pos = new Vector3(4.5f, 36.97191f, -28.64468f);
    private static Vector3 basic_camera_forward = new Vector3(0.0f, -0.7669993f, 0.64164793f);


    // properties
    public Transform cachedTransform {
        get { return m_Transform; }
    }

    public GameObject cachedGameObject {
        get { return m_myGameObject; }
    }

    public bool isCameraMove {
        get { return m_bCameraMove; }
    }
    

    // statics
    static internal Vector3 getBasicCameraPos() 
    {
        return basic_camera_pos;
    }

    static internal Vector3 getBasicCameraForward()
    {
        return basic_camera_forward;
    }
    
    /// <summary>
    /// Returns identity when the current forward lies within Mathf.Epsilon squared distance of the
    /// basic forward. Otherwise it returns the rotation that turns the basic forward into the
    /// current one. Needs a live instance from Get.
    /// </summary>
    public static Quaternion getForwardRotationFromBasicCamera()
    {
        Vector3 forward = CameraManager.Get().cachedTransform.forward;
        
        Quaternion qu = Quaternion.identity;

        if( (CameraManager.basic_camera_forward-forward).sqrMagnitude > Mathf.Epsilon) 
        { 
            qu = Quaternion.FromToRotation(basic_camera_forward, forward);
        }

        return qu;
    }
    
    public void lookCenter(Vector3 pos)
    {
        this.cachedTransform.LookAt(pos, Vector3.up);
    }

    /// <summary>
    /// Call after repositioning the camera, so that Update offsets from the new pose and SetZoom
    /// aims with the new forward.
    /// </summary>
    public void resetDefaultPosition()
    {
        m_DefaultPosition = this.cachedTransform.position;
        m_DefaultForward  = this.cachedTransform.forward;
    }


	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// A later instance keeps its own setup but does not replace the shared reference.
		if (_mgr == null)
		{
			_mgr = this;
		}

		m_Transform		= this.transform;
		m_myGameObject	= gameObject;
		m_Camera		= GetComponent<Camera>();

        FovSettingWidth = Screen.width;
        FovSettingHeight = Screen.height;

        // Example: an inspector field of view of 60 gives m_orgFov 90. At 1920x1080 the result is
        // 1080/1920*90 = 50.625, and at 1080x1920 it is 160.
        m_orgFov = 1.5f * m_Camera.fieldOfView;
        float fov = (float)FovSettingHeight / (float)FovSettingWidth * m_orgFov;
        m_Camera.fieldOfView = fov;
        

        // デバイスが出力した実際のaspectによって、cameraのfovを再設定する
        m_Camera.aspect = (float)FovSettingWidth / (float)FovSettingHeight;


        m_bCameraMove = true;

		m_DefaultPosition = m_Transform.position;
        m_DefaultForward = m_Transform.forward;

        // m_GuiCamera must be assigned and have a parent, or this line throws. The parent may lack
        // NGUIRootCustom, and GetGUIWidth handles that case.
        m_RootCustom = m_GuiCamera.transform.parent.GetComponent<NGUIRootCustom>();
	}
	
	/// <summary>
	/// get
	/// </summary>
	/// <returns></returns>
	public static CameraManager Get()
	{
		return _mgr;
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
        bool move_flag = false;

        // カメラのfovをデバイスが出力したaspectによって再設定する
        if (m_Camera != null)
        {
            // Runs on rotation or window resize. It repeats the field of view and aspect math from
            // Awake, hands this camera to GroundManager, and counts the frame as a move.
            if (FovSettingWidth != Screen.width || FovSettingHeight != Screen.height)
            {
                FovSettingWidth = Screen.width;
                FovSettingHeight = Screen.height;

                float fov = (float)FovSettingHeight / (float)FovSettingWidth * m_orgFov;
                m_Camera.fieldOfView = fov;


                // デバイスが出力した実際のaspectによって、cameraのfovを再設定する
                m_Camera.aspect = (float)FovSettingWidth / (float)FovSettingHeight;

                // 走者描画用描画テクスチャをアスペクトによって調整しなおす
                GroundManager.Get().setRenderTextureCamera(this);

                move_flag = true;
            }
        }


        Vector3 mov = Vector3.zero;

		// 振動
        if (m_ShakeFlag == true) 
        {
			m_ShakeCount -= Time.deltaTime;

			if (m_ShakeCount > 0)
			{
				// pow falls linearly from 1 to 0 as the count runs out. Each sine's phase is its
				// cycle in degrees per second times the remaining time. Example: time 1 and count
				// 0.5 give a main amplitude of 0.2*0.5*scale = 0.1*scale, plus a second term at a
				// tenth of that.
				float pow = m_ShakeCount / m_ShakeCountMax;
				float scale = m_ShakeScale;
				
				mov.y += m_ShakePower * pow * Mathf.Sin(m_ShakeCycle1 * Mathf.Deg2Rad * m_ShakeCount) * scale;
				mov.y += m_ShakePower * pow * m_ShakeCycle2Scale * Mathf.Sin(m_ShakeCycle2 * Mathf.Deg2Rad * m_ShakeCount) * scale;
				move_flag = true;
			}
			else
			{
				// Once the count reaches zero the shake adds nothing, and this flag is cleared.
				m_ShakeFlag = false;
			}
		}
		
		// ズーム
		if (m_ZoomTime > 0f)
		{
			m_ZoomTime -= Time.deltaTime;

			// Closes 10% of the remaining gap to 1 each frame (0, 0.1, 0.19, 0.271…). The easing
			// speed therefore depends on frame rate, not on m_ZoomTime.
			m_ZoomRate += (1.0f - m_ZoomRate) * 0.1f;

			mov += m_ZoomVector * m_ZoomRate;
			move_flag = true;
		}
		else if (m_ZoomRate != 0f)
		{
			// After the zoom time ends, or after ResetZoom, the rate decays 10% per frame. It
			// snaps to 0 at or below Mathf.Epsilon, which stops this branch.
			m_ZoomRate += (0f - m_ZoomRate) * 0.1f;
			if (m_ZoomRate <= Mathf.Epsilon)
			{
				m_ZoomRate = 0f;
			}
			mov += m_ZoomVector * m_ZoomRate;
			move_flag = true;
		}

		// True only on frames where a resize, shake or zoom contributed to the offset.
		m_bCameraMove = move_flag;

        // 動きを反映
        m_Transform.position = m_DefaultPosition + mov;

        // 「背景」に動きを通知
        GroundManager.Get().mainCameraOffset(ref mov);

    }
	
	/// <summary>
	/// 停止
	/// </summary>
	private void OnDestroy()
	{
		// Clears the shared reference, so Get returns null afterwards.
		_mgr = null;
	}
	
	/// <summary>
	/// 振動させる
	/// </summary>
	public void SetShake(float time, float scale)
	{
		m_ShakeFlag = true;
		// The time becomes both the countdown and the normalizer, so the shake starts at full
		// strength. Calling again mid-shake restarts it.
		m_ShakeCountMax = m_ShakeCount = time;
		m_ShakeScale = scale;
	}
	
	/// <summary>
	/// ズームさせる
	/// </summary>
	public void SetZoom(Vector3 pos, float time)
	{
		m_ZoomTime = time;
		m_ZoomRate = 0f;
		// At a rate of 1 the camera ends at pos minus 30 units along the default forward, since
		// the default position cancels out.
		m_ZoomVector = pos - m_DefaultForward * 30.0f - m_DefaultPosition;
	}

	/// <summary>
	/// ズームをもとに戻す
	/// </summary>
	public void ResetZoom()
	{
		// Only stops the ease in. The vector is kept until the rate has decayed to 0.
		m_ZoomTime = 0f;
	}

	/// <summary>
	/// カメラを取得する
	/// </summary>
	public Camera GetCamera()
	{
		return m_Camera;
	}
	
	/// <summary>
	/// GUIカメラを取得する
	/// </summary>
	public Camera GetGuiCamera()
	{
		return m_GuiCamera;
	}
	
	/// <summary>
	/// GUI座標をワールド座標に変換する
	/// </summary>
	public Vector3 GetPositionGuiToWorld(Vector3 pos)
	{
		// Projects through the GUI camera to screen space, then unprojects with the main camera.
		// The screen point's z, a distance from the GUI camera, is reused as the depth from the
		// main camera.
		Vector3 p = m_GuiCamera.WorldToScreenPoint(pos);
		Vector3 w = m_Camera.ScreenToWorldPoint(p);
		
		return w;
	}
	
	/// <summary>
	/// スクリーン座標をワールド座標に変換する
	/// </summary>
	public Vector3 GetPositionScreenToWorld(Vector3 pos)
	{
		Vector3 w = m_Camera.ScreenToWorldPoint(pos);
		
		return w;
	}
	
	public Vector3 GetPositionWorldToGui(Vector3 pos)
	{
		// Reverse path: main camera to screen, then GUI camera back to world, again carrying z
		// across.
		Vector3 s = m_Camera.WorldToScreenPoint(pos);
		Vector3 g = m_GuiCamera.ScreenToWorldPoint(s);
		
		return g;
	}

    /// <summary>
    /// guiの横サイズを返す
    /// </summary>
    public float GetGUIWidth()
    {
        float width = 0.0f;
        // Returns 0 when the GUI camera's parent has no NGUIRootCustom.
        if (m_RootCustom)
        {
            width = m_RootCustom.manualWidth;
        }
        return width;
    }

    // スクリーン一杯に表示したいオブジェクトの中心からの半径を変えずに、メインカメラの向きが変わった時に
    // fovを指定するための関数　スマホベゼルが見えてしまうのを押さえるために使う
    public static float calcFov(Transform camera, Transform target, float target_radius)
    {
        float result = 0.0f;

        Vector3 pos = camera.position;
        Vector3 tpos = target.position;

        float distance = (tpos - pos).magnitude;

        // Gives the angle in degrees between the line to the target and a point target_radius off
        // to its side. Example: radius 10 at distance 10 gives atan(1) = 45.
        result = Mathf.Rad2Deg * Mathf.Atan(target_radius / distance);
   
        return result;
    }

}
