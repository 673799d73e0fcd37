/*
 * Runs the thirst, bladder, hygiene, fixture, leisure, fertilizer and storage features end to end
 * on fresh maps from Host.NewMap. Each test spawns colonists, buildings and terrain, then asks for
 * a job from the DBHNeeds think tree, a single node pulled out of it, or a work or joy giver. It
 * runs the job with Host.Run and checks needs, water storage, filth, thoughts and records
 * afterwards. The static helpers look givers up by def name, find a node by type anywhere in the
 * tree, and build towers and rooms in a known state. Tests that switch shared RenlaLixMod.Settings
 * values off put them back in finally blocks.
 */
using System;
using System.Linq;
using Example;
using RenlaLix;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

namespace Tests
{
    public class NeedsTests
    {
        /// <summary>
        /// Looked up by def name on each access. Tests either ask the whole tree for a job package
        /// or pull one node out with Node.
        /// </summary>
        static ThinkNode Tree => DefDatabase<ThinkTreeDef>.GetNamed("DBHNeeds").thinkRoot;
        /// <summary>
        /// Depth-first search. It returns n itself if it is a T, otherwise the first match under
        /// its sub-nodes in list order, or null when no node of that type exists. Calling a node
        /// found this way skips the conditions placed above it in the tree.
        /// </summary>
        static T Node<T>(ThinkNode n) where T : ThinkNode => n as T ?? n.subNodes.Select(Node<T>).FirstOrDefault(x => x != null);
        static Need_Thirst Thirst(Pawn p) => p.needs.TryGetNeed<Need_Thirst>();
        /// <summary>
        /// The cast means only givers whose worker is a WorkGiver_Scanner can be used here. Tests
        /// expect null when the giver finds nothing to do.
        /// </summary>
        static Job Work(string giver, Pawn p) => ((WorkGiver_Scanner)DefDatabase<WorkGiverDef>.GetNamed(giver).Worker).TryGiveJob(p);
        static Job Joy(string giver, Pawn p) => DefDatabase<JoyGiverDef>.GetNamed(giver).Worker.TryGiveJob(p);
        /// <summary>
        /// Sums stack counts, so bottles split over several inventory stacks are all counted.
        /// </summary>
        static int Bottles(Pawn p) => p.inventory.innerContainer.Where(t => t.def == DubDef.DBH_WaterBottle).Sum(t => t.stackCount);

        /// <summary>
        /// Thirst runs from 0 (empty) to 1 (full). The default of 1 leaves the pawn fully hydrated,
        /// so thirst does not compete with the job under test.
        /// </summary>
        static Pawn Colonist(Map map, int x, int z, float thirst = 1f)
        {
            Pawn p = Host.Colonist(map, new IntVec3(x, 0, z));
            Thirst(p).CurLevel = thirst;
            return p;
        }

        /// <summary>
        /// Overwrites the stored water and returns the storage comp, so tests can read how much a
        /// job drew from it.
        /// </summary>
        static CompWaterStorage Tower(Map map, int x, int z, float water)
        {
            var s = Host.Spawn("DBH_WaterTower", map, new IntVec3(x, 0, z)).TryGetComp<CompWaterStorage>();
            s.WaterStorage = water;
            return s;
        }

        // Walls around the rectangle's border, a roof inside; returns the room inside.
        static Room Walled(Map map, int x0, int z0, int x1, int z1)
        {
            foreach (IntVec3 c in CellRect.FromLimits(x0, z0, x1, z1).Cells)
            {
                // Every non-pawn thing in the rectangle is destroyed first, so walls and roof go
                // onto empty cells. ToList copies the list before anything is destroyed.
                foreach (Thing t in c.GetThingList(map).Where(t => !(t is Pawn)).ToList()) t.Destroy();
                if (c.x == x0 || c.x == x1 || c.z == z0 || c.z == z1) Host.Spawn("Wall", map, c);
                else map.roofGrid.SetRoof(c, DefDatabase<RoofDef>.GetNamed("RoofConstructed"));
            }
            // (x0 + 1, z0 + 1) is the first interior cell. For example, Walled(map, 2, 20, 8, 24)
            // walls x 2 and 8 and z 20 and 24, and returns the room of cell (3, 21) inside a 5 by
            // 3 roofed interior.
            return new IntVec3(x0 + 1, 0, z0 + 1).GetRoom(map);
        }

        static T Designator<T>() where T : Designator
        {
            // Single throws unless exactly one designator of type T is in the DBHHygiene category.
            return DefDatabase<DesignationCategoryDef>.GetNamed("DBHHygiene").resolvedDesignators.OfType<T>().Single();
        }

