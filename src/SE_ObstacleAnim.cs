/// <summary>
/// Pillar animation names: alert, impact, go back, freeze and unfreeze.
/// </summary>
public enum SE_ObstacleAnim {
	pillar_alert,
	pillar_impact,
	pillar_goback,
	pillar_freeze,
	pillar_unfreeze
}
