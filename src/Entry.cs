/*
 * Loads the levels of a route one after another into a tilemap and rebuilds the collision grid
 * from each one. It moves on when the current level's goal zone reports a win, and loads the
 * credits scene after the last level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BatGame
{
	public class Entry : MonoBehaviour
	{
		public LevelRouter route;
		public Tilemap map;
		public CollisionGrid grid;

		private int index;
		private GoalZone goal;

		void Start()
		{
			BuildNextLevel();
		}

		public void BuildNextLevel()
		{
			if (goal != null)
			{
				// The old goal is unhooked so that it can't fire OnWinLevel again.
				goal.onWin -= OnWinLevel;
			}

			// index counts the levels already built; with 3 levels, the fourth call goes to the
			// credits.
			if (index == route.levels.Count)
			{
				OnWinGame();
				return;
			}
			map.data = route.levels[index];
			map.TeardownEntities();
			map.Build();
			grid.GenerateFromTilemap(map);
			goal = map.goalZone;
			goal.onWin += OnWinLevel;
			index++;
		}

		void OnWinLevel()
		{
			BuildNextLevel();
		}

		void OnWinGame()
		{
			SceneManager.LoadScene("Credits");
		}



	}
}
