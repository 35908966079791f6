/*
 * Component holding a public, serialized string id for its GameObject.
 */
using UnityEngine;

public class GUID : MonoBehaviour
{
    public string id;
}
