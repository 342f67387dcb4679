// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.Guide, which MonoGame lacks.
// Only the trial flags the engine reads. There is no store here, so the game is never bought:
// IsTrialMode answers true. Only a test's own call may change that (SetTrialModeForTest).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool trialMode = true;

        public static bool SimulateTrialMode { get; set; }

        public static bool IsTrialMode
        {
            get { return trialMode || SimulateTrialMode; }
        }

        internal static void SetTrialModeForTest(bool trial)
        {
            trialMode = trial;
        }
    }
}
