/// <summary>
/// None is -1; three numbered slots and DevSlot use 0-3.
/// </summary>
public enum SlotIndex
{
    None = -1,
    Slot0 = 0,
    Slot1 = 1,
    Slot2 = 2,
    DevSlot = 3
}
