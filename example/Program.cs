// Plays the game from an input script on standard input, one command a line (see Host.Run).
using System;
using UnityEngine;

Host.Start();
string line;
while (!PlayerLoop.quitting && (line = Console.ReadLine()) != null) {
    Host.Run(line);
}
PlayerLoop.End();
