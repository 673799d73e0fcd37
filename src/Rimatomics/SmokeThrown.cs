/*
 * A thrown mote whose AtomicScale reads and writes the mote's Scale.
 */
using Verse;

namespace Rimatomics
{
    public class SmokeThrown : MoteThrown
    {
        public float AtomicScale
        {
            get => Scale;
            set => Scale = value;
        }
    }
}
