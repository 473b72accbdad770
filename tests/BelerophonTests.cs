/*
 * Drives the Belerophon module on a Ship built for each test and checks the text the components
 * print for sounds, animations, highlights and GUI frames. Console output is captured for each
 * instance and read through Said, so each assertion sees only what happened since the previous
 * read. Tick and Gui run physics rounds and GUI frames. Eva, At, Goto and Away place the kerbal on
 * the x axis, where the nodes stand 10 m apart: Door1 is at x = 0 and ReactorCoreManagementNode at
 * x = 150.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of shared/JOBS.md, run on the example's ship as the game joins it, then the rules they
/// rest on. Each test reads what the stand-ins played and drew.
/// </summary>
public class BelerophonTests
{
    /// <summary>
    /// Not readonly, because some tests swap in a ship built or changed differently, and every
    /// helper reads this field, so it then acts on the new ship. Building a Ship also resets the
    /// static editor flag, camera mode, vessel list and active vessel.
    /// </summary>
    private Ship ship = new Ship();
    private readonly StringWriter output = new StringWriter();

    public BelerophonTests()
    {
        // Standard output, where the components write what is played and drawn, goes into output
        // from here on.
        Console.SetOut(output);
        ship.Start();
    }

    /// <summary>
    /// What the stand-ins wrote since the last call.
    /// </summary>
    private string Said()
    {
        // Returns the buffer and empties it: if Tick printed two lines, a later Gui returns only
        // its frame.
        var said = output.ToString();
        output.GetStringBuilder().Clear();
        return said;
    }

    /// <summary>
    /// Each of the n rounds sends FixedUpdate to every part of every vessel, including the
    /// kerbal's.
    /// </summary>
    private string Tick(int n = 1)
    {
        ship.Tick(n);
        return Said();
    }

    private string Gui(string press = null)
    {
        // Null clears any earlier press, so Gui() presses nothing. With a label, the matching
        // button answers true in this same frame, so its effects, such as a beep, show here, and
        // the page it opens shows in the next call.
        GUILayout.Press(press);
        ship.Gui();
        return Said();
    }

    /// <summary>
    /// The kerbal, on EVA, walks to the node; two ticks, since the first EVA tick closes every
    /// station out of range.
    /// </summary>
    private string Eva(string node)
    {
        FlightGlobals.ActiveVessel = ship.Kerbal;
        ship.Goto(node);
        return Tick(2);
    }

    private void At(string node, float dx)
    {
        // Only the x offset is kept. Every node lies at y = z = 0, so the kerbal stands dx metres
        // from the node: At("Door5", 2) puts it at x = 42.
        var position = ship.Root.FindModelTransform(node).position;
        ship.Goto(new Vector3(position.x + dx, 0, 0));
    }

    private void Away()
    {
        // 40 m straight above Door1 at the origin, outside the 1.5 m and 3 m ranges these tests
        // rely on, so whatever was open closes.
        ship.Goto(new Vector3(0, 40, 0));
    }

    private static int Count(string said, string line)
    {
        // Matches whole lines only, so a line ending in ", looping" is not counted when the plain
        // line is asked for. A count above 1 shows something repeated across ticks.
        return said.Split('\n').Count(l => l == line);
    }

    [Fact]
    public void FirstTickSetsUpTheReactorSoundAndFindsTheDrive()
    {
        // Set before the first tick so the reactor sound's asserted 0.5 can be told apart from the
        // default of 1.
        GameSettings.SHIP_VOLUME = 0.5f;
        Tick();
        var audio = ship.Module.reactorSound.audio;
        Assert.Equal(("Belerophon_Reactor", true, 0.5f), (audio.clip.name, audio.loop, audio.volume));
        ship.Drive.gravityEnabled = true;
        Assert.Contains("sound Belerophon_Reactor plays from Belerophon, looping", Tick());
        // Altitude 80 keeps this ship above the 50 m leg threshold. Without the drive the reactor
        // sound is still set up, and the same AudioSource is kept on later ticks.
        ship = new Ship(drive: false);
        ship.Vessel.altitude = 80;
        ship.Start();
        Tick();
        audio = ship.Module.reactorSound.audio;
        Tick(2);
        Assert.Same(audio, ship.Module.reactorSound.audio);
    }

    [Fact]
    public void LegsLowerBelow50mAndRaiseAboveOncePerCrossing()
    {
        // Three ticks at each height: the counts of 1 show the animation and sound play on
        // crossing 50 m, not on every tick below or above it.
        ship.Vessel.altitude = 30;
        var lowered = Tick(3);
        Assert.Equal(1, Count(lowered, "animation LandingLegsLower plays on LandingLegs"));
        Assert.Equal(1, Count(lowered, "sound Belerophon_LandingLegs plays from Belerophon"));
        ship.Vessel.altitude = 80;
        var raised = Tick(3);
        Assert.Equal(1, Count(raised, "animation LandingLegsRaise plays on LandingLegs"));
        Assert.Equal(1, Count(raised, "sound Belerophon_LandingLegs plays from Belerophon"));
        ship.Vessel.altitude = 30;
        Assert.Equal(1, Count(Tick(3), "animation LandingLegsLower plays on LandingLegs"));
    }

    [Fact]
    public void RadarAltitudeIsTakenAboveTheTerrainWithSeaLevelAsFloor()
    {
        // 80 − 40 = 40 m above terrain is below 50 m, so the legs lower on the first tick even
        // though the altitude is 80.
        ship.Vessel.altitude = 80;
        ship.Vessel.pqsAltitude = 40;
        Assert.Contains("animation LandingLegsLower", Tick());
        // Terrain at −100 is floored at sea level: 45 − 0 = 45 keeps the legs down, whereas 45 +
        // 100 = 145 would raise them.
        ship.Vessel.altitude = 45;
        ship.Vessel.pqsAltitude = -100;
        Assert.DoesNotContain("animation LandingLegsRaise", Tick(2));
    }

    [Fact]
    public void ReactorHumLoopsWhileLcarsIsOnAndStopsOnTheTickAfter()
    {
        ship.Drive.gravityEnabled = true;
        Assert.Equal(1, Count(Tick(3), "sound Belerophon_Reactor plays from Belerophon, looping"));
        ship.Drive.gravityEnabled = false;
        Assert.Contains("sound Belerophon_Reactor stops at Belerophon", Tick());
    }

    [Fact]
    public void RootPartIsNotHighlightedInIvaOrOnEva()
    {
        // SetHighlight writes only on a change, so "highlight off" appears only when a tick clears
        // a highlight that was on.
        ship.Root.SetHighlight(true);
        Assert.DoesNotContain("highlight off", Tick());
        CameraManager.Instance.currentCameraMode = CameraManager.CameraMode.IVA;
        Assert.Contains("highlight off Belerophon", Tick());
        CameraManager.Instance.currentCameraMode = CameraManager.CameraMode.Flight;
        // Flight mode again, but with the kerbal active the ship's highlight is also cleared.
        ship.Root.SetHighlight(true);
        FlightGlobals.ActiveVessel = ship.Kerbal;
        Assert.Contains("highlight off Belerophon", Tick());
    }

    [Fact]
    public void DoorOpensWhenTheKerbalComesNearAndClosesWhenNoDoorIsNear()
    {
        // Door5 at x = 40 uses the large-door sound; Door2 further down uses the small one.
        Assert.Contains("animation Door5 plays on Door5\nsound Belerophon_largeDoor plays from Door5\n", Eva("Door5"));
        Away();
        Assert.Contains("animation Door5c plays on Door5\nsound Belerophon_largeDoor plays from Door5\n", Tick());
        Tick();
        ship.Goto("Door2");
        Assert.Contains("animation Door2 plays on Door2\nsound Belerophon_smallDoor plays from Door2\n", Tick());
        Away();
        Tick(2);
        // Door2 moved to x = 2 stands 2 m from Door1. At x = −1 only Door1 is within 1.5 m; at x =
        // 1 both are, and after Away it is still Door1 that closes.
        ship.Root.FindModelTransform("Door2").position = new Vector3(2, 0, 0);
        At("Door1", -1);
        Assert.Contains("animation Door1 plays", Tick());
        At("Door1", 1);
        Tick();
        Away();
        Assert.Contains("animation Door1c plays on Door1\n", Tick());
    }

    [Fact]
    public void DoorsOpenWithin1_5mDoor5Within3mAndDoors8And9AtTheirHatches()
    {
        FlightGlobals.ActiveVessel = ship.Kerbal;
        // x = 2 is 2 m from Door1, outside its 1.5 m. The same 2 m from Door5 at x = 40 falls
        // within its 3 m.
        At("Door1", 2);
        Assert.DoesNotContain("animation Door", Tick());
        At("Door5", 2);
        Assert.Contains("animation Door5 plays", Tick());
        Away();
        Tick(2);
        // Door8 does not open at its own node (x = 60) but at OuterHatch (x = 80), just as Door9
        // opens at InnerHatch (x = 90).
        ship.Goto("Door8");
        Assert.DoesNotContain("animation Door", Tick());
        ship.Goto("OuterHatch");
        Assert.Contains("animation Door8 plays on Door8\nsound Belerophon_smallDoor plays from Door8\n", Tick());
        Away();
        Tick(2);
        ship.Goto("InnerHatch");
        Assert.Contains("animation Door9 plays on Door9\nsound Belerophon_smallDoor plays from Door9\n", Tick());
    }

    [Fact]
    public void TheLastDoorOrStationInRangeWins()
    {
        // With Door2 on top of Door1 both are in range, and only Door2, later in the node list,
        // opens. The same holds for EngeneeringStation placed over ScienceStation.
        ship.Root.FindModelTransform("Door2").position = ship.Root.FindModelTransform("Door1").position;
        var opened = Eva("Door1");
        Assert.Contains("animation Door2 plays", opened);
        Assert.DoesNotContain("animation Door1", opened);
        ship.Root.FindModelTransform("ScienceStation").position = ship.Root.FindModelTransform("EngeneeringStation").position;
        Eva("EngeneeringStation");
        var frame = Gui();
        Assert.Contains("Engeneering:", frame);
        Assert.DoesNotContain("Science", frame);
    }

    [Fact]
    public void StationPlaysOpenOnceAndChoosesItsPanelThenCloseOnceOnLeaving()
    {
        // Eva's two ticks plus one more: the open sound plays once across three ticks at the
        // station.
        var arrived = Eva("EngeneeringStation") + Tick();
        Assert.Equal(1, Count(arrived, "sound LCARS_SubsystemOpen plays from EngeneeringStation"));
        Assert.Contains("Engeneering:", Gui());
        Away();
        Assert.Equal(1, Count(Tick(2), "sound LCARS_SubsystemClose plays from EngeneeringStation"));
        // After leaving, no window is drawn at all, not even its position line.
        Assert.Equal("", Gui());
    }

    [Fact]
    public void PanelsShowOnlyOnEvaAfterAStationEachInAWindowThatKeepsItsPlace()
    {
        FlightGlobals.ActiveVessel = ship.Kerbal;
        // On EVA but at no station, so no window is drawn.
        Tick();
        Assert.Equal("", Gui());
        Eva("ReactorCoreManagementNode");
        // The drag applies to the next window drawn, the reactor's, which appears at (120, 120)
        // and is then moved by (30, 10). The engineering window keeps its own (120, 120), and back
        // at the reactor the window appears at (150, 130).
        GUILayout.Drag(30, 10);
        Assert.StartsWith("window at (120, 120)\nReactor Core Management\n", Gui());
        Eva("EngeneeringStation");
        Assert.StartsWith("window at (120, 120)\nEngeneering:\n", Gui());
        Eva("ReactorCoreManagementNode");
        Assert.StartsWith("window at (150, 130)\nReactor Core Management\n", Gui());
        // With the ship active again there is no panel, even though the kerbal still stands at the
        // node.
        FlightGlobals.ActiveVessel = ship.Vessel;
        Assert.Equal("", Gui());
    }

    [Fact]
    public void ReactorPanelShowsPowerSystemsAndTheOdnJunctionEachChoiceBeeping()
    {
        ship.Drive.gravityEnabled = true;
        Eva("ReactorCoreManagementNode");
        // Pressing a choice draws the current page and its beep; the chosen page appears in the
        // next Gui call.
        Assert.Contains("[Power Systems]\nsound LCARS_engeneeringBeeb plays from ReactorCoreManagementNode\n", Gui("Power Systems"));
        // Drains are 800 + 500 = 1300 for main systems, 120 + 60 + 90 = 270 for subsystems, and
        // 1570 in all.
        Assert.Contains("Generators:\nWarp Core: 1200 MW\nFusion Reactor: 300 MW\nPower Drain Shipwide:\n1570 MW\n"
            + "Power Drain Mainsystems:\n1300 MW\nPower Drain Subsystems:\n270 MW\n[Back]\nsound LCARS_engeneeringBeeb", Gui("Back"));
        Assert.Contains("[Main ODN Junction]\nsound LCARS_engeneeringBeeb", Gui("Main ODN Junction"));
        // From 1200 + 300 = 1500 MW, the engines leave 700, the shields 200, the replicators 80
        // and the sensors 20, so the holodeck's 90 does not fit and it is offline.
        Assert.Contains("MODNJ\nImpulse Engines: online\nDeflector Shields: online\nReplicators: online\nSensor Array: online\n"
            + "Holodeck: offline\n[Back]\n", Gui());
    }

    [Fact]
    public void ShutDownFromEitherPanelStopsTheReactorLoopOnTheNextTick()
    {
        foreach (var node in new[] { "ReactorCoreManagementNode", "EngeneeringStation" })
        {
            ship.Drive.gravityEnabled = true;
            Eva(node);
            Assert.Contains("sound LCARS_ImpulseOff plays from " + node, Gui("Shut Down the Reactor"));
            Assert.Contains("sound Belerophon_Reactor stops at Belerophon", Tick());
        }
    }

    [Fact]
    public void EngineeringPanelShowsShipInfoCargoBayAndCrewQuartersEachChoiceBeeping()
    {
        ship.Drive.gravityEnabled = true;
        Eva("EngeneeringStation");
        Assert.Contains("[Ship Info]\nsound LCARS_engeneeringBeeb plays from EngeneeringStation\n", Gui("Ship Info"));
        // 120 + 15 dry plus 300 × 0.005 = 1.5 of cargo gives 136.5 t. Parts counts the ship's two
        // parts, not the kerbal's vessel, and hull integrity is 100% because no part was lost
        // since Start.
        Assert.Contains("Ship Info:\nName: \nBelerophon\nMass: 136.5 t\nDryMass: 135 t\nParts: 2\nHull Integrity: 100%\n[Back]\n", Gui("Back"));
        Gui("CargoBay Stats");
        Assert.Contains("Total Cargo Space: 500\nUsed Cargo Space: 300\nTotal Resource Mass: 1.5\n[Back]\n", Gui("Back"));
        Gui("Crew Quartier Stats");
        Assert.Contains("Crew compliment current: 3\nCrew compliment max: 8\nCrew Quartier Statistics:\nTotal Crew Quartiers: 8\n"
            + "Used Crew Quartiers: 3\nFree Crew Space: 5\n[Back]\n", Gui());
    }

    [Fact]
    public void EngineeringPanelSaysWhenTheDriveHasNoCargoBayOrCrewQuarters()
    {
        ship = new Ship();
        // Both changes come before Start, where the drive decides whether to build its cargo bay
        // and crew quarters. With no part holding resources and a capacity of 0, it builds
        // neither.
        ship.Vessel.parts.Remove(ship.Cargo);
        ship.Root.CrewCapacity = 0;
        ship.Start();
        ship.Drive.gravityEnabled = true;
        Eva("EngeneeringStation");
        Gui("CargoBay Stats");
        Assert.Contains("CargoBay Statistics:\nCargoBay not available\n[Back]\n", Gui("Back"));
        Gui("Crew Quartier Stats");
        Assert.Contains("Crew Quartiers not available\n[Back]\n", Gui());
    }

    [Fact]
    public void ReplicatorPanelDrawsForTheStationTheKerbalStandsAt()
    {
        ship.Drive.gravityEnabled = true;
        Eva("Replicator2Station");
        // The page names the station the kerbal stands at, which changes from Replicator2Station
        // to Replicator1Station.
        Assert.Contains("Replicator ToDo\nReplicator2Station of Belerophon\n", Gui());
        Eva("Replicator1Station");
        Assert.Contains("Replicator ToDo\nReplicator1Station of Belerophon\n", Gui());
    }

    [Fact]
    public void ScannerPanelListsTheOtherVesselsWithTheirDistance()
    {
        ship.Drive.gravityEnabled = true;
        Eva("ScannerStation");
        // The scanner is at x = 140 and the ship's transform at the origin, so the kerbal is 140 m
        // away.
        Assert.Contains("Sensor Array\nJebediah Kerman: 140 m\n", Gui());
    }

    [Fact]
    public void SciencePanelShowsItsHeadingOnly()
    {
        Eva("ScienceStation");
        // The whole frame is compared: the science page has its heading and nothing else, and it
        // draws with LCARS off.
        Assert.Equal("window at (120, 120)\nScience ToDo\n", Gui());
    }

    [Fact]
    public void EachLcarsPanelConnectsWithLcarsWhileItIsOff()
    {
        foreach (var node in new[] { "Replicator1Station", "EngeneeringStation", "ScannerStation", "ReactorCoreManagementNode" })
        {
            ship.Drive.gravityEnabled = false;
            Eva(node);
            // Whichever panel is used, the connect sound plays from ReactorCoreManagementNode.
            Assert.Contains("Connection to LCARS is disabled!\n[Connect with LCARS]\nsound LCARS_ImpulseOn plays from ReactorCoreManagementNode\n",
                Gui("Connect with LCARS"));
            Assert.True(ship.Drive.gravityEnabled);
        }
        // Without the drive the Connect button is still drawn, but pressing it plays nothing.
        ship = new Ship(drive: false);
        ship.Vessel.altitude = 80;
        ship.Start();
        foreach (var node in new[] { "Replicator1Station", "EngeneeringStation", "ScannerStation", "ReactorCoreManagementNode" })
        {
            Eva(node);
            Assert.EndsWith("Connection to LCARS is disabled!\n[Connect with LCARS]\n", Gui("Connect with LCARS"));
        }
    }

    [Fact]
    public void ASubPageKeyLeftByOnePanelDoesNotStrandTheOther()
    {
        ship.Drive.gravityEnabled = true;
        Eva("EngeneeringStation");
        // The engineering page Ship Info stays chosen when the kerbal walks to the reactor. That
        // panel then shows only its heading and Back, and Back returns it to its menu. The reverse
        // happens with Power Systems at the engineering panel.
        Gui("Ship Info");
        Eva("ReactorCoreManagementNode");
        Assert.EndsWith("Reactor Core Management\n[Back]\nsound LCARS_engeneeringBeeb plays from ReactorCoreManagementNode\n", Gui("Back"));
        Assert.Contains("[Power Systems]", Gui("Power Systems"));
        Eva("EngeneeringStation");
        Assert.EndsWith("Engeneering:\n[Back]\n", Gui());
    }

    [Fact]
    public void NothingRunsInTheEditor()
    {
        // In the editor, EVA ticks and GUI frames write nothing and the reactor sound is never set
        // up, despite the low altitude, LCARS being on and a station in reach.
        HighLogic.LoadedSceneIsEditor = true;
        ship.Vessel.altitude = 30;
        ship.Drive.gravityEnabled = true;
        Assert.Equal("", Eva("ReactorCoreManagementNode") + Gui());
        Assert.Null(ship.Module.reactorSound.audio);
    }
}
