/// <summary>
/// Int codes for body categories, each set explicitly from None at 0 to Collabo at 33 with no gaps,
/// so reordering the entries keeps their numbers.
/// </summary>
public enum GENDER_TYPE : int
{
	None = 0,
	Human = 1,
	Bone = 2,
	Shadow = 3,
	Goblin = 4,
	Treant = 5,
	Boss = 6,
	Oni = 7,
	Lizard = 8,
	Dragon = 9,
	Golem = 10,
	Giant = 11,
	Beast = 12,
	Gel = 13,
	Ghost = 14,
	Sahagin = 15,
	Clione = 16,
	Crab = 17,
	Kraken = 18,
	Metal = 19,
	Butterfly = 20,
	Bird = 21,
	Giantbird = 22,
	Wyvern = 23,
	Boa = 24,
	Wolf = 25,
	Deamon = 26,
	Dangan = 27,
	Bat = 28,
	Frog = 29,
	Slime = 30,
	Buffalo = 31,
	White = 32,
	Collabo = 33
}
