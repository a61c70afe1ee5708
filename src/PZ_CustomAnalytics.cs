/*
 * Analytics custom dimension index of each game.
 */
public class PZ_CustomAnalytics
{
    public enum CustomIndexs
    {
        SPLASHESCAPE = SE_Constants.ANALYTICS_CUSTOM_INDEX
    }
}
