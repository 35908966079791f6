/*
 * Healing item asset giving HP restored and a count limit.
 */
using UnityEngine;

[CreateAssetMenu]
public class MedicineSO : ItemSO
{
    public MedicineType medicineType;
    public float addHP;
    public int   maxCount;
}
