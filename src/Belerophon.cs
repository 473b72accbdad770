/*
 * Drives a ship part's automatic behaviour on each physics step: landing legs that lower or raise
 * with height above ground, doors that open for a nearby kerbal on EVA, a looping reactor sound
 * tied to the drive's gravityEnabled flag, and station nodes that choose which control window to
 * show. FixedUpdate is the hub. It looks up the LCARS_ImpulseDrive component lazily, sets
 * legAction and the door state before calling runLegAnimations and runDoorAnimations, and sets
 * SystemManagementWindow from the kerbal's distance to each station. OnGUI reads that field and
 * draws one of five GUILayout windows, whose callbacks show drive data or offer to reconnect and
 * switch the drive on. OnStart has to run first, because FixedUpdate calls init on the replicator
 * station object that OnStart creates.
 */
using System;
using UnityEngine;
using Renvivio;

namespace Belerophon
{
    /// <summary>
    /// Every state flag is an instance field, so each part instance runs its own leg, door and
    /// station machines. Several fields, above all SystemManagementWindow and the station
    /// transforms, are written in FixedUpdate and only read by the GUI callbacks.
    /// </summary>
    public class Belerophon: PartModule
    {

        private float lastFixedstart = 0;
        /// <summary>
        /// Set true during a step when the kerbal is inside any door's radius. It is cleared both
        /// before and after the door checks, so its value only lasts within one FixedUpdate.
        /// </summary>
        private bool openDoor = false;
        /// <summary>
        /// Door chosen for the current open/close cycle, as a digit string matching the cases in
        /// runDoorAnimations. "0" means no door and matches no case. It changes only while
        /// doorState is 0 or on the reset from state 2.
        /// </summary>
        private string DoorID = "0";
        /// <summary>
        /// Either "down" or "up", set by FixedUpdate from radar altitude just before each
        /// runLegAnimations call; null until the first non-editor step.
        /// </summary>
        private string legAction = null;
        /// <summary>
        /// Leg machine: 0 idle, 1 lowered, 2 a raise has just started; see runLegAnimations for the
        /// transitions.
        /// </summary>
        private int legState = 0;

        /// <summary>
        /// Scratch distance in metres, reused by every door and station check in one step; each
        /// check overwrites it before reading it.
        /// </summary>
        private float dist = 0;
        /// <summary>
        /// Key of the station window OnGUI draws: "ScienceStation", "EngeneeringStation",
        /// "Replicator", "ScannerStation" or "ReactorCore". Null draws nothing. Only FixedUpdate
        /// writes it.
        /// </summary>
        private string SystemManagementWindow = null;

        /// <summary>
        /// Station transforms are looked up again by name on every EVA step. The GUI callbacks
        /// place their sounds on these objects, which works because a window only opens after
        /// FixedUpdate has done at least one such lookup.
        /// </summary>
        private Transform ReactorCoreManagementNode = null;
        private Transform ScienceStationManagementNode = null;
        private Transform EngeneeringStationManagementNode = null;
        private Transform Replicator1StationManagementNode = null;
        private Transform Replicator2StationManagementNode = null;
        /// <summary>
        /// The replicator node the kerbal last came within 1 m of. It is passed to repStat.GUI so
        /// one replicator panel serves both stations; if both are in range, Replicator2 wins
        /// because it is checked later.
        /// </summary>
        private Transform ReplicatorTransform;
        private Transform ScannerStationManagementNode = null;
        /// <summary>
        /// One pair of flags per station, the odd one for entering and the even one for leaving:
        /// 1/2 reactor, 3/4 science, 5/6 engineering, 7/8 replicator 1, 9/10 replicator 2, 11/12
        /// scanner. Each pair flips so its open or close sound plays once per crossing of the 1 m
        /// radius. All start false, so the first EVA step plays a close sound for every station the
        /// kerbal is not standing at.
        /// </summary>
        private bool sound1_was_played = false;
        private bool sound2_was_played = false;
        private bool sound3_was_played = false;
        private bool sound4_was_played = false;
        private bool sound5_was_played = false;
        private bool sound6_was_played = false;
        private bool sound7_was_played = false;
        private bool sound8_was_played = false;
        private bool sound9_was_played = false;
        private bool sound10_was_played = false;
        private bool sound11_was_played = false;
        private bool sound12_was_played = false;

        private static int TriggeranimationState = 0;
        /// <summary>
        /// Door machine: 0 closed, 1 open, 2 a close has just started. It only advances in
        /// FixedUpdate's EVA branch, and it must be set before runDoorAnimations is called.
        /// </summary>
        private int doorState = 0;
        /// <summary>
        /// Smallest door distance seen so far. It is reset to 1000 only at the start of a step with
        /// doorState 0, so while a door is open it keeps the minimum across steps.
        /// </summary>
        private float closestDistance;

        /// <summary>
        /// Its AudioSource is created, or reused, and given a looping clip when FixedUpdate first
        /// looks for the drive. After that FixedUpdate starts or stops the clip to follow the
        /// drive's gravityEnabled flag.
        /// </summary>
        public FXGroup reactorSound = null;

        private GUIStyle myStyle = null;
        /// <summary>
        /// All windows start at x 120, y 120 with a size of 380 by 230. OnGUI stores back the rect
        /// that GUILayout.Window returns, so a dragged window keeps its place the next time it
        /// opens.
        /// </summary>
        private Rect ReactorCoreManagementWindowPosition = new Rect(120f, 120f,380,230);
        private Rect ReplicatorManagementWindowPosition = new Rect(120f, 120f,380,230);
        private Rect EngeneeringManagementWindowPosition = new Rect(120f, 120f,380,230);
        private Rect ScienceManagementWindowPosition = new Rect(120f, 120f,380,230);
        private Rect ScannerManagementWindowPosition = new Rect(120f, 120f,380,230);