        [Fact]
        public void H13_ThirstyPawnDrinksFromBasin()
        {
            Map map = Host.NewMap();
            // The pawn is fully thirsty, and the only water on the map is a bottle two cells east.
            // The tree must answer with an Ingest job on that bottle.
            Pawn p = Colonist(map, 3, 3, 0f);
            Thing bottle = Host.Spawn("DBH_WaterBottle", map, new IntVec3(5, 0, 3));
            Job job = Tree.TryIssueJobPackage(p, default).job;
            Assert.Equal(JobDefOf.Ingest, job.def);
            Assert.Same(bottle, job.targetA.Thing);
            // With the bottle gone, the shallow water cell placed next is the only source, so the
            // tree must switch to drinking from the ground. That drink refills thirst to exactly
            // 1.
            bottle.Destroy();

            map.terrainGrid.SetTerrain(new IntVec3(7, 0, 3), DefDatabase<TerrainDef>.GetNamed("WaterShallow"));
            job = Tree.TryIssueJobPackage(p, default).job;
            Assert.Equal(DubDef.DBHDrinkFromGround, job.def);
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
            Assert.Equal(1f, Thirst(p).CurLevel);

            // A second pawn at 0.2 stands next to a basin fed by a tower holding 100 units. One
            // tick passes before the giver is asked.
            Pawn q = Colonist(map, 24, 24, 0.2f);
            CompWaterStorage tower = Tower(map, 26, 24, 100f);
            Host.Spawn("DBH_Basin", map, new IntVec3(25, 0, 24));
            Start.Tick(1);
            job = new JobGiver_DrinkWater().TryGiveJob(q);
            Assert.Equal(DubDef.DBHDrinkFromBasin, job.def);
            Assert.Equal(JobCondition.Succeeded, Host.Run(q, job));
            // The expected storage is 100 - 0.04 * 400 = 84, compared to one decimal place.
            Assert.Equal(100f - 0.04f * 400, tower.WaterStorage, 1);
            Assert.True(Thirst(q).CurLevel >= 0.99f);
        }

        [Fact]
        public void H14_PawnPacksStockpilesAndGivesWaterBottles()
        {
            Map map = Host.NewMap();
            CompWaterStorage tower = Tower(map, 4, 26, 100f);
            Host.Spawn("DBH_Basin", map, new IntVec3(3, 0, 26));
            Pawn p = Colonist(map, 3, 3);
            Start.Tick(1);
            // The pack giver is taken straight from the tree and called directly.
            Job job = Node<JobGiver_PackDrink>(Tree).TryGiveJob(p);
            Assert.Equal(DubDef.DBHPackWaterBottle, job.def);
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
            // The pawn ends up carrying DrinkCount bottles, and the tower loses 0.5 per bottle.
            // With a DrinkCount of 4, for instance, 100 - 0.5 * 4 = 98.
            int count = RenlaLixMod.Settings.DrinkCount;
            Assert.Equal(count, Bottles(p));
            Assert.Equal(100f - 0.5f * count, tower.WaterStorage, 2);

            // At 0.2 with bottles in the inventory, drinking is an Ingest job. One bottle lifts
            // thirst to about 0.7 at one decimal place and leaves count - 1 bottles.
            Thirst(p).CurLevel = 0.2f;
            job = new JobGiver_DrinkWater().TryGiveJob(p);
            Assert.Equal(JobDefOf.Ingest, job.def);
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
            Assert.Equal(0.7f, Thirst(p).CurLevel, 1);
            Assert.Equal(count - 1, Bottles(p));

            Pawn q = Colonist(map, 24, 4);
            // The stockpile job asks for StockTarget bottles. Afterwards the map lists 10 bottles;
            // p's carried bottles are not spawned, so ThingsOfDef does not list them. A second
            // request gives no job.
            job = Work("DBHStockpileWaterBottles", q);
            Assert.Equal(WorkGiver_StockpileWaterBottles.StockTarget, job.count);
            Assert.Equal(JobCondition.Succeeded, Host.Run(q, job));
            Assert.Equal(10, map.listerThings.ThingsOfDef(DubDef.DBH_WaterBottle).Sum(t => t.stackCount));
            Assert.Null(Work("DBHStockpileWaterBottles", q));

            Thing bed = Host.Spawn("Bed", map, new IntVec3(26, 0, 26));
            // The patient in bed has thirst 0.1 and gets the o2saturation hediff at 0.5 through
            // the ValtaVex need's HediffAdjuster.
            Pawn patient = Colonist(map, 26, 26, 0.1f);
            patient.needs.TryGetNeed<ValtaVex.Need_O2>().HediffAdjuster(DefDatabase<HediffDef>.GetNamed("o2saturation"), 0.5f);
            // Low thirst alone gives no fluid job. One is given only after dehydration is added at
            // severity 0.2, and it names the patient as targetB.
            Assert.Null(Work("DBHAdministerFluids", p));
            HealthUtility.AdjustSeverity(patient, DubDef.DBHDehydration, 0.2f);
            job = Work("DBHAdministerFluids", p);
            Assert.Equal(DubDef.DBHAdministerFluids, job.def);
            Assert.Same(patient, job.targetB.Thing);
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
            Assert.True(Thirst(patient).CurLevel > 0.5f);
        }

