/// <summary>
/// A logic that works on the widgets reaching its cell; while enabled it blocks the cell
/// (LogicCell.HasBlockingLogic) and an ActionLogic may take it as its actor.
/// </summary>
public class Processor : BaseLogic {
}
