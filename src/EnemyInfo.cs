
/// <summary>
/// Plain data holder for one enemy: spawn fields such as wait, position and advent, combat stats,
/// current and max HP, treasure, speeds, four skill slots and indices.
/// </summary>
public class EnemyInfo {
		public int eneid;
		public int wait;
		public int px;
		public int pz;
		public int advent;
		public int hp;
		public int attack;

		public int hpCrnt;
		public int hpMax;
		public int enemyIdx;
		public TreasureType treasure;
		public float m_spd;
		public float atk_spd;
		public int skill0;
		public int skill1;
		public int skill2;
		public int skill3;
		public int generateIdx;
        //  データロード時にだけ使われる不正検知用の数値
        public int warningInfo;
}