        [Fact]
        public void H14_NoBottleFromADryNet()
        {
            Map map = Host.NewMap();
            // The tower holds only 1 unit. A stockpile job is still handed out, but it ends
            // incompletable and no bottle appears on the map.
            CompWaterStorage tower = Tower(map, 4, 26, 1f);
            Host.Spawn("DBH_Basin", map, new IntVec3(3, 0, 26));
            Pawn q = Colonist(map, 24, 4);
            Start.Tick(1);
            Assert.Equal(JobCondition.Incompletable, Host.Run(q, Work("DBHStockpileWaterBottles", q)));
            Assert.Empty(map.listerThings.ThingsOfDef(DubDef.DBH_WaterBottle));

            // Each pair is the tower's water and the bottles expected after an incompletable pack
            // job. 0.3 gives none and 0.7 gives one, which matches the 0.5 units per bottle seen
            // in the previous test.
            foreach (var (water, bottles) in new[] { (0.3f, 0), (0.7f, 1) })
            {
                // A fresh pawn each round, so Bottles counts only what that round packed.
                Pawn p = Colonist(map, 3, 3);
                tower.WaterStorage = water;
                Assert.Equal(JobCondition.Incompletable, Host.Run(p, Node<JobGiver_PackDrink>(Tree).TryGiveJob(p)));
                Assert.Equal(bottles, Bottles(p));
            }
        }

        [Fact]
        public void H15_ColonistsGetTheNeedsAndTheRulesDecideForOthers()
        {
            Map map = Host.NewMap();
            Pawn p = Colonist(map, 5, 5);
            // A new colonist has all three needs.
            Assert.NotNull(p.needs.TryGetNeed(DubDef.DBHThirst));
            Assert.NotNull(p.needs.TryGetNeed(DubDef.Bladder));
            Assert.NotNull(p.needs.TryGetNeed(DubDef.Hygiene));
            // ShouldHaveNeed is asked directly, so each rule is checked without needs being added
            // to or removed from the pawn.
            Func<NeedDef, bool> has = nd => p.needs.ShouldHaveNeed(nd);
            RenlaLix.Settings s = RenlaLixMod.Settings;
            try
            {
                // ThirstNeed is set through the type, while the other switches are on the instance
                // s. Turning it off removes thirst from a colonist.
                RenlaLix.Settings.ThirstNeed = false;
                Assert.False(has(DubDef.DBHThirst));
                RenlaLix.Settings.ThirstNeed = true;
                // With OverrideNd on, listing the pawn's race in HygieneRace takes hygiene away
                // but keeps the bladder. With OverrideNd off, hygiene returns even though the race
                // stays listed.
                s.OverrideNd = true;
                s.HygieneRace.Add(p.def.defName);
                Assert.False(has(DubDef.Hygiene));
                Assert.True(has(DubDef.Bladder));
                s.OverrideNd = false;
                Assert.True(has(DubDef.Hygiene));

                // Turns the colonist into a prisoner of the player: no faction, the player as host
                // faction, and the prisoner flag set.
                p.SetFaction(null);
                p.guest.hostFactionInt = Faction.OfPlayer;
                p.guest.isPrisonerInt = true;
                Assert.True(has(DubDef.Bladder));
                // With PrisonersGetBladder off, the prisoner has neither bladder nor thirst but
                // keeps hygiene.
                s.PrisonersGetBladder = false;
                Assert.False(has(DubDef.Bladder));
                Assert.False(has(DubDef.DBHThirst));
                Assert.True(has(DubDef.Hygiene));
                s.PrisonersGetBladder = true;

                // Clearing the prisoner flag leaves a guest of the player. Hygiene then follows
                // GuestsGetHygiene, and the bladder matches GuestsGetBladder whatever value it
                // holds.
                p.guest.isPrisonerInt = false;
                s.GuestsGetHygiene = false;
                Assert.False(has(DubDef.Hygiene));
                Assert.True(has(DubDef.Bladder) == s.GuestsGetBladder);
                // With no host faction either, the pawn gets neither bladder nor thirst.
                p.guest.hostFactionInt = null;
                Assert.False(has(DubDef.Bladder));
                Assert.False(has(DubDef.DBHThirst));

                // A player pet has thirst, and it gets a bladder only with PetsGetBladder on.
                // Losing its faction takes away both bladder and thirst.
                Pawn pet = Host.Animal(Faction.OfPlayer);
                Assert.NotNull(pet.needs.TryGetNeed(DubDef.DBHThirst));
                Assert.False(pet.needs.ShouldHaveNeed(DubDef.Bladder));
                s.PetsGetBladder = true;
                Assert.True(pet.needs.ShouldHaveNeed(DubDef.Bladder));
                pet.SetFaction(null);
                Assert.False(pet.needs.ShouldHaveNeed(DubDef.Bladder));
                Assert.False(pet.needs.ShouldHaveNeed(DubDef.DBHThirst));
            }
            finally
            {
                // Restores every switch changed above and takes the race back out of HygieneRace,
                // even when an assertion failed.
                RenlaLix.Settings.ThirstNeed = true;
                s.OverrideNd = false;
                s.HygieneRace.Remove(p.def.defName);
                s.PrisonersGetBladder = true;
                s.GuestsGetHygiene = true;
                s.PetsGetBladder = false;
            }
        }

