// An enum represents the door's type of the elevator.
public enum DoorType
{
    A,
    B,
    AB,
    O
}
