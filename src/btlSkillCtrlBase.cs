//! スキルごとの制御クラスの基底。スキルが終わる時に OnDestroy で後片付けする
public class btlSkillCtrlBase
{
	public virtual void OnDestroy()
	{
	}
}
