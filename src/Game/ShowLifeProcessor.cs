/*
 * Shows a defender's life display when processed, then returns false.
 */
using Common;
using UnityEngine;

namespace Game
{
    public class ShowLifeProcessor : Processor<Defender>
    {
        public bool Process(Defender defender)
        {
            defender.ShowLife();
            return false;
        }
    }
}
