public class StringUtils
{
    /// <summary>
    /// Minutes and seconds, two digits each: 8 gives "00:08" and 75 gives "01:15".
    /// </summary>
    public static string ConvertSecondToTimer(int seconds)
    {
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }
}
