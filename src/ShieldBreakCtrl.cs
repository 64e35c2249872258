/*
 * Breaks a mesh into one object per triangle and flies each piece along a spinning arc until it is
 * destroyed. A kType1 controller, set up by the InitializeBreak methods, builds a child GameObject
 * for every triangle of submesh 0. Each child gets its own ShieldBreakCtrl set up as kType0, and
 * the parent then destroys its own MeshFilter and Renderer. After that the kType1 controller only
 * counts time toward deleting itself. A kType0 controller moves its object from start to end with
 * a sine-shaped height arc, either forward after a delay or backward from the end position.
 */
using UnityEngine;

/*===========================================================================*/
/**
 *	MapObjectShieldBreak用.
 */
/*===========================================================================*/
public class ShieldBreakCtrl : MonoBehaviour
{
	/** 処理用Transform.     */  private Transform   _myTransform;
	
	/** 制御タイプ.         */  private CtrlType    _kType;             //kType0&kType1
	
	/** ディレイ時間.       */  private float       _fShieldBreakDelayTime;
	/** 経過時間.           */  private float       _fShieldBreakPassTime;
	/** 全体時間.           */  private float       _fShieldBreakAllTime = 2.0f;
	/** 開始.               */  private Vector3     _ShieldBreak_StartPos;
	/** 終了.               */  private Vector3     _ShieldBreak_EndPos;
	/** 高さ.               */  private float       _ShieldBreak_height;
	/** 回転量.             */  private Vector3     _ShieldBreak_Rot;
	/** 開始時の角度.       */  private Quaternion  _ShieldBreak_StartRot;
	/** 逆再生フラグ.       */  private bool        _bReverse;
	
	/** オートデリートフラグ.   */  private bool        _bAutoDel = true;
	
	/**
	初期化.
	*/
	public void Awake ()
		{
		// AddComponent runs Awake at once, so each fragment created in breakInitialize1 has this
		// set before its Initialize call; Update treats null as finished.
		_myTransform = transform;
		}
	

	/**
	横飛び初期化.
	@param	fDir_Length == 進む方向
	@param	reverse == 逆再生フラグ　true==現地点から逆再生する
	@param	seed == 挙動パターン
	@param	maxlife == 消えるまでの最大時間
	*/
	public void InitializeFlip ( float fDir_Length , bool reverse , int seed , float maxlife)
		{
		this.flipInitialize( fDir_Length , reverse ,seed , maxlife	);
	
		// Set after flipInitialize so Update runs flipCtrl from the next frame.
		_kType = CtrlType.kType0;//kType0用
		}
	
	/**
	ベクトル指定の横飛び初期化.
	@param	vec == 進む方向
	@param	reverse == 逆再生フラグ　true==現地点から逆再生する
	@param	seed == 挙動パターン
	@param	delay == 開始までのディレイタイム
	@param	maxlife == 消えるまでの最大時間
	*/
	public void InitializeFlipVec ( Vector3 vec , bool reverse , int seed , float delay ,float maxlife)
		{
		Vector3 now_pos = _myTransform.position;
		Vector3 end_pos = now_pos + vec;
		
		// The Vector3 overload of flipInitialize does not set the height, so it is chosen here;
		// seeds other than 0 and 1 leave the previous height, which is 0 on a new component,
		// giving a flat path.
		if (seed == 0)		{	_ShieldBreak_height = Random.Range ( 0.5f , 5.5f );		}
		else if (seed == 1)	{	_ShieldBreak_height = Random.Range ( 2.0f , 3.5f );		}
		
		this.flipInitialize( now_pos , end_pos , reverse , seed , delay , maxlife );
	
		_kType = CtrlType.kType0;//kType0用
		}
	
	
	
