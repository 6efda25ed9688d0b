// The host's part for the menu scene: registers the scene, runs frames until nothing is pending
// and prints the screen; then takes one command a line from standard input:
//   click NAME | type FIELD TEXT | key NAME[+NAME] | resize W H | quit
using System;
using System.Linq;
using Examples;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

Host.RegisterScene(0, MenuScene.Build);
SceneManager.LoadScene(0);
Host.Frame();
Host.RunUntilIdle();
Console.WriteLine(MenuScene.Describe());

string line;
while (!Host.quit && Host.sceneRequested == 0 && (line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 3);
    try
    {
        switch (words[0])
        {
            case "click":
                if (!Host.Click(GameObject.Find(words[1])))
                    Console.WriteLine(words[1] + " can't be clicked now");
                break;
            case "type":
                GameObject field = GameObject.Find(words[1]);
                if (field.GetComponent<Dropdown>() is Dropdown dropdown)
                    dropdown.value = int.Parse(words[2]);
                else
                    field.GetComponent<InputField>().text = words.Length > 2 ? words[2] : string.Empty;
                break;
            case "key":
                Host.PressKeys(line.Trim().Substring(4).Split('+').Select(Host.Key).ToArray());
                break;
            case "resize":
                Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false);
                break;
            case "quit":
                return;
            default:
                Console.WriteLine("commands: click NAME, type FIELD TEXT, key NAME[+NAME], resize W H, quit");
                continue;
        }
    }
    catch (Exception e) when (e is NullReferenceException || e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
    {
        Console.WriteLine("can't do that: " + line);
        continue;
    }
    Host.RunUntilIdle();
    Console.WriteLine("--");
    Console.WriteLine(MenuScene.Describe());
}
if (Host.quit)
    Console.WriteLine("the application quit");
