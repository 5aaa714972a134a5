/*
 * startTableView creates the cells once, enough to cover the view plus one spare, and afterwards
 * they are only reused. ScrollTo clamps the offset and places every cell relative to it. Only when
 * the top row changes does it rebind cells through the delegate and report the new top row. The
 * delegate must be set before startTableView.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A recycling vertical list: a fixed pool of cells, where the k-th cell shows the k-th visible row.
/// Dragging scrolls it; the rows are reconfigured through the delegate when the top row changes.
/// </summary>
public class TableView : MonoBehaviour, ITableView, IDragHandler
{
    public TableViewCell cellPrefab;
    public RectTransform content;
    public float cellHeight = 100f;

    private TableViewDelegate _delegate;
    private readonly List<TableViewCell> _cells = new List<TableViewCell>();
    private float _scrollPosition;
    private int _topCellIndex = -1;

    public TableViewDelegate tableViewDelegate { set { _delegate = value; } }

    public void startTableView()
    {
        // With a 450-high view and 100-high cells this gives ceil(4.5)+1 = 6 cells, which covers
        // partial rows at both ends; it never exceeds the row count.
        var nbCells = Math.Min(_delegate.numberOfRows(), (int)Math.Ceiling(ViewHeight() / cellHeight) + 1);
        for (int i = 0; i < nbCells; i++)
        {
            var cell = Instantiate(cellPrefab, content);
            cell.gameObject.name = cellPrefab.gameObject.name + i;
            _cells.Add(cell);
        }

        // A top index of -1 makes ScrollTo see row 0 as a change, so every new cell is activated
        // and configured.
        _scrollPosition = 0f;
        _topCellIndex = -1;
        ScrollTo(0f);
    }

    public void reloadVisibleCells()
    {
        foreach (var cell in _cells)
        {
            if (cell.gameObject.activeSelf)
            {
                _delegate.configureTableViewCellAtIndex(cell, cell.GetCellIndex());
            }
        }
    }

    public void jumpToRow(int row)
    {
        ScrollTo(row * cellHeight);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Moving the content up shows the rows below.
        ScrollTo(_scrollPosition + eventData.delta.y);
    }

    private float ViewHeight()
    {
        return GetComponent<RectTransform>().rect.height;
    }

    private void ScrollTo(float position)
    {
        var nbRows = _delegate.numberOfRows();
        // Example: 20 rows of 100 in a 450-high view allow offsets 0 to 1550; when all rows fit,
        // the maximum is 0.
        var maxPosition = Math.Max(0f, nbRows * cellHeight - ViewHeight());
        _scrollPosition = Math.Max(0f, Math.Min(position, maxPosition));

        var topCellIndex = (int)Math.Floor(_scrollPosition / cellHeight);
        var topChanged = topCellIndex != _topCellIndex;
        _topCellIndex = topCellIndex;

        for (int i = 0; i < _cells.Count; i++)
        {
            var cell = _cells[i];
            var row = topCellIndex + i;
            // Positions are updated on every call, even when no rows are rebound.
            cell.transform.localPosition = new Vector3(0f, _scrollPosition - row * cellHeight, 0f);
            if (!topChanged)
            {
                continue;
            }

            // Cells past the last row are hidden rather than destroyed, so the pool keeps its
            // size.
            cell.gameObject.SetActive(row < nbRows);
            if (row < nbRows)
            {
                cell.cellIndex = row;
                _delegate.configureTableViewCellAtIndex(cell, row);
            }
        }

        if (topChanged)
        {
            _delegate.topCellIndexChange(topCellIndex);
        }
    }
}
