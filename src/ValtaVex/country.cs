/*
 * A country's name and demonyms, stored as a Defx that MarsDatabase can build from a <country>
 * element.
 */
using Verse;
namespace ValtaVex
{
    public class country:Defx
    {
        public string name;
        public string demonyms;
    }
}
