/*
 * Holds casino state and master data for roulette, high-and-low and race games. daCasino gathers
 * the parts: CreateMaster fills the race and high-and-low arrays from a parsed dictionary and maps
 * roulette rewards onto casino_data, and ClearMaster drops only the race and high-and-low masters.
 * Whether the casino is open comes from the time-attack data or from any race or high-and-low
 * entry whose time window contains the server time. The roulette gauge methods compare
 * roulette_point with the configured border.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class MiniRouletteReward{
	public TreasureKind type;
	public int id;
	public int val;
	public int idx;
}

public class CasinoBasicData{
    public RewardData[] casino_roulette = null;
    public MiniRouletteReward lot_data;

    public int[] GetValueUpList(){
        // Always eight zeros; nothing from casino_roulette is read.
        int[] valueUpList = new int[8] {0, 0, 0, 0, 0, 0, 0, 0};
        return valueUpList;
    }

    public int[] GetRoulettePayOut(){
        int[] payOutList = new int[8] {0, 0, 0, 0, 0, 0, 0, 0};
        // Slots past the end of casino_roulette stay 0, and casino_roulette can hold at most eight
        // entries because the result array is fixed at eight.
        if(casino_roulette != null){
            for(int i=0;i<casino_roulette.Length;i++){
               payOutList[i] = casino_roulette[i].pay_out;
            }
        }
        return payOutList;
    }


    public int[] GetTableRate(){
        int[] payOutList = new int[8] {0, 0, 0, 0, 0, 0, 0, 0};
        if(casino_roulette != null){
            for(int i=0;i<casino_roulette.Length;i++){
               payOutList[i] = casino_roulette[i].mass;
            }
        }
        return payOutList;
    }
    public int[] GetLimitedNum(){
        // Filled the same way as GetRoulettePayOut, from the limited field, with missing slots
        // left at 0.
        int[] limitList = new int[8];
        if(casino_roulette != null){
            for(int i=0;i<casino_roulette.Length;i++){
               limitList[i] = casino_roulette[i].limited;
            }
        }
        return limitList;
    }

}

/**
 * カジノデータクラス
 */
public class daCasino {
	public int roulette_point = 0;
	
	public daCasinoTimeAttack time_attack = new daCasinoTimeAttack();
	public daCasinoRace _CasinoRaceData = new daCasinoRace();
	public daCasinoHighAndLow _CasinoHighAndLowData = new daCasinoHighAndLow();
	public CasinoBasicData casino_data = new CasinoBasicData();

	public void ClearMaster(){
		// time_attack, roulette_point and casino_data are left as they are.
		_CasinoRaceData.ClearMaster();
		_CasinoHighAndLowData.ClearMaster();
		//先にtime_attack、roulette_pointは通信出来ているはずだけど、他はマスタが届いていないので取得
		//マスター管理しているデータはマスターを消したら取得フラグをリセットする（消える前に事前通信でデータ入れておくプランはある）
	}

	public bool isCasinoOpen(CasinoType type) {
		bool ret = false;
		// time_attack is not null-checked, unlike the race and high-and-low objects.
		if(time_attack.isCasinoOpen(type)
		|| ((_CasinoRaceData != null && _CasinoRaceData.IsOpen())
		  || (_CasinoHighAndLowData != null && _CasinoHighAndLowData.IsOpen()))) {
			ret = true;
		}
		return ret;
	}

	//マスターメンテナンス情報
	public void CreateMaster(Dictionary<string, object> data) {
		if(data.ContainsKey("casino_race")) {
			// A null value is only logged; the conversion below still runs with it.
			if(data["casino_race"] == null) {
				DebugUtils.LogError("カジノレース情報が異常です -" + data.ToString());
			}
			//カジノ-------------------------------------------------------------
			_CasinoRaceData.casino_race = Json.ToObjectArray2<CasinoRaceData>(data["casino_race"]);
		}
		if(data.ContainsKey("high_and_low")) {
			if(data["high_and_low"] == null) {
				DebugUtils.LogError("カジノハイアンドロー情報が異常です -" + data.ToString());
			}
			_CasinoHighAndLowData.high_and_low = Json.ToObjectArray2<CasinoHighAndLowData>(data["high_and_low"]);
		}

		if(data.ContainsKey("casino_roulette")) {
			if(data["casino_roulette"] == null) {
				DebugUtils.LogError("ルーレット情報が異常です -" + data.ToString());
			}
			//ルーレット-------------------------------------------------------------
			Json.ToObject(DataManager.casino.casino_data, data);
		}
	}

	/// <summary>
	/// カジノ場所を返します 0:通常カジノ 1:人狼カジノ
	/// </summary>
	public int getCasinoType() {
		int ret = (int)0;
		// Returns 1 while SeqMap.isPresonCasinoTown is set, otherwise 0.
		if(SeqMap.isPresonCasinoTown) {
			ret = 1;
		}
		return ret;
	}

	//　OneModel制作時のゲージ計算は2つのパターンが考えられます
	//●チャンス演出発生に必要なポイント数がゲージのMAXの場合
	//　　毎回　現在のポイント数　／　ルーレットチャンス最低ポイント　で割合を出して　ゲージMAXに掛けて位置を出す
	//●チャンス演出発生に必要なポイント数がゲージの半分の場合
	//　　毎回　現在のポイント数 * 2　／　ルーレットチャンス最低ポイント * 2　で割合を出して　ゲージMAXに掛けて位置を出す
    public float GetRouletteGageNum(){
		float ret = 0.0f;
		// Example: 150 points, a border of 300 and a gauge of 100 give 50; 450 points give 150,
		// clamped to 100. A zero border with no points gives NaN, which the clamp does not catch.
		ret = ( (float)roulette_point / (float)DataManager.config.casino_roulette_border) * PanelChanceRoulette._gageNum;
		if(ret > PanelChanceRoulette._gageNum) {
			ret = PanelChanceRoulette._gageNum;
		}
		return ret;
	}

