/// <summary>
/// Declares a table cell that reports its index in the table.
/// </summary>
public interface ITableViewCell
{
    int GetCellIndex();
}
