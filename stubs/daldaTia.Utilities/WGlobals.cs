// Stand-in for the maker's object library (daldaTia.iwObjects): process-wide objects; the feature checkpoint writes usage checkpoints to the log.
using daldaTia.IWInterfaces;
using daldaTia.Utilities;

namespace daldaTia.iwObjects
{
    public static class WGlobals
    {
        public static WFeatureCheckpoint FeatureCheckpoint { get; set; } = new WFeatureCheckpoint();
    }

    public class WFeatureCheckpoint
    {
        public void EmitOnComplete(EnumCheckpointEnabledFeature feature, object result)
        {
            Log.Info("Checkpoint " + feature + " completed: " + result);
        }
    }
}
