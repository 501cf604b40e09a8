/*
 * One bit per weekday, so a full week's sign-ins equal 0x7F.
 */
using System;

[Flags]
public enum SignInDayEnum
{
    Monday = 0x01,
    Tuesday = 0x02,
    Wednesday = 0x04,
    Thursday = 0x08,
    Friday = 0x10,
    Saturday = 0x20,
    Sunday = 0x40,
}
