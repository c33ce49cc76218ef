namespace LevelEditor
{
	/// <summary>
	/// A cell of the editor's board.
	/// </summary>
	public class Cell
	{
	}
}
