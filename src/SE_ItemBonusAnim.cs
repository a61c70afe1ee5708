/// <summary>
/// Animation names for bonus and star items, from pop through collect to destruct.
/// </summary>
public enum SE_ItemBonusAnim {
	bonus_pop,
	bonus_idle,
	bonus_collect,
	bonus_disapear,
	bonus_destruct,
	star_pop,
	star_idle,
	star_collect,
	star_destruct
}