        [Fact]
        public void H16_FullBladderIsRelievedOutsideAndMessesAreCleaned()
        {
            Map map = Host.NewMap();
            // Privacy checks are on and a second colonist stands two cells away. After relieving
            // itself on open ground, the pawn must have both the openDefecation and the
            // ToiletPrivacy memories.
            RenlaLixMod.Settings.PrivacyChecks = true;
            Pawn p = Colonist(map, 3, 3);
            Pawn watcher = Colonist(map, 5, 3);
            // With the bladder at 0.1 and no toilet on the map, the tree's job targets a plain
            // cell. That cell then gets 10 sewage and a faeces or urine filth, and the bladder is
            // refilled to 1.
            p.needs.TryGetNeed<Need_Bladder>().CurLevel = 0.1f;
            Job job = Tree.TryIssueJobPackage(p, default).job;
            IntVec3 cell = job.targetA.Cell;
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
            Assert.Equal(1f, p.needs.TryGetNeed<Need_Bladder>().CurLevel);
            Assert.Equal(10f, DubUtils.Hygiene(map).SewageGrid.ValueAt(cell));
            Assert.Contains(cell.GetThingList(map), t => t.def == DubDef.FilthFaeces || t.def == DubDef.FilthUrine);
            Assert.Contains(p.needs.mood.thoughts.memories.memories, m => m.def == DubDef.openDefecation);
            Assert.Contains(p.needs.mood.thoughts.memories.memories, m => m.def == DubDef.ToiletPrivacy);

            // Food poisoning at full severity lets JobGiver_Poop hand out a job that leaves vomit.
            // Each pawn is asked up to 3000 times because a single call may give nothing, and the
            // healthy watcher must get no job in any of them.
            HealthUtility.AdjustSeverity(p, HediffDefOf.FoodPoisoning, 1f);
            var giver = Node<JobGiver_Poop>(Tree);
            job = Enumerable.Range(0, 3000).Select(_ => giver.TryGiveJob(watcher)).FirstOrDefault(j => j != null);
            Assert.Null(job);
            job = Enumerable.Range(0, 3000).Select(_ => giver.TryGiveJob(p)).First(j => j != null);
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
            Assert.NotEmpty(map.listerThings.ThingsOfDef(ThingDefOf.Filth_Vomit));

            Host.Spawn("Bed", map, new IntVec3(25, 0, 25));
            // Both pawns lie in beds with almost empty bladders. The patient is poisoned; the
            // sleeper has the o2saturation hediff at 0.5.
            Pawn patient = Colonist(map, 25, 25);
            HealthUtility.AdjustSeverity(patient, HediffDefOf.FoodPoisoning, 1f);
            patient.needs.TryGetNeed<Need_Bladder>().CurLevel = 0.001f;
            Host.Spawn("Bed", map, new IntVec3(5, 0, 25));
            Pawn sleeper = Colonist(map, 5, 25);
            sleeper.needs.TryGetNeed<ValtaVex.Need_O2>().HediffAdjuster(DefDatabase<HediffDef>.GetNamed("o2saturation"), 0.5f);
            sleeper.needs.TryGetNeed<Need_Bladder>().CurLevel = 0.001f;
            // After 150 ticks exactly one bedpan exists, next to or under the patient, and the
            // patient's bladder is above 0.9.
            Start.Tick(150);
            Thing pan = map.listerThings.ThingsOfDef(ThingDef.Named("DBH_Bedpan")).Single();
            Assert.True(pan.Position.AdjacentTo8WayOrInside(patient.Position));
            Assert.True(patient.needs.TryGetNeed<Need_Bladder>().CurLevel > 0.9f);
            // Cleaning the bedpan destroys it and adds exactly one cleaned mess to the watcher's
            // record.
            job = Work("DBHCleanBedpan", watcher);
            Assert.Equal(JobCondition.Succeeded, Host.Run(watcher, job));
            Assert.True(pan.Destroyed);
            Assert.Equal(1f, watcher.records.GetValue(RecordDefOf.MessesCleaned));
        }

