/*
 * Runs a step-by-step loader that fetches master data tables through DataManager.accessor and
 * reports its progress as a State value. Each Update call advances the machine by at most one
 * step. A Get state starts one fetch, and n2 then jumps straight to the next Get state, so fetches
 * overlap. At most MasterParallelReadMax reported worker threads may be alive when a new fetch
 * starts, and a few fetches also wait for earlier ones. Each fetch's callback stores its result
 * code and worker thread in the slot for its Mode. CheckError waits until every slot has finished,
 * then either opens an error window with a retry that calls Init, or moves on through
 * CheckCharaInfo and an optional asset-download wait to Done.
 */
using UnityEngine;
using System;
using System.Threading;
using Ionic.Zip;
public class SettingFiles
{
	/// <summary>
	/// Upper bound on reported worker threads that are still alive; a new fetch starts only while
	/// fewer than this many are running.
	/// </summary>
	private const int MasterParallelReadMax = 3;
	/// <summary>
	/// Progress counter: it goes up once in each fetch callback and once in each of the CheckError
	/// and CheckCharaInfo steps; Init resets it to 0.
	/// </summary>
	public int stepNow = 0;
	/// <summary>
	/// Equals the number of fetch slots, 29 (Mode.MAX).
	/// </summary>
	public int stepMax = (int)Mode.MAX;
	/// <summary>
	/// Static, so all instances share one state, and SequenceText reads it without an instance.
	/// </summary>
	private static State _state;

	/// <summary>
	/// Index into the worker and result arrays, one slot per fetch; MAX is the array length.
	/// </summary>
	private enum Mode
	{
		Config = 0,
		FileList,
		CharaInfo,
		EpisodeData,
		MotionList,
		WeaponList,
		SkillList,
		ItemList,
		PlaceInfo,
		QuestData,
		MissionData,
		RepMissionData,
		BookData,
		BattleInfo,
		BossInfo,
		Various,
		HomeList,
		SupSkillList,
		SubjExpInfo,
		CreateWeapon,
		SearchInfo,
		SearchAreaInfo,
		AlchemyData,
		AlchemyEventData,
		TeacherData,
		EventPlace,
		EventBadge,
		CasinoInfo,
		UzuData,
		MAX,
	}

	bool _isNewGame = false;
	bool _isBundleRequest = false;

	System.Threading.Thread[] worker;
	DP_RESULT[] result;

	/// <summary>
	/// Every Get state is followed by exactly one Wait state, and n2 depends on that pairing.
	/// Inserting a state without its partner shifts every later jump. Update has no case for Start,
	/// the Wait states, ShowError or Done, so in those states it only returns the current state.
	/// </summary>
	public enum State
	{
		Start = 0,
		GetConfig,
		GetConfigWait,
		GetFileList,
		GetFileListWait,
		GetCharaInfo,
		GetCharaInfoWait,
		GetEpisodeData,
		GetEpisodeDataWait,
		GetMotionList,
		GetMotionListWait,
		GetWeaponList,	//武器リスト
		GetWeaponListWait,
		GetSkillList,	//スキルリスト
		GetSkillListWait,	//スキルリスト
		GetItemList,	//アイテムリスト
		GetItemListWait,	//アイテムリスト
		GetPlaceInfo,
		GetPlaceInfoWait,
		GetQuestData,
		GetQuestDataWait,
		GetMissionData,	//ミッションデータ
		GetMissionDataWait,
		GetRepMissionData,	//繰り返しミッションデータ
		GetRepMissionDataWait,
		GetBookData,	//本データ
		GetBookDataWait,
		GetBattleInfo,	//戦闘ドロップ情報
		GetBattleInfoWait,
		GetBossInfo, //ボス情報
		GetBaossInfoWait,
		GetVarious,	//ゲーム内で使われる各種マスターデータをまとめたもの　n行&gamemasterより
		GetVariousWait,
		GetHomeList,	//拠点
		GetHomeListWait,
		GetSupSkillList,	//サポーターアビリティ名
		GetSupSkillListWait,
		GetSubjExpInfo,
		GetSubjExpInfoWait,
		GetCreateWeaponData,
		GetCreateWeaponDataWait,
		GetSearchMaterialData,	//素材探し指定エリア
		GetSearchMaterialDataWait,
		GetSearchArealData,	//素材探し指定エリアAb
		GetSearchAreaDataWait,
		GetAlchemyData,
		GetAlchemyDataWait,
		GetAlchemyEventData,
		GetAlchemyEventDataWait,
		GetTeacherData,	//先生のセリフデータ
		GetTeacherDataWait,
		GetEventPlace, //コラボ用
		GetEventPlaceWait,
		GetEventBadge,
		GetEventBadgeWait,
		GetCasinoInfo, //カジノ用
		GetCasinoInfoWait,
		GetUzuData, //ニンジャ大戦用
		GetUzuDataWait,
		CheckError, //通信チェック
		CheckCharaInfo,	//キャラ情報差分チェック
		WaitFileDownload,	//リソースファイルダウンロード待ち
		ShowError,
		Done,
	}

