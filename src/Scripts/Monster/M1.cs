/*
 * Declares M1 as a SimpleMonster subtype that adds nothing of its own.
 */
using UnityEngine; 

public class M1 : SimpleMonster
{
}