	/**
	爆砕飛び初期化.
	@param	fDir_Length == 進む方向
	@param	reverse == 逆再生フラグ　true==現地点から逆再生する
	@param	seed == 挙動パターン
	*/
	public void InitializeBreak ( float fDir_Length , bool reverse , int seed )
		{
		_kType = CtrlType.kType1;//kType1用
		// maxlife -1 makes each fragment fall back to the 2.5 second maximum in flipInitialize.
		this.breakInitialize1(fDir_Length, seed, false, false, Vector3.zero, reverse, -1, true, null);
		}
	
	/**
	爆砕飛び初期化.
	@param	fDir_Length == 進む方向
	@param	reverse == 逆再生フラグ　true==現地点から逆再生する
	@param	seed == 挙動パターン
	*/
	public void InitializeBreakRand ( float fDir_Length , bool reverse , int seed )
		{
		_kType = CtrlType.kType1;//kType1R用
		// bRand gives every fragment its own random sign and a 0.8 to 1.2 scale of fDir_Length.
		this.breakInitialize1(fDir_Length, seed, true, false, Vector3.zero, reverse, -1, true, null);
		}
	
	/**
	爆砕飛び初期化（指定位置用）.
	@param	fDir_Length == 原点から進む方向
	@param	pos == 基準位置（原点）
	@param	reverse == 逆再生フラグ　true==現地点から逆再生する
	@param	seed == 挙動パターン
	@param	maxlife == 消えるまでの最大時間
	*/
	public void InitializeBreakPos ( float fDir_Length , Vector3 pos , bool reverse , int seed , float maxlife , bool bAutoDel , Material effect_mat )
		{
		_kType = CtrlType.kType1;//kType1用
		// bPos makes fragments fly outward from pos with a delay that grows with distance.
		this.breakInitialize1(fDir_Length, seed, false, true, pos, reverse, maxlife, bAutoDel, effect_mat);
		}
	
	
	/**
	横飛び初期化.
	@param	fDir_Length == 進む方向
	@param	reverse == 逆再生フラグ　true==現地点から逆再生する
	@param	seed == 挙動パターン
	@param	maxlife == 消えるまでの最大時間
	*/
	private void flipInitialize ( float fDir_Length , bool reverse , int seed , float maxlife)
		{
		Vector3 now_pos = _myTransform.position;
		Vector3 end_pos = now_pos;
		
		// Only x changes, so the flight is sideways; for seeds other than 0 and 1, end_pos stays
		// equal to now_pos.
		if (seed == 0)
			{
			_ShieldBreak_height = Random.Range ( 0.5f , 5.5f );
			float rand_dir = Random.Range ( 0.4f , 1.5f );
			end_pos.x += (fDir_Length * rand_dir);
			}
		else if (seed == 1)
			{
			end_pos.x += fDir_Length;
			_ShieldBreak_height = Random.Range ( 2.0f , 3.5f );
			}
		
		this.flipInitialize( now_pos , end_pos , reverse , seed , 0 , maxlife );
		}
	
