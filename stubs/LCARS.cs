// A small working replacement for the LCARS drive (namespace Renvivio), another plug-in's part
// module that can't be had here. Written from the Belerophon module's calls; every value it shows is
// computed from the vessel or from the drive's own data.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Renvivio
{
    public class LCARS_ImpulseDrive : PartModule
    {
        /// <summary>
        /// LCARS power: off until a panel's Connect button turns it on.
        /// </summary>
        public bool gravityEnabled;
        public readonly SoundLibrary audLib = new SoundLibrary();
        /// <summary>
        /// Generators and consumers, filled from the ship's configuration before OnStart.
        /// </summary>
        public readonly PowerSystem PowSys = new PowerSystem();
        public VesselInfo VPI;
        /// <summary>
        /// Null when the ship carries no resources.
        /// </summary>
        public CargoBay STCB;
        /// <summary>
        /// Null when the ship has no crew capacity.
        /// </summary>
        public CrewQuarters STCQ;
        public SensorArray SA;
        public OdnJunction MODNJ;

        public override void OnStart(StartState state)
        {
            VPI = new VesselInfo(vessel);
            STCB = vessel.parts.Any(p => p.Resources.Count > 0) ? new CargoBay(vessel) : null;
            STCQ = vessel.GetCrewCapacity() > 0 ? new CrewQuarters(vessel) : null;
            SA = new SensorArray(vessel);
            MODNJ = new OdnJunction(PowSys);
        }
    }

    /// <summary>
    /// Plays the plug-in's sounds, from an audio source of its own on each object, beside any other
    /// source there.
    /// </summary>
    public class SoundLibrary
    {
        private readonly Dictionary<GameObject, AudioSource> sources = new Dictionary<GameObject, AudioSource>();

        public void play(string sound, Vessel vessel, bool loop)
        {
            play(sound, vessel.rootPart.gameObject, loop);
        }

        public void play(string sound, GameObject obj, bool loop)
        {
            AudioSource source;
            if (!sources.TryGetValue(obj, out source))
            {
                source = sources[obj] = obj.AddComponent<AudioSource>();
            }
            source.clip = GameDatabase.Instance.GetAudioClip("SciFi/LCARS_Plugin/sounds/" + sound);
            source.volume = GameSettings.SHIP_VOLUME;
            source.loop = loop;
            source.Play();
        }
    }

    public class VesselInfo
    {
        private readonly Vessel vessel;
        private readonly int partsAtStart;

        public VesselInfo(Vessel vessel)
        {
            this.vessel = vessel;
            partsAtStart = vessel.parts.Count;
        }

        public float getVesselDryMass()
        {
            return vessel.parts.Sum(p => p.mass);
        }

        /// <summary>
        /// The share of the parts the vessel had when LCARS started that it still has.
        /// </summary>
        public double getVesselHullintegrity_percentage()
        {
            return 100.0 * vessel.parts.Count / partsAtStart;
        }
    }

    public class CargoBay
    {
        private readonly Vessel vessel;

        public CargoBay(Vessel vessel)
        {
            this.vessel = vessel;
        }

        private IEnumerable<PartResource> Cargo => vessel.parts.SelectMany(p => p.Resources);

        public double getTotalCargoSpace()
        {
            return Cargo.Sum(r => r.maxAmount);
        }

        public double getUsedCargoSpace()
        {
            return Cargo.Sum(r => r.amount);
        }

        public double getTotalResourceMass()
        {
            return Cargo.Sum(r => r.amount * r.density);
        }
    }

    public class CrewQuarters
    {
        private readonly Vessel vessel;

        public CrewQuarters(Vessel vessel)
        {
            this.vessel = vessel;
        }

        public int getCrewQuartersTotal()
        {
            return vessel.GetCrewCapacity();
        }

        public int getCrewQuartersUsed()
        {
            return vessel.GetCrewCount();
        }

        public int getFreeCrewSpace()
        {
            return getCrewQuartersTotal() - getCrewQuartersUsed();
        }
    }

    public class SensorArray
    {
        private readonly Vessel vessel;

        public SensorArray(Vessel vessel)
        {
            this.vessel = vessel;
        }

        /// <summary>
        /// Each other vessel in flight, with its distance from the ship.
        /// </summary>
        public void GUI()
        {
            foreach (var other in FlightGlobals.Vessels.Where(v => v != vessel))
            {
                GUILayout.Label(other.vesselName + ": " + Math.Round(Vector3.Distance(other.transform.position, vessel.transform.position), 1) + " m");
            }
        }
    }

    /// <summary>
    /// Output of each generator and drain of each main system and subsystem, in MW.
    /// </summary>
    public class PowerSystem
    {
        public readonly Dictionary<string, double> Generators = new Dictionary<string, double>();
        public readonly Dictionary<string, double> MainSystems = new Dictionary<string, double>();
        public readonly Dictionary<string, double> SubSystems = new Dictionary<string, double>();

        public void PowerGUI(string group)
        {
            switch (group)
            {
                case "Generators":
                    foreach (var generator in Generators)
                    {
                        GUILayout.Label(generator.Key + ": " + generator.Value + " MW");
                    }
                    break;
                case "DrainShipWide":
                    GUILayout.Label(MainSystems.Values.Sum() + SubSystems.Values.Sum() + " MW");
                    break;
                case "DrainMainSystemsTotal":
                    GUILayout.Label(MainSystems.Values.Sum() + " MW");
                    break;
                case "DrainSubSystemsTotal":
                    GUILayout.Label(SubSystems.Values.Sum() + " MW");
                    break;
            }
        }
    }

    /// <summary>
    /// Links the ship's systems to its generators: main systems first, then subsystems, each is
    /// online while the output left covers its drain.
    /// </summary>
    public class OdnJunction
    {
        private readonly PowerSystem power;

        public OdnJunction(PowerSystem power)
        {
            this.power = power;
        }

        public void ODN_GUI(string junction)
        {
            GUILayout.Label(junction);
            double left = power.Generators.Values.Sum();
            foreach (var system in power.MainSystems.Concat(power.SubSystems))
            {
                bool online = system.Value <= left;
                if (online)
                {
                    left -= system.Value;
                }
                GUILayout.Label(system.Key + ": " + (online ? "online" : "offline"));
            }
        }
    }

    public class LCARS_ReplicatorStation
    {
        private Vessel vessel;

        public void init(Vessel vessel)
        {
            this.vessel = vessel;
        }

        /// <summary>
        /// Draws which station of which vessel it serves.
        /// </summary>
        public void GUI(Transform station)
        {
            GUILayout.Label(station.name + " of " + vessel.vesselName);
        }
    }
}
