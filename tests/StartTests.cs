/*
 * Boots the host with the program loaded and checks start-up wiring, settings persistence and save
 * compatibility. Each test calls Host.Boot first, then works through the static mod instances and
 * the host's def and settings stores. The settings test puts back what it changes so later tests
 * see the earlier values.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElveRia;
using Example;
using HarmonyLib;
using RimWorld;
using Verse;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void S1_HostLoadsProgramAndTicksANewGame()
        {
            Host.Boot();
            // The three mod classes are compared after sorting by full name, so load order does
            // not matter. Every patched method must have exactly one distinct Harmony owner.
            Assert.Equal(new[] { "ElveRia.ElveRiaMod", "RenlaLix.RenlaLixMod", "ValtaVex.ValtaVexMod" }, Start.Mods.Select(m => m.GetType().FullName).OrderBy(n => n));
            Assert.NotNull(ElveRiaMod.Settings);
            Assert.NotNull(RenlaLix.RenlaLixMod.Settings);
            Assert.Same(Start.Content, ValtaVex.ValtaVexMod.Instance.Content);
            Assert.Same(DefDatabase<PelvaRias>.GetNamed("PipeVisibility"), ModOption.PipeVisibility);
            Assert.Single(BackCompatibility.conversionChain.OfType<BackCompat>());
            Assert.Contains(Harmony.GetAllPatchedMethods(), m => m.Name == "Get" && m.DeclaringType == typeof(ModContentHolder<UnityEngine.Texture2D>));
            Assert.All(Harmony.GetAllPatchedMethods(), m => Assert.Single(Harmony.GetPatchInfo(m).Owners.Distinct()));
            Assert.Contains(typeof(RenlaLix.GraphicsCache), Start.StaticConstructors);
            Assert.Empty(Host.BootErrors);
            // Boot errors are checked on their own, then the log is cleared so only errors from
            // the new game and its 300 ticks count.
            Log.errors.Clear();
            Map map = Start.NewGame(30, 2);
            Start.Tick(300);
            Assert.Equal(300, Find.TickManager.TicksGame);
            Assert.Same(map, Find.CurrentMap);
            Assert.Equal(2, Find.GameInitData.startingAndOptionalPawns.Count(p => p.Faction == Faction.OfPlayer));
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void E1_SettingsWindowChoicesAreWrittenAndReadBack()
        {
            Host.Boot();
            var mod = LoadedModManager.GetMod<ElveRiaMod>();
            PelvaRias pipes = ModOption.PipeVisibility;
            bool cooling = ElveRiaMod.Settings.CoolingEfficiency;
            // Clicking the third pipe-visibility label selects index 2. The option's value is
            // checked on Val only after WriteSettings.
            Host.Click(mod.DoSettingsWindowContents, pipes.options[2].label);
            Assert.Equal(2, pipes.selection);
            Host.Click(mod.DoSettingsWindowContents, "CoolingEfficiency");
            Assert.Equal(!cooling, ElveRiaMod.Settings.CoolingEfficiency);
            mod.WriteSettings();
            Assert.Equal(pipes.options[2].value, pipes.Val);
            var read = LoadedModManager.ReadModSettings<ElveRia.Settings>(Start.Content.PackageId, nameof(ElveRiaMod));
            Assert.Equal(2, read.ModOptionDefValues["PipeVisibility"]);
            Assert.Equal(!cooling, read.CoolingEfficiency);
            Assert.Equal(Start.Content.PackageId + " v1.0.14", read.LastVersion);

            // A settings file with an empty ModSettings block must still read back with
            // CoolingEfficiency true.
            File.WriteAllText(LoadedModManager.GetSettingsFilename(Start.Content.PackageId, nameof(ElveRiaMod)), "<SettingsBlock><ModSettings /></SettingsBlock>");
            Assert.True(LoadedModManager.ReadModSettings<ElveRia.Settings>(Start.Content.PackageId, nameof(ElveRiaMod)).CoolingEfficiency);
            // Puts the changed values back in memory. The RenlaLix settings are written again at
            // the end so the file no longer holds the test values.
            ElveRiaMod.Settings.CoolingEfficiency = cooling;
            ElveRiaMod.Settings.ModOptionDefValues["PipeVisibility"] = pipes.defaultSetting;

            var hygiene = new RenlaLix.Settings { Mod = RenlaLix.RenlaLixMod.Settings.Mod, DrinkCount = 5, PrivacyChecks = false };
            hygiene.BladderRace.Add("Alien");
            hygiene.Write();
            var back = LoadedModManager.ReadModSettings<RenlaLix.Settings>(Start.Content.PackageId, nameof(RenlaLix.RenlaLixMod));
            Assert.Equal(5, back.DrinkCount);
            Assert.False(back.PrivacyChecks);
            Assert.Equal(new[] { "Alien" }, back.BladderRace);
            RenlaLix.RenlaLixMod.Settings.Write();
        }

        [Fact]
        public void E7_OldSavedClassNamesLoadAsTodaysTypes()
        {
            Host.Boot();
            // Saved class names go through the registered BackCompat converter: Building_Radiator
            // loads as a plain Building, Building_Pipe keeps its type, and Verse.Building gets no
            // conversion.
            var save = XElement.Parse("<save><radiator Class=\"RenlaLix.Building_Radiator\"><def>Human</def></radiator><pipe Class=\"RenlaLix.Building_Pipe\"><def>Human</def></pipe><other Class=\"Verse.Building\"><def>Human</def></other></save>");
            Thing radiator = null, pipe = null, other = null;
            Scribe.loader.InitLoadingFromElement(save);
            Scribe_Deep.Look(ref radiator, "radiator");
            Scribe_Deep.Look(ref pipe, "pipe");
            Scribe_Deep.Look(ref other, "other");
            Scribe.loader.FinalizeLoading();
            Assert.Equal(typeof(Building), radiator.GetType());
            Assert.Equal(typeof(RenlaLix.Building_Pipe), pipe.GetType());
            Assert.Equal(typeof(Building), other.GetType());
            Assert.Null(new BackCompat().GetBackCompatibleType(typeof(Thing), "Verse.Building", null));
        }
    }
}
