using UnityEngine;

/// <summary>
/// A recycled row of a TableView; the table sets the row it shows.
/// </summary>
public class TableViewCell : MonoBehaviour, ITableViewCell
{
    public int cellIndex { get; set; }

    public int GetCellIndex()
    {
        return cellIndex;
    }
}
