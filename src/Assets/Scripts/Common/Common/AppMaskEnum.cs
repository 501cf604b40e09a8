/*
 * Bit flag mask with one defined bit, combinable by bitwise OR.
 */
using System;

[Flags]
public enum AppMaskEnum
{
    EnterCasionWithoutCheck = 0x01,
}
