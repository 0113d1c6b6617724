using System;

namespace CoreFramework {
    /// <summary>
    /// The clock that timed game rules (renovations, box cooldowns, energy refills) are measured
    /// against.
    /// </summary>
    public abstract class TimeService : Service {
        public abstract DateTime GetUTCNow();
    }
}