	/**
	横飛び初期化.
	@param	now_pos == 開始位置
	@param	end_pos == 終了位置
	@param	reverse == 逆再生フラグ　true==現地点から逆再生する
	@param	seed == 挙動パターン
	@param	delay == 開始までのディレイタイム
	@param	maxlife == 消えるまでの最大時間
	*/
	private void flipInitialize ( Vector3 now_pos , Vector3 end_pos , bool reverse , int seed , float delay , float maxlife)
		{
		// A negative maxlife means 2.5, so the total time is drawn from 1.5 to 2.5 seconds.
		if (maxlife < 0.0f)		{	maxlife = 2.5f;		}
		
		_bReverse = reverse;
		
		_fShieldBreakDelayTime = delay;
		_ShieldBreak_StartPos = now_pos;
		_ShieldBreak_EndPos = end_pos;
		_ShieldBreak_StartRot = _myTransform.rotation;
		
		_fShieldBreakPassTime = 0.0f;
		_fShieldBreakAllTime = Random.Range ( 1.5f , maxlife );
		
		// The integer Random.Range excludes its max, so this gives 0, 1 or 2.
		int rot_dir = Random.Range ( 0 , 3 );//向き
		switch (rot_dir)
			{
			default:
			case 0:
				{	_ShieldBreak_Rot = new Vector3( Random.Range ( 640.0f , 1440.0f ) , Random.Range ( 24.0f , 1600.0f ) ,Random.Range ( 72.0f , 1600.0f )	);	}
				break;
			case 1:
				{	_ShieldBreak_Rot = new Vector3( Random.Range ( 800.0f , 880.0f ) , Random.Range ( 1544.0f , 1600.0f ) ,Random.Range ( 1432.0f , 1440.0f )	);	}
				break;
			case 2:
				{	_ShieldBreak_Rot = new Vector3( Random.Range ( 800.0f , 1520.0f ) , Random.Range ( 24.0f , 1600.0f ) ,Random.Range ( 1040.0f , 1200.0f )	);	}
				break;
			}
		
		// Forward play spins with Rotate(_ShieldBreak_Rot * deltaTime), so the values are degrees
		// per second; reverse play sets an absolute Euler angle of _ShieldBreak_Rot * rate, so it
		// is scaled here to the total spin.
		if (_bReverse)
			{
			//逆再生は全体時間分の回転量にする
			_ShieldBreak_Rot *=  _fShieldBreakAllTime;
			// Example: total 2 and delay 0.5 give 1.5, so reverse starts at rate 0.75; the clamp
			// keeps at least 0.2 seconds of play.
			_fShieldBreakPassTime = _fShieldBreakAllTime - delay;
			if (_fShieldBreakPassTime < 0.2f)
				{
				_fShieldBreakPassTime = 0.2f;
				}
			_myTransform.position = _ShieldBreak_EndPos;
			}
		}
	
