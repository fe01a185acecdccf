using Common;
using UnityEngine;

namespace Game
{
    // Hides defenders' life bars when processed; used to target defenders more easily.
    public class HideLifeProcessor : Processor<Defender>
    {
        public bool Process(Defender defender)
        {
            // Also applies to defenders that are not alive.
            defender.HideLife();
            return false;
        }
    }
}
