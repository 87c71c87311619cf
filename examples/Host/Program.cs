using System;
using System.Globalization;
using UnityEngine;
using Ralvelia;

// Does the engine's part: starts the UnityManager, then runs frames of 1/60 s as standard input
// asks, until EOF. Commands (pixels, origin bottom-left):
//   wait S | tap X Y | drag X1 Y1 X2 Y2 | key K | shot FILE
// --editor sets Application.isEditor (the editor keys).
public static class Program
{
	const float FRAME = 1.0f / 60.0f;
	static UnityManager manager;

	public static void Main(string[] args)
	{
		if(Array.IndexOf(args, "--editor") >= 0)
		{
			Application.isEditor = true;
		}

		manager = new UnityManager();
		manager.Start();

		string line;
		while((line = Console.ReadLine()) != null)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(w.Length == 0)
			{
				continue;
			}
			switch(w[0])
			{
			case "wait":
				Frames(Mathf.RoundToInt(Number(w[1]) * 60.0f));
				break;
			case "tap":
				Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]));
				Input.SetMouseButton(0, true);
				Frames(3);
				Input.SetMouseButton(0, false);
				Frames(5);
				break;
			case "drag":
				Vector2 from = new Vector2(Number(w[1]), Number(w[2]));
				Vector2 to = new Vector2(Number(w[3]), Number(w[4]));
				Input.mousePosition = from;
				Input.SetMouseButton(0, true);
				Frames(1);
				for(int i = 1; i <= 10; i++)
				{
					Input.mousePosition = from + (to - from) * (i / 10.0f);
					Frames(1);
				}
				Input.SetMouseButton(0, false);
				Frames(5);
				break;
			case "key":
				Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), true);
				Frames(1);
				break;
			case "shot":
				Application.CaptureScreenshot(w[1]);
				break;
			default:
				Console.Error.WriteLine("unknown command: " + line);
				break;
			}
		}
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// Runs n frames; keys are down for one frame only.
	static void Frames(int n)
	{
		for(int i = 0; i < n; i++)
		{
			Time.deltaTime = FRAME;
			Time.timeSinceLevelLoad += FRAME;
			manager.Update();
			foreach(KeyCode k in Enum.GetValues(typeof(KeyCode)))
			{
				Input.SetKeyDown(k, false);
			}
		}
	}
}
