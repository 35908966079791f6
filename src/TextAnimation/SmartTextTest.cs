/*
 * Holds a serialized skip key, "R" by default, and has no behaviour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SmartTextTest : MonoBehaviour
{
    [SerializeField] private string skipKey = "R";
}
