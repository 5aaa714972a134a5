public interface ITableView
{
    TableViewDelegate tableViewDelegate { set; }
    void startTableView();
    void reloadVisiblesCell();
    void jumpToRow(int row);
}
