/*
 * Plain data for one soft-currency log entry: action, amount and actor.
 */
using System;
namespace Game
{
    public class SoftCurrencyLogData
    {
        public SoftCurrencyAction Action { get; set; }
        public int Value { get; set; }
        public string Actor { get; set; }
    }
}
