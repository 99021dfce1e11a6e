// A drag on the board through Input, as a finger would make it, so GameGrid's own drag code runs.
using UnityEngine;

namespace Host
{
	public static class Swipe
	{
		const int FramesPerCell = 6;

		/// <summary>Drags row (or column) INDEX by STEPS cells: positive is right (or up).</summary>
		public static void Do(bool row, int index, int steps)
		{
			var grid = GameGrid.Instance;
			if (grid == null || grid.CurrentMap == null)
				return;
			int x = row ? 0 : index;
			int y = row ? index : 0;
			Vector3 from = ScreenPoint(grid, grid.GetTilesPosition(x, y));
			Vector3 to = ScreenPoint(grid, grid.GetTilesPosition(x, y) + (row ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0)) * steps * grid.CellSizeUnits);
			Input.SetMouse(from, true);
			HostRuntime.RunFrame();
			int frames = Mathf.Max(1, Mathf.Abs(steps) * FramesPerCell);
			for (int i = 1; i <= frames; i++)
			{
				Input.SetMouse(Vector3.Lerp(from, to, (float)i / frames), true);
				HostRuntime.RunFrame();
			}
			Input.SetMouse(to, false);
			HostRuntime.RunFrame();
		}

		static Vector3 ScreenPoint(GameGrid grid, Vector3 local)
		{
			return Camera.main.WorldToScreenPoint(grid.GetTilesParent().TransformPoint(local));
		}
	}
}
