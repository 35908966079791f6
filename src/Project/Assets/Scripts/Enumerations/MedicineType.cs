/// <summary>
/// Holds one member, Test, which is also its default value.
/// </summary>
public enum MedicineType
{
    Test
}
