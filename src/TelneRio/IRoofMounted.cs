/*
 * A contract for roof-mounted things, exposing a single Poof method.
 */
using Verse;

namespace TelneRio
{
    public interface IRoofMounted
    {
        void Poof();
    }

}
