/// <summary>
/// Supplies the row count, binds a recycled cell to a row, and hears top-row changes.
/// </summary>
public interface TableViewDelegate
{
    int numberOfRows();
    void configureTableViewCellAtIndex(ITableViewCell cell, int index);
    void topCellIndexChange(int topCellIndex);
}
