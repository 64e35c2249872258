/// <summary>
/// バナーターゲット環境
/// </summary>
public enum BannerTarget
{
    iOS = 1,
    Android = 2,
    /// <summary>
    /// Both is 3, the bitwise OR of iOS (1) and Android (2).
    /// </summary>
    Both = 3,
}

/// <summary>
/// バナー画像タイプ
/// </summary>
public enum BannerType
{
    Unknown = 0,
    Gacha,
    /// <summary>
    /// PremiumGacha reuses 1, the same value as Gacha, so both names compare equal, and
    /// CompMapEvent continues at 2.
    /// </summary>
    PremiumGacha = 1, // プレミアムガチャ
    CompMapEvent, // コンプマップイベント
    RaidBoss, // レイドボス
    SpecialQuest, // 限定クエスト
    ChainQuest, // チェインクエスト
    Information, // 更新通知
    /// <summary>
    /// InfoApp shares the value 6 with Information, so InfoExt is 7 and Max ends at 24. A switch
    /// cannot have cases for both aliases.
    /// </summary>
    InfoApp = Information, // 外部アプリ
    InfoExt, // 外部ブラウザ
    Shop, // ショップ
    Compose, // 降臨
    Present, // プレゼントボックス
    SideStory, // サイドストーリー
    CollaboStory, // コラボストーリー
    Mission, // ミッション
    Casino, // カジノ
    RingShop, // リング直売ショップ
    Conquest, // 軍団戦
    ConquestShop, // 軍団戦ショップ
    MainStory, // メインストーリー
    ChainQuestTab, // チェインクエストタブ
    SideStoryTab, // サイドストーリータブ
    ExpUp, // 熟練度2倍
    CharaQuestJump, // キャラクエからキャラ強化
    Uzu, // 渦の攻略
    Max,
}

/// <summary>
/// バナー画像のタブ
/// </summary>
public enum BannerTab
{
    None = 0,
    Event,
    Quest,
}