        /// <summary>
        /// Each window id is drawn once per module instance from a new Random. The same id is then
        /// passed on every frame, so Unity keeps treating it as the same window while it is shown.
        /// </summary>
        private int ReactorCoreManagementWindowID = new System.Random().Next();
        private int ReplicatorManagementWindowID = new System.Random().Next();
        private int EngeneeringManagementWindowID = new System.Random().Next();
        private int ScienceManagementWindowID = new System.Random().Next();
        private int ScannerManagementWindowID = new System.Random().Next();

        /// <summary>
        /// Set true when a LCARS_ImpulseDrive is found on the vessel, either in FixedUpdate or by a
        /// Connect button; nothing here sets it back to false. The panels test it first, so while
        /// it is false they never read LCARSRef.gravityEnabled.
        /// </summary>
        private bool LCARS_is_installed = false;

        /// <summary>
        /// Created in OnStart and given the vessel there. FixedUpdate initialises it again on each
        /// step while no drive has been found. Its GUI draws the body of the replicator panel.
        /// </summary>
        internal Renvivio.LCARS_ReplicatorStation repStat;

        /// <summary>
        /// Sub-page of the engineering and reactor panels, shared by both. Null shows the menu.
        /// Engineering uses "SI", "CB" and "CQ"; the reactor uses "Power" and "ODN". A key from the
        /// other panel matches no case there, which then shows only Back.
        /// </summary>
        private string systemSelect = null;

        /// <summary>
        /// Found through vessel.GetComponent and null until then. FixedUpdate retries the lookup on
        /// every step while it is null, and every sound in this module is played through its
        /// audLib.
        /// </summary>
        private LCARS_ImpulseDrive LCARSRef;

        /// <summary>
        /// Creates the replicator station before any physics step, because FixedUpdate calls init
        /// on repStat without checking it for null.
        /// </summary>
        public override void OnStart(StartState state)
        {
            repStat = new LCARS_ReplicatorStation();
            repStat.init(vessel);
        }

        /// <summary>
        /// Advances the leg machine one step using legAction: 0 with "down" lowers the legs and
        /// moves to 1; 1 with "up" raises them and moves to 2; 2 returns to 0 on the next call,
        /// whatever legAction is. Other combinations do nothing, so calling it every step only
        /// animates on a change. Example: spawning at 30 m gives 0 plus "down", so the legs lower;
        /// climbing past 50 m gives 1 plus "up", the raise plays, and the next step resets to 0,
        /// where "up" does nothing. Starting above 50 m plays nothing.
        /// </summary>
        private void runLegAnimations()
        {
            if (legState == 0)
            {
                Debug.Log("Belerophon Update:  legState=0 ");
                if (legAction == "down")
                {
                    Debug.Log("Belerophon Update:  LandingLegsLower ");
                    legState = 1;
                    // Every animator on the root part that holds this clip is rewound and queued.
                    // The state has already changed even if no animator is found, and the leg
                    // sound plays once for each animator found.
                    Animation[] animators = vessel.rootPart.FindModelAnimators("LandingLegsLower");
                    for (int i = 0; i < animators.Length; ++i)
                    {
                        Animation animator = animators[i];
                        animator.Rewind();
                        animator.PlayQueued("LandingLegsLower");

                        Debug.Log("Belerophon runAnimations:  LandingLegsLower end ");
                        LCARSRef?.audLib.play("Belerophon_LandingLegs", vessel, false);
                    }
                }
            }
            else if (legState == 1)
            {
                Debug.Log("Belerophon Update:  legState=1 ");
                if (legAction == "up")
                {
                    Debug.Log("Belerophon Update:  close door ");
                    legState = 2;
                    Animation[] animators = vessel.rootPart.FindModelAnimators("LandingLegsRaise");
                    for (int i = 0; i < animators.Length; ++i)
                    {
                        Animation animator = animators[i];
                        animator.Rewind();
                        animator.PlayQueued("LandingLegsRaise");

                        Debug.Log("Belerophon runAnimations:  LandingLegsRaise end ");
                        LCARSRef?.audLib.play("Belerophon_LandingLegs", vessel, false);
                    }
                }
            }
            else
            {
                Debug.Log("Belerophon Update:  legState=2 ");
                // No animation plays in state 2; the branch only makes a raise last exactly one
                // call before the machine is idle again and can lower the legs.
                legState = 0;
            }

        }


        /// <summary>
        /// Plays the open clip "DoorN" when doorState is 1, or the close clip "DoorNc" when it is
        /// 2, for the door in DoorID. The door sound is placed on that door's model transform; door
        /// 5 uses the large-door sound and the rest use the small one. In state 0, or with DoorID
        /// "0" or "7", nothing plays, since there is no matching case.
        /// </summary>
        private void runDoorAnimations()
        {
            if (doorState == 1)
            {
                switch (DoorID)
                {
                    case "1": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door1");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door1");

                                Debug.Log("Belerophon runAnimations:  Door1 end ");
                                // When LCARSRef is null, the ?. skips the whole call, including
                                // this transform lookup, so doors still animate, silently, before
                                // a drive is found.
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door1").gameObject, false);
                            }
                            break;
                        }
                    case "2": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door2");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door2");

