public enum ConquestBaseState
{
    ConquestBaseState_Idle = 0, // 待機状態
    ConquestBaseState_Smashed, // 破壊されている本部
    ConquestBaseState_TurnEnd, // ターンが終了したことを示す
    ConquestBaseState_Night, // ターン終了時に夜かどうか
    ConquestBaseState_Wait, // 状態遷移用の待機
    ConquestBaseState_Continue, // ターン変更時の待機
    ConquestBaseState_PrepComq, // 軍団戦戦局地自陣地選択中の待機状態

    /// <summary>
    /// This guard value is 7, one past the last state.
    /// </summary>
    ConquestStrategyParam_Max, // 以上はガード
}