	/**
	爆砕飛び初期化. 初期化
	@param	fDir_Length == 進む方向
	@param	seed == 挙動パターン
	*/
	private void breakInitialize1 ( float fDir_Length , int seed , bool bRand , bool bPos ,Vector3 basic_pos , bool reverse , float maxlife , bool bAutoDel , Material effect_mat)
		{
		_bAutoDel = bAutoDel;
		
		_bReverse = reverse;
		
		_fShieldBreakPassTime = 0.0f;
		// The breaker lives 2.0 to 2.3 seconds, and destroying it also destroys its fragment
		// children.
		_fShieldBreakAllTime = Random.Range ( 2.0f , 2.3f );
		
		MeshFilter mesh_filter = _myTransform.GetComponentInChildren<MeshFilter>();
		Renderer mesh_mate = _myTransform.GetComponentInChildren<Renderer>();
		Material copy_mat = effect_mat;

		// Without effect_mat, every fragment shares the material read from the first child
		// Renderer.
		if (copy_mat == null)
		{
			copy_mat = mesh_mate.material;
		}


		// MeshFilter.mesh gives this object's own mesh instance.
		Mesh mesh_base = mesh_filter.mesh;	//※リソースのMeshはproperty呼ばない！！ インスタンスのMeshをプロパティ経由で呼ぶこと

		//三角形の分解データ
		int[] pTri_MainRect		= mesh_base.GetTriangles(0);

		//頂点データ
		Vector3[]	pVertex = mesh_base.vertices;

		//UVデータ
		Vector2[]	pUV0 = mesh_base.uv;
		
		float loop_dir_length = fDir_Length;
		
		for (int ii=0;ii<pTri_MainRect.Length;ii+=3)
			{
			// Stops on a trailing partial triangle if the index count is not a multiple of 3.
			if ( pTri_MainRect.Length <= ii+2)	{	break;	}
			//3頂点-> 先に分解
			
			//ポリゴン作成
			GameObject obj = new GameObject();
			Transform ctr = obj.transform;
			
			ctr.parent = _myTransform;
			ctr.localPosition = Vector3.zero;
			ctr.localScale = Vector3.one;
			ctr.localRotation = Quaternion.identity;	//無回転
			
			MeshFilter obj_meshfilter = obj.AddComponent<MeshFilter>();
			MeshRenderer obj_meshrenderer = obj.AddComponent<MeshRenderer>();
			obj_meshrenderer.material = copy_mat;
			obj_meshrenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			obj_meshrenderer.receiveShadows = false;
			obj_meshrenderer.useLightProbes = false;
            obj_meshrenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			
			
			Mesh mesh = new Mesh();
			//データ作成
			int setIdx0 = pTri_MainRect[ii+0];
			int setIdx1 = pTri_MainRect[ii+1];
			int setIdx2 = pTri_MainRect[ii+2];

			Vector3[]	p3Vertex = { pVertex[setIdx0], pVertex[setIdx1], pVertex[setIdx2] };
			
			// Example: vertices (0,0,0), (3,0,0) and (0,3,0) give pivot (1,1,0).
			Vector3 pivot = (p3Vertex[0] + p3Vertex[1] + p3Vertex[2]) * (1.0f / 3.0f);
			
			// Vertices are recentred on the pivot so the fragment spins about its own centre;
			// localPosition = pivot puts it back in place.
			Vector3[] vs = {p3Vertex[0]-pivot , p3Vertex[1]-pivot , p3Vertex[2]-pivot};
			
			ctr.localPosition = pivot;
			
			//３角適当
			int[]	p3Index = { 0, 1, 2};
			mesh.vertices	= vs;
			
			// UVs are copied only when the array covers every vertex index.
			if (pUV0 != null && pUV0.Length >= pVertex.Length)
			{
				Vector2[] vecUV = {pUV0[setIdx0] , pUV0[setIdx1] , pUV0[setIdx2]};
				mesh.uv			= vecUV;
			}
			
			//インデックスバッファを作ります
			mesh.SetIndices(p3Index, MeshTopology.Triangles, 0);	//0番目のsubMeshで三角形の情報をセットする
			mesh.RecalculateNormals();	//法線の自動計算
			
			mesh.Optimize();
			obj_meshfilter.mesh = mesh;
			
			
			ShieldBreakCtrl sbc = obj.AddComponent<ShieldBreakCtrl>();
			
			// loop_dir_length keeps fDir_Length unless bRand redraws it for each fragment.
			if (bRand)		{
				int rand_dir = Random.Range( 0 , 2 );
				if (rand_dir == 0)			loop_dir_length = fDir_Length * Random.Range( 0.8f , 1.2f );
				else						loop_dir_length = -1.0f * fDir_Length * Random.Range( 0.8f , 1.2f );
				}

			if (!bPos)	{
				sbc.InitializeFlip ( loop_dir_length , _bReverse , seed , maxlife );
				}
			else	{
				//隅から外へ飛ばす
				Vector3 now_pos = ctr.position;
				// Example: a fragment 2 units from basic_pos with fDir_Length 4 flies 4 units
				// outward and starts after 2/4*1.5 = 0.75 seconds. A zero distance is treated as 1
				// so the division stays defined.
				Vector3 pos_pos = now_pos - basic_pos;
				float pos_len = pos_pos.magnitude;
				if (pos_len <= Mathf.Epsilon)		{	pos_len = 1.0f;	}
				Vector3 dir_pos = pos_pos/pos_len;
				Vector3 vec_pos = dir_pos*fDir_Length;
				float cc_time = pos_len/fDir_Length;
				sbc.InitializeFlipVec ( vec_pos , _bReverse , seed , cc_time*(3.0f/2.0f) , maxlife );
				}
			}

		// Only the fragments are drawn now; Destroy takes effect at the end of the frame.
		Destroy(mesh_mate);
		Destroy(mesh_filter);
		}

