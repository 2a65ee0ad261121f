// The start: opens a scene (Menu unless one is named) and plays it from commands typed one a line.
using System;
using System.Linq;
using UnityEngine;

Scenes.Fire = args.Contains("--fire");
Scenes.Register();
Engine.Load(args.FirstOrDefault(a => !a.StartsWith("--")) ?? "Menu");
for (string line; !Engine.Quitting && (line = Console.ReadLine()) != null;)
    Scenes.Do(line);
