using UnityEngine;

/// <summary>
/// PUT Map Weapon
/// </summary>
public class PutMapWeapon : MonoBehaviour {
	/// <summary>
	/// 設置タイプ
	/// </summary>
	public enum PUT_CATEGORY {
		INTARVAL_FALL,		// 一定周期で落下
		NONE,				// よくわからない場合
	};

	private Transform				_trasform;	// キャッシュCトランスフォーム
	/// <summary>
	/// The character is held weakly, so a destroyed or collected character makes putChara return
	/// null instead of being kept alive by this weapon.
	/// </summary>
	private WeakReferenceGeneric<CharaBehavior>	_putChara;	// 設置しているキャラ
	private GameObject				_cachedGameObject;	// キャッシュGameObject
	private PUT_CATEGORY			_putCategory;

	/// <summary>
	/// cachedGameObject
	/// <para>キャッシュGameObject</para>
	/// </summary>
	public GameObject cachedGameObject { get {
		if (_cachedGameObject == null) {
			_cachedGameObject = gameObject;
		}
		return _cachedGameObject;
	}}
	/// <summary>
	/// cachedTransform
	/// <para>キャッシュTransform</para>
	/// </summary>
	public Transform cachedTransform { get {
		if (_trasform == null) {
			_trasform = transform;
		}
		return _trasform;
	}}
	/// <summary>
	/// 設置キャラ
	/// </summary>
	public CharaBehavior putChara { get {
		return _putChara == null ? null : _putChara.Target;
	}}
	/// <summary>
	/// 設置カテゴリ
	/// </summary>
	public PUT_CATEGORY putCategory { get{
		return _putCategory;
	}}
	/// <summary>
	/// 設置キャラが有効かどうか
	/// </summary>
	public bool isEnablePutChara { get {
		return (_putChara != null && _putChara.Target != null);
	}}
	/// <summary>
	/// 設置キャラは有効で実際に戦闘中かどうか
	/// </summary>
	public bool isActivePutChara { get {
		// Relies on isEnablePutChara short-circuiting first, so putChara is never null when
		// _isActive is read.
		return isEnablePutChara && putChara._isActive;
	}}
	/// <summary>
	/// 設置キャラが生存状態かどうか
	/// </summary>
	public bool isAlivePutChara { get {
		return isEnablePutChara && putChara.IsAlive();
	}}
	/// <summary>
	/// 設置キャラが死亡状態かどうか
	/// </summary>
	public bool isDeadPutChara { get {
		// Also true when no character was set or it has gone, not only when it reports dead.
		return !isAlivePutChara;
	}}

	/// <summary>
	/// 初期化
	/// </summary>
	public void initialize(CharaBehavior putChara, PUT_CATEGORY cate) {
		// Call once per weapon: each call registers with the battle manager again.
		_putChara = new WeakReferenceGeneric<CharaBehavior>(putChara);
		_putCategory = cate;
		// 戦闘マネージャへ登録
		BattleManager.Get().addPutMapWeapon(this);
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	protected void finalize() {
		// 戦闘マネージャから削除
		BattleManager.Get().removePutMapWeapon(this);
	}

}
