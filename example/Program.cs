// Starts the game at Scene_Menu and plays the commands read from standard input, one a line.
using System;

var host = new Host();
string line;
while ((line = Console.ReadLine()) != null)
{
    host.Execute(line);
}