        [Fact]
        public void H3_DirtyColonistWashesWithTowerAndHotTankWater()
        {
            Map map = Host.NewMap();
            RenlaLixMod.Settings.PrivacyChecks = true;
            CompWaterStorage tower = Tower(map, 4, 26, 100f);
            Host.Spawn("DBH_Basin", map, new IntVec3(3, 0, 26));
            // The hot tank starts at HeaterTemp 1. Washing must draw it below 0.5 and the tower
            // below 80, so water is taken from both.
            var hot = Host.Spawn("HotWaterTank", map, new IntVec3(3, 0, 27)).TryGetComp<ElveRia.CompHeatStore>();
            hot.HeaterTemp = 1f;
            // The female washer and the male watcher at (3, 24), near the basin at (3, 26), set up
            // the WashPrivacy memory checked at the end.
            Pawn p = Colonist(map, 3, 3), watcher = Colonist(map, 3, 24);
            p.gender = Gender.Female;
            watcher.gender = Gender.Male;
            p.needs.TryGetNeed<Need_Hygiene>().CurLevel = 0.2f;
            Start.Tick(1);
            Job job = Tree.TryIssueJobPackage(p, default).job;
            Assert.Equal("DBHWash", job.def.defName);
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
            // Washing must bring hygiene to at least 0.99.
            Assert.True(p.needs.TryGetNeed<Need_Hygiene>().CurLevel >= 0.99f);
            Assert.True(tower.WaterStorage < 80f);
            Assert.True(hot.HeaterTemp < 0.5f);
            Assert.Contains(p.needs.mood.thoughts.memories.memories, m => m.def == DubDef.WashPrivacy);
        }

        [Fact]
        public void H17_FixturesFollowGenderAndBedLinksInTheirRoom()
        {
            Map map = Host.NewMap();
            // Two toilets in the 5 by 3 walled room give it the PublicBathroom role.
            Room room = Walled(map, 2, 20, 8, 24);
            Thing a = Host.Spawn("DBH_Toilet", map, new IntVec3(4, 0, 22));
            Thing b = Host.Spawn("DBH_Toilet", map, new IntVec3(6, 0, 22));
            Assert.Equal("PublicBathroom", room.Role.defName);
            Pawn man = Colonist(map, 3, 3), woman = Colonist(map, 4, 3);
            man.gender = Gender.Male;
            woman.gender = Gender.Female;
            var comp = a.TryGetComp<CompAssignableToPawn_FixtureUnused>();
            var other = (Building_AssignableFixture)b;
            // Finds toilet a's gender button by its description. It returns null when the button
            // is not shown.
            Func<Command_Action> genderButton = () => a.GetGizmos().OfType<Command_Action>().SingleOrDefault(g => g.defaultDesc == "ChangeGenderRestriction".Translate());
            // Pressing a's button sets toilet b in the same room to Female as well: men are
            // refused there, women are accepted.
            genderButton().ProcessInput(null);
            Assert.Equal(Gender.Female, b.TryGetComp<CompAssignableToPawn_FixtureUnused>().gender);
            Assert.False(other.PawnAllowed(man).Accepted);
            Assert.True(other.PawnAllowed(woman).Accepted);
            // After two more toggles, b accepts both sexes again.
            comp.ToggleGender();
            comp.ToggleGender();
            Assert.True(other.PawnAllowed(man).Accepted && other.PawnAllowed(woman).Accepted);

            // The bed is owned by the man. Linking a to it hides the gender button, lets only the
            // man use b, and turns the room into a PrivateBathroom.
            var bed = (Building_Bed)Host.Spawn("Bed", map, new IntVec3(25, 0, 25));
            bed.CompAssignableToPawn.assignedPawns.Add(man);
            comp.SetBed(bed);
            Assert.Null(genderButton());
            Assert.True(other.PawnAllowed(man).Accepted);
            Assert.False(other.PawnAllowed(woman).Accepted);
            Assert.Equal("PrivateBathroom", a.GetRoom().Role.defName);
        }

