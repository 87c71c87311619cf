using UnityEngine;

namespace Ralvelia
{
	public class Achievements
	{
		public RGame game;

		// Indexed by AchieveType; RGame.SaveToDevice/LoadFromDevice keep both arrays.
		public bool[] achieve_complete = new bool[10];
		public int[] achieve_value = new int[10];
		// Goal of each Achievement, in its enum order.
		public int[] achieve_goal = { 1, 1, 1 };

		public Achievements(RGame g)
		{
			game = g;
		}

		// Keeps the highest value reported; the achievement completes once, on reaching its goal.
		public void AchieveMax(Achievement a, int value)
		{
			int i = (int)a;
			achieve_value[i] = Mathf.Max(achieve_value[i], value);
			if(!achieve_complete[i] && achieve_value[i] >= achieve_goal[i])
			{
				achieve_complete[i] = true;
				game.NewAchievement(i);
			}
		}
	}
}
