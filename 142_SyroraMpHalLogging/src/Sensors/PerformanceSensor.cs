using Microsoft.Extensions.Logging;
using System.Diagnostics;
using IPerformanceSensor = Syrora.MpHal.LoggingInterface.IPerformanceSensor;

namespace Syrora.MpHal.Logging.Sensors;

/// <summary>
/// A performance sensor class to measure runtime of your code sequences
/// </summary>
/// <seealso cref="IPerformanceSensor" />
public sealed class PerformanceSensor : IPerformanceSensor
{
    private readonly ILogger performanceSensorLogger;
    private readonly string sensorName;
    private readonly string description;

    private readonly Stopwatch stopwatch;
    private int stepCounter;

    /// <summary>
    /// Gets the name of the sensor.
    /// </summary>
    /// <value>
    /// The name of the sensor.
    /// </value>
    public string SensorName => sensorName;

    /// <summary>
    /// Initializes a new instance of the <see cref="PerformanceSensor" /> class.
    /// </summary>
    /// <param name="performanceSensorLogger">The logger the measurements are written to.</param>
    /// <param name="sensorName">Name of the sensor.</param>
    /// <param name="description">The description.</param>
    public PerformanceSensor(ILogger? performanceSensorLogger, string sensorName, string description)
    {
        // The null-forgiving operator only silences the compiler. Every use below still checks for
        // null with ?., so a null logger means the sensor logs nothing.
        this.performanceSensorLogger = performanceSensorLogger!;
        this.sensorName = sensorName;
        this.description = description;

        // Timing starts at construction, so it includes the start log below.
        stopwatch = Stopwatch.StartNew();

        try
        {
            // Comparing with true treats a null logger like a disabled level.
            if (performanceSensorLogger?.IsEnabled(LogLevel.Debug) == true)
            {
                performanceSensorLogger.LogDebug($"[{SensorName}][{this.description}][START]");
            }
        }
        catch (Exception)
        {
            // no exceptions
        }
    }

    /// <summary>
    /// Inserts a log entry with running time from previous step
    /// </summary>
    /// <param name="stepDescription">the step description, e.g. what functions are measured</param>
    public void Step(string? stepDescription = null)
    {
        // The stopwatch is paused while the step is logged, so logging time is left out of the
        // measured runtime.
        stopwatch.Stop();
        // The counter is 1-based. The "00" format pads it to two digits: step 3 shows as "03",
        // step 100 as "100".
        this.stepCounter++;
        // ElapsedTicks is cumulative since construction, not per step, because Stop/Start never
        // resets it.
        var ticks = stopwatch.ElapsedTicks;
        // Ticks are converted using Stopwatch.Frequency and rounded to whole milliseconds.
        // Example: 25,000,000 ticks at 10,000,000 per second give 2500 ms.
        var runtimeMilliseconds = Math.Round((ticks / (double)Stopwatch.Frequency) * 1000);
                
        try
        {
            if (performanceSensorLogger?.IsEnabled(LogLevel.Debug) == true)
            {
                performanceSensorLogger.LogDebug($"[{SensorName}][{description}][STEP:{this.stepCounter:00}][{stepDescription}][MS:{runtimeMilliseconds}][TICKS:{ticks}]");
            }
        }
        catch (Exception)
        {
            // no exceptions
        }

        // Timing resumes only after logging, whether or not the log call threw.
        stopwatch.Start();
    }

    /// <summary>
    /// A good practice is also to use the 'using(ILogger.CreatePerformanceSensor()){}' because
    /// in the C-Dispose function a final stop value is written to the log
    /// </summary>
    public void Dispose()
    {
        // The END entry reports the total time since construction, with paused logging time left
        // out.
        stopwatch.Stop();
        var ticks = stopwatch.ElapsedTicks;
        var runtimeMilliseconds = Math.Round((ticks / (double)Stopwatch.Frequency) * 1000);

        try
        {
            if (performanceSensorLogger?.IsEnabled(LogLevel.Debug) == true)
            {
                performanceSensorLogger.LogDebug($"[{SensorName}][{description}][END][MS:{runtimeMilliseconds}][TICKS:{ticks}]");
            }
        }
        catch (Exception)
        {
            // no exceptions
        }
    }
}