	public static string SequenceText
	{
		get
		{
			// Returns the enum name of the shared state, for example "GetConfig" right after Init.
			return _state.ToString();
		}
	}

	public SettingFiles(bool isNewGame)
	{
		Init(isNewGame);
	}

	/// <summary>
	/// Puts the loader back at its first fetch with every slot empty. The retry buttons in
	/// retryCheckCallBack call it too, so a retry refetches every table from the beginning. Each
	/// slot's result starts as ERR_UNKNOWN, and its worker starts as null until that fetch's
	/// callback fills it.
	/// </summary>
	private void Init(bool isNewGame)
	{
		_isNewGame = isNewGame;
		_state = State.GetConfig;
		_isBundleRequest = false;
		stepNow = 0;
		worker = new System.Threading.Thread[(int)Mode.MAX];
		result = new DP_RESULT[(int)Mode.MAX];
		for (int i = 0; i < worker.Length; ++i)
		{
			worker[i] = null;
			result[i] = DP_RESULT.ERR_UNKNOWN;
		}
	}

	/// <summary>
	/// Shows an error window and parks the machine in ShowError, where Update does nothing until a
	/// button callback runs. An invalid-version error offers a link to the store. Maintenance and
	/// every other error, including server errors not matched here, offer a retry that calls Init.
	/// </summary>
	private void retryCheckCallBack(DP_RESULT res)
	{
		//通信エラーの場合
		if (WebClient.isServerError(res))
		{
			if(res == DP_RESULT.ERR_API_INVALID_VERSION)//バージョンが古い
			{
				SequenceManager.SetErrorWindow((r) =>
				{
					Application.OpenURL(AppInit.StoreURL);
				}, AppInit.serverErrorMsg, AppInit.StoreName + "へ");//ストアに移動するアドレスを表示
				_state = State.ShowError;
				return;
			}
			else if (res == DP_RESULT.ERR_API_MAINTENANCE)// メンテナンス中
			{
				SequenceManager.SetErrorWindow((r) =>
				{
					Init(_isNewGame);
				}, AppInit.serverErrorMsg, "リトライ");
				_state = State.ShowError;
				return;
			}
		}
		// 他のなんらかのエラー 
		SequenceManager.SetErrorWindow((r) =>
		{
			Init(_isNewGame);
		}, "【データ取得エラー】\nデータ更新出来ません。\nしばらくしてリトライしてください", "リトライ");
		_state = State.ShowError;
	}

	private void n1()
	{

	}
	private void n2()
	{
		// Moves past the paired Wait state to the next Get state. For example, GetConfig (1) + 2 =
		// GetFileList (3), and GetUzuData + 2 lands on CheckError.
		_state += 2;
	}

	/// <summary>
	/// Counts only threads already stored by a callback; a fetch whose callback has not run yet
	/// leaves its slot null and is not counted.
	/// </summary>
	private bool isProceedOK()
	{
		int procCount = 0;
		for (int i = 0; i < worker.Length; ++i)
		{
			if (worker[i] != null && worker[i].IsAlive)
			{
				procCount++;
			}
		}
		return procCount < MasterParallelReadMax;
	}

	static System.Action<bool> awf;

