/*
 * Reads commands from standard input line by line until input ends, echoes each as "> line", and
 * applies it to one Ship whose modules are started first. Commands set altitude, the active
 * vessel, the camera mode or the root's highlight, move the kerbal, run physics ticks or a GUI
 * frame, or queue a button press; what the ship's components print follows the echo. Empty or
 * unknown commands, and goto or press with the wrong number of words, print the help.
 */
using System;
using UnityEngine;

// The start: plays the game's part for a flight of the ship, from commands on standard input.
const string Help = @"commands, one a line:
  alt <m> [terrain <m>]       the ship's altitude and the terrain height under it
  eva | ship                  the kerbal or the ship is the active vessel
  iva | flight                the camera mode
  hover                       the mouse is over the ship, which the game highlights
  goto <node> | goto <x> <y> <z>  puts the kerbal at a node of the ship's model, or at a point
  tick [n]                    n physics ticks
  gui                         one GUI frame, drawn as text
  press <label>               presses that button in the next GUI frame";

var ship = new Ship();
ship.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    Console.WriteLine("> " + line);
    switch (words.Length == 0 ? "" : words[0])
    {
        case "alt":
            ship.Vessel.altitude = double.Parse(words[1]);
            // Terrain height is set again on every alt: "alt 80 terrain 40" gives 80 and 40, while
            // a plain "alt 80" gives 80 and 0.
            ship.Vessel.pqsAltitude = words.Length > 3 && words[2] == "terrain" ? double.Parse(words[3]) : 0;
            break;
        case "eva":
            FlightGlobals.ActiveVessel = ship.Kerbal;
            break;
        case "ship":
            FlightGlobals.ActiveVessel = ship.Vessel;
            break;
        case "iva":
            CameraManager.Instance.currentCameraMode = CameraManager.CameraMode.IVA;
            break;
        case "flight":
            CameraManager.Instance.currentCameraMode = CameraManager.CameraMode.Flight;
            break;
        case "hover":
            ship.Root.SetHighlight(true);
            break;
        case "goto" when words.Length == 4:
            ship.Goto(new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3])));
            break;
        case "goto" when words.Length == 2:
            ship.Goto(words[1]);
            break;
        case "tick":
            ship.Tick(words.Length > 1 ? int.Parse(words[1]) : 1);
            break;
        case "gui":
            ship.Gui();
            break;
        case "press" when words.Length > 1:
            // Drops "press" and the spaces around the label but keeps spaces inside it, so "press
            // Ship Info" presses "Ship Info" in the next gui frame.
            GUILayout.Press(line.Trim().Substring(5).Trim());
            break;
        default:
            Console.WriteLine(Help);
            break;
    }
}
