/*
 * Flag set where Sleep is 0, so HasFlag(Sleep) always returns true.
 */
using System;

[Flags]
public enum MonsterState
{
    Sleep = 0,
    Idle = 1,
    Chase = 2,
    Execute = 4
}
