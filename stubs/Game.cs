// Stand-in for Kerbal Space Program's own types (the game, the host), in the global namespace as in
// the game: not the game, only the members that the Belerophon module and the LCARS stand-in call,
// and what the host needs to build a ship. Highlight changes are written on standard output.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PartModule : MonoBehaviour
{
    public enum StartState { None, Editor, Flying }

    public Part part;
    public Vessel vessel => part.vessel;

    public virtual void OnStart(StartState state)
    {
    }
}

public class PartResource
{
    public double amount, maxAmount, density;
}

public class Part : MonoBehaviour
{
    public Vessel vessel;
    /// <summary>
    /// Dry mass in tonnes.
    /// </summary>
    public float mass;
    public int CrewCapacity;
    public readonly List<string> protoModuleCrew = new List<string>();
    public readonly List<PartResource> Resources = new List<PartResource>();
    public readonly List<PartModule> Modules = new List<PartModule>();
    /// <summary>
    /// The nodes of the part's model, as its model file would give them.
    /// </summary>
    public readonly List<GameObject> model = new List<GameObject>();
    private bool highlighted;

    /// <summary>
    /// Adds the module as the part's configuration lists it: each of its public FXGroup fields is
    /// created, named after the field.
    /// </summary>
    public T AddModule<T>() where T : PartModule, new()
    {
        var module = gameObject.AddComponent<T>();
        module.part = this;
        foreach (var field in typeof(T).GetFields().Where(f => f.FieldType == typeof(FXGroup)))
        {
            field.SetValue(module, new FXGroup(field.Name));
        }
        Modules.Add(module);
        return module;
    }

    public Transform FindModelTransform(string name)
    {
        return model.FirstOrDefault(node => node.name == name)?.transform;
    }

    public Animation[] FindModelAnimators(string clip)
    {
        return model.Select(node => node.GetComponent<Animation>()).Where(a => a != null && a.clips.Contains(clip)).ToArray();
    }

    public void SetHighlight(bool active)
    {
        if (active != highlighted)
        {
            System.Console.WriteLine("highlight " + (active ? "on " : "off ") + name);
        }
        highlighted = active;
    }

    public float GetResourceMass()
    {
        return Resources.Sum(r => (float)(r.amount * r.density));
    }
}

public enum VesselType { Ship, EVA }

/// <summary>
/// Lives on its root part's GameObject.
/// </summary>
public class Vessel : MonoBehaviour
{
    public VesselType vesselType;
    public string vesselName;
    public Part rootPart;
    public readonly List<Part> parts = new List<Part>();
    public double altitude, pqsAltitude;

    public float GetTotalMass()
    {
        return parts.Sum(p => p.mass + p.GetResourceMass());
    }

    public int GetCrewCount()
    {
        return parts.Sum(p => p.protoModuleCrew.Count);
    }

    public int GetCrewCapacity()
    {
        return parts.Sum(p => p.CrewCapacity);
    }
}

public class FXGroup
{
    public string name;
    public AudioSource audio;

    public FXGroup(string name)
    {
        this.name = name;
    }
}

public static class HighLogic
{
    public static bool LoadedSceneIsEditor;
}

public static class FlightGlobals
{
    public static Vessel ActiveVessel;
    public static List<Vessel> Vessels = new List<Vessel>();
}

public class CameraManager
{
    public enum CameraMode { Flight, IVA }

    public static readonly CameraManager Instance = new CameraManager();
    public CameraMode currentCameraMode;
}

public static class GameSettings
{
    public static float SHIP_VOLUME = 1f;
}

public class GameDatabase
{
    public static readonly GameDatabase Instance = new GameDatabase();

    /// <summary>
    /// The sound files are missing art: each clip is a blank placeholder named after the url's
    /// last part.
    /// </summary>
    public AudioClip GetAudioClip(string url)
    {
        return new AudioClip { name = url.Substring(url.LastIndexOf('/') + 1) };
    }
}
