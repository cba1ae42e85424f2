// The start: builds the start scene, then takes one player command a line from standard input
// ("click NAME [N]", "type NAME TEXT") and shows the screens after each, until Quit or the end of input.
MenuScene scene = new MenuScene();
System.Console.Write(scene.Show());
while (!scene.quit && System.Console.ReadLine() is string command)
{
    System.Console.WriteLine("> " + command);
    scene.Do(command);
    System.Console.Write(scene.Show());
}