        [Fact]
        public void H18_SaunaRoomSteamsAndRelaxes()
        {
            Map map = Host.NewMap();
            // A heater and a bench in the walled room give it the SaunaRoom role. The joy job then
            // puts the bench cell in targetB.
            Room room = Walled(map, 2, 20, 8, 24);
            Thing heater = Host.Spawn("DBH_SaunaHeater", map, new IntVec3(4, 0, 22));
            Thing bench = Host.Spawn("DBH_SaunaBench", map, new IntVec3(6, 0, 22));
            Assert.Same(DubDef.SaunaRoom, room.Role);
            Pawn p = Colonist(map, 5, 23);
            p.needs.joy.CurLevel = 0.2f;
            Job job = Joy("DBHUseSauna", p);
            Assert.Equal(bench.Position, job.targetB.Cell);
            // Started and ticked for 30 ticks before Host.Run, so the middle of the job can be
            // checked: the pawn has the Washing hediff and the heater has steam ticks left.
            // Finishing removes Washing and raises joy.
            p.jobs.StartJob(job);
            Start.Tick(30);
            Assert.True(p.health.hediffSet.HasHediff(DubDef.Washing));
            Assert.True(heater.TryGetComp<Comp_SaunaHeater>().steamTicks > 0);
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
            Assert.False(p.health.hediffSet.HasHediff(DubDef.Washing));
            Assert.True(p.needs.joy.CurLevel > 0.2f);
        }

        [Fact]
        public void H19_HotTubPoolAndWashingMachineGiveJoy()
        {
            Map map = Host.NewMap();
            Room room = Walled(map, 2, 20, 8, 24);
            // The room is set to 25 degrees before the tub and pool are spawned.
            room.Temperature = 25f;
            Thing tub = Host.Spawn("DBH_HotTub", map, new IntVec3(4, 0, 22));
            Thing pool = Host.Spawn("DBH_SwimmingPool", map, new IntVec3(6, 0, 22));
            Thing washer = Host.Spawn("DBH_WashingMachine", map, new IntVec3(25, 0, 25));
            // Tub and pool are checked the same way, each with a fresh pawn. The giver must target
            // that building, and the job must raise joy above 0.3 and hygiene above 0.2. The giver
            // name is the failure message.
            foreach (var (giver, target) in new[] { ("DBHUseHotTub", tub), ("DBHGoSwimming", pool) })
            {
                Pawn p = Colonist(map, 3, 3);
                p.needs.joy.CurLevel = 0.2f;
                p.needs.TryGetNeed<Need_Hygiene>().CurLevel = 0.2f;
                Job job = Joy(giver, p);
                Assert.Same(target, job.targetA.Thing);
                Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
                Assert.True(p.needs.joy.CurLevel > 0.3f, giver);
                Assert.True(p.needs.TryGetNeed<Need_Hygiene>().CurLevel > 0.2f, giver);
            }
            Pawn q = Colonist(map, 3, 3);
            q.needs.joy.CurLevel = 0.2f;
            // The washing machine at (25, 25) is outside the room. Watching it ends incompletable
            // until a PowerConduit is spawned on its cell and one tick passes. A new watch job
            // then succeeds and lifts joy above 0.25.
            Job watch = Joy("DBHWatchWashingMachine", q);
            Assert.Same(washer, watch.targetA.Thing);
            Assert.Equal(JobCondition.Incompletable, Host.Run(q, watch));
            Host.Spawn("PowerConduit", map, washer.Position);
            Start.Tick(1);
            Assert.Equal(JobCondition.Succeeded, Host.Run(q, Joy("DBHWatchWashingMachine", q)));
            Assert.True(q.needs.joy.CurLevel > 0.25f);
        }

