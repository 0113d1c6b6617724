namespace CoreFramework {
    /// <summary>
    /// Registered by the global director; the game schedules no tasks through it yet.
    /// </summary>
    public class TaskSchedulerService : Service {
    }
}
