/*
 * An empty component class that adds no fields or behaviour.
 */
using UnityEngine;

public class UI_OptionPage : MonoBehaviour
{
    
}
