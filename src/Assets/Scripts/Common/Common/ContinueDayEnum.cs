/*
 * Bit flags, so milestones combine: 0x05 means three and seven days.
 */
using System;

[Flags]
public enum ContinueDayEnum
{
    //已签到的天数
    ThreeDays = 0x01,
    FiveDays = 0x02,
    SevenDays = 0x04,
}
