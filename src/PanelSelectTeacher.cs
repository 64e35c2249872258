/*
 * Shows three teacher candidates in a scaling popup and reports, through a bool callback, whether
 * the player became someone's student. BringIn with a callback stores it and fetches candidates.
 * CreateList then either shows exactly the first three and plays the tween, or, with fewer than
 * three or a failed fetch, calls the callback with false. SelectTeacher shrinks this popup, spawns
 * a PanelRequestTeacher for confirmation and then applies through teacherApply. After success, the
 * result dialog sets _applyTeacher and calls OnTapOK, whose _selected guard lets the callback fire
 * once per BringIn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 師匠選択ウインドウ.
/// </summary>
public class PanelSelectTeacher : MonoBehaviour
{
	// Animation.
	public UITweener _tweener;
	/// <summary>
	/// Turned on while the list is playing in and turned off in Dismiss.
	/// </summary>
	public GameObject _touchBlock;

	// Figure.
	private System.Action<bool> _callback;

	/// <summary>
	/// Set by Dismiss; only true makes TweenEventReceiver destroy the popup after the reverse
	/// tween.
	/// </summary>
	private bool _destroy;
	private bool _selected;

	public UIGrid _grid;
	private List<TeacherListItem> _itemList;

	/// <summary>
	/// Exact number of candidates shown; CreateList gives up when fewer than this are available.
	/// </summary>
	private readonly int LIST_NUM = 3;	// 取得リスト数

	private PanelCommonDialog	_commonDialog;	// ダイアログ.
	/// <summary>
	/// Parent for both the PanelRequestTeacher and the result dialog.
	/// </summary>
	public GameObject			_nullRequestTeacher;

	public GameObject _nullLabelEmpty;	// ゼロ件警告表示用

	/// <summary>
	/// Becomes true only after the success dialog is acknowledged, and is the value OnTapOK passes
	/// to the callback.
	/// </summary>
	private bool _applyTeacher;			// 師匠申請した

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
		_applyTeacher = false;

		_itemList = new List<TeacherListItem>();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// The Android back key acts like OK while the popup is played forward and input is not
		// blocked; with _applyTeacher still false this reports false.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && _callback != null && _tweener.direction == AnimationOrTween.Direction.Forward)
		{	// ウインドウ
			OnTapOK();
		}
	}
	
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize()
	{
		// Set inactive position.
		_tweener.cachedTransform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		// Zero scale with the tween disabled keeps the popup invisible until CreateList plays it.
		_tweener.enabled = false;
	}
	
	/// <summary>
	/// リスト生成.
	/// </summary>
	private void CreateList()
	{
		//　いったん、現在表示しているリストを削除する
		for(int i = 0; i < _itemList.Count; i++) {
			NGUITools.Destroy(_itemList[i].gameObject);
		}
		_itemList.Clear();	// クリアー.
		
		// 師匠候補リスト生成
		if( DataManager.teacher != null 
		 && DataManager.teacher.data != null
		 && DataManager.teacher.data.teacherCandidateList != null
		 && DataManager.teacher.data.teacherCandidateList.Length >= this.LIST_NUM ) {
			// リスト表示.
			FriendInfo[] teacherCandidateList = DataManager.teacher.data.teacherCandidateList;
			
			// The length check above guarantees at least three entries, so this takes the first
			// three: from 10 fetched candidates, items 000 to 002 are built from indices 0 to 2.
			for(int i = 0; i < this.LIST_NUM && i < teacherCandidateList.Length; i++) {
				GameObject obj = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/Friend/Teacher/TeacherListItem") as GameObject);
				TeacherListItem item = obj.GetComponent<TeacherListItem>();
				obj.name = string.Format("{0:D3}_TeacherListItem",i);
				item.Initialize(gameObject, teacherCandidateList[i]);
				
				_itemList.Add(item);
			}		
			// アニメーション開始
			_touchBlock.SetActive(true);
			_tweener.enabled = true;
			// ResetForward rewinds the tween so it replays from zero scale even after an earlier
			// Dismiss.
			_tweener.ResetForward();
			_tweener.Play( true );
		}else{
			// 候補一覧がない・少ないので師匠画面の表示を取りやめる
			// 表示しない場合はコールバックを呼ぶだけ
			_callback( false );
		}
		
		// ゼロ件警告表示.
		_nullLabelEmpty.SetActive(_itemList.Count == 0);
		
		_grid.Reposition();	// グリッドを更新
	}
	
	/// <summary>
	/// 師匠候補一覧更新.
	/// </summary>
	public void UpdateTeacherList()
	{		
		SequenceManager.ShowProgressIcon(true);
		// Requests 10 candidates although only three are shown; an OK reply goes to CreateList.
		DataManager.accessor.teacherCandidateList(
			delegate(DP_RESULT ret) {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null){
					return;
				}
				if (ret == DP_RESULT.OK)
				{
					CreateList();
				}
				else {
					string kMsgRetry = "[D61900]ネットワークエラー[-]\n師匠候補の取得に失敗しました。\n(Err: "+(int)ret+")";
					// After the error window's OK the popup is abandoned and the callback gets
					// false.
					SystemWindow.SetErrorWindow(delegate(bool res) {
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if(this == null){
							return;
						}
						// 取得失敗時も表示を取りやめてコールバックを呼ぶ
						_callback( false );
						return;
					}, kMsgRetry, "OK", null );
				}
			}
		,10);	//10件取得固定
	}
	
	/// <summary>
	/// 師匠選択.
	/// </summary>
	/// <param name="info">Info.</param>
	public void SelectTeacher(FriendInfo info)
	{
		// 次のウインドウを表示するためにこのウインドウは退場させる
		Dismiss( false );
		
		// 次のウインドウ：弟子申請確認ウインドウを表示する
		PanelRequestTeacher _panelRequestTeacher = null;
		if (_panelRequestTeacher == null) 
		{
			GameObject obj = NGUITools.AddChild(_nullRequestTeacher, Resources.Load("2D/Prefab/Friend/Teacher/Panel_RequestTeacher") as GameObject);
			_panelRequestTeacher = obj.GetComponent<PanelRequestTeacher>();
		}
		if (_panelRequestTeacher != null) 
		{
			_panelRequestTeacher.Initialize( info );
			_panelRequestTeacher.BringIn( delegate(bool ret) {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null){
					return;
				}
				// The request panel reports yes as true; it is dismissed with destroy and the
				// reference cleared before either branch runs.
				_panelRequestTeacher.Dismiss(true);
				_panelRequestTeacher = null;
				
				if(ret == true){
					//「はい」押下時.
					SequenceManager.ShowProgressIcon(true);
					DataManager.accessor.teacherApply(
						delegate(DP_RESULT ret2) {
							SequenceManager.ShowProgressIcon(false);
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if(this == null){
								return;
							}
							if (ret2 == DP_RESULT.OK) {
								// 成功時の処理
								CreateCommonDialog();
								string msg = info.name + "さんがあなたの師匠になりました。\n" + '\n';
								msg += "師匠情報はフレンド画面で確認できます。";
								if(_commonDialog) {
									_commonDialog.SetCommonDialog( delegate(bool sel) {
										DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
										if(this == null){
											return;
										}
										// フラグを立てて次の画面にする	OnTapOK()
										_applyTeacher = true;

										SoundManager.GetSePlayer().PlaySE("SE_FIX");
										_commonDialog.Dismiss(true);
										_commonDialog = null;
										
										// OnTapOK now passes true to the callback, since
										// _applyTeacher was set just above.
										OnTapOK();

									}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
									_commonDialog.SetOKButtonTxt( "OK" );
								}
							}else{
								// 失敗時の処理
								string msg;
								if(ret2 == DP_RESULT.ERR_TEACHER_APPLY_MAX
								|| ret2 == DP_RESULT.ERR_TEACHER_APPLY_REJECT ) {
									msg = info.name + "さんに申請しましたが、\n弟子の定員がオーバーしていました。";
								}
								else if(ret2 == DP_RESULT.ERR_TEACHER_CONTINUOUSLY_APPLY) {
									msg = "現在、" + info.name + "さんに申請することはできません。";
								}
								else{
									string errorMsg = "[D61900]ネットワークエラー[-]" + '\n';
									errorMsg += "師匠申請に失敗しました。\n(Err: "+(int)ret2+")";
									msg = errorMsg;
								}
								// システムエラーウインドウ
								SystemWindow.SetErrorWindow(delegate(bool res)
								                            {
																DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
																if(this == null){
																	return;
																}
																if(   ret2 == DP_RESULT.ERR_TEACHER_APPLY_MAX
								                               	   || ret2 == DP_RESULT.ERR_TEACHER_APPLY_REJECT
								                               	   || ret2 == DP_RESULT.ERR_TEACHER_CONTINUOUSLY_APPLY ) {
																	if( (DataManager.teacher != null) && (DataManager.teacher.data != null) ) {
																		DataManager.teacher.data.ExcludeTeacherCandidate(info.uid);
																		// The refetch goes through CreateList again, so if
																		// removing this candidate leaves fewer than three,
																		// the popup closes with callback(false) instead of
																		// redrawing.
																		UpdateTeacherList();
																	}
																}
															}, msg, "OK", null );

							}
							return;
						}, info.uid);
				}else{
					//「いいえ」押下時.
					// アニメーション開始
					_touchBlock.SetActive(true);
					// On no, the popup replays its grow tween with the existing rows and no new
					// fetch. The BringIn(null) below only resets _selected and keeps the stored
					// callback.
					_tweener.enabled = true;
					_tweener.ResetForward();
					_tweener.Play( true );
					
					// 戻ってきたら再度表示
					BringIn( null );
				}
				return;
			} );
		}
	}
	
	/// <summary>
	/// ダイアログ生成.
	/// </summary>
	private void CreateCommonDialog()
	{
		// Created lazily under _nullRequestTeacher; callers release it after Dismiss.
		if (_commonDialog == null) 
		{
			GameObject obj = NGUITools.AddChild(_nullRequestTeacher, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			obj.name = "Panel_Common";
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}
	
	/// <summary>
	/// Ons the tap ok.
	/// </summary>
	private void OnTapOK()
	{
		// Ensures the callback runs once per BringIn, whether reached by the back key or by the
		// success dialog.
		if (_selected) {
			return;
		}
		_selected = true;

		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

		// コールバックを呼ぶ
		_callback( _applyTeacher );
	}
	
	/// <summary>
	/// Brings the in.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void BringIn(System.Action<bool> callback)
	{
		// A null callback skips the fetch and keeps the existing callback and rows; _selected is
		// reset either way.
		if( callback != null ) {

			// for callback
			_callback = callback;
			
			// リストアップデートしてから生成
			UpdateTeacherList();
			
		}

		_selected = false;
	}
	
	/// <summary>
	/// Dismiss the specified destroy.
	/// </summary>
	/// <param name="destroy">destroy</param>
	public void Dismiss(bool destroy)
	{	
		_touchBlock.SetActive(false);

		_tweener.Play(false);
		
		// SelectTeacher passes false, which hides the popup but keeps the object for a later
		// replay.
		_destroy = destroy;
	}
	
	/// <summary>
	/// Tweners the event receiver.
	/// </summary>
	private void TweenEventReceiver()
	{
		// 前方再生してないもの、
		// 非 Active
		if (_destroy != true) {
			return;
		}

		// Destroys only after a reverse play with destroy requested; a forward finish leaves the
		// object alive.
		if (_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}
}
