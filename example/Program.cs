using System;
using System.IO;

// Starts the game as the engine would and plays a short session; the save folder is the first
// argument (default: a folder under the system's temp).
string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "duck-save");
Directory.CreateDirectory(folder);
foreach (string line in Session.Play(folder)) Console.WriteLine(line);
