// Builds the scene and runs it in real time; commands from standard input stand in for the touch screen (see README).
using UnityEngine.StandIn;

Scene.Build();
Player.Run(System.Console.In);