                                Debug.Log("Belerophon runAnimations:  Door2 end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door2").gameObject, false);
                            }
                            break;
                        }
                    case "3": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door3");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door3");

                                Debug.Log("Belerophon runAnimations:  Door3 end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door3").gameObject, false);
                            }
                            break;
                        }
                    case "4": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door4");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door4");

                                Debug.Log("Belerophon runAnimations:  Door4 end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door4").gameObject, false);
                            }
                            break;
                        }
                    case "5": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door5");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door5");

                                Debug.Log("Belerophon runAnimations:  Door5 end ");
                                LCARSRef?.audLib.play("Belerophon_largeDoor", vessel.rootPart.FindModelTransform("Door5").gameObject, false);
                            }
                            break;
                        }
                    case "6": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door6");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door6");

                                Debug.Log("Belerophon runAnimations:  Door6 end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door6").gameObject, false);
                            }
                            break;
                        }
                    case "8": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door8");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door8");

                                Debug.Log("Belerophon runAnimations:  Door8 end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door8").gameObject, false);
                            }
                            break;
                        }
                    case "9": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door9");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door9");

                                Debug.Log("Belerophon runAnimations:  Door9 end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door9").gameObject, false);
                            }
                            break;
                        }
                }
            }

            // This is a separate if rather than else; since doorState holds one value per call, at
            // most one of the two blocks runs.
            if (doorState == 2)
            {
                switch (DoorID)
                {
                    case "1": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door1c");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door1c");

                                Debug.Log("Belerophon runAnimations:  Door1c end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door1").gameObject, false);
                            }
                            break;
                        }
                    case "2": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door2c");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door2c");

                                Debug.Log("Belerophon runAnimations:  Door2c end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door2").gameObject, false);
                            }
                            break;
                        }
                    case "3": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door3c");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door3c");

                                Debug.Log("Belerophon runAnimations:  Door3c end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door3").gameObject, false);
                            }
                            break;
                        }
                    case "4": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door4c");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door4c");

                                Debug.Log("Belerophon runAnimations:  Door4c end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door4").gameObject, false);
                            }
                            break;
                        }
                    case "5": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door5c");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door5c");

                                Debug.Log("Belerophon runAnimations:  Door5c end ");
                                LCARSRef?.audLib.play("Belerophon_largeDoor", vessel.rootPart.FindModelTransform("Door5").gameObject, false);
                            }
                            break;
                        }
                    case "6": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door6c");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door6c");

                                Debug.Log("Belerophon runAnimations:  Door6c end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door6").gameObject, false);
                            }
                            break;
                        }
                    case "8": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door8c");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door8c");

                                Debug.Log("Belerophon runAnimations:  Door8c end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door8").gameObject, false);
                            }
                            break;
                        }
                    case "9": {
                            Animation[] animators = vessel.rootPart.FindModelAnimators("Door9c");
                            for (int i = 0; i < animators.Length; ++i)
                            {
                                Animation animator = animators[i];
                                animator.Rewind();
                                animator.PlayQueued("Door9c");

                                Debug.Log("Belerophon runAnimations:  Door9c end ");
                                LCARSRef?.audLib.play("Belerophon_smallDoor", vessel.rootPart.FindModelTransform("Door9").gameObject, false);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Runs once per physics step on each part instance, in this order: drive lookup and
        /// reactor sound, legs, highlight, then doors and stations, but only when the active vessel
        /// is an EVA kerbal. Everything after the EVA test is skipped while the player flies the
        /// ship itself, so doorState, DoorID, the station flags and SystemManagementWindow keep
        /// their last values until the next EVA step.
        /// </summary>
        private void FixedUpdate()
        {
            Debug.Log("Belerophon Update:  begin ");

            // we dont want to bother doing stuff if were in editor
            if (HighLogic.LoadedSceneIsEditor || vessel == null)
            {
                return;
            }
            // This block runs on every step while no drive has been found, so repStat.init, the
            // audio setup and GetComponent all repeat until the lookup succeeds.
            if (LCARSRef == null)
            {
                repStat.init(vessel);
                try
                {
                    // Reuses an existing AudioSource if the FXGroup already has one, so repeated
                    // runs of this block do not keep adding components to the game object.
                    reactorSound.audio = reactorSound.audio ?? this.gameObject.AddComponent<AudioSource>();
                    // In the code shown, the volume is read from SHIP_VOLUME only here.
                    reactorSound.audio.volume = GameSettings.SHIP_VOLUME;
                    reactorSound.audio.Stop();
                    reactorSound.audio.clip = GameDatabase.Instance.GetAudioClip("SciFi/LCARS_Plugin/sounds/Belerophon_Reactor");
                    reactorSound.audio.loop = true;
                    // The lookup comes after the audio setup, so an exception there skips it for
                    // this step; the catch below only logs the message, and the next step tries
                    // again.
                    LCARSRef = vessel.GetComponent<LCARS_ImpulseDrive>();
                    if (LCARSRef != null)
                    {
                        LCARS_is_installed = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log("Belerophon FixedUpdate:  LCARSRef exception ex.Message=" + ex.Message);
                }
            }
            try
            {
                // Loops the reactor clip while gravityEnabled is true and stops it otherwise. The
                // isPlaying checks keep Play from restarting the clip on every step. While no
                // drive has been found, reading gravityEnabled throws, and the catch only logs it,
                // leaving the sound as it was.
                if (LCARSRef.gravityEnabled)
                {
                    if (!reactorSound.audio.isPlaying)
                    {
                        reactorSound.audio.Play();
                    }
                }
                else
                {
                    if (reactorSound.audio.isPlaying)
                    {
                        reactorSound.audio.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Belerophon FixedUpdate:  reactorSound exception ex.Message=" + ex.Message);
            }

            // animate the landing legs based on the radar altitude
            var radarAltitude = (float)(vessel.altitude - Math.Max(vessel.pqsAltitude, 0.0));
            Debug.Log("Belerophon Update:  radarAltitude=" + radarAltitude);
            // Height above the terrain: altitude minus surface height, with the surface clamped at
            // 0 so that water counts as sea level. Example: altitude 130 with pqsAltitude 90 gives
            // 40, which is under 50, so legAction is "down"; over sea with pqsAltitude -300 and
            // altitude 45, the result is 45. The same 50 m line is used in both directions, with
            // no band between them.
            if (radarAltitude < 50.0f)
            {
                legAction = "down";
                Debug.Log("Belerophon Update:  1 ");
                runLegAnimations();
            }
            else
            {
                legAction = "up";
                Debug.Log("Belerophon Update:  2 ");
                runLegAnimations();
            }

            // no highlighting in IVA or while on EVA
            if (CameraManager.Instance.currentCameraMode == CameraManager.CameraMode.IVA || FlightGlobals.ActiveVessel.vesselType == VesselType.EVA)
            {
                // Runs before the EVA return, so it applies on every non-editor step. Highlighting
                // is only switched off here, never on.
                vessel.rootPart.SetHighlight(false);
            }

            // script for opening / closing the doors automatically
            if (FlightGlobals.ActiveVessel.vesselType != VesselType.EVA)
            {
                // Returns while the player controls a ship, skipping doors and station windows;
                // OnGUI makes the same EVA test before drawing.
                return;
            }

            Debug.Log("Belerophon Update:  3 ");
            // From here on the active vessel is the kerbal, and its root part's position is the
            // point from which every door and station distance is measured.
            var kerbalTransform = FlightGlobals.ActiveVessel.rootPart.transform;
            lastFixedstart = Time.time;
            openDoor = false;
            // Only reset while every door is closed, so the minimum is tracked per open/close
            // cycle rather than per step.
            if (doorState == 0)
            {
                closestDistance = 1000f;
            }

            // Door1 open

            Transform Door1Transform = vessel.rootPart.FindModelTransform("Door1");
            // Each door is tested in turn and, while every door is closed, the later ones
            // overwrite DoorID, so when two doors are in range the one checked last wins (order 1,
            // 2, 3, 4, 5, 6, 8, 9); an open door keeps its DoorID until it closes. Assumes the
            // model has every named transform.
            dist = Vector3.Distance(Door1Transform.position, kerbalTransform.position);
            closestDistance = (dist < closestDistance) ? dist : closestDistance;
            Debug.Log("Belerophon Update:  Door1 dist=" + dist);
            // Small doors open within 1.5 m. Distances are straight lines in world space, so
            // height differences count as well.
            if (dist < 1.5f)
            {
                openDoor = true;
                // Any door in range still sets openDoor even when DoorID is kept. This means
                // standing by a second door keeps the current door open until the kerbal is clear
                // of both.
                DoorID = (doorState == 0) ? "1" : DoorID;
                Debug.Log("Belerophon Update:  Door1 ");
            }

            // Door2 open

            Transform Door2Transform = vessel.rootPart.FindModelTransform("Door2");
            dist = Vector3.Distance(Door2Transform.position, kerbalTransform.position);
            closestDistance = (dist < closestDistance) ? dist : closestDistance;
            Debug.Log("Belerophon Update:  Door2 dist=" + dist);
            if (dist < 1.5f)
            {
                openDoor = true;
                DoorID = (doorState == 0) ? "2" : DoorID;
                Debug.Log("Belerophon Update:  Door2 ");
            }

            // Door3 open

            Transform Door3Transform = vessel.rootPart.FindModelTransform("Door3");
            dist = Vector3.Distance(Door3Transform.position, kerbalTransform.position);
            closestDistance = (dist < closestDistance) ? dist : closestDistance;
            Debug.Log("Belerophon Update:  Door3 dist=" + dist);
            if (dist < 1.5f)
            {
                openDoor = true;
                DoorID = (doorState == 0) ? "3" : DoorID;
                Debug.Log("Belerophon Update:  Door3 ");
            }

            // Door4 open

            Transform Door4Transform = vessel.rootPart.FindModelTransform("Door4");
            dist = Vector3.Distance(Door4Transform.position, kerbalTransform.position);
            closestDistance = (dist < closestDistance) ? dist : closestDistance;
            Debug.Log("Belerophon Update:  Door4 dist=" + dist);
            if (dist < 1.5f)
            {
                openDoor = true;
                DoorID = (doorState == 0) ? "4" : DoorID;
                Debug.Log("Belerophon Update:  Door4 ");
            }

            // Door5 open   (larger radius)

            Transform Door5Transform = vessel.rootPart.FindModelTransform("Door5");
            dist = Vector3.Distance(Door5Transform.position, kerbalTransform.position);
            closestDistance = (dist < closestDistance) ? dist : closestDistance;
            Debug.Log("Belerophon Update:  Door5 dist=" + dist);
            // Door5 uses a 3 m radius, twice the small-door radius. Because it is checked after
            // doors 1 to 4, a kerbal 1 m from Door2 and 2.5 m from Door5 gets DoorID "5".
            if (dist < 3f)
            {
                openDoor = true;
                DoorID = (doorState == 0) ? "5" : DoorID;
                Debug.Log("Belerophon Update:  Door5 ");
            }

            // Door6 open

            Transform Door6Transform = vessel.rootPart.FindModelTransform("Door6");
            dist = Vector3.Distance(Door6Transform.position, kerbalTransform.position);
            closestDistance = (dist < closestDistance) ? dist : closestDistance;
            Debug.Log("Belerophon Update:  Door6 dist=" + dist);
            if (dist < 1.5f)
            {
                openDoor = true;
                DoorID = (doorState == 0) ? "6" : DoorID;
                Debug.Log("Belerophon Update:  Door6 ");
            }
            // Door8 open  (OuterHatch)

            Transform Door8Transform = vessel.rootPart.FindModelTransform("OuterHatch");
            // Doors 8 and 9 are measured from the OuterHatch and InnerHatch transforms, while
            // runDoorAnimations places their sounds on transforms named Door8 and Door9.
            dist = Vector3.Distance(Door8Transform.position, kerbalTransform.position);
            closestDistance = (dist < closestDistance) ? dist : closestDistance;
            Debug.Log("Belerophon Update:  Door8 dist=" + dist);
            if (dist < 1.5f)
            {
                openDoor = true;
                DoorID = (doorState == 0) ? "8" : DoorID;
                Debug.Log("Belerophon Update:  Door8 ");
            }

            // Door9 open (InnerHatch)

            Transform Door9Transform = vessel.rootPart.FindModelTransform("InnerHatch");
            dist = Vector3.Distance(Door9Transform.position, kerbalTransform.position);
            closestDistance = (dist < closestDistance) ? dist : closestDistance;
            Debug.Log("Belerophon Update:  Door9 dist=" + dist);
            if (dist < 1.5f)
            {
                openDoor = true;
                DoorID = (doorState == 0) ? "9" : DoorID;
                Debug.Log("Belerophon Update:  Door9 ");
            }

            // Door open / close animation
            Debug.Log("Belerophon Update:  4 ");
            // One transition per step: 0 opens when openDoor is true, 1 closes once openDoor is
            // false, and 2 resets to 0 with DoorID "0" on the very next step. Example: a kerbal
            // 1.2 m from Door3 sets DoorID "3" and state 1, and Door3 plays; stepping out to 1.6 m
            // gives state 2, and Door3c plays; the next step returns to 0. State 2 ignores
            // distance, so a kerbal who turns straight back reopens the door one step later.
            if (doorState == 0)
            {
                Debug.Log("Belerophon Update:  doorState=0 ");
                if (openDoor == true)
                {
                    Debug.Log("Belerophon Update:  openDoor ");
                    doorState = 1;
                    runDoorAnimations();
                }
            }
            else if (doorState == 1)
            {
                Debug.Log("Belerophon Update:  doorState=1 ");
                if (openDoor == false)
                {
                    Debug.Log("Belerophon Update:  close door ");
                    doorState = 2;
                    runDoorAnimations();
                }

            }
            else
            {
                Debug.Log("Belerophon Update:  doorState=2 ");
                doorState = 0;
                DoorID = "0";
            }
            // Cleared so the flag never carries into the next step; the door checks then set it
            // afresh.
            openDoor = false;

            
            // <START Managment Node Control Section>

            // Science Station Management 

            Debug.Log("Belerophon Update:  5 ");

            // Stations are checked in the order science, engineering, replicator 1, replicator 2,
            // scanner, reactor, and when two are in range the later one sets the window key.
            // Leaving a later station on the same step clears a key that an earlier station has
            // just set; the earlier station sets it again on the following step.
            ScienceStationManagementNode = vessel.rootPart.FindModelTransform("ScienceStation");
            dist = Vector3.Distance(ScienceStationManagementNode.position, kerbalTransform.position);

            // Stations use a 1 m radius. Entering plays the open sound once and sets the window
            // key, and the key is set again on every step in range. Leaving plays the close sound
            // and clears the key only on the first step outside, so a distant station does not
            // keep clearing the window of the one the kerbal stands at.
            if (dist < 1f)
            {
                if (!sound3_was_played)
                {
                    // Sound errors, such as reading audLib before a drive is found, are caught and
                    // ignored so the window key is still set.
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemOpen", ScienceStationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                 // These flags are set on every in-range step, not only when the sound plays;
                 // setting the leave flag false arms the close sound for the step the kerbal walks
                 // away.
                 sound3_was_played = true;
                 sound4_was_played = false;
                 SystemManagementWindow = "ScienceStation";
            }
            else
            {
                if (!sound4_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemClose", ScienceStationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                    sound4_was_played = true;
                    sound3_was_played = false;
                    SystemManagementWindow = null;
                }
            }

            // Engeneering Station Management

            Debug.Log("Belerophon Update:  6 ");

            EngeneeringStationManagementNode = vessel.rootPart.FindModelTransform("EngeneeringStation");
            dist = Vector3.Distance(EngeneeringStationManagementNode.position, kerbalTransform.position);
            if (dist < 1f)
            {
                if (!sound5_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemOpen", EngeneeringStationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                sound5_was_played = true;
                sound6_was_played = false;
                SystemManagementWindow = "EngeneeringStation";
            }
            else
            {
                if (!sound6_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemClose", EngeneeringStationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                    sound6_was_played = true;
                    sound5_was_played = false;
                    SystemManagementWindow = null;
                }
            }


            // Replicator1Station Management

            Debug.Log("Belerophon Update:  7 ");

            Replicator1StationManagementNode = vessel.rootPart.FindModelTransform("Replicator1Station");
            dist = Vector3.Distance(Replicator1StationManagementNode.position, kerbalTransform.position);
            if (dist < 1f)
            {
                if (!sound7_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemOpen", Replicator1StationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                sound7_was_played = true;
                sound8_was_played = false;
                // Both replicator stations map to the single "Replicator" window key, so only this
                // transform tells the panel which one was reached.
                ReplicatorTransform = Replicator1StationManagementNode;
                SystemManagementWindow = "Replicator";
            }
            else
            {
                if (!sound8_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemClose", Replicator1StationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                    sound8_was_played = true;
                    sound7_was_played = false;
                    SystemManagementWindow = null;
                }
            }

            // Replicator2Station Management

            Debug.Log("Belerophon Update:  8 ");

            Replicator2StationManagementNode = vessel.rootPart.FindModelTransform("Replicator2Station");
            dist = Vector3.Distance(Replicator2StationManagementNode.position, kerbalTransform.position);
            if (dist < 1f)
            {
                if (!sound9_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemOpen", Replicator2StationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                sound9_was_played = true;
                sound10_was_played = false;
                ReplicatorTransform = Replicator2StationManagementNode;
                SystemManagementWindow = "Replicator";
            }
            else
            {
                if (!sound10_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemClose", Replicator2StationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                    sound10_was_played = true;
                    sound9_was_played = false;
                    SystemManagementWindow = null;
                }
            }

            // Scanner Station Management

            Debug.Log("Belerophon Update:  9 ");

            ScannerStationManagementNode = vessel.rootPart.FindModelTransform("ScannerStation");
            dist = Vector3.Distance(ScannerStationManagementNode.position, kerbalTransform.position);
            if (dist < 1f)
            {
                if (!sound11_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemOpen", ScannerStationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                sound11_was_played = true;
                sound12_was_played = false;
                SystemManagementWindow = "ScannerStation";
            }
            else
            {
                if (!sound12_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemClose", ScannerStationManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                    sound12_was_played = true;
                    sound11_was_played = false;
                    SystemManagementWindow = null;
                }
            }

            // ReactorCore Management

            Debug.Log("Belerophon Update:  10 ");

            ReactorCoreManagementNode = vessel.rootPart.FindModelTransform("ReactorCoreManagementNode");
            dist = Vector3.Distance(ReactorCoreManagementNode.position, kerbalTransform.position);
            if (dist < 1f)
            {
                if (!sound1_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemOpen", ReactorCoreManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                    // Unlike the other stations, the reactor sets its flags only when the open
                    // sound fires. The result is the same, because nothing resets them while the
                    // kerbal stays in range.
                    sound1_was_played = true;
                    sound2_was_played = false;
                    Debug.Log("Belerophon Update:  ReactorCoreManagementNode reached ");
                }
                SystemManagementWindow = "ReactorCore";
            }
            else
            {
                if (!sound2_was_played)
                {
                    try
                    {
                        LCARSRef.audLib.play("LCARS_SubsystemClose", ReactorCoreManagementNode.gameObject, false);
                    }
                    catch (Exception ex)
                    {
                    }
                    sound2_was_played = true;
                    sound1_was_played = false;
                    SystemManagementWindow = null;
                }
            }

            Debug.Log("Belerophon Update:  11 ");

            Debug.Log("Belerophon Update:  SystemManagementWindow=" + SystemManagementWindow);

            // <END Managment Node Control Section>


        }

        /// <summary>
        /// Unity calls this for GUI events, possibly several times per frame. It only draws, and
        /// never changes the window key. Repeating the EVA test hides a window whose key was left
        /// set when the player switches back to the ship, and shows it again on returning to EVA.
        /// </summary>
        private void OnGUI()
        {
            if (HighLogic.LoadedSceneIsEditor || vessel == null || FlightGlobals.ActiveVessel.vesselType != VesselType.EVA)
            {
                return;
            }

            if (SystemManagementWindow == null)
            {
                return;
            }

            // A key that matches no case draws nothing.
            switch (SystemManagementWindow)
            {
                case "ReactorCore":
                    // Storing the returned rect keeps the user's drag; the empty title string
                    // leaves the window without a caption.
                    ReactorCoreManagementWindowPosition = GUILayout.Window(ReactorCoreManagementWindowID, ReactorCoreManagementWindowPosition, ReactorCoreManagementWindow_GUI, "");
                    break;
                case "Replicator":
                    ReplicatorManagementWindowPosition = GUILayout.Window(ReplicatorManagementWindowID, ReplicatorManagementWindowPosition, ReplicatorManagementWindow_GUI, "");
                    break;
                case "EngeneeringStation":
                    EngeneeringManagementWindowPosition = GUILayout.Window(EngeneeringManagementWindowID, EngeneeringManagementWindowPosition, EngeneeringManagementWindow_GUI, "");
                    break;
                case "ScienceStation":
                    ScienceManagementWindowPosition = GUILayout.Window(ScienceManagementWindowID, ScienceManagementWindowPosition, ScienceManagementWindow_GUI, "");
                    break;
                case "ScannerStation":
                    ScannerManagementWindowPosition = GUILayout.Window(ScannerManagementWindowID, ScannerManagementWindowPosition, ScannerManagementWindow_GUI, "");
                    break;
            }
            return;
        }

        /// <summary>
        /// Shows the replicator controls while LCARS is installed and on, otherwise a button that
        /// finds the drive again and, if there is one, turns it on. The same connect block appears
        /// in the engineering, scanner and reactor panels.
        /// </summary>
        private void ReplicatorManagementWindow_GUI(int ReplicatorManagementWindowID)
        {
            GUILayout.BeginVertical(GUILayout.Width(280));
            GUILayout.Label("Replicator ToDo", GUILayout.Width(280));
            // Because of the &&, LCARSRef is not read while no drive has ever been found.
            if (LCARS_is_installed && LCARSRef.gravityEnabled)
            {
                repStat.GUI(ReplicatorTransform);
            }
            else
            {
                GUILayout.Label("Connection to LCARS is disabled!", GUILayout.Width(280));
                if (GUILayout.Button("Connect with LCARS"))
                {
                    // Looks up the drive again. If one is found, this turns gravity on, so the
                    // next FixedUpdate starts the reactor loop and the next draw of this panel
                    // shows the controls. If none is found, LCARSRef becomes null and the flags
                    // keep their values.
                    LCARSRef = vessel.GetComponent<LCARS_ImpulseDrive>();
                    if (LCARSRef != null)
                    {
                        LCARS_is_installed = true;
                        LCARSRef.gravityEnabled = true;
                        // The ImpulseOn sound is placed on the reactor node from this panel too.
                        LCARSRef.audLib.play("LCARS_ImpulseOn", ReactorCoreManagementNode.gameObject, false);
                    }
                }
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Menu-and-page panel. With systemSelect null it shows four buttons; otherwise it shows
        /// the chosen page followed by Back. Each button plays the same beep at the engineering
        /// node. Shut Down clears gravityEnabled, which on the next draw drops every panel to the
        /// connect block and makes FixedUpdate stop the reactor loop.
        /// </summary>
        private void EngeneeringManagementWindow_GUI(int EngeneeringManagementWindowID)
        {
            GUILayout.BeginVertical(GUILayout.Width(280));
            GUILayout.Label("Engeneering:", GUILayout.Width(280));
            if (LCARS_is_installed && LCARSRef.gravityEnabled)
            {
                if (systemSelect != null)
                {
                    switch (systemSelect)
                    {
                        case "SI":
                            GUILayout.Label("Ship Info:");
                            GUILayout.BeginVertical();
                            GUILayout.BeginHorizontal();
                            GUILayout.Label("Name: ");
                            GUILayout.EndHorizontal();
                            GUILayout.BeginHorizontal();
                            GUILayout.FlexibleSpace();
                            GUILayout.Label(vessel.vesselName ?? "");
                            GUILayout.EndHorizontal();
                            // Mass figures are rounded to 2 decimals, so for example 12.3456 shows
                            // as 12.35 t.
                            GUILayout.Label("Mass: " + Math.Round(vessel.GetTotalMass(), 2) + " t");
                            GUILayout.Label("DryMass: " + Math.Round(LCARSRef.VPI.getVesselDryMass(), 2) + " t");
                            GUILayout.Label("Parts: " + vessel.parts.Count);
                            GUILayout.Label("Hull Integrity: " + Math.Round(LCARSRef.VPI.getVesselHullintegrity_percentage(), 2) + "%");
                            GUILayout.EndVertical();
                            break;
                        case "CB":
                            GUILayout.Label("CargoBay Statistics:");
                            // Labels drawn before an exception stay in the window, so a failure
                            // partway shows some figures followed by the fallback label.
                            try
                            {
                                GUILayout.Label("Total Cargo Space: " + LCARSRef.STCB.getTotalCargoSpace());
                                GUILayout.Label("Used Cargo Space: " + LCARSRef.STCB.getUsedCargoSpace());
                                GUILayout.Label("Total Resource Mass: " + LCARSRef.STCB.getTotalResourceMass());
                            }
                            catch (Exception ex)
                            {
                                GUILayout.Label("CargoBay not available");
                            }

                            break;
                        case "CQ":
                            // Crew count and capacity come from the vessel itself and are drawn
                            // outside the try, so they still show when the quarters figures fail.
                            GUILayout.Label("Crew compliment current: " + vessel.GetCrewCount());
                            GUILayout.Label("Crew compliment max: " + vessel.GetCrewCapacity());
                            try
                            {
                                GUILayout.Label("Crew Quartier Statistics:");
                                GUILayout.Label("Total Crew Quartiers: " + LCARSRef.STCQ.getCrewQuartersTotal());
                                GUILayout.Label("Used Crew Quartiers: " + LCARSRef.STCQ.getCrewQuartersUsed());
                                GUILayout.Label("Free Crew Space: " + LCARSRef.STCQ.getFreeCrewSpace());
                            }
                            catch (Exception ex)
                            {
                                GUILayout.Label("Crew Quartiers not available");
                            }

                            break;
                    }
                    // Clearing the shared key returns both this panel and the reactor panel to
                    // their menus on their next draw.
                    if (GUILayout.Button("Back"))
                    {
                        systemSelect = null;
                        LCARSRef.audLib.play("LCARS_engeneeringBeeb", EngeneeringStationManagementNode.gameObject, false);
                    }
                }
                else
                {
                    if (GUILayout.Button("Ship Info"))
                    {
                        systemSelect = "SI";
                        LCARSRef.audLib.play("LCARS_engeneeringBeeb", EngeneeringStationManagementNode.gameObject, false);
                    }
                    if (GUILayout.Button("CargoBay Stats"))
                    {
                        systemSelect = "CB";
                        LCARSRef.audLib.play("LCARS_engeneeringBeeb", EngeneeringStationManagementNode.gameObject, false);
                    }
                    if (GUILayout.Button("Crew Quartier Stats"))
                    {
                        systemSelect = "CQ";
                        LCARSRef.audLib.play("LCARS_engeneeringBeeb", EngeneeringStationManagementNode.gameObject, false);
                    }
                    if (GUILayout.Button("Shut Down the Reactor"))
                    {
                        LCARSRef.gravityEnabled = false;
                        LCARSRef.audLib.play("LCARS_ImpulseOff", EngeneeringStationManagementNode.gameObject, false);
                    }
                }
            }
            else
            {
                GUILayout.Label("Connection to LCARS is disabled!", GUILayout.Width(280));
                if (GUILayout.Button("Connect with LCARS"))
                {
                    LCARSRef = vessel.GetComponent<LCARS_ImpulseDrive>();
                    if (LCARSRef != null)
                    {
                        LCARS_is_installed = true;
                        LCARSRef.gravityEnabled = true;
                        LCARSRef.audLib.play("LCARS_ImpulseOn", ReactorCoreManagementNode.gameObject, false);
                    }
                }
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Shows a label only; unlike the other panels it has no drive test and no connect button.
        /// </summary>
        private void ScienceManagementWindow_GUI(int ScienceManagementWindowID)
        {
            GUILayout.BeginVertical(GUILayout.Width(280));
            GUILayout.Label("Science ToDo", GUILayout.Width(280));
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Same connect block as the replicator panel. Once connected, drawing the panel body is
        /// handed to LCARSRef.SA.GUI inside this window's vertical group.
        /// </summary>
        private void ScannerManagementWindow_GUI(int ScannerManagementWindowID)
        {
            GUILayout.BeginVertical(GUILayout.Width(280));
            GUILayout.Label("Sensor Array", GUILayout.Width(280));
            if (LCARS_is_installed && LCARSRef.gravityEnabled)
            {
                LCARSRef.SA.GUI();
            }
            else
            {
                GUILayout.Label("Connection to LCARS is disabled!", GUILayout.Width(280));
                if (GUILayout.Button("Connect with LCARS"))
                {
                    LCARSRef = vessel.GetComponent<LCARS_ImpulseDrive>();
                    if (LCARSRef != null)
                    {
                        LCARS_is_installed = true;
                        LCARSRef.gravityEnabled = true;
                        LCARSRef.audLib.play("LCARS_ImpulseOn", ReactorCoreManagementNode.gameObject, false);
                    }
                }
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Reactor panel: the same menu pattern as engineering, with Power and ODN pages. As there,
        /// Back is drawn after the page, so a key left by the engineering panel still offers Back.
        /// </summary>
        private void ReactorCoreManagementWindow_GUI(int ReactorCoreManagementWindowID)
        {
            GUILayout.BeginVertical(GUILayout.Width(280));
            GUILayout.Label("Reactor Core Management");
            if (LCARS_is_installed && LCARSRef.gravityEnabled)
            {
                if (systemSelect != null)
                {
                    switch (systemSelect)
                    {
                        case "Power":
                            GUILayout.BeginVertical();
                            GUILayout.Label("Generators:");
                            // PowerGUI is called four times, each time with a different key string
                            // under its own heading label, all inside one vertical group.
                            LCARSRef.PowSys.PowerGUI("Generators");
                            GUILayout.Label("Power Drain Shipwide:");
                            LCARSRef.PowSys.PowerGUI("DrainShipWide");
                            GUILayout.Label("Power Drain Mainsystems:");
                            LCARSRef.PowSys.PowerGUI("DrainMainSystemsTotal");
                            GUILayout.Label("Power Drain Subsystems:");
                            LCARSRef.PowSys.PowerGUI("DrainSubSystemsTotal");
                            GUILayout.EndVertical();
                            break;
                        case "ODN":
                            // The ODN page is drawn entirely by MODNJ.ODN_GUI, which is given the
                            // key "MODNJ".
                            LCARSRef.MODNJ.ODN_GUI("MODNJ");
                            break;
                    }
                    if (GUILayout.Button("Back"))
                    {
                        systemSelect = null;
                        LCARSRef.audLib.play("LCARS_engeneeringBeeb", ReactorCoreManagementNode.gameObject, false);
                    }
                }
                else
                {
                    if (GUILayout.Button("Power Systems"))
                    {
                        systemSelect = "Power";
                        LCARSRef.audLib.play("LCARS_engeneeringBeeb", ReactorCoreManagementNode.gameObject, false);
                    }
                    if (GUILayout.Button("Main ODN Junction"))
                    {
                        systemSelect = "ODN";
                        LCARSRef.audLib.play("LCARS_engeneeringBeeb", ReactorCoreManagementNode.gameObject, false);
                    }
                    // Does the same as the engineering shut-down, except that the ImpulseOff sound
                    // is placed on the reactor node.
                    if (GUILayout.Button("Shut Down the Reactor"))
                    {
                        LCARSRef.gravityEnabled = false;
                        LCARSRef.audLib.play("LCARS_ImpulseOff", ReactorCoreManagementNode.gameObject, false);
                    }
                }
            }
            else
            {
                GUILayout.Label("Connection to LCARS is disabled!", GUILayout.Width(280));
                if (GUILayout.Button("Connect with LCARS"))
                {
                    LCARSRef = vessel.GetComponent<LCARS_ImpulseDrive>();
                    if (LCARSRef != null)
                    {
                        LCARS_is_installed = true;
                        LCARSRef.gravityEnabled = true;
                        LCARSRef.audLib.play("LCARS_ImpulseOn", ReactorCoreManagementNode.gameObject, false);
                    }
                }
            }
            GUILayout.EndVertical();
        }
    }
}
