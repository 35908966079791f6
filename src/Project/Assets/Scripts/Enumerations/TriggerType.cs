/// <summary>
/// Eight interaction kinds; an unset value defaults to Item (zero).
/// </summary>
public enum TriggerType
{
    Item,
    Switch,
    Talker,
    Elevator,
    SaveMachine,
    Terminal,
    SupplyBox,
    Recording
}