        [Fact]
        public void H20_FertilizerAreaCoversOnlyFertileGround()
        {
            Map map = Host.NewMap();
            var des = Designator<Designator_AreaPlaceFertilizer>();
            // Opening the designator shows a float menu. The helper removes the newest menu from
            // the window stack, runs the option with the given label, and checks the designator is
            // still selected.
            Action<string> pick = label =>
            {
                des.ProcessInput(null);
                FloatMenu menu = Find.WindowStack.Windows.OfType<FloatMenu>().Last();
                Find.WindowStack.TryRemove(menu);
                menu.options.First(o => o.Label == label).action();
                Assert.Same(des, Find.DesignatorManager.SelectedDesignator);
            };
            pick("AddFertilizerArea");
            TerrainDef soil = DefDatabase<TerrainDef>.GetNamed("Soil"), rock = DefDatabase<TerrainDef>.GetNamed("MarsRockRough");
            // Cells (3, 3) and (4, 3) are soil; (5, 3) is rough rock. Designating all three adds
            // only the two soil cells to the fertilizer area.
            var cells = CellRect.FromLimits(3, 3, 5, 3).Cells.ToList();
            map.terrainGrid.SetTerrain(cells[0], soil);
            map.terrainGrid.SetTerrain(cells[1], soil);
            map.terrainGrid.SetTerrain(cells[2], rock);
            des.DesignateMultiCell(cells);
            Area area = map.areaManager.Get<Area_Fertilizer>();
            Assert.True(area[cells[0]] && area[cells[1]]);
            Assert.False(area[cells[2]]);

            // In remove mode only the first cell leaves the area; (4, 3) stays.
            pick("RemoveFertilizerArea");
            des.DesignateMultiCell(cells.Take(1));
            Assert.False(area[cells[0]]);
            Assert.True(area[cells[1]]);
        }

        [Fact]
        public void H21_ComposterFridgeAndDrainedTower()
        {
            Map map = Host.NewMap();
            Pawn p = Colonist(map, 3, 3);
            var composter = (Building_Composter)Host.Spawn("DBH_Composter", map, new IntVec3(5, 0, 5));
            Thing sludge = Host.Spawn("FecalSludge", map, new IntVec3(3, 0, 6));
            // A 30-stack of sludge fills the composter: the load job leaves compostCount at
            // Capacity with no space left.
            sludge.stackCount = 30;
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, Work("DBHLoadComposter", p)));
            Assert.Equal(Building_Composter.Capacity, composter.compostCount);
            Assert.Equal(0, composter.SpaceLeftForCompostingMaterial);

