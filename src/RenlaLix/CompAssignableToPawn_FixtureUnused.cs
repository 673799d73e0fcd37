/*
 * Restricts a fixture to certain pawns, either through links to beds, where only those beds'
 * owners may use it, or through a gender rule. Linking, unlinking and gender changes are pushed to
 * matching fixtures in the same room, so a room's fixtures hold equal settings. PawnAllowed checks
 * these rules in a fixed order, and the gizmos and selection overlays show and edit them. A
 * fixture standing in a prison cell hides the editing gizmos and the bed lines.
 */
using Multiplayer.API;
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace RenlaLix
{
    public class CompAssignableToPawn_FixtureUnused : ThingComp
    {
		/// <summary>
		/// Cast with "as", so this is null if the def's properties are of another type.
		/// </summary>
		private CompProperties_AssignableToPawn_Fixture_Unused Props => props as CompProperties_AssignableToPawn_Fixture_Unused;
		public Gender gender;
		public string GenderText
		{
			get
			{
				// Gender.None means no restriction and gets its own translated label, while Male
				// and Female fall back to the enum name.
				if (gender == Gender.None)
				{
					return "Unisex".Translate();
				}
				return gender.ToString();
			}
		}
		
		/// <summary>
		/// Re-evaluated on every read, so moving the fixture or changing the room's prison status
		/// takes effect at once.
		/// </summary>
		public bool ForPrisoners => this.parent.Position.IsInPrisonCell(this.parent.Map);
        public override void PostExposeData()
		{
			base.PostExposeData();
			Scribe_Values.Look(ref gender, "gender", Gender.None);
			// Beds are saved by reference, so each must still exist in the save for the link to
			// resolve on load.
			Scribe_Collections.Look(ref BedRefs, "BedRefs", LookMode.Reference, Array.Empty<object>());
		}

		public override void PostDeSpawn(Map map)
		{
			base.PostDeSpawn(map);
			// Links are dropped on despawn, so a moved or reinstalled fixture starts unlinked.
			BedRefs.Clear();
		}

		/// <summary>
		/// Targeting rules for the link gizmo, which accepts only buildings that are beds.
		/// </summary>
		public static TargetingParameters ForBed()
		{
			TargetingParameters obj = new TargetingParameters
			{
				canTargetPawns = false,
				canTargetBuildings = true,
				mapObjectTargetsMustBeAutoAttackable = false,
				validator = (TargetInfo targ) => targ.HasThing && targ.Thing is Building_Bed
			};
			return obj;
		}

        public override IEnumerable<Gizmo> CompGetGizmosExtra()
		{
			foreach (Gizmo gizmo in base.CompGetGizmosExtra())
			{
				yield return gizmo;
			}
			// Only player-owned fixtures outside prison cells get the editing gizmos; the wiki
			// link below is yielded in every case.
			if (this.parent.Faction == Faction.OfPlayer && !ForPrisoners)
			{
				
				if (Props.CanHaveOwners)
				{
					Command_Action command_Action = new Command_Action
					{
						action = delegate
						{
							Find.Targeter.BeginTargeting(ForBed(), delegate (LocalTargetInfo x)
							{
								SetBed(x);
							});
						}
					};
					command_Action.defaultLabel = "ConnectFixturesToBed".Translate();
					command_Action.hotKey = KeyBindingDefOf.Misc4;
					command_Action.defaultDesc = "ConnectFixturesToBedDesc".Translate();
					command_Action.icon = ContentFinder<Texture2D>.Get("DBH/UI/BedLink", false);
					yield return command_Action;
					// Unlinking is offered only while at least one bed is linked.
					if(!BedRefs.NullOrEmpty())
					{
						Command_Action command_Action2 = new Command_Action
						{
							action = delegate
							{
								ClearRef();
							}
						};
						command_Action2.hotKey = KeyBindingDefOf.Misc4;
						command_Action2.defaultLabel = "CancelConnectFixturesToBed".Translate();
						command_Action2.defaultDesc = "CancelConnectFixturesToBedDesc".Translate();
						command_Action2.icon = ContentFinder<Texture2D>.Get("DBH/UI/CancelBedLink", false);
						yield return command_Action2;
					}
				}
				// The gender button only appears while no beds are linked, where gender applies.
				if (BedRefs.NullOrEmpty() && Props.CanSetGender)
				{

					Texture2D icon = ContentFinder<Texture2D>.Get("DBH/UI/unisex");

					if (gender == Gender.Male)
					{
						icon = ContentFinder<Texture2D>.Get("DBH/UI/male");
					}
					if (gender == Gender.Female)
					{
						icon = ContentFinder<Texture2D>.Get("DBH/UI/female");
					}
					Command_Action command_Action = new Command_Action
					{
						action = delegate
						{
							ToggleGender();
						}
					};
					// GenderText is translated again here, so Male and Female are also used as
					// translation keys.
					command_Action.defaultLabel = GenderText.Translate();
					command_Action.hotKey = KeyBindingDefOf.Misc5;
					command_Action.defaultDesc = "ChangeGenderRestriction".Translate();
					command_Action.icon = icon;
					yield return command_Action;
				}
			}
			yield return DubUtils.Command_Wikilink();
		}

		[SyncMethod]
		public void SetBed(LocalTargetInfo x)
        {
			Building_Bed bed = x.Thing as Building_Bed;
            if (bed != null)
            {
				// Nothing checks for a bed that is already in the list, so linking the same bed
				// twice lists it twice.
				BedRefs.Add(bed);
				Room room = this.parent.GetRoom(RegionType.Set_All);  
				if (room != null)
				{

					// Only Building_AssignableFixture things are updated here, while SetGender
					// updates any thing that carries this comp.
					IEnumerable<Building_AssignableFixture> fixtures = room.ContainedAndAdjacentThings.OfType<Building_AssignableFixture>();
                    foreach (Building_AssignableFixture fixture in fixtures)        
                    {
						CompAssignableToPawn_FixtureUnused comp = fixture.GetComp<CompAssignableToPawn_FixtureUnused>();
						if (comp != null)
                        {
							// Each fixture gets its own copy of this list, so later edits to one
							// list do not reach the others.
							comp.BedRefs = BedRefs.ToList();
                        }
                    }
                    // Tells the room its contents changed after the links were rewritten.
                    room.Notify_TerrainChanged();
				}
                else
                {	//Yell at the player for not using rooms
					Messages.Message("AssigningRequiresRoom".Translate().CapitalizeFirst(), MessageTypeDefOf.NegativeEvent, historical: true);
				}
			}
		}

		[SyncMethod]
		public void ClearRef()
        {
			// The list is emptied first, so every fixture in the room then receives an empty copy.
			BedRefs.Clear();
			Room room = this.parent.GetRoom(RegionType.Set_All);
			if (room != null)
			{
				IEnumerable<Building_AssignableFixture> fixtures = room.ContainedAndAdjacentThings.OfType<Building_AssignableFixture>();
				foreach (Building_AssignableFixture fixture in fixtures)
				{
					CompAssignableToPawn_FixtureUnused comp = fixture.GetComp<CompAssignableToPawn_FixtureUnused>();
					if (comp != null)
					{
						comp.BedRefs = BedRefs.ToList();
					}
				}
				room.Notify_TerrainChanged();
			}
			else
			{   //Yell at the player for not using rooms
				Messages.Message("AssigningRequiresRoom".Translate().CapitalizeFirst(), MessageTypeDefOf.NegativeEvent, historical: true);
			}
		}

		[SyncMethod]
		public void ToggleGender()
        {
            SoundDefOf.Click.PlayOneShotOnCamera();
            if (gender == Gender.Female)
			{
				SetGender(Gender.Male);
			}
			else if (gender == Gender.Male)
			{
				SetGender(Gender.None);
			}
			else if (gender == Gender.None)
			{
				SetGender(Gender.Female);
			}
		}
		
		public List<Building_Bed> BedRefs = new List<Building_Bed>();
		/// <summary>
		/// Flattens the owners of every linked bed, so a pawn who owns two linked beds is yielded
		/// twice.
		/// </summary>
		public IEnumerable<Pawn> AssignedPawns
        {
            get
            {
                foreach (Building_Bed bed in BedRefs)
                {
					foreach(Pawn pawn in bed.CompAssignableToPawn.AssignedPawns)
                    {
						yield return pawn;
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in order: social properness, prisoner status, bed links, then gender. Bed
        /// links override gender, so with any bed linked a pawn gets in only by owning one of them.
        /// Example: no beds, gender Female, male pawn gives "GenderRestricted".
        /// </summary>
        public AcceptanceReport PawnAllowed(Pawn p)
        {
            if (!SocialProperness.IsSociallyProper(parent, p))
			{
				return "PrisonersOnly".Translate();
			}
            if (p.IsPrisoner)
            {
				return true;
			}
            if (!BedRefs.NullOrEmpty())
            {
				// Linked beds that have no owners let no one in.
				if (!AssignedPawns.Any())
                {
					return "NotOwned".Translate();
				}
				else if (AssignedPawns.Contains(p))
                {
					return true;
				}
				else
                {
					return "NotOwned".Translate();
				}
			}
			if (gender == p.gender || gender == Gender.None)
			{
				return true;
            }
			return "GenderRestricted".Translate(gender.ToString());
		}
        public override string CompInspectStringExtra()
        {
			return base.CompInspectStringExtra();
        }

        /// <summary>
        /// Fails on rooms that touch the map edge, which SetBed and ClearRef accept. Every thing in
        /// or next to the room that has this comp gets the new gender.
        /// </summary>
        public void SetGender(Gender g)
		{
			Room room = this.parent.GetRoom(RegionType.Set_All);
			if (room != null && !room.TouchesMapEdge)
			{
				IEnumerable<Thing> things = room.ContainedAndAdjacentThings.Where((Thing x) => x.TryGetComp<CompAssignableToPawn_FixtureUnused>() != null);
				foreach (Thing thing in things)
				{
					thing.TryGetComp<CompAssignableToPawn_FixtureUnused>().gender = g;
				}
				return;
			}
			else
			{   //Yell at them for not using a room
				Messages.Message("AssigningRequiresRoom".Translate().CapitalizeFirst(), MessageTypeDefOf.NegativeEvent, historical: true);
			}
		}

		/// <summary>
		/// ColorInt takes 0–255 channels, which ToColor turns into a Unity Color.
		/// </summary>
		public Color pink = new ColorInt(255, 0, 192, 255).ToColor;
		public Color blue = new ColorInt(0, 132, 255, 255).ToColor;

		public override void PostDrawExtraSelectionOverlays()
		{
            base.PostDrawExtraSelectionOverlays();
            if (!ForPrisoners)
            {
                foreach (Building_Bed bedRef in BedRefs)
                {
					// Without this offset the lines would overlap the multi-bed overlays.
					Vector3 v = new Vector3(0, 5, 0); //Offset to pretend these exist on another layer and dont collide with the multi bed overlays
					GenDraw.DrawLineBetween(bedRef.TrueCenter() + v, this.parent.TrueCenter() + v, SimpleColor.Cyan, 0.2f);
                }
            }

			Room room = parent.GetRoom();

			// In a room that can be a prison cell, the room outline is drawn in prison or
			// non-prison colour and the gender tint is skipped.
			if (room != null && ForPrisoners && Building_Bed.RoomCanBePrisonCell(room))
			{
				GenDraw.DrawFieldEdges(room.Cells.ToList(), room.isPrisonCell ? Room.PrisonFieldColor : Room.NonPrisonFieldColor);
				return;
			}

			Room room2 = this.parent.GetRoom(RegionType.Set_All);

			// The gender tint is drawn only for indoor rooms with no bed links; Gender.None draws
			// no tint.
			if (BedRefs.NullOrEmpty() && room2 != null && !room2.UsesOutdoorTemperature)
			{
				if (gender == Gender.Female)
				{
					GenDraw.DrawFieldEdges(room2.Cells.ToList(), pink);
				}
				if (gender == Gender.Male)
				{
					GenDraw.DrawFieldEdges(room2.Cells.ToList(), blue);
				}
			}
		}
    }
}
