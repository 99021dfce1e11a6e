/// <summary>
/// A cell of a saved board (GameGrid.SavedMap): the chip that stood there with the id and chameleon
/// state it had, so GameGrid.RestoreToState can put it back.
/// </summary>
public class TileView
{
	public TileView( ChipController chip )
	{
		Chip = chip;
		Id = chip.Id;
		IsChameleon = chip.IsChameleon;
	}

	public ChipController Chip { get; private set; }
	public int Id { get; private set; }
	public bool IsChameleon { get; private set; }
}
