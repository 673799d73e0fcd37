/*
 * Keeps a list of blockable comps and a list of things currently blocked. Registration adds the
 * comp and, if it is already blocked, its parent; Notify_Blocked and Notify_Repaired keep
 * blockedThings in step after that.
 */
using System.Collections.Generic;
using Verse;

namespace RenlaLix;

public class BlockageManager
{
    public List<Thing> blockedThings = new List<Thing>();
    public List<CompBlockage> blockableComps = new List<CompBlockage>();

    public void RegisterCompBlocked(CompBlockage c)
    {
        blockableComps.Add(c);
        if (c.blocked)
        {
            blockedThings.Add(c.parent);
        }
    }

    public void DeregisterCompBlocked(CompBlockage c)
    {
        blockableComps.Remove(c);
        // Remove does nothing when the parent is absent, so deregistering an unblocked comp leaves
        // blockedThings unchanged.
        blockedThings.Remove(c.parent);
    }

    public void Notify_Blocked(Thing thing)
    {
        // No duplicate check: a thing reported blocked twice is listed twice, and one
        // Notify_Repaired removes only one entry.
        blockedThings.Add(thing);
    }

    public void Notify_Repaired(Thing thing)
    {
        blockedThings.Remove(thing);
    }
}
