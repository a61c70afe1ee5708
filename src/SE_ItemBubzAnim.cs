/// <summary>
/// Animation names for the bubz item: pop, idle, collect and destruct.
/// </summary>
public enum SE_ItemBubzAnim {
	bubz_pop,
	bubz_idle,
	bubz_collect,
	bubz_destruct
}