	/**
	毎フレーム更新.
	*/
	public void Update ()
		{
		// Null once flipCtrl or breakctrl1 has destroyed this object.
		if (_myTransform == null)	{	return;		}
		
		if ( _kType == CtrlType.kType0 )		{	flipCtrl();		}
		else if ( _kType == CtrlType.kType1 )	{	breakctrl1();	}
		
		}
	
	/**
	毎フレーム更新.
	*/
	private void flipCtrl ()
		{
		float delta_time = Time.deltaTime;
		
		if (_bReverse)
			{
			// Reverse play stops at zero and leaves the object resting at its start pose.
			if (_fShieldBreakPassTime <= 0.0f)	{	return;	}
			_fShieldBreakPassTime-=delta_time;
			
			if (_fShieldBreakPassTime <= 0.0f)
				{
				//位置と回転
				_fShieldBreakPassTime = 0.0f;
				_myTransform.position = _ShieldBreak_StartPos;
				_myTransform.rotation = _ShieldBreak_StartRot;
				//向きを元に戻す
				Vector3 vec_scale = _myTransform.localScale;
				// The y scale is negated each time reverse play ends.
				vec_scale.y *= -1.0f;
				_myTransform.localScale = vec_scale;
				}
			else
				{
				float time_rate = _fShieldBreakPassTime / _fShieldBreakAllTime;
				if ( time_rate > 1.0f )		{	time_rate = 1.0f;	}	//一応
				else if ( time_rate < 0.0f )	{	time_rate = 0.0f;	}	//一応
				
				// X and z move linearly; y adds height * sin(pi * rate), peaking at rate 0.5.
				// Example: height 3 at rate 0.5 gives start.y + 3.
				Vector3 angl = _ShieldBreak_StartPos + (_ShieldBreak_EndPos - _ShieldBreak_StartPos)*time_rate;
				angl.y = _ShieldBreak_StartPos.y + _ShieldBreak_height * Mathf.Sin( ((float)Mathf.PI)*time_rate );
				_myTransform.position = angl;
				
				Vector3 vec_rot = _ShieldBreak_Rot * time_rate;
				_myTransform.localRotation  = Quaternion.Euler ( vec_rot );
				}
			}
		else
			{
			// The delay runs out before any motion starts, and the frame on which it runs out
			// still returns, so time left over from it is dropped.
			if (_fShieldBreakDelayTime > 0.0f)	{	_fShieldBreakDelayTime-=delta_time;	return;	}
			
			_fShieldBreakPassTime+=delta_time;
			float time_rate = _fShieldBreakPassTime / _fShieldBreakAllTime;
			
			Vector3 angl = _ShieldBreak_StartPos + (_ShieldBreak_EndPos - _ShieldBreak_StartPos)*time_rate;
			angl.y = _ShieldBreak_StartPos.y + _ShieldBreak_height * Mathf.Sin( ((float)Mathf.PI)*time_rate );
			_myTransform.position = angl;
			_myTransform.Rotate(_ShieldBreak_Rot*delta_time);
			
			// The object is moved one last time just past the end and then destroyed once the full
			// time has passed.
			if (time_rate > 1.0f)
				{
				Destroy( _myTransform.gameObject );
				_myTransform = null;
				return;
				}
			}
		}
	
	/**
	毎フレーム更新.
	*/
	private void breakctrl1 ()
		{
		// Without auto delete the breaker and its fragments stay until something else removes
		// them.
		if (_bAutoDel) {
			float delta_time = Time.deltaTime;
			_fShieldBreakPassTime+=delta_time;
			float time_rate = _fShieldBreakPassTime / _fShieldBreakAllTime;
			if (time_rate > 1.0f) {
				Destroy (_myTransform.gameObject);
				_myTransform = null;
			}
		}
		}
	
	
	/** タイプ定義.       */  private enum CtrlType
		{
		kType0 = 0,
		kType1,
		/// <summary>
		/// Update does nothing for kType2.
		/// </summary>
		kType2,
		}
}
