/*
 * Item asset adding only a valuable category to base item data.
 */
using UnityEngine;

[CreateAssetMenu]
public class ValuableSO : ItemSO {
    public ValuableType valuableType;
}
