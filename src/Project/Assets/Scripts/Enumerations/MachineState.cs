/** An enumeration type that represents the state of a machine.
 * There are five states: Closed, Uping, Opened, Downing, and Using.
 * Closed: The machine's door is closed.
 * Uping: The machine's door is in the process of lifting.
 * Opened: The machine's door is fully open.
 * Downing: The machine's door is in the process of closing.
 * Using: The machine is in use.
*/
public enum MachineState
{
    Closed, // Initially closed
    Uping, // Currently lifting
    Opened, // Already opened but no entering flow of logic
    Downing, // Currently closing
    Using // Updating entering flow of logic
}
