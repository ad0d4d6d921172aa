/*
 * Immutable input for INewDemoUserDetector: previously connected serial numbers, a demo flag and
 * the newly seen serial number.
 */
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public class DemoUserChangedInput
{
    public Sideable<string> LastSerialNumbers { get; }
    public bool IsDemoFlex { get; }
    public string NewSerialNumber { get; }

    public DemoUserChangedInput(Sideable<string> lastSerialNumbers, bool isDemoFlex, string newSerialNumber)
    {
        LastSerialNumbers = lastSerialNumbers;
        IsDemoFlex = isDemoFlex;
        NewSerialNumber = newSerialNumber;
    }

    /// <summary>
    /// Any null link in the session chain yields a new empty Sideable, so this constructor never
    /// stores null in LastSerialNumbers.
    /// </summary>
    public DemoUserChangedInput(SessionData sessionData, bool isDemoFlex, string newSerialNumber)
        : this(sessionData?.ClientData?.TechnicalData?.LastConnectedSerialNumbers ?? new(), isDemoFlex, newSerialNumber)
    {
    }
}