	/// <summary>
	/// Meant to be called repeatedly; it returns the state reached after this call.
	/// </summary>
	public State Update()
	{
		switch (_state)
		{
			case State.GetConfig:
				// While the limit is reached, the state stays the same and the next Update call
				// tries again.
				if (!isProceedOK())
					break;

				// The callback records its result and thread in the Config slot. n2 then advances
				// without waiting for the callback, so the next fetch can start on the following
				// Update call.
				DataManager.accessor.getConstConfig((DP_RESULT res, System.Threading.Thread wk) =>
				{
					++stepNow;
					result[(int)Mode.Config] = res;
					worker[(int)Mode.Config] = wk;
					n1();
				});
				
				n2();
				break;
			case State.GetFileList:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterFileList2((DP_RESULT res,System.Threading.Thread wk) =>
				{
						++stepNow;
					result[(int)Mode.FileList] = res;
					worker[(int)Mode.FileList] = wk;
					n1();
				});
				n2();
				break;
			case State.GetCharaInfo:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterCharaInfo((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.CharaInfo] = res;
					worker[(int)Mode.CharaInfo] = wk;
					n1();
				});
				n2();
				break;
			case State.GetEpisodeData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterEpisodeData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.EpisodeData] = res;
					worker[(int)Mode.EpisodeData] = wk;
					n1();
				});
				n2();
				break;
			case State.GetMotionList:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterMotionList((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.MotionList] = res;
					worker[(int)Mode.MotionList] = wk;
					n1();
				});
				n2();
				break;
			case State.GetWeaponList:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterWeaponList((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.WeaponList] = res;
					worker[(int)Mode.WeaponList] = wk;
					n1();
				});
				n2();
				break;
			case State.GetSkillList:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterSkillList((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.SkillList] = res;
					worker[(int)Mode.SkillList] = wk;
					n1();
				});
				n2();
				break;
			case State.GetItemList:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterItemList((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.ItemList] = res;
					worker[(int)Mode.ItemList] = wk;
					n1();
				});
				n2();
				break;
			case State.GetPlaceInfo:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterPlaceInfo((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.PlaceInfo] = res;
					worker[(int)Mode.PlaceInfo] = wk;
					n1();
				});
				n2();
				break;
			case State.GetQuestData:
				if (!isProceedOK())
					break;
				// Quest data starts only after the CharaInfo and EpisodeData callbacks have run
				// and their threads have ended; a null slot means the callback has not run yet.
				if (worker[(int)Mode.CharaInfo] == null || worker[(int)Mode.CharaInfo].IsAlive)
					break;
				if (worker[(int)Mode.EpisodeData] == null || worker[(int)Mode.EpisodeData].IsAlive)
					break;

				DataManager.accessor.getMasterQuestData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.QuestData] = res;
					worker[(int)Mode.QuestData] = wk;
					n1();
				});
				n2();
				break;
			case State.GetMissionData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterMissionData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.MissionData] = res;
					worker[(int)Mode.MissionData] = wk;
					n1();
				});
				n2();
				break;
			case State.GetRepMissionData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterRepeatMissionData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.RepMissionData] = res;
					worker[(int)Mode.RepMissionData] = wk;
					n1();
				});
				n2();
				break;
			case State.GetBookData:
				if (!isProceedOK())
					break;
				// Book data likewise waits until the QuestData fetch has reported and finished.
				if (worker[(int)Mode.QuestData] == null || worker[(int)Mode.QuestData].IsAlive)
					break;

				DataManager.accessor.getMasterBookData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.BookData] = res;
					worker[(int)Mode.BookData] = wk;
					n1();
				});
				n2();
				break;
			case State.GetBattleInfo:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterBattleInfo((DP_RESULT res, System.Threading.Thread wk) =>
				{
						++stepNow;
					result[(int)Mode.BattleInfo] = res;
					worker[(int)Mode.BattleInfo] = wk;
					n1();
				});
				n2();
				break;
			case State.GetBossInfo:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterBossInfo((DP_RESULT res, System.Threading.Thread wk) =>
				{
						++stepNow;
					result[(int)Mode.BossInfo] = res;
					worker[(int)Mode.BossInfo] = wk;
					n1();
				});
				n2();
				break;
			case State.GetVarious:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterVarious((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.Various] = res;
					worker[(int)Mode.Various] = wk;
					n1();
				});
				n2();
				break;
			case State.GetHomeList:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterHomeList((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.HomeList] = res;
					worker[(int)Mode.HomeList] = wk;
					n1();
				});
				n2();
				break;
			case State.GetSupSkillList:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterSupporterAbility((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.SupSkillList] = res;
					worker[(int)Mode.SupSkillList] = wk;
					n1();
				});
				n2();
				break;
			case State.GetSubjExpInfo:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterConquestData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.SubjExpInfo] = res;
					worker[(int)Mode.SubjExpInfo] = wk;
					n1();
				});
				n2();
				break;
			case State.GetCreateWeaponData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterCreateWeapon((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.CreateWeapon] = res;
					worker[(int)Mode.CreateWeapon] = wk;
					n1();
				});
				n2();
				break;
			case State.GetSearchMaterialData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterSearchMaterialData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.SearchInfo] = res;
					worker[(int)Mode.SearchInfo] = wk;
					n1();
				});
				n2();
				break;
			case State.GetSearchArealData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterSearchMaterialAreaData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.SearchAreaInfo] = res;
					worker[(int)Mode.SearchAreaInfo] = wk;
					n1();
				});
				n2();
				break;
			case State.GetAlchemyData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterAlchemyData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.AlchemyData] = res;
					worker[(int)Mode.AlchemyData] = wk;
					n1();
				});
				n2();
				break;
			case State.GetAlchemyEventData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterAlchemyEventData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.AlchemyEventData] = res;
					worker[(int)Mode.AlchemyEventData] = wk;
					n1();
				});
				n2();
				break;
			case State.GetTeacherData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterTeacherData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.TeacherData] = res;
					worker[(int)Mode.TeacherData] = wk;
					n1();
				});
				n2();
				break;
			case State.GetEventPlace:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterCollabo((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.EventPlace] = res;
					worker[(int)Mode.EventPlace] = wk;
					n1();
				});
				n2();
				break;
			case State.GetEventBadge:
				if (!isProceedOK())
					break;
				DataManager.accessor.getMasterEventBadgeData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.EventBadge] = res;
					worker[(int)Mode.EventBadge] = wk;
					n1();
				});
				n2();
				break;
			case State.GetCasinoInfo:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterCasinoInfo((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.CasinoInfo] = res;
					worker[(int)Mode.CasinoInfo] = wk;
					n1();
				});
				n2();
				break;
			// Last fetch; the n2 call after it moves the machine to CheckError.
			case State.GetUzuData:
				if (!isProceedOK())
					break;

				DataManager.accessor.getMasterUzuData((DP_RESULT res,System.Threading.Thread wk)=>
				{
						++stepNow;
					result[(int)Mode.UzuData] = res;
					worker[(int)Mode.UzuData] = wk;
					n1();
				});
				n2();
				break;
			// Slots are checked in Mode order. The loop returns early while any fetch has not
			// reported or is still running. Once all have finished, the first non-OK result in
			// Mode order goes to retryCheckCallBack, which sets ShowError.
			case State.CheckError:
				for (int i = 0; i < worker.Length; ++i)
				{
					if (worker[i] == null)//nullでなければ取得完了
						return _state;
					if (worker[i].IsAlive)//生きているかどうか
						return _state;
					if (result[i] != DP_RESULT.OK)
					{
						retryCheckCallBack(result[i]);
						return _state;
					}
				}
				// Reached only when all 29 fetches have finished with OK.
				++stepNow;
				_state = State.CheckCharaInfo;
				break;
			case State.CheckCharaInfo:
				++stepNow;
				// A new game waits for the asset-bundle downloads to finish; otherwise loading
				// completes here.
				_state = _isNewGame ? State.WaitFileDownload : State.Done;
				break;
			case State.WaitFileDownload:
				// Stays in this state until AssetBundleManager reports no pending load requests.
				if (AssetBundleManager.Get().GetLoadRequestNum() == 0)
					_state = State.Done;
				break;
		}

		// Runs on every call that ends in Done, including later calls made while the state is
		// still Done, because the switch has no Done case.
		if (_state == State.Done)
		{
			// Resetするならここで
			if (DataManager.skill != null)
			{
				DataManager.skill.initSkillParameter();
			}

			AppInit.CleanupMemory();
		}

		return _state;
	}
}