	/// <summary>
	/// ゲージ割合返却
	/// </summary>
    public float GetRouletteGageRate(){
		float ret = 0.0f;
		// Not clamped: 450 points against a border of 300 gives 1.5.
		ret = ( (float)roulette_point / (float)DataManager.config.casino_roulette_border);
		return ret;
	}

	/// <summary>
	/// チャンス演出が発生する最低の獲得ポイント以上かどうか
	/// </summary>
    public bool IsGageMax(){
		// Reaching the border exactly counts as full.
		return (roulette_point >= DataManager.config.casino_roulette_border);
	}
}

public class CasinoHighAndLowCard {
    public int cid;
    public string title;
    public string name;
    public int atk;
    public int rarity;
}

public class CasinoHighAndLowResult {
    public string result;
    public int next_stage;
    public CasinoHighAndLowCard next_card;
}

public class CasinoHighAndLowEntry {
    public CasinoHighAndLowCard own_card;
    public int next_rarity;
    public int stage;
    /// <summary>
    /// -1 means no bonus stage; ClearBonusData restores this value.
    /// </summary>
    public int bonus_stage = -1;
    
    //ハイアンドローのボーナスゲーム分のデータを空にする処理
    public void ClearBonusData(){
        bonus_stage = -1;
    }
}

public class CasinoHighAndLowData{
    public int deck_id;
    public string text;
    public int[] rate;
    public int[] cards;
    public int start_time;
    public int end_time;
    public int entry_fee;

    public bool isPlayable(){
        bool result = false;
        // start_time is inclusive and end_time exclusive.
        if(DataManager.getServerTime() >= this.start_time && DataManager.getServerTime() < this.end_time){
            result = true;
        }
        return result;
    }
}

/**
 * カジノハイアンドローの通信データを一時格納するためのクラス
 */
public class daCasinoHighAndLow {

    public CasinoHighAndLowData[] high_and_low;
    public CasinoHighAndLowEntry entry;
    public CasinoHighAndLowResult game_result;

    private CasinoHighAndLowData _currentHighAndLowData;
	
	public void ClearMaster(){
		high_and_low = null;
	}
	public void ClearData(){
		// Clears only the play state; the master array and the selected current data stay.
		entry = null;
		game_result = null;
	}
	
	public void SetEndHighAndLowData(int deck_id){
        // Every entry with a matching deck_id is ended, not just the first; with no master loaded
        // nothing happens.
        if(high_and_low == null){
            return;
        }
        for (int i = 0; i < high_and_low.Length; i++){
			if(high_and_low[i] == null){
				continue;
			}
            //たまたまマスター更新時にデータがズレているかもしれないのでdeckIDで探す
            if(high_and_low[i].deck_id == deck_id){
                //終了時間を現在の時間調整（-1猶予を持たせる）にゲーム終了に変更
                high_and_low[i].end_time = DataManager.getServerTime() - 1;
            }
        }
    }
    public bool IsOpen(){
        bool result = false;
        if (high_and_low != null && high_and_low.Length > 0){
            for(int i = 0; i < high_and_low.Length; i++){
				if(high_and_low[i] == null){
					continue;
				}
                // Both bounds are strict, so at exactly start_time this reports closed while
                // isPlayable on the same entry reports true.
                if(DataManager.getServerTime() > high_and_low[i].start_time && DataManager.getServerTime() < high_and_low[i].end_time){
                    result = true;
                    break;
                }
            }
        }
        return result;
    }
    public void SetCurrentData(CasinoHighAndLowData data){
        // Holds a reference to the entry selected for play; nothing here clears it.
        _currentHighAndLowData = data;
    }
    public CasinoHighAndLowData GetCurrentData(){
        return _currentHighAndLowData;
    }
	
}


/**
 * カジノのレース情報の格納データ
 */
public class CasinoRaceResult{
    public int r1;//1位になったキャラの指数
    public int r2;
    public int r3;
    public int r4;
    public int r5;
}

public class CasinoRaceResultUserData
{
	public bool user_win;
	public int get_coin;//取得コイン
	public int get_point;//取得ポイント
	public int threshold1;//borderのボーナスポイントの計算に使うの閾値(倍率が変わる値)
	public int threshold2;//borderのボーナスポイントの計算に使うの閾値(倍率が変わる値)
}

public class CasinoRaceData{
    public int tournament_id;
    public int tournament_type;
    public string tournament_name;
    public int start;
    public int end;
    public int bet_max;
    public int bet_min;
    public bool IsPlayable(){
        bool result = false;
        // start is inclusive and end exclusive, measured against the server time.
        if (start <= DataManager.getServerTime() && end > DataManager.getServerTime()){
            result = true;
        }
        return result;
    }
}
public class PredictionsData{
	public int		id;
	public int	name;
	public int prediction;
}

public class MonstersParameter{
	public int cid;//モンスターのID
	public int lane_num;//モンスターの走行レーン
	public string	name;
	public int condition;		//モンスターのコンディション(条件1:摂りやすい、2:普通、3:攻め)
	public string comment;		//条件についてのコメント
	public int odds;			//オッズ
	public int[] predictions;
	public float[] uv_ary;
}

public class CasinoRaceTable {
	public int race_id;
	public string  race_name;
	public int place_type_id;
	public int bgm_id;
	public int bet_min;
	public int bet_max;
	public int race_start;
	public int race_end;
	public int servertime;
	public MonstersParameter[] racers;
}
