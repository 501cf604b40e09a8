/*
 * Formats a money amount for display: plain digits below ten thousand, otherwise scaled into 万 or
 * 亿 units with up to two decimals.
 */
using UnityEngine;
using UnityEngine.UI;

public class BullFightUtility
{
    const float WAN = 10000;
    public static string ConvertNumber2String(long money)
    {
        if (money < WAN)
        {
            return money.ToString();
        }

        string numberString = string.Empty;
        if (money < 100000000f)
        {
            // For example, 123456 / 10000 = 12.3456, which prints as "12.35万".
            numberString = string.Format("{0:0.##}", money / WAN);
            return string.Format("{0}万", numberString);
        }

        numberString = string.Format("{0:0.##}", money / WAN / WAN);
        return string.Format("{0}亿", numberString);

    }
}
