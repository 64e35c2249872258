/// <summary>
/// Holds one enemy's id, weapon id, gender, model scale and name, all filled by the constructor.
/// </summary>
public class EnemyData
{
	public	int		_id;
	public	int		_weaponId;
	public	GENDER_TYPE	_gender;
	public	float		_modelScale;
	public	string	_name;
	public EnemyData( int id, int weapon, GENDER_TYPE gender, float modelScale, string name )
	{
		_id = id; _weaponId = weapon; _gender = gender; _modelScale = modelScale; _name = name;
	}
}
