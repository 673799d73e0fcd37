// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public enum ThingPlaceMode { Direct, Near }

    public partial class ThingOwner : IExposable
    {
        public IThingHolder owner;
        public ThingOwner() { }
        public ThingOwner(IThingHolder owner) { this.owner = owner; }
        public IThingHolder Owner => owner;
        public bool Any => Count > 0;
        /// <summary>
        /// When merging, a stack is absorbed only if it fits whole and otherwise added as a
        /// separate entry, with no capacity limit checked; RimWorld absorbs as much as fits and
        /// then adds the rest.
        /// </summary>
        public bool TryAdd(Thing item, bool canMergeWithExistingStacks = true)
        {
            if (item == null || Contains(item)) return false;
            item.holdingOwner?.GetDirectlyHeldThings()?.Remove(item);
            if (item.Spawned) item.DeSpawn();
            Thing same = canMergeWithExistingStacks ? this.FirstOrDefault(t => t.CanStackWith(item) && t.stackCount < t.def.stackLimit) : null;
            if (same != null && same.stackCount + item.stackCount <= same.def.stackLimit) { same.stackCount += item.stackCount; item.Destroy(); return true; }
            Add(item);
            item.holdingOwner = owner;
            return true;
        }
        public new bool Remove(Thing item)
        {
            if (!base.Remove(item)) return false;
            item.holdingOwner = null;
            return true;
        }
        /// <summary>
        /// destroyLeftover is ignored, so items that could not be added are kept, where RimWorld
        /// destroys them when it is true.
        /// </summary>
        public int TryAddRangeOrTransfer(IEnumerable<Thing> things, bool canMergeWithExistingStacks = true, bool destroyLeftover = false) => things.ToList().Count(t => TryAdd(t, canMergeWithExistingStacks));
        public bool TryTransferToContainer(Thing item, ThingOwner otherContainer, bool canMergeWithExistingStacks = true) => Contains(item) && Remove(item) && otherContainer.TryAdd(item, canMergeWithExistingStacks);
        public void TryTransferAllToContainer(ThingOwner other, bool canMergeWithExistingStacks = true) { foreach (Thing t in this.ToList()) TryTransferToContainer(t, other, canMergeWithExistingStacks); }
        public bool TryDrop(Thing thing, IntVec3 dropLoc, Map map, ThingPlaceMode mode, int count, out Thing resultingThing, Action<Thing, int> placedAction = null, Predicate<IntVec3> nearPlaceValidator = null)
        {
            resultingThing = null;
            if (!Contains(thing)) return false;
            if (count < thing.stackCount) { thing.stackCount -= count; thing = ThingMaker.MakeThing(thing.def); thing.stackCount = count; }
            else Remove(thing);
            return GenPlace.TryPlaceThing(thing, dropLoc, map, mode, out resultingThing, placedAction, nearPlaceValidator);
        }
        public bool TryDrop(Thing thing, ThingPlaceMode mode, out Thing lastResultingThing, Action<Thing, int> placedAction = null, Predicate<IntVec3> nearPlaceValidator = null)
        {
            Thing holder = owner as Thing ?? (owner as ThingComp)?.parent;
            lastResultingThing = null;
            return holder?.MapHeld != null && TryDrop(thing, holder.PositionHeld, holder.MapHeld, mode, thing.stackCount, out lastResultingThing, placedAction, nearPlaceValidator);
        }
        public bool TryDropAll(IntVec3 dropLoc, Map map, ThingPlaceMode mode, Action<Thing, int> placeAction = null, Predicate<IntVec3> nearPlaceValidator = null, bool forbid = true)
        {
            bool all = true;
            foreach (Thing t in this.ToList()) all &= TryDrop(t, dropLoc, map, mode, t.stackCount, out _, placeAction, nearPlaceValidator);
            return all;
        }
        public void ClearAndDestroyContents(DestroyMode mode = DestroyMode.Vanish) { foreach (Thing t in this.ToList()) { Remove(t); t.Destroy(mode); } }
        /// <summary>
        /// Pawns are destroyed along with everything else here, while RimWorld passes them to the
        /// world instead.
        /// </summary>
        public void ClearAndDestroyContentsOrPassToWorld(DestroyMode mode = DestroyMode.Vanish) => ClearAndDestroyContents(mode);
        public void ThingOwnerTick(bool removeIfDestroyed = true)
        {
            foreach (Thing t in this.ToList())
            {
                if (t.Destroyed) { if (removeIfDestroyed) Remove(t); continue; }
                if (t.def.tickerType == TickerType.Normal) t.Tick();
            }
        }
        public virtual void ExposeData()
        {
            List<Thing> list = this.ToList();
            Scribe_Collections.Look(ref list, "innerList", LookMode.Deep);
            if (Scribe.mode != LoadSaveMode.LoadingVars) return;
            Clear();
            foreach (Thing t in list ?? new List<Thing>()) { Add(t); t.holdingOwner = owner; }
        }
    }

    public partial class ThingOwner<T> : ThingOwner where T : Thing
    {
        public ThingOwner() { }
        public ThingOwner(IThingHolder owner) : base(owner) { }
        public List<T> InnerListForReading => this.OfType<T>().ToList();
    }

    public static partial class ThingOwnerUtility
    {
        public static void AppendThingHoldersFromThings(List<IThingHolder> outThingsHolders, IList<Thing> container)
        {
            if (container != null) foreach (Thing t in container) if (t is IThingHolder h) outThingsHolders.Add(h);
        }
    }
}