            var fridge = (Building_Fridge)Host.Spawn("DBH_Fridge", map, new IntVec3(7, 0, 5));
            // Rations near the pawn, one paste meal far away at (3, 20) and one at (3, 8). The
            // test only checks that the meal at (3, 8) ends up in the fridge's foods and is no
            // longer spawned.
            Host.Spawn("Rations", map, new IntVec3(3, 0, 4));
            Host.Spawn("MealNutrientPaste", map, new IntVec3(3, 0, 20));
            Thing meal = Host.Spawn("MealNutrientPaste", map, new IntVec3(3, 0, 8));
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, Work("DBHLoadFridge", p)));
            Assert.Contains(meal, fridge.foods);
            Assert.False(meal.Spawned);

            CompWaterStorage tower = Tower(map, 25, 25, 100f);
            var drain = Designator<Designator_DrainWater>();
            // Designating the tower's cell puts drainOutDes on the tower. The drain job empties
            // the tower and removes the designation. Afterwards the empty tower can be neither
            // designated nor given another drain job.
            drain.DesignateMultiCell(new[] { tower.parent.Position });
            Assert.NotNull(map.designationManager.DesignationOn(tower.parent, DubDef.drainOutDes));
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, Work("DBHDrainWater", p)));
            Assert.Equal(0f, tower.WaterStorage);
            Assert.Null(map.designationManager.DesignationOn(tower.parent, DubDef.drainOutDes));
            Assert.False(drain.CanDesignateCell(tower.parent.Position).Accepted);
            Assert.Null(Work("DBHDrainWater", p));
        }

        [Fact]
        public void ThirstRules_CategoriesPrioritiesAndWhichWaterIsTaken()
        {
            Map map = Host.NewMap();
            Pawn p = Colonist(map, 3, 3, 0.5f);
            var urgent = Node<JobGiver_DrinkWaterUrgent>(Tree);
            var parched = Node<ThinkNode_ConditionalThirst>(Tree);
            var drink = new JobGiver_DrinkWater();
            // A level of 0.5 counts as Hydrated, and the normal drink giver's priority is 0.
            Assert.Equal(ThirstCategory.Hydrated, Thirst(p).CurCategory);
            Assert.Equal(0f, drink.GetPriority(p));
            // At 0.2 the pawn is Thirsty: the normal giver has priority 9.6, the urgent one 0, and
            // the parched condition is not met. With no water on the map, no job is given.
            Thirst(p).CurLevel = 0.2f;
            Assert.Equal(ThirstCategory.Thirsty, Thirst(p).CurCategory);
            Assert.Equal(9.6f, drink.GetPriority(p));
            Assert.Equal(0f, urgent.GetPriority(p));
            Assert.False(parched.Satisfied(p));
            Assert.Null(drink.TryGiveJob(p));

            // Shallow water carrying 10 sewage, plus an empty tower behind a basin: the normal
            // giver still gives nothing.
            IntVec3 foul = new IntVec3(6, 0, 3);
            map.terrainGrid.SetTerrain(foul, DefDatabase<TerrainDef>.GetNamed("WaterShallow"));
            DubUtils.Hygiene(map).SewageGrid.AddAt(foul, 10);
            Assert.Null(drink.TryGiveJob(p));
            CompWaterStorage tower = Tower(map, 4, 26, 0f);
            Host.Spawn("DBH_Basin", map, new IntVec3(3, 0, 26));
            Start.Tick(1);
            Assert.Null(drink.TryGiveJob(p));

            // At 0, one need interval adds dehydration. That satisfies the parched condition and
            // lifts the urgent giver to 9.6, which sends the pawn to the foul water cell at a
            // sprint.
            Thirst(p).CurLevel = 0f;
            Thirst(p).NeedInterval();
            Assert.True(p.health.hediffSet.HasHediff(DubDef.DBHDehydration));
            Assert.True(parched.Satisfied(p));
            Assert.Equal(9.6f, urgent.GetPriority(p));
            Job job = urgent.TryGiveJob(p);
            Assert.Equal(foul, job.targetA.Cell);
            Assert.Equal(LocomotionUrgency.Sprint, job.locomotionUrgency);

            // With 1 unit in the tower the basin job is given, but it ends incompletable with less
            // than 0.04 left.
            tower.WaterStorage = 1f;
            Thirst(p).CurLevel = 0.2f;
            job = drink.TryGiveJob(p);
            Assert.Equal(DubDef.DBHDrinkFromBasin, job.def);
            Assert.Equal(JobCondition.Incompletable, Host.Run(p, job));
            Assert.True(tower.WaterStorage < 0.04f);

            Thing meal = Host.Spawn("MealNutrientPaste", map, new IntVec3(5, 0, 5));
            // Ingested returns the nutrition gained, and thirst rises by a fifth of it. For
            // example, 0.9 nutrition adds 0.18, checked to four decimal places.
            float before = Thirst(p).CurLevel, got = meal.Ingested(p, 1f);
            Assert.Equal(before + got * 0.2f, Thirst(p).CurLevel, 4);
        }

        [Fact]
        public void PackRules_OnlyWhenHydratedAndShortOfDrinks()
        {
            Map map = Host.NewMap();
            // At thirst 0.5 no pack job is given, even with a 20-stack of bottles in reach. At 1
            // the giver makes a TakeInventory job for DrinkCount bottles.
            Pawn p = Colonist(map, 3, 3, 0.5f);
            var pack = Node<JobGiver_PackDrink>(Tree);
            Thing stack = Host.Spawn("DBH_WaterBottle", map, new IntVec3(5, 0, 3));
            stack.stackCount = 20;
            Assert.Null(pack.TryGiveJob(p));
            Thirst(p).CurLevel = 1f;
            Job job = pack.TryGiveJob(p);
            Assert.Equal(JobDefOf.TakeInventory, job.def);
            Assert.Equal(RenlaLixMod.Settings.DrinkCount, job.count);
            Assert.Equal(JobCondition.Succeeded, Host.Run(p, job));
            Assert.Equal(job.count, Bottles(p));
            // Switching AllowDrinkPacking off stops the giver. The finally puts the setting back.
            RenlaLixMod.Settings.AllowDrinkPacking = false;
            try { Assert.Null(pack.TryGiveJob(p)); }
            finally { RenlaLixMod.Settings.AllowDrinkPacking = true; }
            // With DrinkMin + 1 more bottles split off the ground stack into the inventory, no
            // pack job is given.
            p.inventory.innerContainer.TryAdd(stack.SplitOff(RenlaLixMod.Settings.DrinkMin + 1));
            Assert.Null(pack.TryGiveJob(p));
        }
    }
}
