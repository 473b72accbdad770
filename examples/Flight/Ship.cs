using UnityEngine;
using Renvivio;

/// <summary>
/// The game's part for one flight of the ship: builds it as its part configuration and its
/// placeholder model would (the model is missing art), with a kerbal beside it, then starts its
/// modules and runs physics ticks and GUI frames through SendMessage.
/// </summary>
public class Ship
{
    /// <summary>
    /// The nodes of the root part's model that the module looks up, 10 m apart, so that a kerbal
    /// can stand at each alone.
    /// </summary>
    private static readonly string[] Nodes =
    {
        "Door1", "Door2", "Door3", "Door4", "Door5", "Door6", "Door8", "Door9", "OuterHatch", "InnerHatch",
        "ScienceStation", "EngeneeringStation", "Replicator1Station", "Replicator2Station", "ScannerStation",
        "ReactorCoreManagementNode",
    };

    public readonly Vessel Vessel = NewVessel("Belerophon", VesselType.Ship);
    public readonly Vessel Kerbal = NewVessel("Jebediah Kerman", VesselType.EVA);
    public readonly Part Root, Cargo;
    public readonly Belerophon.Belerophon Module;
    public readonly LCARS_ImpulseDrive Drive;

    /// <param name="drive">false leaves the LCARS drive off the ship.</param>
    public Ship(bool drive = true)
    {
        HighLogic.LoadedSceneIsEditor = false;
        CameraManager.Instance.currentCameraMode = CameraManager.CameraMode.Flight;
        FlightGlobals.Vessels = new System.Collections.Generic.List<Vessel> { Vessel, Kerbal };
        FlightGlobals.ActiveVessel = Vessel;
        Kerbal.rootPart.transform.position = new Vector3(0, 20, 0);

        Root = Vessel.rootPart;
        Root.mass = 120;
        Root.CrewCapacity = 8;
        Root.protoModuleCrew.AddRange(new[] { "Bill Kerman", "Bob Kerman", "Valentina Kerman" });
        for (int i = 0; i < Nodes.Length; i++)
        {
            var node = new GameObject(Nodes[i]);
            node.transform.position = new Vector3(10 * i, 0, 0);
            if (Nodes[i].StartsWith("Door"))
            {
                node.AddComponent<Animation>().clips.AddRange(new[] { Nodes[i], Nodes[i] + "c" });
            }
            Root.model.Add(node);
        }
        var legs = new GameObject("LandingLegs");
        legs.AddComponent<Animation>().clips.AddRange(new[] { "LandingLegsLower", "LandingLegsRaise" });
        Root.model.Add(legs);

        Module = Root.AddModule<Belerophon.Belerophon>();
        if (drive)
        {
            Drive = Root.AddModule<LCARS_ImpulseDrive>();
            Drive.PowSys.Generators["Warp Core"] = 1200;
            Drive.PowSys.Generators["Fusion Reactor"] = 300;
            Drive.PowSys.MainSystems["Impulse Engines"] = 800;
            Drive.PowSys.MainSystems["Deflector Shields"] = 500;
            Drive.PowSys.SubSystems["Replicators"] = 120;
            Drive.PowSys.SubSystems["Sensor Array"] = 60;
            Drive.PowSys.SubSystems["Holodeck"] = 90;
        }

        Cargo = NewPart(Vessel, "CargoBay");
        Cargo.mass = 15;
        Cargo.Resources.Add(new PartResource { amount = 300, maxAmount = 500, density = 0.005 });
    }

    private static Vessel NewVessel(string name, VesselType type)
    {
        var vessel = new GameObject(name).AddComponent<Vessel>();
        vessel.vesselName = name;
        vessel.vesselType = type;
        vessel.rootPart = NewPart(vessel, name);
        return vessel;
    }

    /// <summary>
    /// A part of the vessel; the vessel's root part shares its GameObject.
    /// </summary>
    private static Part NewPart(Vessel vessel, string name)
    {
        var obj = vessel.parts.Count == 0 ? vessel.gameObject : new GameObject(name);
        var part = obj.AddComponent<Part>();
        part.vessel = vessel;
        vessel.parts.Add(part);
        return part;
    }

    public void Start()
    {
        foreach (var module in Root.Modules)
        {
            module.OnStart(PartModule.StartState.Flying);
        }
    }

    /// <summary>
    /// Sends the message to every part of every vessel in flight.
    /// </summary>
    private static void Send(string message)
    {
        foreach (var vessel in FlightGlobals.Vessels.ToArray())
        {
            foreach (var part in vessel.parts.ToArray())
            {
                part.gameObject.SendMessage(message);
            }
        }
    }

    public void Tick(int n = 1)
    {
        for (int i = 0; i < n; i++)
        {
            Send("FixedUpdate");
        }
    }

    public void Gui()
    {
        Send("OnGUI");
    }

    /// <summary>
    /// Puts the kerbal at a node of the ship's model.
    /// </summary>
    public void Goto(string node)
    {
        Goto(Root.FindModelTransform(node).position);
    }

    public void Goto(Vector3 point)
    {
        Kerbal.rootPart.transform.position = point;
    }
}
