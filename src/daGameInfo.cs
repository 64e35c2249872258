/// <summary>
/// Holds one int per named master data set, as part of the game info payload.
/// </summary>
public class VersionInfo
{
	public int bundleinfo;
	public int charainfo;
	public int weaponlist;
	public int skilllist;
	public int worldinfo;
	public int episodeinfo;
	public int questdigest;
	public int itemlist;
	public int booklist;
	public int motionlist;
	public int missionlist;
	public int repeatmissionlist;
	public int battleinfo;
	public int bossinfo;
	public int homelist;
	public int supporterskill;
	public int subjugationexpeditioninfo;
	public int create_weap;
	public int explorerinfo;
	public int explorerlocation;
	public int various;
	public int servertime;
	public int weaponcompose;
	public int weaponcomposeevent;
	public int teacherdisciple;
	public int eventplace;
	public int eventbadge;
	public int casinoinfo;
	public int uzu;
}

/// <summary>
/// Groups the game info payload: global settings, the current events, banners, version numbers,
/// party options and alchemy settings. Several of these are arrays, such as subjugation and banner.
/// </summary>
public class daGameInfo
{
	public GlobalInfo			settings;
	public RaidEvent			raid;
	public CoverEvent			cover;
	public ConquestEvent[]		subjugation;
	public VersionInfo			version;
	public BannerInfo[]			banner;
	public CharaExpUpInfo		expup;
	public SpecialInfomation	information;
	public int					subjugation_shop_banner;
	public TotalWarInfo			totalWar;
	public AutoPartyOption		party_opt;
	public AlchemyEvent			weaponcompose;
	public int TmpDataRefreshInterval
	{
		// When settings is absent, this returns 0 instead of reading tmp_interval.
		get{ return( settings != null ) ? settings.tmp_interval:0; }
	}
}
