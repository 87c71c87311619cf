using System.Collections.Generic;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Ralvelia.Tests
{
	// Does the engine's part as the host example does: starts a UnityManager on its own data
	// folder, runs frames of 1/60 s and touches the screen at game-space points.
	public class Sim
	{
		public UnityManager manager;
		public RGame game;
		public string dir;

		public Sim(string data_dir = null, bool editor = false)
		{
			// Earlier games' meshes go, so a shot draws this game alone.
			System.GC.Collect();
			dir = data_dir ?? Directory.CreateTempSubdirectory("ralvelia").FullName;
			Application.persistentDataPath = dir;
			Application.isEditor = editor;
			Input.SetMouseButton(0, false);
			manager = new UnityManager();
			manager.Start();
			game = manager.game;
		}

		// A player who has been here before: the tutorial is done and saved, so the game opens on
		// the main menu.
		public static Sim Returning(bool editor = false)
		{
			var first = new Sim().Wait(1);
			first.game.tutorial_state = TutorialState.FIRST_AD2;
			first.game.SaveToDevice();
			return new Sim(first.dir, editor).Wait(1.5f);
		}

		public Sim Frames(int n)
		{
			for(int i = 0; i < n; i++)
			{
				Time.deltaTime = 1f / 60f;
				Time.timeSinceLevelLoad += 1f / 60f;
				manager.Update();
			}
			return this;
		}

		public Sim Wait(float seconds)
		{
			return Frames((int)(seconds * 60f));
		}

		public void Touch(Vector2 g, bool held)
		{
			Input.mousePosition = new Vector3(360f + g.x, 640f - g.y);
			Input.SetMouseButton(0, held);
		}

		public Sim Tap(Vector2 g)
		{
			Touch(g, true);
			Frames(3);
			Touch(g, false);
			return Frames(5);
		}

		public Sim Drag(Vector2 from, Vector2 to)
		{
			Touch(from, true);
			Frames(2);
			for(int i = 1; i <= 10; i++)
			{
				Touch(from + (to - from) * (i / 10f), true);
				Frames(1);
			}
			Touch(to, false);
			return Frames(2);
		}

		public Sim Key(KeyCode k)
		{
			Input.SetKeyDown(k, true);
			Frames(1);
			Input.SetKeyDown(k, false);
			return this;
		}

		// The centre of the button with this id, found through the UI's own hit-test.
		public Vector2 Find(int id)
		{
			var hits = new List<Vector2>();
			for(float y = -630f; y < 640f; y += 12f)
			{
				for(float x = -350f; x < 360f; x += 25f)
				{
					game.mouse_pos = new Vector2(x, y);
					game.mouse_menu_selection = -1;
					game.StartDrawing(game.url_base2);
					game.ui_front.Draw();
					game.EndDrawing();
					if(game.mouse_menu_selection == id)
						hits.Add(game.mouse_pos);
				}
			}
			game.mouse_menu_selection = -1;
			Xunit.Assert.NotEmpty(hits);
			var sum = Vector2.zero;
			foreach(var h in hits)
				sum = sum + h;
			return sum / hits.Count;
		}

		public Sim Press(int id)
		{
			return Tap(Find(id));
		}

		public bool Shows(UIElementType type)
		{
			return game.ui_front.TypeExists(type);
		}

		public bool Popup(string s1)
		{
			foreach(var e in game.ui_front.ui_element)
				if(e.alive && e.s1 == s1)
					return true;
			return false;
		}

		// Lays a piece of width w with its leftmost cell at (x, y).
		public Sim Place(int x, int y, int w, bool gray = false, BlockColor color = BlockColor.ALT1)
		{
			for(int i = 0; i < w; i++)
			{
				var b = game.grid.blocks[x + i, y];
				b.alive = true;
				b.width = w;
				b.part = i;
				b.gray = gray;
				b.color = color;
				b.landed = false;
			}
			return this;
		}

		public bool Alive(int x, int y)
		{
			return game.grid.blocks[x, y].alive;
		}

		// Everything Debug.Log and the stand-ins print while act runs.
		public static string Output(System.Action act)
		{
			var old = System.Console.Out;
			var w = new StringWriter();
			System.Console.SetOut(w);
			try { act(); }
			finally { System.Console.SetOut(old); }
			return w.ToString();
		}
	}
}
