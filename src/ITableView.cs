/// <summary>
/// Declares a table view with a delegate, a start, a reload of visible cells and a jump to a row.
/// </summary>
public interface ITableView
{
    TableViewDelegate tableViewDelegate { set; }
    void startTableView();
    void reloadVisibleCells();
    void jumpToRow(int row);
}
